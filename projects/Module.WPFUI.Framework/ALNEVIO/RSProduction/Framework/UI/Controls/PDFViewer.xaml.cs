/*
 * Shows a PDF given by the FilePath dependency property and reloads it whenever the local file or
 * the web resource behind it changes. Setting FilePath runs the static callback, which passes the
 * new value to the instance PdfPathChanged. That method builds a Uri, loads it into the pdfViewer
 * element, replaces the FileSystemWatcher and restarts the web watch under a fresh
 * CancellationTokenSource. Watcher callbacks can arrive on other threads, so every reload goes
 * through the Dispatcher, and unloading the control disposes the watcher and cancels the web
 * watch.
 */
using ALNEVIO.RSProduction.Framework.UI.Model;
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Data;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    /// <summary>
    /// Interaction logic for PDFViewer.xaml.
    /// </summary>
    public partial class PDFViewer : UserControl
    {
        /// <summary>
        /// Cancels the web watch that is currently running; it is replaced on every path change and
        /// cancelled on unload.
        /// </summary>
        private CancellationTokenSource cancelationToken;
        public PDFViewer()
        {
            this.InitializeComponent();
            this.Unloaded += PDFViewer_Unloaded;
        }

        /// <summary>
        /// The handler unsubscribes itself first, so it runs once per subscription.
        /// </summary>
        private void PDFViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= PDFViewer_Unloaded;

            if (Watcher != null)
                Watcher.Dispose();
            if (cancelationToken != null)
                cancelationToken.Cancel();
        }

        public string FilePath
        {
            get
            {
                return (string)GetValue(FilePathProperty);
            }
            set
            {
                SetValue(FilePathProperty, value);
            }
        }
        /// <summary>
        /// Replaced on every path change, and the previous instance is disposed first so only one
        /// file watch stays active.
        /// </summary>
        public FileSystemWatcher Watcher { get; set; }
        /// <summary>
        /// The default is an empty string; the change callback runs only when a different value is
        /// set.
        /// </summary>
        public static readonly DependencyProperty FilePathProperty =
            DependencyProperty.Register("FilePath", typeof(string), typeof(PDFViewer), new PropertyMetadata("", PdfPathChanged));

        private static void PdfPathChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {

            PDFViewer SenderPDFViewer = (dependencyObject as PDFViewer);
            if (SenderPDFViewer != null)
            {
                string botInsertValue = eventArgs.NewValue as string;

                SenderPDFViewer.PdfPathChanged(botInsertValue);

            }

        }

        /// <summary>
        /// If the Uri cannot be built or the document cannot be loaded, the outer catch logs "Could
        /// not set URI" and no watch is started. The two inner try blocks are independent, so a
        /// failed file watch still lets the web watch start.
        /// </summary>
        public void PdfPathChanged(string value)
        {
            try
            {
                // The value must be an absolute path or URI: "C:\docs\a.pdf" becomes a file URI,
                // while a relative path or an empty string throws and falls to the outer catch.
                Uri uri = new Uri(value);
                pdfViewer.DocumentSource = new PdfDocumentSource(uri);

                try
                {
                    if (Watcher != null)
                        Watcher.Dispose();

                    // Both callbacks reload the uri captured here, not whatever FilePath holds at
                    // the time the event fires.
                    Watcher = FileSystemHelper.WatchPathForChanges(value, (sender, e) =>
                       {
                           UpdateDocumentSource(uri);
                       },
                    (sender, e) =>
                    {
                        UpdateDocumentSource(uri);
                    }, NotifyFilters.LastWrite | NotifyFilters.LastAccess | NotifyFilters.FileName | NotifyFilters.DirectoryName);
                }
                catch(Exception ex)
                {
                    ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Log.Error("Could not watch for file changes", ex, "PDFViewer");
                }

                try
                {
                    // The previous web watch is cancelled before a new token is created, so an old
                    // path never triggers reloads after the path changes.
                    if (cancelationToken != null)
                        cancelationToken.Cancel();

                    cancelationToken = new CancellationTokenSource();
                    WebWatcher.WatchURLForChanges(uri,(s) =>
                    {
                        UpdateDocumentSource(uri);
                    }, cancelationToken);
                }
                catch (Exception ex)
                {
                    ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Log.Error("Could not watch for web change", ex, "PDFViewer");
                }
            }
            catch (Exception ex)
            {
                ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Log.Error("Could not set URI", ex, "PDFViewer");
            }
            
        }

        private void UpdateDocumentSource(Uri uri)
        {
            // Invoke blocks the calling watcher thread until the UI thread has replaced the
            // document source.
            this.Dispatcher.Invoke(() =>
            {
                pdfViewer.DocumentSource = new PdfDocumentSource(uri);
            });
        }
    }
}
