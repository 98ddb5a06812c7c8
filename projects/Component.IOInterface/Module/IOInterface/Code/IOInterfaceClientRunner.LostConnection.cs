/*
 * Handles a unit's lost-connection event: logs a warning, removes that unit from the list, then
 * disposes it.
 */
using System;

namespace Module.IOInterface.Code
{
    public partial class IOInterfaceClientRunner
    {
        private void newUnit_LostConnectionTrigger(object sender, EventArgs e)
        {
            _log.Warning("Connection to IOInterface lost", "IOInterface");
            // Sender must be an IOInterfaceUnit, or this cast throws before removal.
            _interfaceList.Remove((IOInterfaceUnit)sender);
            ((IOInterfaceUnit)sender).Dispose();
        }
    }
}
