// Stand-in for Telerik UI for WPF's grid export (RadGridView.ExportToWorkbook and Export to CSV): the
// visible columns' values of the grid's items are written to a worksheet or as delimited text, the
// header row first when asked; each cell is offered to ElementExportingToDocument, whose handler may
// change the value and give the cell a number format.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace Telerik.Windows.Controls
{
    public enum ExportFormat { Csv, Text, Html, ExcelML }

    public class GridViewCsvExportOptions
    {
        public string ColumnDelimiter { get; set; } = ",";
        public ExportFormat Format { get; set; } = ExportFormat.Csv;
        public bool ShowColumnHeaders { get; set; }
        public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;
    }

    public class GridViewDocumentExportOptions
    {
        public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;
        public bool ShowColumnHeaders { get; set; }
        public bool AutoFitColumnsWidth { get; set; }
    }

    public partial class RadGridView
    {
        public event EventHandler<GridViewElementExportingToDocumentEventArgs> ElementExportingToDocument;

        public Workbook ExportToWorkbook(GridViewDocumentExportOptions options)
        {
            var workbook = new Workbook();
            var sheet = new Worksheet { Name = "Sheet1" };
            workbook.Worksheets.Add(sheet);
            int row = 0;
            foreach (var line in ExportRows(options.ShowColumnHeaders))
            {
                for (int c = 0; c < line.Length; c++)
                {
                    var args = line[c];
                    var cell = sheet.Cells.GetCellSelection(row, c);
                    cell.SetValue(ToText(args.Value, options.Culture));
                    var style = ((GridViewDocumentVisualExportParameters)args.VisualParameters).Style;
                    if (style != null && style.Format != null) cell.SetFormat(style.Format);
                }
                row++;
            }
            return workbook;
        }

        public void Export(Stream stream, GridViewCsvExportOptions options)
        {
            var writer = new StreamWriter(stream, Encoding.UTF8);
            foreach (var line in ExportRows(options.ShowColumnHeaders))
                writer.WriteLine(string.Join(options.ColumnDelimiter, line.Select(a => ToText(a.Value, options.Culture))));
            writer.Flush();
        }

        private IEnumerable<GridViewElementExportingToDocumentEventArgs[]> ExportRows(bool headers)
        {
            var visible = Columns.Where(c => c.IsVisible).OrderBy(c => c.DisplayIndex).ToList();
            if (headers)
                yield return visible.Select(c => Raise(new GridViewElementExportingToDocumentEventArgs(ExportElement.HeaderCell, c.Header, c))).ToArray();
            foreach (var item in Items.Cast<object>().ToList())
                yield return visible.Select(c => Raise(new GridViewCellExportingEventArgs(ValueOf(c, item), c, item))).ToArray();
        }

        private GridViewElementExportingToDocumentEventArgs Raise(GridViewElementExportingToDocumentEventArgs args)
        {
            var handler = ElementExportingToDocument;
            if (handler != null) handler(this, args);
            return args;
        }

        /// <summary>The value at the column's binding path (dotted property names) on the item.</summary>
        private static object ValueOf(GridViewColumn column, object item)
        {
            var bound = column as GridViewBoundColumnBase;
            var path = bound != null && bound.DataMemberBinding != null && bound.DataMemberBinding.Path != null ? bound.DataMemberBinding.Path.Path : column.UniqueName;
            if (string.IsNullOrEmpty(path) || path == ".") return item;
            object value = item;
            foreach (var name in path.Split('.'))
            {
                if (value == null) return null;
                var property = value.GetType().GetProperty(name);
                value = property == null ? null : property.GetValue(value, null);
            }
            return value;
        }

        private static string ToText(object value, CultureInfo culture)
        {
            var formattable = value as IFormattable;
            return value == null ? "" : formattable != null ? formattable.ToString(null, culture) : value.ToString();
        }
    }
}

namespace Telerik.Windows.Controls.GridView
{
    using Telerik.Windows.Documents.Spreadsheet.Model;

    public enum ExportElement { HeaderCell, Cell, FooterCell, GroupHeaderCell }

    public class GridViewDocumentVisualExportParameters
    {
        public CellSelectionStyle Style { get; set; }
    }

    public class GridViewElementExportingToDocumentEventArgs : EventArgs
    {
        public GridViewElementExportingToDocumentEventArgs(ExportElement element, object value, GridViewColumn column)
        {
            Element = element;
            Value = value;
            Column = column;
        }

        public ExportElement Element { get; private set; }
        public object Value { get; set; }
        public GridViewColumn Column { get; private set; }
        public object VisualParameters { get; } = new GridViewDocumentVisualExportParameters();
    }

    public class GridViewCellExportingEventArgs : GridViewElementExportingToDocumentEventArgs
    {
        public GridViewCellExportingEventArgs(object value, GridViewColumn column, object dataContext)
            : base(ExportElement.Cell, value, column)
        {
            DataContext = dataContext;
        }

        public object DataContext { get; private set; }
    }
}
