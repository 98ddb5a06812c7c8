/*
 * Base for a wizard page view model that can switch between a basic and an advanced UI and reports
 * whether its settings are complete. ValidateConfiguration, available to derived steps, raises
 * ConfigurationValid or ConfigurationInvalid. WizardViewModel handles these events to refresh its
 * buttons and to work out which steps can be clicked. Toggling AdvancedUIEnabled wakes or sleeps
 * the optional AdvancedViewModel.
 */
namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    using Microsoft.Practices.Unity;
    using System;

    public abstract class WizardStepViewModelBase : ViewModelBase
    {
        #region Fields

        private bool advancedUIEnabled;

        private bool advancedUIAvailable;

        private bool advancedUIForced;

        private IViewModelBase advancedViewModel;

        #endregion

        protected WizardStepViewModelBase(IUnityContainer container) : base(container)
        {
        }

        public bool AdvancedUIEnabled
        {
            get
            {
                return this.advancedUIEnabled;
            }

            set
            {
                // Only a real change runs the toggle sequence. IsBusy stays true while the
                // OnAdvancedUIToggled hook runs first; then the advanced view model is woken when
                // enabling or put to sleep when disabling. With no advanced view model, only the
                // hook runs.
                if (this.advancedUIEnabled != value)
                {
                    this.advancedUIEnabled = value;

                    this.IsBusy = true;
                    this.NotifyPropertyChanged("AdvancedUIEnabled");

                    this.OnAdvancedUIToggled();
                    if (this.advancedViewModel != null)
                    {
                        if (this.advancedUIEnabled)
                        {
                            this.advancedViewModel.Wakeup();
                        }
                        else
                        {
                            this.advancedViewModel.Sleep();
                        }
                    }
                    this.IsBusy = false;
                }
            }
        }

        public bool AdvancedUIAvailable
        {
            get
            {
                return this.advancedUIAvailable;
            }

            set
            {
                this.advancedUIAvailable = value;
                this.NotifyPropertyChanged("AdvancedUIAvailable");
            }
        }

        public bool AdvancedUIForced
        {
            get
            {
                return this.advancedUIForced;
            }

            set
            {
                this.advancedUIForced = value;
                this.NotifyPropertyChanged("AdvancedUIForced");
            }
        }

        public IViewModelBase AdvancedViewModel
        {
            get
            {
                return this.advancedViewModel;
            }

            set
            {
                if (this.advancedViewModel != value)
                {
                    this.advancedViewModel = value;
                    this.NotifyPropertyChanged("AdvancedViewModel");
                }
            }
        }

        /// <summary>
        /// A virtual text key; derived steps may return a different one.
        /// </summary>
        public virtual string BasicUIUnavailableInformation => "WIZARD_BASESTEP_ONLY_ADVANCED_AVAILABLE";

        protected virtual void OnAdvancedUIToggled()
        {

        }

        #region Validation

        public event EventHandler ConfigurationValid;

        public event EventHandler ConfigurationInvalid;

        /// <summary>
        /// Defaults to true, so a step that does not override it never blocks Next or the
        /// clickability of later steps in WizardViewModel.
        /// </summary>
        public virtual bool IsConfigured()
        {
            return true;
        }

        /// <summary>
        /// An enabled advanced UI counts as valid even when IsConfigured returns false.
        /// WizardViewModel calls IsConfigured directly for Next and for clickability, so the
        /// advanced flag has no effect there.
        /// </summary>
        protected void ValidateConfiguration()
        {
            if (this.IsConfigured() || this.AdvancedUIEnabled)
            {
                this.OnConfigurationValid();
            }
            else
            {
                this.OnConfigurationInvalid();
            }
        }

        protected void OnConfigurationValid()
        {
            this.ConfigurationValid?.Invoke(this, new EventArgs());
        }

        protected void OnConfigurationInvalid()
        {
            this.ConfigurationInvalid?.Invoke(this, new EventArgs());
        }

        #endregion
    }
}
