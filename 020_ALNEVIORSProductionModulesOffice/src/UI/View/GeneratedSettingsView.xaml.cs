using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Modules.OfficeTools.Settings;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View
{
    public partial class GeneratedSettingsView : UserControl, IGeneratedSettingsView
    {
        public GeneratedSettingsView()
        {
            InitializeComponent();
        }

        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        /// <summary>
        /// An edited value is written to the producing units of the setting's (or override's)
        /// dimension, as the setting item's UpdateValue does.
        /// </summary>
        private void Value_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            var setting = ((FrameworkElement)sender).DataContext as SettingBaseItem;
            if (setting != null)
                setting.SetValueForDimension(setting.Value, setting.DimensionItem);
        }
    }
}
