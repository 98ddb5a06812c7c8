/*
 * Declares how proxy items are produced. A type cache is built from meta entities and exposes its
 * types, build state and build time. CreateInstance turns a stored entity into a proxy item.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;
using System.Collections.Generic;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;

namespace ALNEVIO.RSProduction.Framework.Data
{
    /// <summary>
    /// Common interface for RSSOne Data proxy items.
    /// </summary>
    public interface IRSItemDataProxy
    {
        void BuildTypeCache(List<RSMetaEntity> items);
        IRSProxyItem CreateInstance(RSEntity item);
        bool TypeCacheBuilt { get; }
        IList<Type> TypeCache { get; }
        DateTime TypeCacheBuildDate { get; }
    }
}
