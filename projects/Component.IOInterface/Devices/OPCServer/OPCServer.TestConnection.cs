/*
 * Claims the first free OPC server item of this unit's server type that the current user runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Module.IOInterface.Code;

namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class OPCServer : IIOUnit
    {

        public IIOUnit testConnection(string[] TakenPorts)
        {
            IList<IRSProxyItem> connectedItems = _environment.Model.GetItems(OPCTypes.OPCServer, true);
            foreach (dynamic opcserver in connectedItems)
            {
                // A server counts as taken when its Name directly followed by its ServerAdress is
                // in TakenPorts; the null check guards the ID read.
                if (!TakenPorts.Contains((string)opcserver.Name + (string)opcserver.ServerAdress) && _environment.CurrentUser == opcserver.RunByUser && opcserver.OPCServerType != null && opcserver.OPCServerType.ID == OPCServerTypeGuid)
                {
                    CurrentOPCServer = opcserver;
                    return this;
                }
            }
            // No match returns null and leaves CurrentOPCServer unchanged.
            return null;
        }
    }
}
