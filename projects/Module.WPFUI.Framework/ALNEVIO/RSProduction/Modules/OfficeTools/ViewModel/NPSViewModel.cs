/*
 * Drives a survey prompt that asks for a score and comment and stores them on a dynamic item.
 * Constructing the view model sets the item's ShowQuestionAfter 45 days ahead and saves it, so
 * closing without answering acts as a snooze. The radio-button command records the score, and the
 * send command does nothing until a score has been picked. Sending writes email, score, comment, a
 * cleared SentToServer flag and a 270-day ShowQuestionAfter onto the item, saves it, hides the
 * prompt and closes the popup two seconds later.
 */
using System;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using ALNEVIO.RSProduction.Utils;
using Microsoft.Practices.Unity;


namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel
{
    public class NPSViewModel : ViewModelBase
    {
        IEnvironment environment;
        IRSProxyItem npsItem;
        bool selected;

        public int Score { get; set; }

        public string Comment { get; set; }

        public RelayCommand<string> RadioButtonCommand { get; }

        public RelayCommand SendCommand { get; }

        public bool NPSVisibility { get; set; }

        /// <summary>
        /// Field initializers run before the constructor body, so both dates are measured from the
        /// moment the view model is created, not from when the user answers.
        /// </summary>
        DateTime snoozeDate = DateTime.Now.AddDays(45);

        DateTime answerDate = DateTime.Now.AddDays(270);

        public NPSViewModel(IUnityContainer container, IWindowController windowController, IEnvironment environment, dynamic npsItem) : base(container)
        {
            this.environment = environment;
            this.npsItem = npsItem;

            RadioButtonCommand = new RelayCommand<string>(radioButtonClick);
            SendCommand = new RelayCommand(SendNPS);
            NPSVisibility = true;

            TypeHelper.SetProperty(this.npsItem, "ShowQuestionAfter", snoozeDate);

            this.environment.Model.Save(this.npsItem);
        }

        private void radioButtonClick(string value)
        {
            // The parameter must be an integer string such as "7", or int.Parse throws.
            Score = int.Parse(value.ToString());
            selected = true;
        }

        void SendNPS()
        {
            if (!selected)
                return;

            if (TypeHelper.PropertyExists(environment.CurrentUser, "Email") && !string.IsNullOrEmpty(environment.CurrentUser.Email))
            {
                TypeHelper.SetProperty(npsItem, "Email", environment.CurrentUser.Email);
            }
            else
            {
                TypeHelper.SetProperty(npsItem, "Email", environment.CurrentUser.Caption + "@" + environment.InstallationID + ".com");
            }

            TypeHelper.SetProperty(npsItem, "Score", Score);
            TypeHelper.SetProperty(npsItem, "Comment", Comment);
            TypeHelper.SetProperty(npsItem, "SentToServer", false);
            TypeHelper.SetProperty(npsItem, "ShowQuestionAfter", answerDate);
            environment.Model.Save(npsItem);

            NPSVisibility = false;
            // NPSVisibility is a plain auto-property, so the view only sees the change through
            // this manual notification.
            NotifyPropertyChanged("NPSVisibility");

            StartCloseTimer();
        }

        void StartCloseTimer()
        {
            var timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(2.0);
            timer.Tick += new EventHandler(TimerTick);
            timer.Start();
        }

        void TimerTick(object sender, EventArgs e)
        {
            var timer = (System.Windows.Threading.DispatcherTimer)sender;
            // Stopping here makes the close fire once; removing a freshly built handler works
            // because delegates with the same target and method compare equal.
            timer.Stop();
            timer.Tick -= new EventHandler(TimerTick);

            PopupService.CloseWindow();
        }
    }
}
