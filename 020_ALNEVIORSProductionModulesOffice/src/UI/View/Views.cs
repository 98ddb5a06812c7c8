// Views the office tools module registers and opens: code-only controls (no XAML) bound to
// their view models through the DataContext, and the view interfaces they are registered under.
using System;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View
{
    public interface IArticleDetailsView : IView
    {
    }

    public interface ICardView : IView
    {
    }

    public interface IColorTunerView : IView
    {
    }

    public interface ICommunicationDiagnosticsView : IView
    {
    }

    public interface ICompetenceMatrixViewOld : IView
    {
    }

    public interface IConfigureCardsView : IView
    {
    }

    public interface IDetailsView : IView
    {
    }

    public interface IDiagnosticsView : IView
    {
    }

    public interface IEditLocalizedStringView : IView
    {
    }

    public interface IEditMultiValueChoiceView : IView
    {
    }

    public interface IEditView : IView
    {
    }

    public interface IEntityModelView : IView
    {
    }

    public interface IExpressionEditorView : IView
    {
    }

    public interface IExternalPageView : IView
    {
    }

    public interface IFactorySetupCompletedStepView : IView
    {
    }

    public interface IFeaturedShortcutsView : IView
    {
    }

    public interface IFormsStepView : IView
    {
    }

    public interface IGeneratedSettingsView : IView
    {
    }

    public interface IGridView : IView
    {
    }

    public interface IHTMLEditorView : IView
    {
    }

    public interface IIOStepView : IView
    {
    }

    public interface IImportArticlesView : IView
    {
    }

    public interface IInstallationInformationStepView : IView
    {
    }

    public interface IInstallationInformationView : IView
    {
    }

    public interface IInstanceSelectorView : IView
    {
    }

    public interface ILogView : IView
    {
    }

    public interface IManageTranslationsView : IView
    {
    }

    public interface IManyReferenceSelectorView : IView
    {
    }

    public interface IMeasurePointsStepView : IView
    {
    }

    public interface IMenuView : IView
    {
    }

    public interface IMessageInboxView : IView
    {
    }

    public interface IMessageView : IView
    {
    }

    public interface IModernOperatorToolsView : IView
    {
    }

    public interface INPSView : IView
    {
    }

    public interface INewTabView : IView
    {
    }

    public interface IOfficeToolsMainView : IView
    {
    }

    public interface IOperatorToolsView : IView
    {
    }

    public interface IPartsManagerView : IView
    {
    }

    public interface IPopupView : IView
    {
    }

    public interface IPropertySelectorView : IView
    {
    }

    public interface IReferenceEditorView : IView
    {
    }

    public interface IReferenceSelectorView : IView
    {
    }

    public interface IReportsTabView : IView
    {
    }

    public interface IScheduleStepView : IView
    {
    }

    public interface ISchedulingView : IView
    {
    }

    public interface IScrapReasonStepView : IView
    {
    }

    public interface ISelectPrintJobView : IView
    {
    }

    public interface ISimpleXamlReportView : IView
    {
    }

    public interface IStartPageView : IView
    {
    }

    public interface IStatusMessageView : IView
    {
    }

    public interface IStopReasonStepView : IView
    {
    }

    public interface IStringEditorView : IView
    {
    }

    public interface ITabbedMainWindow : IView
    {
    }

    public interface ITempoStepView : IView
    {
    }

    public interface ITileView : IView
    {
    }

    public interface IToolView : IView
    {
    }

    public interface IUsageIndexView : IView
    {
    }

    public interface IWelcomeStepView : IView
    {
    }

    public interface IWizardView : IView
    {
    }

    public interface IWorkflowBindingDetailsView : IView
    {
    }

    public interface IWorkflowComponentEditorView : IView
    {
    }

    public interface IWorkflowEditorView : IView
    {
    }

    public interface IWorkflowObservationActionDetailsView : IView
    {
    }

    public interface IWorkflowProductionFlowRuleDetailsView : IView
    {
    }

    public interface IWorkflowProductionFlowWeightDetailsView : IView
    {
    }

    public interface IXamlDocumentEditorView : IView
    {
    }

    public interface IXamlDocumentView : IView
    {
    }

    public class ColorTunerView : UserControl, IColorTunerView
    {
    }

    public class ConfigureCardsView : UserControl, IConfigureCardsView
    {
    }

    public class DetailsView : UserControl, IDetailsView, IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class EditLocalizedStringView : UserControl, IEditLocalizedStringView
    {
    }

    public class EditMultiValueChoiceView : UserControl, IEditMultiValueChoiceView
    {
    }

    public class EditView : UserControl, IEditView
    {
    }

    public class FactorySetupCompletedStepView : UserControl, IFactorySetupCompletedStepView
    {
    }

    public class FeaturedShortcutsView : UserControl, IFeaturedShortcutsView
    {
    }

    public class FormsStepView : UserControl, IFormsStepView
    {
    }

    public class GeneratedSettingsView : UserControl, IGeneratedSettingsView
    {
    }

    public class GridView : UserControl, IGridView
    {
        public GridView()
        {
            Content = grdGridView;
        }

        /// <summary>The grid of the entities the view model lists.</summary>
        public ALNEVIO.RSProduction.Framework.UI.Controls.RSGrid grdGridView { get; } = new ALNEVIO.RSProduction.Framework.UI.Controls.RSGrid();
    }

    public class GuidedTourCardView : UserControl, ICardView
    {
    }

    public class BlogCardView : UserControl, ICardView
    {
    }

    public class ConfigurationCardView : UserControl, ICardView
    {
    }

    public class MostFrequentCardView : UserControl, ICardView
    {
    }

    public class MostRecentCardView : UserControl, ICardView
    {
    }

    public class HTMLEditorView : UserControl, IHTMLEditorView
    {
    }

    public class IOStepView : UserControl, IIOStepView
    {
    }

    public class ImportArticlesView : UserControl, IImportArticlesView
    {
    }

    public class InstallationInformationStepView : UserControl, IInstallationInformationStepView
    {
    }

    public class InstallationInformationView : UserControl, IInstallationInformationView
    {
    }

    public class InstanceSelectorView : UserControl, IInstanceSelectorView
    {
    }

    public class ManageTranslationsView : UserControl, IManageTranslationsView
    {
    }

    public class ManyReferenceSelectorView : UserControl, IManyReferenceSelectorView
    {
        public Telerik.Windows.Controls.RadGridView grdSelectorGrid1 = new Telerik.Windows.Controls.RadGridView();
        public Telerik.Windows.Controls.RadGridView grdSelectorGrid2 = new Telerik.Windows.Controls.RadGridView();
    }

    public class MeasurePointStatusCardView : UserControl, ICardView
    {
    }

    public class MeasurePointsStepView : UserControl, IMeasurePointsStepView
    {
    }

    public class MenuView : UserControl, IMenuView
    {
    }

    public class MessageInboxView : UserControl, IMessageInboxView
    {
    }

    public class MessageView : UserControl, IMessageView
    {
    }

    public class ModernOperatorToolsView : UserControl, IModernOperatorToolsView
    {
    }

    public class NPSView : UserControl, INPSView
    {
    }

    public class NewTabView : UserControl, INewTabView
    {
    }

    public class OfficeToolsMainView : UserControl, IOfficeToolsMainView
    {
    }

    public class PropertySelectorView : UserControl, IPropertySelectorView
    {
    }

    public class ReportsTabView : UserControl, IReportsTabView
    {
    }

    public class ScrapReasonStepView : UserControl, IScrapReasonStepView
    {
    }

    public class StatusMessageView : UserControl, IStatusMessageView
    {
    }

    public class TempoStepView : UserControl, ITempoStepView
    {
    }

    public class TextCardView : UserControl, ICardView
    {
    }

    public class TileView : UserControl, ITileView
    {
    }

    public class UncategorizedStopsCardView : UserControl, ICardView
    {
    }

    public class UsageIndexView : UserControl, IUsageIndexView
    {
    }

    /// <summary>
    /// The entity model view's layout (its XAML is not in the sources): the diagram of the view
    /// model's graph source.
    /// </summary>
    public partial class EntityModelView
    {
        private Telerik.Windows.Controls.RadDiagram diagram;

        private void InitializeComponent()
        {
            diagram = new Telerik.Windows.Controls.RadDiagram();
            diagram.SetBinding(Telerik.Windows.Controls.RadDiagram.GraphSourceProperty, new System.Windows.Data.Binding("GraphSource"));
            Content = diagram;
        }
    }

    public class XamlDocumentView : UserControl, IXamlDocumentView
    {
    }
}
