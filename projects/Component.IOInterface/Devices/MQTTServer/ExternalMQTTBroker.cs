/*
 * Declares an ExternalMQTTBroker class in the MQTTServer namespace that has no members.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Library.DataRepositoryShared.Syncronization;
using Library.MQTT;
using Module.IOInterface.Code;

namespace Component.IOInterface.Devices.MQTTServer
{
    public class ExternalMQTTBroker
    {

    }
}
