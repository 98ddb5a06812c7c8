/*
 * Code-behind for a user control that loads its XAML layout and exposes its data context through
 * IView. It also offers a read-only ShowDebug flag that is false on every read.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public interface IEntityTemplateFilterView : IView { }

    public partial class EntityTemplateFilterView : UserControl, IEntityTemplateFilterView
    {
        public EntityTemplateFilterView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// No setter and no change notification: every read returns false, so anything bound to it
        /// is evaluated once as false.
        /// </summary>
        public bool ShowDebug
        {
            get
            {
                return false;
            }
        }
        
        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
