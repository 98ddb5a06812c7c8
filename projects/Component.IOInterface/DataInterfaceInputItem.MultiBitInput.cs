/*
 * Stores a decimal input string on the input entity as a zero-padded binary string.
 */
using System;

namespace Component.IOInterface
{
    public partial class DataInterfaceInputItem
    {
        private void HandleMultiBitInput(string value)
        {
            int len = (this.InputEntity.EntityTypeID == DataInterfaceTypes.BoolInput8Bit) ? 8 : 16;
            // For example, "5" at width 8 becomes "00000101"; longer binary results are not
            // shortened.
            var val = Convert.ToString(int.Parse(value.ToString()), 2).PadLeft(len, '0');
            this.InputEntity.CurrentValue = val;
        }
    }
}
