/*
 * Keeps worker threads in step with the enabled inputs of the current OPC server.
 * UpdateWorkerThreads first grows the ActionListWorkers pool, which shares one ActionList. It then
 * makes sure each enabled input has an InputReader in InputThreadList, keyed by input ID, and
 * restarts cancelled readers instead of replacing them. This method only adds workers and never
 * removes them.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Library.DataRepositoryShared.Syncronization;
using Module.IOInterface.Code;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace Component.IOInterface.Devices.OPCServer
{
    /// <summary>
    /// This base class will need to be different depending on the OPC dll being used.  This is a class that would inherit from a common interface.
    /// </summary>
    public abstract partial class LegacyOPCBase : IIOUnit
    {
        private void UpdateWorkerThreads()
        {
            // Inputs are read through dynamic casts, so a missing Enabled member fails at run time
            // rather than at compile time.
            var enabledInputs = (from x in (IEnumerable<IRSProxyItem>)(RSReferenceCollectionBase)((dynamic)CurrentOPCServer).Inputs
                                  where ((dynamic)x).Enabled
                                  select x).ToList<dynamic>();
            //Update ActionListWorkers
            if (ActionListWorkers.Count < (enabledInputs.Count / 10 + 5) && ActionListWorkers.Count < 50)
            {
                _environment.Log.Information("Adding actionlistworkers. Total workers will be" + (enabledInputs.Count / 10 + 5 < 50 ? enabledInputs.Count / 10 + 5 : 50), LogSection);
                // The target is one worker per ten enabled inputs plus five, capped at 50: for
                // example, 7 inputs give 5, 120 give 17 and 500 give 50.
                while (ActionListWorkers.Count < (enabledInputs.Count / 10 + 5) && ActionListWorkers.Count < 50)
                    ActionListWorkers.Add(new ActionListWorker(ActionList));
                _environment.Log.Information("Adding actionlistworkers done", LogSection);
            }



            foreach (var x in enabledInputs)
            {

                // The ContainsKey check keeps Add from throwing on an ID that is already present.
                if (InputThreadList.ContainsKey(x.ID))
                {
                    InputReader item = InputThreadList[x.ID];
                    // A cancelled reader is restarted and handed ActionList again.
                    if (item.CancelExecution)
                    {
                        _environment.Log.Information("Reactivating InputThreadWorker for " + x.Caption, LogSection);
                        item.CancelExecution = false;
                        item.AddNewAction(ActionList);
                    }
                }
                else
                {
                    _environment.Log.Information("Adding InputThreadWorker for " + x.Caption, LogSection);
                    InputThreadList.Add(x.ID, new InputReader(this, x, ActionList));
                }

            }
        }
    }
}
