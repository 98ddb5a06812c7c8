/*
 * Drives a multi-step wizard. It renumbers the configured steps to positions 1..n and keeps one
 * selected step, whose view model is awake and subscribed to. The user moves between steps with
 * Next, Previous or direct selection, and each move goes through OpenStep. OpenStep sleeps the old
 * step, wakes the new one and recomputes clickability from each step's IsConfigured. Next on the
 * last step runs the optional finish callback and closes the popup window.
 */
namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    using GalaSoft.MvvmLight.Command;

    using ALNEVIO.RSProduction.Framework.Infrastructure;

    using Microsoft.Practices.Unity;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class WizardViewModel : ViewModelBase
    {
        private readonly ILog log;

        private readonly IUnityContainer container;

        private WizardStep selectedStep;

        private Func<bool> wizardFinishedCallback;

        public List<WizardStep> Steps { get; }

        public RelayCommand<WizardStep> StepSelectedCommand { get; }

        public RelayCommand NextCommand { get; }

        public RelayCommand PreviousCommand { get; }

        public WizardStep SelectedStep
        {
            get
            {
                return this.selectedStep;
            }

            private set
            {
                this.selectedStep = value;
                this.NotifyPropertyChanged("SelectedStep");
            }
        }

        public WizardViewModel(IUnityContainer container, ILog log, WizardConfiguration configuration)
            : base(container)
        {
            this.log = log;
            this.container = container;
            this.wizardFinishedCallback = configuration?.WizardFinishedCallback;

            // prepare the steps of the wizard.
            var steps = configuration?.Steps?.ToList();
            // Steps without a view model are dropped, and ties in Position are broken by Name. A
            // null configuration, a null step list or an empty result ends in the
            // ArgumentException below.
            var definedSteps = steps == null ? null : (from x in steps where x.ViewModel != null orderby x.Position, x.Name select x).ToList();
            if (definedSteps == null || !definedSteps.Any())
            {
                throw new ArgumentException("steps cannot be null or empty");
            }

            // refresh the positions to get a continuous sequence from 1 .. n
            for (int i = 0; i < definedSteps.Count; i++)
            {
                // For example, positions 5, 2, 2 with names C, B, A sort as A, B, C and become 1,
                // 2, 3.
                definedSteps.ElementAt(i).Position = i + 1;
            }

            this.Steps = (from x in definedSteps orderby x.Position select x).ToList();

            // selectedStep is still null here, so OpenStep accepts the target even if it is not
            // yet marked clickable.
            if (configuration.OpenFirstUnvalidValidStep)
            {
                this.OpenFirstUnvalidValidStep();
            }
            else
            {
                // open the first step.
                this.OpenStep(this.Steps.First());
            }

            this.StepSelectedCommand = new RelayCommand<WizardStep>(this.StepSelected);
            this.NextCommand = new RelayCommand(this.Next);
            this.PreviousCommand = new RelayCommand(this.Previous);
        }

        /// <summary>
        /// Marks steps clickable in position order, up to and including the first step that is not
        /// configured, then opens the highest clickable one. If step 1 is configured and step 2 is
        /// not, steps 1 and 2 become clickable and step 2 opens. If every step is configured, the
        /// last step opens.
        /// </summary>
        private void OpenFirstUnvalidValidStep()
        {
            foreach (var x in this.Steps)
            {
                x.Clickable = true;
                if (!x.ViewModel.IsConfigured())
                {
                    break;
                }
            }

            this.OpenStep(this.Steps.OrderByDescending(x => x.Position).FirstOrDefault(x => x.Clickable));
        }

        private void Previous()
        {
            var previous = this.GetPreviousStep();
            if (previous != null)
            {
                this.OpenStep(previous);
            }
        }

        /// <summary>
        /// Detaches the validation handlers before sleeping, so a step that is no longer shown
        /// cannot refresh the wizard. Any failure is logged and does not stop the switch.
        /// </summary>
        private void CloseSelectedStep()
        {
            try
            {
                if (this.selectedStep != null)
                {
                    this.selectedStep.ViewModel.ConfigurationInvalid -= this.ViewModel_ConfigurationInvalid;
                    this.selectedStep.ViewModel.ConfigurationValid -= this.ViewModel_ConfigurationValid;
                    this.selectedStep.ViewModel.Sleep();
                }
            }
            catch (Exception ex)
            {
                this.log.Error("Failed to get step to sleep.", ex, "Wizard");
            }
        }

        private void OpenStep(WizardStep step)
        {
            // Once a step is selected, only clickable steps can be opened, and reopening the
            // selected step does nothing.
            if (this.selectedStep == null || step.Clickable)
            {
                if (this.selectedStep != step)
                {
                    step.Clickable = true;
                    this.CloseSelectedStep();
                    step.ViewModel.ConfigurationInvalid += this.ViewModel_ConfigurationInvalid;
                    step.ViewModel.ConfigurationValid += this.ViewModel_ConfigurationValid;

                    try
                    {
                        // A failing Wakeup is logged, and the step is still selected.
                        step.ViewModel.Wakeup();
                    }
                    catch (Exception ex)
                    {
                        this.log.Error("Failed to get step to wakeup.", ex, "Wizard");
                    }

                    this.SelectedStep = step;
                    this.EvaluateClickable();

                    this.NotifyPropertyChanged("NextVisible");
                    this.NotifyPropertyChanged("FinishVisible");
                    this.NotifyPropertyChanged("PreviousVisible");
                }
            }
        }

        /// <summary>
        /// Steps before the selected one keep their flag. From the selected step on, steps stay
        /// clickable up to and including the first unconfigured one, and all later steps are
        /// cleared. With step 2 selected and configured, step 3 unconfigured and step 4 after it,
        /// steps 2 and 3 are clickable and step 4 is not.
        /// </summary>
        private void EvaluateClickable()
        {
            bool toReset = false;

            foreach (var x in this.Steps)
            {
                if (x.Position >= this.SelectedStep.Position)
                {
                    if (!toReset)
                    {
                        // every step with the same or greater position should be clickable.
                        x.Clickable = true;
                    }
                    else
                    {
                        // every step with greater position than first invalid state shouldn't be clickable.
                        x.Clickable = false;
                    }

                    if (!x.ViewModel.IsConfigured())
                    {
                        // if we find the first invalid configured step, everything after this should be disabled.
                        toReset = true;
                    }
                }
            }
        }

        private void ViewModel_ConfigurationValid(object sender, EventArgs e)
        {
            this.NotifyPropertyChanged("NextVisible");
            this.NotifyPropertyChanged("FinishVisible");

            this.EvaluateClickable();
        }

        private void ViewModel_ConfigurationInvalid(object sender, EventArgs e)
        {
            this.NotifyPropertyChanged("NextVisible");
            this.NotifyPropertyChanged("FinishVisible");

            this.EvaluateClickable();
        }

        private void Next()
        {
            // Does nothing while the current step is unconfigured; NextVisible and FinishVisible
            // are both false in that state.
            if (this.SelectedStep.ViewModel.IsConfigured())
            {
                var next = this.GetNextStep();
                if (next != null)
                {
                    this.OpenStep(next);
                }
                else
                {
                    // finish configuration
                    if (this.wizardFinishedCallback != null)
                    {
                        // A callback returning false keeps the wizard open on the last step;
                        // without a callback, the wizard closes directly.
                        if (this.wizardFinishedCallback.Invoke() == false)
                        {
                            return;
                        }
                    }

                    this.CloseSelectedStep();
                    PopupService.CloseWindow();
                }
            }
        }

        private WizardStep GetNextStep()
        {
            // Because positions run 1..n, this is the step at the selected position plus one, or
            // null on the last step.
            return (from x in this.Steps orderby x.Position where x.Position > this.SelectedStep.Position select x).FirstOrDefault();
        }

        private WizardStep GetPreviousStep()
        {
            return (from x in this.Steps
                orderby x.Position descending
                where x.Position < this.SelectedStep.Position
                select x).FirstOrDefault();
        }

        /// <summary>
        /// Next and Finish are never visible together, since one needs a later step and the other
        /// needs none. Neither is visible while the current step is unconfigured.
        /// </summary>
        public bool NextVisible
        {
            get
            {
                return this.GetNextStep() != null && this.SelectedStep.ViewModel.IsConfigured();
            }
        }

        public bool FinishVisible
        {
            get
            {
                return this.GetNextStep() == null && this.SelectedStep.ViewModel.IsConfigured();
            }
        }

        public bool PreviousVisible
        {
            get
            {
                return this.GetPreviousStep() != null;
            }
        }

        private void StepSelected(WizardStep obj)
        {
            this.OpenStep(obj);
        }

        /// <summary>
        /// Disposes every step's view model, not only the selected one.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            foreach (var x in this.Steps)
            {
                x.ViewModel?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
