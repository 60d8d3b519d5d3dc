using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using ExcelX.ExcelLib;
using ReflectionStudio.Core.DataServices;

namespace WPFExcelReport
{
    /// <summary>
    /// Base of the data classes: the database, the report service and the Excel agent.
    /// </summary>
    public class BaseFunction
    {
        public OracleConnection OracleDB = null;
        public IntexReptServBLClient proxy = null;
        public ExcelAgent exAgent = null;
        // Put in front of the error messages of the data classes.
        public string ABPOS = "ABPOS";

        public BaseFunction()
        {

        }

        public BaseFunction(Dictionary<string, Object> dicParamater)
        {
            this.exAgent = new ExcelAgent();
        }

        /// <summary>
        /// Runs the command's text through the report service.
        /// </summary>
        public DataSet Connect2Proxy(OracleCommand cmdText)
        {
            return this.proxy.GetDataSet(cmdText.CommandText);
        }

        /// <summary>
        /// Sets every null cell to its column type's default: empty text, or 0 for a number.
        /// </summary>
        public void SetDefault(DataTable table)
        {
            foreach (DataRow dr in table.Rows)
            {
                foreach (DataColumn dc in table.Columns)
                {
                    if (dr[dc] == DBNull.Value)
                    {
                        dr[dc] = dc.DataType == typeof(string) ? "" : Activator.CreateInstance(dc.DataType);
                    }
                }
            }
        }
    }
}
