/*
 * Holds everything tied to one report render (hidden window, view model, event handlers and the
 * produced Excel documents and views) and tears it down. Dispose hands cleanup to the dispatcher
 * helper, which runs a single guarded pass that detaches the stored handlers before disposing the
 * window and view model. The caller must store the same delegate instances it subscribed, or
 * detaching has no effect.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using System.Runtime.ExceptionServices;

namespace Library.Reports.Service
{
    public class ReportRenderContainer : IDisposable
    {
        private IDispatcherHelper _dispatcher;
        private readonly IEnvironment environment;

        /// <summary>
        /// Kept so teardown can unsubscribe this exact delegate from the window's dispatcher; a
        /// different instance would leave the original attached.
        /// </summary>
        public DispatcherUnhandledExceptionEventHandler WindowUnhandledExceptionHandler { get; set; }
        public EventHandler WindowContentRenderedHandler { get; set; }
        public Action<GridReportViewModel> ReportExecutedHandler { get; set; }

        private bool _disposed;
        public List<RenderedReportExcel> ExcelDocs { get; set; } = new List<RenderedReportExcel>();

        public List<FrameworkElement> RenderViews { get; set; } = new List<FrameworkElement>();

        public ReportRenderContainer(IDispatcherHelper dispatcher, IEnvironment environment)
        {
            _dispatcher = dispatcher;
            this.environment = environment;
        }

        public Size Size { get; set; }
        public ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem Report { get; set; }
        public Object Parameter { get; set; }
        public PageOrientation PageOrientation { get; set; }
        public GridReportViewModel ViewModel { get; set; }
        public PrintSettingHistory PrintSettingHistory { get; set; }
        public HwndSource RenderWindow { get; set; }

        [HandleProcessCorruptedStateExceptions]
        public void Dispose()
        {
            // Cleanup runs through the dispatcher helper's InvokeSynchronized with a 300000 limit
            // instead of directly on the calling thread.
            _dispatcher.InvokeSynchronized(DispatchedDispose, 300000);
        }

        [HandleProcessCorruptedStateExceptions]
        private void DispatchedDispose()
        {
            if (_disposed)
                return;
            // Set before any work, so a repeat call returns early even if the first pass threw
            // partway.
            _disposed = true;

            try
            {
                if (RenderWindow != null)
                {
                    if (WindowUnhandledExceptionHandler != null)
                        RenderWindow.Dispatcher.UnhandledException -= WindowUnhandledExceptionHandler;

                    if (WindowContentRenderedHandler != null)
                        RenderWindow.ContentRendered -= WindowContentRenderedHandler;

                    // Handlers are detached first so the disposed window no longer calls back into
                    // them.
                    RenderWindow.Dispose();

                    RenderWindow = null;
                }

                if (ViewModel != null)
                {
                    if (ReportExecutedHandler != null)
                        ViewModel.ReportExecuted -= ReportExecutedHandler;

                    ViewModel.Dispose();

                    ViewModel = null;
                }
            }
            catch (Exception exc)
            {
                // The flags show how far teardown got, e.g. "RenderWindow null: True ViewModel
                // null: False" means the window finished but the view model failed; the exception
                // is logged, not rethrown.
                environment.Log.Error($"Error in Dispose RenderWindow null: {RenderWindow == null} ViewModel null: {ViewModel == null}", exc, nameof(ReportRenderService));
            }
        }
    }
}
