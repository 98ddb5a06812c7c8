/*
 * For each 8-bit boolean input on the current OPC server, connects at most one matching black-box
 * input per call while fewer than eight are connected, then renames all connected inputs by bit
 * position.
 */
using System.Linq;

using ALNEVIO.RSProduction.Framework.Data.Model;
using Module.IOInterface.Code;

namespace Component.IOInterface.Devices.OPCServer
{

    public abstract partial class OPCServer : IIOUnit
    {
        private void Update8BitInputs()
        {
            foreach (dynamic groupInput in ((RSReferenceCollectionBase)CurrentOPCServer.OPCServerInputs).Where<IRSProxyItem>(x => x.EntityTypeID == OPCTypes.OPCBoolInput8Bit).ToList<IRSProxyItem>())
            {
                // A group fills one bit per call, so reaching eight connections takes repeated
                // updates, and only when a matching input exists.
                if ((groupInput.ConnectedBlackBoxInputs.Count < 8))
                {
                    var blackBoxInput = GetBlackBoxInput(groupInput.InputNumber);

                    if ((blackBoxInput != null))
                    {
                        groupInput.ConnectedBlackBoxInputs.Add(blackBoxInput);
                    }
                }

                int i = 0;

                // Ordering by IdNumber fixes bit positions: inputs with IdNumbers 7, 3 and 5
                // become "Bit 0" (3), "Bit 1" (5) and "Bit 2" (7), each prefixed by the group
                // name.
                foreach (dynamic connectedInput in ((RSReferenceCollectionBase)groupInput.ConnectedBlackBoxInputs).OrderBy<IRSProxyItem, object>(x => ((dynamic)x).IdNumber).ToList<IRSProxyItem>())
                {
                    connectedInput.Name = groupInput.Name + "Bit " + i;
                    i++;
                }
            }
        }
    }
}
