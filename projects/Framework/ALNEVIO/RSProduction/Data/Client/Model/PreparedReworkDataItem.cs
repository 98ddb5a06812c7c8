/*
 * Rework record that extends PreparedDateItem with an amount and runtime-typed references to its
 * production unit, station and work time. Because of UseProtoMembersOnly, only members with a
 * ProtoMember tag are serialized.
 */
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Utils;
using Library.DataProxy.Model;
using System;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    [Serializable()]
    [ProtoBuf.ProtoContract(UseProtoMembersOnly = true)]
    public class PreparedReworkDataItem : PreparedDateItem
    {
        #region Properties
        [ProtoBuf.ProtoMember(10)]
        public double Amount { get; set; }
        /// <summary>
        /// These members are typed dynamic, so member access on them is bound at runtime.
        /// </summary>
        [ProtoBuf.ProtoMember(11)]
        public dynamic ProductionUnit { get; set; }
        [ProtoBuf.ProtoMember(12)]
        public dynamic Station { get; set; }
        [ProtoBuf.ProtoMember(13)]
        public dynamic WorkTime { get; set; }
        #endregion Properties
    }
}
