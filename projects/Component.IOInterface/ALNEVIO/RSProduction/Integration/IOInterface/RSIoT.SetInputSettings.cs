/*
 * Turns one input's settings into a JSON payload and passes it as an MQTTMessage to
 * MQTTManager.Current.AddMessage. Energy inputs get analog threshold, scaling and power fields on
 * AccDataTriggerTopic; every other entity type gets counter and filter fields on
 * InputTriggerTopic.
 */
using System.Dynamic;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Utils.JSON;
using DataRepositoryShared;
using Library.MQTT;
using Module.IOInterface.Code;

namespace ALNEVIO.RSProduction.Integration.IOInterface {
    public partial class RSIoT : IIOUnit {

		private void SetInputSettings(dynamic input) {

			dynamic inputSetting = new ExpandoObject();
			MQTTMessage m = new MQTTMessage();//message to publish config of inputs

			// Only this type check chooses the topic and the field set, so a new input type lands
			// in the counter branch unless it is added here.
			if (input.EntityTypeID == RSEntityTypes.RSIOInterfaceEnergyInput) {
				m.Topic = AccDataTriggerTopic;

				//Analog Input vars
				inputSetting.inputNumber = input.IdNumber;
				inputSetting.absolute = input.Absolute;
				inputSetting.lowerThreshold = input.LowerThreshold;
				inputSetting.upperThreshold = input.UpperThreshold;
				inputSetting.onThresholdCount = input.OnThresholdCount;
				inputSetting.offThresholdCount = input.OffThresholdCount;
				inputSetting.multiplier = input.Multiplier;
				inputSetting.relativeLastValue = input.RelativeLastValue;
				inputSetting.powerfactor = input.PowerFactor;
				inputSetting.referencevoltage = input.ReferenceVoltage;
			}
			else {
				m.Topic = InputTriggerTopic;

				//Counter Input vars
				inputSetting.inputNumber = input.IdNumber;
				inputSetting.counterMaxUpdateTime = input.CounterMaxUpdateTime;
				inputSetting.isCounterInput = input.IsCounterInput;
				// The JSON key is filterTime although the source member is FilterSetting.
				inputSetting.filterTime = input.FilterSetting;
			}

			string payload = JsonService.SerializeToJSON(inputSetting);
			m.Payload = payload;
			// The timestamp marks when the message was queued, not when it is sent.
			m.MessageCreated = RSDateTime.Now;
			MQTTManager.Current.AddMessage(m);
		}
	}
}
