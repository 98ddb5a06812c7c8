/*
 * Runs one connection pass for a data interface: it refreshes the input numbers and, when
 * connected, stamps the entity's LastReading and saves it, returning true after a 20-second pause.
 * When not connected it saves the entity unchanged and returns false. Errors are written into the
 * entity's status and logged. Dispose sets the cancellation flag before disconnecting.
 */
using System;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Module.IOInterface.Code;
using ALNEVIO.RSProduction.Data.Client.Model;
using System.Threading;

namespace Component.IOInterface
{
    public abstract partial class DataInterfaceBase : IIOUnit
    {
        public bool doConnection()
        {
            DateTime now;
            dynamic dynamicEntity;

            try
            {
                now = RSDateTime.Now;
                SetAllInputNumbers();
                if (Connected)
                {
                    // lastInputRead is seeded only while still unset, and only from a stored
                    // reading newer than seven days; a two-week-old reading leaves it at default.
                    if (lastInputRead == default(DateTime) && CurrentDataInterfaceEntity.LastReading != null
                        && CurrentDataInterfaceEntity.LastReading > RSDateTime.Now.AddDays(-7))
                    {
                        lastInputRead = CurrentDataInterfaceEntity.LastReading;                        
                    }
                    CurrentDataInterfaceEntity.LastReading = now;
                    _environment.Model.Save(CurrentDataInterfaceEntity);
                }
                else
                {
                    _environment.Model.Save(CurrentDataInterfaceEntity);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // The status becomes "Error", a timestamp and a newline, and the exception message
                // is appended after it.
                CurrentDataInterfaceEntity.CurrentStatus = "Error " + RSDateTime.Now.ToString() + "\n";
                dynamicEntity = CurrentDataInterfaceEntity;
                dynamicEntity.CurrentStatus += ex.Message;

                _environment.Log.UnhandledException("Error in DoConnection", ex, LogSection);
                return false;
            }
            // Only a successful connected pass waits here; every failure path returns at once.
            Thread.Sleep(20000);
            return true;
        }
        
        public virtual void Dispose()
        {
            _environment.Log.Information("Disposing " + UnitModel + "-Client " + CurrentDataInterfaceEntity.Caption, LogSection);
            cancelExecution = true;
            Disconnect();
        }

        public virtual bool DisableInputStatusRead
        {
            get
            {
                return true;
            }
        }
        
    }
}
