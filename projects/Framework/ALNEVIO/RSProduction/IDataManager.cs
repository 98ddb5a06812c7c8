using System;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;

namespace ALNEVIO.RSProduction
{
    /// <summary>
    /// The client's data manager (DataManager): the entity definitions it loaded and the proxy items
    /// it builds from entities, as the data model and views use them. It stands in this namespace
    /// because the server's Library.Data.IDataManager is imported beside Framework.Infrastructure.
    /// </summary>
    public interface IDataManager
    {
        Dictionary<Guid, RSMetaEntity> EntityDefinitions { get; }

        IRSProxyItem CreateEmptyInstance(Guid entityTypeID);

        IEnumerable<IRSProxyItem> CreateProxyInstances(IEnumerable<RSEntity> items);
    }
}
