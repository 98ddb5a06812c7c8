using ALNEVIO.RSProduction.Data.Client.Model;
using System;

namespace Component.IOInterface.Devices.OPCServer;

public partial class OPCUAInputItem
{
    public void ReadError(string message, string section, Exception ex)
    {
        // Both timestamps share one instant.
        DateTime now = RSDateTime.Now;
        this.LastChecked = now;
        this.LastReadDateAttempt = now;
        string str = section + " " + message + " " + ex.Message;
        long errorSessionCount;
        // Logs only when the text differs from the last one, and then only on a session's first
        // failure or while the session count is a multiple of 100.
        if (this.ErrorMessage != str && (!this.InError || this.ErrorSessionCount % 100L == 0L))
        {
            this.ErrorMessage = str;
            this.UpdateStatusMessage("Error");
            // Name is looked up at run time through dynamic, so a missing member throws here.
            string msg = " " + ((dynamic)this.OPCInput).Name + " ID: " + this.ID + " error originated from " + section + " " + message + " ";
            if (this.ErrorSessionCount == 0L)
            {
                this.opcInstance.LogException(msg, ex);
            }
            else
            {
                OPCUA opcInstance = this.opcInstance;
                string msg1 = msg + " number of errors ";
                errorSessionCount = this.ErrorSessionCount;
                string str1 = errorSessionCount.ToString();
                string msg2 = msg1 + str1;
                Exception ex1 = ex;
                opcInstance.LogException(msg2, ex1);
            }
        }
        // The first failure of a session sets the count to 1, and the increment below raises it to
        // 2.
        if (!this.InError)
        {
            this.ErrorSessionCount = 1L;
            this.InError = true;
        }
        errorSessionCount = this.ErrorSessionCount;
        this.ErrorSessionCount = errorSessionCount + 1L;
        long errorCount = this.ErrorCount;
        this.ErrorCount = errorCount + 1L;
    }
}
