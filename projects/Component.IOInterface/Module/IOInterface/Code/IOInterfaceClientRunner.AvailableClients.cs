/*
 * Builds the list of IO device types a runner can offer by constructing one instance of each known
 * device class and keeping those whose constructors succeed. Each construction has its own try
 * block, so a device that throws is left out while the later ones are still tried, and the list
 * keeps the order of the attempts. Failures of the OPC, RSIoT and MQTT broker devices are written
 * to _log, while failures of the Omron and FileRowCounter devices are dropped silently. The class
 * also holds two static fields shared by all runner instances.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using System;
using ALNEVIO.RSProduction.Integration.IOInterface;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using Component.IOInterface.Devices.OPCServer;
using ALNEVIO.RSProduction.Framework.Services;

namespace Module.IOInterface.Code
{
    /// <summary>
    /// Gibt die Möglichkeit nachzusehen ob und wann Verbindung zu einem Client hergestellt oder autogestartet wird.
    /// </summary>
    public partial class IOInterfaceClientRunner
    {
        /// <summary>
        /// Gets a list of available IO devices instances.
        /// </summary>
        /// <returns></returns>
        public List<IIOUnit> GetAvailableClients()
        {
            // A new list and new device instances are built on every call, and the list is empty
            // if every constructor throws.
            List<IIOUnit> clients = new List<IIOUnit>();
            // A separate try per device keeps one failing constructor from stopping the devices
            // after it.
            try
            {
                // The runner's _log is passed into this device, but the PB variant below is built
                // without it.
                var unit = new ALNEVIO.RSProduction.Integration.IOInterface.Omron_CP1L_L14D11_Ethernet(_log);
                clients.Add(unit);
            }
            catch 
            {

            }

            try
            {
                var unit = new ALNEVIO.RSProduction.Integration.IOInterface.Omron_CP1L_L14D11_PB_Ethernet();
                clients.Add(unit);
            }
            catch
            {
            }
            try
            {
                var unit = new ALNEVIO.RSProduction.Integration.IOInterface.Omron_CP1L_USB(_log);
                clients.Add(unit);
            }
            catch
            {

            }


            try
            {
                var unit = new Component.IOInterface.Devices.OPCServer.GenericOPCServer();
                clients.Add(unit);
            }
            catch (Exception ex)
            {
                // From here on, failures are logged with the method name as context, unlike the
                // silent Omron blocks above.
                _log.Error("Adding OPCServer", ex, "GetAvailableClients");
            }

            try
            {
                var unit = new Component.IOInterface.Devices.OPCServer.SinumerikOPCServer();
                clients.Add(unit);
            }
            catch (Exception ex)
            {
                _log.Error("Adding Sinumerik OPCServer", ex, "GetAvailableClients");
            }

            try
            {
                var unit = new OPCUA();
                clients.Add(unit);
            }
            catch (Exception ex)
            {
                _log.Error("Adding UA OPCServer", ex, "GetAvailableClients");
            }


            try
            {
                var unit = new ALNEVIO.RSProduction.Integration.IOInterface.RSIoT(_log);

                clients.Add(unit);
            }
            catch (Exception ex)
            {
                _log.Error("Adding RSIoT", ex, "GetAvailableClients");
            }
            try
            {
                var mqttBroker = new Component.IOInterface.Devices.MQTTBroker.RSMQTTBroker();
                clients.Add(mqttBroker);
            }
            catch (Exception ex)
            {
                _log.Error("Adding RSMQTTBroker", ex, "GetAvailableClients");
            }
            try
            {
                // A failure here is swallowed, so a missing FileRowCounter leaves no log entry.
                var unit = new Component.IOInterface.Devices.FileRowCounter.FileRowCounter();
                clients.Add(unit);
            }
            catch
            {

            }

            // Holds only the instances whose constructors returned, in the order they were tried.
            return clients;
        }

        #region private member

        /// <summary>
        /// Static, so a single list is shared by all runner instances and starts out empty.
        /// </summary>
        private static List<IOInterfaceUnit> _interfaceList = new List<IOInterfaceUnit>();

        #endregion

        #region Create Runner Settings Dialog

        /// <summary>
        /// Public, static and null until assigned, so readers must check for null before use.
        /// </summary>
        public static List<IRSProxyItem> IOInterfaceSettings = null;

        #endregion
    }
}
