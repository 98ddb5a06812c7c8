/*
 * Writes an incoming value to the input entity and saves it through the model only when it differs
 * from the stored one.
 */
using System.ComponentModel;

namespace Component.IOInterface
{
    /// <summary>
    /// Input type
    /// </summary>
    public partial class DataInterfaceInputItem
    {
        private void HandleValueInput(string value)
        {
            // The value must be non-null, since ToString is called on it.
            if (InputEntity.CurrentValue != value.ToString())
            {
                InputEntity.CurrentValue = value.ToString();
                InputEntity.Model.Save(InputEntity);
            }
        }
    }
}
