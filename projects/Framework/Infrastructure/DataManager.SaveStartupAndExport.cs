/*
 * Turns changes to in-memory proxy items (deletes, new items and batches of changes) into RSEntity
 * and ChangeBase records and passes them to the store. Sending is skipped whenever the
 * environment's DisableSave flag is set. When a pre-init load completes, it either reports the
 * failure with retry messages or initializes the client framework in a fixed order: environment,
 * message handlers, store events, Python engine, event threads, license and finally the
 * parent-process signal. ShutDown stops the event threads and disconnects the store. The whole
 * model can also be exported as a zip of XML files, with a WinForms progress window driven from
 * the exporting thread.
 */
using Common.Interfaces;
using DataRepositoryShared;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.UI;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Utils;
using Library.DataProxy.Helpers;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;

namespace ALNEVIO.RSProduction.Framework.Infrastructure
{
    public partial class DataManager
    {
        /// <summary>
        /// Returns false without side effects when the model does not hold the item. Otherwise it
        /// runs the optional OnDelete hook and queues a change whose entity is marked Disabled. It
        /// then flags the item disabled, removes it from the model and counts the deletion.
        /// </summary>
        public bool DeleteItem(IRSProxyItem item)
        {
            if (!_model.ContainsItem(item))
                return false;

            // The hook is found by reflection and called through dynamic, so only item types that
            // declare a public OnDelete take part. A throwing hook is logged and does not stop the
            // deletion.
            if (item.GetType().GetMethod("OnDelete") != null)
            {
                try
                {
                    ((dynamic)item).OnDelete();
                }
                catch (Exception e)
                {
                    _log.Error("Failed OnDelete with \"" + item.Caption + "\": \n" + e.ToString(), "DeleteItem");
                }
            }

            // The entity sent for a delete carries only identity, type, source and the Disabled
            // flag; FieldData is left empty, so no field values go with it.
            RSEntity entity = new RSEntity();
            entity.BaseTypeId = item.MetaEntity.BaseTypeID;
            entity.CreateDate = RSDateTime.Now;
            entity.Disabled = true;
            entity.EntityTypeId = item.EntityTypeID;
            entity.Id = item.ID;
            entity.Source = item.DataSource;
            entity.FieldData = new Dictionary<Guid, RSField>();

            ChangeBase change = new ChangeBase();
            change.ChangeDate = RSDateTime.Now;
            change.EntityInstanceID = item.ID;
            change.EntityTypeID = item.EntityTypeID;
            change.Id = Guid.NewGuid();
            change.NewEntity = entity;

            SendChangeToserver(change);

            item.Disabled = true;

            // Removal from the model is routed through the dispatcher helper instead of running on
            // the calling thread; the statistics update below follows it.
            _dispatcherHelper.InvokeSynchronized(() =>
            {
                _model.RemoveItemFromModel(item);
            }, 60000);
            _statistics.ItemDeleted();
            
            return true;
        }

        /// <summary>
        /// Saves items one by one in enumeration order; an exception from one item ends the loop
        /// and leaves the rest unsaved.
        /// </summary>
        public void Save(IEnumerable<IRSProxyItem> items)
        {
            foreach (var item in items)
            {
                Save(item);
            }
        }

        /// <summary>
        /// For each change, the matching item is looked up before the change is sent: first in the
        /// environment model, then among loaded compressed items. The change is always sent, but
        /// ItemSavedEvent is raised only when an item was found. The save statistic is also counted
        /// only then, and never for ClientStatistics entities.
        /// </summary>
        private void SaveChangeItems(IList<ChangeBase> changes)
        {
            foreach (var change in changes)
            {
                IRSProxyItem loadedBefore = _environment.Model.GetItem(change.EntityInstanceID);
                if (loadedBefore == null)
                {
                    // The null-conditional call leaves loadedBefore null when there is no
                    // packaging service.
                    loadedBefore = _model.DataPackagingService?.FindLoadedCompressedItem(change);
                }

                SendChangeToserver(change);

                if (loadedBefore != null)
                {
                    _eventDispatcher.RaiseEvent(new ItemSavedEvent() { Item = loadedBefore, Change = change });
                    if (loadedBefore.EntityTypeID != RSEntityTypes.ClientStatistics)
                        _statistics.ItemSaved();
                }
            }
        }

