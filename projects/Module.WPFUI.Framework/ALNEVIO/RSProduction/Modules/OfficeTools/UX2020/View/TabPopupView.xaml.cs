using System;
using ALNEVIO.RSProduction.Framework.UI;
using ALNEVIO.RSProduction.Framework.UI.View;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UX2020.View
{
    /// <summary>
    /// The window of a tabbed popup. Its view model hands it out as the popup's IPopupService,
    /// whose after-close action runs when the window closes.
    /// </summary>
    public partial class TabPopupView : RadTabbedWindow, ITabPopupView, IPopupService
    {
        public TabPopupView()
        {
            InitializeComponent();
            Closed += (sender, e) => AfterCloseWindow?.Invoke();
        }

        #region IView Members

        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        #endregion

        #region IPopupService Members

        object IPopupService.Window
        {
            get { return this; }
        }

        public Action AfterCloseWindow { get; set; }

        public void CloseWindow()
        {
            Close();
        }

        #endregion
    }
}
