using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Utils;
using Library.DataProxy.Model;
using System;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    /// <summary>
    /// Scrap record built like PreparedReworkDataItem, using the same tags 10 to 13, plus a
    /// UseUnitsPerCycle flag under tag 14.
    /// </summary>
    [Serializable()]
    [ProtoBuf.ProtoContract(UseProtoMembersOnly = true)]
    public class PreparedScrapDataItem : PreparedDateItem
    {
        #region Properties
        [ProtoBuf.ProtoMember(10)]
        public double Amount { get; set; }
        [ProtoBuf.ProtoMember(11)]

        public dynamic ProductionUnit { get; set; }
        [ProtoBuf.ProtoMember(12)]

        public dynamic Station { get; set; }
        [ProtoBuf.ProtoMember(13)]

        public dynamic WorkTime { get; set; }
        /// <summary>
        /// Scrap has this member and rework does not.
        /// </summary>
        [ProtoBuf.ProtoMember(14)]

        public bool UseUnitsPerCycle { get; set; }
        #endregion Properties
    }
}
