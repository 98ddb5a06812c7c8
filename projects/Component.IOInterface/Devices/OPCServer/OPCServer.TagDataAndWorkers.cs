/*
 * Reads the current OPC server's tag folders, stores them as JSON on the server record and saves
 * it, writing a one-folder placeholder if that fails. A background worker runs queued actions one
 * at a time from a shared thread-safe list, and an input reader wraps one OPC input together with
 * its read-timing fields.
 */
using System;
using ALNEVIO.RSProduction.Data.Client.Model;
using Module.IOInterface.Code;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Threading;
using ALNEVIO.RSProduction.Utils.JSON;
using Opc;
using Library.DataRepositoryShared.Syncronization;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class OPCServer   : IIOUnit
    {
		#region Variable Definitions



        public void GenerateOPCTagData()
		{
            // The body runs when no tags are stored or when tagsGenerated is already set; since it
            // sets the flag first, every later call reads and saves the tags again.
            if (CurrentOPCServer.OPCTags == "" || tagsGenerated)
            {   
                tagsGenerated = true;
                try
                {
                    List<OPCTagFolder> tagFolders = GetOPCTagFolders();
                    CurrentOPCServer.OPCTags = JsonService.SerializeToJSON(tagFolders);
			        _environment.Model.Save(CurrentOPCServer);
                }
                catch (Exception ex)
                {
                    _environment.Log.UnhandledException(ex, "OPCServer Tag generation");
                    // The placeholder folder leaves a readable message in OPCTags instead of an
                    // empty value.
                    List<OPCTagFolder> tagFolders = new List<OPCTagFolder>();
                    tagFolders.Add(new OPCTagFolder { Name = "Could not get OPCTags" });
					CurrentOPCServer.OPCTags = ALNEVIO.RSProduction.Utils.JSON.JsonService.SerializeToJSON(tagFolders);
					_environment.Model.Save(CurrentOPCServer);
				}
            }
		}
		#endregion
		public bool IsDisposable => false;
		private class ActionListWorker
        {
            private Task _workerTask;
            ThreadsafeGenericList<Action> _actionList;
            public bool CancelExecution = false;
            public ActionListWorker(ThreadsafeGenericList<Action> ActionList)
            {
                _actionList = ActionList;
                // The task starts in the constructor, so the list is drained as soon as the worker
                // exists.
                _workerTask = Task.Factory.StartNew(()=>DoWorkOnList());
            }

            private void DoWorkOnList()
            {
                // Each pass removes at most one action, so with the 100 ms sleep the worker runs
                // roughly ten actions per second at most; a null result is skipped.
                while(!CancelExecution)
                {
                    var action = _actionList.GetAndRemoveFirstItem();
                    action?.Invoke();
                    Thread.Sleep(100);
                }
            }
		}

		private partial class InputReader
		{
			public dynamic OPCInput { get; set; }
			OPCServer _instance;
			public bool CancelExecution = false;

			/// <summary>
			/// Set when the reader is created, so it starts out as the creation time.
			/// </summary>
			public DateTime LastRealReadDate = RSDateTime.Now;
			public double LastReadTime = 0;
			public int NumberOfReads = 0;
            public bool LateRead = false;
            public int RefreshTime = 0;
            public double MeanReadTime = 0;
            public bool PendingRead = false;
            public bool LastReadError = false;
            public DateTime LastEventDate = default(DateTime);

            public InputReader(OPCServer serverInstance, object input, ThreadsafeGenericList<Action> ActionList)
			{
				_instance = serverInstance;
				OPCInput = input;
			}
		}
	}
}
