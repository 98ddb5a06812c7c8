/*
 * Registers the office tools UI in a Unity child container and chooses between a classic layout,
 * which shows one view in the shell region, and a tabbed window layout. The constructor puts the
 * module itself into the container it receives, then creates the child container. Every later
 * registration and resolve goes through that child, except for a few services placed on its parent
 * so that other modules can reach them. Initialize has to register all view and view-model types
 * first. It then switches to the modern (tabbed) or classic UI, may ask the NPS question, and may
 * start the first-time setup wizard. Switching between the two UIs clears the cached window
 * service, window controllers and tabbed services before registering new ones. MainViewModel
 * exposes whichever main view model was created last.
 */
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI.Data;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.CompetenceMatrix.View;
using ALNEVIO.RSProduction.Modules.OfficeTools.CompetenceMatrix.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using ALNEVIO.RSProduction.Modules.OfficeTools.MTTRMTBF.View;
using ALNEVIO.RSProduction.Modules.OfficeTools.MTTRMTBF.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.JALVOLIA.View;
using ALNEVIO.RSProduction.Modules.OfficeTools.JALVOLIA.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.UX2020.View;
using ALNEVIO.RSProduction.Modules.OfficeTools.UX2020.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.View;
using ALNEVIO.RSProduction.Modules.OfficeTools.View.AddMeasurePointWizard;
using ALNEVIO.RSProduction.Modules.OfficeTools.View.Generic;
using ALNEVIO.RSProduction.Modules.OfficeTools.View.Settings;
using ALNEVIO.RSProduction.Modules.OfficeTools.View.Wizard.IO;
using ALNEVIO.RSProduction.Modules.OfficeTools.View.Workflow.Activities;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.AddMeasurePointWizard;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.EntityModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Settings;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Wizard.IO;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Workflow.Activities;
using ALNEVIO.RSProduction.Utils;
using Library.Logic;
using Library.Reports.View.Report;
using Library.Reports.ViewModel.Report;
using Microsoft.Practices.Unity;
using Module.WPFUI.Framework.Services;
using Module.WPFUI.Framework.UI.View;
using Module.WPFUI.Framework.UI.View.AddMeasurePointWizard;
using Module.WPFUI.Framework.UI.ViewModel;
using Module.WPFUI.Framework.UI.ViewModel.AddMeasurePointWizard;
using Prism.Modularity;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ALNEVIO.RSProduction.Modules.OfficeTools
{
    /// <summary>
    /// Implements three module interfaces. The same instance is reachable through
    /// IOfficeToolsModule in the root container, and SwitchToModernUI also hands it to
    /// TabbedWindowService.
    /// </summary>
    public class RSPOfficeToolsModule : IModule, IOfficeToolsModule, IRSModule
    {
        /// <summary>
        /// The child container created in the constructor. Its Parent is the container that was
        /// injected, so registrations made through Container.Parent are visible outside this
        /// module. Registrations made directly on Container are not visible there.
        /// </summary>
        public IUnityContainer Container { get; }

        /// <summary>
        /// Set by SwitchToClassicUI; disposed and nulled by SwitchToModernUI and disposed by
        /// Shutdown.
        /// </summary>
        private IViewModelBase classicMainViewModel;
        /// <summary>
        /// Holds the TabbedWindowManager once the modern UI is up. It is the same object as
        /// tabbedWindowManager, typed as a view model.
        /// </summary>
        private IViewModelBase tabbedMainViewModel;
        /// <summary>
        /// Prefers the classic view model. SwitchToModernUI nulls the classic one first, so after a
        /// successful modern switch this returns the tabbed manager. After a later switch to
        /// classic, the newly set classic one takes precedence.
        /// </summary>
        public IViewModelBase MainViewModel => classicMainViewModel ?? tabbedMainViewModel;

        // Modern lives by default
        private bool useTabbedWindow = true;

        /// <summary>
        /// Created and registered by SwitchToModernUI. SwitchToClassicUI disposes and nulls it, so
        /// it is only non-null while the tabbed UI has been set up.
        /// </summary>
        private CardService cardService;
        /// <summary>
        /// Null until SwitchToModernUI resolves it. Initialize only takes the modern path while
        /// this is still null, and SwitchToClassicUI disposes it and sets it back to null.
        /// </summary>
        private TabbedWindowManager tabbedWindowManager;
        /// <summary>
        /// Used only by SwitchShellRegion, to swap the content of "ShellRegion" in classic mode.
        /// </summary>
        private readonly IRegionManager regionManager;
        /// <summary>
        /// Taken from the injected container at construction. Used for the UI mode, installation
        /// data, the entity model store, the current user and language strings.
        /// </summary>
        private IEnvironment environment;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="regionManager">The <see cref="IRegionManager"/>.</param>
        /// <param name="container">The <see cref="IUnityContainer"/>.</param>
        public RSPOfficeToolsModule(IRegionManager regionManager, IUnityContainer container)
        {
            // Kept for later shell swaps. Nothing is resolved from the child container in the
            // constructor, because the module's types are only registered there in Initialize.
            this.regionManager = regionManager;

            // Add to root container, otherwise it will be inaccessible from other modules
            container.RegisterInstance<IOfficeToolsModule>(this);

            // Resolved from the injected container before the child exists. LaunchWizard resolves
            // IEnvironment through the child instead, and Unity falls back to the parent for that
            // unless the child has its own registration.
            environment = container.Resolve<IEnvironment>();
                                    
            // Every RegisterType and RegisterInstance in RegisterModuleTypes and in the switch
            // methods targets this child. As a result, resolving those types from the parent
            // container does not find them.
            this.Container = container.CreateChildContainer();
        }

        /// <summary>
        /// Builds the ordered list of first-time setup steps, wraps it in a WizardConfiguration,
        /// resolves WizardViewModel with that configuration and shows it as a popup. Initialize
        /// calls it through the application dispatcher, either directly or from the continue
        /// dialog's Closed handler.
        /// </summary>
        void LaunchWizard()
        {
            var env = Container.Resolve<IEnvironment>();
            var steps = new List<WizardStep>();
            // Each step takes ++curStep, so step numbers stay consecutive whichever licenses are
            // present. Without either license the order is welcome 1, factory info 2, measure
            // points 3, schedule 4, completed 5. With both licenses it runs stop reasons 5,
            // signals 6, forms 7 and completed 8.
            var curStep = 0;

            // STEP_WELCOME
            steps.Add(new WizardStep(Container.Resolve<WelcomeStepViewModel>(), 
                "STEP_WELCOME", 
                ++curStep, 
                "/RSPResource;component/Images/core/home-line-64.png",
                false,
                "",
                5000));

            // STEP_FACTORY_INFO
            steps.Add(new WizardStep(Container.Resolve<InstallationInformationStepViewModel>(),
                "STEP_FACTORY_INFO",
                ++curStep,
                "/RSPResource;component/Images/technology/building-line-64.png",
                true,
                "",
                800));

            // STEP_MEASURE_POINT
            steps.Add(new WizardStep(Container.Resolve<MeasurePointsStepViewModel>(),
                "STEP_MEASURE_POINT",
                ++curStep,
                "/RSPResource;component/Images/technology/dashboard-line-64.png",
                true,
                "",
                800));

            // The schedule step is always included, after measure points and before any
            // license-dependent step.
            steps.Add(new WizardStep(Container.Resolve<ScheduleStepViewModel>(),
                "STEP_SCHEDULE",
                ++curStep,
                "/RSPResource;component/Images/social/calendar-line-64.png",
                true,
                "https://help.example/schedule",
                800));

            // STEP_STOP_REASONS
            if (env.LicenseHandler.HasValidRSOEELicense)
            {
                // Stop reasons and signals are added as a pair, and only with a valid RSOEE
                // license. Without it, neither step appears and the later steps take lower
                // numbers.
                steps.Add(new WizardStep(Container.Resolve<StopReasonStepViewModel>(),
                    "STEP_STOP_REASONS",
                    ++curStep,
                    "/RSPResource;component/Images/core/warning-line-64.png",
                    true,
                    "",
                    800));

                // STEP_SIGNALS
                steps.Add(new WizardStep(Container.Resolve<IOStepViewModel>(),
                    "STEP_SIGNALS",
                    ++curStep,
                    "/RSPResource;component/Images/technology/disconnect-line-64.png",
                    true,
                    "",
                    800));
            }

            // The forms step depends on its own license check. When both licenses are valid it
            // follows the stop-reason and signal steps.
            if (env.LicenseHandler.HasValidRSActLicense)
            {
                steps.Add(new WizardStep(Container.Resolve<FormsStepViewModel>(),
                    "STEP_FORMS",
                    ++curStep,
                    "/RSPResource;component/Images/essential/list-line-64.png",
                    true,
                    "",
                    800));
            }


            // The completed step is always last. Like the welcome step it passes false as its
            // fifth argument, while every step in between passes true.
            steps.Add(new WizardStep(Container.Resolve<FactorySetupCompletedStepViewModel>(),
                "STEP_COMPLETED",
                ++curStep,
                "/RSPResource;component/Images/social/star-line-64.png",
                false,
                "",
                800));
            

            // Create config
            var wc = new WizardConfiguration(
                steps,
                true);

            // Unity matches a ParameterOverride by parameter name. The name "configuration" must
            // therefore match the WizardViewModel constructor parameter; if that parameter were
            // renamed, the built configuration would no longer be injected.
            var wizardModel = Container.Resolve<WizardViewModel>(
                new ParameterOverride("configuration", wc));

            // Call wakeup explicity (since using parameter overrride)
            wizardModel.Wakeup();

            // Shown through whichever IWindowService is currently registered in the child
            // container. That means the classic or the tabbed window service, depending on the
            // last switch. The title comes from the environment field set at construction.
            Container.Resolve<IWindowService>().ShowViewPopup(wizardModel, 
                true, 
                environment.GetLanguageString("FIRST_TIME_SETUP"),
                null,
                false,
                null,
                true,
                false,
                "/RSPResource;component/Images/core/cog-solid-64.png",
                1366,
                768);
        }

        /// <summary>
        /// Entry point after construction. Picks the UI, runs the NPS check outside the big-screen
        /// case, and may start the setup wizard.
        /// </summary>
        public void Initialize()
        {
            // Must come first, because the UI switch below resolves OfficeToolsMainViewModel,
            // TabbedWindowManager, the window services and the view-model locator from the child
            // container.
            RegisterModuleTypes();

            // When the stored startup module is RSPBigScreenModule, the classic UI is forced and
            // no NPS question is asked.
            if (Container.Resolve<ILocalDataStore>().StartupModule != "RSPBigScreenModule")
            {
                // Modern is chosen only if the environment is in Modern mode, no tabbed manager
                // exists yet and useTabbedWindow is still true, which is its starting value.
                // Example: a Modern-mode user on a fresh module instance gets SwitchToModernUI. If
                // a failed modern switch already fell back to classic, useTabbedWindow is false
                // and the classic path is taken.
                if (environment.CurrentUIExperienceMode == Library.Utils.UI.UIExperienceMode.Modern
                    && tabbedWindowManager == null
                    && useTabbedWindow)
                {
                    SwitchToModernUI();
                }
                else
                {
                    SwitchToClassicUI();
                }

                // NPS-question
                NpsQuestion();
            }
            else
            {
                SwitchToClassicUI();
            }

            // The wizard is considered only if the installation object has a
            // FirstTimeSetupCompleted property, that property is false, and no categorized stops
            // exist. The && short-circuits, so the property is only read after PropertyExist has
            // confirmed it is there.
            if (TypeHelper.PropertyExist(environment.Installation, "FirstTimeSetupCompleted")
                && !environment.Installation.FirstTimeSetupCompleted
                && environment.Model.GetItems(DataRepositoryShared.RSEntityTypes.RSCategorizedStop).Count == 0)
            {
                // Ask whether to continue an unfinished setup
                if (environment.Model.GetItems(DataRepositoryShared.RSEntityTypes.RSProducingUnit).Count > 0)
                {
                    // Only when producing units already exist is the user asked first; with none,
                    // the wizard starts straight away below. Only an explicit OK starts the
                    // wizard. Choosing skip leaves it unstarted for this run.
                    Telerik.Windows.Controls.RadWindow.Confirm(new Telerik.Windows.Controls.DialogParameters()
                    {
                        Content = environment.GetLanguageString("NOT_COMPLETED_WIZARD_CONTINUE_QUESTION"),
                        Closed = (sender, args) =>
                        {
                            // DialogResult is a nullable bool. Both HasValue and a true Value are
                            // required, so a dialog closed without a choice does not launch the
                            // wizard.
                            if (args.DialogResult.HasValue && args.DialogResult.Value)
                            {
                                // Dispatcher.Invoke runs LaunchWizard synchronously on the UI
                                // thread, where WPF requires windows and views to be created.
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(LaunchWizard));
                            }
                        },
                        CancelButtonContent = environment.GetLanguageString("NOT_COMPLETED_WIZARD_CONTINUE_QUESTION_SKIP"),
                        OkButtonContent = environment.GetLanguageString("NOT_COMPLETED_WIZARD_CONTINUE_QUESTION_CONTINUE")
                    });
                    // Returns straight after showing the dialog, so the direct launch below only
                    // runs when no producing units exist.
                    return;
                }

                // Lanuch wizard (is already within application dispatcher context)
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(LaunchWizard));
            }
        }

        /// <summary>
        /// Show NPS question once per month for each user
        /// </summary>
        private void NpsQuestion()
        {
            // Dont show to super admin
            if(environment.CurrentUserID == DataRepositoryShared.RSInstances.RSSuperAdmin)
            {
                // Returning here also means no NPS item is ever created for that user.
                return;
            }

            // Ensure nps item for this user exists
            var npsItems = environment.Model.GetItems(DataRepositoryShared.RSEntityTypes.RSNpsItem);
            // Matches items by reading a Guid UserID property on each one. FirstOrDefault yields
            // null when the user has no item, and if several match, only the first is used.
            dynamic npsItem = npsItems.Where(x => TypeHelper.GetProperty<Guid>(x, "UserID") == environment.CurrentUserID).FirstOrDefault();

            // Create new 
            if(npsItem == null)
            {                
                // A new item gets a date 30 days ahead and is saved at once, so a user seen for
                // the first time is not asked on that start. Example: an item created on day 0
                // keeps the check below false until the first start after day 30.
                npsItem = environment.Model.CreateNew(DataRepositoryShared.RSEntityTypes.RSNpsItem);
                npsItem.ShowQuestionAfter = DateTime.Now.AddDays(30);
                npsItem.UserID = environment.CurrentUserID;

                // Save
                environment.Model.Save(npsItem);
            }

            // Show question if date has passed
            if(DateTime.Now > npsItem.ShowQuestionAfter)
            {
                // npsItem is dynamic, so ShowQuestionAfter is read and compared at run time. This
                // method does not move that date forward once it has passed. The item is passed to
                // NPSViewModel through the npsItem parameter override.
                var ws = Container.Resolve<IWindowService>();
                // The title uses the static Environment.Current rather than the environment field,
                // and its key string carries inline translations.
                ws.ShowViewPopup(Container.Resolve<NPSViewModel>(new ParameterOverride("npsItem", npsItem)), 
                    false,
                    ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.GetLanguageString("NPS_TITLE:sv-SE|Hjälp oss bli bättre|en-EN|Help us get better"),
                    null,
                    false,
                    null,
                    true,
                    true,
                    null,
                    800,
                    350);
            }
        }

        /// <summary>
        /// Replaces the shell content only in classic mode; while useTabbedWindow is true it does
        /// nothing. SwitchToClassicUI sets useTabbedWindow to false before calling it, so from
        /// there the swap always takes place.
        /// </summary>
        private void SwitchShellRegion(ALNEVIO.RSProduction.Framework.UI.View.IView view)
        {
            // Switch if currently listed
            if (!useTabbedWindow)
            {
                // Only the first view in ShellRegion is taken. The region holds one view at a time
                // because this method removes the current view before adding the new one.
                var firstView = regionManager.Regions["ShellRegion"].Views.GetEnumerator();
                firstView.MoveNext();
                var currentView = firstView.Current;
                // A null current view is skipped; the new view is still added.
                if (currentView != null)
                {
                    regionManager.Regions["ShellRegion"].Remove(currentView);
                }
                regionManager.AddToRegion("ShellRegion", view);
            }
        }

        /// <summary>
        /// Fills the child container with every view and view-model mapping the module uses.
        /// RegisterType entries map an interface to a concrete type for constructor resolution.
        /// vml.Register entries pair a view model with its view in the ViewModelLocator. Initialize
        /// runs it once, before any UI switch.
        /// </summary>
        private void RegisterModuleTypes()
        {
            // Registered first as a single instance. Its environment and log are resolved from the
            // container at this point, before the other registrations below exist.
            this.Container.RegisterInstance<IViewModelService>(new ViewModelService(this.Container, Container.Resolve<IEnvironment>(), Container.Resolve<ALNEVIO.RSProduction.Framework.Infrastructure.ILog>()));

            #region Things that need to be resolved - Registration

            // Resolved
            Container.RegisterType<IGridViewModel, GridViewModel>();
            Container.RegisterType<IExternalPageViewModel, ExternalPageViewModel>();
            Container.RegisterType<IEditViewModel, EditViewModel>();
            Container.RegisterType<ISimpleXamlReportViewModel, SimpleXamlReportViewModel>();
            Container.RegisterType<IMessageViewModel, MessageViewModel>();

            Container.RegisterType<IEntityModelViewModel, EntityModelViewModel>();

            Container.RegisterType<IWorkflowEditorViewModel, WorkflowEditorViewModel>();
            Container.RegisterType<ICommunicationDiagnosticsViewModel, CommunicationDiagnosticsViewModel>();
            Container.RegisterType<IThumbnailViewModel, ThumbnailViewModel>();
            Container.RegisterType<IPartsManagerViewModel, PartsManagerViewModel>();

            Container.RegisterType<IDetailsViewModel, DetailsViewModel>();

            // RSS
            Container.RegisterType<IRSStartView, RSStartView>("RSStart");
            // Two named registrations of the same interface. Resolving IRSStartView needs the name
            // RSStart or RSSearch to select the view.
            Container.RegisterType<IRSStartView, RSSearch>("RSSearch");

            Container.RegisterType<IDetailsView, DetailsView>();
            Container.RegisterType<IEditView, EditView>();
            Container.RegisterType<ILogView, LogView>();
            Container.RegisterType<IExpressionEditorView, ExpressionEditorView>();
            Container.RegisterType<IExternalPageView, ExternalPageView>();
            Container.RegisterType<IGridView, GridView>();
            Container.RegisterType<IHTMLEditorView, HTMLEditorView>();
            Container.RegisterType<IArticleDetailsView, ArticleDetailsView>();
            Container.RegisterType<IPartsManagerView, PartsManagerView>();

            Container.RegisterType<IManyReferenceSelectorView, ManyReferenceSelectorView>();
            Container.RegisterType<IMessageInboxView, MessageInboxView>();
            Container.RegisterType<IMessageView, MessageView>();
            Container.RegisterType<IOfficeToolsMainView, OfficeToolsMainView>();
            Container.RegisterType<IReferenceSelectorView, ReferenceSelectorView>();
            Container.RegisterType<IEditLocalizedStringView, EditLocalizedStringView>();
            Container.RegisterType<ISimpleXamlReportView, SimpleXamlReportView>();
            Container.RegisterType<IStatusMessageView, StatusMessageView>();
            Container.RegisterType<ICommunicationDiagnosticsView, CommunicationDiagnosticsView>();
            Container.RegisterType<IStringEditorView, StringEditorView>();
            Container.RegisterType<IWorkflowEditorView, WorkflowEditorView>();
            Container.RegisterType<IPropertySelectorView, PropertySelectorView>();
            Container.RegisterType<ITileView, TileView>();
            Container.RegisterType<IEntityModelView, EntityModelView>();

            Container.RegisterType<ICompetenceMatrixView, CompetenceMatrixView>();

			// MPs settings
			Container.RegisterType<IMPMetaDataView, MPMetaDataView>();

            // Document editor
            Container.RegisterType<IXamlDocumentEditorView, XamlDocumentEditorView>();
            Container.RegisterType<IXamlDocumentView, XamlDocumentView>();

            Container.RegisterType<IDiagnosticsView, DiagnosticsView>();

            // Workflow
            Container.RegisterType<IEventComponentView, EventComponentView>();
            Container.RegisterType<IReferenceEditorView, ReferenceEditorView>();
            Container.RegisterType<IWorkflowBindingDetailsView, WorkflowBindingDetailsView>();
            Container.RegisterType<IWorkflowProductionFlowRuleDetailsView, WorkflowProductionFlowRuleDetailsView>();
            Container.RegisterType<IWorkflowProductionFlowWeightDetailsView, WorkflowProductionFlowWeightDetailsView>();
            Container.RegisterType<IWorkflowObservationActionDetailsView, WorkflowObservationActionDetailsView>();

            // Add MP
            Container.RegisterType<IOtherSettingsStepView, OtherSettingsStepView>();
            Container.RegisterType<IArticlesStepView, ArticlesStepView>();
            Container.RegisterType<IHeaderFieldsStepView, HeaderFieldsStepView>();
            Container.RegisterType<IAddMeasurePointView, AddMeasurePointView>();

            // Usage index
            Container.RegisterType<IUsageIndexView, UsageIndexView>();

            // Import articles
            Container.RegisterType<IImportArticlesView, ImportArticlesView>();

            // Wizard
            Container.RegisterType<IMenuButtonsStepView, MenuButtonsStepView>();
            Container.RegisterType<ISchemesStepView, SchemesStepView>();
            Container.RegisterType<ICreateCopyStepView, CreateCopyStepView>();
            Container.RegisterType<IGenericInfoStepView, GenericInfoStepView>();

            Container.RegisterType<IWelcomeStepView, WelcomeStepView>();
            Container.RegisterType<IInstallationInformationStepView, InstallationInformationStepView>();
            Container.RegisterType<IMeasurePointsStepView, MeasurePointsStepView>();
            Container.RegisterType<IStopReasonStepView, StopReasonStepView>();
            Container.RegisterType<IScrapReasonStepView, ScrapReasonStepView>();
            Container.RegisterType<ITempoStepView, TempoStepView>();
            Container.RegisterType<IScheduleStepView, ScheduleStepView>();
            Container.RegisterType<IIOStepView, UI.View.IOStepView>();
            Container.RegisterType<IWizardView, WizardView>();

            // IO
            Container.RegisterType<IBlackBoxView, BlackBoxView>();
            Container.RegisterType<IManualView, ManualView>();
            Container.RegisterType<ISimulatedView, SimulatedView>();
            Container.RegisterType<IOPCView, OPCView>();
            Container.RegisterType<IHTTPView, HTTPView>();
            
            Container.RegisterType<IBlackBoxInformationView, BlackBoxInformationView>();
            Container.RegisterType<IManualInformationView, ManualInformationView>();
            Container.RegisterType<ISimulatedInformationView, SimulatedInformationView>();
            Container.RegisterType<IOPCInformationView, OPCInformationView>();
            Container.RegisterType<IHTTPInformationView, HTTPInformationView>();

            Container.RegisterType<IFactorySetupCompletedStepView, FactorySetupCompletedStepView>();
            Container.RegisterType<IFormsStepView, FormsStepView>();

            Container.RegisterType<IWorkflowComponentEditorView, UI.View.WorkflowComponentEditorView>();
            Container.RegisterType<ISelectPrintJobView, SelectPrintJobView>();
            Container.RegisterType<IGeneratedSettingsView, GeneratedSettingsView>();

            Container.RegisterType<IIODataAnalyzerView, IODataAnalyzerView>();

            Container.RegisterType<IMenuView, MenuView>();
            Container.RegisterType<INPSView, NPSView>();
            Container.RegisterType<IToolView, ToolView>();
            Container.RegisterType<IConfigureCardsView, ConfigureCardsView>();

            Container.RegisterType<IInstanceSelectorView, InstanceSelectorView>();
            Container.RegisterType<IColorTunerView, ColorTunerView>();

            Container.RegisterType<IEditMultiValueChoiceView, EditMultiValueChoiceView>();
            Container.RegisterType<IManageTranslationsView, ManageTranslationsView>();
            Container.RegisterType<ITabPopupView, TabPopupView>();

            Container.RegisterType<IMenuService, Library.Logic.MenuService>();
            Container.RegisterType<IOperatorToolsView, OperatorToolsView>();
            Container.RegisterType<IModernOperatorToolsView, ModernOperatorToolsView>();
            #endregion

            #region Things that needs to be resolved - Instantiation
            // The locator is built on the child container and registered as an instance, so later
            // resolves of IViewModelLocator get this same object with all the pairings made below.
            var vml = new ViewModelLocator(Container);

            Container.RegisterInstance<IViewModelLocator>(vml);

            // Popup

            vml.Register<TabbedPopupViewModel, ITabPopupView>("");

            // Like most pairings it passes no name. Some registrations below pass an empty string
            // or an entity-type name instead.
            vml.Register<ManageTranslationsViewModel, IManageTranslationsView>();

            // Add MP
            vml.Register<OtherSettingsStepViewModel, IOtherSettingsStepView>();
            vml.Register<ArticlesStepViewModel, IArticlesStepView>();
            vml.Register<HeaderFieldsStepViewModel, IHeaderFieldsStepView>();
            vml.Register<AddMeasurePointViewModel, IAddMeasurePointView>();

            // Usage index
            vml.Register<UsageIndexViewModel, IUsageIndexView>();

            // Import articles
            vml.Register<ImportArticlesViewModel, IImportArticlesView>();

            // Wizard
            vml.Register<MenuButtonsStepViewModel, IMenuButtonsStepView>();
            vml.Register<GenericInfoStepViewModel, IGenericInfoStepView>();
            vml.Register<SchemesStepViewModel, ISchemesStepView>();
            vml.Register<CreateCopyStepViewModel, ICreateCopyStepView>();
            vml.Register<WelcomeStepViewModel, IWelcomeStepView>();
            vml.Register<FactorySetupCompletedStepViewModel, IFactorySetupCompletedStepView>();
            vml.Register<InstallationInformationStepViewModel, IInstallationInformationStepView>();
            vml.Register<MeasurePointsStepViewModel, IMeasurePointsStepView>();
            vml.Register<StopReasonStepViewModel, IStopReasonStepView>();
            vml.Register<ScrapReasonStepViewModel, IScrapReasonStepView>();
            vml.Register<TempoStepViewModel, ITempoStepView>();
            vml.Register<ScheduleStepViewModel, IScheduleStepView>();
            vml.Register<IOStepViewModel, IIOStepView>();
            vml.Register<WizardViewModel, IWizardView>();
            vml.Register<BlackBoxViewModel, IBlackBoxView>();
            vml.Register<ManualViewModel, IManualView>();
            vml.Register<SimulatedViewModel, ISimulatedView>();
            vml.Register<OpcViewModel, IOPCView>();
            vml.Register<HttpViewModel, IHTTPView>();

            vml.Register<BlackBoxInformationViewModel, IBlackBoxInformationView>();
            vml.Register<ManualInformationViewModel, IManualInformationView>();
            vml.Register<SimulatedInformationViewModel, ISimulatedInformationView>();
            vml.Register<OpcInformationViewModel, IOPCInformationView>();
            vml.Register<HttpInformationViewModel, IHTTPInformationView>();

            vml.Register<FormsStepViewModel, IFormsStepView>();

            vml.Register<MPMetaDataViewModel, IMPMetaDataView>();


            vml.Register<EditMultiValueChoiceViewModel, IEditMultiValueChoiceView>();
            vml.Register<ColorTunerViewModel, IColorTunerView>();

            vml.Register<UI.ViewModel.OperatorToolsViewModel, IOperatorToolsView>("");
            vml.Register<UI.ViewModel.ModernOperatorToolsViewModel, IModernOperatorToolsView>("");
            
            vml.Register<SelectPrintJobViewModel, ISelectPrintJobView>();

            // RSStart
            vml.Register<RSStartViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Generic.RSStartView>("RSStart");
            vml.Register<RSStartViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Generic.RSSearch>("RSSearch");

            // Workflow
            vml.Register<EventComponentViewModel, IEventComponentView>("");
            // The three-argument form registers an implementation of IDetailsViewModel.
            // DetailsViewModel has no key, while the XAML document editor is keyed by the
            // RSXamlDocument entity type name.
            vml.Register<IDetailsViewModel, DetailsViewModel, IDetailsView>();
            vml.Register<IDetailsViewModel, XamlDocumentEditorViewModel, IXamlDocumentEditorView>(DataRepositoryShared.RSEntityTypes.RSXamlDocument.ToString());
            vml.Register<GeneratedSettingsViewModel, IGeneratedSettingsView>();
            vml.Register<IODataAnalyzerViewModel, IIODataAnalyzerView>();
            vml.Register<WorkflowComponentEditorViewModel, IWorkflowComponentEditorView>();
            vml.Register<MenuViewModel, IMenuView>();
            vml.Register<NPSViewModel, INPSView>();
            vml.Register<ToolViewModel, IToolView>();

            // Views of pages opened by their view model's type (PageType.Module)
            Container.RegisterType<ISchedulingViewModelData, SchedulingViewModelData>();
            Container.RegisterType<ISchedulingView, SchedulingView>();
            vml.Register<SchedulingViewModel, ISchedulingView>();
            // PowerAnalyzerView is given as a concrete type, so it needs no interface mapping.
            // ThumbnailView and PropertySelectorView below are handled the same way.
            vml.Register<PowerAnalyzerViewModel, PowerAnalyzerView>();

            vml.Register<IDetailsViewModel, WorkflowBindingViewModel, IWorkflowBindingDetailsView>(DataRepositoryShared.RSEntityTypes.RSSystemEventWorkflowBinding.ToString());
            vml.Register<IDetailsViewModel, WorkflowObservationActionViewModel, IWorkflowObservationActionDetailsView>(DataRepositoryShared.RSEntityTypes.RSObservationActionWorkflowBinding.ToString());
            // Production flow, node and link rules share one view model and view, each registered
            // under its own entity type name. The weight registrations that follow use the same
            // pattern.
            vml.Register<IDetailsViewModel, WorkflowProductionFlowRuleViewModel, IWorkflowProductionFlowRuleDetailsView>(DataRepositoryShared.RSEntityTypes.RSProductionFlowRule.ToString());
            vml.Register<IDetailsViewModel, WorkflowProductionFlowRuleViewModel, IWorkflowProductionFlowRuleDetailsView>(DataRepositoryShared.RSEntityTypes.RSNodeRule.ToString());
            vml.Register<IDetailsViewModel, WorkflowProductionFlowRuleViewModel, IWorkflowProductionFlowRuleDetailsView>(DataRepositoryShared.RSEntityTypes.RSLinkRule.ToString());
            vml.Register<IDetailsViewModel, WorkflowProductionFlowWeightViewModel, IWorkflowProductionFlowWeightDetailsView>(DataRepositoryShared.RSEntityTypes.RSProductionFlowWeight.ToString());
            vml.Register<IDetailsViewModel, WorkflowProductionFlowWeightViewModel, IWorkflowProductionFlowWeightDetailsView>(DataRepositoryShared.RSEntityTypes.RSNodeWeight.ToString());
            vml.Register<IDetailsViewModel, WorkflowProductionFlowWeightViewModel, IWorkflowProductionFlowWeightDetailsView>(DataRepositoryShared.RSEntityTypes.RSLinkWeight.ToString());
            vml.Register<ReferenceEditorViewModel, IReferenceEditorView>("");

            // Thumbs
            vml.Register<ThumbnailViewModel, ThumbnailView>("");

            // Things that needs to be resolved
            vml.Register<EditViewModel, IEditView>();
            vml.Register<ExpressionEditorViewModel, IExpressionEditorView>();
            vml.Register<ExternalPageViewModel, IExternalPageView>();
            vml.Register<GridViewModel, IGridView>();
            vml.Register<PartsManagerViewModel, IPartsManagerView>();
            vml.Register<HTMLEditorViewModel, IHTMLEditorView>();
            vml.Register<ManyReferenceSelectorViewModel, IManyReferenceSelectorView>();

            vml.Register<CompetenceMatrixViewModel, ICompetenceMatrixView>();

            vml.Register<OfficeToolsMainViewModel, IOfficeToolsMainView>();
            vml.Register<ReferenceSelectorViewModel, IReferenceSelectorView>();
            vml.Register<EditLocalizedStringViewModel, IEditLocalizedStringView>();
            vml.Register<SimpleXamlReportViewModel, ISimpleXamlReportView>();
            vml.Register<StatusMessageViewModel, IStatusMessageView>();
            vml.Register<LogViewModel, ILogView>();
            vml.Register<CommunicationDiagnosticsViewModel, ICommunicationDiagnosticsView>();
            vml.Register<InstanceSelectorViewModel, IInstanceSelectorView>();
            vml.Register<StringEditorViewModel, IStringEditorView>();
            vml.Register<WorkflowEditorViewModel, IWorkflowEditorView>();
            vml.Register<EntityModelViewModel, IEntityModelView>();
            vml.Register<UI.ViewModel.TileViewModel, ITileView>();
            vml.Register<MessageViewModel, IMessageInboxView>();
            vml.Register<XamlDocumentViewModel, IXamlDocumentView>();
            vml.Register<DiagnosticsViewModel, IDiagnosticsView>();
            vml.Register<ConfigureCardsViewModel, IConfigureCardsView>();
                                  
            // The concrete view is registered on its own here, and the next line pairs it by its
            // concrete type.
            Container.RegisterType<PropertySelectorView>();
            vml.Register<PropertySelectorViewModel, PropertySelectorView>("");

            // This makes it available as IEnumerable<ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem>
            Container.RegisterType<IEnumerable<ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem>, List<ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem>>(new InjectionConstructor());

            /////////////////////////
            // UI
            /////////////////////////

            #region Common UI

            Container.RegisterType<IPopupView, PopupView>();

            // Popup
            vml.Register<PopupViewModel, IPopupView>("");

            #endregion

            /////////////////////////
            // Editing workflows
            /////////////////////////

            #region Workflows definition

            Container.RegisterInstance<IComponentViewModelFactory>(new ComponentViewModelFactory(this.Container));

            // View types
            Container.RegisterType<ICompositeComponentView, CompositeComponentView>();
            Container.RegisterType<IConditionalComponentView, ConditionalComponentView>();
            Container.RegisterType<IPrimitiveComponentView, PrimitiveComponentView>();
            Container.RegisterType<IPythonComponentView, PythonComponentView>();
            Container.RegisterType<ITypeComponentView, TypeComponentView>();
            Container.RegisterType<IExportedPropertyView, ExportedPropertyView>();
            Container.RegisterType<IEntityPickerComponentView, EntityPickerComponentView>();
            Container.RegisterType<IExecuteOnTrueComponentView, ExecuteOnTrueComponentView>();

            // Each workflow component view model is paired with its view here, and registered
            // again below under a type-name key.
            vml.Register<ComponentViewModel, ICompositeComponentView>("");
            vml.Register<ConditionalComponentViewModel, IConditionalComponentView>("");
            vml.Register<PrimitiveComponentViewModel, IPrimitiveComponentView>("");
            vml.Register<PythonComponentViewModel, IPythonComponentView>("");
            vml.Register<TypeComponentViewModel, ITypeComponentView>("");
            vml.Register<ExportedPropertyViewModel, IExportedPropertyView>("");
            vml.Register<EntityPickerComponentViewModel, IEntityPickerComponentView>("");
            vml.Register<ExecuteOnTrueComponentViewModel, IExecuteOnTrueComponentView>("");

            // Component types - view models
            Container.RegisterType<IComponentViewModel, ComponentViewModel>("ALNEVIO.RSProduction.Framework.Workflow.ComponentModel.Component");
            // The keys are full type names of workflow component classes, so a named resolve only
            // succeeds when the requested string is exactly one of them.
            // ExecuteOnTrueComponentViewModel has a view pairing above but no key in this list.
            Container.RegisterType<IComponentViewModel, ConditionalComponentViewModel>("ALNEVIO.RSProduction.Framework.Workflow.ComponentModel.ConditionalComponent");
            Container.RegisterType<IComponentViewModel, PrimitiveComponentViewModel>("ALNEVIO.RSProduction.Framework.Workflow.ComponentModel.PrimitiveComponent");
            Container.RegisterType<IComponentViewModel, PythonComponentViewModel>("ALNEVIO.RSProduction.Framework.Workflow.ComponentModel.PythonWrapper");
            Container.RegisterType<IComponentViewModel, TypeComponentViewModel>("ALNEVIO.RSProduction.Framework.Workflow.ComponentModel.TypeDotNetWrapper");
            Container.RegisterType<IComponentViewModel, ExportedPropertyViewModel>("ALNEVIO.RSProduction.Framework.Workflow.ComponentModel.Property");
            Container.RegisterType<IComponentViewModel, EntityPickerComponentViewModel>("ALNEVIO.RSProduction.Framework.Workflow.Actions.EntityPickerAction");

            #endregion

            #region QualityReportReport

            Container.RegisterType<IQualityReportReportView, QualityReportReportView>();
            vml.Register<QualityReportReportViewModel, IQualityReportReportView>("");

            #endregion

            #region MTTRMTBF Module

            Container.RegisterType<IMTTRMTBFView, MTTRMTBFView>();
            vml.Register<MTTRMTBFViewModel, IMTTRMTBFView>("");

            #endregion


            // Base laptime for all user sessions of this deployment
            Container.Parent.RegisterInstance<ALNEVIO.RSProduction.Framework.UI.Model.ILaptime>(new ALNEVIO.RSProduction.Framework.UI.UIHelpers.BaseLaptime(Container));

            // The wrapper view of custom pages and the service that opens them, also for the form UI
            // (which resolves them from the environment's container)
            Container.Parent.RegisterType<ICustomPageView, CustomPageView>();
            // Registered on the parent, like ICustomPageView above it, so they resolve from the
            // root container and from any of its children. This child still finds them through its
            // parent.
            Container.Parent.RegisterType<ICustomViewModelService, CustomViewModelService>();

            #region Tabbed window

            // The tabbed window types are registered even when the classic UI is chosen. They are
            // only resolved once SwitchToModernUI runs.
            Container.RegisterType<ITabbedMainWindow, TabbedMainWindow>();
            vml.Register<TabbedMainWindowModel, ITabbedMainWindow>("");

            Container.RegisterType<IStartPageView, StartPageView>();
            vml.Register<StartPageViewModel, IStartPageView>("");

            Container.RegisterType<IReportsTabView, ReportsTabView>();
            vml.Register<ReportsTabViewModel, IReportsTabView>("");

            Container.RegisterType<INewTabView, UI.View.NewTabView>();
            vml.Register<NewTabViewModel, INewTabView>("");

            Container.RegisterType<IFeaturedShortcutsView, FeaturedShortcutsView>();
            vml.Register<FeaturedShortcutsViewModel, IFeaturedShortcutsView>("");

            Container.RegisterType<IUserNewsContentView, UserNewsContentView>();
            vml.Register<UserNewsContentViewModel, IUserNewsContentView>("");

            Container.RegisterType<IReportsDashboardView, ReportsDashboardView>();
            vml.Register<ReportsDashboardViewModel, IReportsDashboardView>("");

            Container.RegisterType<IEditReportView, EditReportView>();
            // EditMenuItemViewModel is the view model paired with the edit report view.
            vml.Register<EditMenuItemViewModel, IEditReportView>("");
            Container.RegisterType<IInstallationInformationView, InstallationInformationView>();
            vml.Register<InstallationInformationViewModel, IInstallationInformationView>("");

            Container.RegisterType<ICardView, TextCardView>();
            Container.RegisterType<ICardView, UncategorizedStopsCardView>();
            Container.RegisterType<ICardView, MeasurePointStatusCardView>();
            Container.RegisterType<ICardView, GuidedTourCardView>();
            Container.RegisterType<ICardView, ReadMeCardView>();
            #endregion
            #endregion
        }

        /// <summary>
        /// Called when module is closed.
        /// </summary>
        public void Shutdown()
        {
            // Disposes whichever main view models are set. Neither field is nulled here.
            if (classicMainViewModel != null)
            {
                classicMainViewModel.Dispose();
            }
            if (tabbedMainViewModel != null)
            {
                tabbedMainViewModel.Dispose();
            }
            
        }

        /// <summary>
        /// Clears cached instances so the window controllers and window service of the previous UI
        /// are no longer handed out. RemoveValue drops the value held by each registration's
        /// lifetime manager but keeps the registration. Both switch methods call this before
        /// registering a new window service and controller.
        /// </summary>
        private void UnregisterWindowControllers()
        {
            // Dispose old
            if (Container.Resolve<IReportModule>() != null)
            {
                foreach (var registration in Container.Registrations.Where(x => x.RegisteredType == typeof(IWindowController)))
                {
                    registration.LifetimeManager.RemoveValue();
                }
            }

            // Remove
            foreach (var registration in Container.Registrations.Where(x => x.RegisteredType == typeof(IWindowController)))
            {
                registration.LifetimeManager.RemoveValue();
            }
            // The window service value is cleared as well, because each switch method registers
            // its own IWindowService implementation next.
            foreach (var registration in Container.Registrations.Where(x => x.RegisteredType == typeof(ALNEVIO.RSProduction.Framework.UI.Services.IWindowService)))
            {
                registration.LifetimeManager.RemoveValue();
            }
        }

        /// <summary>
        /// Registers window controllers. Assumes the entire stack has been 
        /// unregistered prior if used for switching.
        /// </summary>
        private void RegisterWindowControllers()
        {
            // The controller is built from the IWindowService resolved at this moment. The new
            // window service must therefore be registered before this call, as both switch methods
            // do.
            var wc = new WindowController(this.Container,
                                          this.Container.Resolve<IEnvironment>(),
                                          this.Container.Resolve<ALNEVIO.RSProduction.Framework.UI.Services.IWindowService>(),
                                          Container.Resolve<ALNEVIO.RSProduction.Framework.Infrastructure.IMessenger>(),
                                          Container.Resolve<ILocalizationService>(),
                                          Container.Resolve<IViewModelService>());

            // Registered as an instance, so later resolves of IWindowController in this container
            // return this controller.
            Container.RegisterInstance<IWindowController>(wc);

            // Need it also in Report module
            var reportModule = Container.Resolve<IReportModule>();
            // Skipped when IReportModule resolves to null. Otherwise the report module's own
            // container gets the same controller instance, so both modules work with one
            // controller.
            if (reportModule != null)
            {
                reportModule.Container.RegisterInstance<IWindowController>(wc);
            }
        }

        /// <summary>
        /// Tears down any tabbed UI, then rebuilds the classic one: window service, window
        /// controller, OfficeToolsMainViewModel and the shell view. SwitchToModernUI also calls it
        /// as a fallback after a failure.
        /// </summary>
        public void SwitchToClassicUI()
        {
            // Clear tabbed
            if (tabbedWindowManager != null)
            {
                // The manager's flag is turned off before the manager is disposed below.
                tabbedWindowManager.CanShutdownApplication = false;

                // Temp
                if (tabbedWindowManager.ActiveWindow != null
                    && tabbedWindowManager.ActiveWindow.View != null
                    && (tabbedWindowManager.View is TabbedMainWindow) == true)
                {
                    var tabControl = (tabbedWindowManager.ActiveWindow.View as TabbedMainWindow);

                    // The shell main window takes the tab window's width, height and on-screen
                    // top-left corner, so the classic window appears where the tabbed one was.
                    // PointToScreen of (0, 0) converts that corner to screen coordinates.
                    var loc = tabControl.PointToScreen(new Point(0, 0));

                    (System.Windows.Application.Current.MainWindow as ALNEVIO.RSProduction.Framework.UI.View.ShellView).Width = tabControl.Width;
                    (System.Windows.Application.Current.MainWindow as ALNEVIO.RSProduction.Framework.UI.View.ShellView).Height = tabControl.Height;
                    (System.Windows.Application.Current.MainWindow as ALNEVIO.RSProduction.Framework.UI.View.ShellView).Left = loc.X;
                    (System.Windows.Application.Current.MainWindow as ALNEVIO.RSProduction.Framework.UI.View.ShellView).Top = loc.Y;
                }

                // Remove tabbedstuff
                foreach (var registration in Container.Registrations.Where(x => x.RegisteredType == typeof(TabbedWindowManager) || x.RegisteredType == typeof(CardService)))
                {
                    // Drops the cached TabbedWindowManager and CardService values that
                    // SwitchToModernUI registered as instances, so those registrations no longer
                    // return the objects disposed below.
                    registration.LifetimeManager.RemoveValue();
                }
                tabbedWindowManager.Dispose();
                tabbedWindowManager = null;

                if (cardService != null)
                {
                    cardService.Dispose();
                    cardService = null;
                }
            }

            // Must be false before SwitchShellRegion runs at the end, which otherwise does
            // nothing.
            useTabbedWindow = false;

            if (Application.Current.MainWindow.Visibility != Visibility.Visible)
            {
                Application.Current.MainWindow.Show();
            }

            // Unregister open windows
            UnregisterWindowControllers();

            // Window service
            Container.RegisterInstance<ALNEVIO.RSProduction.Framework.UI.Services.IWindowService>(new ALNEVIO.RSProduction.Framework.UI.Services.WindowService(Container));

            // Register Window controllers and window services
            RegisterWindowControllers();

            // Resolved as a concrete type. Its View fills the shell region, and it becomes the
            // value MainViewModel returns.
            var mvm = Container.Resolve<OfficeToolsMainViewModel>();
            classicMainViewModel = mvm;
            SwitchShellRegion(mvm.View);
        }

        /// <summary>
        /// Builds the tabbed UI in a fixed order. It disposes the classic main view model and
        /// clears the old window services and controllers. It then registers a new CardService and
        /// a TabbedWindowService, registers window controllers against that service, and resolves
        /// and registers the TabbedWindowManager. Finally it turns the shell window into the root
        /// tab. Any exception is logged and the classic UI is rebuilt instead.
        /// </summary>
        public void SwitchToModernUI()
        {
            try
            {
                if(classicMainViewModel != null)
                {
                    classicMainViewModel.Dispose();
                    classicMainViewModel = null;
                }

                // Unregister open windows
                UnregisterWindowControllers();

                // Recreate service
                cardService = new CardService(Container,
                                              Container.Resolve<ALNEVIO.RSProduction.Framework.Infrastructure.Threading.IDispatcherHelper>(),
                                              Container.Resolve<IEnvironment>(),
                                              Container.Resolve<ALNEVIO.RSProduction.Framework.Infrastructure.Event.IEventDispatcher>());
                // Registered as an instance, so resolves of CardService in this container return
                // this object. SwitchToClassicUI later clears that value and disposes it.
                Container.RegisterInstance<CardService>(cardService);

                // Window service
                Container.RegisterInstance<ALNEVIO.RSProduction.Framework.UI.Services.IWindowService>(new Services.TabbedWindowService(Container, this, Container.Resolve<IEnvironment>()));

                // Register Window controllers and window services
                RegisterWindowControllers();

                // Create tabbed manager
                tabbedWindowManager = Container.Resolve<TabbedWindowManager>();
                // Registering the resolved manager as an instance makes later resolves of
                // TabbedWindowManager return this one manager until SwitchToClassicUI clears it.
                Container.RegisterInstance<TabbedWindowManager>(tabbedWindowManager);

                // Use tabbed window
                useTabbedWindow = true;

                // Convert placeholdwer to root tab window
                tabbedWindowManager.ConvertWindowToTab(System.Windows.Application.Current.MainWindow as ALNEVIO.RSProduction.Framework.UI.View.ShellView);

                // Show main
                tabbedWindowManager.ShowMainWindow();

                // The manager serves as the main view model for MainViewModel and Shutdown.
                tabbedMainViewModel = tabbedWindowManager;
            }
            catch (Exception ex)
            {
                // Logged under the label SwitchToModernUI. If tabbedWindowManager was already
                // assigned before the failure, the classic switch that follows disposes it and
                // clears its registrations.
                Container.Resolve<ALNEVIO.RSProduction.Framework.Infrastructure.ILog>().UnhandledException(ex, "SwitchToModernUI");

                // Unbreak..
                SwitchToClassicUI();
            }
        }

        public object IPrimitiveComponentViewModel { get; set; }
    }
}
