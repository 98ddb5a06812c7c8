using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Data.Repository;
using ALNEVIO.RSProduction.Framework.SmartDevices.UserComponents.Code;
using ALNEVIO.RSProduction.Framework.SmartDevices.UserComponents.Attribute;
using ALNEVIO.RSProduction.Framework.SmartDevices.UserComponents.Event.EventArgs;
using ALNEVIO.RSProduction.Framework.SmartDevices.UserComponents;
using ALNEVIO.RSProduction.Framework.SmartDevices.UserComponents.Code.EquipmentService;
using ALNEVIO.RSProduction.Extend.Framework.Primitives;
using ALNEVIO.RSProduction.Framework.Communication.OPC;
using System;
using Library.DataRepositoryShared.Syncronization;
using Module.IOInterface.Code;

namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class OPCServer : IIOUnit
    {
        private partial class InputReader
        {
            /// <summary>
            /// Queues one run of this reader's WorkerThread on the given list; each call adds
            /// another entry, so calling twice queues two runs.
            /// </summary>
            public void AddNewAction(ThreadsafeGenericList<Action> ActionList)
            {
                // Only enqueues; nothing runs here. The same list is passed on so the worker can
                // queue its next run there.
                ActionList.AddItem(() => this.WorkerThread(ActionList));
            }
        }
    }
}
