/*
 * Turns recorded samples into single numbers for analysis. GetValueFromSample adds up whichever of
 * a sample's three axis readings and three frequency readings the selected input flags, optionally
 * as magnitudes. SessionData exposes the list of SampleDataValue records that hold those readings.
 * The selected input is dynamic, so its flags are bound at run time and a missing property throws
 * only when reached.
 */
using System;
using System.Collections.Generic;

namespace Module.WPFUI.Framework.UI.ViewModel
{
    public partial class IODataAnalyzerViewModel : ALNEVIO.RSProduction.Framework.UI.ViewModel.ViewModelBase
    {
        /// <summary>
        /// Returns 0 when no flag is set. Example: X axle -2 and Y axle 3, both flagged, give 1
        /// when signed and 5 when Absolute is true, since Math.Abs is applied to each term before
        /// adding, not to the sum.
        /// </summary>
        private static double GetValueFromSample(SampleDataValue sample, dynamic selectedIOInput)
        {
            double value = 0d;
            // Absolute is read once to pick the branch; both branches test the same six flags, so
            // a new component must be added to both.
            if (selectedIOInput.Absolute)
            {
                if (selectedIOInput.XAxle)
                {
                    value += Math.Abs(sample.XAxle);
                }
                if (selectedIOInput.YAxle)
                {
                    value += Math.Abs(sample.YAxle);
                }
                if (selectedIOInput.ZAxle)
                {
                    value += Math.Abs(sample.ZAxle);
                }
                if (selectedIOInput.XFrequency)
                {
                    value += Math.Abs(sample.XFrequency);
                }
                if (selectedIOInput.YFrequency)
                {
                    value += Math.Abs(sample.YFrequency);
                }
                if (selectedIOInput.ZFrequency)
                {
                    value += Math.Abs(sample.ZFrequency);
                }
            }
            else
            {
                if (selectedIOInput.XAxle)
                {
                    value += sample.XAxle;
                }
                if (selectedIOInput.YAxle)
                {
                    value += sample.YAxle;
                }
                if (selectedIOInput.ZAxle)
                {
                    value += sample.ZAxle;
                }
                if (selectedIOInput.XFrequency)
                {
                    value += sample.XFrequency;
                }
                if (selectedIOInput.YFrequency)
                {
                    value += sample.YFrequency;
                }
                if (selectedIOInput.ZFrequency)
                {
                    value += sample.ZFrequency;
                }
            }
            return value;
        }

        /// <summary>
        /// Returns the list itself, so callers that add or remove entries change the view model's
        /// data.
        /// </summary>
        public List<SampleDataValue> SessionData
        {
            get { return sessionData; }
        }

        /// <summary>
        /// One reading at a Position; the six raw values feed GetValueFromSample.
        /// </summary>
        public class SampleDataValue
        {
            public int Position { get; set; }
            public double XAxle { get; set; }
            public double YAxle { get; set; }
            public double ZAxle { get; set; }
            public double XFrequency { get; set; }
            public double YFrequency { get; set; }
            public double ZFrequency { get; set; }
            // set by UpdateCalculations: the averaged input value and the debounced on/off state
            public double ModifiedValue { get; set; }
            public int LogicalValue { get; set; }
        }
    }
}
