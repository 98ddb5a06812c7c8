/*
 * One of several card controls sharing ICardView; only the XAML loaded here tells it apart.
 */
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View
{
    public partial class GuidedTourCardView : UserControl, ICardView
    {
        public GuidedTourCardView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting the card's view model through IView sets the DataContext its XAML binds to.
        /// </summary>
        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
