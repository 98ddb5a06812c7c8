/*
 * Builds a snapshot of every input's on/off state from the current OPC server's input entities and
 * returns it as a bool array indexed by each connected item's IdNumber. Single-bit inputs are read
 * first, each from its CurrentValue string. Then 8-bit and 16-bit inputs spread their characters
 * across their connected items. Any per-input exception is logged and that input is skipped, and
 * WriteInputValues runs before the array is returned.
 */
#region ================    USING DIRECTIVES    ================
using OpcLabs.EasyOpc.DataAccess;
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Module.IOInterface.Code;
using ALNEVIO.RSProduction.Utils;
#endregion ==============================================

namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class OPCServer : IIOUnit
    {
        /// <summary>
        /// Gets the status of all inputs.
        /// </summary>
        /// <returns>An array of bool's. True represents TRUE; False represents FALSE for each number.</returns>
        public bool[] GetCurrentInputStatus()
        {
            // Entries that no input writes stay false.
            var status = new bool[NumberOfInputs];

            var bits = ((RSReferenceCollectionBase)((dynamic)CurrentOPCServer).OPCServerInputs).Where(x => x.EntityTypeID == OPCTypes.OPCBoolInput).ToList<object>();
            foreach (dynamic b in bits)
            {
                try
                {
                    dynamic opcItem = ((RSReferenceCollectionBase)b.ConnectedBlackBoxInputs).FirstOrDefault();
                    if (b != null)
                    {
                        var strInput = (string)b.CurrentValue;
                        var input = false;
                        // With a non-empty TrueValue, only an exact, case-sensitive match counts
                        // as true; for example, TrueValue "ON" and a value of "on" gives false.
                        if (TypeHelper.PropertyExist(b, "TrueValue") && b.TrueValue != "")
                        {
                            if (strInput == b.TrueValue)
                            {
                                input = true;
                            }
                        }
                        else if (bool.TryParse(strInput, out input) || strInput == "0" || strInput == "1")
                        {
                            if (strInput == "0" || strInput == "1")
                                input = strInput == "1";
                        }

                        status[opcItem.IdNumber] = input;
                    }
                    else
                    {
                        status[opcItem.IdNumber] = false;
                    }
                }
                catch (Exception ex)
                {
                    // Logging instead of rethrowing lets the remaining inputs still be read.
                    _environment.Log.UnhandledException("Unhandled exception on reading input status", ex, LogSection);
                }
            }

            var bytes = ((RSReferenceCollectionBase)((dynamic)CurrentOPCServer).OPCServerInputs).Where(x => x.EntityTypeID == OPCTypes.OPCBoolInput8Bit || x.EntityTypeID == OPCTypes.OPCBoolInput16Bit).ToList<object>();
            foreach (dynamic b in bytes)
            {
                try
                {
                    var nBits = (b.EntityTypeID == OPCTypes.OPCBoolInput8Bit) ? 8 : 16;

                    var opcVal = b.CurrentValue.ToCharArray();
                    // Reverse flips the string, so character 0 is read from its other end.
                    if (b.Reverse)
                    {
                        opcVal = ((IEnumerable<char>)opcVal).Reverse().ToArray();
                    }

                    // Character i goes to the i-th item by ascending IdNumber: value "101" with
                    // items 9, 2, 4 sets IDs 2 and 9 to true.
                    var opcItems = ((RSReferenceCollectionBase)b.ConnectedBlackBoxInputs).OrderBy(x => ((dynamic)x).IdNumber).ToList<object>();
                    for (var i = 0; i < opcItems.Count; i++)
                    {
                        // Only '1' writes, so this pass can set entries to true but never clears a
                        // value set by the single-bit pass.
                        if (opcVal[i] == '1')
                        {
                            status[((dynamic)opcItems[i]).IdNumber] = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    _environment.Log.UnhandledException("Unhandled exception on reading input status 8-bit/16-bit", ex, LogSection);
                }
            }
            WriteInputValues();
            return status;
        }
    }
}
