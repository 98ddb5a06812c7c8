/*
 * Builds outgoing MQTT messages for the RSIoT unit and queues each on the shared
 * MQTTManager.Current, stamped with RSDateTime.Now. Calibration and cycle-time messages are queued
 * only while vibrationAnalyzisActive is set, and otherwise nothing is sent. The update message is
 * always queued and reports the installed RSIoT version.
 */
using Library.MQTT;
using System;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Module.IOInterface.Code;

namespace ALNEVIO.RSProduction.Integration.IOInterface
{ 
    public partial class RSIoT : IIOUnit
    {
        private void SendCalibrationMessage()
        {
            if (vibrationAnalyzisActive)
            {
                var message = new MQTTMessage();

                message.Topic = CommandTopic;
                message.MessageCreated = RSDateTime.Now;
                message.Payload = "{\"command\": \"restart_analyzis\" }";

                MQTTManager.Current.AddMessage(message);
            }
        }

        private void SendCycleTimeMessage()
        {
            if (vibrationAnalyzisActive)
            {
                var message = new MQTTMessage();

                message.Topic = ArticleTopic;
                message.MessageCreated = RSDateTime.Now;

                // The payload is joined as text, so with no current article the article field is
                // an empty string; article ID 42 gives "article": "42".
                message.Payload = "{\"article\": \"" + (currentArticle != null ? currentArticle.ID.ToString() : "") + "\",\"cycletime\":" + (currentWorktime != null ?  currentWorktime.ProductionData.OptimalCycleTime : "") + " }";

                MQTTManager.Current.AddMessage(message);
            }
        }

        private void SendUpdateMessage()
        {
            // The flag is reset before the version lookup, so each call clears the pending update
            // request whether or not a version is installed.
            IOInterfaceInstance.Update = false;

            var version = Environment.Installation.RSIoTVersion;

            var message = new MQTTMessage();

            message.Topic = UpdateTopic;
            message.MessageCreated = RSDateTime.Now;

            if (version == null)
            {
                message.Payload = "{\"version\": \"NA\"}";
            }
            else
            {
                message.Payload = "{\"version\": \"" + version.Version + "\",\"urloverride\": \"" + version.BinFileURL + "\"}";
            }
            
            MQTTManager.Current.AddMessage(message);
        }
    }
}
