/*
 * Reads purchase-request rows from Oracle through the proxy and shapes them into one DataSet for
 * the yarn request view and report. BuildWBBST first calls GetREQWEI, which keeps the rows whose
 * running request weight per yarn and color is positive. GetREQWEI also totals those rows per
 * article, type, yarn and color into the YARNREQSUM table. BuildWBBST then calls GetRawData, which
 * returns every row as the GAAUFYARN table. Both getters re-decode Chinese text columns that
 * arrive garbled, and each logs its own exceptions, so a failure in one still lets the other's
 * tables be returned.
 */
using System;
using System.Data;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Linq;
using IntexWELib;
using System.Data.OracleClient;



using ExcelX.ExcelLib;
using ReflectionStudio.Core.Events;

namespace WPFExcelReport
{
    /// <summary>
    /// One accumulator of the request summary: GetREQWEI keeps one instance per distinct article,
    /// type, yarn and color and adds each matching row's weight to REQUESTWEI.
    /// </summary>
    public class YARNSummary
    {
        public string ARTICLE;
        public string TYPE;
        public string YARN;
        public string YARNDES;
        public string COLOR;
        public string COLORDES;
        public double REQUESTWEI;

        public YARNSummary()
        {

        }

        public YARNSummary
            (
                string article,
                string type,
                string yarn,
                string yarndes,
                string color,
                string colordes,
                double requestwei
            )
        {

            this.ARTICLE = article;
            this.TYPE = type;
            this.YARN = yarn;
            this.YARNDES = yarndes;
            this.COLOR = color;
            this.COLORDES = colordes;
            this.REQUESTWEI = requestwei;
        }
    }

    public class YARNREQUESTData : BaseFunction
    {

        public bool flagRegenerateLastMonthData = false;
        /// <summary>
        /// Reset to empty at the start of both getters, so after BuildWBBST it is empty again and
        /// the totals survive only in tbYARNSummary.
        /// </summary>
        List<YARNSummary> ListYARNSummary;
        public int ThreadCount;
        string OrderNum;
        ArrayList ListTris = new ArrayList();
        string TrisInclude = "";

        /// <summary>
        /// Holds the YARNREQSUM schema for this instance; GetREQWEI clears and refills it on every
        /// call, so it carries only the latest totals.
        /// </summary>
        DataTable tbYARNSummary=null;

        /// <summary>
        /// Builds the transaction list and the YARNREQSUM table; the parameter constructor takes
        /// the same table from here.
        /// </summary>
        public YARNREQUESTData()
        {
            BuildTrisList();

            tbYARNSummary = new DataTable("YARNREQSUM");
            tbYARNSummary.Columns.Add("ARTICLE", typeof(System.String));
            tbYARNSummary.Columns.Add("TYPE", typeof(System.String));
            tbYARNSummary.Columns.Add("YARN", typeof(System.String));
            tbYARNSummary.Columns.Add("YARNDES", typeof(System.String));

            tbYARNSummary.Columns.Add("COLOR", typeof(System.String));
            tbYARNSummary.Columns.Add("COLORDES", typeof(System.String));

            tbYARNSummary.Columns.Add("REQUESTWEI", typeof(double));

        }

        public YARNREQUESTData(Dictionary<string, Object> DicGlobalPara)
            : base(DicGlobalPara)
        {
            BuildTrisList();
            // A throwaway parameterless instance builds the YARNREQSUM schema, which keeps the
            // column list in one place; that instance also runs BuildTrisList, and only its table
            // is kept.
            tbYARNSummary = new YARNREQUESTData().tbYARNSummary;
        }

