/*
 * Reads and writes the instance ID held on the current data interface entity, when one is set.
 */
using System.Reflection;

namespace Component.IOInterface
{
    public abstract partial class DataInterfaceBase: Module.IOInterface.Code.IIOUnit
    {
        public void setIOInterfaceID(long newID)
        {
            // Without an entity the ID is dropped, so getIOInterfaceID still returns -1.
            if (CurrentDataInterfaceEntity != null)
            {
                CurrentDataInterfaceEntity.InstanceID = newID;
            }
        }

        public long getIOInterfaceID()
        {
            if (CurrentDataInterfaceEntity != null)
            {
                return CurrentDataInterfaceEntity.InstanceID;
            }

            // -1 means no entity is set.
            return -1;
        }
    }
}
