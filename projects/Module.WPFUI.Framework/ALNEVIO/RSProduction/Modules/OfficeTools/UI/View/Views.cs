// Views the office tools module registers and opens: code-only controls (no XAML) bound to
// their view models through the DataContext, and the view interfaces they are registered under.
using System;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View
{
    /// <summary>
    /// Every interface in this file declares no members of its own; a view class is told apart
    /// solely by which of these types it implements, so two views must not share one unless they
    /// are meant to be interchangeable.
    /// </summary>
    public interface IArticleDetailsView : IView
    {
    }

    /// <summary>
    /// Unlike the other interfaces here, this one is implemented by several controls, the XAML
    /// cards such as ReadMeCardView and the code-only cards below, so the type alone does not
    /// identify a single view.
    /// </summary>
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

    /// <summary>
    /// Implemented by the XAML-backed EditView; the same pattern holds for most interfaces that
    /// follow, each matching one control.
    /// </summary>
    public interface IEditView : IView
    {
    }

    /// <summary>
    /// The EntityModelView partial class below builds its diagram in code rather than from markup.
    /// </summary>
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

    /// <summary>
    /// Implemented by TabbedMainWindow, which derives from RadTabbedWindow rather than UserControl.
    /// </summary>
    public interface ITabbedMainWindow : IView
    {
    }

    public interface ITempoStepView : IView
    {
    }

    /// <summary>
    /// Implemented by the code-only TileView defined further down this file.
    /// </summary>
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

    /// <summary>
    /// From here on the classes have empty bodies: no constructor and no content, so each shows
    /// nothing until something assigns its Content. The public DataContext inherited from
    /// FrameworkElement implicitly satisfies IView's DataContext, so no explicit forwarding is
    /// needed, unlike the XAML views.
    /// </summary>
    public class ConfigureCardsView : UserControl, IConfigureCardsView
    {
    }

    public class EditMultiValueChoiceView : UserControl, IEditMultiValueChoiceView
    {
    }

    /// <summary>
    /// A second code-only card sharing ICardView with the XAML cards; it carries no content of its
    /// own.
    /// </summary>
    public class ConfigurationCardView : UserControl, ICardView
    {
    }

    public class ManageTranslationsView : UserControl, IManageTranslationsView
    {
    }

    /// <summary>
    /// Empty card control under ICardView, like ConfigurationCardView, TextCardView and
    /// UncategorizedStopsCardView.
    /// </summary>
    public class MeasurePointStatusCardView : UserControl, ICardView
    {
    }

    public class MessageView : UserControl, IMessageView
    {
    }

    public class PropertySelectorView : UserControl, IPropertySelectorView
    {
    }

    /// <summary>
    /// Code-only and empty; its view model reaches it only through the inherited DataContext.
    /// </summary>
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

    /// <summary>
    /// Another empty ICardView control; the shared interface cannot distinguish it from the other
    /// cards.
    /// </summary>
    public class TextCardView : UserControl, ICardView
    {
    }

    public class TileView : UserControl, ITileView
    {
    }

    /// <summary>
    /// Empty card control; its content must be set from outside before anything is displayed.
    /// </summary>
    public class UncategorizedStopsCardView : UserControl, ICardView
    {
    }

    /// <summary>
    /// Code-only view with no members; its DataContext comes from FrameworkElement.
    /// </summary>
    public class UsageIndexView : UserControl, IUsageIndexView
    {
    }

    /// <summary>
    /// The entity model view's layout (its XAML is not in the sources): the diagram of the view
    /// model's graph source.
    /// </summary>
    public partial class EntityModelView
    {
        /// <summary>
        /// The control's only child, created in InitializeComponent; it stays null until that
        /// method has run.
        /// </summary>
        private Telerik.Windows.Controls.RadDiagram diagram;

        /// <summary>
        /// Builds the layout in code: a new RadDiagram whose GraphSource is bound to the
        /// GraphSource property of the control's DataContext, then made the Content. Because the
        /// binding names no source, it resolves against the inherited DataContext, so a view model
        /// assigned later is picked up without further calls. Calling it twice would replace the
        /// diagram and its binding.
        /// </summary>
        private void InitializeComponent()
        {
            diagram = new Telerik.Windows.Controls.RadDiagram();
            diagram.SetBinding(Telerik.Windows.Controls.RadDiagram.GraphSourceProperty, new System.Windows.Data.Binding("GraphSource"));
            Content = diagram;
        }
    }

    /// <summary>
    /// Empty code-only view, the counterpart of XamlDocumentEditorView; it has no content of its
    /// own.
    /// </summary>
    public class XamlDocumentView : UserControl, IXamlDocumentView
    {
    }
}