        /// <summary>
        /// Registers each transaction code with its sign and label in ListTris; the list is
        /// replaced, not appended to, on every call.
        /// </summary>
        private void BuildTrisList()
        {
            ListTris = new ArrayList();

            TrisType objTris = null;

            // Semicolon-terminated codes; each of the seven listed is registered below with the +
            // sign.
            TrisInclude = "01;10;11;13;32;27;21;";

            objTris = new TrisType("01", "+", "净长");
            ListTris.Add(objTris);
            objTris = new TrisType("10", "+", "货物收入");
            ListTris.Add(objTris);
            objTris = new TrisType("11", "+", "货物收入");
            ListTris.Add(objTris);
            objTris = new TrisType("12", "-", "销售返回");
            ListTris.Add(objTris);
            objTris = new TrisType("13", "+", "产品录入");
            ListTris.Add(objTris);
            objTris = new TrisType("20", "-", "货物发出");
            ListTris.Add(objTris);
            objTris = new TrisType("21", "+", "货物进入");
            ListTris.Add(objTris);
            objTris = new TrisType("26", "-", "旧布卷减少");
            ListTris.Add(objTris);
            objTris = new TrisType("27", "+", "新布卷增加");
            ListTris.Add(objTris);
            objTris = new TrisType("31", "-", "发货");
            ListTris.Add(objTris);
            objTris = new TrisType("32", "+", "退货");
            ListTris.Add(objTris);
            objTris = new TrisType("36", "-", "生产消耗");
            ListTris.Add(objTris);
            objTris = new TrisType("40", "-", "等级修改减少");
            ListTris.Add(objTris);
            objTris = new TrisType("41", "-", "等级修改增加");
            ListTris.Add(objTris);
            objTris = new TrisType("42", "+", "库存修正减少");
            ListTris.Add(objTris);
            objTris = new TrisType("43", "+", "库存修正增加");
            ListTris.Add(objTris);
            objTris = new TrisType("48", "-", "生产差异-");
            ListTris.Add(objTris);
            objTris = new TrisType("49", "+", "生产差异+");
            ListTris.Add(objTris);
            objTris = new TrisType("51", "+", "消耗差异");
            ListTris.Add(objTris);
            objTris = new TrisType("61", "-", "留位");
            ListTris.Add(objTris);
            objTris = new TrisType("62", "+", "取消留位");
            ListTris.Add(objTris);
            objTris = new TrisType("64", "+", "留位剪布");
            ListTris.Add(objTris);
            objTris = new TrisType("65", "+", "锁定");
            ListTris.Add(objTris);
            objTris = new TrisType("66", "+", "解锁");
            ListTris.Add(objTris);
            objTris = new TrisType("69", "+", "其他修正");
            ListTris.Add(objTris);
            objTris = new TrisType("80", "+", "发票数量");
            ListTris.Add(objTris);
            objTris = new TrisType("88", "-", "价值更改-");
            ListTris.Add(objTris);
            objTris = new TrisType("89", "+", "价值更改");
            ListTris.Add(objTris);
            objTris = new TrisType("IN", "+", "系统自动调节");
            ListTris.Add(objTris);
        }

        #region 取得原料采购数据===================================================================================


        /// <summary>
        /// Fetches every purchase_request row, names the table GAAUFYARN so the grid and
        /// FillInExcelData can find it, and repairs three text columns.
        /// </summary>
        public DataSet GetRawData(DataRow dwABPOS)
        {
            DataSet setRaw = new DataSet();
            DataSet ds = new DataSet("playdata");
            DataSet setABPOS = new DataSet();
            DataSet setAUPROD = new DataSet();
            DataTable tbGAAUFYARN = null;

            OracleCommand cmdText;

            try
            {
                cmdText = OracleDB.CreateCommand();

                cmdText.CommandText = @"select * from purchase_request ";

                ds = Connect2Proxy(cmdText);


                // When the result has no table, all processing is skipped and setRaw is returned
                // empty.
                if (ds.Tables.Count > 0)
                {
                    tbGAAUFYARN = ds.Tables[0];
                    tbGAAUFYARN.TableName = "GAAUFYARN";

                    SetDefault(tbGAAUFYARN);

                    string strAUFNR = "";
                    string fieldName = "";
                    string fieldTemp = "";

                    List<DataRow> RowsToDelete = new List<DataRow>();

                    ListYARNSummary = new List<YARNSummary>();
                    foreach (DataRow dr in tbGAAUFYARN.Rows)
                    {
                        fieldName = "GSGARNBEZ";
                        // The text arrives with each GB2312 byte held as one Latin-1 character;
                        // Latin-1 maps characters 0 to 255 one to one onto bytes, so encoding with
                        // it recovers the original bytes and decoding them as GB2312 rebuilds the
                        // Chinese text. A null column becomes an empty string through ToString.
                        byte[] arry = Encoding.GetEncoding("ISO-8859-1").GetBytes(dr[fieldName].ToString().Trim());//解决字段传值乱码问题
                        string str = Encoding.GetEncoding("gb2312").GetString(arry);
                        dr[fieldName] = str;

                        fieldName = "GSCBEZ";
                        byte[] arry1 = Encoding.GetEncoding("ISO-8859-1").GetBytes(dr[fieldName].ToString().Trim());//解决字段传值乱码问题

                        string str1 = Encoding.GetEncoding("gb2312").GetString(arry1);

                        dr[fieldName] = str1;

                        // FACTORY is repaired here as well; the GetREQWEI query does not select
                        // it.
                        fieldName = "FACTORY";
                        byte[] arry3 = Encoding.GetEncoding("ISO-8859-1").GetBytes(dr[fieldName].ToString().Trim());//解决字段传值乱码问题
                        string str2 = Encoding.GetEncoding("gb2312").GetString(arry3);
                        dr[fieldName] = str2;

                    }

                    // The merge comes after the loop, so it carries the repaired text; if a column
                    // is missing, its indexer throws, the catch logs it, and setRaw comes back
                    // empty.
                    setRaw.Merge(ds);

                }

            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }

            return setRaw;
        }



