/*
 * Finds the first data interface entry in the environment model that is free, run by the current
 * user and of this unit's server type, then stores it as the current entity and returns this unit,
 * or null if none qualifies.
 */
using Module.IOInterface.Code;
using System;
using System.Linq;
using ALNEVIO.RSProduction.Framework.UI.Model;

namespace Component.IOInterface
{
    public abstract partial class DataInterfaceBase:IIOUnit
    {
        public IIOUnit testConnection(string[] takenPorts)
        {
            foreach (dynamic e in _environment.Model.GetItems(DataInterfaceTypes.DataInterface, true))
            {
                // An entry counts as taken when its Name joined directly to its ServerAdress
                // appears in takenPorts, so name "A" with address "h1" is checked as "Ah1".
                if (!takenPorts.Contains((string)e.Name + (string)e.ServerAdress) && _environment.CurrentUser == e.RunByUser && e.DataInterfaceType != null && e.DataInterfaceType.ID == ServerTypeGuid)
                {
                    CurrentDataInterfaceEntity = e;
                    return this;
                }
            }
            return null;
        }
        
    }
}
