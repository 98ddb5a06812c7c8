/*
 * Extends the proxy item into a data-contract system event that carries a settable handled flag.
 */
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using System;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    [System.Runtime.Serialization.DataContract]
    public class RSEventProxyItem : RSProxyItem, IRSEventProxyItem, ISystemEvent
    {
        #region public Properties

        /// <summary>
        /// This has no DataMember attribute, so DataContractSerializer leaves Handled out when it
        /// serializes this type.
        /// </summary>
        public Boolean Handled { get; set; }

        #endregion public Properties

    }
}
