using System;
using System.Linq;
using ALNEVIO.RSProduction.Data.Client.Model;

namespace Component.IOInterface
{
    public partial class DataInterfaceInputItem
    {
        #region Output
        public void ReadError(string message, string section, Exception ex)
        {
            // Both timestamps take the same instant, so the check time and the attempt time always
            // match on failure.
            DateTime now = RSDateTime.Now;
            LastChecked = now;
            LastReadDateAttempt = now;

            string newMessage = section + " " + message + " " + ex.Message;


            //Only write if the error is different from the last occurance
            if (ErrorMessage != newMessage)
            {
                //if it isnt in error state, or the session error check is 100 write to the log file otherwise we get tons of logs
                if (!InError || ErrorSessionCount % 100 == 0)
                {
                    // ErrorMessage changes only when an entry is logged. A suppressed message
                    // leaves the older one stored, so a later failure is still compared against
                    // the last logged text.
                    ErrorMessage = newMessage;
                    UpdateStatusMessage("Error");
                    string newExceptionMessage = " " + InputEntity.Name + " ID: " + ID + " error originated from " + section + " " + message + " ";
                    if (ErrorSessionCount == 0)
                    {
                        dataInterfaceInstance.LogException(newExceptionMessage, ex);
                    }
                    else
                    {
                        dataInterfaceInstance.LogException(newExceptionMessage + " number of errors " + ErrorSessionCount, ex);
                    }
                   
                }
            }

            //If the instance is not in an error state start a new error session
            if (!InError)
            {
                // A new session starts at 1 and the increment below raises it to 2, so the first
                // failure leaves the count at 2.
                ErrorSessionCount = 1;
                InError = true;
            }


            ErrorSessionCount += 1;
            ErrorCount += 1;
        }
        #endregion

    }
}
