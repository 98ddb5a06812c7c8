/*
 * Smooths a sample's selected input value by averaging it with the samples at the preceding
 * positions, over a window set by the input's multiplier.
 */
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls.ChartView;

namespace Module.WPFUI.Framework.UI.ViewModel
{
    public partial class IODataAnalyzerViewModel : ViewModelBase
    {
        private double CalculateModifiedData(SampleDataValue sample, dynamic selectedIOInput, List<SampleDataValue> allSamples)
        {
            double result = 0;
            result = GetValueFromSample(sample, selectedIOInput);
            int multiplier = selectedIOInput.Multiplier;
            // Caps the window at the sample's position: Position 3 with Multiplier 5 averages
            // positions 3, 2 and 1.
            if (multiplier > sample.Position)
            {
                multiplier = sample.Position;
            }
            // A window of 1 or less returns the raw value.
            if (multiplier > 1)
            {
                for (int i = 1; i < multiplier; i++)
                {
                    var xSample = allSamples.FirstOrDefault(x => x.Position == (sample.Position - i));
                    if (xSample != null)
                    {
                        result += GetValueFromSample(xSample, selectedIOInput);
                    }
                }
                // The divisor is the capped window length, not the count of samples found.
                result /= multiplier;
            }
            return result;
        }
    }
}
