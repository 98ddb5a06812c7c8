/*
 * Describes one wizard step: its view model, name, position, icon, header flag, help link and
 * maximum width. It also provides a command that opens the help link and a Clickable flag that
 * notifies bindings when it changes.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Model;
using System.Diagnostics;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    public class WizardStep : PropertyChangedBase
    {
        /// <summary>
        /// This default icon is kept when the constructor receives a null or empty icon.
        /// </summary>
        public string Icon { get; set; } = "/RSPResource;component/Images/essential/add-line-64.png";

        /// <summary>
        /// MaxWidth has no setter and is assigned only in the constructor, where it defaults to
        /// 800.
        /// </summary>
        public double MaxWidth { get; } = 800;
        private bool clickable;

        public WizardStep(WizardStepViewModelBase viewModel, string name, int position, string icon = "", bool showHeader = true, string helpLink = "", double maxWidth = 800)
        {
            this.ViewModel = viewModel;
            this.Name = name;
            this.Position = position;
            this.ShowHeader = showHeader;
            this.HelpLink = helpLink;
            this.HelpClickedCommand = new RelayCommand(HelpClicked);
            this.MaxWidth = maxWidth;

            if (!string.IsNullOrEmpty(icon))
            {
                this.Icon = icon;
            }
        }

        private void HelpClicked()
        {
            // Passes HelpLink to Process.Start. The command that calls this is created once per
            // step in the constructor.
            Process.Start(this.HelpLink);
        }

        public RelayCommand HelpClickedCommand { get; }

        public WizardStepViewModelBase ViewModel { get; set; }

        public string Name { get; set; }

        public int Position { get; set; }

        public string HelpLink { get;}

        public bool Clickable
        {
            get => clickable; set
            {
                if (clickable != value)
                {
                    clickable = value;
                    // The notice is raised only on a real change, so assigning the same value
                    // again causes no refresh.
                    NotifyPropertyChanged(nameof(Clickable));
                }
            }
        }

        public bool ShowHeader { get;}
    }
}
