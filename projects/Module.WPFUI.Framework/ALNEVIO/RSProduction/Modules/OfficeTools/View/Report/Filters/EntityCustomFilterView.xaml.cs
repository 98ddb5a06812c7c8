/*
 * Code-behind for a user control whose layout is declared in XAML; it only loads that markup and
 * maps IView.DataContext onto the control's data context.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public interface IEntityCustomFilterView : IView { }

    public partial class EntityCustomFilterView : UserControl, IEntityCustomFilterView
    {
        public EntityCustomFilterView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A get through IView reports the effective value, so it may be a context inherited from a
        /// parent rather than one set here.
        /// </summary>
        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
