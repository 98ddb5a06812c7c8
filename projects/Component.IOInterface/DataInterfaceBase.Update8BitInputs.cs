/*
 * Keeps each 8-bit boolean input of the current data interface linked to black box inputs, adding
 * at most one missing link per call, then renames the linked bits in IdNumber order.
 */
namespace Component.IOInterface
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;

    using ALNEVIO.RSProduction.Framework.Data;
    using ALNEVIO.RSProduction.Framework.Data.Model;
    using Library.DataProxy;

    using Module.IOInterface.Code;

    /// <summary>
    /// This class is the base class for any Data interface.
    /// </summary>
    public abstract partial class DataInterfaceBase : IIOUnit
    {
        private void Update8BitInputs()
        {
            foreach (dynamic input in
                    ((RSReferenceCollectionBase)CurrentDataInterfaceEntity.Inputs).Where(x => x.EntityTypeID == DataInterfaceTypes.BoolInput8Bit).ToList())
            {
                // An input with fewer than eight links gains at most one link per call; a null
                // lookup adds nothing.
                if (input.ConnectedBlackBoxInputs.Count < 8)
                {
                    var blackBoxInput = GetBlackBoxInput(input.InputNumber);
                    if (blackBoxInput != null)
                    {
                        input.ConnectedBlackBoxInputs.Add(blackBoxInput);
                    }
                }

                var index = 0;
                // Names follow ascending IdNumber, e.g. an input named "Door" with three links
                // gets "DoorBit 0", "DoorBit 1", "DoorBit 2".
                foreach (dynamic bit in ((RSReferenceCollectionBase)input.ConnectedBlackBoxInputs).OrderBy(x => ((dynamic)x).IdNumber).ToList())
                {
                    bit.Name = input.Name + "Bit " + index;
                    index++;
                }
            }
        }
    }
}
