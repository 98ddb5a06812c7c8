/*
 * Reports how many digital inputs and outputs the current OPC server configuration exposes, and
 * names for them, reading its input and output collections through dynamic access and filtering by
 * entity type. The input count adds single inputs to grouped 8-bit and 16-bit entries scaled by
 * their width, then takes the larger of that and the input count of the I/O interface instance.
 * Output names are laid out by each output's OutputNumber, and analog inputs are always reported
 * as none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Library.DataProxy.Collections;
using Module.IOInterface.Code;

namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class OPCServer : IIOUnit
    {
        public int NumberOfInputs
        {
            get
            {
                int numberOfInputsFromUnit = 0;
                if (CurrentOPCServer != null)
                {
                    dynamic opcServer = (dynamic)CurrentOPCServer;
                    // Plain bool inputs and counter event inputs each count as one input.
                    numberOfInputsFromUnit = ((RSReferenceCollectionBase)opcServer.OPCServerInputs).Where(x => x.EntityTypeID == OPCTypes.OPCBoolInput || x.EntityTypeID == OPCTypes.OPCCounterEventInput).Count();   

                    // Each 8-bit or 16-bit entry stands for a group of that many inputs, so its
                    // count is weighted by the width.
                    int numberOfInputs8BitFromUnit = ((RSReferenceCollectionBase)opcServer.OPCServerInputs).Where(x => x.EntityTypeID == OPCTypes.OPCBoolInput8Bit).Count() * 8;
                    int numberOfInputs16BitFromUnit = ((RSReferenceCollectionBase)opcServer.OPCServerInputs).Where(x => x.EntityTypeID == OPCTypes.OPCBoolInput16Bit).Count() * 16;
                    // For example, 3 single inputs, 2 eight-bit entries and 1 sixteen-bit entry
                    // give 3 + 16 + 16 = 35.
                    int totalNumberOfInputsFromUnit = numberOfInputsFromUnit + numberOfInputs8BitFromUnit + numberOfInputs16BitFromUnit;

                    int numberOfInputsFromIOUnit = 0;

                    if (_iointerfaceInstance != null)
                    {
                        numberOfInputsFromIOUnit = ((RSReferenceCollectionBase)_iointerfaceInstance.Inputs).Count;
                    }

                    // The larger count wins, so with 35 configured and 40 on the interface
                    // instance the result is 40; with no instance the configured count is used.
                    return numberOfInputsFromIOUnit > totalNumberOfInputsFromUnit ? numberOfInputsFromIOUnit : totalNumberOfInputsFromUnit;
                }

                // Without a current OPC server no inputs are reported.
                return 0;
            }
        }

        public int NumberOfAnalogInputs => 0;

        public int NumberOfOutputs
        {
            get
            {
                dynamic opcServer = (dynamic)CurrentOPCServer;
                int numberOfOutputsFromUnit = ((RSReferenceCollectionBase)opcServer.OPCOutputs).Where(x => x.EntityTypeID == OPCTypes.OPCBoolOutput).Count();
                return numberOfOutputsFromUnit;
            }
        }

        public string[] InputNames
        {
            get
            {
                int numberOfInputs = NumberOfInputs;

                // Only the length is derived here; every entry in the returned array is null.
                return new string[numberOfInputs];
            }
        }

        public string[] OutputNames
        {
            get
            {
                if (CurrentOPCServer != null)
                {
                    int numberOfOutputs = NumberOfOutputs;

                    var outputNames = new string[numberOfOutputs];
                    dynamic opcServer = (dynamic)CurrentOPCServer;
                    List<dynamic> outputs = ((RSReferenceCollectionBase)opcServer.OPCOutputs).Where(x => x.EntityTypeID == OPCTypes.OPCBoolOutput).ToList<dynamic>();
                    // An output whose OutputNumber lies outside 0 to the count minus one never
                    // gets a slot.
                    for (int i = 0; i < numberOfOutputs; i++)
                    {
                        // Names are placed by OutputNumber, not by list order; if no output has
                        // number i, the entry stays null.
                        var output = outputs.FirstOrDefault(x => x.OutputNumber == i);
                        if (output != null)
                        {
                            outputNames[i] = output.Name;
                        }
                    }

                    return outputNames;
                }
                // Without a current OPC server an empty array is returned.
                return new string[0];
            }
        }

        public string[] AnalogInputNames => new string[0];
    }
}
