/*
 * Code-behind for a user control that loads its XAML and exposes its data context through IView
 * for whoever assigns the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public interface IEditFilterView : IView
    {
    }

    public partial class EditFilterView : UserControl, IEditFilterView
    {
        public EditFilterView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both accessors forward to the control's own DataContext; no value is stored separately
        /// here.
        /// </summary>
        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
