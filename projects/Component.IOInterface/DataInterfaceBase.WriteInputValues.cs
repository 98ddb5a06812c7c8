/*
 * Pushes pending values to this interface's value inputs. A single pass reads each input's
 * WriteValue and hands it to WriteValue. A write counts as done only when the returned value
 * matches the requested one; the input is then cleared and stamped, otherwise an error is logged
 * and recorded on it.
 */
using Module.IOInterface.Code;
using System;
using System.IO.Ports;
using System.Net.NetworkInformation;
using System.Linq;
using System.Windows;
using Library.Data;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Data.Client.Model;
using Library.MQTT;
using System.Collections.Concurrent;
using UnifiedAutomation.UaBase;
using UnifiedAutomation.UaClient;
using System.Security.Cryptography.X509Certificates;
using ALNEVIO.RSProduction.Utils;
using System.Data;


namespace Component.IOInterface
{
    #region DataInterfaceProxies

    public abstract partial class DataInterfaceBase : IIOUnit
    {
        private void WriteInputValues()
        {
            // Taken once, so every input written in this pass gets the same LastWrite stamp.
            var now = RSDateTime.Now;
            var inputItems = ((RSReferenceCollectionBase)(CurrentDataInterfaceEntity.Inputs)).Where(x => x.EntityTypeID == DataInterfaceTypes.ValueInput).ToList<dynamic>();
            // Only the first item is checked for a WriteValue property, so all filtered inputs are
            // treated as having the same shape; an empty list skips the pass.
            if (inputItems.FirstOrDefault() != null && TypeHelper.PropertyExist(inputItems.FirstOrDefault(), "WriteValue"))
            {
                foreach (dynamic inputItem in inputItems)
                {
                    try
                    {
                        // Blank or whitespace-only means nothing is pending.
                        if (inputItem.WriteValue.Trim() != "")
                        {
                            // On a mismatch WriteValue is left as it is, so the same value is
                            // tried again on the next pass.
                            if (WriteValue(inputItem.WriteValue, inputItem) == inputItem.WriteValue)
                            {
                                inputItem.WriteValue = "";
                                inputItem.LastWrite = now;
                            }
                            else
                            {
                                _environment.Log.Error("Error while writing value " + inputItem.WriteValue.ToString() + " On input " + inputItem.Caption + " no exception available", LogSection);
                                inputItem.Errormessage = "Could not write value. Value will not change";
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // This guard keeps a failure while logging or recording the error from
                        // leaving the loop, so the remaining inputs are still processed.
                        try
                        {
                            _environment.Log.UnhandledException("Error while writing value " + inputItem.WriteValue.ToString() + " On input " + inputItem.Caption, ex, LogSection);
                            inputItem.Errormessage = ex.Message;
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
    }

    #endregion
}
