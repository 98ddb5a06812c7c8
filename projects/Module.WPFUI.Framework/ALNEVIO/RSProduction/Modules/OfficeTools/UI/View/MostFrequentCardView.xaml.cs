/*
 * Card control sharing ICardView with the other cards; its look is defined in the XAML loaded
 * here.
 */
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View
{
    public partial class MostFrequentCardView : UserControl, ICardView
    {
        public MostFrequentCardView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The card's view model, set through IView, becomes the DataContext its markup binds to.
        /// </summary>
        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
