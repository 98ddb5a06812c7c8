/*
 * Code-behind of a XAML user control offered as an IDetailsView and as IDisposable;
 * InitializeComponent loads its markup.
 */
using System;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View
{
    public partial class DetailsView : UserControl, IDetailsView, IDisposable
    {
        public DetailsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Forwards IView to the control's DataContext, so the markup's bindings read the view
        /// model.
        /// </summary>
        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        public void Dispose()
        {
        }
    }
}
