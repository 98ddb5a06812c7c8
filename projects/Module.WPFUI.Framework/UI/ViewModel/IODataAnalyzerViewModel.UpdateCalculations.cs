/*
 * Recomputes every sample's modified value and a debounced on/off value, in list order.
 * UpdateCalculations resets the shared fields lastValue, currentState and currentStateCount, then
 * passes each sample through CalculateModifiedData and CalculateLogicalValue. The logical value
 * depends on state carried over from earlier samples, so the order of the list matters. The same
 * sample objects are updated in place and returned in a new list.
 */
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace Module.WPFUI.Framework.UI.ViewModel
{
    public partial class IODataAnalyzerViewModel : ViewModelBase
    {
        private List<SampleDataValue> UpdateCalculations(List<SampleDataValue> oldList)
        {
            // Clears the previous run's state so the result starts in the off state with no
            // pending count.
            lastValue = 0.0;
            currentState = false;
            currentStateCount = 0;
            int index = 0;

            List <SampleDataValue> localDataList = new List<SampleDataValue>();
            foreach (SampleDataValue sample in oldList)
            {
                
                 // This must run before CalculateLogicalValue, which reads ModifiedValue.
                 sample.ModifiedValue = this.CalculateModifiedData(sample, this.SelectedIOInput, oldList);
                 
                
                sample.LogicalValue = this.CalculateLogicalValue(sample, this.SelectedIOInput);


                localDataList.Add(sample);
                index++;
            }

            return localDataList;
                
        }

        private int CalculateLogicalValue(SampleDataValue sample, dynamic selectedIOInput)
        {
            double value = sample.ModifiedValue;

            // Both thresholds are inclusive.
            var onOff = (value >= selectedIOInput.LowerThreshold) && (value <= selectedIOInput.UpperThreshold);

            bool shouldBecomeSwitchedOn = onOff;

            lastValue = sample.ModifiedValue;

            // With OnThresholdCount 2 and the state off, the count is 2; two in-band samples in a
            // row bring it to 0 and switch the state on.
            if (shouldBecomeSwitchedOn != currentState)
            {
                currentStateCount--;
                if (currentStateCount <= 0)
                {
                    currentState = shouldBecomeSwitchedOn;
                    if (currentState)
                    {
                        currentStateCount = selectedIOInput.OffThresholdCount;
                    }
                    else
                    {
                        currentStateCount = selectedIOInput.OnThresholdCount;
                    }
                }
            }
            else
            {
                // Any sample that agrees with the current state restarts the countdown.
                if (currentState)
                {
                    currentStateCount = selectedIOInput.OffThresholdCount;
                }
                else
                {
                    currentStateCount = selectedIOInput.OnThresholdCount;
                }
            }


            if (currentState)
                return 1;

            return 0;


        }
    }
}
