// Stand-in for the Excel automation library and Microsoft Excel, which this machine lacks: it
// reads the template and writes the report workbook as a real .xls file with NPOI. A drive path
// (C:\...) resolves under the program's own folder, a relative one under the current directory.
using System;
using System.IO;
using System.Text;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace ExcelX.ExcelLib
{
    /// <summary>
    /// Excel's window; there is nothing to show here.
    /// </summary>
    public class ExcelApplication
    {
        public bool Visible = true;
    }

    public class ExcelAgent
    {
        public ExcelApplication _app = new ExcelApplication();
        public string Company = "";
        public string strExcelFile = "";

        private IWorkbook workbook;
        private ISheet sheet;
        private string savePath;

        private static string Resolve(string path)
        {
            string local = path.Replace('\\', Path.DirectorySeparatorChar);
            if (local.Length > 2 && local[1] == ':')
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, local.Substring(3));
            }
            return Path.GetFullPath(local);
        }

        public void Open(string path)
        {
            using (FileStream stream = File.OpenRead(Resolve(path)))
            {
                this.workbook = new HSSFWorkbook(stream);
            }
        }

        /// <summary>
        /// The opened template becomes the workbook saved at path, holding only the sheet
        /// sheetName renamed to progName. Every caller passes the last two empty.
        /// </summary>
        public void CreateNewSheet(string path, string sheetName, string progName, string unused1, string unused2)
        {
            this.savePath = Resolve(path);
            int index = this.workbook.GetSheetIndex(sheetName);
            for (int i = this.workbook.NumberOfSheets - 1; i >= 0; i--)
            {
                if (i != index)
                {
                    this.workbook.RemoveSheetAt(i);
                }
            }
            this.workbook.SetSheetName(0, progName);
            this.sheet = this.workbook.GetSheetAt(0);
        }

        private IRow Row(int row)
        {
            return this.sheet.GetRow(row - 1) ?? this.sheet.CreateRow(row - 1);
        }

        public void SetCellValue(int row, int col, string text, bool flag)
        {
            IRow r = Row(row);
            (r.GetCell(col - 1) ?? r.CreateCell(col - 1)).SetCellValue(text);
        }

        public object GetCellValue(int row, int col)
        {
            IRow r = this.sheet.GetRow(row - 1);
            ICell cell = r == null ? null : r.GetCell(col - 1);
            return cell == null ? "" : cell.ToString();
        }

        public string GetRangeValue(int r1, int r2, int c1, int c2)
        {
            StringBuilder text = new StringBuilder();
            for (int row = r1; row <= r2; row++)
            {
                for (int col = c1; col <= c2; col++)
                {
                    text.Append(GetCellValue(row, col));
                }
            }
            return text.ToString();
        }

        public void HideRows(int r1, int c1, int r2, int c2)
        {
            for (int row = r1; row <= r2; row++)
            {
                Row(row).ZeroHeight = true;
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(this.savePath));
            using (FileStream stream = File.Create(this.savePath))
            {
                this.workbook.Write(stream);
            }
        }
    }
}
