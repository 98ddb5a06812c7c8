/*
 * Links the current OPC server's status and counter inputs to black-box inputs and keeps their
 * names in step. Value inputs and 8- and 16-bit bool inputs are excluded first. Unlinked inputs
 * get a black-box input looked up by input number, then singly linked inputs push their name onto
 * it.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using Module.IOInterface.Code;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class LegacyOPCBase : IIOUnit
    {
        private void UpdateStatusAndCounterInputs()
        {
            // Materialised once, so both passes below work on the same filtered set of inputs.
            List<IRSProxyItem> list = ((RSReferenceCollectionBase)((dynamic)this.CurrentOPCServer).Inputs).Where((IRSProxyItem x) => x.EntityTypeID != DataInterfaceTypes.ValueInput && x.EntityTypeID != DataInterfaceTypes.BoolInput8Bit && x.EntityTypeID != DataInterfaceTypes.BoolInput16Bit).ToList<IRSProxyItem>();
            foreach (dynamic item in list.Where((IRSProxyItem x) => ((dynamic)x).ConnectedBlackBoxInputs.Count == 0).ToList<IRSProxyItem>())
            {
                // If no black-box input is found for the number, the item stays unlinked.
                var blackBoxInput = GetBlackBoxInput(item.InputNumber);
                if (blackBoxInput != null)
                {
                    item.ConnectedBlackBoxInputs.Add(blackBoxInput);
                }
            }
            // Filtered after the linking pass, so inputs linked just above are renamed too. Inputs
            // with two or more links are skipped.
            foreach (dynamic item2 in list.Where((IRSProxyItem x) => ((dynamic)x).ConnectedBlackBoxInputs.Count == 1).ToList<IRSProxyItem>())
            {
                ((dynamic)((RSReferenceCollectionBase)item2.ConnectedBlackBoxInputs).FirstOrDefault<IRSProxyItem>()).Name = item2.Name;
            }
        }
    }
}
