// Names the interfaces of the data model use, held here only until their own 030 files
// (Library/DataProxy/Model/DataPackagingService*.cs, IReportModelCache.cs,
// ALNEVIO/RSProduction/Data/Client/Model/RSOEEDataItem*.cs, RSStopItem*.cs) leave the pending list;
// delete this file then.
namespace Library.DataProxy.Model
{
    public partial class DataPackagingService { }
    public partial interface IReportModelCache
    {
        object GetItem(System.Guid type, System.Guid id);
    }
}
namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class RSOEEDataItem { }
    public partial class RSStopItem { }
}
