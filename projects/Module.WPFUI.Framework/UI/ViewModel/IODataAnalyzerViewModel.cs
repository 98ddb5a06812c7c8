/*
 * Backs a view that steps through the sample intervals (sessions) of a selected IO interface,
 * tracked in dynamically typed fields. NextSessionAvailable and PreviousSessionAvailable query
 * GetNextSession and GetPreviousSession on every read.
 */
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Threading;

using Microsoft.Practices.Unity;

using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

using GalaSoft.MvvmLight.CommandWpf;


namespace Module.WPFUI.Framework.UI.ViewModel
{
    public partial class IODataAnalyzerViewModel : ViewModelBase
    {
        IUnityContainer container;
        IEnvironment environment;

        dynamic selectedIOInterface;
        dynamic selectedIOInput;

        public ICommand SetIOInterfaceInputCommand { get; set; }
        public ICommand StartSessionCommand { get; set; }

        public ICommand NextSessionCommand { get; set; }
        public ICommand PreviousSessionCommand { get; set; }

        bool fetchingData = false;
        double lastValue = 0.0;

        /// <summary>
        /// Nothing is cached, so each read re-runs the interval query.
        /// </summary>
        public bool NextSessionAvailable
        {
            get
            {
                return GetNextSession() != null;
            }
        }

        public bool PreviousSessionAvailable
        {
            get
            {
                return GetPreviousSession() != null;
            }
        }

        bool currentState = false;
        int currentStateCount = 0;

        dynamic currentSession;

        /// <summary>
        /// With no current session it returns the interval with the latest IntervalStart; otherwise
        /// the earliest one starting strictly after the current session, e.g. starts 1, 3, 5 with
        /// current 3 gives 5, and with current 5 gives null.
        /// </summary>
        dynamic GetNextSession()
        {
            if (SelectedIOInput != null)
            {
                if (CurrentSession == null)
                {
                    // The cast gives LINQ a typed source, while each ordering key is read
                    // dynamically.
                    return ((RSReferenceCollectionBase)selectedIOInterface.DataSampleIntervals).
                        OrderByDescending(x => ((dynamic)x).IntervalStart).FirstOrDefault();
                }
                else
                {
                    return ((RSReferenceCollectionBase)selectedIOInterface.DataSampleIntervals).
                        OrderBy(x => ((dynamic)x).IntervalStart).FirstOrDefault(x => ((dynamic)x).IntervalStart > CurrentSession.IntervalStart);
                }
            }

            // No selected input means no next session, so NextSessionAvailable reports false.
            return null;
        }
    }
}
