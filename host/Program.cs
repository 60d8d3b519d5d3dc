// The start: does the host shell's part and no more. It hands the screen its parameters, calls
// SetUp and shows it in a window. The report service stand-in reads the setting INTEX_REPORT_DB.
using System;
using System.Collections.Generic;
using System.Data.OracleClient;
using System.Windows;
using ReflectionStudio.Core.DataServices;
using WPFExcelReport;

namespace Host
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Dictionary<string, Object> dicParamater = new Dictionary<string, Object>();
            dicParamater["OracleDB"] = new OracleConnection();
            dicParamater["proxy"] = new IntexReptServBLClient();
            dicParamater["Company"] = "ZENVAREL";
            dicParamater["ExcelFile"] = "ZENVAREL\\ZENVARELPlanningReport.xls";

            YARNREQUEST document = new YARNREQUEST();
            document.SetUp(dicParamater);

            Window window = new Window();
            window.Title = document.Title;
            window.Content = document;
            new Application().Run(window);
        }
    }
}