        /// <summary>
        /// Chooses between a removed event and a synced event for a change to a compressed item.
        /// The disabled state comes first from the compressed snapshot; only if that says not
        /// disabled is NewEntity.Disabled checked. For example, a snapshot of not disabled with
        /// NewEntity.Disabled true still raises ItemRemovedEvent.
        /// </summary>
        private void RaiseCompressedModelEvents(ChangeBase change, IRSProxyItem loadedBefore)
        {
            string remoteState;
            bool disabled;
            CompressedEntityChange.TryGetSnapshot(change, out remoteState, out disabled);
            if(!disabled && change.NewEntity != null)
            {
                disabled = change.NewEntity.Disabled;
            }
            
            // The item currently loaded is preferred; if the packaging service is absent or finds
            // nothing, the item found before the change is used.
            IRSProxyItem loadedNow = _model.DataPackagingService?.FindLoadedCompressedItem(change);
            if(loadedNow == null) { loadedNow = loadedBefore; }

            if (disabled)
            {
                _eventDispatcher.RaiseEvent(new ItemRemovedEvent() { Item = loadedNow ?? loadedBefore, Change = change });
                return;
            }
            
            //If remote item changed
            _eventDispatcher.RaiseEvent(new ItemSyncedEvent() { Item = loadedNow, Change = change });
        }

        /// <summary>
        /// Runs the optional OnSaveNew hook, logging any failure without stopping, and clears
        /// IsNew. It then adds the item to the model, updates its references on the dispatcher and
        /// finally sends the full field snapshot.
        /// </summary>
        private void SaveNewItem(IRSProxyItem item)
        {
            if (item.GetType().GetMethod("OnSaveNew") != null)
            {
                try
                {
                    ((dynamic)item).OnSaveNew();
                }
                catch (Exception e)
                {
                    _log.Error("Failed OnSaveNew with \"" + item.Caption + "\": \n" + e.ToString(), "SaveNewItem");
                }
            }

            // IsNew is cleared before the item enters the model.
            item.IsNew = false;

            _model.AddItem(item);

            _dispatcherHelper.InvokeSynchronized(() =>
            {
                UpdateReferences(item, false, false);
            }, 60000);
            
            

            // A failure while building or queuing the change is logged and swallowed, so the item
            // stays in the model even if nothing was sent.
            try
            {
                SendChanges(item);
            }
            catch (Exception e)
            {
                _log.Error("Failed OnCreate with \"" + item.Caption + "\": \n" + e.ToString(), "SaveNewItem");
            }
        }

        /// <summary>
        /// Builds a non-disabled entity holding one RSField for every column of the item's meta
        /// entity, keyed by the column key, and queues it as a new change.
        /// </summary>
        private void SendChanges(IRSProxyItem item)
        {
            RSEntity entity = new RSEntity();
            entity.BaseTypeId = item.MetaEntity.BaseTypeID;
            entity.CreateDate = RSDateTime.Now;
            entity.Disabled = false;
            entity.EntityTypeId = item.EntityTypeID;
            entity.Id = item.ID;
            entity.Source = item.DataSource;
            entity.FieldData = new Dictionary<Guid, RSField>();
            ChangeBase change = new ChangeBase();
            change.ChangeDate = RSDateTime.Now;
            change.EntityInstanceID = item.ID;
            change.EntityTypeID = item.EntityTypeID;
            change.Id = Guid.NewGuid();
            change.NewEntity = entity;

            foreach (var column in item.MetaEntity.Columns)
            {
                RSField field = new RSField();
                field.FieldDefinitionId = column.Key;

                // Non-calculated reference columns store a list of referenced item IDs. Calculated
                // columns still get a field, but with no DataValue.
                if (column.Value.IsReference && !column.Value.IsCalculated)
                {
                    var refValues = new List<Guid>();
                    if (column.Value.ManyReference)
                    {
                        // Both reference branches read the property named by the column caption
                        // after RemoveIllegalChars; a many-reference property must be an
                        // RSReferenceCollectionBase for this cast to succeed.
                        var refItems = (ALNEVIO.RSProduction.Framework.Data.Model.
                            RSReferenceCollectionBase)TypeHelper.GetProperty(item, column.Value.Caption.RemoveIllegalChars());
                        if (refItems != null)
                        {
                            // IDs keep the collection's order; a null collection, or a null single
                            // reference, leaves an empty list.
                            refValues = new List<Guid>(refItems.Select(x => x.ID).ToList());
                        }
                    }
                    else
                    {
                        var refItem = (IRSProxyItem)TypeHelper.GetProperty(item, column.Value.Caption.RemoveIllegalChars());
                        if (refItem != null)
                            refValues.Add(refItem.ID);
                    }
                    field.DataValue = refValues;
                }
                else if (!column.Value.IsCalculated)
                {
                    // Plain values are read the same way by caption and stored in their serialized
                    // form from the serialize helper.
                    var value = TypeHelper.GetProperty(item, column.Value.Caption.RemoveIllegalChars());
                    field.DataValue = _serializeHelper.SerializeObject(value);
                }

                // Add throws if two columns share a key, which aborts the whole send.
                entity.FieldData.Add(field.FieldDefinitionId, field);
            }
            
            SendChangeToserver(change);
            // Saves of ClientStatistics items are not counted in the new-item statistic.
            if (item.EntityTypeID != RSEntityTypes.ClientStatistics)
                _statistics.NewItemSaved();
        }

