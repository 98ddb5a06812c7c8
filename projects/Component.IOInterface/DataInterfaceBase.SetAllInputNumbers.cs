/*
 * Refreshes the inputs of the current data interface entity, acting only when an I/O interface
 * instance and that entity both exist: status and counter inputs first, then 8-bit, then 16-bit.
 * The 16-bit step links black box inputs and renames them by IdNumber order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Module.IOInterface.Code;

namespace Component.IOInterface
{
    public abstract partial class DataInterfaceBase : IIOUnit
    {
        void SetAllInputNumbers()
        {

            if(iointerfaceInstance != null
                && CurrentDataInterfaceEntity != null)
            {
                UpdateStatusAndCounterInputs();
                Update8BitInputs();
                Update16BitInputs();

                
            }
        }

        private void Update16BitInputs()
        {
            foreach (dynamic item in ((RSReferenceCollectionBase)this.CurrentDataInterfaceEntity.Inputs).Where(x => x.EntityTypeID == DataInterfaceTypes.BoolInput16Bit).ToList())
            {
                // Adds at most one black box input per item per call, so a group reaches 16 only
                // over repeated calls.
                if(item.ConnectedBlackBoxInputs.Count < 16)
                {
                    var blackBoxInput = this.GetBlackBoxInput(item.InputNumber);
                    if (blackBoxInput != null)
                    {
                        item.ConnectedBlackBoxInputs.Add(blackBoxInput);
                    }
                }

                int count = 0;
                foreach (dynamic bit in ((RSReferenceCollectionBase)item.ConnectedBlackBoxInputs).OrderBy(x => ((dynamic)x).IdNumber).ToList())
                {
                    // For an item named "Door" this gives "DoorBit 0", "DoorBit 1" and so on, with
                    // no space before "Bit".
                    bit.Name = item.Name + "Bit " + count++;
                }

            }
        }
    }
}
