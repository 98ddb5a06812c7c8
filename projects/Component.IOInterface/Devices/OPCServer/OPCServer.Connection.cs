/*
 * Connects this OPC server unit and shuts it down. doConnection builds tag data, starts the
 * input-action task once, refreshes worker threads and input numbers, then checks server status
 * and saves the server record. It returns false on a failed status or an exception; otherwise it
 * blocks 20 seconds and returns true. Dispose sets cancel flags on the unit, each action worker
 * and each input reader, then empties both collections.
 */
using System;
using System.Threading.Tasks;
using Module.IOInterface.Code;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Data.Client.Model;
using System.Timers;
using System.Threading;

namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class OPCServer
        :IIOUnit
    {
        #region OPC-Module generic (always included)
        #region DoConnect

        public bool doConnection()
        {
            try
            {
                GenerateOPCTagData();
                var Now = RSDateTime.Now;
                // The task field stays set after the first call, so repeated connects start
                // AddInputActions only once.
                if(AddInputActionsTask == null)
                    AddInputActionsTask = Task.Factory.StartNew(() =>
                    {
                        AddInputActions();
                    });
                UpdateWorkerThreads();
                SetAllInputNumbers();
                if (OPCServerStatus())
                {
                    // A stored LastReading is adopted only when lastInputRead is unset and the
                    // reading is under seven days old; a reading eight days old is ignored.
                    if (lastInputRead == default(DateTime) && CurrentOPCServer.LastReading != null && CurrentOPCServer.LastReading > RSDateTime.Now.AddDays(-7))
                    {
                        lastInputRead = CurrentOPCServer.LastReading;
                    }
                    // Now was taken before the setup steps, so this stamps when the attempt began.
                    CurrentOPCServer.LastReading = Now;

                    _environment.Model.Save(CurrentOPCServer);
                }
                else
                {
                    // The record is saved on the failure path too, before returning false.
                    _environment.Model.Save(CurrentOPCServer);
                    return false;
                }
                
            }
            catch (System.Exception ex)
            {
                CurrentOPCServer.CurrentStatus = "Error " + RSDateTime.Now.ToString() + "\n";
                CurrentOPCServer.CurrentStatus += ex.Message;
                _environment.Log.UnhandledException("Error in DoConnection", ex, LogSection);
                return false;
            }
            // After a successful connect, the calling thread blocks for 20 seconds.
            Thread.Sleep(20000);
            return true;
        }
        #endregion DoConnect
        #endregion OPC-Module generic (always included)

        #region Disposes
        public virtual void Dispose()
        {
            _environment.Log.Information("Disposing OPC-Client " + CurrentOPCServer.Caption, LogSection);
            CancelExecution = true;
            foreach (var actionWorker in ActionListWorkers)
            {
                actionWorker.CancelExecution = true;
            }
            foreach (var InputReader in InputThreadList.Values)
            {
                InputReader.CancelExecution = true;
            }
            // Each worker is flagged above before the lists drop their references.
            ActionListWorkers.Clear();            
            InputThreadList.Clear();
        }
        #endregion
    }
}
