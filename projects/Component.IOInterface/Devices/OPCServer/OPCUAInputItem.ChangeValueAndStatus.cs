using System;
using ALNEVIO.RSProduction.Data.Client.Model;
using Library.MQTT;

namespace Component.IOInterface.Devices.OPCServer
{
    public partial class OPCUAInputItem
    {
        /// <summary>
        /// This method will handle the INPUT value (value). It will depend on the EntityTypeID of the input.
        /// Handles a value input, a bool input, a counter input or a bool 8-Bit / 16-Bit input.
        /// Returns false if an error occured while handling the value.
        /// </summary>
        /// <param name="value">Read OPC-Input</param>
        /// <returns></returns>
        private bool ChangeValue(string value)
        {
            try
            {
                // Value Input
                if (OPCInput.EntityTypeID == OPCTypes.OPCValueInput)
                {
                    HandleOPCValueInput(value);
                }
                // The type checks are separate ifs, not else-if; an ID matching none of the types
                // is still reported as handled.
                if (OPCInput.EntityTypeID == OPCTypes.OPCBoolInput)
                {
                    HandleOPCBoolInput(value);
                }
                if (OPCInput.EntityTypeID == OPCTypes.OPCCounterEventInput)
                {
                    HandleOPCCounterInput(value);
                }
                // Bool 8-Bit and 16-Bit
                if (OPCInput.EntityTypeID == OPCTypes.OPCBoolInput8Bit || OPCInput.EntityTypeID == OPCTypes.OPCBoolInput16Bit)
                {
                    HandleOPCMultiBitInput(value);
                }
                return true;
            }
            catch (Exception exc)
            {
                // Any exception from a handler is reported here and turned into false, so the
                // caller never sees it thrown.
                ReadError("Error in handling Value change", "SetValue in OPC-Input", exc);
                return false;
            }
        }

        /// <summary>
        /// Method can update the status message and write the Log
        /// </summary>
        /// <param name="message">new status message</param>
        public void UpdateStatusMessage(string message)
        {
            // Only a different message counts as a change, so repeating the same status neither
            // logs nor moves LastStatusChange.
            if (message != QualityStatus)
            {
                LastStatusChange = RSDateTime.Now;
                opcInstance.LogMessage(OPCInput.Name + " ID: " + ID + " changed status to " + message);
                // Assigned after logging, so the comparison above always uses the previous status.
                QualityStatus = message;
            }
            // The error text is cleared only while InError is false.
            if (InError == false)
            {
                ErrorMessage = "";
            }
            // Set on every call, whether or not the status changed.
            LastChecked = RSDateTime.Now;
        }
    }
}
