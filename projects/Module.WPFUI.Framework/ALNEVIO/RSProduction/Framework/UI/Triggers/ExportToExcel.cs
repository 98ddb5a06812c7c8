/*
 * Behavior action that turns a target RSGrid into a Telerik spreadsheet workbook, optionally
 * rewrites duration columns into a legacy layout, saves it as .xlsx and tries to open it. The path
 * comes from the save dialog when ShowFileDialog is set, otherwise from a timestamped name in the
 * user's documents folder. The legacy rewrite runs on the workbook before it is written, so the
 * saved file holds the added columns and the sum row.
 */
using ALNEVIO.RSProduction.Framework.UI.Controls;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Library.GUIControls.Helpers;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Interactivity;
using ALNEVIO.RSProduction.Utils.Automation;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace ALNEVIO.RSProduction.Framework.UI.Triggers
{
    public class ExportToExcel : TargetedTriggerAction<RSGrid>
    {
        IEnvironment env = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current;

        private bool LegacyMode
        {
            get
            {
                bool result;
                // This is read fresh from configuration on each use. Only text that bool.TryParse
                // accepts, such as "true" or "False", sets the mode; a missing or unparseable
                // value means off.
                if (Boolean.TryParse(env.GetConfigValue(null, "LEGACY_EXCEL_EXPORT_COLUMNS"), out result))
                    return result;
                else
                    return false;
            }
        }


        public bool ShowFileDialog { get; set; } = false;

        public bool OpenExcelWhenFinished { get; set; } = true;

        protected override void Invoke(object parameter)
        {
            if (Target != null)
            {
                var dialog = new SaveFileDialog
                {
                    DefaultExt = ".xlsx",
                    Filter =
                        string.Format("{1} files (.{0})|*.{0}|All files (.)|*.*", "xlsx", "Excel"),
                    FilterIndex = 1
                };

                // Without the dialog the result is forced to true; a cancelled or closed dialog
                // gives false or null, and the export is skipped.
                bool? result =
                    ShowFileDialog
                    ? dialog.ShowDialog()
                    : true;

                if (result == true)
                {
                    Workbook workbook = ExcelExportHelper.ExportToWorkbook(Target);

                    if (LegacyMode)
                    {
                        ModifyWorkbookToLegacyMode(workbook);
                    }

                    // This is empty only when the dialog was skipped.
                    if (string.IsNullOrEmpty(dialog.FileName))
                        dialog.FileName = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Excel export " + DateTime.Now.Ticks.ToString() + ".xlsx");

                    using (Stream stream = dialog.OpenFile())
                    {
                        XlsxFormatProvider provider = new XlsxFormatProvider();
                        provider.Export(workbook, stream);
                    }

                    if (OpenExcelWhenFinished)
                    {
                        // Try to open in Excel
                        try
                        {
                            MSOfficeUtils.OpenExcelDocument(dialog.FileName);
                        }
                        catch
                        {
                            // Okay try standard way
                            try
                            {
                                Process.Start(dialog.FileName);
                            }
                            catch (Exception ex)
                            {
                                env.Log.Error("Could not open excel", ex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a column of hours to the left of each column whose second row is formatted as a
        /// [h]:mm:ss duration, with a total in a new row below the data. For example, with columns
        /// Name and Duration, a column is inserted at c = 1, giving Name, Duration in hours,
        /// Duration. The extra c++ and the loop step then move c to 3, which reaches the re-read
        /// column count of 3 and ends the loop.
        /// </summary>
        private void ModifyWorkbookToLegacyMode(Workbook workbook)
        {
            foreach (var worksheet in workbook.Worksheets)
            {
                // Row index RowCount is the first row below the used range. The data rows visited
                // afterwards are 1 to sumRow - 1, with row 0 as the header.
                worksheet.Rows.Insert(worksheet.UsedCellRange.RowCount);  // Insert will shift everything down 
                var sumRow = worksheet.UsedCellRange.RowCount;
                for (int c = 0; c < worksheet.UsedCellRange.ColumnCount; c++)
                {
                    int exampleRow = 1; // assuming header and at least on data row exists
                    
                    var selection = worksheet.Cells.GetCellSelection(exampleRow, c);
                    var format = selection.GetFormat().Value;
                    if (format.FormatStringInfo.FormatType == Telerik.Windows.Documents.Spreadsheet.Formatting.FormatStrings.FormatStringType.DateTime
                        && format.FormatString == "[h]:mm:ss")
                    {
                        // This shifts the duration column right, so from here the original values
                        // are read at c + 1 and the new hours column is c.
                        worksheet.Columns.Insert(c);
                        // Insert empty cells in Legacy Mode
                        var legacyHeader = worksheet.Cells.GetCellSelection(0, c);
                        var oldHeader = worksheet.Cells.GetCellSelection(0, c + 1).GetValue().Value;
                        try
                        {
                            legacyHeader.SetValue(oldHeader.RawValue + " in hours");
                        }
                        catch
                        {
                            env.Log.Error(string.Format("Failed to set header value \"in Hours\" for column {0}", c), "ModifyWorkbookToLegacyMode");
                        }

                        double sum = 0;
                        for (int exportRow = 1; exportRow < sumRow; exportRow++)
                        {
                            var legacyCell = worksheet.Cells.GetCellSelection(exportRow, c);
                            var cell = worksheet.Cells.GetCellSelection(exportRow, c + 1).GetValue().Value;
                            double timespanValue;
                            // Durations are stored as fractions of a day; a raw value that doesn't
                            // parse as an invariant-culture number leaves the cell blank and is
                            // kept out of the sum.
                            if (Double.TryParse(cell.RawValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out timespanValue))
                            {
                                sum += timespanValue;

                                try
                                {
                                    // Converts days to hours, rounded to four decimals: a raw
                                    // 0.0625 gives 1.5.
                                    legacyCell.SetValue(Math.Round(timespanValue * 24, 4));
                                }
                                catch
                                {
                                    env.Log.Error(string.Format("Failed to set value \"in Hours\" for row {0} column {1}", exportRow, c), "ModifyWorkbookToLegacyMode");
                                }
                            }
                        }
                        var sumCell = worksheet.Cells.GetCellSelection(sumRow, c);
                        try
                        {
                            // The total is summed in days and converted once, so per-row rounding
                            // doesn't accumulate.
                            sumCell.SetValue(Math.Round(sum * 24, 4));
                        }
                        catch
                        {
                            env.Log.Error(string.Format("Failed to create sum column {0}", c), "ModifyWorkbookToLegacyMode");
                        }
                        // Skips the original duration column at c + 1, so it is not tested and
                        // converted again.
                        c++;
                    }
                }
            }
        }
    }
}
