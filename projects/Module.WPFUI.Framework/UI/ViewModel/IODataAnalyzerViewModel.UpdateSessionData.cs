using Library.DataProxy.Model;
using System;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Collections;
using System.Linq;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework;


namespace Module.WPFUI.Framework.UI.ViewModel
{
    public partial class IODataAnalyzerViewModel : ViewModelBase
    {
        //Updates the session data to match the selected interval
        private void UpdateSessionData()
        {
            // The session is read once, so one selected while the queries run cannot mix with it.
            dynamic currentSession = this.currentSession;
            if (currentSession == null)
            {
                // With no session selected, the existing data is emptied in place. The
                // notifications at the end still run, so the screen and navigation refresh either
                // way.
                lock (sessionLock)
                    SessionData.Clear();
            }
            else
            {
                // The flag is raised and announced before the six blocking queries so that the
                // loading state shows while they run. It is cleared before the calculations, and
                // the final notification broadcasts that change.
                fetchingData = true;
                NotifyPropertyChangedGUI("FetchingData");

                // The six queries request one extra hour on each side of the interval, and the
                // lists below then cut back to the exact inclusive range. Only readings with
                // IntervalStart <= Time <= IntervalEnd are kept, in ascending time order, so the
                // widened fetch never leaks into the samples.
                DateTime intervalEnd = currentSession.IntervalEnd;

                //X axle data
                IEnumerable<DataLogValue> xAxleData = environment.TimeSeriesService.GetValues(currentSession.IntervalStart.AddHours(-1), intervalEnd.AddHours(1), new string[] { xAxleDimensionGuidString, RSEntityTypes.RSIOInterface.ToString() });

                //Y axle data
                IEnumerable<DataLogValue> yAxleData = environment.TimeSeriesService.GetValues(currentSession.IntervalStart.AddHours(-1), intervalEnd.AddHours(1), new string[] { yAxleDimensionGuidString, RSEntityTypes.RSIOInterface.ToString() });

                //Z axle data
                IEnumerable<DataLogValue> zAxleData = environment.TimeSeriesService.GetValues(currentSession.IntervalStart.AddHours(-1), intervalEnd.AddHours(1), new string[] { zAxleDimensionGuidString, RSEntityTypes.RSIOInterface.ToString() });

                //X axle frequency data
                IEnumerable<DataLogValue> xFrequencyData = environment.TimeSeriesService.GetValues(currentSession.IntervalStart.AddHours(-1), intervalEnd.AddHours(1), new string[] { xFrequencyDimensionGuidString, RSEntityTypes.RSIOInterface.ToString() });

                //Y axle frequency data
                IEnumerable<DataLogValue> yFrequencyData = environment.TimeSeriesService.GetValues(currentSession.IntervalStart.AddHours(-1), intervalEnd.AddHours(1), new string[] { yFrequencyDimensionGuidString, RSEntityTypes.RSIOInterface.ToString() });

                //Z axle frequency data
                IEnumerable<DataLogValue> zFrequencyData = environment.TimeSeriesService.GetValues(currentSession.IntervalStart.AddHours(-1), intervalEnd.AddHours(1), new string[] { zFrequencyDimensionGuidString, RSEntityTypes.RSIOInterface.ToString() });

                //Removes the dataLogValue outside the interval in the x axle
                List<DataLogValue> xAxleDataListTrimmed = xAxleData.ToList().Where(x => x.Time >= currentSession.IntervalStart && x.Time <= intervalEnd).OrderBy(x => x.Time).ToList();

                //Removes the dataLogValue outside the interval in the y axle
                List<DataLogValue> yAxleDataListTrimmed = yAxleData.ToList().Where(x => x.Time >= currentSession.IntervalStart && x.Time <= intervalEnd).OrderBy(x => x.Time).ToList();

                //Removes the dataLogValue outside the interval in the z axle
                List<DataLogValue> zAxleDataListTrimmed = zAxleData.ToList().Where(x => x.Time >= currentSession.IntervalStart && x.Time <= intervalEnd).OrderBy(x => x.Time).ToList();

                //Removes the dataLogValue outside the interval in the x axle frequency
                List<DataLogValue> xFrequencyDataListTrimmed = xFrequencyData.ToList().Where(x => x.Time >= currentSession.IntervalStart && x.Time <= intervalEnd).OrderBy(x => x.Time).ToList();

                //Removes the dataLogValue outside the interval in the y axle frequency
                List<DataLogValue> yFrequencyDataListTrimmed = yFrequencyData.ToList().Where(x => x.Time >= currentSession.IntervalStart && x.Time <= intervalEnd).OrderBy(x => x.Time).ToList();

                //Removes the dataLogValue outside the interval in the z axle frequency
                List<DataLogValue> zFrequencyDataListTrimmed = zFrequencyData.ToList().Where(x => x.Time >= currentSession.IntervalStart && x.Time <= intervalEnd).OrderBy(x => x.Time).ToList();

                List<SampleDataValue> samples = new List<SampleDataValue>();

                // The shortest list's count drives the loop, so samples pair readings purely by list
                // index, not by timestamp. Readings beyond the shortest list are not used. With 100 x
                // readings and 98 z readings, the loop stops at i = 98.
                int sampleCount = new[] { xAxleDataListTrimmed.Count, yAxleDataListTrimmed.Count, zAxleDataListTrimmed.Count, xFrequencyDataListTrimmed.Count, yFrequencyDataListTrimmed.Count, zFrequencyDataListTrimmed.Count }.Min();
                for (int i = 0; i < sampleCount; i++)
                {
                    // Position is the zero-based index within the trimmed, time-ordered x list,
                    // not a time value. The first reading in the window is always 0.
                    SampleDataValue sample = new SampleDataValue();

                    //Sets the xAxle value for the sample
                    sample.XAxle = xAxleDataListTrimmed[i].Value;

                    //Sets the yAxle value for the sample
                    sample.YAxle = yAxleDataListTrimmed[i].Value;

                    //Sets the zAxle value for the sample
                    sample.ZAxle = zAxleDataListTrimmed[i].Value;

                    //Sets the xFrequencyAxle value for the sample
                    sample.XFrequency = xFrequencyDataListTrimmed[i].Value;

                    //Sets the yFrequencyAxle value for the sample
                    sample.YFrequency = yFrequencyDataListTrimmed[i].Value;

                    //Sets the zFrequencyAxle value for the sample
                    sample.ZFrequency = zFrequencyDataListTrimmed[i].Value;

                    //Sets the position for the sample
                    sample.Position = i;

                    //Adds the sample to the list
                    samples.Add(sample);
                }

                //Sets the session data from the newly generated samples
                fetchingData = false;
                // The calculated result goes to the backing field rather than the property. The
                // notifications at the end of the method are what make the screen pick up the new
                // data.
                lock (sessionLock)
                    sessionData = UpdateCalculations(samples);
            }

            //Updates shown data
            NotifyPropertyChangedGUI("SessionData");
            // Both navigation flags are re-announced on every update, including the no-session
            // path, so any bindings on them are re-read.
            NotifyPropertyChangedGUI("NextSessionAvailable");
            NotifyPropertyChangedGUI("PreviousSessionAvailable");
            NotifyPropertyChangedGUI("FetchingData");
        }
    }
}
