/*
 * Times a lap of UI page visits. Each page is opened by sending a navigation message through the
 * dispatcher, and the running thread blocks on one shared AutoResetEvent until the page calls
 * PageDoneCallback. RunLap first recurses into sub-laps, then opens each page of the lap LapRuns
 * times unless one throws, saving a timing record per visit and one record for the lap. Start
 * wraps a run plus a final navigation in a Task it returns unstarted, so the caller must start it.
 * Model saves also go through the dispatcher.
 */
using System;
using System.Threading.Tasks;
using ALNEVIO.RSProduction.Framework.UI.Model;
using System.Windows;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Scripting;
using System.Threading;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Utils;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace ALNEVIO.RSProduction.Framework.UI.UIHelpers
{
	public class BaseLaptime : ILaptime
	{
        #region fields
        private IUnityContainer _container;
        private IEnvironment _environment;
        private IMessenger _messenger;
        private IDispatcherHelper _dispatch;
        private IPythonHost _python;
        /// <summary>
        /// Model type ids: lap records are created from LAPTIME_GUID and per-page records from
        /// RSLAPPAGETIME; LAPTIME_PAGE is fetched with GetItem and opened after a run.
        /// </summary>
        private static Guid LAPTIME_GUID = new Guid("12234fd8-07a6-44df-8185-baed7c6713a6");
        private static Guid LAPTIME_PAGE = new Guid("9690534b-3748-4f36-a64b-f1d2ebcf327f");
        private static Guid RSLAPPAGETIME = new Guid("24743666-f732-428f-8b65-c17ab9d9365e");
        /// <summary>
        /// Shared by both OpenPage overloads; auto-reset, so each Set releases exactly one WaitOne.
        /// </summary>
        private readonly AutoResetEvent waitHandle = new AutoResetEvent(false);
        #endregion

        #region Constructor and entry function
        [DataContractAttribute]
        public class PageLapPerformance
        {
            [DataMemberAttribute]
            public string pageName { get; set; }
            [DataMemberAttribute]
            public long lapRun { get; set; }
            [DataMemberAttribute]
            public int timeMs { get; set; }
        }

        public BaseLaptime(IUnityContainer container)
		{
			_container = container;
			_environment = container.Resolve<IEnvironment>();
			_messenger = container.Resolve<IMessenger>();
            _dispatch = container.Resolve<IDispatcherHelper>();
            _python = container.Resolve<IPythonHost>();


        }

        public Task Start(dynamic lap)
        {
            // Built with new Task rather than Task.Run, so nothing runs until the caller starts
            // it.
            Task t = new Task(() =>
            {
                RunLap(lap);
                OpenPage((object)_environment.Model.GetItem(LAPTIME_PAGE));
            });
            return t;
        }
        #endregion

        #region Laptime Module functions
        public bool RunLap(dynamic lap)
        {

            dynamic laptime = _environment.Model.CreateNew(LAPTIME_GUID);
            laptime.IntervalStart = DateTime.Now;
            laptime.Lap = lap;
            laptime.Successful = false;
            laptime.User = _environment.CurrentUser;
            laptime.ClientVersion = TypeHelper.GetAssemblyVersion();

            // Sub-laps run before this lap's pages; the first failing one stops the remaining
            // sub-laps, yet this lap's pages still run and the lap is then saved as unsuccessful.
            bool subLapsSuccessful = true;
            foreach (dynamic subLap in lap.Laps)
            {
               laptime.Successful =  RunLap(subLap);
                subLapsSuccessful = laptime.Successful;
                if (!subLapsSuccessful) break;
            }

            try
            {
                // lapRun is zero-based and becomes ExecutedOrder, so LapRuns of 3 gives each page
                // records with 0, 1 and 2.
                for (int lapRun = 0; lapRun < lap.LapRuns; lapRun++)
                {
                    foreach (dynamic page in lap.Pages)
                    {
                        dynamic pageLaptime = OpenPage(page, lapRun);
                        pageLaptime.Laptime = laptime;
                    }
                }
                laptime.Successful = subLapsSuccessful;
            }
            catch(Exception)
            {
                laptime.Successful = false;
                // Sets the event left over from an interrupted wait; the Reset at the start of
                // each OpenPage clears it again before the next navigation.
                waitHandle.Set();
            }


            // The lap is saved on success and failure alike, with IntervalEnd set either way.
            laptime.IntervalEnd = DateTime.Now;
            //save laptime object in model
            _dispatch.Invoke(() =>
            {
                _environment.Model.Save(laptime);
            });
            
            return laptime.Successful;
        }

        public void Stop(Object lap)
        {
            throw new NotImplementedException();
        }

        public void PageDoneCallback()
        {
            waitHandle.Set();
        }

        public void OpenPage(dynamic page)
        {
            // Reset first so a stale Set cannot let WaitOne return before this page has reported
            // back.
            waitHandle.Reset();
            LaptimeNavigateMessage menuMessage = new LaptimeNavigateMessage();
            menuMessage.Destination = page;
            menuMessage.callBack = PageDoneCallback;
            _dispatch.Invoke(() =>
            {
                _messenger.Send<NavigateMessage>(menuMessage);
            });
            // Blocks until the page invokes PageDoneCallback; with no callback this call never
            // returns.
            waitHandle.WaitOne();
        }

        public dynamic OpenPage(dynamic page, int lapRun)
        {
            DateTime startTime = DateTime.Now;
            waitHandle.Reset();
            LaptimeNavigateMessage menuMessage = new LaptimeNavigateMessage();
            // This overload navigates by page.ID, while the other passes the page object itself as
            // Destination.
            menuMessage.Destination = page.ID;
            menuMessage.callBack = PageDoneCallback;

            _dispatch.Invoke(() =>
            {
                _messenger.Send<NavigateMessage>(menuMessage);
            });
            waitHandle.WaitOne();
            DateTime endTime = DateTime.Now;


            dynamic pageLaptime = _environment.Model.CreateNew(RSLAPPAGETIME);

            // Measures from before navigation to the callback, truncated to whole milliseconds:
            // start 10:00:00.000 and end 10:00:01.2507 give 1250.
            pageLaptime.Duration = (int)(endTime - startTime).TotalMilliseconds;
            pageLaptime.ExecutedOrder = lapRun;
            pageLaptime.EntityReference = page;

            _dispatch.Invoke(() =>
            {
                _environment.Model.Save(pageLaptime);
            });

            return pageLaptime;
        }
        #endregion
    }
}
