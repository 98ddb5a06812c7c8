/*
 * Downloads the client installer and runs it, reporting progress through bindable properties. The
 * constructor sets a preparing message and starts StartUpdate on a thread-pool task. StartUpdate
 * gets the download address from the data store and starts an asynchronous download to an .msi
 * file in the temp folder. When the download completes, it runs the installer with no user
 * interface and waits for it to exit. A zero exit code starts the application again and closes the
 * current one through the dispatcher. Any error or nonzero exit code is logged, shown as a failure
 * message, and sets Failed.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Library.DataRepositoryShared;
using Library.DataRepositoryShared.Syncronization;
using DataRepositoryShared.Syncronization;
using Microsoft.Practices.Unity;
using System;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    public class UpdateViewModel : ViewModelBase
    {
        private IEnvironment environment;
        private IUnityContainer container;
        /// <summary>
        /// Percentage from 0 to 100, taken from the WebClient progress events.
        /// </summary>
        private int downloadProgress;
        private string currentStep;
        private bool failed;
        private bool downloadFinished;
        private Uri clientURI;

        public UpdateViewModel(IUnityContainer container, IEnvironment environment)
            : base(container)
        {
            this.environment = environment;
            this.container = container;
            // The language string holds a key followed by Swedish and English texts, separated by
            // pipes.
            this.CurrentStep = environment.GetLanguageString("PREPARING_UPDATE:sv-SE|Förebereder uppdatering|en-EN|Preparing update", true);
            // Runs off the calling thread so the constructor returns at once. The property setters
            // are then called from background threads.
            Task.Run(() =>
            {
                this.StartUpdate();
            });
        }

        private void StartUpdate()
        {
            // Resolved before the try block so the completion handler can use them to close the
            // application.
            var app = this.container.Resolve<IRSProductionApplication>();
            var dh = this.container.Resolve<Infrastructure.Threading.IDispatcherHelper>();
            try
            {
                var store = this.container.Resolve<IDataStore>();
                // A fixed file name under the folder named by the temp environment variable.
                var localFilePath = System.Environment.GetEnvironmentVariable("temp") + "\\RSInstallationFile.msi";
                using (var myWebClient = new WebClient())
                {
                    // Published through ClientURI, which raises a change notice.
                    this.ClientURI = RSUriHelper.GetClientDownloadUri(store);
                    // Each progress event pushes its percentage into DownloadProgress, which
                    // notifies only when the value changes.
                    myWebClient.DownloadProgressChanged += (a, e) => this.DownloadProgress = e.ProgressPercentage;
                    myWebClient.DownloadFileCompleted += (a, e) =>
                    {
                        try
                        {
                            // Cancellation and errors both go to the catch below. A cancelled
                            // download with no Error becomes an OperationCanceledException.
                            if (e.Cancelled || e.Error != null)
                            {
                                throw e.Error ?? new OperationCanceledException();
                            }

                            this.DownloadFinished = true;
                            this.CurrentStep = this.environment.GetLanguageString("INSTALLING_UPDATE:sv-SE|Installerar uppdatering|en-EN|Installing update", true);
                            // /qn runs Windows Installer with no user interface.
                            // SETCURRENTEXEPATH=1 is passed to the package as a property
                            // assignment.
                            var arguments = "/qn SETCURRENTEXEPATH=1";
                            var process = Process.Start(localFilePath, arguments);
                            // Polls once per second until the installer exits, so that ExitCode
                            // can be read.
                            while (!process.HasExited)
                            {
                                Thread.Sleep(1000);
                            }

                            // Exit code 0 counts as success; any other value goes to the failure
                            // branch.
                            if (process.ExitCode == 0)
                            {
                                dh = this.container.Resolve<Infrastructure.Threading.IDispatcherHelper>();
                                this.CurrentStep = this.environment.GetLanguageString("RESTARTING_APPLICATION:sv-SE|Startar om programmet|en-EN|Restarting the application", true);
                                try
                                {
                                    // A failed relaunch is ignored, so the running instance still
                                    // closes.
                                    Process.Start(Library.Utils.VersionHelper.GetCurrentRSPath());
                                }
                                catch { }
                                // Handed to the dispatcher helper, because this handler runs on a
                                // background thread rather than the UI thread.
                                dh.Invoke(() => app.CloseApplication(false));
                            }
                            else
                            {
                                // A nonzero exit code is logged and shown with the install failure
                                // text, which differs from the download failure text in the catch
                                // below.
                                this.environment.Log.Error("Could not install client, failed with ExitCode: " + process.ExitCode.ToString(), "Update");
                                this.CurrentStep = this.environment.GetLanguageString("FAILED_INSTALLING_UPDATE:sv-SE|Misslyckades med installationen av uppdateringen. Kontakta support för att få hjälp.|en-EN|Failed to install the update. Contact support for further assistance.", true);
                                this.Failed = true;
                            }
                        }
                        catch (Exception exc)
                        {
                            // Reached on download errors, on cancellation, and on exceptions from
                            // starting or waiting on the installer. All of these show the download
                            // failure text.
                            this.environment.Log.Error("Failed to download and install update.", exc, "Update");
                            this.CurrentStep = this.environment.GetLanguageString("FAILED_DOWNLOADING_UPDATE:sv-SE|Misslyckades med nedladdningen av uppdateringen. Kontakta support för att få hjälp.|en-EN|Failed to download the update. Contact support for further assistance.", true);
                            this.Failed = true;
                        }
                    };
                    // Set before the download starts; the completion handler later replaces it.
                    this.CurrentStep = this.environment.GetLanguageString("DOWNLOADING_UPDATE:sv-SE|Laddar ner uppdatering|en-EN|Downloading the update", true);
                    // Returns at once; the handlers above do the rest when the transfer ends.
                    myWebClient.DownloadFileAsync(this.ClientURI, localFilePath);
                }
            }
            catch (Exception e)
            {
                // Covers failures while resolving services, building the URI or starting the
                // download. Errors inside the completion handler are caught there instead.
                this.environment.Log.Error("Failed during update", e, "Update");
                this.CurrentStep = this.environment.GetLanguageString("FAILED_DOWNLOADING_UPDATE:sv-SE|Misslyckades med nedladdningen av uppdateringen. Kontakta support för att få hjälp.|en-EN|Failed to download the update. Contact support for further assistance.", true);
                this.Failed = true;
            }
        }

        /// <summary>
        /// Each setter in this class compares with the old value first, so change notices fire only
        /// on real changes.
        /// </summary>
        public int DownloadProgress
        {
            get
            {
                return this.downloadProgress;
            }
            set
            {
                if (this.downloadProgress != value)
                {
                    this.downloadProgress = value;
                    this.NotifyPropertyChanged(() => this.DownloadProgress);
                }
            }
        }

        public string CurrentStep
        {
            get
            {
                return this.currentStep;
            }
            set
            {
                if (this.currentStep != value)
                {
                    this.currentStep = value;
                    this.NotifyPropertyChanged(() => this.CurrentStep);
                }
            }
        }

        /// <summary>
        /// Set to true on any download or install failure; nothing in this class sets it back to
        /// false.
        /// </summary>
        public bool Failed
        {
            get
            {
                return this.failed;
            }
            set
            {
                if (this.failed != value)
                {
                    this.failed = value;
                    this.NotifyPropertyChanged(() => this.Failed);
                }
            }
        }

        /// <summary>
        /// Set to true once the download has completed without error, before the installer runs.
        /// </summary>
        public bool DownloadFinished
        {
            get
            {
                return this.downloadFinished;
            }
            set
            {
                if (this.downloadFinished != value)
                {
                    this.downloadFinished = value;
                    this.NotifyPropertyChanged(() => this.DownloadFinished);
                }
            }
        }

        public Uri ClientURI
        {
            get
            {
                return this.clientURI;
            }
            set
            {
                if (this.clientURI != value)
                {
                    this.clientURI = value;
                    this.NotifyPropertyChanged(() => this.ClientURI);
                }
            }
        }
    }
}
