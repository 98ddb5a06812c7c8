using ALNEVIO.RSProduction.Data.Client.Model;
using Microsoft.Practices.Unity;
using System;

namespace Component.IOInterface
{
    /// <summary>
    /// Class that extracts the logic from the DataInterfaceInput.cs class so that the class
    /// remains cleaner and this logic is more easily understood.
    /// </summary>
    public partial class DataInterfaceInputItem
    {
        #region ValueListner

        /// <summary>
        /// set the value for the input in the UA Client.
        /// </summary>
        /// <param name="value">The value to set.</param>
        private bool ChangeValue(string value)
        {
            // Exceptions from any handler are caught and passed to ReadError, so a failed value
            // change gives false instead of being thrown to the caller.
            try
            {
                if (InputEntity.EntityTypeID == DataInterfaceTypes.ValueInput)
                {
                    HandleValueInput(value);
                }

                if (InputEntity.EntityTypeID == DataInterfaceTypes.BoolInput)
                {
                    HandleBoolInput(value);
                }

                if (InputEntity.EntityTypeID == DataInterfaceTypes.CounterEventInput)
                {
                    HandleCounterInput(value);
                }

                // The 8-bit and 16-bit boolean kinds share one handler. An entity type matching
                // none of these checks is ignored, and the method still returns true.
                if (InputEntity.EntityTypeID == DataInterfaceTypes.BoolInput8Bit || InputEntity.EntityTypeID == DataInterfaceTypes.BoolInput16Bit)
                {
                    HandleMultiBitInput(value);
                }

                return true;
            }
            catch (Exception ex)
            {
                ReadError("Error in handling Value change", "SetValue in Input", ex);
            }

            return false;
        }

        /// <summary>
        /// update the calue status and output error message.
        /// </summary>
        /// <param name="message">The message for the status.</param>
        public void UpdateStatusMessage(string message)
        {
            // The timestamp and log entry are written only on a real status change, so repeating
            // the same status does not flood the log.
            if (message != QualityStatus)
            {
                LastStatusChange = RSDateTime.Now;
                dataInterfaceInstance.LogMessage(InputEntity.Name + " ID: " + ID + " changed status to " + message);
                QualityStatus = message;
            }

            // The error text is cleared whenever InError is false, even when the status itself did
            // not change.
            if (!InError)
            {
                ErrorMessage = "";
            }

            // LastChecked is set on every call, whether or not the status changed.
            LastChecked = RSDateTime.Now;
        }

        #endregion ValueListner
    }
}
