/*
 * Keeps a single "RS Production" process running. Start launches a BackgroundWorker whose loop
 * runs GetCurrentStatus every five seconds. A missing process is force-closed and relaunched from
 * a desktop shortcut. Duplicates are all killed. A hang is killed only after it persists for 36
 * checks. The loop and the status check share the hang counter and the last window title. The log
 * passed to the constructor is used by Start, Stop and every check.
 */
using ALNEVIO.RSProduction.Framework.Infrastructure;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace ALNEVIO.RSProduction.Butler.Services
{
    /// <summary>
    /// Outcome of one status check. Logon is tested first, then the process count, then
    /// responsiveness, so only the first condition that applies is reported.
    /// </summary>
    public enum CurrentStatusEnum
    {
        NoActiveProcess,
        DuplicateProcess,
        NotRespondingProcess,
        ProcessOK,
        NotLoggedOn
    }

    public class WatchdogService
    {
        private BackgroundWorker _worker;
        /// <summary>
        /// Counts consecutive NotRespondingProcess results; ProcessOK and NoActiveProcess set it
        /// back to zero.
        /// </summary>
        private int _timesNotResponded;
        /// <summary>
        /// Title from the previous check whose title contained "Time"; seeing the same title again
        /// is taken as a hang.
        /// </summary>
        private string _lastTitle;
        private ILog _log;

        public void Start()
        {
            _worker = new BackgroundWorker();
            _worker.WorkerSupportsCancellation = true;
            _worker.DoWork += DoWork;
            _worker.RunWorkerAsync();
            _log.Information("Started watchdog", "Start");
        }

        /// <summary>
        /// Only requests cancellation and does not wait, so "Stopped watchdog" can be logged while
        /// the loop is still sleeping or waiting on a relaunch.
        /// </summary>
        public void Stop()
        {
            try
            {
                _worker?.CancelAsync();
            }
            catch (Exception ex)
            {
                _log.Information(ex.ToString(), "Stop");
            }

            _log.Information("Stopped watchdog", "Stop");
        }

        public WatchdogService(ILog log)
        {
            _log = log;
        }

        /// <summary>
        /// Runs on the worker thread until cancellation is seen at the top of a pass. An exception
        /// in a pass is logged by message only and the loop continues.
        /// </summary>
        private void DoWork(object o, DoWorkEventArgs args)
        {
            while (true)
            {
                try
                {
                    var worker = o as BackgroundWorker;
                    if (worker != null)
                    {
                        if (worker.CancellationPending)
                        {
                            break;
                        }
                    }
                    CurrentStatusEnum status = GetCurrentStatus();

                    switch (status)
                    {
                        // A healthy check or a fresh start resets the counter; NotLoggedOn leaves
                        // it unchanged.
                        case CurrentStatusEnum.ProcessOK:
                            _timesNotResponded = 0;
                            break;

                        case CurrentStatusEnum.NoActiveProcess:
                            _log.Information("No active process", "DoWork");
                            _timesNotResponded = 0;
                            StartProcess();
                            break;

                        case CurrentStatusEnum.NotRespondingProcess:
                            _timesNotResponded++;
                            // At one check every five seconds, 36 hung results take about three
                            // minutes. The counter is not reset here, so a process that survives
                            // the kill is killed again on each later hung check. Once it is gone,
                            // NoActiveProcess resets the counter.
                            if (_timesNotResponded >= 36)
                            {
                                _log.Information("Process not repsonding", "DoWork");
                                CloseAllActiveProcesses();
                            }
                            break;

                        case CurrentStatusEnum.DuplicateProcess:
                            _log.Information("Duplicate process", "DoWork");
                            CloseAllActiveProcesses();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _log.Information(ex.Message, "DoWork");
                }

                // The sleep comes after the cancellation test, so a stop takes effect only after
                // up to five seconds, or after a relaunch wait ends.
                Thread.Sleep(5000);
            }
        }

        /// <summary>
        /// Has side effects: it kills crash-report processes and may update _lastTitle. When nobody
        /// is logged on it returns NotLoggedOn whatever the process count, so no action is taken.
        /// </summary>
        private CurrentStatusEnum GetCurrentStatus()
        {
            RemoveCrashMessage();
            var applications = GetApplications();

            if (!IsLoggedOn())
            {
                return CurrentStatusEnum.NotLoggedOn;
            }
            if (applications.Count == 0)
            {
                return CurrentStatusEnum.NoActiveProcess;
            }
            if (applications.Count > 1)
            {
                return CurrentStatusEnum.DuplicateProcess;
            }

            var process = applications.FirstOrDefault();

            var title = process.MainWindowTitle;

            // Example: "Time A" is stored at one check; if "Time A" is seen again five seconds
            // later, the result is NotRespondingProcess, while "Time B" is stored and counts as
            // OK. Titles without "Time" rely on Process.Responding instead.
            if (title.Contains("Time"))
            {
                if (string.IsNullOrEmpty(_lastTitle) || _lastTitle != title)
                {
                    _lastTitle = title;
                }
                else
                {
                    return CurrentStatusEnum.NotRespondingProcess;
                }
            }
            else
            {
                if (!process.Responding)
                {
                    return CurrentStatusEnum.NotRespondingProcess;
                }
            }

            return CurrentStatusEnum.ProcessOK;
        }

        private List<Process> GetApplications()
        {
            // ProcessName has no ".exe" extension, and the match is exact and case-sensitive.
            return Process.GetProcesses(".").Where(x => x.ProcessName == "RS Production").ToList(); ;
        }

        /// <summary>
        /// Kills every process whose name contains "WerFault". A failed kill is logged and the rest
        /// still proceed; a failure to list processes is swallowed.
        /// </summary>
        public void RemoveCrashMessage()
        {
            try
            {
                var wer = Process.GetProcesses(".").Where(x => x.ProcessName.Contains("WerFault")).ToList();
                foreach (var item in wer)
                {
                    _log.Information("Removing crashmessage", "RemoveCrashMessage");
                    try
                    {
                        item.Kill();
                    }
                    catch (Exception ex)
                    {
                        _log.Information(ex.Message, "RemoveCrashMessage");
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs taskkill first, then kills any matching processes that remain, logging each
        /// failure. It always returns true.
        /// </summary>
        private bool CloseAllActiveProcesses()
        {
            _log.Information("Closing processes", "CloseAllActiveProcesses");
            ForceCloseWithCMD();

            var applications = GetApplications();
            foreach (var process in applications)
            {
                try
                {
                    process.Kill();
                }
                catch (Exception ex)
                {
                    _log.Information(ex.Message, "CloseAllActiveProcesses");
                }
            }

            return true;
        }

        private void ForceCloseWithCMD()
        {
            _log.Information("Cleanup - force close all processes", "ForceCloseWithCMD");
            // /F forces termination and /T also ends the child processes of each matched image.
            var cmd = "taskkill /F /T /IM \"RS Production.exe\"";
            _log.Information("Running CMD: " + cmd, "ForceCloseWithCMD");
            // Blocks the worker thread until the command shell exits.
            Process.Start("CMD.exe", "/C " + cmd).WaitForExit();
        }

        private bool IsLoggedOn()
        {
            return TerminalHelper.IsLoggedIn(_log);
        }

        /// <summary>
        /// Clears any leftover instance first. DesktopDirectory is tried only if the Desktop
        /// attempt returns false.
        /// </summary>
        private bool StartProcess()
        {
            ForceCloseWithCMD();
            _log.Information("Starting process", "StartProcess");

            return TryStartRSProduction(Environment.SpecialFolder.Desktop) ||
                   TryStartRSProduction(Environment.SpecialFolder.DesktopDirectory);
        }

        /// <summary>
        /// Launches each file whose full path contains "RS Production" and ends with "lnk", waits
        /// 60 seconds, then runs a full status check. The first launch that reaches ProcessOK
        /// returns true; otherwise the next match is tried. A per-file error is logged and skipped,
        /// and a folder-listing error returns false.
        /// </summary>
        private bool TryStartRSProduction(Environment.SpecialFolder folder)
        {
            try
            {
                var path = Environment.GetFolderPath(folder);

                var dir = new DirectoryInfo(path);
                var dirFiles = dir.GetFiles();
                _log.Debug(path + " " + dirFiles.Count().ToString(), "TryStartRSProduction");
                if (dirFiles.Length > 0)
                {
                    foreach (var file in dirFiles)
                    {
                        try
                        {
                            _log.Debug(file.FullName, "TryStartRSProduction");

                            var rsProductionTitle = "RS Production";
                            if (file.FullName.Contains(rsProductionTitle) && file.FullName.EndsWith("lnk"))
                            {
                                Process rsProduction = new Process();
                                rsProduction.StartInfo.FileName = file.FullName;
                                rsProduction.Start();

                                Thread.Sleep(60000);
                                if (GetCurrentStatus() == CurrentStatusEnum.ProcessOK)
                                {
                                    return true;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            _log.UnhandledException(ex, "TryStartRSProduction");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.UnhandledException(ex, "TryStartRSProduction");
            }

            return false;
        }
    }
}
