/*
 * Records debug statistics for one input of this IO unit. It finds the input whose IdNumber
 * matches the given ID in the interface instance's Inputs collection, then updates either its
 * up-side or down-side fields according to flank; unknown inputs and inputs without Debug set are
 * ignored.
 */
using System;
using System.Linq;
using Module.IOInterface.Code;
using System.Diagnostics;
using System.Dynamic;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Integration.IOInterface
{
    public partial class RSIoT : IIOUnit
    {
        #region private functions

        /////////////////////////////////////////////////////////////////////////////////////////
        // DebugDataUpdate
        /////////////////////////////////////////////////////////////////////////////////////////
        private void DebugDataUpdate(int inputID, bool flank, long numberOfEvents, DateTime lastTimeStamp)
        {
            // Get the Input that originate the DerbugData update
            dynamic currentInput = ((RSReferenceCollectionBase)IOInterfaceInstance.Inputs).FirstOrDefault((dynamic x) => x.IdNumber == inputID);

            // The null check must come first, because short-circuiting avoids reading Debug
            // through a null dynamic reference.
            if (currentInput != null && currentInput.Debug)
            {
                // Update LastEvent and the UpEventsCounter
                if (flank == true)
                {
                    currentInput.LastUpEvent = lastTimeStamp;
                    // The counter accumulates, so 5 plus numberOfEvents 3 gives 8.
                    currentInput.UpEventsCounter += numberOfEvents;
                }
                else
                {
                    // A false flank records the timestamp and count on the down-side fields
                    // instead.
                    currentInput.LastDownEvent = lastTimeStamp;
                    currentInput.DownEventsCounter += numberOfEvents;
                }
            }
        }
        #endregion
    }
}