        /// <summary>
        /// All outgoing changes pass through here. With DisableSave set the change is dropped
        /// silently, while callers still update local state and statistics.
        /// </summary>
        private void SendChangeToserver(ChangeBase change)
        {
            if (!ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.DisableSave)
            {
                _store.AddNewChangeDataItem(change);
            }
        }

        /// <summary>
        /// On success, framework initialization runs only when the store's InitializeOnPreInit is
        /// set. On error, the error is logged, shown in a prompt and sent as an ErrorMessage tagged
        /// with the attempt number. A retry notice or a give-up message follows.
        /// </summary>
        private void LoadCallback(IEnumerable<IRSProxyItem> collection, Exception error)
        {
            if (error == null)
            {
                if(_store.InitializeOnPreInit)
                {
                    SendFrameworkInitializedmessage();
                }

                return;
            }

            _log.Information("Load completed error", "LoadCallback");
            _log.Information("Load, Error: " + error.ToString(), "LoadCallback");
            // sleepSeconds is used only in the text of the retry notice; no wait happens in this
            // method.
            var sleepSeconds = 30;

            _container.Resolve<IRSProductionApplication>().ShowMessagePrompt("Pre-init", error.Message);

            _dispatcherHelper.Invoke(() =>
            {
                _messenger.Send(new ErrorMessage() { Message = string.Format("Attempt {0} of 3: {1}", FailedLoadModelAttempts, error.ToString()),
                    Error = error
                });
            });

            // FailedLoadModelAttempts is not incremented here. With a value of 2 the message reads
            // "Attempt 2 of 3" and the retry notice follows. At 3 or more, the counter is reset to
            // 1 and FrameworkInitializeFailed is sent instead.
            if (FailedLoadModelAttempts < 3)
            {
                _dispatcherHelper.Invoke(() =>
                {
                    _messenger.Send(new ErrorMessage() { Message = string.Format("Attempting to download data again in {0} seconds...", sleepSeconds),
                    Error = error});
                });
            }
            else
            {
                FailedLoadModelAttempts = 1;

                var msg = new FrameworkInitializeFailed() {
                    Message = string.Format("3 consecutive fails while downloading data - taking a break from auto-retry."),
                    Error = error };
                
                _dispatcherHelper.Invoke(() =>
                {
                    _messenger.Send(msg);
                });
            }
        }

        /// <summary>
        /// The order matters: the application is initialized first, and memory is then compacted.
        /// The InfluxDB log target is given the log and environment, and the license is loaded.
        /// Only then are the initialized message and flag published, with the parent process
        /// signalled last.
        /// </summary>
        private void SendFrameworkInitializedmessage()
        {
            SendAndLogInformationMessage("Initializing after pre-init data loaded");
            InitializeApplicationAfterDataLoaded();
            SendAndLogInformationMessage("Client Framework initialized");

            //Do full GC pass to and do defragmentation of the LOH to minimize framework startup duration.
            _environment.GCCollectWithLargeObjectHeapDefragmentation();

            NLogInfluxDBTarget.Log = _log;
            NLogInfluxDBTarget.SetGSEnvironment(_environment);

            // A LicenseException only produces a warning, and any other exception is logged;
            // neither stops initialization.
            try
            {
                _environment.LicenseHandler.Load();
            }
            catch (System.ComponentModel.LicenseException) { _log.Warning("The installation does not have a valid license installed"); }
            catch(Exception e)
            {
                _log.UnhandledException(e);
            }


            // The message object is stored before the flag is set and the message is sent, so code
            // that checks the environment after receiving the message finds both in place.
            _environment.FrameworkInitializedMessage = new FrameworkInitialized() { Message = "Framework initialized." };
            _environment.FrameworkInitialized = true;
            _dispatcherHelper.Invoke(() => { _messenger.Send((FrameworkInitialized)_environment.FrameworkInitializedMessage); });
            
            NotifyParentProcess(); //If any parent process is monitoring us - give the good message
        }

