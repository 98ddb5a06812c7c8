/*
 * Copies threshold, count and multiplier settings from an MQTT JSON payload onto the input whose
 * IdNumber matches, saves it, then sends the input settings and, for a non-zero multiplier, energy
 * metering settings.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Utils.JSON;
using Library.MQTT;
using Module.IOInterface.Code;
using System;
using System.Dynamic;
using System.Linq;

namespace ALNEVIO.RSProduction.Integration.IOInterface
{
	public partial class RSIoT : IIOUnit
	{
        private void ExecuteAccDataSettingsMessage(MQTTMessage message)
        {
            dynamic payloadObject = JsonService.ParseToExpando(message.Payload);
			// A payload whose inputNumber matches no input leaves input null, so the message is
			// ignored.
			var input = ((RSReferenceCollectionBase)IOInterfaceInstance.Inputs).FirstOrDefault<dynamic>(x => x.IdNumber == payloadObject.inputNumber);

            if (input != null)
            {
                // The flag stays true only while the fields are set and saved, and is cleared
                // before SetInputSettings runs.
                disableSendAccSettings = true;
                input.LowerThreshold = payloadObject.lowerThreshold;
                input.UpperThreshold = payloadObject.upperThreshold;
                input.OnThresholdCount = Convert.ToInt32(payloadObject.onThresholdCount);
                input.OffThresholdCount = Convert.ToInt32(payloadObject.offThresholdCount);
                input.Multiplier = Convert.ToInt32(payloadObject.multiplier);
                // Power factor and reference voltage are optional together; both are read only
                // when a powerfactor key exists.
                if (((ExpandoObject)payloadObject).HasExpandoProperty("powerfactor"))
                {
                    input.PowerFactor = Convert.ToDouble(payloadObject.powerfactor);
                    input.ReferenceVoltage = Convert.ToDouble(payloadObject.referencevoltage);
                }
                Environment.Model.Save(input);
                disableSendAccSettings = false;
                SetInputSettings(input);
                // A multiplier of 0 sends only the input settings, with no energy metering call.
                if (input.Multiplier != 0)
                {
                    SetEnergyMetering(input);
                }
            }
        }
	}
}
