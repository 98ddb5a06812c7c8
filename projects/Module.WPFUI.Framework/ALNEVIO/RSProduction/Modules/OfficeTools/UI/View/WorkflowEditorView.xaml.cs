using System.Windows;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View
{
    public partial class WorkflowEditorView : UserControl, IWorkflowEditorView
    {
        public WorkflowEditorView()
        {
            InitializeComponent();
        }

        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        /// <summary>
        /// The tree's selection is read-only to bindings, so the chosen catalogue entry is handed to
        /// the view model here; "Add selected" adds it to the open container.
        /// </summary>
        private void Types_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var viewModel = DataContext as WorkflowEditorViewModel;
            if (viewModel != null)
            {
                viewModel.SelectedActivity = e.NewValue as NamespaceViewModel;
            }
        }
    }
}
