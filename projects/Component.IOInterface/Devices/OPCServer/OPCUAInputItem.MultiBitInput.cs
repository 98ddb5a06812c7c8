/*
 * Turns a decimal integer string from an OPC input into a zero-padded binary string and stores it
 * as the input's current value.
 */
using System;

namespace Component.IOInterface.Devices.OPCServer
{
    public partial class OPCUAInputItem
    {
        #region Handle OPCInput
        private void HandleOPCMultiBitInput(string value)
        {
            int bitCount = OPCInput.EntityTypeID == OPCTypes.OPCBoolInput8Bit ? 8 : 16;
            // Example: "5" on an 8-bit input becomes "00000101". Padding never truncates, so
            // larger values stay longer than bitCount.
            string binaryValue = Convert.ToString(int.Parse(value.ToString()), 2).PadLeft(bitCount, '0');
            OPCInput.CurrentValue = binaryValue;
        }

        #endregion

    }
}
