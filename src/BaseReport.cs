using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using ExcelX.ExcelLib;
using ReflectionStudio.Core.Events;

namespace WPFExcelReport
{
    /// <summary>
    /// Base of the Excel reports: the columns, the source data and the agent that writes them.
    /// </summary>
    public class BaseReport
    {
        public ArrayList columns = new ArrayList();
        public DataSet dsSource = null;
        public string PrintType = "";
        public ExcelAgent exAgent = null;

        public BaseReport()
        {

        }

        public BaseReport(Dictionary<string, Object> dicParamater)
        {

        }

        /// <summary>
        /// Saves the workbook that the agent filled; for JustExcel Excel is shown again.
        /// </summary>
        public virtual void WriteExcelReport(string fileType)
        {
            try
            {
                exAgent.Save();
                if (PrintType == "JustExcel")
                {
                    exAgent._app.Visible = true;
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }
    }
}
