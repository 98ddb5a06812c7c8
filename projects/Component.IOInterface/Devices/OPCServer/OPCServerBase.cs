using System.Reflection.Emit;
using System.Xml.Serialization;
using Module.IOInterface.Code;
using System.Runtime.Remoting.Messaging;
using Component.IOInterface.Devices;


namespace Component.IOInterface.Devices.OPCServer
{
    /// <summary>
    /// Base class of all OPC server IO units.
    /// </summary>
    public abstract partial class OPCServer : IIOUnit
    {
        #region IIOUnit interface
        /// <summary>
        /// Sets the IO instance ID
        /// </summary>
        public void setIOInterfaceID(long newID)
        {
            // With no server attached the new id is dropped rather than stored, so a later read
            // still returns -1.
            if (CurrentOPCServer != null)
                CurrentOPCServer.InstanceID = newID;
        }

        /// <summary>
        /// Gets the IO instance ID.
        /// </summary>
        public long getIOInterfaceID()
        {
            if (CurrentOPCServer != null)
                return CurrentOPCServer.InstanceID;
            // -1 means no server is attached, so a server whose id was set to -1 reports the same
            // value and cannot be told apart.
            return -1;
        }
        #endregion
    }
}
