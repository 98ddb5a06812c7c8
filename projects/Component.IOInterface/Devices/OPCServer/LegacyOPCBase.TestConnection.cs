/*
 * Scans the model's data interfaces for the first one of this unit's type that the current user
 * runs and that is not yet taken, and binds it as the current OPC server.
 */
using Module.IOInterface.Code;
using ALNEVIO.RSProduction.Framework.UI.Model;
using System;
using System.Linq;


namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class LegacyOPCBase : IIOUnit
    {

        public IIOUnit testConnection(string[] TakenPorts)
        {
            foreach (dynamic item in _environment.Model.GetItems(DataInterfaceTypes.DataInterface, true))
            {
                // A taken entry is matched by its name and server address joined with no
                // separator.
                if (!TakenPorts.Contains(((string)item.Name) + ((string)item.ServerAdress)) && _environment.CurrentUser == item.RunByUser && item.DataInterfaceType != null && item.DataInterfaceType.ID == this.DataInterfaceTypeGuid)
                {
                    CurrentOPCServer = item;
                    return this;
                }
            }
            return null;
        }
    }
}
