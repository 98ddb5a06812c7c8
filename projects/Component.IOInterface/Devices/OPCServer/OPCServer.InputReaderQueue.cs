/*
 * Lets an input reader queue its own worker routine as a deferred action on a shared thread-safe
 * list.
 */
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;
using Library.DataRepositoryShared.Syncronization;
using Module.IOInterface.Code;

namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class OPCServer : IIOUnit
    {
        private partial class InputReader
        {
            public void AddNewAction(ThreadsafeGenericList<Action> ActionList)
            {
                // The lambda captures this reader and the same list, so WorkerThread receives that
                // list when invoked.
                ActionList.AddItem(() => this.WorkerThread(ActionList));
            }
        }
    }
}
