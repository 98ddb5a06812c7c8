using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Utils;
using Library.MQTT;
using Microsoft.Practices.Unity;
using System.Globalization;

namespace Component.MQTTBroker.Services
{
    /// <summary>
    /// Reads the value of an MQTT message for the IO metric of its topic tag: a payload that is a
    /// number becomes a measure of the tag's metric at the time the message was created.
    /// </summary>
    public class MQTTValueParser
    {
        public void HandleMQTTMessage(dynamic tag, MQTTMessage message)
        {
            if (!TypeHelper.PropertyExist(tag, "IOMetric") || tag.IOMetric == null)
            {
                return;
            }

            if (double.TryParse(message.Payload, NumberStyles.Any, CultureInfo.InvariantCulture, out double value))
            {
                var metrics = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Container.Resolve<IIOMetricServiceClient>();
                metrics.AddMeasure(tag.IOMetric, message.MessageCreated, value);
            }
        }
    }
}