        /// <summary>
        /// Takes the first startup parameter containing "FrameworkInitialized" and uses that whole
        /// string as the name of a named EventWaitHandle. If no such parameter or no such event
        /// exists, nothing happens; TryOpenExisting leaves the handle null when the event is
        /// missing.
        /// </summary>
        private static void NotifyParentProcess()
        {
            var evtHandleStr = Library.Utils.ParameterHolder.Parameters?.Where(x=>x.Contains("FrameworkInitialized")).FirstOrDefault();
            if (string.IsNullOrEmpty(evtHandleStr))
                return;

            EventWaitHandle evtHandle;
            EventWaitHandle.TryOpenExisting(evtHandleStr, out evtHandle);
            if (evtHandle != null)
            {
                evtHandle.Set();
            }
        }

        /// <summary>
        /// Messenger handlers and store event subscriptions are attached only here, after data has
        /// loaded, so saves, reloads and remote changes are not handled before initialization.
        /// </summary>
        private void InitializeApplicationAfterDataLoaded()
        {
            _environment.Initialize();
            _dispatcherHelper.Invoke(() => { _messenger.Send(new InformationMessage() { Message = "Environment initialized." }); });

            _messenger.Register<SaveModelMessage>(this, SaveModelMessageAction);
            _messenger.Register<SaveNewItemMessage>(this, SaveNewItemMessageAction);
            _messenger.Register<FrameworkReloadMessage>(this, FrameworkReloadMessageAction);
            _store.ChangeRecievedEvent += _store_ChangeRecievedEvent;
            _store.ConnectedEvent += _store_ConnectedEvent;
            _store.ConnectionLostEvent += _store_ConnectionLostEvent;
            _store.SettingsChangedEvent += _store_SettingsChangedEvent;
            _store.ServerTimeUpdateEvent += _store_ServerTimeUpdateEvent;
            _python.InitializePythonEngine();

            InitializeEventHandlers();
            
            _dispatcherHelper.Invoke(() => { _messenger.Send(new InformationMessage() { Message = "IOC and Events initialized." }); });
            _dispatcherHelper.Invoke(() => { _messenger.Send(new InformationMessage() { Message = "All done." }); });
        }

        private void _store_ServerTimeUpdateEvent(object sender, ServerTimeUpdateEventArgs e)
        {
            double oldValue = RSDateTime.SyncDifference;
            // SyncDifference is the server clock minus the local clock in seconds. For example,
            // server 12:00:05 against local 12:00:00 gives 5. The log line shows the new value and
            // how far it moved from the old one.
            RSDateTime.SyncDifference = (e.ServerTime - DateTime.Now).TotalSeconds;
            _log.Debug("Updated clock-syncronization to new value "
                + RSDateTime.SyncDifference + "s difference from old value = " + (RSDateTime.SyncDifference - oldValue)
                + " Number of corrections " + RSDateTime.NumberOfCorrections + " Last correction amount " + RSDateTime.LastCorrection + " Last correction done " + RSDateTime.LastCorrectionDate);
        }

        private void InitializeEventHandlers()
        {
            _eventDispatcher.StartEventThreads();
        }

        /// <summary>
        /// Sets ShuttingDown before stopping the event threads. It detaches the package, pre-init,
        /// post-init and model-reset handlers, then disconnects the store.
        /// </summary>
        public void ShutDown()
        {
            _environment.ShuttingDown = true;
            _eventDispatcher.StopEventThreads();

            _store.EntityPackageRecievedEvent -= _store_EntityPackageRecievedEvent;
            _store.PreInitLoadCompleteEvent -= _store_PreInitLoadCompleteEvent;
            _store.PostInitLoadCompleteEvent -= _store_PostInitLoadCompleteEvent;
            _store.DataModelResetEvent -= _store_DataModelResetEvent;
            _store.Disconnect();
        }

