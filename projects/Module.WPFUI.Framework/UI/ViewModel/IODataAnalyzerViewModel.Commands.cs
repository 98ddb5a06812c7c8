/*
 * Four commands are wired to methods that choose an IO interface and input, start a new sampling
 * session and step between stored sessions. The interface list is read from the environment model
 * and kept to interfaces that have at least one input of the vibration entity type. Setting an
 * interface also sets the selected input to the first of IOInputs and the current session to that
 * interface's newest interval. Starting a session creates and saves a new interval entity, then
 * makes it current.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Timers;
using System.Windows;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Microsoft.Practices.Unity;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using NLog;
using GalaSoft.MvvmLight.Command;

namespace Module.WPFUI.Framework.UI.ViewModel
{
    public partial class IODataAnalyzerViewModel : ViewModelBase
    {
        /// <summary>
        /// Entity type id passed to CreateNew when StartSession builds a new interval.
        /// </summary>
        private Guid dataSampleIntervalGuid = new Guid("f38e3995-c847-4345-ae15-32fc79b908aa");

        /// <summary>
        /// An interface is listed in AvailableIOInterfaces only if one of its inputs has this
        /// entity type id.
        /// </summary>
        private Guid vibrationInputGuid = new Guid("80c50997-cc1d-412f-a82e-e023da5dfb53");

        private String xAxleDimensionGuidString = "9300878b-0f16-4b88-b1fe-270fdd0ff2e8";

        private String yAxleDimensionGuidString = "cfe51cbd-3849-4c48-8070-0996019e2dea";

        private String zAxleDimensionGuidString = "f1bd9a4e-5963-4b7e-a7e9-34b03243fc78";

        private String xFrequencyDimensionGuidString = "5c2bf9a8-86ab-4255-8662-3b9d11b6566b";

        private String yFrequencyDimensionGuidString = "1b18d1cd-0932-4762-bb3b-a473d9058746";

        private String zFrequencyDimensionGuidString = "17e509f4-13bd-4ed2-8f40-38fff3446f1f";




        /// <summary>
        /// Each command ignores its parameter except SetIOInterfaceInputCommand, which passes it on
        /// as the chosen input.
        /// </summary>
        public IODataAnalyzerViewModel(IUnityContainer container, IEnvironment environment) : base(container)
        {
            this.container = container;
            this.environment = environment;

            this.SetIOInterfaceInputCommand = new RelayCommand<object>((x) =>
            {
                this.SetIOInterfaceInput(x);
            });

            this.StartSessionCommand = new RelayCommand<object>((x) =>
            {
                this.StartSession();
            });

            this.NextSessionCommand = new RelayCommand<object>((x) =>
            {
                this.NextSession();
            });

            this.PreviousSessionCommand = new RelayCommand<object>((x) =>
            {
                this.PreviousSession();
            });


        }

        /// <summary>
        /// CurrentSession becomes null when GetPreviousSession finds no earlier interval.
        /// </summary>
        private void PreviousSession()
        {
            this.CurrentSession = this.GetPreviousSession();
        }

        private void NextSession()
        {
            // CurrentSession is overwritten with whatever GetNextSession returns.
            this.CurrentSession = this.GetNextSession();
        }

        protected override void WakingUp()
        {

        }

        protected override void GoingToSleep()
        {

        }

        public List<Object> AvailableIOInterfaces
        {
            get
            {
                // The query runs again on every get and returns a new list; Inputs is read
                // dynamically and cast so LINQ can test each input's EntityTypeID.
                return this.environment.Model.GetItems(RSEntityTypes.RSIOInterface, true).Where(x => ((RSReferenceCollectionBase)((dynamic)x).Inputs).Any(y => y.EntityTypeID == vibrationInputGuid)).ToList<object>();
            }
        }

        public Object SelectedIOInterface
        {
            get { return this.selectedIOInterface; }
            set
            {
                // The field is set first because the session lookup below reads
                // DataSampleIntervals through it.
                this.selectedIOInterface = value;
                this.SelectedIOInput = this.IOInputs.FirstOrDefault();
                // The interval with the latest IntervalStart becomes current, or null if the
                // interface has no intervals.
                this.CurrentSession = ((RSReferenceCollectionBase)((dynamic)this.selectedIOInterface).DataSampleIntervals).OrderByDescending(x => ((dynamic)x).IntervalStart).FirstOrDefault();

                this.NotifyPropertyChangedGUI("IOInputs");
                this.NotifyPropertyChangedGUI("SelectedIOInput");
            }
        }


        public void SetIOInterfaceInput(Object IOInput)
        {
            this.SelectedIOInput = IOInput;
            this.NotifyPropertyChangedGUI("SelectedIOInput");
        }

        private int sessionLength = 20;

        public void StartSession()
        {
            dynamic ioSessionIntervall = this.environment.Model.CreateNew(dataSampleIntervalGuid);
            ioSessionIntervall.IOInterface = this.SelectedIOInterface;
            // The sample count is SessionLength times 50, so a SessionLength of 20 gives 1000
            // samples.
            ioSessionIntervall.Samples = this.SessionLength * 50;
            // The new interval is saved before it becomes the current session.
            this.environment.Model.Save(ioSessionIntervall);
            this.CurrentSession = ioSessionIntervall;
        }


        /// <summary>
        /// Returns the interval with the latest IntervalStart that is strictly earlier than the
        /// current one's. With starts 1, 2 and 3 and current 3, it returns 2; with current 1 it
        /// returns null. It also returns null when no input is selected or there is no current
        /// session.
        /// </summary>
        private Object GetPreviousSession()
        {
            if (this.SelectedIOInput != null)
            {
                if (this.CurrentSession != null)
                {
                    Object previousInterval = ((RSReferenceCollectionBase)((dynamic)this.selectedIOInterface).DataSampleIntervals).OrderByDescending(x => ((dynamic)x).IntervalStart).FirstOrDefault(x => ((dynamic)x).IntervalStart < this.CurrentSession.IntervalStart);

                    return previousInterval;
                }
            }
            return null;

        }

        private List<SampleDataValue> sessionData = new List<SampleDataValue>();

    }
}
