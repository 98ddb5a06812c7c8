/*
 * Builds the current on/off state of every input by reading the OPC server's input data items.
 * Single-bit items each set one slot from their value text. 8-bit and 16-bit items spread their
 * value text, one character per bit, across their connected signals, ordered by IdNumber. Each
 * item runs in its own try block, so one failing item is logged and the rest still fill the array
 * before WriteInputValues is called.
 */
namespace Component.IOInterface.Devices.OPCServer
{
    using ALNEVIO.RSProduction.Framework.Data.Model;
    using ALNEVIO.RSProduction.Utils;
    using Module.IOInterface.Code;
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;

    public abstract partial class LegacyOPCBase : IIOUnit
    {
        /// <summary> Inputs and Outputs
        public bool[] GetCurrentInputStatus()
        {
            // Slots are indexed by a connected signal's IdNumber, so an IdNumber outside
            // NumberOfInputs throws and is logged. Slots that no item sets stay false.
            bool[] result = new bool[NumberOfInputs];
            // Traverse the array of signals in abstract layer that should be
            // set in the Device layer
            foreach (dynamic dataItem in
                ((RSReferenceCollectionBase)((dynamic)CurrentOPCServer).Inputs).Where(
                    x => x.EntityTypeID == DataInterfaceTypes.BoolInput).ToList())
            {
                try
                {
                    // Only the first connected input receives the value. With none connected this
                    // is null, and the indexing below throws into the catch.
                    dynamic blackBoxSignal =
                        ((RSReferenceCollectionBase)dataItem.ConnectedBlackBoxInputs).FirstOrDefault();
                    if (dataItem != null)
                    {
                        bool bValue = false;
                        string currentValue = dataItem.CurrentValue;
                        // A non-empty TrueValue decides alone: only an exact, case-sensitive match
                        // gives true, so TrueValue "ON" with value "on" gives false.
                        if(TypeHelper.PropertyExist(dataItem, "TrueValue")
                            && dataItem.TrueValue != "")
                        {
                            if (currentValue == dataItem.TrueValue)
                            {
                                bValue = true;
                            }
                        }
                        else if (bool.TryParse(currentValue, out bValue) || currentValue == "0"
                            || currentValue == "1")
                        {
                            // TryParse handles "True" or "false" in any case, while "0" and "1"
                            // fail it and are set here. Any other text stays false, because a
                            // failed TryParse writes false.
                            if (currentValue == "0" || currentValue == "1")
                            {
                                bValue = (currentValue == "1");
                            }
                        }

                        result[blackBoxSignal.IdNumber] = bValue;
                    }
                    else
                    {
                        result[blackBoxSignal.IdNumber] = false;
                    }
                }
                catch (Exception e)
                {
                    _environment.Log.UnhandledException("Unhandled exception on reading input status", e, LogSection);
                }
            }

            // Traverse the array of signals in abstract layer that should be
            // set in the Device layer
            foreach (dynamic dataItem in
                ((RSReferenceCollectionBase)((dynamic)CurrentOPCServer).Inputs).Where(
                    x => x.EntityTypeID == DataInterfaceTypes.BoolInput8Bit ||
                         x.EntityTypeID == DataInterfaceTypes.BoolInput16Bit).ToList())
            {
                try
                {
                    // With three signals, text "010" sets only the second signal true.
                    var x = dataItem.CurrentValue.ToCharArray();
                    if (dataItem.Reverse)
                    {
                        // Reverse flips which end of the text maps to the lowest IdNumber.
                        x = ((IEnumerable<char>)x).Reverse().ToArray();
                    }
                    List<dynamic> blackBoxSignal =
                        ((RSReferenceCollectionBase)dataItem.ConnectedBlackBoxInputs).OrderBy(item =>
                        ((dynamic)item).IdNumber).ToList<dynamic>();

                    for (int b = 0; b < blackBoxSignal.Count; b++)
                    {
                        // Only '1' writes, so other characters never clear a slot. Text shorter
                        // than the signal count throws when read past its end, which is logged,
                        // and bits set before that are kept.
                        if (x[b] == '1')
                        {
                            result[blackBoxSignal[b].IdNumber] = true;
                        }
                    }                    
                }
                catch (Exception e)
                {
                    _environment.Log.UnhandledException("Unhandled exception on reading input status 8-bit/16-bit", e, LogSection);
                }
            }

            WriteInputValues();
            return result;
        }
    }
}
