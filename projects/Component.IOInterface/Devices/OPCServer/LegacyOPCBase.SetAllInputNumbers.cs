/*
 * Keeps the input entries under the current OPC server up to date, but only when both the
 * interface instance and a current server are set. Status and counter inputs are updated first,
 * then 8-bit inputs, then 16-bit inputs. For each 16-bit bool input, it may link one more
 * black-box input, then renames all linked inputs by bit position.
 */
using System;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Linq;
using Module.IOInterface.Code;

namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class LegacyOPCBase : IIOUnit
    {
        public static bool newVersion { get; set; }
        public static bool newVersionIsSet { get; set; }

        private void SetAllInputNumbers()
        {
            if (_iointerfaceInstance != null && CurrentOPCServer != null)
            {
                UpdateStatusAndCounterInputs();
                Update8BitInputs();
                Update16BitInputs();
            }
        }

        private void Update16BitInputs()
        {
            var bool16BitInputs = ((RSReferenceCollectionBase) CurrentOPCServer.Inputs).Where(x =>
                x.EntityTypeID == DataInterfaceTypes.BoolInput16Bit).ToList();

            foreach (dynamic input in bool16BitInputs)
            {
                // Each pass links at most one extra black-box input, and only while fewer than 16
                // are linked.
                if (input.ConnectedBlackBoxInputs.Count < 16)
                {
                    var inputAdded = GetBlackBoxInput(input.InputNumber);
                    if (inputAdded != null)
                        input.ConnectedBlackBoxInputs.Add(inputAdded);
                }

                var i = 0;
                // Bits are numbered in IdNumber order, so an input named "DI1" gets "DI1Bit 0",
                // "DI1Bit 1" and so on.
                foreach (dynamic item in ((RSReferenceCollectionBase) input.ConnectedBlackBoxInputs)
                    .OrderBy(x =>
                        ((dynamic) x).IdNumber).ToList())
                {
                    item.Name = input.Name + "Bit " + i;
                    i++;
                }
            }
        }
    }
}