        /// <summary>
        /// Pairs a source item and the field definition that refers to an entity ID, held as
        /// DestinationEntityID.
        /// </summary>
        private class LostReference
        {
            public IRSProxyItem SourceEntity { get; set; }
            public RSMetaField FieldDefinition { get; set; }
            public Guid DestinationEntityID { get; set; }            
        }

        /// <summary>
        /// Shows a progress window and writes meta, users, definitions and one file per entity type
        /// into a fresh temp directory. It then zips that directory to filename and deletes the
        /// temp directory. Errors after the directory exists are logged and shown in the window
        /// instead of being thrown.
        /// </summary>
        public void ExportModelToFile(string filename, LocalDbMetaData meta)
        {
            // Starts as a no-op and is replaced inside the dispatcher call, so progress updates
            // only reach the window once it has been built.
            Action<string, int, string> updateForm = (text, progress, moreText)=> { };
            
            _dispatcherHelper.Invoke(() =>
            {
                var exportProgress = new System.Windows.Forms.Form();
                exportProgress.Text = "Local model export";
                // Closing is always cancelled, so the window cannot be closed by the user. It goes
                // away only through the Close button or the "DONE" update, both of which dispose
                // it.
                exportProgress.Closing += (sender, e) => { e.Cancel = true; };

                var flow = new System.Windows.Forms.FlowLayoutPanel();
                flow.AutoSize = true;
                flow.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
                exportProgress.Controls.Add(flow);

                var lblText = new System.Windows.Forms.Label();
                lblText.Text = "0/5 Preparing for export";
                lblText.Font = new Font("Calibri", 18);
                lblText.AutoSize = true;
                flow.Controls.Add(lblText);

                var progressBar = new System.Windows.Forms.ProgressBar();
                progressBar.Minimum = 0;
                progressBar.Maximum = 100;
                progressBar.Value = 0;
                progressBar.Height = 30;
                flow.Controls.Add(progressBar);

                var lblMoreText = new System.Windows.Forms.Label();
                lblMoreText.Text = "";
                lblMoreText.AutoSize = true;
                flow.Controls.Add(lblMoreText);

                var button = new System.Windows.Forms.Button();
                button.Text = "Close";
                button.Visible = false;
                button.Click += (a, b) => { exportProgress.Dispose(); };
                flow.Controls.Add(button);

                exportProgress.SetBounds(10, 10, 500, 300);
                exportProgress.Resize += (a, b) => { progressBar.Width = exportProgress.Width - 24; };
                // Shrinking the width by one pixel fires Resize once, which gives the progress bar
                // its first width: form width minus 24.
                exportProgress.Width -= 1;

                updateForm = (text, progress, moreText) =>
                {
                    _dispatcherHelper.Invoke(() =>
                    {
                        // "DONE" in moreText is a sentinel that disposes the window; the other
                        // arguments are ignored.
                        if (moreText == "DONE")
                        {
                            exportProgress.Dispose();
                            return;
                        }

                        lblText.Text = text;
                        // A negative progress value keeps the current bar position.
                        if (0 <= progress)
                        {
                            progressBar.Value = progress;
                        }

                        if (0 < moreText.Length)
                        {
                            lblMoreText.Text = moreText;
                            // Text wider than the window, such as an exception dump, widens the
                            // window and reveals the Close button, because the window cannot be
                            // closed otherwise.
                            if (exportProgress.Width < lblMoreText.Width)
                            {
                                exportProgress.Width = lblMoreText.Width + 12;
                                button.Visible = true;
                            }
                        }
                    });
                };

                exportProgress.Show();
            });

            IList<IRSProxyItem> items = _model.GetAllItems();

            string root = Path.GetTempPath();
            // A random name under the temp path gives each export its own working directory.
            string fileRoot = Path.GetRandomFileName();
            string dir = Path.Combine(root, fileRoot);

            DirectoryInfo tempDir;
            try
            {
                tempDir = Directory.CreateDirectory(dir);
            }
            catch (Exception e)
            {
                _environment.Log.UnhandledException(e);
                // Directory creation failures are logged and rethrown to the caller; the progress
                // window has not received any update at that point.
                throw e;
            }
            try
            {
                Dictionary<Guid, RSMetaEntity> metaEntities = _container.Resolve<DataManager>().EntityDefinitions;
                IList<IRSProxyItem> users = _model.GetItems(RSEntityTypes.RSUser, true);
                DataConverter converter = new DataConverter(metaEntities, _container.Resolve<ISerializeHelper>());
                updateForm("1/5 Converting data", 10, "");
                var boxed = converter.UnBoxItems(items);
                // Without caller-supplied metadata, a new record is created holding only the
                // current date.
                if (meta == null)
                {
                    meta = new LocalDbMetaData();
                    meta.CreateDate = RSDateTime.Now;
                }

                using (var stream = File.OpenWrite(Path.Combine(dir, "meta")))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(LocalDbMetaData));
                    ser.Serialize(stream, meta);
                    new StreamWriter(stream).Flush();
                }

