/*
 * Starts three background tasks, for input information, input reading and status, for one data
 * interface entity, and logs messages that end with that entity's name and ID. Initialize starts
 * them once; a repeat call only logs.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Module.IOInterface.Code;
using System;

using System.Threading.Tasks;

namespace Component.IOInterface
{
    public abstract partial class DataInterfaceBase : IIOUnit
    {      
        #region Methods
        public void LogMessage(string message)
        {
            // The entity is read dynamically, so Name and ID are resolved at run time; the message
            // is joined straight onto the name with no separator.
            _environment.Log.Information(message + ((dynamic)CurrentDataInterfaceEntity).Name + " " + ((dynamic)CurrentDataInterfaceEntity).ID.ToString(), LogSection);
        }       

        public void LogException(string message, Exception ex)
        {
            _environment.Log.SevereUnhandledException(message + ((dynamic)CurrentDataInterfaceEntity).Name + " " + ((dynamic)CurrentDataInterfaceEntity).ID.ToString(), ex, LogSection);
        }
        public virtual void Initialize(IRSProxyItem currentDataInterface)
        {
            // Only these two task fields are checked; the status task is not.
            if (this.UpdateInputInformation == null && this.DoReadInputs == null)
            {
                // Set before the first log call, since logging reads this entity's Name and ID.
                this.CurrentDataInterfaceEntity = currentDataInterface;

                MaxMonitoredItemsPerSubscription = 40;

                LogMessage("Starting UpdateInputInformation Thread");
                // The started tasks are stored, not awaited, so Initialize returns at once.
                this.UpdateInputInformation = Task.Factory.StartNew(() => this.UpdateInputInformationMethod());

                this.LogMessage("Starting Read inputs Thread");
                this.DoReadInputs = Task.Factory.StartNew(() => this.DoReadInputsMethod());

                this.LogMessage("Starting Update Status Thread");
                this.UpdateInputStatus = Task.Factory.StartNew(() => this.UpdateStatusMethod());
            }
            else
                this.LogMessage(this.UnitModel + " already initialized ");
        }
        #endregion
    }
}
