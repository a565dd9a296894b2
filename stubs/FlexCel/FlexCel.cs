// Stand-in for FlexCel (FlexCel.Core and FlexCel.XlsAdapter), holding only what Data's export
// calls: a new workbook, cell formats, column widths, cell values and Save. It hands the work on
// to NPOI, which writes a real .xls.
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace FlexCel.Core
{
    public enum THFlxAlignment { general, left }

    /// <summary>
    /// A cell format: a number format and a horizontal alignment.
    /// </summary>
    public class TFlxFormat
    {
        public string Format = "";
        public THFlxAlignment HAlignment = THFlxAlignment.general;
    }

    /// <summary>
    /// A workbook; rows and columns count from 1, widths are in 1/256 of a character.
    /// </summary>
    public abstract class ExcelFile
    {
        protected HSSFWorkbook Workbook;
        protected bool AllowOverwritingFiles;
        protected List<ICellStyle> Formats = new List<ICellStyle>();

        ISheet Sheet { get { return Workbook.GetSheetAt(0); } }

        public void NewFile(int sheets)
        {
            Workbook = new HSSFWorkbook();
            for (int i = 1; i <= sheets; i++)
                Workbook.CreateSheet("Sheet" + i);
            Formats.Clear();
        }

        public TFlxFormat GetDefaultFormat { get { return new TFlxFormat(); } }

        public int AddFormat(TFlxFormat format)
        {
            ICellStyle style = Workbook.CreateCellStyle();
            if (format.Format != "")
                style.DataFormat = Workbook.CreateDataFormat().GetFormat(format.Format);
            if (format.HAlignment == THFlxAlignment.left)
                style.Alignment = HorizontalAlignment.Left;
            Formats.Add(style);
            return Formats.Count - 1;
        }

        public int GetColWidth(int col)
        {
            return Sheet.GetColumnWidth(col - 1);
        }

        public void SetColWidth(int col, int width)
        {
            Sheet.SetColumnWidth(col - 1, Math.Min(width, 255 * 256));
        }

        public void SetCellValue(int row, int col, object value)
        {
            SetCellValue(row, col, value, -1);
        }

        /// <summary>
        /// Numbers, dates, time spans (as days) and text; XF picks a format from AddFormat.
        /// </summary>
        public void SetCellValue(int row, int col, object value, int XF)
        {
            IRow r = Sheet.GetRow(row - 1) ?? Sheet.CreateRow(row - 1);
            ICell cell = r.GetCell(col - 1) ?? r.CreateCell(col - 1);
            if (value is double)
                cell.SetCellValue((double)value);
            else if (value is DateTime)
                cell.SetCellValue((DateTime)value);
            else if (value is TimeSpan)
                cell.SetCellValue(((TimeSpan)value).TotalDays);
            else if (value != null)
                cell.SetCellValue(value.ToString());
            if (XF >= 0)
                cell.CellStyle = Formats[XF];
        }

        public void Save(string fileName)
        {
            using (FileStream file = new FileStream(fileName, AllowOverwritingFiles ? FileMode.Create : FileMode.CreateNew))
                Workbook.Write(file);
        }
    }
}

namespace FlexCel.XlsAdapter
{
    public class XlsFile : FlexCel.Core.ExcelFile
    {
        public XlsFile(bool AllowOverwritingFiles)
        {
            this.AllowOverwritingFiles = AllowOverwritingFiles;
        }
    }
}
