/*
 * Seeds the purchase_request table with six fixed rows, runs BuildWBBST and merges its result into
 * a fresh INTEXDataSet, then exports that dataset with YARNREQUESTReport and reads the saved .xls
 * back with NPOI to check it cell by cell. Seeding uses the same INTEX_REPORT_DB setting as the
 * service client, so both reach one database. Every test that queries calls Seed first, because
 * the table is shared and the expected totals assume exactly these rows. The empty-dataset test
 * runs no Seed or query and checks only the template's header.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using System.Linq;
using System.Text;
using ExcelX.ExcelLib;
using MySqlConnector;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using ReflectionStudio.Core.Database;
using ReflectionStudio.Core.DataServices;
using WPFExcelReport;
using Xunit;

namespace WPFExcelReport.Tests
{
    /// <summary>
    /// The screen's three jobs, run through the data and report classes as the screen joins them,
    /// against the stand-in database that .ci/run starts.
    /// </summary>
    public class YARNREQUESTTests
    {
        /// <summary>
        /// The three Chinese text columns are stored as GB2312 bytes, and the query test expects
        /// them back as the same strings.
        /// </summary>
        private static readonly Encoding GB2312 = Encoding.GetEncoding("gb2312");

        // GAAUFPOS, ABPNEUDAT, FACTORY, TYPE, FABRIC, GAART, GSGARNBEZ, GAFARBE, GSCBEZ, REQWEI.
        // Yarn Y1 in colour C1: the undated 100 offsets the running total, so that row is dropped
        // and the dated rows after it (totals 50, 80, 100) are kept. Yarn Y2 in C2: 40, then a
        // null weight, which counts as 0.
        private static readonly object[][] Rows =
        {
            new object[] { "001", 0, "一厂", "A", "F1", "Y1", "棉纱", "C1", "红色", 100m },
            new object[] { "002", 20261201, "一厂", "A", "F1", "Y1", "棉纱", "C1", "红色", 150m },
            new object[] { "003", 20261202, "二厂", "A", "F2", "Y1", "棉纱", "C1", "红色", 30m },
            new object[] { "004", 20261203, "一厂", "A", "F1", "Y1", "棉纱", "C1", "红色", 20m },
            new object[] { "005", 20261201, "二厂", "B", "F1", "Y2", "涤纶", "C2", "蓝色", 40m },
            new object[] { "006", 20261205, "二厂", "B", "F1", "Y2", "涤纶", "C2", "蓝色", null },
        };

        private static void Seed()
        {
            // Falls back to the same connection string as IntexReptServBLClient, so the seeded
            // rows are the ones the query reads.
            string connectionString = Environment.GetEnvironmentVariable("INTEX_REPORT_DB")
                ?? "Server=127.0.0.1;Port=3306;Database=intex;User ID=intex;Password=intex";
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                // Without this delete, rows from earlier runs would stay and every total would
                // grow with each run.
                new MySqlCommand("DELETE FROM purchase_request", connection).ExecuteNonQuery();
                foreach (object[] row in Rows)
                {
                    // The values are positional: two fixed leading values, then the ten columns of
                    // Rows in order, so the table's column order must match.
                    MySqlCommand insert = new MySqlCommand(
                        "INSERT INTO purchase_request VALUES ('10', '2026', @pos, @date, @factory, @type, @fabric, @yarn, @yarndes, @color, @colordes, @wei)",
                        connection);
                    string[] names = { "@pos", "@date", "@factory", "@type", "@fabric", "@yarn", "@yarndes", "@color", "@colordes", "@wei" };
                    for (int i = 0; i < names.Length; i++)
                    {
                        // Indexes 2, 6 and 8 are FACTORY, GSGARNBEZ and GSCBEZ; ?? binds tighter
                        // than ?:, so only non-Chinese values have null turned into DBNull.Value,
                        // as with row 006's weight.
                        bool chinese = i == 2 || i == 6 || i == 8;
                        insert.Parameters.AddWithValue(names[i], chinese ? GB2312.GetBytes((string)row[i]) : row[i] ?? DBNull.Value);
                    }
                    insert.ExecuteNonQuery();
                }
            }
        }

        // The parameters that the host hands to SetUp.
        private static Dictionary<string, Object> Parameters()
        {
            Dictionary<string, Object> dicParamater = new Dictionary<string, Object>();
            dicParamater["OracleDB"] = new OracleConnection();
            dicParamater["proxy"] = new IntexReptServBLClient();
            dicParamater["Company"] = "ZENVAREL";
            dicParamater["ExcelFile"] = "ZENVAREL\\ZENVARELPlanningReport.xls";
            return dicParamater;
        }

        // As SetUp builds the data object.
        private static YARNREQUESTData DataObject(Dictionary<string, Object> dicParamater)
        {
            // The query needs only the connection and the proxy, so just those two are copied from
            // the parameters.
            YARNREQUESTData data = new YARNREQUESTData();
            data.OracleDB = (OracleConnection)dicParamater["OracleDB"];
            data.proxy = (IntexReptServBLClient)dicParamater["proxy"];
            return data;
        }

        // As btnQuery_Click merges the result into the screen's dataset.
        private static INTEXDataSet Query(YARNREQUESTData data)
        {
            // The dataset's three tables start without columns; Merge adds the columns and rows of
            // the result's tables with matching names.
            INTEXDataSet setUI = new INTEXDataSet();
            setUI.Merge(data.BuildWBBST(null));
            return setUI;
        }

        private static Dictionary<string, double> Totals(INTEXDataSet setUI)
        {
            // The key joins six fields with '/', e.g. F1/A/Y1/棉纱/C1/红色; ToDictionary throws on a
            // repeated key, and the (double) unbox throws unless REQUESTWEI holds doubles.
            return setUI.Tables["YARNREQSUM"].Rows.Cast<DataRow>().ToDictionary(
                dr => dr["ARTICLE"] + "/" + dr["TYPE"] + "/" + dr["YARN"] + "/" + dr["YARNDES"] + "/" + dr["COLOR"] + "/" + dr["COLORDES"],
                dr => (double)dr["REQUESTWEI"]);
        }

        // As btnPrint_Click (Print) and GenerateReport (Report) export, then reads the saved file back.
        private static ISheet Export(Dictionary<string, Object> dicParamater, INTEXDataSet setUI, bool requestForm)
        {
            // The name carries today's date as yyyyMMdd, the name the export is expected to save
            // under Planning; deleting it first means the read below can only find this export's
            // file.
            DateTime now = DateTime.Now;
            string file = Path.Combine("Planning", (requestForm ? "原料申购单" : "原料申购分析") + now.ToString("yyyyMMdd") + ".xls");
            File.Delete(file);

            ExcelAgent agent = new YARNREQUESTData(dicParamater).exAgent;
            // Hidden first, so the assertion after the export shows that the report set Visible
            // back to true for JustExcel.
            agent._app.Visible = false;
            YARNREQUESTReport report = new YARNREQUESTReport(dicParamater);
            report.dsSource = setUI;
            report.PrintType = "JustExcel";
            report.exAgent = agent;
            if (requestForm)
            {
                report.WriteExcelReport1("EXCEL");
            }
            else
            {
                report.WriteExcelReport("EXCEL");
            }
            Assert.True(agent._app.Visible);

            using (FileStream stream = File.OpenRead(file))
            {
                return new HSSFWorkbook(stream).GetSheetAt(0);
            }
        }

        /// <summary>
        /// Reads count cells of one row as text, with zero-based row and column (Excel row 1 is 0);
        /// a missing or non-text cell throws, so every checked cell must be written as a string.
        /// </summary>
        private static string[] Line(ISheet sheet, int row, int firstCol, int count)
        {
            IRow r = sheet.GetRow(row);
            return Enumerable.Range(firstCol, count).Select(c => r.GetCell(c).StringCellValue).ToArray();
        }

        /// <summary>
        /// All six seeded rows must come back decoded, and the totals are F1 170 (150 + 20), F2 30
        /// and Y2 40 (40 plus a null weight as 0), leaving out row 001.
        /// </summary>
        [Fact]
        public void Query_DecodesRowsAndTotalsWeightPerFabricTypeYarnColour()
        {
            Seed();
            YARNREQUESTData data = DataObject(Parameters());

            INTEXDataSet setUI = Query(data);

            DataTable rows = setUI.Tables["GAAUFYARN"];
            Assert.Equal(
                Rows.Select(r => r[0] + " " + r[2] + " " + r[6] + " " + r[8]).OrderBy(s => s),
                rows.Rows.Cast<DataRow>().Select(dr => dr["GAAUFPOS"] + " " + dr["FACTORY"] + " " + dr["GSGARNBEZ"] + " " + dr["GSCBEZ"]).OrderBy(s => s));
            Dictionary<string, double> expected = new Dictionary<string, double>
            {
                { "F1/A/Y1/棉纱/C1/红色", 170 },
                { "F2/A/Y1/棉纱/C1/红色", 30 },
                { "F1/B/Y2/涤纶/C2/蓝色", 40 },
            };
            Assert.Equal(expected.OrderBy(p => p.Key), Totals(setUI).OrderBy(p => p.Key));

            // A second query on the same data object must give the same totals, so nothing may
            // carry over between calls.
            Assert.Equal(expected.OrderBy(p => p.Key), Totals(Query(data)).OrderBy(p => p.Key));

            // Made through the parameter constructor, as btnPrint_Click and GenerateReport do.
            YARNREQUESTData dataX = new YARNREQUESTData(Parameters());
            dataX.OracleDB = data.OracleDB;
            dataX.proxy = data.proxy;
            Assert.Equal(expected.OrderBy(p => p.Key), Totals(Query(dataX)).OrderBy(p => p.Key));
        }

        [Fact]
        public void Print_WritesEveryRequestRowUnderTheTemplateHeaders()
        {
            Seed();
            Dictionary<string, Object> dicParamater = Parameters();
            INTEXDataSet setUI = Query(DataObject(dicParamater));

            ISheet sheet = Export(dicParamater, setUI, false);

            DataTable rows = setUI.Tables["GAAUFYARN"];
            // Row 0 is the template's header, which must name the twelve GAAUFYARN columns in the
            // query's column order.
            Assert.Equal(rows.Columns.Cast<DataColumn>().Select(dc => dc.ColumnName), Line(sheet, 0, 0, 12));
            // LastRowNum is the zero-based last index, so six data rows under the header give 6.
            Assert.Equal(rows.Rows.Count, sheet.LastRowNum);
            for (int i = 0; i < rows.Rows.Count; i++)
            {
                Assert.Equal(rows.Rows[i].ItemArray.Select(v => v.ToString()), Line(sheet, i + 1, 0, 12));
            }
            // Index 8 lines up with the @yarndes value of the INSERT, so this expects a decoded
            // yarn name, not raw bytes, in the file.
            Assert.Contains("棉纱", Enumerable.Range(1, rows.Rows.Count).Select(i => Line(sheet, i, 8, 1)[0]));
        }

        [Fact]
        public void Report_WritesEachYarnTotalFromColumnB()
        {
            Seed();
            Dictionary<string, Object> dicParamater = Parameters();
            INTEXDataSet setUI = Query(DataObject(dicParamater));

            ISheet sheet = Export(dicParamater, setUI, true);

            // The totals sheet starts at column B (index 1): seven header names, then one line per
            // YARNREQSUM row.
            Assert.Equal(new[] { "ARTICLE", "TYPE", "YARN", "YARNDES", "COLOR", "COLORDES", "REQUESTWEI" }, Line(sheet, 0, 1, 7));
            DataTable totals = setUI.Tables["YARNREQSUM"];
            // Three totals (170, 30, 40) under the header give LastRowNum 3.
            Assert.Equal(3, sheet.LastRowNum);
            for (int i = 0; i < totals.Rows.Count; i++)
            {
                Assert.Equal(totals.Rows[i].ItemArray.Select(v => v.ToString()), Line(sheet, i + 1, 1, 7));
            }
        }

        [Fact]
        public void Print_WithNoQueryRun_WritesTheHeadersAlone()
        {
            // No Seed and no query: the dataset's tables are empty, so only the template's header
            // row may remain, with GAAUFKRS in A1.
            ISheet sheet = Export(Parameters(), new INTEXDataSet(), false);

            Assert.Equal("GAAUFKRS", Line(sheet, 0, 0, 1)[0]);
            Assert.Equal(0, sheet.LastRowNum);
        }
    }
}
