/*
 * Stores and persists an OPC UA input's new value only when it differs from the current one,
 * logging each change.
 */
namespace Component.IOInterface.Devices.OPCServer
{
    public partial class OPCUAInputItem
    {
        void HandleOPCValueInput(string value)
        {
            if (OPCInput.CurrentValue != value.ToString())
            {
                opcInstance._environment.Log.Information("Value changed detected on " + OPCInput.Caption + " new status is " + value.ToString(), opcInstance.LogSection);
                // Set before saving so the saved input carries the new value.
                OPCInput.CurrentValue = value.ToString();
                OPCInput.Model.Save(OPCInput);
            }
        }
    }
}
