/*
 * Exports an RSGrid to an in-memory xlsx file through Telerik's document export. ExportToWorkbook
 * sets the grid's page index and size to zero, attaches HandleElementExportingToDocument for the
 * single export call to adjust cell values and formats, then restores paging. WorkbookToStream
 * serializes the workbook with the xlsx provider and rewinds the stream. ExportToStream chains the
 * two steps.
 */
namespace Library.GUIControls.Helpers
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;
    using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
    using Telerik.Windows.Documents.Spreadsheet.Model;

    public static class ExcelExportHelper
    {
        public static void HandleElementExportingToDocument(object sender, GridViewElementExportingToDocumentEventArgs e)
        {
            // Only data cells are touched; headers and every other exported element pass through
            // unchanged.
            if (e.Element != ExportElement.Cell)
            {
                return;
            }

            // The DateTime and TimeSpan branches cast this back to the base event args to reach
            // VisualParameters.
            GridViewCellExportingEventArgs args = e as GridViewCellExportingEventArgs;

            if (e.Value == null)
            {
                return;
            }

            double num;

            if (e.Value is double)
            {
                num = (double)e.Value;

                // Infinite and NaN doubles become text, while finite doubles are exported as
                // numbers unchanged.
                if (double.IsInfinity(num))
                {
                    e.Value = "Infinity";
                }
                else if (double.IsNaN(num))
                {
                    e.Value = "NaN";
                }
            }
            else if (e.Value is DateTime)
            {
                // The value stays a DateTime, and the cell gets a format joined from the current
                // culture's short date and short time patterns, e.g. "M/d/yyyy h:mm tt" under
                // en-US.
                GridViewDocumentVisualExportParameters exportParameter = ((GridViewElementExportingToDocumentEventArgs)args).VisualParameters as GridViewDocumentVisualExportParameters;
                exportParameter.Style = new CellSelectionStyle()
                {
                    Format = new CellValueFormat(string.Concat(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, " ", CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern))
                };
            }
            else if (e.Value is TimeSpan)
            {
                // Spreadsheet durations count in days, so 1 day 2 h 30 min becomes 1.1041666…, and
                // "[h]:mm:ss" shows it as 26:30:00 because the brackets let hours pass 24.
                e.Value = ((TimeSpan)e.Value).TotalDays;

                GridViewDocumentVisualExportParameters exportParameter = ((GridViewElementExportingToDocumentEventArgs)args).VisualParameters as GridViewDocumentVisualExportParameters;
                exportParameter.Style = new CellSelectionStyle()
                {
                    Format = new CellValueFormat("[h]:mm:ss")
                };
            }
            else if (!(e.Value is string) && typeof(IEnumerable).IsAssignableFrom(e.Value.GetType()))
            {
                // Strings are excluded above because a string is itself a sequence of chars. Other
                // collections are flattened to their items' ToString joined by commas, e.g. a list
                // of 1, 2, 3 becomes "1,2,3".
                e.Value = string.Join(",", (e.Value as IEnumerable).Cast<object>().Select(x => x.ToString()));
            }
        }

        public static Workbook ExportToWorkbook(ALNEVIO.RSProduction.Framework.UI.Controls.RSGrid grid)
        {
            int size = 0;
            int index = 0;

            // Paging state is saved here so the same page and size can be put back after the
            // export.
            if (grid.PageControl != null)
            {
                size = grid.PageControl.PageSize;
                index = grid.PageControl.PageIndex;

                grid.PageControl.PageIndex = 0;
                grid.PageControl.PageSize = 0;
            }

            // The handler is attached just for this call and detached right after, so other
            // exports from this grid are not altered.
            grid.ElementExportingToDocument += HandleElementExportingToDocument;
            var workbook = grid.ExportToWorkbook(new GridViewDocumentExportOptions() { Culture = CultureInfo.CurrentCulture, ShowColumnHeaders = true, AutoFitColumnsWidth = true });
            grid.ElementExportingToDocument -= HandleElementExportingToDocument;

            if (grid.PageControl != null)
            {
                grid.PageControl.PageSize = size;
                grid.PageControl.PageIndex = index;
            }

            return workbook;
        }

        public static MemoryStream WorkbookToStream(Workbook workbook)
        {
            var stream = new MemoryStream();
            var formatProvider = new XlsxFormatProvider();

            formatProvider.Export(workbook, stream);
            // The stream is rewound so the caller reads from the start, and the caller owns and
            // must dispose it.
            stream.Position = 0;
            return stream;
        }

        public static MemoryStream ExportToStream(ALNEVIO.RSProduction.Framework.UI.Controls.RSGrid grid)
        {
            var workbook = ExportToWorkbook(grid);

            return WorkbookToStream(workbook);
        }
    }
}
