/*
 * Two periodic passes over the repository. The save pass takes a bounded batch from the queued new
 * entities and field changes and writes it with one SaveChanges call. If that call throws, it
 * retries item by item so one bad record does not block the rest. The update pass asks each data
 * manager for changed items, merges them with UpdateDataModel and records diagnostics for each
 * manager. The save pass stamps _saveThreadLastRun; the update pass clears _firstUpdateRun after
 * its first complete pass.
 */
using DataRepositoryShared.Data;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Model;
using ALNEVIO.RSProduction.Framework.UI;
using Library.Data.Classes.System;
using Library.DataProxy;
using Library.DataProxy.Helpers;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using System.Windows.Forms;

namespace Library.Data
{
    public partial class Datarepository : IDataRepository
    {
        public void SaveWorkerThread()
        {
            _log.Debug("Save thread alive", nameof(SaveWorkerThread));
            // Queue sizes are published before the batch is taken, so they include items this run
            // may save.
            PendingNewEntitiesCount = this._rsentitiesToSaveList.Count();
            PendingFieldChangesCount = this._rsfieldsToSaveList.Count();
            var newRSEntities = _rsentitiesToSaveList.getAllEntries().Take(FieldsToSaveInSaveThread).ToList();
            var newRSFields = _rsfieldsToSaveList.getAllEntries().ToList();
            if (newRSEntities.Count > 0)
            {
                // Fields are trimmed to those of the taken entities only when they exceed the
                // batch limit. With a limit of 100, 5 entities and 150 fields, only the fields of
                // those 5 remain; with 80 fields, all 80 are saved alongside the entities.
                if (newRSFields.Count > FieldsToSaveInSaveThread)
                {
                    //only keep Fields belonging to a new Entity
                    newRSFields = newRSFields.Join(newRSEntities, (fields)=> fields.EntityId, (entity)=>entity.Id, (fields, entity)=>fields).ToList();
                }
            }
            else
            {
                // With no new entities, the field batch alone is capped at
                // FieldsToSaveInSaveThread.
                newRSFields = newRSFields.Take(FieldsToSaveInSaveThread).ToList();
            }
            if (newRSEntities.Count + newRSFields.Count > 0)
            {
                //try save

                try
                {
                    SaveChanges(newRSEntities, newRSFields);
                }
                catch (Exception exception)
                {
                    _log.Error("Error in SaveWorkerThread while trying to save fields one by one:", exception, nameof(SaveWorkerThread));

                    // Fields owned by a batch entity are retried together with that entity. The
                    // others are saved one at a time as plain changes.
                    var rsFieldstoRetry = newRSFields.Where(x => newRSEntities.Select(y => y.Id).Contains(x.EntityId))
                        .ToList();

                    var rsFieldsToSaveAsChanges = newRSFields.Except(rsFieldstoRetry).ToList();

                    foreach (var entity in newRSEntities)
                    {
                        // Each entity has its own try, so a failure is logged and the loop moves
                        // on to the next entity.
                        try
                        {
                            SaveChanges(new List<EntityData> { entity },
                                rsFieldstoRetry.Where(x => x.EntityId == entity.Id).ToList());
                        }
                        catch (Exception ex)
                        {
                            _log.Error("Error in SaveWorkerThread while trying to save a new entity:", ex, nameof(SaveWorkerThread));
                        }

                    }

                    foreach (var rsfield in rsFieldsToSaveAsChanges)
                    {
                        try
                        {
                            SaveChanges(new List<EntityData>(), new List<FieldData> { rsfield });
                        }
                        catch (Exception ex)
                        {
                            _log.Error("Error in SaveWorkerThread while trying to save a change:", ex, nameof(SaveWorkerThread));
                        }
                    }
                }
            }

            // Stamped whether or not saving succeeded, and also when nothing was pending.
            _saveThreadLastRun = RSDateTime.Now;

        }

        public void UpdateWorkerThread()
        {

            // The whole pass is skipped when this call returns false.
            if (UpdateDiagnosticData())
            {


                var converter = new DataConverter(DataModel.EmptyTypes, new SerializeHelper());

                foreach (var dataManger in _dataManagers)
                {
                    var error = false;
                    Exception exception = null;
                    long count = 0;
                    var start = RSDateTime.Now;
                    // A failure here is recorded and passed on to the diagnostics call below
                    // rather than ending the loop.
                    try
                    {
                        var data = dataManger.GetChangedDataItems(new List<RSEntity>());
                        count = data.Count();
                        if (data.Count > 0)
                        {
                            UpdateDataModel(dataManger.ComponentId, data);
                        }
                    }
                    catch (Exception e)
                    {
                        error = true;
                        exception = e;


                        _log.Error("Error in UpdateWorkerThread x02:", e, nameof(UpdateWorkerThread));
                    }

                    // Kept in its own try so a diagnostics failure cannot stop the remaining
                    // managers from being polled.
                    try
                    {
                        UpdateDiagnosticData(dataManger, start, error, exception, count);
                    }
                    catch (Exception e)
                    {
                        _log.Error("Error in UpdateWorkerThread x01:", e, nameof(UpdateWorkerThread));
                    }


                }
                _log.Debug("Update thread alive", nameof(UpdateWorkerThread));
                _firstUpdateRun = false;
            }
        }



    }
}
