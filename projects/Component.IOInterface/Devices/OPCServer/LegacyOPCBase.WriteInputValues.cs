/*
 * Writes pending values from the current OPC server's value inputs to the device. Each input whose
 * WriteValue holds non-blank text is written through WriteValue. A request that comes back
 * unchanged is cleared and stamped; any other result is logged and recorded as an error on the
 * item. Failures are caught per item, so one bad input does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Utils;
using Module.IOInterface.Code;

namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class LegacyOPCBase : IIOUnit
    {
        /// <summary>
        /// Function zum Schreiben aller Werte
        /// </summary>
        private void WriteInputValues()
        {
            // The time is taken once, so every input written in this pass gets the same LastWrite.
            DateTime actualTime = RSDateTime.Now;
            List<dynamic> ValueInputs = ((RSReferenceCollectionBase)CurrentOPCServer.Inputs).Where(x => x.EntityTypeID == DataInterfaceTypes.ValueInput).ToList<dynamic>();
            // Only the first input is checked for a WriteValue property, and that check decides
            // for the whole list; an empty list skips everything.
            if (ValueInputs.FirstOrDefault() != null && TypeHelper.PropertyExist(ValueInputs.FirstOrDefault(), "WriteValue"))
            {
                foreach (dynamic item in ValueInputs)
                {
                    try
                    {
                        //verhindert schreiben eines gelesen Wertes ohne das der zu schreibende Wert Defined wurde
                        if (item.WriteValue.Trim() != "")
                        {
                            // Success means the write returns exactly the requested text: asking
                            // for "5" and getting "5" back clears the request.
                            if (WriteValue(item.WriteValue, item) == item.WriteValue)
                            {
                                // Emptying WriteValue ends the request, so the next pass does not
                                // write it again.
                                item.WriteValue = "";
                                item.LastWrite = actualTime;
                            }
                            else
                            {
                                _environment.Log.Error("Error while writing value " + item.WriteValue.ToString() + " On input " + item.Caption + " no exception available", LogSection);
                                item.Errormessage = "Could not write value. Value will not change";
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The inner try keeps a failure while logging or setting Errormessage from
                        // leaving the loop.
                        try
                        {
                            _environment.Log.UnhandledException("Error while writing value " + item.WriteValue.ToString() + " On input " + item.Caption, ex, LogSection);
                            item.Errormessage = ex.Message;
                        }
                        catch { }
                    }
                }
            }
        }
    }
}