        #endregion

        #region 取得原料申购数据===================================================================================

        /// <summary>
        /// Returns the rows left by the running-balance filter below, together with their per-key
        /// totals in YARNREQSUM.
        /// </summary>
        public DataSet GetREQWEI(DataRow dwABPOS)
        {
            DataSet setRaw = new DataSet();
            DataSet ds = new DataSet("playdata");
            DataSet setABPOS = new DataSet();
            DataSet setAUPROD = new DataSet();
            DataTable tbGAAUFYARN = null;

            OracleCommand cmdText;

            try
            {
                cmdText = OracleDB.CreateCommand();

                // For each GAART and GAFARBE pair, the window sums REQWEI in ABPNEUDAT, TYPE
                // order, counting rows with ABPNEUDAT 0 as negative; only rows whose running total
                // is above zero are kept, each with its own REQWEI. Example: ABPNEUDAT 0 with
                // REQWEI 30, then a row with a larger ABPNEUDAT and REQWEI 50, give running values
                // −30 and 20, so only the second row survives, carrying 50. Rows tied on both sort
                // keys share one running value under the default range frame.
                cmdText.CommandText = @"select FABRIC,TYPE,GAART,GSGARNBEZ,GAFARBE,GSCBEZ,REQWEI 
 from (SELECT FABRIC,TYPE,GAART,GSGARNBEZ,GAFARBE,GSCBEZ,
  SUM(DECODE(ABPNEUDAT,0,-REQWEI,REQWEI))  OVER(PARTITION BY GAART,GAFARBE ORDER BY ABPNEUDAT,TYPE)
as wei,REQWEI
  FROM purchase_request) where wei>0 ";

                ds = Connect2Proxy(cmdText);


                if (ds.Tables.Count > 0)
                {
                    tbGAAUFYARN = ds.Tables[0];


                    SetDefault(tbGAAUFYARN);

                    string strAUFNR = "";
                    string fieldName = "";

                    List<DataRow> RowsToDelete = new List<DataRow>();

                    ListYARNSummary = new List<YARNSummary>();
                    // Each kept row is decoded and then folded into ListYARNSummary by article,
                    // type, yarn and color.
                    foreach (DataRow dr in tbGAAUFYARN.Rows)
                    {
                        fieldName = "GSGARNBEZ";
                        byte[] arry = Encoding.GetEncoding("ISO-8859-1").GetBytes(dr[fieldName].ToString().Trim());//解决字段传值乱码问题
                        string str = Encoding.GetEncoding("gb2312").GetString(arry);
                        dr[fieldName] = str;

                        fieldName = "GSCBEZ";
                        byte[] arry1 = Encoding.GetEncoding("ISO-8859-1").GetBytes(dr[fieldName].ToString().Trim());//解决字段传值乱码问题
                        string str1 = Encoding.GetEncoding("gb2312").GetString(arry1);
                        dr[fieldName] = str1;

                        bool blExist = false;

                        string EARTICLE = "";
                        string ETYPE = "";
                        string EYARN = "";
                        string EYARNDES = "";
                        string ECOLOR = "";
                        string ECOLORDES = "";
                        double EREQUESTWEI = 0;


                        EARTICLE = dr["FABRIC"].ToString().Trim();
                        ETYPE = dr["TYPE"].ToString().Trim();
                        EYARN = dr["GAART"].ToString().Trim();
                        EYARNDES = dr["GSGARNBEZ"].ToString().Trim();
                        ECOLOR = dr["GAFARBE"].ToString().Trim();
                        ECOLORDES = dr["GSCBEZ"].ToString().Trim();
                        // SetDefault has made a null REQWEI 0; a non-numeric one throws here, and the
                        // catch below then returns setRaw without the summary or the raw table.
                        EREQUESTWEI = Convert.ToDouble(dr["REQWEI"].ToString());


                        // Matching ignores the descriptions, so YARNDES and COLORDES come from the
                        // first row seen for a key. Example: two rows with the same key and
                        // weights 10 and 5 give one summary of 15; a key is added only when
                        // nothing matched, so at most one entry matches.
                        IEnumerable<YARNSummary>
                        selectedDatas = from wgsum in ListYARNSummary
                                        where wgsum.ARTICLE == EARTICLE
                                        && wgsum.TYPE == ETYPE
                                        && wgsum.YARN == EYARN
                                        && wgsum.COLOR == ECOLOR
                                        select wgsum;

                        YARNSummary sm = null;

                        foreach (YARNSummary data in selectedDatas)
                        {
                            sm = data;
                            sm.REQUESTWEI += EREQUESTWEI;
                        }

                        // No match means a new key, which starts with this row's weight as its
                        // total.
                        if (sm == null)
                        {
                            sm = new YARNSummary(
                               EARTICLE,
                               ETYPE,
                               EYARN,
                               EYARNDES,
                               ECOLOR,
                               ECOLORDES,
                               EREQUESTWEI
                                );

                            ListYARNSummary.Add(sm);
                        }
                    }

                    foreach (DataRow dr1 in RowsToDelete)
                    {
                        dr1.Delete();
                    }

                    // Commits the decoding edits, so the merged rows are in the Unchanged state.
                    ds.AcceptChanges();
                    DataRow ndr = null;

                    // Clearing first keeps totals from an earlier call on the same instance out of
                    // this result, since the view reuses one data object across queries.
                    tbYARNSummary.Clear();

                    foreach (YARNSummary obj in ListYARNSummary)
                    {
                        ndr = tbYARNSummary.NewRow();

                        ndr["ARTICLE"] = obj.ARTICLE;
                        ndr["TYPE"] = obj.TYPE;
                        ndr["YARN"] = obj.YARN;
                        ndr["YARNDES"] = obj.YARNDES;

                        ndr["COLOR"] = obj.COLOR;
                        ndr["COLORDES"] = obj.COLORDES;


                        ndr["REQUESTWEI"] = obj.REQUESTWEI;

                        tbYARNSummary.Rows.Add(ndr);

                    }

                    // The summary table is merged first and the query's own table second; each
                    // keeps its own name in setRaw.
                    setRaw.Merge(tbYARNSummary);

                    setRaw.Merge(ds);

                }

            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }

            return setRaw;
        }


        #endregion


        #region 创建报表===================================================================================
        /// <summary>
        /// Runs GetREQWEI and then GetRawData, handing dwUI to each, and merges both results into
        /// one DataSet. Each getter catches its own errors, so the completion status is still
        /// raised when one of them comes back empty.
        /// </summary>
        public DataSet BuildWBBST(DataRow dwUI)
        {
            string strInfo = "查询完成";
            DataSet setRaw = new DataSet();
            DataSet setXF = new DataSet();

            try
            {
                EventDispatcher.Instance.RaiseStatus("查询开始", StatusEventType.Executing);

                setXF = GetREQWEI(dwUI);
                setRaw.Merge(setXF);

                setXF = GetRawData(dwUI);
                setRaw.Merge(setXF);

                EventDispatcher.Instance.RaiseStatus("查询完成", StatusEventType.Executed);

            }
            catch (Exception ex)
            {
                Tracer.Error(ABPOS + ex.StackTrace, ex);
            }

            return setRaw;

        }
        #endregion
    }
}
