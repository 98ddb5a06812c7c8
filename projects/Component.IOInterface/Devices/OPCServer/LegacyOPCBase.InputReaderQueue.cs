using System;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Library.DataRepositoryShared;
using Library.DataRepositoryShared.Syncronization;
using Module.IOInterface.Code;
using OpcLabs.EasyOpc.DataAccess.OperationModel;
using OpcLabs.EasyOpc.DataAccess;

namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class LegacyOPCBase : IIOUnit
    {
        #region InputReader

        partial class InputReader
        {
            /// <summary>
            /// Adds an action to the supplied list that runs the worker on that list
            /// </summary>
            /// <param name="ActionList">List for actions to happen on</param>
            public void AddNewAction(ThreadsafeGenericList<Action> ActionList)
            {
                // The queued action captures the same list it is added to, so when it runs the
                // worker processes that shared list rather than a copy; each call queues one more
                // worker run over the same pending actions.
                ActionList.AddItem(() =>
                {
                    // Runs only when the queued action is invoked, not when AddNewAction is
                    // called.
                    WorkerThread(ActionList);
                });
            }
        }

        #endregion
    }
}
