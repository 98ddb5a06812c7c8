/*
 * Handles input-status reports from an IOInterfaceUnit by finding the RSIOInterface entity whose
 * IdNumber matches the reported interface id. It refreshes that entity's LastContact at most once
 * every five seconds, and only while the unit has a current interface that is not limited to
 * direct status and has a zero error counter. It then walks the reported status array and updates
 * the matching inputs, raising an up or down event for each one. Any exception is logged rather
 * than passed on.
 */
using DataRepositoryShared;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Module.IOInterface.Code
{
    public partial class IOInterfaceClientRunner
    {
        private void NewUnit_InputStatus(object sender, IOInterfaceInputStatusEventArgs e)
        {
            #region NewUnit_InputStatus

            try
            {
                dynamic iOInterface = (from dynamic x in _model.GetItems(RSEntityTypes.RSIOInterface, true)
                                    where x.IdNumber == e.IOInterfaceID
                                    select x).FirstOrDefault();
                if (iOInterface != null)
                {
                    var conditionForceUpdate = ((IOInterfaceUnit)sender).CurrentIOInterface != null && !((IOInterfaceUnit)sender).CurrentIOInterface.OnlyDirectStatus && ((IOInterfaceUnit)sender).ErrorCounter == 0;
                    // The time check limits saves: with LastContact at 12:00:00, a report at
                    // 12:00:04 saves nothing, while one at 12:00:05 or later stamps and saves.
                    if (conditionForceUpdate && (iOInterface.LastContact == null || RSDateTime.Now.AddSeconds(-5) >= iOInterface.LastContact))
                    {
                        _dispatcherHelper.Invoke(() =>
                        {
                            iOInterface.LastContact = RSDateTime.Now;
                            _model.Save(iOInterface);
                        });
                    }

                    // Array position i is matched to an input's IdNumber, so inputs whose IdNumber
                    // is outside 0..Length-1 are never touched.
                    for (int i = 0; i < e.InputStatus.Length; i++)
                    {
                        dynamic input = ((RSReferenceCollectionBase)iOInterface.Inputs).Where(x => ((dynamic)x).IdNumber == i).FirstOrDefault();
                        if (input != null)
                        {
                            // Because && binds before ||, the only input skipped is one whose
                            // status is unchanged and whose PulseInputStatus exists and is false.
                            if (e.InputStatus[i] != input.Status || TypeHelper.PropertyExist(input, "PulseInputStatus") && input.PulseInputStatus || TypeHelper.PropertyExist(input, "PulseInputStatus") == false)
                            {
                                input.Status = e.InputStatus[i];
                                // Inverted flips the direction: Status true with Inverted false
                                // raises up, while Status true with Inverted true raises down.
                                if (input.Status != input.Inverted)
                                    _eventDispatcher.RaiseEvent(new IOInterfaceInputStatusChangeUpEvent() { IOInterfaceInput = input,
                                                                                                            TimeStamp = e.timeStamp});
                                else
                                    _eventDispatcher.RaiseEvent(new IOInterfaceInputStatusChangeDownEvent() { IOInterfaceInput = input,
                                                                                                              TimeStamp = e.timeStamp});
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.UnhandledException(ex, "NewUnit_InputStatus");
            }
            #endregion

        }
    }
}
