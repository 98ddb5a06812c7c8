/*
 * Builds a boolean array of input states, indexed by the IdNumber of each connected black-box
 * input. Single bool inputs are read from their current string value, while 8-bit and 16-bit
 * containers give one character to each connected input. A failure on one input is logged and the
 * loop moves on, so that input sets no slot. WriteInputValues runs before the array is returned.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Utils;
using Module.IOInterface.Code;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Component.IOInterface
{
    public abstract partial class DataInterfaceBase : IIOUnit
    {
        #region Inputs

        public bool[] GetCurrentInputStatus()
        {
            // Every slot starts false, and an IdNumber of NumberOfInputs or more throws, which is
            // then logged.
            bool[] inputValues = new bool[NumberOfInputs];

            //BoolInput:
            foreach (dynamic input in ((RSReferenceCollectionBase)CurrentDataInterfaceEntity.Inputs).Where(x => x.EntityTypeID == DataInterfaceTypes.BoolInput).ToList<dynamic>())
            {
                try
                {
                    // Only the first connected black-box input is used. With none connected,
                    // reading IdNumber throws and is logged.
                    dynamic inputBlackBox = ((RSReferenceCollectionBase)input.ConnectedBlackBoxInputs).FirstOrDefault();

                    if (input != null)
                    {
                        bool status = false;
                        string variableValue = input.CurrentValue;

                        // A non-empty TrueValue needs an exact string match, so TrueValue "ON"
                        // with value "on" gives false.
                        if (TypeHelper.PropertyExist(input, "TrueValue") && input.TrueValue != "")
                        {
                            if (variableValue == input.TrueValue)
                                status = true;
                        }
                        else if (!bool.TryParse(variableValue, out status) && (variableValue == "0" || variableValue == "1"))
                        {
                            // Reached only when bool.TryParse fails, so "1" gives true and "0"
                            // false. Other text leaves status false.
                            status = (variableValue == "1") ? true : false;
                        }
                        inputValues[inputBlackBox.IdNumber] = status;
                    }
                    else
                    {
                        inputValues[inputBlackBox.IdNumber] = false;
                    }
                }
                catch (Exception ex)
                {
                    _environment.Log.UnhandledException("Unhandled exception on reading input status", ex, LogSection);
                }
            }

            //BoolInput8Bit / BoolInput16Bit
            foreach (dynamic inputContainer in ((RSReferenceCollectionBase)CurrentDataInterfaceEntity.Inputs).Where(x => x.EntityTypeID == DataInterfaceTypes.BoolInput8Bit || x.EntityTypeID == DataInterfaceTypes.BoolInput16Bit).ToList<dynamic>())
            {
                try
                {
                    char[] variableValue = inputContainer.CurrentValue.ToCharArray();
                    // Reversing maps the last character to the lowest IdNumber, so "00000001" sets
                    // that input.
                    if (inputContainer.Reverse)
                        variableValue = Enumerable.Reverse(variableValue).ToArray();

                    // Sorting by IdNumber pairs character i with the i-th lowest id.
                    List<dynamic> inputBlackBox = ((RSReferenceCollectionBase)inputContainer.ConnectedBlackBoxInputs).OrderBy(x => ((dynamic)x).IdNumber).ToList<dynamic>();

                    for (int i = 0; i < inputBlackBox.Count(); i++)
                    {
                        // Only '1' sets a slot. A value shorter than the input count throws after
                        // the earlier bits are set.
                        if (variableValue[i] == '1')
                        {
                            inputValues[inputBlackBox[i].IdNumber] = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    _environment.Log.UnhandledException("Unhandled exception on reading input status 8-bit/16-bit", ex, LogSection);
                }
            }

            WriteInputValues();

            return inputValues;
        }

        #endregion
    }
}
