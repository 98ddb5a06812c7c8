using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Layout;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Telerik.Windows.Controls;
using System.Threading;
using System.Threading.Tasks;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Library.Reports.Service {
    /// <summary>
    /// Loads report views, prints them one job at a time and puts the screen back afterwards. All
    /// instances share one job queue and one busy flag.
    /// </summary>
    public class PrintingService : IPrintingService {
      
		//This is the container we get whence the service is created.
		//It has all the registered shizzle in it.
		private IUnityContainer _container;
		private IDispatcherHelper _dispatcherHelper;
		private IEnvironment _environment;

		//Thesea re queued exceutions. We can not print two reports at the same time because that wont work
		//This is coupled up with rendering complete event, and when rendering is done it is possible to print
		private static Queue<Action> queuedExecutions = new Queue<Action>(); 

        /// <summary>
        /// Adds one printer entity for each local or connected print queue that is not yet
        /// registered under its FullName.
        /// </summary>
        public void AddSystemPrinters() {
            //Get all printers installed on this machine
            var queues = new LocalPrintServer().GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections });
            List<PrintQueue> printQueueList = queues.ToList();

            //Also get all registered printers in the database
            var items = _environment.Model.GetItems(RSEntityTypes.RSPrinter, true).Cast<dynamic>();

            //For every printer in the system, check if there is a Printer registered in the system.
            //If not, create a new one
            foreach (var printQueue in printQueueList) {
                string printerName = printQueue.FullName;

                //Check if registered printer exists, (we compare full system name, and not the friendly name)
                dynamic registeredPrinter = items.FirstOrDefault(x => x.UniqueName == printerName);

                //If the printer does not exist, we create it
                if (registeredPrinter == null) {
                    // Only missing printers are added. Existing entries are never updated or
                    // removed here.
                    dynamic item = _environment.Model.CreateNew(RSEntityTypes.RSPrinter);
                    item.UniqueName = printQueue.FullName;
                    _environment.Model.Save(item);
                }

            }
        }

		//Determines how long the service waits before printing. This parameter is very sensitive, since it is very
		//Hard to tell how long different reports - will need to render
        private int _printSleepTime = 1000*10;
        /// <summary>
        /// Milliseconds slept after the render wait and before printing. It is read when that sleep
        /// starts.
        /// </summary>
        public int PrintSleepTime {
            get { return _printSleepTime; }
            set { _printSleepTime = value; }
        }

		
		//Because printing is async, we never know when it finnishes, but some clients may want to
		//execute some code AFTER printing finishes. Like let the user know: "Done with printing"
		//Since it is always difficult to set a good value for PrintSleepTime, we also want to support this
		private static bool isPrinting = false;


        public PrintingService(IUnityContainer container, IDispatcherHelper dispatcherHelper, IEnvironment environment) {
            _container = container;
            _dispatcherHelper = dispatcherHelper;
            _environment = environment;
        }

        public void PrintPrintJobCollection(dynamic printJobCollection, Grid containingGrid = null, Action<int> reportLoaded = null, Action reportPrinted = null,bool usePrintJobCollectionPrinterSettings = true, string printName = "RS Production", int? pageMediaSize = null) {

			List<PrintContainer> printContainerList = new List<PrintContainer>();
			foreach (var report in printJobCollection.Reports) {

				// Landscape is kept when the report sets no orientation. Any orientation other
				// than the landscape instance means portrait.
				PageOrientation pageOrientation = PageOrientation.Landscape;

				if (report.PaperOrientation != null)
				{
					if (report.PaperOrientation.ID == RSInstances.RSPageOrientationLandScape)
					{
						pageOrientation = PageOrientation.Landscape;
					}
					else
						pageOrientation = PageOrientation.Portrait;

				}
			
				PrintContainer pc = new PrintContainer()
				{
					Report = report.Report,
					PageOrientation = pageOrientation,
					NumberOfCopies = report.NumberOfCopies
				};

				printContainerList.Add(pc);

			}

            // printName and the collection name are joined with no separator, so "RS Production"
            // and "Daily" become "RS ProductionDaily". Without the collection settings, no printer
            // is passed and the dialog is shown.
            LoadReports(printContainerList, containingGrid, reportLoaded, reportPrinted, usePrintJobCollectionPrinterSettings ? printJobCollection.Printer : null, usePrintJobCollectionPrinterSettings ? printJobCollection.UseDefaultPrinter : false, printName + printJobCollection.Name, pageMediaSize);
        }

        /// <summary>
        /// This method takes in a viewmodel, puts it inside of a grid, gets the content of it, and prints it. No 
        /// changing frameworkelements from one parent to another. If it contains ScrollViewers, PageOrientation etc,
        /// it wont work.
        /// </summary>
        /// <param name="reports"></param>
        /// <param name="pageOrientation"></param>
        /// <param name="containingGrid"></param>
        /// <param name="parameters"></param>
        /// <param name="reportLoaded"></param>
        /// <param name="reportPrinted"></param>
        public void PrintReports(List<dynamic> reports, PageOrientation pageOrientation, Grid containingGrid = null, List<dynamic> parameters = null, Action<int> reportLoaded = null, Action reportPrinted = null, dynamic printer = null, bool defaultPrinter = false, string printName = "RS Production", int? pageMediaSize = null) {

            List<PrintContainer> printContainers = new List<PrintContainer>();
            foreach (object report in reports) {
                printContainers.Add(new PrintContainer {
                    Parameter = parameters?.ElementAtOrDefault(reports.IndexOf(report)),
                    Report = report,
                    PageOrientation = pageOrientation,
                    NumberOfCopies = 1
                });
            }

            LoadReports(printContainers, containingGrid, reportLoaded, reportPrinted, printer, defaultPrinter, printName, pageMediaSize);
        }

        /// <summary>
        /// Wraps the report and its parameters in single-element lists, so a null parameters value
        /// becomes a list holding null.
        /// </summary>
        public void PrintReport(dynamic report, PageOrientation pageOrientation, Grid containingGrid = null, dynamic parameters = null, Action<int> reportLoaded = null, Action reportPrinted = null, dynamic printer = null, bool defaultPrinter = false, string printName = "RS Production", int? pageMediaSize = null) {
            PrintReports(new List<dynamic> { report }, pageOrientation, containingGrid, new List<dynamic> { parameters }, reportLoaded, reportPrinted, printer, defaultPrinter, printName, pageMediaSize);
        }

        /// <summary>
        /// Prints an already loaded print object
        /// </summary>
        /// <param name="printObject">The object to print</param>
        /// <param name="reportPrinted">The action to call after we're done printing</param>
        public void PrintLoadedReport(PrintObject printObject, Action reportPrinted = null, dynamic printer = null, bool defaultPrinter = false, string printName = "RS Production", int? pageMediaSize = null) {
            // Printer orientation is replaced by the ticket orientation only when the dialog is
            // shown.
            PrintLoadedReports(new List<PrintContainer> {
                new PrintContainer() {
                    NumberOfCopies = 1,
                    PageOrientation = PageOrientation.Printer, //keeps the orientation of the GUI
                    PrintObject = printObject
                }
            }, reportsPrinted: reportPrinted, printer: printer, defaultPrinter: defaultPrinter, printName: printName, pageMediaSize: pageMediaSize);
        }

        /// <summary>
        /// Same as above. Note: Default printer is usefull here.
        /// </summary>
        /// <param name="frameworkElement"></param>
        /// <param name="reportPrinted"></param>
        /// <param name="printer"></param>
        /// <param name="defaultPrinter"></param>
        /// <param name="printName"></param>
        public void PrintLoadedReport(FrameworkElement frameworkElement, Action reportPrinted = null, dynamic printer = null, bool defaultPrinter = false, string printName = "RS Production", int? pageMediaSize = null) {
            PrintLoadedReports(new List<PrintContainer> {
                new PrintContainer() {
                    NumberOfCopies = 1,
                    PageOrientation = PageOrientation.Printer, //keeps the orientation of the GUI
                    PrintVisual = frameworkElement
                }
            }, reportsPrinted: reportPrinted, printer: printer, defaultPrinter: defaultPrinter, printName: printName, pageMediaSize:pageMediaSize );
        }
        
        /// <summary>
        /// What must be done to get this code to print later rendered gui thingies: Attach events that triggers
        /// printing. This print is wrapped to allow this. Bind after functios see that print is queued and executed
        /// AFTER current print is complete
        /// </summary>
        /// <param name="printContainers"></param>
        /// <param name="containingGrid"></param>
        /// <param name="reportLoaded"></param>
        /// <param name="reportsPrinted"></param>
        private void LoadReports(List<PrintContainer> printContainers, Grid containingGrid, Action<int> reportLoaded = null, Action reportsPrinted = null, dynamic printer = null, bool defaultPrinter = false, string printName = "RS Production", int? pageMediaSize = null) {

            //If is printing, queue execution. This will trigger again later until
            //We are not printing -> render and print
            if (isPrinting) {
                // The call is replayed later with the same arguments. The queue and the flag are
                // static, so jobs from every instance of the service wait on each other.
                queuedExecutions.Enqueue(() => LoadReports(printContainers, containingGrid, reportLoaded, reportsPrinted, printer, defaultPrinter, printName, pageMediaSize));
                return;
            }

            //Ok, we can now print
            isPrinting = true;

            //This is the time when the rendering should start
            //Used to know if rendering "Never" seems to take too long
            //Then the isPrinting flag must be reset though
            DateTime renderStart = DateTime.Now;

            //This is the actal render checker
            //We will check the number of reports rendered, and when this value is equal to printContainers.count
            //we are done rendering
            int reportsLoaded = 0;

            //Since we now support Telerik Gridviews, we need real visuals inside ScrollViewers.
            //This part put these visuals inside RadWindows offscreen

            //We need references to the windows when they close
            List<RadWindow> windows = new List<RadWindow>();

            //Render sanity check
            Task.Run(() => {

                //Wait for all reports to be loaded. For both radgrids, sfgrids and smartgrids.
                while (reportsLoaded != printContainers.Count && renderStart.AddMinutes(5) > DateTime.Now) {
                    // Polls once a second until every view model has reported ReportExecuted, or
                    // until five minutes have passed since renderStart. Printing goes ahead either
                    // way, so isPrinting is always released and the queue keeps moving.
                    Thread.Sleep(1000);
                }

                //Start a new task in the task factory. This is a "always print something" call.
                //We need to make sure printing is performed in this method no matter what. Invoke print on UI thread after sleeping some
                //to make rendering perform. (WPF stuff)
                Task.Factory.StartNew(() => {
                    // Extra settle time after loading so WPF can finish layout and rendering
                    // before the visuals are captured. With the default of 10000 ms, the worst
                    // case from start to print is five minutes plus ten seconds.
                    Thread.Sleep(PrintSleepTime);
                    _dispatcherHelper.Invoke(() => {
                        PrintLoadedReports(printContainers, windows, reportsPrinted, printer, defaultPrinter, printName, pageMediaSize);
                    });
                });

            });

            //Resolve and get viewModel (resolve "re-transform" invalid viewModels BY: Resolve<ViewModelImpl>(reportViewItem))
            _dispatcherHelper.Invoke(() => {
                foreach (PrintContainer printContainer in printContainers) {

					//We need to resolve the report. This is the report gui wrapper between a viewModel and a view
					//Right now we support GridReportViewModels, and nothing else
	                printContainer.ViewModel = GetReportViewModel(printContainer.Report, printContainer.Parameter);
                }

                _environment.Log.Information("PrintingService::LoadReportsReports loaded", "ReportRenderService");

                foreach (var printContainer in printContainers) {

						//Add to viewModel
						printContainer.ViewModel.ReportExecuted = x => {
						 // reportLoaded receives the running count, so with three reports it is
						 // called with 1, 2 and 3.
						 reportsLoaded++;
						 // Cleared after the first call so each view model counts once toward
						 // reportsLoaded, even if its report executes again.
						 x.ReportExecuted = null;

						 if (reportLoaded != null) {
							 reportLoaded(reportsLoaded);
						 }
						};

                    //We need to add all the viewModels to the window.
                    //Either use the containing grid or a window. If using window, closing it
                    //needs to be overriden
                    RadWindow window = null;
                    if (containingGrid != null) {
							
						try
						{
							containingGrid.Children.Add(printContainer.ViewModel.View as UIElement);
						}
						catch (Exception ex)
						{
							_environment?.Log?.Error("Adding printcontainer.viewmodel.view to containingGrid",ex,"PrintingService::LoadReports");
						}
                    }
                    else {
                        try {
                            window = new RadWindow();
                            window.Content = printContainer.ViewModel.View;
                            window.Width = 800;
                            window.Height = 600;
                            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            window.Show();
                            // Only windows that opened are tracked. Views placed in containingGrid
                            // are not removed from it by this service.
                            windows.Add(window); //So we can close it later on, in the allToDo
                        } catch (Exception ex) {
							_environment?.Log?.Error("Adding content and showing window", ex, "PrintingService::LoadReports");
						}
                    }
                }
            });    
        }

		//Prints a list of PrintContainers. Usually the list contains 1 element.
		//It can contain more though, if the client method stacks viewModels. Like two grids and a graph,
		//and we should not create one PDF for each.
		//This prints ONLY loaded reports (static datagrids)
        private void PrintLoadedReports(List<PrintContainer> printContainers, List<RadWindow> windows = null, Action reportsPrinted = null, dynamic printer = null, bool defaultPrinter = false, string printName = "RS Production",int? pageMediaSize = null) {

            //Only printer settings items can override the printer
            if (printer != null && (!(printer is IRSProxyItem) || printer.EntityTypeID != new Guid("10797329-8504-4a2b-b97f-3ee0c73694d9"))) {
                // Anything other than a printer settings item is dropped here, so a plain printer
                // entity falls back to the dialog or the default printer.
                printer = null;
            }

            //Creates the document that will be printed someday
            FixedDocument document = new FixedDocument();

            //We should now have fully rendered datagrids, and we can add them to the document
            PrintDialog dlg = new PrintDialog();

            //Add all printers
            EnumeratedPrintQueueTypes[] queueTypes = { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections };
            List<PrintQueue> printQueueList = new LocalPrintServer().GetPrintQueues(queueTypes).ToList();

            // Defaults to true so printing still goes ahead when the dialog is skipped, either
            // because the configured printer was found or because defaultPrinter is set.
            bool? showDialog = true;
            var dialog = true;

            //Use the printer of the printer settings, if it is installed on this machine
            if (printer != null) {
                PrintQueue queue = printQueueList.FirstOrDefault(x => x.FullName == printer.UniqueName);

                if (queue != null) {
                    dialog = false;
                    dlg.PrintQueue = queue;
                }
            }

            //Show dialog if NOT default printer
            if (dialog && !defaultPrinter) {

                showDialog = dlg.ShowDialog();

                // Printer orientation is only resolved from the ticket when the dialog was shown.
                // Otherwise it reaches the layout script unchanged as Printer.
                foreach (PrintContainer printContainer in printContainers) {
                    if (printContainer.PageOrientation == PageOrientation.Printer) {
                        if (dlg.PrintTicket.PageOrientation == System.Printing.PageOrientation.Landscape || dlg.PrintTicket.PageOrientation == System.Printing.PageOrientation.ReverseLandscape) {
                            printContainer.PageOrientation = PageOrientation.Landscape;
                        } else {
                            printContainer.PageOrientation = PageOrientation.Portrait;
                        }
                    }
                }
            }

            // A cancelled dialog skips only the printing. The callback, the closing of windows,
            // the disposal and the queue release below still run.
            try {
            if (dlg.PrintQueue != null && showDialog.HasValue && showDialog.Value == true) {

	            //Get capabilities of the printer, and add pagemediasize
	            PrintCapabilities capabilities = dlg.PrintQueue.GetPrintCapabilities();
	            var ticket = dlg.PrintTicket;

                // A media size is applied only when it is a defined PageMediaSizeName and the
                // selected printer lists it. Otherwise the ticket keeps its size, and a size the
                // printer lacks is logged.
                if (ticket != null && pageMediaSize != null && Enum.IsDefined(typeof (PageMediaSizeName), pageMediaSize)) {
                    var pageMediaSizeInstance =
                        capabilities.PageMediaSizeCapability.FirstOrDefault(
                                    x => x.PageMediaSizeName == (PageMediaSizeName)pageMediaSize);

                    if (pageMediaSizeInstance != null)
                    {
                        ticket.PageMediaSize = pageMediaSizeInstance;
                    } else {
                        _environment.Log.Error("Could not print with the supplied media size as the printer doesn't support it. Using the default printer settings.", "PrintLoadedReports");
                    }
                }


                //Old area
                PageArea area = GetArea(capabilities, dlg);


                //This does not include the page margin. We need to admin margin based on the printer and not the printer position
                document.DocumentPaginator.PageSize = new System.Windows.Size(area.ExtentWidth, area.ExtentHeight);


                //Without printer settings, look up the settings registered for the selected printer
                if (printer == null) {
                    // The same entity type as the check at the top. The first settings item whose
                    // UniqueName equals the chosen queue's full name is used.
                    printer = _environment.Model.GetItems(new Guid("10797329-8504-4a2b-b97f-3ee0c73694d9"), true)
                        .Cast<dynamic>().Where(x => x.UniqueName == dlg.PrintQueue.FullName).FirstOrDefault();
                }

                //We've performed prints on static grids, and need the margin
                Thickness margin2 = new Thickness(area.OriginWidth, area.OriginHeight, area.OriginWidth, area.OriginHeight);

                //Printer offset from actual printable thing
                if (printer != null) {
						
                    margin2 = new Thickness(printer.LeftMargin, printer.TopMargin, printer.RightMargin, printer.BottomMargin);
                }


                //If fails to add anything, give an alert

                List<HandledPrintContainer> pageContents;
              
                //Add the relevant to pages
                pageContents = GetPageContents(printContainers, area, margin2);
                
                //add pages and include copies
                //alert if nothing to print
                if (pageContents.Count == 0) {
                    // With no page content at all, nothing is sent to the printer, but the cleanup
                    // below still runs.
                    RadWindow.Alert("PrintingService Error x02 : Nothing to print");
                }else {

                    foreach (HandledPrintContainer printContainer in pageContents) {
                        if (printContainer.PageContent == null) continue;
                        for (int i = 0; i < printContainer.PrintContainer.NumberOfCopies; i++) {
                                // The same page content is added once per copy, so copies go out
                                // in one job. A NumberOfCopies of zero or less adds no pages for
                                // that container.
                                document.Pages.Add(printContainer.PageContent);
                        }
                    }

                    //Lets do some printing
                    dlg.PrintDocument(document.DocumentPaginator, printName);
                    
                }


                //Fix gui for telerik gridview stuff
                foreach (HandledPrintContainer printContainer in pageContents) {
                    ResetGUIAfterPrint(printContainer);
                }



            }
            } catch (Exception ex) {
                _environment.Log.Error("Error while printing", ex, "PrintLoadedReports");
            }

            if (reportsPrinted != null) {
                reportsPrinted();
            }

            //Close all windows (if we are closing)
            if (windows != null) {

                foreach (var window in windows) {
                    window.Close();
                }

                //Also dispose all viewModels once they print, to cleanup resources
                foreach (PrintContainer printContainer in printContainers) {
                    // Windows is non-null on every call from LoadReports, including the
                    // containingGrid case, so those view models are disposed too. The
                    // PrintLoadedReport overloads pass no windows, and their objects are neither
                    // closed nor disposed.
                    printContainer.ViewModel.Dispose();
                }

            }

            //Reset the flag - allow printing again
            //If we have more reports coming at us from a raw executed function, go go go.
            isPrinting = false;
            // Only one queued call is started here. It sets isPrinting again and dequeues the next
            // call when its own print finishes, so queued jobs run one after another in arrival
            // order.
            if (queuedExecutions.Count > 0) {
                var action = queuedExecutions.Dequeue();
                action();
            }
            
        }

        private PageArea GetArea(PrintCapabilities capabilities, PrintDialog dlg) {
            // The origin comes from the printer capabilities and the extent from the dialog, so
            // both reflect the queue chosen in the dialog.
            PageArea area = new PageArea {
                OriginHeight = capabilities.PageImageableArea.OriginHeight,
                OriginWidth = capabilities.PageImageableArea.OriginWidth,
                ExtentWidth = dlg.PrintableAreaWidth,
                ExtentHeight = dlg.PrintableAreaHeight
            };

            return area;
        }

        private void SetCellBackgroundVisiblity(PrintContainer printContainer, Visibility visibility) {
            // Covers every grid layout among the printable objects, plus the print object's own
            // provider, or the view model layout when there is none.
            printContainer?.ViewModel?.PrintableObjects?.ForEach(x => {
                
                (x.PrintObjectProvider as GridLayoutViewModel)?.CellBackgroundVisibility(visibility);
            });

            (printContainer?.PrintObject?.PrintObjectProvider as GridLayoutViewModel ?? printContainer?.ViewModel?.Layout)?.CellBackgroundVisibility(visibility);
        }

        //Transforms the PrintContainers to actual content that can be printed. This creates the PageContent of the
        //Document.
        //Pretty big function, and it is not tested. It seems to work, but the final test will be when we want to use it.
        //Look at the printable area of the printer to determine where we have space to print
        private List<HandledPrintContainer> GetPageContents(List<PrintContainer> printContainers, PageArea area, Thickness margin) {

            List<HandledPrintContainer> result = new List<HandledPrintContainer>();

            //Build up pages from print Containers
            foreach (var printContainer in printContainers) {

                //This area will prevent cell wraps from shizzling up the print
                SetCellBackgroundVisiblity(printContainer, Visibility.Collapsed);
                printContainer.PrintSettingHistory = new PrintSettingHistory();

                HandledPrintContainer handledPrintContainer = null;

                //This is an easier and more reliable way to print. X:Name must be defined though, but it will break less easily
                //Read; using telerik radgridview devs, which we recently started using instead of RadDataGrid


	            //First smart that checks for grid reports must handle print objects
				if (printContainer.ViewModel != null) {
					
		            GridReportViewModel vm = printContainer.ViewModel;

		            //Loop through all print able objects
		            if (vm.PrintableObjects.Count > 0) {
			            foreach (PrintObject printObject in vm.PrintableObjects) {
				            handledPrintContainer = GetSmartPrintPython(printObject, printContainer.PageOrientation, area, margin);
				            if (handledPrintContainer != null) {
					            handledPrintContainer.PrintContainer = printContainer;
					            result.Add(handledPrintContainer);
				            }
				            // Reset so the objects handled in this loop are not added a second
				            // time by the check after the branch.
				            handledPrintContainer = null;
			            }
		            }else if (vm.SinglePrintableObject is FrameworkElement) {
			            // With no printable objects, the single printable object is used if it is
			            // a FrameworkElement. Any other value prints nothing for this container.
			            handledPrintContainer = GetDumbPrintPython(vm.SinglePrintableObject as FrameworkElement, printContainer.PageOrientation, area, margin);
		            }

				} else if (printContainer.ViewModel == null && printContainer.PrintVisual != null) {
					handledPrintContainer = GetDumbPrintPython(printContainer.PrintVisual, printContainer.PageOrientation, area, margin);
				} else if (printContainer.ViewModel == null && printContainer.PrintObject != null) {
					handledPrintContainer = GetSmartPrintPython(printContainer.PrintObject, printContainer.PageOrientation, area, margin);
				} else {
					RadWindow.Alert("PrintingService Error x01 : We only have support for GridReportViewModel at the moment");
				}

				//Add if != null
				if (handledPrintContainer != null) {
					handledPrintContainer.PrintContainer = printContainer;
					result.Add(handledPrintContainer);
				}

			}

            return result;
        }

        /// <summary>
        /// "Smart StackPanel print"
        /// </summary>
        private HandledPrintContainer GetSmartPrintPython(PrintObject printObject, PageOrientation pageOrientation, PageArea area, Thickness margin) {
            // Captured before the script runs, so the parent, row, column and size are the ones
            // from the screen.
            PrintSettingHistory printSettingHistory = GetPrintSettingHistory(printObject.PrintableObject as FrameworkElement);

            try {
                // The layout script is read from the data store on every call, so edits take
                // effect on the next print.
                string script = ((dynamic)_environment.Model.GetItem(new Guid("5ead0322-1b79-402e-92a3-368e70670921"))).Code.Value;

                var headContent = printObject.PrintObjectProvider?.BuildHeaderContent();

                PageContent pageContent = FormatWithPythonScript(printObject.PrintableObject as FrameworkElement, headContent, pageOrientation, area, margin, script);

                return new HandledPrintContainer {
                    PageContent = pageContent,
                    PrintObject = printObject,
                    PrintSettingHistory = printSettingHistory
                };
            } catch (Exception ex) {
                _environment.Log.Error("Error while printing", ex,"GetSmartPrintPython");
                return null;
            }

        }

        //Prints the grid without cursing up the gui of the program. If your viewmodel contains the loaded flag, use this method to access it
        private HandledPrintContainer GetDumbPrintPython(FrameworkElement frameworkElement, PageOrientation pageOrientation, PageArea area, Thickness margin) {

            FrameworkElement printableFrameworkElement = frameworkElement;

            // A Grid with no parent is treated as a wrapper, and its first child is printed and
            // restored instead.
            if (frameworkElement.Parent == null && frameworkElement is Grid && ((Grid)frameworkElement).Children.Count > 0) {
                printableFrameworkElement = ((Grid)frameworkElement).Children[0] as FrameworkElement;
            } else if (frameworkElement.Parent == null) {
                RadWindow.Alert("No way to get printable object");
            }

            PrintSettingHistory printSettingHistory = GetPrintSettingHistory(printableFrameworkElement);

            try {
                //Figure out someway to keep Margin properties of all objects
                //WRONG: Just look at smartPrintContainer to get the scripts that take this into consideration
                string script = ((dynamic)_environment.Model.GetItem(new Guid("a6a100b1-9aa8-4b9a-9237-5fdb919441ba"))).Code.Value;

                PageContent pageContent = FormatWithPythonScript(printableFrameworkElement, null, pageOrientation, area, margin, script);

                return new HandledPrintContainer {
                    PageContent = pageContent,
                    PrintSettingHistory = printSettingHistory,
                    FrameworkElement = printableFrameworkElement
                };
            } catch (Exception ex) {
                _environment.Log.Error("Error while printing", ex, "GetDumbPrintPython");
                // On script failure the history is still returned, so ResetGUIAfterPrint can put
                // the element back. The smart path returns null instead, and nothing is restored
                // for it.
                return new HandledPrintContainer {
                    PageContent = null,
                    PrintSettingHistory = printSettingHistory,
                    FrameworkElement = printableFrameworkElement
                };
            }
        }

        /// <summary>
        /// Records where the element sits and its rendered size, so ResetGUIAfterPrint can restore
        /// it.
        /// </summary>
        private PrintSettingHistory GetPrintSettingHistory(FrameworkElement frameworkElement) {
            PrintSettingHistory printSettingHistory = new PrintSettingHistory();
            printSettingHistory.OldParent = frameworkElement.Parent;
            if (printSettingHistory.OldParent is Grid) {
                printSettingHistory.OldRow = Grid.GetRow(frameworkElement);
                printSettingHistory.OldColumn = Grid.GetColumn(frameworkElement);
            }
            printSettingHistory.OldHeight = frameworkElement.ActualHeight;
            printSettingHistory.OldWidth = frameworkElement.ActualWidth;
            return printSettingHistory;
        }

        private PageContent FormatWithPythonScript(FrameworkElement frameworkElement, dynamic header, PageOrientation pageOrientation, PageArea area, Thickness margin, string script) {
            // A host is resolved on every call. The scope gives the script the environment,
            // container, element, header, orientation, sizes and margin.
            var pythonHost = _container.Resolve<IPythonHost>();

            //The size we do the actual print in
            Size size = new Size(area.ExtentWidth - area.OriginWidth, area.ExtentHeight - area.OriginHeight);

            Size originSize = new Size(area.OriginWidth, area.OriginHeight);
            Size extentSize = new Size(area.ExtentWidth, area.ExtentHeight);

            var scope = pythonHost.CreateConsoleScope();
            scope.SetVariable("_environment", _environment);
            scope.SetVariable("_container", _container);
            scope.SetVariable("frameworkElement", frameworkElement);
            scope.SetVariable("header", header);
            scope.SetVariable("pageOrientation", pageOrientation);

            scope.SetVariable("originSize", originSize);
            scope.SetVariable("extentSize", extentSize);
            scope.SetVariable("size", size);
            scope.SetVariable("margin", margin);

            string[] usings = new[] { "import sys", "import System", "import clr", "clr.ImportExtensions(System.Linq)", "from System import *", "from DataRepositoryShared import *", "from ALNEVIO.RSProduction.Framework.Data.Model import *" };
            // The imports are put in front of the stored script. The script result must be a
            // PageContent; anything else becomes null through the as cast.
            script = string.Join("\n", usings) + "\n" + script;
            return pythonHost.ExecuteExpression(script, scope) as PageContent;
        }

        //After smart/fat print we usually need to restore the gui to it's original state
        //In the big picture, I would probably look at either a closed design for the printing service
        //which depends on the grid being able to handle printing, or try to detach - render - print - reattach
        //For every grid. It sounds easier: "printingService;PleaseDoAllTheseGrids" but I dont think it would work
        private void ResetGUIAfterPrint(HandledPrintContainer handledPrintContainer) {

            SetCellBackgroundVisiblity(handledPrintContainer.PrintContainer, Visibility.Visible);

            if (handledPrintContainer.PrintObject != null) {
                ResetGUIAfterPrint(handledPrintContainer.PrintObject.PrintableObject as FrameworkElement, handledPrintContainer.PrintSettingHistory);
            } else if (handledPrintContainer.FrameworkElement != null) {
                ResetGUIAfterPrint(handledPrintContainer.FrameworkElement, handledPrintContainer.PrintSettingHistory);
            }
        }

        private void ResetGUIAfterPrint(FrameworkElement frameworkElement, PrintSettingHistory history) {

            //We renderered the grid in a dummy parent (no parent) so we need to add it to its original spot
            var parent = history.OldParent;

            // Only these three parent types get the element back. With any other old parent, the
            // element stays where it is.
            if (parent is RadTabItem) {
                ((RadTabItem)parent).Content = frameworkElement;
            } else if (parent is ScrollViewer) {
                ((ScrollViewer)parent).Content = frameworkElement;
            } else if (parent is Grid) {
                Grid grid = parent as Grid;
                FrameworkElement gridChild = frameworkElement;

                FrameworkElement oldGrid = gridChild;

                var gridParent = (oldGrid.Parent as Grid);

                // Detaches the element from its current Grid parent before it goes back into its
                // old parent, since a WPF element can have only one parent.
                gridParent.Children.Remove(oldGrid);


                //Set transition stuff. Height sucks
                grid.MinHeight = 0;
                grid.MinWidth = 0;
                grid.Children.Add(gridChild);

                // Row and column were only captured when the old parent was a Grid, which is the
                // only case that reaches this branch.
                Grid.SetRow(gridChild, history.OldRow);
                Grid.SetColumn(gridChild, history.OldColumn);
                // NaN means auto size in WPF, which drops any fixed size set for printing. The
                // margin is reset to zero as well.
                gridChild.Width = Double.NaN;
                gridChild.Height = Double.NaN;
                gridChild.Margin = new Thickness(0);
                gridChild.UpdateLayout();

                grid.UpdateLayout();



                //-- HACK FIX --
                if (gridChild is Grid && ((Grid)gridChild).Children.Count == 1 &&
                    ((Grid)gridChild).Children[0] is ScrollViewer) {
                        gridChild.Height = double.NaN;
                        gridChild.Width = Double.NaN;

                        gridChild.HorizontalAlignment = HorizontalAlignment.Stretch;
                        gridChild.VerticalAlignment = VerticalAlignment.Stretch;


                        ScrollViewer scrollViewer = ((Grid)gridChild).Children[0] as ScrollViewer;
                        scrollViewer.Height = double.NaN;
                        scrollViewer.Width = double.NaN;

                        gridChild.HorizontalAlignment = HorizontalAlignment.Stretch;
                        gridChild.VerticalAlignment = VerticalAlignment.Stretch;

                        FrameworkElement content = scrollViewer.Content as FrameworkElement;

                        // Lays the content out once at its size from before printing, then returns
                        // it to auto size and stretch.
                        content.Height = history.OldHeight;
                        content.Width = history.OldWidth;

                        content.UpdateLayout();

                        content.Height = double.NaN;
                        content.Width = double.NaN;
                        content.HorizontalAlignment = HorizontalAlignment.Stretch;
                        content.VerticalAlignment = VerticalAlignment.Stretch;

                        gridChild.UpdateLayout();
                        grid.UpdateLayout();
                }


            }


        }

        /// <summary>
        /// Must be explicit not implicit
        /// </summary>
        /// <param name="report"></param>
        /// <returns></returns>
        private GridReportViewModel GetReportViewModel(dynamic report, dynamic parameters) {
            // An empty object stands in for null parameters so the override always carries a
            // value.
            if (parameters == null) {
                parameters = new object();
            }

            if (report != null) {
                // Override names must match the constructor parameter names of
                // GridReportViewModel. A null report gives a null view model.
                return _container.Resolve<GridReportViewModel>(new ParameterOverride("reportViewItem", report),
                            new ParameterOverride("useToolBar", true),
                            new ParameterOverride("overrideInitialSettingsString", ""),
                            new ParameterOverride("parameters", parameters));
            }
            return null;
        }
    }
}
