/*
 * Keeps the IO interface ID in the current OPC server's InstanceID, not in this class.
 */
using Module.IOInterface.Code;

namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class LegacyOPCBase : IIOUnit
    {
        public void setIOInterfaceID(long newID)
        {
            // Without a current server the ID is discarded.
            if (CurrentOPCServer != null)
            {
                CurrentOPCServer.InstanceID = newID;
            }
        }

        public long getIOInterfaceID()
        {
            if (CurrentOPCServer != null)
            {
                return CurrentOPCServer.InstanceID;
            }

            // -1 means no current server.
            return -1;
        }
    }
}
