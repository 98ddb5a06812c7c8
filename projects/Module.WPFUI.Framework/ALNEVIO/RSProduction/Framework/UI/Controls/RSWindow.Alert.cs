using System.Windows;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    public partial class RSWindow
    {
        /// <summary>
        /// Shows an alert; with ownedByMainWindow it is shown over the application's main window.
        /// </summary>
        public static void Alert(object content, bool ownedByMainWindow)
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = content,
                Owner = ownedByMainWindow && Application.Current != null ? Application.Current.MainWindow : null
            });
        }
    }
}
