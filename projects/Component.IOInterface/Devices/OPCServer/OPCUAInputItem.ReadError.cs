/*
 * Records a failed read on this input item: it stamps the check times, logs the error only when
 * its text changes and the item is newly in error or at every hundredth session error, then
 * advances the error counters.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using System;

namespace Component.IOInterface.Devices.OPCServer;

public partial class OPCUAInputItem
{
    public void ReadError(string message, string section, Exception ex)
    {
        DateTime now = RSDateTime.Now;
        this.LastChecked = now;
        this.LastReadDateAttempt = now;
        string errorText = section + " " + message + " " + ex.Message;
        long errorSessionCount;
        // Repeated identical text is never logged again; while already in error, changed text is
        // logged only at session counts such as 100 or 200.
        if (this.ErrorMessage != errorText && (!this.InError || this.ErrorSessionCount % 100L == 0L))
        {
            this.ErrorMessage = errorText;
            this.UpdateStatusMessage("Error");
            string msg = " " + ((dynamic)this.OPCInput).Name + " ID: " + this.ID + " error originated from " + section + " " + message + " ";
            if (this.ErrorSessionCount == 0L)
            {
                this.opcInstance.LogException(msg, ex);
            }
            else
            {
                errorSessionCount = this.ErrorSessionCount;
                this.opcInstance.LogException(msg + " number of errors " + errorSessionCount.ToString(), ex);
            }
        }
        // Entering error resets the session count to 1, so the increment below leaves it at 2
        // after the first failure.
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
