/*
 * Renders a collection of reports off-screen, formats each with a stored Python script and exports
 * their grids to Excel streams before handing the containers to a callback. Only one render
 * session runs at a time across all instances: static state guarded by RenderQueueLock holds the
 * session number, start time and in-flight containers, and calls made while busy are queued as
 * closures and replayed when the session completes. A session flows from GeneratePrintContainers
 * through LoadReports (view models hosted in detached HwndSource windows, then a wait for render
 * readiness) to FormatReport per container and finally the recursive Excel export. A watchdog
 * started with each session releases it if it is still running after about ten minutes, and
 * CompleteRenderSession ignores stale session numbers, so whichever path finishes first ends the
 * session.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Controls;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Layout;
using ALNEVIO.RSProduction.Utils;
using Library.GUIControls.Helpers;
using Microsoft.Practices.Unity;

namespace Library.Reports.Service
{
    public class ReportRenderService : IReportRenderService
    {
        /// <summary>
        /// Guards isRendering, renderSession, renderStart and queuedExecutions; being static, the
        /// one-session-at-a-time rule spans every instance of the service, and the watchdog also
        /// reads inFlightPrintContainers under it.
        /// </summary>
        private static readonly object RenderQueueLock = new object();
        /// <summary>
        /// True from the moment a session starts until CompleteRenderSession clears it; while true,
        /// new LoadAndRenderReports calls are queued instead of run.
        /// </summary>
        private static bool isRendering = false;
        /// <summary>
        /// Incremented when a session starts and again when it completes, so a captured number
        /// matches only while that session is current; e.g. start makes it 5, completion makes it
        /// 6, so a late watchdog or a second completion for 5 sees 6 and does nothing.
        /// </summary>
        private static int renderSession = 0;
        /// <summary>
        /// Start time of the current session, checked by the watchdog before it forces a release.
        /// </summary>
        private static DateTime renderStart;
        /// <summary>
        /// Containers of the current session, exposed so the watchdog can signal and dispose them;
        /// cleared only while it still refers to the same list.
        /// </summary>
        private static List<ReportRenderContainer> inFlightPrintContainers;
        /// <summary>
        /// Calls that arrived while busy, as closures capturing their original arguments; replayed
        /// one at a time in arrival order.
        /// </summary>
        private static Queue<Action> queuedExecutions = new Queue<Action>();

        /// <summary>
        /// Used to resolve report view models and the Python host.
        /// </summary>
        private IUnityContainer _container;
        private IDispatcherHelper _dispatcherHelper;
        private IEnvironment _environment;

        public ReportRenderService(IUnityContainer container, IDispatcherHelper dispatcherHelper, IEnvironment environment)
        {
            _container = container;
            _dispatcherHelper = dispatcherHelper;
            _environment = environment;
        }

        /// <summary>
        /// Entry point; being async void, callers cannot await it, so results arrive only through
        /// the callback, which runs only when every step completes without an unhandled exception.
        /// The containers are disposed in the finally block right after the callback returns, so
        /// the callback must use their data before returning. extraRenderTime is the pause in
        /// milliseconds after all reports are data-ready. The attribute lets
        /// AccessViolationException reach the catch below instead of ending the process.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public async void LoadAndRenderReports(dynamic reportCollection, Action<List<ReportRenderContainer>> reportsLoadedAndRendered,
            int extraRenderTime = 15000)
        {
            // Session number this call owns; passed to the watchdog and to CompleteRenderSession
            // so only this session can be released by them.
            int session;
            lock (RenderQueueLock)
            {
                // While busy, the call is stored as a closure that re-enters this method with the
                // same arguments; when replayed it goes through this same check again.
                if (isRendering)
                {
                    _environment.Log.Information("LoadAndRenderReports Add to queue", nameof(ReportRenderService));
                    queuedExecutions.Enqueue(() => LoadAndRenderReports(reportCollection, reportsLoadedAndRendered, extraRenderTime));
                    return;
                }

                isRendering = true;
                // Pre-increment gives a number different from every earlier session's.
                session = ++renderSession;
                renderStart = DateTime.Now;
            }

            List<ReportRenderContainer> printContainers = null;
            // Cancelled in finally so the watchdog stops once the session ends normally.
            var watchdogCts = new CancellationTokenSource();

            try
            {
                _environment.Log.Information($"Starting to load report collection: {reportCollection.ToString()}:{reportCollection.ID.ToString()}", nameof(ReportRenderService));
                // The argument is dynamic, so the call is dynamically bound and its result is
                // dynamic; the as-cast brings it back to the static list type.
                printContainers = GeneratePrintContainers(reportCollection) as List<ReportRenderContainer>;
                // Published before the watchdog starts so a timeout can reach these containers.
                inFlightPrintContainers = printContainers;
                // Started without awaiting; it ends through the token cancelled in finally or by
                // releasing the session itself.
                _ = RunWatchdogAsync(session, watchdogCts.Token);

                try
                {
                    // Load failures, including timeouts, are only logged; formatting and export
                    // continue with whatever state the containers reached.
                    await LoadReports(printContainers, extraRenderTime);
                }
                catch (Exception exception)
                {
                    _environment.Log.Error("Loading reports timeout", exception, nameof(ReportRenderService));
                }

                // Each FormatReport is awaited before the next starts, so formatting of containers
                // never overlaps.
                foreach (var printContainer in printContainers)
                {
                    await FormatReport(printContainer);
                }
                // An empty invocation at ContextIdle priority lets the dispatcher process the work
                // queued above that level by formatting before export begins.
                _dispatcherHelper.InvokeSynchronized(() => { }, DispatcherPriority.ContextIdle);

                // Excel export phase: grids are gathered from the view model and, recursively,
                // from nested child report view models.
                foreach (var printContainer in printContainers)
                {
                    var gridFilters = new List<GridFilterViewModel>();
                    var templateFilters = new List<TemplateFilterViewModel>();
                    CollectExcelExportableFilters(printContainer.ViewModel, gridFilters, templateFilters);

                    foreach (var gridFilter in gridFilters)
                    {
                        try
                        {
                            _dispatcherHelper.InvokeSynchronized(() =>
                            {
                                // Filters whose view was never created are skipped.
                                if (gridFilter.View == null) return;

                                // Dynamic member access on the view; an exception that propagates
                                // out of the dispatcher call is logged below and the loop moves to
                                // the next filter.
                                var grid = ((dynamic)gridFilter.View).grdGridView as RSGrid;
                                if (grid == null) return;

                                // Each grid yields its own RenderedReportExcel tagged with the
                                // container's report name and ID, so several documents can share
                                // the same name.
                                var excelStream = ExcelExportHelper.ExportToStream(grid);

                                printContainer.ExcelDocs.Add(new RenderedReportExcel(
                                    excelStream, printContainer.Report.GetUIName(), printContainer.Report.ID));
                            }, timeoutInMs: 60000);
                        }
                        catch (Exception exception)
                        {
                            _environment.Log.Error("Failed to export grid to Excel", exception, nameof(ReportRenderService));
                        }
                    }

                    // Per-container set: the same grid can be reachable from several template
                    // filters, and HashSet.Add returning false skips those repeats; grids exported
                    // through grid filters above are not in this set.
                    var alreadyExportedGrids = new HashSet<RSGrid>();

                    foreach (var templateFilter in templateFilters)
                    {
                        try
                        {
                            _dispatcherHelper.InvokeSynchronized(() =>
                            {
                                if (templateFilter.View == null) return;

                                // Walks the whole visual subtree of the template view,
                                // depth-first.
                                foreach (var grid in FindVisualChildren<RSGrid>(templateFilter.View as DependencyObject))
                                {
                                    if (alreadyExportedGrids.Add(grid))
                                    {
                                        var excelStream = ExcelExportHelper.ExportToStream(grid);

                                        printContainer.ExcelDocs.Add(new RenderedReportExcel(
                                            excelStream, printContainer.Report.GetUIName(), printContainer.Report.ID));
                                    }
                                }
                            }, timeoutInMs: 60000);
                        }
                        catch (Exception exception)
                        {
                            _environment.Log.Error("Failed to export template grid to Excel", exception, nameof(ReportRenderService));
                        }
                    }
                }

                // The containers are still alive here; they are disposed in the finally block once
                // this call returns.
                reportsLoadedAndRendered(printContainers);
            }
            catch (AccessViolationException exception)
            {
                _environment.Log.Error("Error in LoadAndRenderReports (at least the application didn't crash)", exception, nameof(ReportRenderService));
            }
            catch (Exception exception)
            {
                _environment.Log.Error("Error in LoadAndRenderReports", exception, nameof(ReportRenderService));
            }
            finally
            {
                // Cancelling before disposing ends the watchdog's pending delay with
                // OperationCanceledException, its normal exit.
                watchdogCts.Cancel();
                watchdogCts.Dispose();
                // Runs even when the callback was never reached, so containers are disposed on
                // every exit path.
                DisposePrintContainers(printContainers);
                // The watchdog may already have released this session and let a queued call
                // publish its own list; the reference check keeps that newer list from being
                // cleared.
                if (ReferenceEquals(inFlightPrintContainers, printContainers))
                {
                    inFlightPrintContainers = null;
                }
                // No-op if the watchdog already completed this session.
                CompleteRenderSession(session);
            }

        }

        /// <summary>
        /// Waits eleven minutes; if this session is still current and more than ten minutes have
        /// passed since renderStart, signals a render-ready timeout to each view model, disposes
        /// the containers and releases the session so queued calls can run. E.g. a session started
        /// at 0 minutes is checked at about 11, and 11 &gt; 10 passes.
        /// </summary>
        private async Task RunWatchdogAsync(int session, CancellationToken token)
        {
            try
            {
                await Task.Delay(TimeSpan.FromMinutes(11), token).ConfigureAwait(false);
                // Covers cancellation that arrives just as the delay completes.
                if (token.IsCancellationRequested) return;
                var release = false;

                lock (RenderQueueLock)
                {
                    // The session already completed, or a newer one is running; nothing to
                    // release.
                    if (!isRendering || renderSession != session) return;
                    if ((DateTime.Now - renderStart).TotalMinutes <= 10) return;

                    _environment.Log.Error("LoadAndRenderReports Timeout", nameof(ReportRenderService));

                    var pending = inFlightPrintContainers;
                    if (pending != null)
                    {
                        foreach (var container in pending)
                        {
                            try
                            {
                                // The same signal WaitForRenderReadyAsync sends on cancellation;
                                // failures are logged per container so the others still get it.
                                container?.ViewModel?.SignalRenderReadyTimeout();
                            }
                            catch (Exception exception)
                            {
                                _environment.Log.Error("Watchdog SignalRenderReadyTimeout failed", exception, nameof(ReportRenderService));
                            }
                        }
                        // The main method's finally later calls DisposePrintContainers on this
                        // same list as well.
                        DisposePrintContainers(pending);
                        if (ReferenceEquals(inFlightPrintContainers, pending))
                        {
                            inFlightPrintContainers = null;
                        }
                    }

                    // CompleteRenderSession is called after leaving the lock because it
                    // synchronously runs the next queued call, which should not start while this
                    // lock is held.
                    release = true;
                }

                if (release)
                {
                    CompleteRenderSession(session);
                }
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>
        /// Releases a session at most once: the first caller with the matching number clears the
        /// flag, bumps the counter and dequeues at most one queued call; any later caller with the
        /// same number returns early. The queued call runs on the caller's thread until its first
        /// await.
        /// </summary>
        private void CompleteRenderSession(int session)
        {
            Action nextQueuedExecution = null;

            lock (RenderQueueLock)
            {
                if (!isRendering || renderSession != session)
                {
                    return;
                }

                isRendering = false;
                // Makes the finished session's number stale for the other completion path.
                renderSession++;

                if (queuedExecutions.Count > 0)
                {
                    nextQueuedExecution = queuedExecutions.Dequeue();
                    _environment.Log.Error($"Start new from queue done : {queuedExecutions.Count} left", nameof(ReportRenderService));
                }
                else
                {
                    _environment.Log.Information("No more in queue and rendering is done.", nameof(ReportRenderService));
                }
            }

            if (nextQueuedExecution != null)
            {
                // Invoked outside the lock; the flag is already false, so the replay takes the
                // session itself unless another call started first, in which case it is queued
                // again at the back.
                nextQueuedExecution();
            }
        }

        /// <summary>
        /// A null list is ignored; each container is disposed on its own, and a failure is logged
        /// so the rest are still disposed.
        /// </summary>
        private void DisposePrintContainers(List<ReportRenderContainer> printContainers)
        {
            if (printContainers == null) return;

            foreach (var printContainer in printContainers)
            {
                try
                {
                    printContainer?.Dispose();
                }
                catch (Exception exception)
                {
                    _environment.Log.Error("Error disposing print container", exception, nameof(ReportRenderService));
                }
            }
        }

        /// <summary>
        /// Builds one container per entry in reportCollection.Reports, in order; entries are
        /// dynamic, so members they lack fail only at runtime. Each container gets the entry's
        /// inner Report, its size and its page orientation.
        /// </summary>
        private List<ReportRenderContainer> GeneratePrintContainers(dynamic reportCollection)
        {
            var printContainers = new List<ReportRenderContainer>();

            foreach (var report in reportCollection.Reports)
            {
                Size size;

                // PropertyExists is checked first so entries without a Size member fall back to
                // the default instead of throwing.
                if (TypeHelper.PropertyExists(report, "Size") && report.Size != null)
                    size = new Size(report.Size.Width, report.Size.Height);
                else
                {
                    size = new Size(1123, 794);
                }

                // Landscape when PaperOrientation is null; any orientation ID other than
                // RSPageOrientationLandScape gives Portrait.
                var pageOrientation = PageOrientation.Landscape;

                if (report.PaperOrientation != null)
                    pageOrientation = report.PaperOrientation.ID == RSInstances.RSPageOrientationLandScape
                        ? PageOrientation.Landscape
                        : PageOrientation.Portrait;

                // Parameter is not set here, so GetReportViewModel receives its current value and
                // substitutes a new object for null.
                printContainers.Add(new ReportRenderContainer(_dispatcherHelper, _environment)
                {
                    Report = report.Report,
                    PageOrientation = pageOrientation,
                    Size = size,
                });
            }

            return printContainers;
        }

        /// <summary>
        /// Builds view models and off-screen windows through the dispatcher with a five-minute call
        /// timeout, then waits for the containers that got a view model to become render-ready,
        /// bounded by another five-minute token.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private async Task LoadReports(List<ReportRenderContainer> printContainers, int extraRenderTime = 15000)
        {
            _dispatcherHelper.InvokeSynchronized(() =>
            {
                LoadWindow(printContainers);
            }, timeoutInMs: 300000);

            // Containers whose view model could not be created are left out of the wait; with none
            // left the method returns at once.
            var pending = printContainers?.Where(c => c.ViewModel != null).ToList()
                          ?? new List<ReportRenderContainer>();
            if (pending.Count == 0) return;

            // When this fires, WaitForRenderReadyAsync switches to its timeout path instead of
            // waiting further.
            using var timeoutCts = new CancellationTokenSource(TimeSpan.FromMinutes(5));
            try
            {
                await WaitForRenderReadyAsync(pending, extraRenderTime, timeoutCts.Token);
            }
            finally
            {
                timeoutCts.Cancel();
            }
        }

        /// <summary>
        /// Called inside a dispatcher invocation. For each container it resolves a view model,
        /// hooks a logging handler on ReportExecuted, creates a hidden HwndSource sized to the
        /// container and hosts and lays out the view; a failure in one container is logged and the
        /// loop goes on. Only after every view is hosted does a second pass call
        /// EnsureUnstartedReportsExecute.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        private void LoadWindow(List<ReportRenderContainer> printContainers)
        {
            try
            {
                if (printContainers == null || printContainers.Count == 0) return;

                foreach (var printContainer in printContainers)
                {
                    HwndSource window = null;
                    try
                    {
                        // A null Report yields a null view model, which is skipped just below.
                        printContainer.ViewModel = GetReportViewModel(printContainer.Report, printContainer.Parameter);
                        _environment.Log.Information($"LoadWindow - create for {printContainer.Report} {printContainer.ViewModel?.GetRenderReadinessDiagnostics()}", nameof(ReportRenderService));

                        if (printContainer.ViewModel == null)
                        {
                            _environment.Log.Information($"Skipped print container because ViewModel was null {printContainer.Report?.ToString()}", nameof(ReportRenderService));
                            continue;
                        }

                        // This handler only logs diagnostics; the readiness wait goes through
                        // WaitUntilRenderReadyAsync, not through this event.
                        printContainer.ReportExecutedHandler = (x) =>
                        {
                            _environment.Log.Information($"ReportExecuted {printContainer.Report} {x.GetRenderReadinessDiagnostics()}", nameof(ReportRenderService));
                        };
                        printContainer.ViewModel.ReportExecuted = printContainer.ReportExecutedHandler;

                        // Only logs; the initial load had already finished before the view was
                        // attached.
                        if (printContainer.ViewModel.HasCompletedInitialLoad)
                        {
                            _environment.Log.Warning($"LoadWindow - report already executed during ViewModel construction. Waiting for nested readiness. {printContainer.ViewModel.GetRenderReadinessDiagnostics()}", nameof(ReportRenderService));
                        }

                        // PositionX and PositionY of -20000 place the window far outside any
                        // screen; Math.Max keeps each dimension at least 1, e.g. a width of 0.4
                        // casts to 0 and becomes 1.
                        var parameters = new HwndSourceParameters("ReportRenderWindow")
                        {
                            Width = Math.Max(1, (int)printContainer.Size.Width),
                            Height = Math.Max(1, (int)printContainer.Size.Height),
                            PositionX = -20000,
                            PositionY = -20000
                        };

                        // An HwndSource belongs to the dispatcher of the thread that creates it,
                        // which is the dispatcher used by the Invoke below.
                        window = new HwndSource(parameters);
                        // Assigned before hosting so the container still references the window if
                        // a later step throws.
                        printContainer.RenderWindow = window;
                        window.Dispatcher.Invoke(() =>
                        {
                            try
                            {
                                var reportView = printContainer.ViewModel.View as FrameworkElement;
                                window.RootVisual = reportView;
                                // Report execution can finish during ViewModel construction,
                                // so give the detached host its measured and arranged size right away.
                                if (reportView != null)
                                {
                                    reportView.Measure(printContainer.Size);
                                    reportView.Arrange(new Rect(printContainer.Size));
                                    reportView.UpdateLayout();
                                }
                             }
                             catch (Exception exception)
                            {
                                _environment.Log.Error("LoadWindow - inside dispatcher - Error building report", exception, nameof(ReportRenderService));
                            }
                            try
                            {
                                // After the first arrange, the window resizes itself to the
                                // content's desired size, so it may no longer match
                                // container.Size; later relayouts still measure against
                                // container.Size.
                                window.SizeToContent = SizeToContent.WidthAndHeight;
                            }
                            catch (Exception exception)
                            {
                                _environment.Log.Error("LoadWindow - SizeToContent - Error building report", exception, nameof(ReportRenderService));
                            }
                        });

                        // On the server, ReportExecuted may not fire after the view is attached;
                        // force filter execution there only.
                        if (_environment.IsServer && !printContainer.ViewModel.HasCompletedInitialLoad)
                        {
                            _environment.Log.Warning($"LoadWindow - ReportExecuted did not fire after attaching view. Forcing filter execution. {printContainer.ViewModel.GetRenderReadinessDiagnostics()}", nameof(ReportRenderService));
                            printContainer.ViewModel.ForceFilterExecution();
                        }
                    }
                    catch (Exception exception)
                    {
                        _environment.Log.Error("Error building report", exception, nameof(ReportRenderService));
                        // Keeps a window created before the failure attached to its container
                        // instead of leaving it unreferenced.
                        if (printContainer.RenderWindow == null && window != null)
                        {
                            printContainer.RenderWindow = window;
                        }
                    }
                }

                // Second pass after every view is hosted; ToList takes a snapshot of the
                // containers that have a view model.
                foreach (var printContainer in printContainers.Where(c => c.ViewModel != null).ToList())
                {
                    printContainer.ViewModel.EnsureUnstartedReportsExecute();
                }

            }
            catch (Exception exception)
            {
                _environment.Log.Error("Error in LoadWindow", exception, nameof(ReportRenderService));
            }
        }

        /// <summary>
        /// Waits for every pending view model at once. On success it flushes layout, pauses
        /// extraRenderTime and flushes again. On cancellation, thrown or observed afterwards, it
        /// forces unstarted executions and flushes once. On any other exception it forces
        /// executions and signals a timeout to each view model without flushing.
        /// </summary>
        private async Task WaitForRenderReadyAsync(List<ReportRenderContainer> pending, int extraRenderTime, CancellationToken cancellationToken)
        {
            try
            {
                // If cancelled, signal a render-ready timeout so the pending waits unblock
                using (cancellationToken.Register(() =>
                {
                    // Runs when the token is cancelled, so pending waits receive the timeout
                    // signal.
                    foreach (var p in pending) p.ViewModel?.SignalRenderReadyTimeout();
                }))
                {
                    await Task.WhenAll(pending.Select(async printContainer =>
                    {
                        _environment.Log.Information($"Waiting for render ready {printContainer.Report} {printContainer.ViewModel.GetRenderReadinessDiagnostics()}", nameof(ReportRenderService));
                        await printContainer.ViewModel.WaitUntilRenderReadyAsync(cancellationToken).ConfigureAwait(false);
                        // After cancellation a wait may have returned because of the signal, so
                        // "Data ready" is not logged then.
                        if (!cancellationToken.IsCancellationRequested)
                        {
                            _environment.Log.Information($"Data ready {printContainer.Report} {printContainer.ViewModel.GetRenderReadinessDiagnostics()}", nameof(ReportRenderService));
                        }
                    })).ConfigureAwait(false);

                    // The waits can return normally after the timeout signal instead of throwing;
                    // this check sends that case to the timeout path too, while thrown
                    // cancellations go to the catch.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        OnRenderReadyTimeout(pending);
                        FlushRenderedViews(pending);
                        return;
                    }

                    // Awaiting a real delay with ConfigureAwait(false) moves the remaining steps
                    // off the caller's synchronization context.
                    await Task.Delay(1).ConfigureAwait(false);
                    _environment.Log.Information($"All reports data-ready. Flushing visual render extraRenderTime={extraRenderTime}ms", nameof(ReportRenderService));
                    FlushRenderedViews(pending);

                    // E.g. the default 15000 gives a 15-second pause between the two flushes; zero
                    // or a negative value skips it. Cancellation during the pause throws and goes
                    // to the timeout catch.
                    if (extraRenderTime > 0)
                    {
                        await Task.Delay(extraRenderTime, cancellationToken).ConfigureAwait(false);
                    }

                    // Picks up layout changes that appeared during the pause.
                    FlushRenderedViews(pending);

                    foreach (var printContainer in pending)
                    {
                        _environment.Log.Information($"Finished report (render ready) : {printContainer.Report} {printContainer.ViewModel.GetRenderReadinessDiagnostics()}", nameof(ReportRenderService));
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Reached when the wait or the pause throws because the five-minute token fired.
                OnRenderReadyTimeout(pending);
                FlushRenderedViews(pending);
            }
            catch (Exception exception)
            {
                _environment.Log.Error("Error waiting for report render readiness", exception, nameof(ReportRenderService));
                // Unlike the timeout paths, no layout flush happens here.
                TryForcePendingReportExecution(pending);
                foreach (var printContainer in pending)
                {
                    printContainer.ViewModel?.SignalRenderReadyTimeout();
                }
            }
        }

        /// <summary>
        /// Logs the timeout and hands over to TryForcePendingReportExecution.
        /// </summary>
        private void OnRenderReadyTimeout(List<ReportRenderContainer> pending)
        {
            _environment.Log.Error("Loading reports took to long, let's assume it's done and ReportExecuted never fired.", nameof(ReportRenderService));
            TryForcePendingReportExecution(pending);
        }

        /// <summary>
        /// Relayouts every pending view on the dispatcher, then makes empty synchronous invocations
        /// at Loaded, Render and ContextIdle priority; ContextIdle is the lowest of the three, so
        /// the last call runs only after work queued at higher priorities.
        /// </summary>
        private void FlushRenderedViews(List<ReportRenderContainer> pending)
        {
                _dispatcherHelper.InvokeSynchronized(() =>
                {
                    foreach (var printContainer in pending)
                    {
                        RelayoutRenderView(printContainer);
                    }
                }, timeoutInMs: 60000);

            _dispatcherHelper.InvokeSynchronized(() => { }, DispatcherPriority.Loaded, timeoutInMs: 300000);
            _dispatcherHelper.InvokeSynchronized(() => { }, DispatcherPriority.Render, timeoutInMs: 300000);
            _dispatcherHelper.InvokeSynchronized(() => { }, DispatcherPriority.ContextIdle, timeoutInMs: 300000);
        }

        /// <summary>
        /// Lays out the view at exactly the container's size; a missing view model or a view that
        /// is not a FrameworkElement is ignored, and exceptions are logged rather than thrown.
        /// </summary>
        private void RelayoutRenderView(ReportRenderContainer printContainer)
        {
            try
            {
                var view = printContainer?.ViewModel?.View as FrameworkElement;
                if (view == null) return;

                // Arrange uses the container size that was chosen during report setup.
                view.Measure(printContainer.Size);
                view.Arrange(new Rect(printContainer.Size));
                view.UpdateLayout();
            }
            catch (Exception exception)
            {
                _environment.Log.Error("RelayoutRenderView failed", exception, nameof(ReportRenderService));
            }
        }

        /// <summary>
        /// On the dispatcher, logs readiness diagnostics for every container with a view model and
        /// calls EnsureUnstartedReportsExecute only on those not yet render-ready; failures,
        /// including a dispatcher timeout, are logged.
        /// </summary>
        private void TryForcePendingReportExecution(List<ReportRenderContainer> printContainers)
        {
            try
            {
                _dispatcherHelper.InvokeSynchronized(() =>
                {
                    foreach (var printContainer in printContainers)
                    {
                        if (printContainer?.ViewModel != null)
                        {
                            _environment.Log.Error($"Timeout readiness: {printContainer.ViewModel.GetRenderReadinessDiagnostics()}", nameof(ReportRenderService));
                            if (!printContainer.ViewModel.IsRenderReady())
                            {
                                printContainer.ViewModel.EnsureUnstartedReportsExecute();
                            }
                        }
                    }
                }, timeoutInMs: 60000);
            }
            catch (Exception exception)
            {
                _environment.Log.Error("TryForcePendingReportExecution failed", exception, nameof(ReportRenderService));
            }
        }

        /// <summary>
        /// Runs its steps in a task from Task.Factory.StartNew that the caller awaits: relayout,
        /// empty dispatcher invocations at Render and ContextIdle priority, then on the dispatcher
        /// hide cell backgrounds, move the printable content into a new wrapper grid and format
        /// each wrapper with the stored script. margin defaults to a zero Thickness.
        /// </summary>
        private Task FormatReport(ReportRenderContainer reportRenderContainer, Thickness margin = default(Thickness))
        {
            return Task.Factory.StartNew(() =>
            {
                _dispatcherHelper.InvokeSynchronized(() => RelayoutRenderView(reportRenderContainer), timeoutInMs: 60000);
                _dispatcherHelper.InvokeSynchronized(() => { }, DispatcherPriority.Render);
                _dispatcherHelper.InvokeSynchronized(() => { }, DispatcherPriority.ContextIdle);
                _dispatcherHelper.InvokeSynchronized(() =>
                {
                    _environment.Log.Information($"FormatReport start {reportRenderContainer.Report} {reportRenderContainer.ViewModel?.GetRenderReadinessDiagnostics()}", nameof(ReportRenderService));
                    // Backgrounds are hidden before the content is taken out, so the extracted
                    // view is formatted without them.
                    SetCellBackgroundVisibility(reportRenderContainer, Visibility.Collapsed);
                    ExtractRenderViews(reportRenderContainer);

                    if (reportRenderContainer.ViewModel != null)
                    {
                        foreach (var frameworkElement in reportRenderContainer.RenderViews)
                        {
                            // ExtractRenderViews adds at most one view per call, so each container
                            // normally gets one history entry here.
                            reportRenderContainer.PrintSettingHistory = GetPrintSettingHistory(frameworkElement);
                            FormatReport(frameworkElement, reportRenderContainer.PageOrientation,
                                reportRenderContainer.Size, margin);
                        }
                    }
                    else
                    {
                        reportRenderContainer.PrintSettingHistory = new PrintSettingHistory();
                        _environment.Log.Error("ReportRenderService Error x01 : We only have support for GridReportViewModel at the moment", nameof(ReportRenderService));
                    }

                }, timeoutInMs: 60000);
            });
        }

        /// <summary>
        /// Applies the visibility to every printable object whose provider is a GridLayoutViewModel
        /// and to the view model's layout; a null anywhere in a chain skips that part.
        /// </summary>
        private void SetCellBackgroundVisibility(ReportRenderContainer printContainer, Visibility visibility)
        {
            printContainer?.ViewModel?.PrintableObjects?.ForEach(x =>
                (x.PrintObjectProvider as GridLayoutViewModel)?.CellBackgroundVisibility(visibility));

            printContainer?.ViewModel?.Layout?.CellBackgroundVisibility(visibility);
        }

        /// <summary>
        /// Records the element's parent, its grid row and column only when that parent is a Grid,
        /// and its current actual size.
        /// </summary>
        private PrintSettingHistory GetPrintSettingHistory(FrameworkElement frameworkElement)
        {
            var printSettingHistory = new PrintSettingHistory();
            printSettingHistory.OldParent = frameworkElement.Parent;
            if (printSettingHistory.OldParent is Grid)
            {
                printSettingHistory.OldRow = Grid.GetRow(frameworkElement);
                printSettingHistory.OldColumn = Grid.GetColumn(frameworkElement);
            }

            printSettingHistory.OldHeight = frameworkElement.ActualHeight;
            printSettingHistory.OldWidth = frameworkElement.ActualWidth;

            return printSettingHistory;
        }

        /// <summary>
        /// Swaps width and height so the size agrees with the orientation, e.g. Landscape with
        /// 794x1123 becomes 1123x794 and Portrait with 1123x794 becomes 794x1123; a square size is
        /// unchanged. Any exception, including from the script, is logged and not rethrown.
        /// </summary>
        private void FormatReport(FrameworkElement view, PageOrientation pageOrientation, Size size, Thickness margin)
        {
            try
            {
                if ((pageOrientation == PageOrientation.Landscape && size.Width < size.Height) ||
                    (pageOrientation == PageOrientation.Portrait && size.Width > size.Height))
                    size = new Size(size.Height, size.Width);

                // The script source is the Code.Value of the model item with this fixed ID, read
                // dynamically; a missing item or member throws and is logged below.
                string printLayout = ((dynamic)_environment.Model.GetItem(new Guid("be12fe0a-3ad4-4801-b53d-49a9972ca462"))).Code.Value;

                FormatWithPythonScript(view, pageOrientation, size, margin, printLayout);
            }
            catch (Exception exception)
            {
                _environment.Log.Error("Error while printing", exception, nameof(ReportRenderService));
            }
        }

        /// <summary>
        /// Each call gets a fresh console scope from the resolved Python host; the element,
        /// orientation, size and margin are exposed as variables, and extentSize and size receive
        /// the same value.
        /// </summary>
        private void FormatWithPythonScript(FrameworkElement frameworkElement, PageOrientation pageOrientation, Size size,
                                            Thickness margin, string script)
        {
            var host = _container.Resolve<ALNEVIO.RSProduction.Framework.Scripting.IPythonHost>();

            var scope = host.CreateConsoleScope();

            scope.SetVariable("_environment", _environment);
            scope.SetVariable("_container", _container);

            scope.SetVariable("frameworkElement", frameworkElement);
            scope.SetVariable("pageOrientation", pageOrientation);
            scope.SetVariable("extentSize", size);
            scope.SetVariable("size", size);
            scope.SetVariable("margin", margin);

            string[] preImports = new string[]
            {
                "import sys",
                "import System",
                "import clr",
                "clr.ImportExtensions(System.Linq)",
                "from System import *",
                "from DataRepositoryShared import *",
                "from ALNEVIO.RSProduction.Framework.Data.Model import *"
            };

            // The import lines are joined with newlines and followed by one more, so the stored
            // script starts on its own line after them.
            script = string.Join("\n", preImports) + "\n" + script;

            host.ExecuteExpression(script, scope);
        }

        /// <summary>
        /// A null report gives null; otherwise the view model is resolved with constructor
        /// parameters overridden by name, so these names must match its constructor. A null
        /// parameters value becomes a new object so the override is never null.
        /// </summary>
        private GridReportViewModel GetReportViewModel(dynamic report, dynamic parameters)
        {
            if (parameters == null)
            {
                parameters = new object();
            }

            if (report != null)
            {
                return _container.Resolve<GridReportViewModel>(
                    new ParameterOverride("reportViewItem", report),
                    new ParameterOverride("useToolBar", true),
                    new ParameterOverride("overrideInitialSettingsString", ""),
                    new ParameterOverride("parameters", parameters));
            }

            return null;
        }

        /// <summary>
        /// Uses the first printable object's content, with a header built by its provider, when any
        /// exist; otherwise the view model's SinglePrintableObject with no header. Only the first
        /// printable object is used, and every printable object is disposed afterwards.
        /// </summary>
        private void ExtractRenderViews(ReportRenderContainer reportRenderContainer)
        {
            if (reportRenderContainer.ViewModel == null)
            {
                _environment.Log.Error("Report render container doesn't contain a viewmodel", nameof(ReportRenderService));
                return;
            }

            var printObjects = reportRenderContainer.ViewModel?.PrintableObjects;
            _environment.Log.Information($"ExtractRenderViews printObjects={printObjects?.Count ?? 0} {reportRenderContainer.ViewModel?.GetRenderReadinessDiagnostics()}", nameof(ReportRenderService));
            if (printObjects != null && printObjects.Count > 0)
            {
                FrameworkElement content = printObjects.FirstOrDefault()?.PrintableObject as FrameworkElement;

                var provider = printObjects.FirstOrDefault()?.PrintObjectProvider as GridLayoutViewModel;
                if (provider != null)
                {
                    _environment.Log.Information($"ExtractRenderViews header {provider.GetHeaderRenderDiagnostics()}", nameof(ReportRenderService));
                }
                // The header is placed above the content by GetRenderView.
                var header = printObjects.FirstOrDefault()?.PrintObjectProvider.BuildHeaderContent();
                if (content != null)
                {
                    reportRenderContainer.RenderViews.Add(GetRenderView(content, header));
                }
                else
                {
                    _environment.Log.Error("Failed to get content from printObjects", nameof(ReportRenderService));
                }
            }
            else
            {
                FrameworkElement content = reportRenderContainer.ViewModel.SinglePrintableObject as FrameworkElement;

                if (content != null)
                {
                    reportRenderContainer.RenderViews.Add(GetRenderView(content, null));
                }
                else
                {
                    _environment.Log.Error("Failed to get content from SinglePrintableObject", nameof(ReportRenderService));
                }
            }

            // Disposal comes after the content has been moved into the render view.
            printObjects?.ForEach(x => x.Dispose());
        }

        /// <summary>
        /// A WPF element can have only one parent, so the content is first detached from its visual
        /// parent, or its logical parent when there is no visual one. Parent types are compared
        /// exactly, so subclasses fall to the last branch, which returns a placeholder grid with a
        /// message instead of the content.
        /// </summary>
        private Grid GetRenderView(FrameworkElement content, FrameworkElement header)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(content);
            if (parent == null)
                parent = content.Parent;

            if (parent != null)
            {
                var parentType = parent.GetType();

                if (parentType == typeof(Grid))
                {
                    (parent as Grid).Children.Remove(content);
                }
                else if (parentType == typeof(ScrollViewer))
                {
                    (parent as ScrollViewer).Content = null;
                }
                else if (parentType == typeof(ScrollContentPresenter) && content.Parent is ScrollViewer)
                {
                    (content.Parent as ScrollViewer).Content = null;
                    (parent as ScrollContentPresenter).Content = null;
                }
                else if (parentType == typeof(ContentPresenter))
                {
                    (parent as ContentPresenter).Content = null;
                }
                else
                {
                    return new Grid
                    {
                        Background = Brushes.White,
                        Children = { new TextBlock { Text = "Could not remove parent", Foreground = Brushes.Black } }
                    };
                }
            }

            // The wrapper has a white background; with a header it gets an Auto row for the header
            // and a Star row for the content.
            var view = new Grid()
            {
                Background = Brushes.White
            };

            if (header != null)
            {
                view.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(1, GridUnitType.Auto)
                });
                view.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(1, GridUnitType.Star)
                });

                // Both go into the same grid; SetRow puts the header in row 0 above the content.
                view.Children.Add(content);
                view.Children.Add(header);

                Grid.SetRow(content, 1);
                Grid.SetRow(header, 0);
            }
            else
            {
                view.Children.Add(content);
            }

            return view;
        }

        /// <summary>
        /// Depth-first walk that appends grid and template filters to the given lists in traversal
        /// order, and recurses into child report view models of every filter. A null view model or
        /// null Filters adds nothing.
        /// </summary>
        private void CollectExcelExportableFilters(GridReportViewModel viewModel, List<GridFilterViewModel> gridFilters, List<TemplateFilterViewModel> templateFilters)
        {
            if (viewModel?.Filters == null) return;

            foreach (var filter in viewModel.Filters)
            {
                if (filter is GridFilterViewModel gridFilter)
                {
                    gridFilters.Add(gridFilter);
                }
                else if (filter is TemplateFilterViewModel templateFilter)
                {
                    templateFilters.Add(templateFilter);
                }

                foreach (var childReportViewModel in GetChildReportViewModels(filter))
                {
                    CollectExcelExportableFilters(childReportViewModel, gridFilters, templateFilters);
                }
            }
        }

        /// <summary>
        /// Only these four filter types supply child report view models; any other filter gives an
        /// empty sequence.
        /// </summary>
        private static IEnumerable<GridReportViewModel> GetChildReportViewModels(FilterViewModelBase filter)
        {
            if (filter is ReportCollectionFilterViewModel reportCollectionFilter)
            {
                return reportCollectionFilter.ChildReportViewModels;
            }

            if (filter is ReportCollectionCanvasViewModel reportCollectionCanvasFilter)
            {
                return reportCollectionCanvasFilter.ChildReportViewModels;
            }

            if (filter is ReportTemplateFilterViewModel reportTemplateFilter)
            {
                return reportTemplateFilter.ChildReportViewModels;
            }

            if (filter is DynamicReportTemplateViewModel dynamicReportTemplateFilter)
            {
                return dynamicReportTemplateFilter.ChildReportViewModels;
            }

            return Enumerable.Empty<GridReportViewModel>();
        }

        /// <summary>
        /// Lazily yields descendants in depth-first pre-order; it keeps descending into matches, so
        /// an RSGrid nested inside another RSGrid is yielded too. A null parent yields nothing.
        /// </summary>
        private static IEnumerable<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                yield break;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                if (child is T typedChild)
                    yield return typedChild;

                foreach (var descendant in FindVisualChildren<T>(child))
                    yield return descendant;
            }
        }
    }
}
