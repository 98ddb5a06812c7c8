/*
 * Turns an incoming OPC UA string into a boolean for the first connected black box input, logs
 * changes, stamps debug up/down times and saves that input, then stores the raw value on the OPC
 * input. The change check against CurrentValue must run before CurrentValue is overwritten.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Linq;
using System.Windows;

namespace Component.IOInterface.Devices.OPCServer
{
    public partial class OPCUAInputItem
    {
        private void HandleOPCBoolInput(string value)
        {

            // If no black box input is connected, nothing runs, not even the CurrentValue update.
            dynamic BlackBoxInput = ((RSReferenceCollectionBase)OPCInput.ConnectedBlackBoxInputs).FirstOrDefault();
            if (BlackBoxInput != null)
            {
                bool boolValue = false;
                bool isBool = bool.TryParse(value.ToString(), out boolValue) || (value.ToString() == "0" || value.ToString() == "1");

                if (isBool || OPCInput.TrueValue != "")
                {
                    // A non-empty TrueValue wins: with TrueValue "ON", only "ON" gives true.
                    // Otherwise "1" is true, "0" is false, and "true"/"false" keep the TryParse
                    // result.
                    if (OPCInput.TrueValue != "")
                        boolValue = value.ToString() == OPCInput.TrueValue;
                    else if (value.ToString() == "0" || value.ToString() == "1")
                        boolValue = value.ToString() == "1";

                    if (OPCInput.CurrentValue != value.ToString())
                    {
                        opcInstance._environment.Log.Information("Status changed Event detected on " + OPCInput.Caption + " new status is " + value.ToString(), opcInstance.LogSection);

                        // With Inverted true, value "0" gives false, which differs from Inverted,
                        // so this is an up event.
                        if (BlackBoxInput != null && boolValue != BlackBoxInput.Inverted && BlackBoxInput.Debug)
                            BlackBoxInput.LastUpEvent = RSDateTime.Now;
                        else if (BlackBoxInput != null && BlackBoxInput.Debug)
                            BlackBoxInput.LastDownEvent = RSDateTime.Now;


                        BlackBoxInput.Model.Save(BlackBoxInput);

                    }

                }

                // Runs for non-boolean values too, so CurrentValue always tracks the raw input.
                if (OPCInput.CurrentValue != value)
                {
                    OPCInput.CurrentValue = value.ToString();
                    OPCInput.Model.Save(OPCInput);
                    opcInstance.TriggerStatusUpdate();
                }
            }

        }

    }

}
