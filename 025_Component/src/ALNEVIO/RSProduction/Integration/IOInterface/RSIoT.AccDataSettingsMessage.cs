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
			var Settings = ((RSReferenceCollectionBase)IOInterfaceInstance.Inputs).FirstOrDefault<dynamic>(x => x.IdNumber == payloadObject.inputNumber);

            if (Settings != null)
            {
                // The flag is raised only while the input is saved and is cleared before
                // SetInputSettings, so the settings are still pushed to the device afterwards.
                disableSendAccSettings = true;
                Settings.LowerThreshold = payloadObject.lowerThreshold;
                Settings.UpperThreshold = payloadObject.upperThreshold;
                // Missing keys throw at runtime through the dynamic binder, while a JSON null
                // becomes 0 through Convert.
                Settings.OnThresholdCount = Convert.ToInt32(payloadObject.onThresholdCount);
                Settings.OffThresholdCount = Convert.ToInt32(payloadObject.offThresholdCount);
                Settings.Multiplier = Convert.ToInt32(payloadObject.multiplier);
                // Only the powerfactor key is checked, so a payload that has it must also carry
                // referencevoltage.
                if (((ExpandoObject)payloadObject).HasExpandoProperty("powerfactor"))
                {
                    Settings.PowerFactor = Convert.ToDouble(payloadObject.powerfactor);
                    Settings.ReferenceVoltage = Convert.ToDouble(payloadObject.referencevoltage);
                }
                Environment.Model.Save(Settings);
                disableSendAccSettings = false;
                SetInputSettings(Settings);
                // A multiplier of 0 leaves energy metering untouched.
                if (Settings.Multiplier != 0)
                {
                    SetEnergyMetering(Settings);
                }
            }
        }
	}
}
