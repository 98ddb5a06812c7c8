/*
 * Presents a report's save menu as a filter view model whose relay commands pass saving, save-as,
 * configuration and emailing on to the parent report or the window controller. The constructor
 * sets default appearance only for a newly created backend, then wires the commands. Saving a
 * report that is not new first asks for confirmation through a Telerik dialog, while a new report
 * is saved at once. The filter itself hands the source through unchanged.
 */
using System;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Microsoft.Practices.Unity;
using System.Windows.Media;
using ALNEVIO.RSProduction.Framework.UI.IxnoLor;
using GalaSoft.MvvmLight.Command;
using Telerik.Windows.Controls;
using System.ComponentModel;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class ReportSaveMenuViewModel : FilterViewModelBase
    {
        private IEnvironment environment;
        private IWindowController windowController;
        private Color buttonColor = Colors.White;

        public ReportSaveMenuViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context, IEnvironment environment, IWindowController windowController)
            : base(container, dispatcherHelper, item, context, true)
        {
            this.environment = environment;
            this.windowController = windowController;
            // Defaults are applied only when a backend exists and is new, so the appearance
            // settings of an existing item are not overwritten when it loads.
            if (this.HasBackend)
            {
                if (this.BackendInstance.IsNew)
                {
                    Width = 400;
                    Height = 60;
                    BackgroundColor = new Color() { A = 0xFF, R = 0xFF, G = 0xFF, B = 0xFF };
                    BorderColor = IxnoLor.SignatureColor;
                    FontColor = new Color() { A = 0xFF, R = 0x1E, G = 0x1E, B = 0x1E };
                    FontFamilyString = "Segoe UI";
                    FontSize = 14;
                }
            }

            SavePage = new RelayCommand(() => { ParentReport.ShowSavePage(); });
            Configure = new RelayCommand(() => { ParentReport.ShowConfigurePage(); });
            // Saving a report that is not new would overwrite it, so the user must confirm first;
            // a new report is saved without asking.
            SaveCurrentCommand = new RelayCommand(() =>
            {
                if (ParentReport.CurrentReportIsNew == false)
                {
                    this.SaveReportConfirmation();
                    return;
                }

                ParentReport.SaveCurrentReport();
            });
            SaveAsCommand = new RelayCommand(() => { ParentReport.SavePageAs(); });
            EmailCommand = new RelayCommand(() => { this.EmailReport(); });
        }

        private void SaveReportConfirmation()
        {
            DialogParameters parameters = new DialogParameters();
            parameters.Content = string.Format(environment.GetLanguageString("CONFIRM_SAVE_REPORT", true));
            // Runs when the dialog closes; the report is saved only on an explicit true result, so
            // a null result from closing without a choice, or false, leaves it unsaved.
            parameters.Closed = (object e, WindowClosedEventArgs args) =>
            {
                if (args.DialogResult.HasValue)
                {
                    if (args.DialogResult.Value == true)
                    {
                        ParentReport.SaveCurrentReport();
                    }
                }
            };
            RadWindow.Confirm(parameters);
        }

        [Category("Appearance")]
        [FilterSetting(true)]
        public Color ButtonColor
        {
            get { return buttonColor; }
            set
            {
                // Change notification is raised only when the value really differs, which avoids
                // redundant UI updates.
                if (buttonColor != value)
                {
                    buttonColor = value;
                    NotifyPropertyChangedGUI(() => this.ButtonColor);
                }
            }
        }

        /// <summary>
        /// No filtering happens here: every item of the base source is exposed as filtered.
        /// </summary>
        public override IEnumerable<ReportDataItem> FilteredSource
        {
            get
            {
                return base.Source;
            }
        }

        public void EmailReport()
        {
            // Looks up a fixed model item by its id, loads a view model for its page, wakes it,
            // then opens it as a popup in a new tab titled with the item's caption. Because these
            // values are dynamic, a missing member fails only at run time.
            dynamic reportModel = this.environment.Model.GetItem(Guid.Parse("b220bec0-ff66-4ce3-b5b3-840d740b6617"));
            dynamic viewModel = this.windowController.LoadPageViewModel(null, reportModel.Page);
            viewModel.Wakeup();
            this.windowController.ShowViewPopup(viewModel, false, reportModel.Caption, openInNewTab: true);
        }

        public override string Name
        {
            get { return "Save menu"; }
        }

        public RelayCommand SavePage { get; set; }
        public RelayCommand Configure { get; set; }
        public RelayCommand SaveAsCommand { get; set; }
        public RelayCommand SaveCurrentCommand { get; set; }
        public RelayCommand EmailCommand { get; set; }
        /// <summary>
        /// Keeps FilteredSource equal to Source, matching the pass-through getter.
        /// </summary>
        protected override void ApplyFilter()
        {
            FilteredSource = Source;
        }


    }
}