                using (var stream = File.OpenWrite(Path.Combine(dir, "users")))
                {
                    SerializeEntities(stream, converter.UnBoxItems(users).Cast<Library.DataRepositoryShared.Xml.IXmlSerializable>().ToList(), "RSEntities");
                }

                updateForm("2/5 Exporting definitions", 20, "");
                using (var stream = File.OpenWrite(Path.Combine(dir, "definitions")))
                {
                    SerializeEntities(stream, metaEntities.Values.Cast<Library.DataRepositoryShared.Xml.IXmlSerializable>().ToList(), "RSMetaEntities");
                }

                // One file is written per entity type, named by the type ID. Progress maps onto 20
                // to 90 percent: with 4 types, after the second one progress is 0.5, which shows
                // "50%" and a bar value of 20 + 35 = 55.
                var remainingTypes = boxed.GroupBy(x => x.EntityTypeId);
                float count = remainingTypes.Count();
                float cur = 0;
                foreach (var list in remainingTypes)
                {
                    using (var stream = File.OpenWrite(Path.Combine(dir, list.Key.ToString())))
                    {
                        SerializeEntities(stream, list.Cast<Library.DataRepositoryShared.Xml.IXmlSerializable>().ToList(), "RSEntities");
                    }

                    cur++;
                    float progress = cur / count;
                    updateForm(string.Format("3/5 Exporting data: {0}%", Math.Round(progress * 100)), 20 + (int)(progress*70), "");
                }

                updateForm("4/5 Compressing", 90, "");
                // CreateFromDirectory throws if a file already exists at filename, which lands in
                // the catch below.
                ZipFile.CreateFromDirectory(dir, filename);
                tempDir.Delete(true);

                updateForm("5/5 Export done!", 100, "");
                // A one-second pause keeps "Export done!" visible before the window is closed.
                Thread.Sleep(1000);
                updateForm("", -1, "DONE");
            }
            catch (Exception e)
            {
                // The exception text goes into the detail label, which widens the window and shows
                // the Close button.
                _environment.Log.UnhandledException(e);
                updateForm("Export aborted, see log:", -1, e.ToString());
            }
            
        }

        /// <summary>
        /// Writes a root element carrying a FormatVersion attribute around XML produced in chunks
        /// of 5000 items. For 12000 items the chunks hold 5000, 5000 and 2000; after that,
        /// Skip(15000) yields nothing and the loop ends. An empty list gives only the opening and
        /// closing tags.
        /// </summary>
        private void SerializeEntities(Stream s, List<Library.DataRepositoryShared.Xml.IXmlSerializable> boxed, string rootElement, long version = 2)
        {
            Library.DataRepositoryShared.Xml.XmlSerializer ser = new Library.DataRepositoryShared.Xml.XmlSerializer();
            int increment = 5000;
            var part = boxed.Take(increment).ToList();
            var itemsWritten = 0;
            
            // The writer is flushed but not disposed, so the stream stays owned and closed by the
            // caller's using block.
            StreamWriter w = new StreamWriter(s);
            w.Write(string.Format("<{0} FormatVersion=\"{1}\">", rootElement, version));
            while (part.Count > 0)
            {
                var xml = ser.ToXml(part, version);
                w.Write(xml);
                itemsWritten += increment;
                part = boxed.Skip(itemsWritten).Take(increment).ToList();
            }
            w.Write(string.Format("</{0}>", rootElement));
            
            w.Flush();
        }
    }
}
