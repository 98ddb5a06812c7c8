/*
 * Shows and edits the planned articles of a measure point as one wizard step. The constructor
 * copies `measurePoint.PlannedArticles` into `Articles`. Two commands open 1024x768 popups
 * resolved from the Unity container, each given the measure point as a constructor override. After
 * either popup closes, `Articles` is reloaded from the measure point so the view shows what the
 * popup changed.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Services;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.AddMeasurePointWizard
{
    public class ArticlesStepViewModel : WizardStepViewModelBase
    {
        private readonly IDataModel model;
        private readonly IEnvironment environment;
        private readonly IWindowController controller;
        /// <summary>
        /// Dynamic, so `PlannedArticles`, `Caption` and the interface cast are resolved at runtime
        /// against whatever object the caller passed in.
        /// </summary>
        private dynamic measurePoint;
        private readonly IUnityContainer container;

        private List<dynamic> articles;

        public List<dynamic> Articles
        {
            get { return articles; }
            // The view is only told about changes when this setter runs, because a plain `List`
            // raises no change events; that is why every reload assigns a new list rather than
            // filling the old one.
            set
            {
                articles = value;
                NotifyPropertyChanged("Articles");
            }
        }
        public ICommand ManyReferenceSelectorCommand { get; set; }
        public ICommand ImportArticlesCommand { get; set; }

        public ArticlesStepViewModel(dynamic measurePoint, IUnityContainer container,        
            IDataModel model, IEnvironment environment, IMeasurePointService measurePointService, IWindowController controller) : base(container)
        {
            // The command parameter is forwarded, but `ManyReferenceSelectorPopup` does not read
            // it.
            ManyReferenceSelectorCommand = new RelayCommand<dynamic>((x) =>
            {
                ManyReferenceSelectorPopup(x);
            });
            ImportArticlesCommand = new RelayCommand(ImportArticles);

            this.model = model;
            this.environment = environment;
            this.controller = controller;
            this.measurePoint = measurePoint;
            this.container = container;

            // Takes a snapshot with `ToList`; if `PlannedArticles` is not an
            // `IEnumerable<dynamic>`, the `as` yields null and `ToList` throws
            // `ArgumentNullException`.
            Articles = ((measurePoint.PlannedArticles) as IEnumerable<dynamic>).ToList();
        }

        #region Commmands

        public void ImportArticles()
        {
            // The override name "newMeasurePoint" must match a constructor parameter name of
            // `ImportArticlesViewModel` for Unity to apply it.
            controller.ShowViewPopup(
                container.Resolve<ImportArticlesViewModel>(new ParameterOverride("newMeasurePoint", measurePoint)),
                true,
                measurePoint.Caption,
                width: 1024,
                height: 768,
                afterCloseCallback: new Action(() =>
                {
                    Articles = ((measurePoint.PlannedArticles) as IEnumerable<dynamic>).ToList();
                }));
        }

        public void ManyReferenceSelectorPopup(dynamic item)
        {
            // Gets the reference metadata for the `PlannedArticles` property, which the selector
            // receives together with the measure point as its parent.
            var reference = (measurePoint as IRSProxyItem).GetReferenceInfo("PlannedArticles");

            controller.ShowViewPopup(
                container.Resolve<ManyReferenceSelectorViewModel>(
                    new ParameterOverride("reference", reference),
                    new ParameterOverride("parent", measurePoint)),
                true,
                measurePoint.Caption,
                width: 1024,
                height: 768,
                afterCloseCallback: new Action(() =>
                {
                    Articles = ((measurePoint.PlannedArticles) as IEnumerable<dynamic>).ToList();
                }));
        }

        #endregion Commands

        protected override void WakingUp()
        {
        }

        protected override void GoingToSleep()
        {
        }
    }
}
