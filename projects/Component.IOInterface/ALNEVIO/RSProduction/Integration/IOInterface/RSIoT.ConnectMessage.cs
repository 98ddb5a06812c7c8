/*
 * Handles a connect message from an IoT unit by parsing its JSON payload and counting the
 * reconnect as either a restart or a lost connection. It passes the payload's vibration and input
 * hashes to verification methods and resends each group of settings that fails its check. It names
 * an unnamed unit, stores the reported hardware version and sends a version reply and the cycle
 * time. For hardware versions above 1 it then re-applies energy metering to qualifying inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Utils.JSON;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.IO.Ports;
using Library.MQTT;
using System.Data;
using System.Xml.Serialization;
using Module.IOInterface.Code;

namespace ALNEVIO.RSProduction.Integration.IOInterface
{
    public partial class RSIoT : IIOUnit
    {
        private void ExecuteConnectMessage(MQTTMessage message)
        {
            MQTTConnectMessage msg = JsonService.ParseTo<MQTTConnectMessage>(message.Payload);

            // Only a reset value of 1 counts as a restart; any other value, including 0, counts as
            // a lost connection.
            if (msg.reset == 1)
            {
                Environment.Log.Warning(IOInterfaceInstance.Caption + " reconnected after reset");
                IOInterfaceInstance.NumberOfRestarts++;
            }
            else
            {
                Environment.Log.Information(IOInterfaceInstance.Caption + " reconnected");
                IOInterfaceInstance.NumberOfLostConnections++;
            }

            // Both checks run before anything is sent, and each group is resent on its own, only
            // when its own check fails.
            bool energySettingsValid = VerifyEnergyInputSettings(msg.vibrationHash);
            bool inputSettingsValid = VerifyInputSettings(msg.inputHash);
            log.Information("Energyinput settings verified = " + energySettingsValid.ToString() + " Input settings verified = " + inputSettingsValid.ToString(), "ExecuteConnectMessage");
            if (!energySettingsValid)
            {
                SendEnergyInputSettings();
            }
            if (!inputSettingsValid)
            {
                SendInputSettings();
            }

            // A unit that already has a name keeps it, so this naming happens only on the first
            // connect.
            if (IOInterfaceInstance.Name == "")
            {
                if (msg.unitname != null && msg.unitname != "")
                {
                    IOInterfaceInstance.Name = msg.unitname + " / " + currentPort;
                }
                else
                {
                    IOInterfaceInstance.Name = "New RSIoT " + RSDateTime.Now.ToString() + " / " + currentPort;
                }
            }

            // Stored before the version check below, which depends on this value.
            hardwareVersion = msg.hardwareVersion;

            //confirm to IoT that this version is a MQTT version
            var sm = new MQTTMessage();
            sm.Topic = ServerVersionTopic;
            sm.MessageCreated = RSDateTime.Now;
            sm.Payload = "{ \"version\": 2}";
            MQTTManager.Current.AddMessage(sm);

            SendCycleTimeMessage();
            if (hardwareVersion > 1)
            {
                // IdNumber and Multiplier are resolved at runtime. For example, an input with
                // IdNumber 8 and Multiplier 0.5 gets energy metering, while one with Multiplier 0
                // is skipped.
                foreach (dynamic input in ((RSReferenceCollectionBase)IOInterfaceInstance.Inputs).Where(x => ((dynamic)x).IdNumber >= 8).ToList())
                {
                    if (input.Multiplier > 0)
                    {
                        SetEnergyMetering(input);
                    }
                }
            }
        }
    }
}
