// Stand-in for Telerik's spreadsheet document model (Telerik.Windows.Documents.Spreadsheet): a workbook
// of named worksheets holding cells (raw text value and number format) addressed by row and column, with
// row/column insertion, and the XLSX provider that the grid export calls. No XLSX is written here: Export
// reports that the format is not available.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telerik.Windows.Documents.Spreadsheet.Formatting.FormatStrings;

namespace Telerik.Windows.Documents.Spreadsheet.Model
{
    public class Worksheet
    {
        internal readonly Dictionary<Tuple<int, int>, Cell> cells = new Dictionary<Tuple<int, int>, Cell>();

        public Worksheet()
        {
            Cells = new Cells(this);
            Rows = new RowsOrColumns(this, true);
            Columns = new RowsOrColumns(this, false);
        }

        public string Name { get; set; }
        public Cells Cells { get; private set; }
        public RowsOrColumns Rows { get; private set; }
        public RowsOrColumns Columns { get; private set; }

        /// <summary>The range from A1 to the last row and column that hold a cell.</summary>
        public CellRange UsedCellRange
        {
            get
            {
                return new CellRange(cells.Keys.Select(k => k.Item1 + 1).DefaultIfEmpty(0).Max(), cells.Keys.Select(k => k.Item2 + 1).DefaultIfEmpty(0).Max());
            }
        }
    }

    internal class Cell
    {
        public string RawValue = "";
        public CellValueFormat Format = CellValueFormat.GeneralFormat;
    }

    public class CellRange
    {
        public CellRange(int rowCount, int columnCount) { RowCount = rowCount; ColumnCount = columnCount; }
        public int RowCount { get; private set; }
        public int ColumnCount { get; private set; }
    }

    public class Cells
    {
        private readonly Worksheet sheet;
        internal Cells(Worksheet sheet) { this.sheet = sheet; }
        public CellSelection GetCellSelection(int rowIndex, int columnIndex) { return new CellSelection(sheet, rowIndex, columnIndex); }
    }

    /// <summary>Inserting a row (column) moves the cells at and after the index one down (right).</summary>
    public class RowsOrColumns
    {
        private readonly Worksheet sheet;
        private readonly bool rows;
        internal RowsOrColumns(Worksheet sheet, bool rows) { this.sheet = sheet; this.rows = rows; }

        public void Insert(int index)
        {
            var moved = sheet.cells.Where(c => (rows ? c.Key.Item1 : c.Key.Item2) >= index).ToList();
            foreach (var c in moved) sheet.cells.Remove(c.Key);
            foreach (var c in moved)
                sheet.cells[rows ? Tuple.Create(c.Key.Item1 + 1, c.Key.Item2) : Tuple.Create(c.Key.Item1, c.Key.Item2 + 1)] = c.Value;
        }
    }

    public interface ICellValue
    {
        string RawValue { get; }
    }

    public class RangePropertyValue<T>
    {
        public RangePropertyValue(T value) { Value = value; }
        public T Value { get; private set; }
    }

    public class CellSelection : ICellValue
    {
        private readonly Worksheet sheet;
        private readonly Tuple<int, int> key;

        internal CellSelection(Worksheet sheet, int row, int column) { this.sheet = sheet; key = Tuple.Create(row, column); }

        private Cell Cell
        {
            get
            {
                Cell cell;
                if (!sheet.cells.TryGetValue(key, out cell)) sheet.cells[key] = cell = new Cell();
                return cell;
            }
        }

        string ICellValue.RawValue { get { Cell cell; return sheet.cells.TryGetValue(key, out cell) ? cell.RawValue : ""; } }

        public RangePropertyValue<ICellValue> GetValue() { return new RangePropertyValue<ICellValue>(this); }
        public RangePropertyValue<CellValueFormat> GetFormat() { Cell cell; return new RangePropertyValue<CellValueFormat>(sheet.cells.TryGetValue(key, out cell) ? cell.Format : CellValueFormat.GeneralFormat); }
        public void SetValue(string value) { Cell.RawValue = value ?? ""; }
        public void SetValue(double value) { Cell.RawValue = value.ToString(); }
        public void SetFormat(CellValueFormat format) { Cell.Format = format ?? CellValueFormat.GeneralFormat; }
    }

    /// <summary>A number format; its type is DateTime when the format has day, month, year, hour, minute or second parts.</summary>
    public class CellValueFormat
    {
        public static readonly CellValueFormat GeneralFormat = new CellValueFormat("General");

        public CellValueFormat(string formatString)
        {
            FormatString = formatString;
            var text = (formatString ?? "").ToLowerInvariant();
            // This stub judges the format type by letters alone, so any d, m, y, h or s makes it
            // DateTime, even inside quoted literal text such as 0 "days". Telerik parses the
            // format string and treats such a format as a number.
            FormatStringInfo = new FormatStringInfo(text == "general" || text == "" ? FormatStringType.General
                : text == "@" ? FormatStringType.Text
                : text.IndexOfAny(new[] { 'd', 'm', 'y', 'h', 's' }) >= 0 ? FormatStringType.DateTime
                : FormatStringType.Number);
        }

        public string FormatString { get; private set; }
        public FormatStringInfo FormatStringInfo { get; private set; }
    }

    public class FormatStringInfo
    {
        public FormatStringInfo(FormatStringType formatType) { FormatType = formatType; }
        public FormatStringType FormatType { get; private set; }
    }

    /// <summary>The style the grid export gives a cell: its number format.</summary>
    public class CellSelectionStyle
    {
        public CellValueFormat Format { get; set; }
    }

    public class Workbook
    {
        private readonly List<Worksheet> worksheets = new List<Worksheet>();
        public IList<Worksheet> Worksheets { get { return worksheets; } }
    }
}

namespace Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx
{
    using Telerik.Windows.Documents.Spreadsheet.Model;

    public class XlsxFormatProvider
    {
        /// <summary>
        /// Writes nothing and always throws NotSupportedException in this stub, unlike Telerik's
        /// XlsxFormatProvider, which writes the workbook to the stream as an XLSX file.
        /// </summary>
        public void Export(Workbook workbook, Stream output)
        {
            throw new NotSupportedException("XLSX export is not available in this build.");
        }
    }
}

namespace Telerik.Windows.Documents.Spreadsheet.Formatting.FormatStrings
{
    public enum FormatStringType { General, Number, DateTime, Text }
}
