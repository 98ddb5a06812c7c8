/*
 * Keeps the action-list worker pool and the per-input readers in line with the server's currently
 * enabled inputs. Enabled inputs are read through dynamic access to each input's Enabled flag. The
 * worker pool is then grown, and each enabled input gets a reader or has its cancelled reader
 * reactivated. Workers and readers are all handed the same ActionList.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Library.DataRepositoryShared.Syncronization;




using Module.IOInterface.Code;
using OpcLabs.EasyOpc.DataAccess;



using System.Windows.Threading;
using System.ComponentModel;

using OpcLabs.EasyOpc.DataAccess.OperationModel;
using System.Windows;

using System.Runtime.CompilerServices;

using UnifiedAutomation.UaClient;
using UnifiedAutomation.UaBase;


namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class OPCServer : Module.IOInterface.Code.IIOUnit
    {
        private void UpdateWorkerThreads()
        {
            // Update InputThreadWorkers
            var enabledInputs = ((RSReferenceCollectionBase)CurrentOPCServer.OPCServerInputs).Where((IRSProxyItem input) => ((dynamic)input).Enabled).ToList<dynamic>();
            // The target is one worker per ten enabled inputs plus five, capped at 50, using
            // integer division: 120 inputs give 120/10+5 = 17. The pool only grows here and never
            // shrinks.
            if (ActionListWorkers.Count < enabledInputs.Count / 10 + 5 && ActionListWorkers.Count < 50)
            {
                _environment.Log.Information("Adding actionlistworkers. Total workers will be" + (enabledInputs.Count / 10 + 5 < 50 ? enabledInputs.Count / 10 + 5 : 50), LogSection);
                while (ActionListWorkers.Count < enabledInputs.Count / 10 + 5 && ActionListWorkers.Count < 50)
                {
                    ActionListWorkers.Add(new ActionListWorker(ActionList));
                }

                _environment.Log.Information("Adding actionlistworkers done", LogSection);
            }

            foreach (dynamic item in enabledInputs)
            {
                //For regular readers
                if (InputThreadList.ContainsKey(item.ID))
                {
                    InputReader existingReader = InputThreadList[item.ID];
                    // A cancelled reader is revived in place rather than replaced, so each input
                    // ID keeps a single reader.
                    if (existingReader.CancelExecution == true)
                    {
                        _environment.Log.Information("Reactivating InputThreadWorker for " + item.Caption, LogSection);
                        existingReader.CancelExecution = false;
                        existingReader.AddNewAction(ActionList);
                    }
                }
                else
                {
                    this._environment.Log.Information("Adding InputThreadWorker for " + item.Caption, LogSection);
                    // The reader is stored under the input's ID so that later calls find it
                    // through ContainsKey instead of adding another.
                    InputThreadList.Add(item.ID, new InputReader(this, item, ActionList));
                }
            }


        }
    }
}
