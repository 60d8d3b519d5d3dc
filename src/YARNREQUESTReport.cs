/*
 * Writes yarn request data from a shared DataSet into sheets of an Excel template through exAgent.
 * The constructor records the company and the column list. WriteExcelReport and WriteExcelReport1
 * each open the template, create a dated sheet and fill it: the first from the GAAUFYARN table,
 * the second from the YARNREQSUM totals. Both then hand over to BaseReport.WriteExcelReport. The
 * caller must set dsSource, exAgent and PrintType before calling either writer.
 */
using ExcelX.ExcelLib;
using ReflectionStudio.Core.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace WPFExcelReport
{
    // Excel报表输出类
    public class YARNREQUESTReport : BaseReport
    {
        private string strCompany = "ZENVAREL";
        private string strExcelFile = "";
        private string sheetName = "";
        private string Standard = "YARNREQUEST";

        private string filePath = @"C:\intex.w\Report\ZENVAREL\ZENVARELPlanningReport.xls";

        public YARNREQUESTReport()
        {

        }

        public YARNREQUESTReport(Dictionary<string, Object> dicParamater)
            : base(dicParamater)
        {
            // Both the Company and the ExcelFile keys must be present: the indexer throws on a
            // missing key and nothing here catches it, so the exception reaches the caller.
            this.strCompany = dicParamater["Company"].ToString().Trim();
            this.strExcelFile = dicParamater["ExcelFile"].ToString().Trim();

            // strExcelFile keeps this template name whatever ExcelFile held; each writer sets it
            // again before opening.
            this.strExcelFile = "ZENVAREL\\ZENVARELInventory.xls";

            // columns is the base-class list; the fill methods receive it, but they lay out cells
            // in the DataTable's own column order.
            columns.Add("GAAUFKRS");
            columns.Add("GAAUFLFD");
            columns.Add("GAAUFPOS");
            columns.Add("ABPNEUDAT");

            columns.Add("FACTORY");
            columns.Add("TYPE");

            columns.Add("FABRIC");

            columns.Add("GAART");
            columns.Add("GSGARNBEZ");
            columns.Add("GAFARBE");
            columns.Add("GSCBEZ");
            columns.Add("REQWEI");

        }

        /// <summary>
        /// 将数据填充到Excel的指定行列中
        /// </summary>
        public void FillInExcelData(ArrayList columns, DataSet setSource, int xStart = 2, int yStart = 1)
        {
            try
            {
                //计算起始基点
                int xBase = xStart;
                int yBase = yStart;

                //获取数据表（源数据）
                DataTable dt = setSource.Tables["GAAUFYARN"];

                //遍历数据表的行
                foreach (DataRow dr in dt.Rows)
                {
                    // Each data row restarts at yStart, so x advances once per row and y once per
                    // column. Example with xStart 2 and yStart 1: the third column of the first
                    // row lands at (2, 3), and the second row starts at (3, 1).
                    yBase = yStart;
                    //用循环一字段一字段地按序写入Excel--确保了字段的排列与导出事宜，即不会串列
                    foreach (DataColumn dcColumn in dt.Columns)
                    {
                        string strColumnName = dcColumn.ColumnName;

                        // Every value is written as text through ToString, with DBNull becoming an
                        // empty string; if the GAAUFYARN table is missing, dt is null, the
                        // exception is logged and nothing is written.
                        exAgent.SetCellValue(xBase, yBase, dr[strColumnName].ToString(), false);
                        yBase++;
                    }
                    xBase++;
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// Same layout as FillInExcelData but read from YARNREQSUM, whose seven columns land at y 2
        /// to 8 when yStart is 2.
        /// </summary>
        public void FillInExcelData1(ArrayList columns, DataSet setSource, int xStart = 2, int yStart = 1)
        {
            try
            {


                //计算起始基点
                int xBase = xStart;
                int yBase = yStart;

                //获取数据表（源数据）
                DataTable dt = setSource.Tables["YARNREQSUM"];


                //遍历数据表的行
                foreach (DataRow dr in dt.Rows)
                {
                    yBase = yStart;
                    //用循环一字段一字段地按序写入Excel--确保了字段的排列与导出事宜，即不会串列
                    foreach (DataColumn dcColumn in dt.Columns)
                    {
                        string strColumnName = dcColumn.ColumnName;

                        exAgent.SetCellValue(xBase, yBase, dr[strColumnName].ToString(), false);
                        yBase++;
                    }
                    xBase++;
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }
        /// <summary>
        /// 隐藏零值行
        /// </summary>
        private void HideNullRows()
        {
            int intHideRows;
            int r1, r2, colStart, colEnd;
            try
            {
                intHideRows = 0;
                r1 = 1;

                object val = exAgent.GetCellValue(1, 1);

                // Checks rows 5 to 500 over columns 9 and 10 and hides each row whose trimmed
                // range value reads exactly "0"; intHideRows counts the hidden rows.
                r1 = 5; r2 = 500; colStart = 9; colEnd = 10;
                for (int iRow = r1; iRow <= r2; iRow++)
                {
                    val = exAgent.GetRangeValue(iRow, iRow, colStart, colEnd).Trim();
                    if ((string)val == "0")  
                    {
                        intHideRows += 1;
                        exAgent.HideRows(iRow, colStart, iRow, colEnd);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            finally
            {
            }
        }

        /// <summary>
        /// 报表输出主方法
        /// </summary>
        public override void WriteExcelReport(string fileType)
        {
            string path = "";
            string progName = "";
            string sheetName = "YARNREQUEST";
            // The template name is fixed here, overriding what the constructor stored.
            strExcelFile = "ZENVAREL\\ZENVARELPlanningReport.xls";
            string fullPath = @"C:\intex.w\Report\" + strExcelFile;

            exAgent.Open(fullPath);
            exAgent.Company = this.strCompany;
            exAgent.strExcelFile = strExcelFile;
            // The new sheet's file name ends with the current date in yyyyMMdd form, so runs on
            // the same day produce the same name.
            string fileNameDate = DateTime.Now.ToString("yyyyMMdd");
            path = @"Planning\原料申购分析" + fileNameDate + ".xls";
            // progName is the short local time with colons removed, for example 14:05 becomes
            // 1405; the exact text follows the current culture.
            progName = System.DateTime.Now.ToShortTimeString().Replace(":", "");

            exAgent.CreateNewSheet(path, sheetName, progName, "", "");

            // Data rows start at x 2 and y 1, leaving x 1 free.
            FillInExcelData(columns, dsSource, 2, 1);

            // The base writer runs only after all cells are filled.
            base.WriteExcelReport(fileType);
        }

                /// <summary>
        /// 报表输出主方法
        /// </summary>
        public  void WriteExcelReport1(string fileType)
        {
            string path = "";
            string progName = "";
            // REQFORM sheet; unlike WriteExcelReport, this one fills from YARNREQSUM starting at y
            // 2.
            string sheetName = "REQFORM";
            strExcelFile = "ZENVAREL\\ZENVARELPlanningReport.xls";
            string fullPath = @"C:\intex.w\Report\" + strExcelFile;

            exAgent.Open(fullPath);
            exAgent.Company = this.strCompany;
            exAgent.strExcelFile = strExcelFile;
            string fileNameDate = DateTime.Now.ToString("yyyyMMdd");
            path = @"Planning\原料申购单" + fileNameDate + ".xls";
            progName = System.DateTime.Now.ToShortTimeString().Replace(":", "");

            exAgent.CreateNewSheet(path, sheetName, progName, "", "");

            FillInExcelData1(columns, dsSource, 2, 2);

            base.WriteExcelReport(fileType);

        }


    }
}
