/*
 * Picks one of four theme items from the model with equal chance, using the class's shared random
 * generator.
 */
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public partial class MeasurePointsStepViewModel : WizardStepViewModelBase
    {
        private object GetRandomTheme()
        {
            switch (random.Next(0, 4)) // Max value is exclusive
            {
                case 0: return model.GetItem(RSInstances.ThemeBlue);
                case 1: return model.GetItem(RSInstances.ThemeGreen);
                case 2: return model.GetItem(RSInstances.ThemeLightGrey);
                case 3: return model.GetItem(RSInstances.ThemeRed);
                // Next(0, 4) only yields 0 to 3, so this branch is never reached; it gives the
                // switch a return on every path.
                default: return model.GetItem(RSInstances.ThemeBlue);
            }
        }
    }
}
