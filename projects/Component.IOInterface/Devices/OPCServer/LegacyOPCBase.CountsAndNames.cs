/*
 * Reports input and output counts and names for an OPC server unit, reading the proxy collections
 * of CurrentOPCServer and, for inputs, the I/O interface instance. Input counts weight bit-packed
 * inputs by their width. Output names come from BoolOutput proxies placed by output number. Analog
 * inputs are reported as none. Input counts and output names return zero or empty when no server
 * is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Library.DataProxy.Collections;
using Module.IOInterface.Code;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class LegacyOPCBase : IIOUnit
    {
        public int NumberOfInputs
        {
            get
            {
                if (CurrentOPCServer != null)
                {
                    // Boolean and counter-event inputs count one channel each; the 8-bit and
                    // 16-bit packed inputs below count eight and sixteen channels per proxy.
                    int numSingleInputs = ((RSReferenceCollectionBase)CurrentOPCServer.Inputs).Where(x => x.EntityTypeID == DataInterfaceTypes.BoolInput || x.EntityTypeID == DataInterfaceTypes.CounterEventInput).Count();

                    int individualNumInputs8 = ((RSReferenceCollectionBase)CurrentOPCServer.Inputs).Where(x => x.EntityTypeID == DataInterfaceTypes.BoolInput8Bit).Count() * 8;
                    int individualNumInputs16 = ((RSReferenceCollectionBase)CurrentOPCServer.Inputs).Where(x => x.EntityTypeID == DataInterfaceTypes.BoolInput16Bit).Count() * 16;

                    int numIndividualInputs = numSingleInputs + individualNumInputs8 + individualNumInputs16;

                    int numReceiveInputs = 0;
                    if (_iointerfaceInstance != null)
                        numReceiveInputs = ((RSReferenceCollectionBase)_iointerfaceInstance.Inputs).Count;

                    // The larger of the configured channel count and the interface instance's
                    // input count wins: 3 single, one 8-bit and one 16-bit input give 27, so an
                    // instance with 30 inputs yields 30.
                    if (numReceiveInputs > numIndividualInputs)
                        return numReceiveInputs;
                    return numIndividualInputs;
                }
                return 0;
            }
        }

        public int NumberOfAnalogInputs
        {
            get
            {
                return 0;
            }
        }

        public int NumberOfOutputs
        {
            get
            {
                return ((RSReferenceCollectionBase)CurrentOPCServer.Outputs).Where(x => x.EntityTypeID == DataInterfaceTypes.BoolOutput).Count();
            }
        }

        public string[] InputNames
        {
            get
            {
                // Sized to the input count only; every entry is left null.
                return new string[NumberOfInputs];
            }
        }

        public string[] OutputNames
        {
            get
            {
                if (CurrentOPCServer != null)
                {
                    int size = NumberOfOutputs;
                    string[] names = new string[size];

                    List<dynamic> outputProxies = ((RSReferenceCollectionBase)CurrentOPCServer.Outputs).Where(x => x.EntityTypeID == DataInterfaceTypes.BoolOutput).ToList<dynamic>();

                    for (int i = 0; i < size; i++)
                    {
                        // Slot i gets the proxy whose OutputNumber equals i; unmatched slots stay
                        // null, and outputs numbered at or past the output count are not placed.
                        dynamic outputItem = outputProxies.FirstOrDefault(x => x.OutputNumber == i);
                        names[i] = outputItem?.Name;
                    }

                    return names;
                }
                return new string[0];
            }
        }

        public string[] AnalogInputNames
        {
            get
            {
                return new string[0];
            }
        }
    }
}
