/*
 * Code-behind for a user control defined in XAML; it loads the markup and exposes the control's
 * data context to callers holding it as IView.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public interface ILatestCompletedFormFieldFilterView : IView { }

    public partial class LatestCompletedFormFieldFilterView : UserControl, ILatestCompletedFormFieldFilterView
    {
        public LatestCompletedFormFieldFilterView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both accessors use the inherited DataContext, so a value set on a parent element is what
        /// a get returns until one is set here.
        /// </summary>
        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
