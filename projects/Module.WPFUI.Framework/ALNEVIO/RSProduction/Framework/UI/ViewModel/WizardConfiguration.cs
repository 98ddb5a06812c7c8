/*
 * Carries the settings WizardViewModel reads at construction: the steps, whether to open the first
 * step that is not yet configured instead of the first step, and a callback that can stop the
 * wizard from finishing.
 */
namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    using System;
    using System.Collections.Generic;

    public class WizardConfiguration
    {
        public WizardConfiguration(IEnumerable<WizardStep> steps, bool openLastValidStep = false, Func<bool> wizardFinishedCallback = null)
        {
            this.Steps = steps;
            this.OpenFirstUnvalidValidStep = openLastValidStep;
            this.WizardFinishedCallback = wizardFinishedCallback;
        }

        public IEnumerable<WizardStep> Steps { get; set; }

        public bool OpenFirstUnvalidValidStep { get; set; }

        public Func<bool> WizardFinishedCallback { get; set; }
    }
}
