/*
 * Pushes pending write requests from the current OPC server's value inputs to the device. Each
 * input whose WriteValue is not blank is written. On success the request is cleared and
 * time-stamped; otherwise an error is logged and stored on the input's Errormessage.
 */
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Utils;
using Module.IOInterface.Code;
using System.Collections.Generic;
using System.Linq;
using System;
namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class OPCServer : IIOUnit
    {
        private void WriteInputValues()
        {
            // One timestamp is taken before the loop, so every input written in this pass gets the
            // same LastWrite.
            DateTime writeTime = RSDateTime.Now;
            List<dynamic> inputList = ((RSReferenceCollectionBase)CurrentOPCServer.OPCServerInputs).Where((IRSProxyItem x) => x.EntityTypeID == OPCTypes.OPCValueInput).ToList<dynamic>();
            // Only the first input is checked for a WriteValue property. An empty list skips the
            // whole pass.
            if (inputList.FirstOrDefault() != null && TypeHelper.PropertyExist(inputList.FirstOrDefault(), "WriteValue"))
            {
                foreach (dynamic input in inputList)
                {
                    try
                    {
                        if (input.WriteValue.Trim() != "")
                        {
                            // A write counts as successful only when WriteValue returns the
                            // requested value. Any other result leaves WriteValue set, so the
                            // request stays pending.
                            if (WriteValue(input.WriteValue, input) == input.WriteValue)
                            {
                                input.WriteValue = "";
                                input.LastWrite = writeTime;
                            }
                            else
                            {
                                _environment.Log.Error("Error while writing value " + input.WriteValue.ToString() + " On input " + input.Caption + " no exception available", LogSection);
                                input.Errormessage = "Could not write value. Value will not change";
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Building the log message can itself throw, so this inner try keeps one
                        // input's failure from ending the loop.
                        try
                        {
                            _environment.Log.UnhandledException("Error while writing value " + input.WriteValue.ToString() + " On input " + input.Caption, ex, LogSection);
                            input.Errormessage = ex.Message;
                        }
                        catch
                        {
                            //ignore errors
                        }
                    }
                }
            }
        }

    }
}
