/*
 * Exposes the selection state of the IO data analyzer: the filtered inputs of the selected IO
 * interface, the selected input and the current session. Changing the input, or a property change
 * on it, recomputes the session data under sessionLock and raises a GUI notification. Changing the
 * session, or a property change on it, starts a background reload serialized by reloadLock. Both
 * setters detach their handler from the old item before attaching it to the new one.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Module.WPFUI.Framework;
using Prism.Regions;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Module.WPFUI.Framework.UI.ViewModel
{
    public partial class IODataAnalyzerViewModel : ViewModelBase
    {
        public List<object> IOInputs
        {
            get
            {
                // Keeps only inputs whose EntityTypeID equals vibrationInputGuid, sorted by
                // IdNumber read through dynamic; a new list is built on every read.
                if (selectedIOInterface != null)
                    return ((RSReferenceCollectionBase)selectedIOInterface.Inputs).Where(x => x.EntityTypeID == vibrationInputGuid).OrderBy(x => ((dynamic)x).IdNumber).ToList<object>();

                else
                    return new List<object>();
            }
        }


        public object SelectedIOInput
        {
            get
            {
                return selectedIOInput;
            }
            set
            {
                // Detaching from the previous input first stops it from triggering recalculations
                // after it is deselected.
                if (selectedIOInput != null)
                    ((IRSProxyItem)selectedIOInput).PropertyChanged -= IODataAnalyzerViewModel_PropertyChanged;

                selectedIOInput = value;

                if (selectedIOInput != null)
                    ((IRSProxyItem)selectedIOInput).PropertyChanged += IODataAnalyzerViewModel_PropertyChanged;

                // Holding sessionLock keeps the recalculation and the assignment to sessionData
                // together against other code that takes the same lock.
                lock (sessionLock)
                    sessionData = UpdateCalculations(SessionData);

                NotifyPropertyChangedGUI("SessionData");
            }
        }

        private void IODataAnalyzerViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            lock (sessionLock)
                sessionData = UpdateCalculations(SessionData);

            NotifyPropertyChangedGUI("SessionData");
        }

        public int SessionLength { get { return sessionLength; } set { sessionLength = value; } }

        public bool FetchingData { get { return fetchingData; } }

        public dynamic CurrentSession
        {
            get { return currentSession; }
            set
            {
                if (currentSession != null)
                {
                    ((IRSProxyItem)currentSession).PropertyChanged -= Session_PropertyChanged;
                }

                currentSession = value;

                if (currentSession != null)
                {
                    ((IRSProxyItem)currentSession).PropertyChanged += Session_PropertyChanged;
                }

                // Runs off the UI thread, so the setter returns before the session data is
                // reloaded. Two quick changes each start a reload; the reloads run one at a time,
                // so the last one shows the session selected last.
                Task.Run(() => { ReloadSessionData(); });

                NotifyPropertyChanged("CurrentSession");
            }
        }

        private void Session_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Task.Run(() => { ReloadSessionData(); });
        }

        /// <summary>
        /// reloadLock lets only one UpdateSessionData run at a time.
        /// </summary>
        private object reloadLock = new object();
        private object sessionLock = new object();

        private void ReloadSessionData()
        {
            try
            {
                lock (reloadLock)
                    UpdateSessionData();
            }
            catch (System.Exception ex)
            {
                // The reload runs in a discarded Task.Run, so a failure is logged here and
                // FetchingData is cleared and announced to the GUI.
                environment.Log.Error("Failed to load the session data.", ex, "IODataAnalyzer");
                fetchingData = false;
                NotifyPropertyChangedGUI("FetchingData");
            }
        }
    }
}
