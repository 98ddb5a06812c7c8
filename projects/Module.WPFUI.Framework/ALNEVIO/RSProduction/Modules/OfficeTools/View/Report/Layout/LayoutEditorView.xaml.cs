/*
 * Code-behind for a user control whose layout is in XAML; it loads the markup and lets IView
 * callers get or set its data context.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Layout
{
    public interface ILayoutEditorView : IView
    {
    }

    public partial class LayoutEditorView : UserControl, ILayoutEditorView
    {
        public LayoutEditorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Changing this through IView updates the control's own DataContext, so the bindings
        /// declared in the markup follow the new view model.
        /// </summary>
        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
