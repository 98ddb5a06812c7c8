/*
 * Behavior action that writes the rows of a target RSGrid to a delimited text file through the
 * grid's Telerik CSV export, then tries to open the result. The save dialog is built every time
 * but shown only when ShowFileDialog is set; otherwise a timestamped file in the user's documents
 * folder is used. Paging is reset around the export, and opening the file falls back from Excel
 * automation to the shell.
 */
using ALNEVIO.RSProduction.Framework.UI.Controls;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.UIHelpers;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Windows.Interactivity;
using ALNEVIO.RSProduction.Utils.Automation;

namespace ALNEVIO.RSProduction.Framework.UI.Triggers
{
    public class ExportToCSV : TargetedTriggerAction<RSGrid>
    {
        public bool ShowFileDialog { get; set; } = false;

        public bool OpenExcelWhenFinished { get; set; } = true;

        IEnvironment env = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current;
        protected override void Invoke(object parameter)
        {
            if (Target != null)
            {
                var defaultExtension = "csv";

                SaveFileDialog dialog = new SaveFileDialog
                {
                    DefaultExt = defaultExtension,
                    Filter =
                        string.Format("{1} files (.{0})|*.{0}|All files (.)|*.*", defaultExtension, "Excel"),
                    FilterIndex = 1
                };

                // When ShowFileDialog is false the export always proceeds; a cancelled dialog ends
                // the action with nothing written.
                if (!ShowFileDialog || dialog.ShowDialog() == DialogResult.OK)
                {
                    string delimiter = env.Settings.ExportCSVSettings.Delimiter;

                    var options = new Telerik.Windows.Controls.GridViewCsvExportOptions();
                    // A missing or empty delimiter setting falls back to a pipe character.
                    options.ColumnDelimiter = !string.IsNullOrEmpty(delimiter) ? delimiter : "|";
                    options.Format = Telerik.Windows.Controls.ExportFormat.Csv;
                    options.ShowColumnHeaders = true;
                    // Invariant culture keeps numbers and dates in the file independent of the
                    // user's regional settings.
                    options.Culture = CultureInfo.InvariantCulture;

                    // This is empty only when the dialog was skipped; the tick count keeps
                    // repeated exports from reusing a name.
                    if (string.IsNullOrEmpty(dialog.FileName))
                        dialog.FileName = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "CSV export " + DateTime.Now.Ticks.ToString() + "." + defaultExtension);

                    RSGrid grid = this.Target;

                    int oldPageSize = 0;
                    int oldPageIndex = 0;

                    // Page index and size are saved and zeroed before the export, and both are put
                    // back after the file is written, size before index.
                    if (grid.PageControl != null)
                    {
                        oldPageSize = grid.PageControl.PageSize;
                        oldPageIndex = grid.PageControl.PageIndex;
                        grid.PageControl.PageIndex = 0;
                        grid.PageControl.PageSize = 0;
                    }

                    // OpenFile creates the file or truncates an existing one.
                    using (Stream stream = dialog.OpenFile())
                    {
                        grid.Export(stream, options);
                    }

                    if (grid.PageControl != null)
                    {
                        grid.PageControl.PageSize = oldPageSize;
                        grid.PageControl.PageIndex = oldPageIndex;
                    }

                    if (OpenExcelWhenFinished)
                    {
                        // Try to open in Excel
                        try
                        {
                            // Any failure here falls through to the shell's default handler for
                            // the file; only a failure of that second attempt is logged.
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

    }
}
