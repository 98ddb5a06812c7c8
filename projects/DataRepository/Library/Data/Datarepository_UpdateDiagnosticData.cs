/*
 * Builds or refreshes one server-instance diagnostic record in the client data model, at most once
 * every two minutes, and saves it. The record is filled with machine metrics, process metrics and
 * change-collection counts. The method reads and resets the shared _changeCounter, and it advances
 * lastDiagnosticRun only after a successful save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataRepositoryShared;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using ALNEVIO.RSProduction.Utils;
using ALNEVIO.RSProduction.Data.Client.Model;

namespace Library.Data
{
    public partial class Datarepository
    {
        /// <summary>
        /// Returns true whenever no exception occurs, including when the model is missing or the
        /// run is throttled; returns false only after an exception is logged.
        /// </summary>
        private bool UpdateDiagnosticData()
        {
            try
            {
                dynamic dataModel = _systemManager.ServerClient.GetDataModel();
                if (dataModel != null)
                {
                    dynamic myInstallation = ((List<ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem>)dataModel.GetItems(RSEntityTypes.RSInstallation)).FirstOrDefault();
                    var now = RSDateTime.Now;
                    // This is the throttle: with a last run at 10:00 and now at 10:01:30, the gap
                    // is 1.5 minutes and nothing is updated.
                    if (myInstallation != null && (now - lastDiagnosticRun).TotalMinutes > 2)
                    {
                        var servers = (List<ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem>)dataModel.GetItems(RSEntityTypes.RSServerInstance);
                        dynamic server = servers.FirstOrDefault();
                        // Reuses the first server instance found; if there is none, creates one
                        // and attaches it to the installation.
                        if (server == null)
                        {
                            server = dataModel.CreateNew(RSEntityTypes.RSServerInstance);
                            server.Installation = myInstallation;
                        }
                        server.Name = Environment.MachineName;
                        server.ChangeCollectionSize = DataStore.GetCurrentChanges().Count;
                        // Taking the counter and zeroing it makes each run count only the changes
                        // made since the previous run.
                        var cc = _changeCounter;
                        _changeCounter = 0;
                        if (server.UpdateThreadLastRun != null)
                        {
                            // Uses the previous UpdateThreadLastRun, so this must run before that
                            // value is overwritten with now; for example, 600 changes over 120
                            // seconds gives 5 per second.
                            server.ChangesPerSecond = cc / (RSDateTime.Now - server.UpdateThreadLastRun).TotalSeconds;
                        }
                        server.ConnectedClients = DataStore.CurrentSettings.KnownClients.Count;
                        server.LastRestart = _serverStartupDate;
                        server.UpdateThreadLastRun = now;
                        server.SaveThreadLastRun = _saveThreadLastRun;
                        server.ServerVersion = TypeHelper.GetAssemblyVersion();
                        server.MachineCPULoad = getCurrentCpuUsage();
                        server.MachineMemoryStatus = getAvailableRAM() + " Available";

                        server.ModelSize = DataModel.GetAllItems().Count;

                        server.NumberOfProducingUnits = ((List<ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem>)dataModel.GetItems(RSEntityTypes.RSProducingUnit)).Count();

                        // Two divisions by 1024 convert bytes to MiB, so 209715200 becomes 200.
                        server.ServerMemoryUsage = getProcessRAM() / 1024d / 1024d;

                        server.Threads = Process.GetCurrentProcess().Threads.Count;

                        // Integer division truncates at each step.
                        server.AvailableDiscSpace = GetTotalFreeSpace("C:\\") / 1024 / 1024;
                        server.ChangeError = DataStore.GetCurrentChanges().Where(x => x.SaveError).Count();
                        dataModel.Save(server);
                        // Stamped only after Save returns, so a failed save is retried on the next
                        // call.
                        lastDiagnosticRun = RSDateTime.Now;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                _log.Error("Error in UpdateDiagnosticData x02:", ex, "UpdateDiagnosticData");
            }

            // Reached only from the catch path.
            _lastServerinstanceUpdate = RSDateTime.Now;
            return false;
        }
    }
}
