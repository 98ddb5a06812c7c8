using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Services;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Component.IOInterface
{
    public partial class DataInterfaceInputItem
    {
        /// <summary>
        /// Called when a value was read successfully
        /// </summary>
        /// <param name="value"></param>
        public void ReadSuccess(string value)
        {
            double previousValue = 0;

            var readDate = RSDateTime.Now;
            LastReadDateAttempt = readDate;
            // Taken before UpdateStatusMessage below stamps LastChecked with the current time.
            var previousCheck = LastChecked;


            // 8-bit and 16-bit inputs hold the reading as padded binary text, so it is compared in that form.
            int bits;
            bool multiBit = InputEntity.EntityTypeID == DataInterfaceTypes.BoolInput8Bit || InputEntity.EntityTypeID == DataInterfaceTypes.BoolInput16Bit;
            bool doEvents = (multiBit && int.TryParse(value, out bits) ? Convert.ToString(bits, 2).PadLeft(InputEntity.EntityTypeID == DataInterfaceTypes.BoolInput8Bit ? 8 : 16, '0') : value.ToString()) != InputEntity.CurrentValue;

            // The stored value is parsed before ChangeValue runs, so previousValue holds the previous
            // reading, which difference reporting subtracts below.
            bool convertedToDouble = Double.TryParse(InputEntity.CurrentValue, NumberStyles.Any, CultureInfo.InvariantCulture, out previousValue);

            if (doEvents)
            {
                try
                {
                    // Connected inputs are triggered before this input's own value is changed. If
                    // triggering throws, the method returns early and no state changes, including
                    // firstRead.
                    dataInterfaceInstance.TriggerConnectedInputs(this, ServerReadDate);
                }
                catch (Exception ex)
                {
                    ReadError("Error when triggering connected Inputs!", "TriggerConnectedInputs", ex);
                    return;
                }
            }

            if (ChangeValue(value))
            {
                // On first read, write to server
                if (firstRead)
                {
                    dataInterfaceInstance.LogMessage(this.InputEntity.Name + " ID: " + this.ID + " first read done");

                }

                // Was in ERROR-state, write to server
                else if (this.InError)
                {
                    dataInterfaceInstance.LogMessage(this.InputEntity.Name + " ID: " + this.ID + " started working after error");
                }

                InError = false;
                ErrorSessionCount = 0;

                if (IsSubscription == false)
                {

                    UpdateStatusMessage("Good"); //make sure we connected
                }


                // Only polled reads measure timing, and the first read is skipped because
                // LastChecked has no earlier value yet.
                if (CurrentSubscription == null)
                {
                    if (firstRead == false)
                    {
                        //this was a manual check, count time in read
                        LastReadTime = (readDate - previousCheck).TotalMilliseconds;
                        // A read counts as late past 1.5 times the refresh rate. With Refreshrate
                        // 1000, anything over 1500 milliseconds is logged.
                        if (LastReadTime > Refreshrate * 1.5)
                        {
                            dataInterfaceInstance.LogMessage("Late read detected on " + this.InputEntity.Caption + " ID: " + this.InputEntity.ID.ToString() + " number of reads " + NumberOfReads.ToString() + " RefreshTime " + this.Refreshrate.ToString() + " MeanReadTime " + this.MeanReadTime.ToString() + " LastReadTime " + this.LastReadTime);
                        }
                        // This is a running mean over polled reads. For example, a mean of 2 over
                        // 3 reads plus a last read of 6 gives (6 + 6) / 4 = 3.
                        this.MeanReadTime = ((this.MeanReadTime * this.NumberOfReads) + this.LastReadTime) / (this.NumberOfReads + 1);
                        NumberOfReads++;
                    }
                }

                LastChecked = readDate;

                if (doEvents)
                {
                    // LastUpdated moves only when the value differs, while LastChecked moves on
                    // every accepted read.
                    LastUpdated = readDate;
                }

            }

            // Adding IO Interfaces data to metrics subsystem
            try
            {
                // Metrics are sent only for value inputs whose value changed and that have a
                // metric assigned.
                bool isValueInput = doEvents && ((IRSProxyItem)InputEntity).EntityTypeID == DataInterfaceTypes.ValueInput;
                dynamic canAddMeasure = isValueInput && InputEntity.IOMetric != null;
                if (canAddMeasure && InputEntity.SaveToMetrics)
                {
                    double currentValue;
                    if (Double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out currentValue))
                    {
                        // In difference mode a measure is added only when the previous value also
                        // parsed as a double.
                        canAddMeasure = !InputEntity.ReportDiffAmount;

                        if (canAddMeasure || convertedToDouble)
                        {
                            if (InputEntity.ReportDiffAmount)
                            { //this metric is activated to work on interval differences
                                currentValue -= previousValue;
                            }

                            // A drop, such as a counter going from 100 to 5 (a difference of -95),
                            // is logged and not sent.
                            if (currentValue < 0 && InputEntity.ReportDiffAmount)
                            {
                                dataInterfaceInstance.LogMessage("Skipped negative value " + currentValue + " Input " + this.ID);
                            }
                            else
                            {
                                IOMetricServiceClient.AddMeasure(this.InputEntity.IOMetric, readDate, currentValue);
                            }
                        }
                    }
                    else
                    {
                        dataInterfaceInstance.LogMessage("Value could not be parsed to a double " + value + " Input " + this.ID);
                    }

                }
            }
            catch (Exception ex)
            {
                dataInterfaceInstance.LogException("Exception thrown when trying to add data to Metrics ", ex);
            }

            // firstRead is cleared even when ChangeValue returns false or the metrics step fails.
            firstRead = false;
        }
    }
}
