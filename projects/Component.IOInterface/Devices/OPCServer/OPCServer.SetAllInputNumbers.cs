/*
 * Links the OPC server's inputs to black-box inputs and names them, only while both the interface
 * instance and the current OPC server are set. Status/counter, 8-bit and 16-bit inputs are
 * processed in that order.
 */
using Module.IOInterface.Code;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class OPCServer : IIOUnit

    {
        public static bool newVersion { get; set; } = false;
        public static bool newVersionIsSet { get; set; } = false;
        /// <summary>
        /// setting the inputnumber of the black-box input.
        /// </summary>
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
            foreach (dynamic currentinput in ((RSReferenceCollectionBase)CurrentOPCServer.OPCServerInputs).Where(x => x.EntityTypeID == OPCTypes.OPCBoolInput16Bit).ToList())
            {

                // Each call adds at most one black-box input, looked up by the input's own
                // InputNumber, so a 16-bit input only fills up over repeated calls.
                if (currentinput.ConnectedBlackBoxInputs.Count < 16)
                {
                    var input = GetBlackBoxInput(currentinput.InputNumber);
                    if (input != null)
                        currentinput.ConnectedBlackBoxInputs.Add(input);

                }

                int inputnr = 0;
                // Bits are numbered by ascending IdNumber, so input "Door" yields "DoorBit 0",
                // "DoorBit 1" and so on.
                foreach (dynamic input in ((RSReferenceCollectionBase)currentinput.ConnectedBlackBoxInputs).OrderBy(x => ((dynamic)x).IdNumber).ToList())
                {
                    input.Name = currentinput.Name + "Bit " + inputnr;
                    inputnr++;
                }
            }
        }

    }
}
