/*
 * Drives the MQTT link for one IO unit on each call. On the first call that has an interface
 * instance, it replays unhandled messages under the unit's topic base, oldest first. It then
 * subscribes to new MQTT messages and to input property changes, and it sends a learn message on
 * every call. Next it copies the last-received time to the interface and watches input 8 for a
 * cycle-signal action; when the active article changes, it sends a cycle time message. Update and
 * calibration requests go out only if a message arrived within the last 30 seconds, and that same
 * test decides the return value.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Library.MQTT;
using Module.IOInterface.Code;
using System;
using System.Linq;

namespace ALNEVIO.RSProduction.Integration.IOInterface
{
    using DataRepositoryShared;
    using Microsoft.Practices.Unity;

    /// <summary>
    /// Represents a RSIoT item tha manages MQTT message.
    /// </summary>
    public partial class RSIoT : IIOUnit
    {
        /// <summary>
        /// Perform the RS IoT connection for the current <see cref="IRSMachine"/>.
        /// </summary>
        /// <returns>
        /// True if a message has been received from the unit within the last 30 seconds.
        /// False otherwise.
        /// </returns>
        public bool doConnection()
        {
            // Without an interface instance nothing is set up or sent, but the 30-second check
            // below still sets the return value.
            if (IOInterfaceInstance != null)
            {
                if (firstRun)
                {
                    // Handle existing messages
                    foreach (var msg in MQTTManager.Current.ActiveMessages.GetList()
                                                    .Where(x => x.Handled == false && x.Topic.StartsWith(MqttTopicBase))
                                                    .OrderBy(x => x.MessageCreated)
                                                    .ToList())
                    {
                        HandleMQTTMessage(msg);
                    }
                    MQTTManager.Current.MqttMessageAddedTrigger += MQTTMessageManager_MqttMessageAddedTrigger;

                    // Set up for input px changed event handling, to be able to trigger a learn
                    foreach (IRSProxyItem input in (IOInterfaceInstance as dynamic).Inputs)
                    {
                        input.PropertyChanged += Input_PropertyChanged;
                    }

                    // This is cleared only after both subscriptions are made, so later calls skip
                    // the replay and don't attach the handlers a second time.
                    firstRun = false;
                }

                /* Send a learn on each run as we may have lost the connection with the cloud
                 */
                SendLearnMessage();
            }

            if (IOInterfaceInstance != null)
            {
                (IOInterfaceInstance as dynamic).LastContact = lastMessageRecieved;

                // Any exception in the cycle-signal check is swallowed, so the update check and
                // the return value below are still reached.
                try
                {
                    // Only the input with IdNumber 8 is examined; if no input has that number,
                    // FirstOrDefault yields null and vibration analysis is switched off.
                    dynamic proxyItem = (IOInterfaceInstance as dynamic) != null
                        ? ((RSReferenceCollectionBase)(IOInterfaceInstance as dynamic).Inputs).FirstOrDefault(x => (x as dynamic).IdNumber == 8)
                        : null;

                    if (proxyItem != null)
                    {
                        // The item counts only when its action exists, is of the cycle-signal type
                        // and has a producing unit; otherwise nothing changes and
                        // vibrationAnalyzisActive keeps its previous value.
                        var cycleSignalItem = (proxyItem.IOInterfaceInputAction != null
                                               && proxyItem.IOInterfaceInputAction.EntityTypeID == RSEntityTypes.RSCycleSignalAction
                                               && proxyItem.IOInterfaceInputAction.ProducingUnit != null) ? proxyItem : null;

                        if (cycleSignalItem != null)
                        {
                            vibrationAnalyzisActive = true;
                            dynamic activeArticle = null;
                            // The open work interval is the one whose IntervalEnd is null. An
                            // order usage supplies its order's article and an article usage its
                            // own article; any other type or missing link leaves activeArticle
                            // null.
                            dynamic activeWorktime = ((RSReferenceCollectionBase)cycleSignalItem.IOInterfaceInputAction.ProducingUnit.ProducingUnitWorkTime).FirstOrDefault(x => (x as dynamic).IntervalEnd == null);

                            if (activeWorktime != null)
                            {
                                if (activeWorktime.EntityTypeID == RSEntityTypes.RSOrderUsage && activeWorktime.Order != null && activeWorktime.Order.Article != null)
                                {
                                    activeArticle = activeWorktime.Order.Article;
                                }
                                else if (activeWorktime.EntityTypeID == RSEntityTypes.RSArticleUsage && activeWorktime.Article != null)
                                {
                                    activeArticle = activeWorktime.Article;
                                }
                            }

                            // A change, including to or from null, stores the new article and work
                            // time and sends one cycle time message, so an unchanged article isn't
                            // resent.
                            if (activeArticle != currentArticle)
                            {
                                currentArticle = activeArticle;
                                currentWorktime = activeWorktime;
                                SendCycleTimeMessage();
                            }
                        }
                    }
                    else
                    {
                        vibrationAnalyzisActive = false;
                    }
                }
                catch (Exception)
                {
                }
            }

            // Check for update
            if (lastMessageRecieved.AddSeconds(30) > RSDateTime.Now)
            {
                // The update message is sent on every call while Update stays true, because this
                // method never resets it.
                if (IOInterfaceInstance != null && (bool)(IOInterfaceInstance as dynamic).Update)
                {
                    SendUpdateMessage();
                }
                // The request flag is reset before sending, so one request produces one
                // calibration message, sent while the device is communicating.
                if (IOInterfaceInstance != null && (bool)(IOInterfaceInstance as dynamic).TriggerCalibration)
                {
                    (IOInterfaceInstance as dynamic).TriggerCalibration = false;
                    SendCalibrationMessage();
                }
                return true;
            }

            // No message has arrived in the last 30 seconds, so no update or calibration is sent.
            return false;
        }
    }
}
