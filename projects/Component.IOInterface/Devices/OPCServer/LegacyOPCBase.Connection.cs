/*
 * Connects the OPC client and shuts it down. doConnection builds tag data, starts the input-action
 * task once, refreshes worker threads and input numbers, then stamps and saves the server record,
 * returning false on a failed status check or an exception. Dispose sets the cancel flag on this
 * object, each action worker and each input reader, then empties both collections.
 */
namespace Component.IOInterface.Devices.OPCServer
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using ALNEVIO.RSProduction.Data.Client.Model;
    using Module.IOInterface.Code;

    public abstract partial class LegacyOPCBase : IIOUnit
    {
        public bool doConnection()
        {
            DateTime dateTime;
            try
            {
                this.GenerateOPCTagData();
                // Captured before the status check, so the saved LastReading is the start time of
                // this pass.
                dateTime = RSDateTime.Now;
                // The task is only started when none exists, so repeated calls reuse it.
                if (this.AddInputActionsTask == null)
                {
                    this.AddInputActionsTask = Task.Factory.StartNew(this.AddInputActions);
                }

                this.UpdateWorkerThreads();
                this.SetAllInputNumbers();
                if (this.DataInterfaceStatus())
                {
                    // Restores lastInputRead only when it is unset and the stored reading is newer
                    // than seven days; a reading three days old is taken, eight days old is
                    // ignored.
                    if (this.lastInputRead == default(DateTime) && ((dynamic)this.CurrentOPCServer).LastReading != null && ((dynamic)this.CurrentOPCServer).LastReading > RSDateTime.Now.AddDays(-7))
                    {
                        this.lastInputRead = (DateTime)((dynamic)this.CurrentOPCServer).LastReading;
                    }

                    ((dynamic)this.CurrentOPCServer).LastReading = dateTime;
                    this._environment.Model.Save((dynamic)this.CurrentOPCServer);
                }
                else
                {
                    // The record is still saved before reporting failure.
                    this._environment.Model.Save((dynamic)this.CurrentOPCServer);
                    return false;
                }
            }
            catch (Exception ex)
            {
                ((dynamic)this.CurrentOPCServer).CurrentStatus = "Error " + RSDateTime.Now.ToString() + "\n";
                ((dynamic)this.CurrentOPCServer).CurrentStatus += ex.Message;
                this._environment.Log.UnhandledException("Error in DoConnection", ex, this.LogSection);
                return false;
            }

            // A successful pass waits 20 seconds before returning true.
            Thread.Sleep(20000);
            return true;
        }

        public virtual void Dispose()
        {
            this._environment.Log.Information("Disposing OPC-Client " + ((dynamic)this.CurrentOPCServer).Caption, this.LogSection);
            // Workers and readers are only flagged to cancel here, then dropped from the
            // collections.
            this.CancelExecution = true;
            foreach (ActionListWorker actionListWorker in this.ActionListWorkers)
            {
                actionListWorker.CancelExecution = true;
            }

            foreach (InputReader value in this.InputThreadList.Values)
            {
                value.CancelExecution = true;
            }

            this.ActionListWorkers.Clear();
            this.InputThreadList.Clear();
        }
    }
}
