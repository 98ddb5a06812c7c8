/*
 * Builds proxy items for entity types and prepares them for the data model. CreateEmptyInstance
 * converts a cloned type definition, has the type builder create a matching proxy, initializes it,
 * and marks it as new with a fresh ID and a data source that a save override can replace.
 * InitializeProxyInstances adds loaded proxies to the model and pairs each with its stored entity
 * and type definition. It then initializes each pair while reporting progress and logs the summed
 * error count.
 */
using DataRepositoryShared;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI;
using ALNEVIO.RSProduction.Utils.Time;
using Library.DataRepositoryShared;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Framework.Infrastructure
{
    public partial class DataManager
    {
        public IRSProxyItem CreateEmptyInstance(Guid entityTypeID)
        {
            // With no definitions loaded, no instance can be built, so callers get null instead of
            // an exception.
            if (_entityDefinitions.Count == 0)
            {
                return null;
            }
            var viewBuilder = new DataConverter(_entityDefinitions, _serializeHelper);
            // Conversion works on a clone of the stored definition, not on the stored object
            // itself.
            var dataEntity = viewBuilder.ConvertRSMetaItem(_entityDefinitions[entityTypeID].Clone());

            var instance = _typeBuilder.CreateInstance(dataEntity);

            if (instance == null)
            {
                throw new Exception("Unknown type");
            }

            // The definition is looked up by the type the instance reports, not by the requested
            // ID.
            var metaEntity = _entityDefinitions[instance.EntityTypeID];

            InitializeProxyInstance(instance, metaEntity, dataEntity, _serializeHelper, _dispatcherHelper);
            instance.ID = Guid.NewGuid();
            instance.DataSource = metaEntity.DataSource;

            // A save override whose entity type matches this definition sends new items to its
            // component. Dynamic access lets any model item be checked for these members at run
            // time.
            var save = _environment.Model.GetItems(RSEntityTypes.EntitySaveOverride, true).FirstOrDefault(x => ((dynamic)x).EntityType != null && ((dynamic)x).EntityType.ID == metaEntity.ID);

            if (save != null && ((dynamic)save).Component != null)
            {
                instance.DataSource = ((dynamic)save).Component.ID;
            }

            instance.IsNew = true;

            // Creating a client statistics item is not itself counted in the statistics.
            if (metaEntity.ID != RSEntityTypes.ClientStatistics)
            {
                _statistics.ItemCreated();
            }

            return instance;
        }


        private void InitializeProxyInstances(IEnumerable<IRSProxyItem> proxies, IEnumerable<RSEntity> entities)
        {
            _log.Debug("Add proxies to model",System.Reflection.MethodBase.GetCurrentMethod().Name);
            foreach (var proxy in proxies)
            {
                if (proxy != null)
                    _model.AddItem(proxy);
            }

            long errorCount = 0;
            var time = DateTime.Now;

            // Proxies without a matching entity or type definition stay in the model but are
            // neither initialized here nor added to the report model.
            var convertedItems = (from p in proxies.Where(x => x != null)
                                  join e in entities on p.ID equals e.Id
                                  join m in _entityDefinitions.Values on p.EntityTypeID equals m.ID
                                  select new { proxy = p, entity = e, metaEntity = m }).ToList();

            _log.Debug("Starting init each proxy item", System.Reflection.MethodBase.GetCurrentMethod().Name);
            ProgressMessenger progressMessenger = new ProgressMessenger(convertedItems.Count, "Initializing entities", _messenger);
            try
            {
                var counter = 0;

                foreach (var convertedItem in convertedItems)
                {
                    errorCount += InitializeProxyInstance(convertedItem.proxy, convertedItem.metaEntity, convertedItem.entity, _serializeHelper, _dispatcherHelper);

                    counter++;

                    progressMessenger.IncreaseProgress();
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop early, yet the report model still receives every
                // matched proxy.
                _log.UnhandledException(ex);
            }

            _model.ReportModel.AddItems(convertedItems.Select(a => a.proxy).ToList());

            // Any error raises the summary to a warning; otherwise it is only debug output.
            if (errorCount > 0)
            {
                _log.Warning(
                    "Total error during model initialization: " + errorCount + " total time elapsed: " + (DateTime.Now - time).FormatTimeSpan(true),
                    System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            else
            {
                _log.Debug(
                    "Total error during model initialization: " + errorCount + " total time elapsed: " + (DateTime.Now - time).FormatTimeSpan(true),
                    System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
    }
}
