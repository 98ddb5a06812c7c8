/*
 * Drives a startup loading screen from messenger traffic. Progress messages set a target
 * percentage and a remaining time, and a background thread steps the displayed Progress toward
 * that target at a rate derived from the time left. Other information and error messages are put
 * at the top of a message list, and each error message raises the attempt count.
 * Initialization-failure and reload messages turn the bar red or blue and set or clear
 * FrameworkFailed. Each handler sets the fields first and then raises the property changes through
 * the dispatcher helper, because updates arrive from messenger handlers and from the worker
 * thread.
 */
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Data;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Utils;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.ClientStartup.ViewModel
{
    public class FrameworkLoadingViewModel : ViewModelBase
    {
        readonly IMessenger _messenger;
        readonly IDispatcherHelper _dispatcherHelper;

        public FrameworkLoadingViewModel(IUnityContainer container, ILocalDataStore settings, IMessenger messenger, IDispatcherHelper dispatcherHelper)
            : base(container)
        {
            IsBusy = true;
            _messenger = messenger;
            _dispatcherHelper = dispatcherHelper;

            // These two handlers only switch the failure flag and the bar colour. The same message
            // types are also registered with MessageRecieved below, so they are handled like any
            // other information message as well.
            _messenger.Register<FrameworkReloadMessage>(this, FrameworkReloadBegun);
            _messenger.Register<FrameworkInitializeFailed>(this, FrameworkInitFailedAction);

            _messenger.Register<FrameworkReloadMessage>(this, MessageRecieved);
            _messenger.Register<FrameworkInitializeFailed>(this, MessageRecieved);
            _messenger.Register<InformationMessage>(this, MessageRecieved);
            _messenger.Register<ErrorMessage>(this, MessageRecieved);

            _messenger.Register<Common.Interfaces.Messages.IProgressMessage>(this, MessageRecieved);

            // The reload message sent here reaches FrameworkReloadBegun, which turns the bar blue
            // again and clears FrameworkFailed.
            ReloadFramework = new RelayCommand(() =>
            {
                //This is executed on its own thread, so need to invoke
                _dispatcherHelper.Invoke(new Action(() =>
                {
                    _messenger.Send(new FrameworkReloadMessage());
                }));
            });

            // Starts at 1, and each ErrorMessage adds one, so after the first error the count
            // reads 2.
            Attempts = 1;

            ProgressColor = Colors.Blue;
            FrameworkFailed = false;

        }

        #region Properties

        public String BackgroundUrl
        {
            get
            {
                return global::Module.ClientStartup.UI.UIHelper.GetStartupBackground();
            }
        }

        public string Version
        {
            get
            {
                return TypeHelper.GetAssemblyVersion();
            }
        }

        public string BuildDate
        {
            get
            {
                return TypeHelper.GetAssemblyDateString();
            }
            set
            {
                //Required for serialization
            }
        }

        public string VersionNickname
        {
            get
            {
                return TypeHelper.GetFullNickname();
            }
        }

        #endregion

        /// <summary>
        /// Keeps the worker loop running. MessageRecieved sets it before it starts a thread, and it
        /// is cleared once progress reaches 100. Because a thread is started only while the flag is
        /// false, a second worker is not started while one runs.
        /// </summary>
        bool runProgressUpdater;

        /// <summary>
        /// A value of 0 means no time estimate has arrived yet, and the loop then idles in 100 ms
        /// steps without moving the bar.
        /// </summary>
        double percentPerSecond = 0;
        /// <summary>
        /// Runs on its own background thread. Each pass adds one percent to Progress, holds it at
        /// ActualProgress so the bar never passes the last reported value, and notifies the
        /// bindings.
        /// </summary>
        void ProgressUpdater()
        {
            while (runProgressUpdater)
            {
                if (percentPerSecond == 0)
                {
                    Thread.Sleep(100);
                }
                else
                {
                    Progress += 1;

                    if (Progress >= ActualProgress)
                    {
                        Progress = ActualProgress;
                    }

                    ProgressInverted = 100 - Progress;

                    _dispatcherHelper.Invoke(new Action(() =>
                    {
                        NotifyPropertyChanged(() => Progress);
                        NotifyPropertyChanged(() => ProgressInverted);
                    }));

                    // Stops when the reported or the displayed value reaches 100, so the thread
                    // ends after the bar is full.
                    if (ActualProgress == 100 || Progress >= 100)
                    {
                        runProgressUpdater = false;
                        break;
                    }

                    // The 1.1 factor makes the steps about 10% faster than the estimate. For
                    // example, at 5 percent per second the delay is 1000 / 5.5 ≈ 182 ms per step.
                    // At 0.5 percent per second it would be about 1818 ms, which the check below
                    // caps at one second.
                    var msPerPercent = 1000 / (percentPerSecond * 1.1);
                    var ts = TimeSpan.FromMilliseconds(msPerPercent);

                    if (ts.TotalSeconds > 1)
                    {
                        Thread.Sleep(1000);
                        continue;
                    }
                    else
                    {
                        Thread.Sleep(ts);
                        continue;
                    }
                }
            }
        }

        #region Message handlers / Commands

        string lockstring = "";

        /// <summary>
        /// Progress messages update the bar state and return early. Every other message is added to
        /// the message list and becomes LastMessage.
        /// </summary>
        void MessageRecieved(Common.Interfaces.Messages.IInformationMessage msg)
        {
            var iprog = msg as Common.Interfaces.Messages.IProgressMessage;
            if (iprog != null)
            {
                ProgressMessage = msg.Message;
                // Moves the displayed value to the previous target before the new target replaces
                // it, so each report makes the bar catch up first.
                Progress = ActualProgress;
                ActualProgress = iprog.Progress;
                ProgressDuration = iprog.Duration.TotalSeconds;
                ProgressLeft = iprog.TimeLeft.TotalSeconds;

                if (ProgressLeft != 0)
                {
                    // Sets the rate from the share that remains. For example, a report of 40% with
                    // 12 s left gives (100 − 40) / 12 = 5 percent per second. When no time is
                    // left, the previous rate stays in place.
                    percentPerSecond = (100 - ActualProgress) / ProgressLeft;
                }

                if (runProgressUpdater)
                {
                    // A report above 99 while the worker runs sets the bar straight to full and
                    // stops the loop.
                    if (ActualProgress > 99)
                    {
                        runProgressUpdater = false;
                        Progress = 100;
                        ProgressInverted = 0;
                        _dispatcherHelper.Invoke(new Action(() =>
                        {
                            NotifyPropertyChanged(() => Progress);
                            NotifyPropertyChanged(() => ProgressInverted);
                        }));
                    }
                }
                else
                {
                    if (ActualProgress < 100 && !runProgressUpdater)
                    {
                        runProgressUpdater = true;
                        // A background thread does not keep the process alive when the application
                        // exits.
                        Thread t = new Thread(ProgressUpdater);
                        t.IsBackground = true;
                        t.Start();
                    }
                }

                _dispatcherHelper.Invoke(new Action(() =>
                {
                    NotifyPropertyChanged(() => ProgressMessage);
                    NotifyPropertyChanged(() => ProgressDuration);
                    NotifyPropertyChanged(() => ProgressLeft);
                }));
                return;
            }

            // The list is created on the first message that is not a progress message.
            if (Messages == null)
            {
                Messages = new ObservableCollection<Common.Interfaces.Messages.IInformationMessage>();
                _dispatcherHelper.Invoke(new Action(() =>
                {
                    NotifyPropertyChanged(() => Messages);
                }));
            }

            if (msg is ErrorMessage)
            {
                Attempts++;
                _dispatcherHelper.Invoke(new Action(() =>
                {
                    NotifyPropertyChanged(() => Attempts);
                }));
            }

            // Inserting at index 0 keeps the newest message at the top.
            Messages.Insert(0, msg);
            LastMessage = msg.Message;
            _dispatcherHelper.Invoke(new Action(() =>
            {
                NotifyPropertyChanged(() => LastMessage);
            }));
        }



        public RelayCommand ReloadFramework { get; set; }


        /// <summary>
        /// Marks the failure so the view can show the bar in red.
        /// </summary>
        void FrameworkInitFailedAction(Common.Interfaces.Messages.IInformationMessage msg)
        {
            ProgressColor = Colors.Red;
            FrameworkFailed = true;
            _dispatcherHelper.Invoke(new Action(() =>
            {
                NotifyPropertyChanged(() => FrameworkFailed);
                NotifyPropertyChanged(() => ProgressColor);
            }));
        }

        void FrameworkReloadBegun(Common.Interfaces.Messages.IInformationMessage msg)
        {
            ProgressColor = Colors.Blue;
            FrameworkFailed = false;
            _dispatcherHelper.Invoke(new Action(() =>
            {
                NotifyPropertyChanged(() => FrameworkFailed);
                NotifyPropertyChanged(() => ProgressColor);
            }));
        }

        #endregion

        #region Bindable Properties

        /// <summary>
        /// These are plain auto-properties that raise no change notifications of their own, so the
        /// handlers above notify the bindings explicitly.
        /// </summary>
        public bool FrameworkFailed { get; set; }

        public Color ProgressColor { get; set; }

        public int Attempts { get; set; }

        public double ProgressLeft { get; set; }

        public double ProgressDuration { get; set; }

        public string ProgressMessage { get; set; }

        /// <summary>
        /// From 0 to 100
        /// </summary>
        public double Progress { get; set; }
        /// <summary>
        /// From 100 to 0
        /// </summary>
        public double ProgressInverted { get; set; }
        /// <summary>
        /// The last percentage that was reported. The animated Progress value moves toward it.
        /// </summary>
        public double ActualProgress { get; set; }

        public ObservableCollection<Common.Interfaces.Messages.IInformationMessage> Messages { get; set; }

        public string LastMessage { get; set; }

        #endregion
    }
}
