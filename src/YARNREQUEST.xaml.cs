/*
 * A WPF document view that loads purchase-request yarn data and exports it to Excel. SetUp takes
 * the Oracle connection and proxy from the parameter dictionary and gives them to a
 * YARNREQUESTData instance. Window_Loaded then creates the detached row that is passed to the
 * query. The query button clears the INTEXDataSet resource, merges the data layer's result into it
 * and binds the grid to its GAAUFYARN table. The print and report buttons each build a fresh data
 * object only to get a hidden Excel agent, and a YARNREQUESTReport then writes that same shared
 * dataset into a sheet.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;


using System.Data;
using System.Data.SqlClient;
using System.Data.OracleClient;


using ReflectionStudio.Core.Events;

using ReflectionStudio.Core.DataServices;
using ReflectionStudio.Core;
using Microsoft.Win32;

using ReflectionStudio.Core.Helpers;
using ReflectionStudio.Components.UserControls;


using System.ComponentModel;
using ReflectionStudio.Core.Database;

using ExcelX.ExcelLib;
using System.Diagnostics;


namespace WPFExcelReport
{
    /// <summary>
    /// YARNREQUEST.xaml 的交互逻辑
    /// </summary>
    public partial class YARNREQUEST : DocumentBase
    {
        public OracleConnection OracleDB = null;
        public IntexReptServBLClient proxy = null;
        /// <summary>
        /// Kept from SetUp so the print and report paths can pass the same parameters to new data
        /// and report objects.
        /// </summary>
        private Dictionary<string, Object> dicParamater = null;

        private YARNREQUESTData m_Data;
        YARNREQUESTData m_DataX;
        public DataSet setResult = null;
        private DataRow dwUI;
        private DatePicker dateChooser;
        private YARNREQUESTReport m_rpt = null;
        /// <summary>
        /// Read by btnQuery_Click and copied into the data object; it is true only while
        /// btnRegenerateLastInv_Click runs.
        /// </summary>
        bool flagRegenerateLastMonthData = false;
        /// <summary>
        /// Looked up in the view's resources on every access, so it is null if no INTEXDataSet is
        /// found under that key; the query, print and report paths all share this one dataset.
        /// </summary>
        public INTEXDataSet setUI
        {
            get
            {
                return TryFindResource("iNTEXDataSet") as INTEXDataSet;
            }
        }

        private ExcelX.ExcelLib.ExcelAgent m_exAgent;
        private DataTable tableUI = null;
        private string LASTINVDATE;

        public YARNREQUEST()
        {
            InitializeComponent();

            this.Name = "原料采购分析";
            this.Title = "原料采购分析";
        }

        public override void SetUp(Dictionary<string, Object> dicParamater)
        {
            try
            {
                base.SetUp(dicParamater);
                InitializeComponent();
                

                this.dicParamater = dicParamater;
                // SetUp needs the keys OracleDB and proxy; a missing key or a wrong type throws
                // here, the catch logs it, and m_Data stays null.
                this.OracleDB = (OracleConnection)dicParamater["OracleDB"];
                this.proxy = (IntexReptServBLClient)dicParamater["proxy"];


                this.orlReadCommand = this.OracleDB.CreateCommand();

                this.orlReadCommand.Parameters.Add("OrdNum", OracleType.NVarChar).Value = "";

                m_Data = new YARNREQUESTData();
                m_Data.OracleDB = this.OracleDB;
                m_Data.proxy = this.proxy;

                // tableUI only supplies the schema for dwUI, which Window_Loaded creates, so SetUp
                // must run before the window loads or NewRow there throws and is logged.
                this.tableUI = new DataTable("UIData");
                this.tableUI.Columns.Add("WBSRTDATE", typeof(System.String));
                flagRegenerateLastMonthData = false;
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        private int ThreadCount = 0;
        private int finishedcount = 0;
        private int totalrecord = 0;
        public OracleCommand orlReadCommand = new OracleCommand();
        private DataSet setANINFOR = new DataSet();

        private void btnQuery_Click(Object sender, RoutedEventArgs e)
        {
            try
            {
                // Clearing and accepting the shared dataset first keeps a new query from merging
                // onto rows left by the previous one.
                finishedcount = 0;
                setUI.Clear();
                setUI.AcceptChanges();

                // Copy the flag before querying so the data layer sees the value set by
                // btnRegenerateLastInv_Click.
                m_Data.flagRegenerateLastMonthData = this.flagRegenerateLastMonthData;

                using (new LongOperation(this, "读取符合条件的记录"))
                {
                    setResult = m_Data.BuildWBBST(dwUI);

                    // Merge matches tables by name and adds any table setUI lacks, so the raw
                    // GAAUFYARN rows and the YARNREQSUM totals, when present, both land in the
                    // dataset the report code reads.
                    this.setUI.Merge(setResult);

                    // Counts the typed ABPOS table, not the GAAUFYARN rows shown in the grid.
                    this.totalrecord = setUI.ABPOS.Rows.Count;

                    // If the query failed and no GAAUFYARN table exists, the name indexer returns
                    // null and the grid shows nothing.
                    MasterDg.DataContext = this.setUI.Tables["GAAUFYARN"];

                }




            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.dateChooser = (DatePicker)FindName("DateChooser");
                

                // The row is not added to tableUI; it only carries the WBSRTDATE column as the
                // argument for BuildWBBST.
                dwUI = tableUI.NewRow();
                

                if (setUI != null)
                {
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

        public void ItemsControls_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataRowView dr = null;
            try
            {
                ItemsControl cb = sender as ItemsControl;
                ICollectionView defaultView = CollectionViewSource.GetDefaultView(cb.ItemsSource);

                // Only the first newly selected row is taken; a change that only removes a
                // selection leaves dr null.
                if (e.AddedItems.Count > 0)
                {
                    dr = e.AddedItems[0] as DataRowView;
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }


        }

        private void Date_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        private void btnReport_Click(Object sender, RoutedEventArgs e)
        {
            try
            {
                string PrintType = "JustExcel";
                // GenerateReport has no catch of its own, so this handler logs failures from the
                // report path, including a missing dictionary key in the report constructor.
                GenerateReport(PrintType);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// Writes the GAAUFYARN rows through WriteExcelReport, while GenerateReport writes the
        /// YARNREQSUM totals through WriteExcelReport1.
        /// </summary>
        private void btnPrint_Click(Object sender, RoutedEventArgs e)
        {
            string PrintType = "JustExcel";

            try
            {
                using (new LongOperation(this, "读取符合条件的记录"))
                {
                    // A fresh YARNREQUESTData built from dicParamater supplies the exAgent;
                    // setting Visible to false hides that Excel application while the report fills
                    // it.
                    m_DataX = new YARNREQUESTData(dicParamater);
                    m_DataX.exAgent._app.Visible=false;
                    m_DataX.OracleDB = this.OracleDB;
                    m_DataX.proxy = this.proxy;

                    m_rpt = new YARNREQUESTReport(dicParamater);
                    // The report reads setUI as it stands, so a query must run first or the sheet
                    // gets no data rows.
                    m_rpt.dsSource = setUI;
                    m_rpt.PrintType = PrintType;
                    m_rpt.exAgent = m_DataX.exAgent;
                    m_rpt.WriteExcelReport("EXCEL");
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// Same setup as btnPrint_Click, but it ends in WriteExcelReport1, which fills the REQFORM
        /// sheet from the YARNREQSUM table starting at column 2.
        /// </summary>
        public void GenerateReport(string PrintType)
        {

            Process[] MyProcesses;

            MyProcesses = Process.GetProcessesByName("EXCEL");

            using (new LongOperation(this, "读取符合条件的记录"))
            {
                m_DataX = new YARNREQUESTData(dicParamater);
               m_DataX.exAgent._app.Visible=false;
                m_DataX.OracleDB = this.OracleDB;
                m_DataX.proxy = this.proxy;

                m_rpt = new YARNREQUESTReport(dicParamater);
                m_rpt.dsSource = setUI;
                m_rpt.PrintType = PrintType;
                m_rpt.exAgent = m_DataX.exAgent;
                m_rpt.WriteExcelReport1("EXCEL");
            }

        }

        void txt_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
        }

        private void btnRegenerateLastInv_Click(object sender, RoutedEventArgs e)
        {
            // btnQuery_Click runs synchronously and copies the flag into m_Data, so resetting it
            // right after keeps later plain queries at false; the null sender and args work
            // because the query handler reads neither.
            flagRegenerateLastMonthData = true;
            btnQuery_Click(null, null);
            flagRegenerateLastMonthData = false;
        }

        private void SUMDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

    }
}
