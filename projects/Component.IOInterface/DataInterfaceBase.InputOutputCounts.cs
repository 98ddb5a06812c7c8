/*
 * Reports digital input and output counts and names for the IIOUnit members, built from the
 * configured data interface entity and, for inputs, also from the linked IO interface instance.
 * Inputs are counted in single signals from the entity's input references, while outputs and
 * output names come only from BoolOutput references. The analog members report nothing. Each
 * getter recomputes from the collections on every read and keeps no state of its own.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Module.IOInterface.Code;

namespace Component.IOInterface
{
    public abstract partial class DataInterfaceBase : IIOUnit
    {
        public int NumberOfInputs
        {
            get
            {
                if (CurrentDataInterfaceEntity != null)
                {
                    // Bit-wide types add 8 or 16 each and the rest add 1, so 3 BoolInput, 1
                    // CounterEventInput, two BoolInput8Bit and one BoolInput16Bit give 4 + 16 + 16
                    // = 36.
                    int fromConfig = ((ALNEVIO.RSProduction.Framework.Data.Model.RSReferenceCollectionBase)(CurrentDataInterfaceEntity.Inputs)).Where(x => x.EntityTypeID == DataInterfaceTypes.BoolInput || x.EntityTypeID == DataInterfaceTypes.CounterEventInput).Count()
                            + ((ALNEVIO.RSProduction.Framework.Data.Model.RSReferenceCollectionBase)(CurrentDataInterfaceEntity.Inputs)).Where(x => x.EntityTypeID == DataInterfaceTypes.BoolInput8Bit).Count() * 8
                            + ((ALNEVIO.RSProduction.Framework.Data.Model.RSReferenceCollectionBase)(CurrentDataInterfaceEntity.Inputs)).Where(x => x.EntityTypeID == DataInterfaceTypes.BoolInput16Bit).Count() * 16;

                    //also get the number of inputs available in IOLink, if for some weird reason this is bigger, then return it
                    int fromIOLink = 0;
                    if (iointerfaceInstance != null)
                    {
                        fromIOLink = ((ALNEVIO.RSProduction.Framework.Data.Model.RSReferenceCollectionBase)(iointerfaceInstance.Inputs)).Count;
                    }

                    // With 36 from config and 40 IOLink inputs this returns 40; without an IOLink
                    // instance the config count stands.
                    return (fromConfig > fromIOLink) ? fromConfig : fromIOLink;
                }

                return 0;
            }
        }

        public int NumberOfAnalogInputs
        {
            get { return 0; }
        }

        public int NumberOfOutputs
        {
            get { return ((ALNEVIO.RSProduction.Framework.Data.Model.RSReferenceCollectionBase)(CurrentDataInterfaceEntity.Outputs)).Where(x => x.EntityTypeID == DataInterfaceTypes.BoolOutput).Count(); }
        }

        public string[] InputNames
        {
            // The array is sized by NumberOfInputs and every entry is left null.
            get { return new string[this.NumberOfInputs]; }
        }

        public string[] OutputNames
        {
            get {

                if (CurrentDataInterfaceEntity != null)
                {
                    // This is read once so the array size and the loop bound agree.
                    int numberOfOutputs = this.NumberOfOutputs;
                    string[] array = new string[numberOfOutputs];
                    List<dynamic> outputs = ((ALNEVIO.RSProduction.Framework.Data.Model.RSReferenceCollectionBase)(CurrentDataInterfaceEntity.Outputs)).Where(x => x.EntityTypeID == DataInterfaceTypes.BoolOutput).ToList<dynamic>();
                    // The array length is the count, so an output numbered at or above it gets no
                    // slot; outputs numbered 1 and 2 fill slot 1 and leave slot 0 null.
                    for (int i = 0; i < numberOfOutputs; i++)
                    {
                        // Slot i takes the BoolOutput whose OutputNumber equals i; if no output
                        // has number i, the slot stays null.
                        dynamic output = outputs.FirstOrDefault(x => x.OutputNumber == i);
                        // The null-conditional keeps an unmatched slot null instead of throwing.
                        array[i] = output?.Name;
                    }
                    return array;
                }

                // Without an entity this returns an empty array rather than null.
                return new string[0]; 
            }
        }

        public string[] AnalogInputNames
        {
            get { return new string[0]; }
        }
    }
}
