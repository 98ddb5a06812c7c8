/*
 * Handles entity packages from the store's package event. While pre-initialisation is active, each
 * package's entities are counted, buffered in entityList, and reported as a progress fraction.
 * After that, each package becomes proxy instances on a background task. The proxies are
 * initialised, and every referenced item gets a link back to the new proxy. Packages run one at a
 * time, because each new package waits on the shared CurrentInit task before it starts.
 * UpdateReferences writes a proxy into the opposite end of each of its references, looking up that
 * end through the entity metadata.
 */
namespace ALNEVIO.RSProduction.Framework.Infrastructure
{
	using global::Library.DataProxy.Collections;
	using global::DataRepositoryShared.Data;
	using global::DataRepositoryShared.Syncronization;
	using ALNEVIO.RSProduction.Framework.Data;
	using ALNEVIO.RSProduction.Framework.Data.Model;
	using ALNEVIO.RSProduction.Framework.UI.Model;
	using ALNEVIO.RSProduction.Utils;
	using Microsoft.Practices.Unity;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Threading.Tasks;

	public partial class DataManager
    {
        /// <summary>
        /// Chooses between buffering and immediate proxy creation using PreInitIsActive. Both
        /// branches bump a counter on the current statistics item.
        /// </summary>
        private void _store_EntityPackageRecievedEvent(object sender, global::DataRepositoryShared.Syncronization.EntityPackageRecievedEventArgs e)
        {
            if (PreInitIsActive)
            {
                // Statistics is dynamic, so the counter property is bound at run time rather than
                // checked at compile time.
                dynamic statistics = _container.Resolve<IEnvironment>(new ResolverOverride[0]).Statistics.CurrentItem;
                statistics.PreInitPackageCount++;
                // PacketNumber is zero-based, so one is added before dividing. For example, packet
                // 2 of 4 reports (2 + 1) / 4 = 0.75.
                PreInitProgress.SetProgress(((double) (e.PacketNumber + 1f)) / e.NoOfPackets);
                // During pre-init the entities are only collected here. No proxies are built for
                // them on this path.
                entityList.AddItems(e.RecievedEntities);
            }
            else
            {
                dynamic statistics = _container.Resolve<IEnvironment>(new ResolverOverride[0]).Statistics.CurrentItem;
                statistics.PostInitPackageCount++;
                // After pre-init, the package goes straight into proxy creation, ordered behind
                // any package still being processed.
                InitializeInstancePackageAsync(e.RecievedEntities, e.PacketNumber, e.NoOfPackets);
            }
        }
        /// <summary>
        /// Blocks the calling thread until the previous package's task has finished, then starts
        /// the next one. Packages are therefore initialised in arrival order, never two at once.
        /// </summary>
        private void InitializeInstancePackageAsync(List<RSEntity> list, long packageNumber, long numberOfPackages)
        {
			if (CurrentInit != null)
			{
				CurrentInit.Wait();
			}

			// Returns as soon as the task is scheduled. Exceptions inside it are caught and logged
			// by InitializeInstancePackage, so callers see nothing.
			CurrentInit = Task.Factory.StartNew(() =>
        	{
            	this.InitializeInstancePackage(list, packageNumber, numberOfPackages);
        	});
        }
        /// <summary>
        /// Builds proxies for one package, initialises them, links their references, and then
        /// reports progress. The two try blocks are separate, so the progress message still goes
        /// out when proxy creation or linking throws.
        /// </summary>
        private void InitializeInstancePackage(List<RSEntity> list, long packageNumber, long numberOfPackages)
        {
			IEnumerable<IRSProxyItem> proxyItems = new List<IRSProxyItem>();
            try
            {
                // Entities that fail to convert are dropped, so proxyItems can be shorter than
                // list.
                proxyItems = this.CreateProxyInstances(list);
                this.InitializeProxyInstances(proxyItems, list);
                foreach (IRSProxyItem item in proxyItems)
                {
                    // initializing = true makes UpdateReferences use PrimitiveAdd or the
                    // underscore backing fields. ignoreManyReference = false walks every
                    // uncalculated reference, not just single ones.
                    this.UpdateReferences(item, true, false);
                }
            }
            catch (Exception exception)
            {
                this._log.UnhandledException(exception, "InitializeInstancePackage");
            }
            try
            {
                // The lookup key carries its own Swedish and English fallback texts after the
                // colon, separated by pipes.
                string loadingText = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.GetLanguageString("SYSTEM_POSTINIT_LOAD:sv-SE|Laddar in datapaket|en-EN|Loading datapackage", false);
                double progressPercent = 100.0;
                // With a package count of zero, no division is done and the progress stays at 100.
                if (numberOfPackages > 0L)
                {
                    // Converts the zero-based package number into a whole percentage. For example,
                    // package 0 of 3 gives 100 * 1 / 3 = 33.33, which rounds to 33.
                    progressPercent = Math.Round((double)((100.0 * (packageNumber + 1)) / numberOfPackages));
                }
                string text = string.Format("{0}: {1}%", loadingText, progressPercent);
                // Shows the localised text to the user. The log line below repeats the same
                // percentage with a fixed English label.
                this.SendInformationMessage(text);
                text = string.Format("{0}: {1}%", "Progress", progressPercent);
                this._log.Information(text, "InitializeInstancePackage");
            }
            catch (Exception exception2)
            {
                this._log.UnhandledException(exception2, "InitializeInstancePackage");
            }
        }
        /// <summary>
        /// For each reference the proxy holds, finds the matching endpoint field on the referenced
        /// type. It then adds the proxy to that member on the referenced item or items, keeping
        /// both sides of the relation linked. Proxies that are not yet initialised are skipped
        /// entirely.
        /// </summary>
        private void UpdateReferences(IRSProxyItem proxy, bool initializing = true, bool ignoreManyReference = false)
        {
            if (proxy.Initialized)
            {
                // When ignoreManyReference is true, only single references are walked (the else
                // branch below). The call in this file always passes false.
                if (!ignoreManyReference)
                {
                    foreach (RSReferenceInfo info in proxy.GetUncalculatedReferences())
                    {
                        try
                        {
                            // References already marked as calculated are left untouched.
                            if (info.IsCalculated)
                            {
                                continue;
                            }
                            // Both the target type's metadata and the referencing field on the
                            // proxy's own type must exist. Otherwise the endpoint lookup below
                            // would fail.
                            if (!proxy.MetaEntities.ContainsKey(info.ReferenceDataType) || !proxy.MetaEntity.Columns.ContainsKey(info.FieldID))
                            {
                                // The key joins the target type and the proxy's entity type. Each
                                // such pair is warned about only once for as long as messageCache
                                // holds it.
                                string key = info.ReferenceDataType.ToString() + proxy.EntityTypeID.ToString();
                                if (!this.messageCache.ContainsKey(key))
                                {
                                    this._log.Warning(string.Format("Trying to set reference that do not exist, can't find {0} in entity definitions. EntityTypeID {1}, ReferenceID {2}", info.ReferenceDataType, proxy.EntityTypeID, info.FieldID), "UpdateReferences");
                                    this.messageCache.Add(key, true);
                                }
                                continue;
                            }
                            // Two-step lookup. FieldID gives the column on the proxy's own type,
                            // and that column's ReferenceEndpointID gives the column on the
                            // referenced type.
                            RSMetaField endpointField = proxy.MetaEntities[info.ReferenceDataType].Columns[proxy.MetaEntity.Columns[info.FieldID].ReferenceEndpointID];
                            // The member on the referenced proxy is addressed by the endpoint
                            // caption with illegal characters removed.
                            string memberName = TypeHelper.RemoveIllegalChars(endpointField.Caption);
                            if (info.IsManyReference)
                            {
                                if (info.Items != null)
                                {
                                    // Many-to-many relation: the proxy is added to each referenced
                                    // item's reference collection.
                                    if (endpointField.ManyReference)
                                    {
                                        UniqueObservableCollection <IRSProxyItem> items =
                                            info.Items;

                                        foreach (IRSProxyItem item in items)
                                        {
                                            try
                                            {
                                                RSReferenceCollectionBase property =
                                                    item.GetProperty<RSReferenceCollectionBase>(memberName);

                                                // Items that have no such collection are skipped
                                                // without a log entry.
                                                if (property != null)
                                                {
                                                    // The flag chooses PrimitiveAdd while initialising
                                                    // and InternalAdd otherwise.
                                                    if (initializing)
                                                        property
                                                            .PrimitiveAdd(proxy);
                                                    else
                                                    {
                                                        property.InternalAdd(proxy);
                                                    }
                                                }
                                            }
                                            catch (Exception exception)
                                            {
                                                // A failure on one item is logged and the remaining
                                                // items are still processed.
                                                this._log.UnhandledException(exception, "UpdateReferences");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The endpoint holds a single reference, so each
                                        // referenced item is pointed back at this proxy.
                                        UniqueObservableCollection<IRSProxyItem> items =
                                            info.Items;

                                        foreach (IRSProxyItem item in items)
                                        {
                                            try
                                            {
                                                // While initialising, the underscore-prefixed
                                                // backing field is written directly. Otherwise the
                                                // value goes through the property setter.
                                                if (initializing)
                                                    item.SetField("_" + memberName, proxy);
                                                else
                                                    item.SetProperty(memberName, proxy);
                                            }
                                            catch (Exception exception2)
                                            {
                                                this._log.UnhandledException(exception2, "UpdateReferences");
                                            }
                                        }
                                    }
                                }
                            }
                            else if (info.Item != null && !info.IsCalculated)
                            {
                                try
                                {
                                    // A single reference from the proxy: the referenced item
                                    // either collects the proxy or points back at it, depending on
                                    // the endpoint.
                                    if (endpointField.ManyReference)
                                    {
                                        RSReferenceCollectionBase referenceCollection = info.Item.GetProperty<RSReferenceCollectionBase>(memberName);
                                        if (referenceCollection != null)
                                        {
                                            if (initializing)
                                                referenceCollection.PrimitiveAdd(proxy);
                                            else
                                            {
                                                referenceCollection.InternalAdd(proxy);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Unlike the many-reference branch, this path always
                                        // writes the backing field, whatever the initializing flag
                                        // says.
                                        info.Item.SetField("_" + memberName, proxy);
                                    }
                                }
                                catch (Exception exception3)
                                {
                                    this._log.UnhandledException(exception3, "UpdateReferences");
                                }
                            }
                        }
                        catch (Exception exception4)
                        {
                            // The per-reference catch keeps one bad reference from stopping the
                            // rest of the loop.
                            this._log.UnhandledException(exception4, "UpdateReferences");
                        }
                    }
                }
                else
                {
                    // Same linking as above, restricted to single references. This warning is not
                    // de-duplicated through messageCache, so it repeats on every call.
                    foreach (RSReferenceInfo info2 in proxy.GetUncalculatedSingleReferences())
                    {
                        try
                        {
                            if (info2.IsCalculated)
                            {
                                continue;
                            }
                            if (!proxy.MetaEntities.ContainsKey(info2.ReferenceDataType) || !proxy.MetaEntity.Columns.ContainsKey(info2.FieldID))
                            {
                                this._log.Warning(string.Format("Trying to set reference that do not exist, can't find {0} in entity definitions.", info2.ReferenceDataType), "UpdateReferences");
                            }
                            else
                            {
                                // Same two-step metadata lookup as in the many-reference path.
                                RSMetaField endpointField = proxy.MetaEntities[info2.ReferenceDataType].Columns[proxy.MetaEntity.Columns[info2.FieldID].ReferenceEndpointID];
                                string memberName = TypeHelper.RemoveIllegalChars(endpointField.Caption);
                                if (info2.Item != null && !info2.IsCalculated)
                                {
                                    try
                                    {
                                        // When the endpoint is a collection, the proxy is added to
                                        // it. When it is single, the underscore-prefixed backing
                                        // field is set.
                                        if (endpointField.ManyReference)
                                        {
                                            RSReferenceCollectionBase referenceCollection = info2.Item.GetProperty<RSReferenceCollectionBase>(memberName);
                                            if (referenceCollection != null)
                                            {
                                                if (initializing)
                                                    referenceCollection.PrimitiveAdd(proxy);
                                                else
                                                {
                                                    referenceCollection.InternalAdd(proxy);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            info2.Item.SetField("_" + memberName, proxy);
                                        }
                                    }
                                    catch (Exception exception5)
                                    {
                                        this._log.UnhandledException(exception5, "UpdateReferences");
                                    }
                                }
                            }
                        }
                        catch (Exception exception6)
                        {
                            this._log.UnhandledException(exception6, "UpdateReferences");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Asks the type builder for one proxy per entity and keeps them in input order. Null
        /// results and entities that throw are left out, the latter after logging, so the result
        /// may be shorter than the input. Empty input gives an empty list.
        /// </summary>
        public IEnumerable<IRSProxyItem> CreateProxyInstances(IEnumerable<RSEntity> items)
        {
            List<IRSProxyItem> list = new List<IRSProxyItem>();
            foreach (RSEntity entity in items)
            {
                try
                {
                    IRSProxyItem item = this._typeBuilder.CreateInstance(entity);
                    if (item != null)
                    {
                        list.Add(item);
                    }
                }
                catch (Exception exception)
                {
                    this._log.UnhandledException(exception, "CreateProxyInstances");
                }
            }
            return list;
        }
    }
}
