/*
 * Registers one energy-metering input as two persisted MQTT data tags, one for total energy and
 * one for power. Their topics are built from the installation ID, the class's current port and the
 * input number. Each tag gets a new metric only when it has none. A power-source item linking both
 * metrics is created only when no existing source already uses the power metric, so calling this
 * again for the same input reuses those items.
 */
using System;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Module.IOInterface.Code;

namespace ALNEVIO.RSProduction.Integration.IOInterface
{
    public partial class RSIoT : IIOUnit
    {
       
        private void SetEnergyMetering(dynamic currentInput)
        {
            Environment.Log.Information("Setting up energymetering for input " + currentInput.IdNumber + " on IOInterface " + currentInput.IOInterface.Caption);
            // The meter index in the topic is IdNumber minus 9, so input 10 publishes under
            // .../emeter/1/total and .../emeter/1/power. currentPort is class state and must be
            // set before this call.
            string tagname = "rsproduction/rsiot/" + Environment.InstallationID.ToString() + "/" + currentPort + "/emeter/" + (currentInput.IdNumber - 9) + "/total";
            string tagname_pwr = "rsproduction/rsiot/" + Environment.InstallationID.ToString() + "/" + currentPort + "/emeter/" + (currentInput.IdNumber - 9) + "/power";

            var inputPower = CreateMQTTDataTag(tagname_pwr);

            var inputEnergy = CreateMQTTDataTag(tagname);
            // The names are reassigned on every call, so a changed interface name or input caption
            // updates both tags.
            inputEnergy.Name = "Total energy " + currentInput.IOInterface.Name + " " + currentInput.Caption.ToString();
            inputPower.Name = "Power " + currentInput.IOInterface.Name + " " + currentInput.Caption.ToString();

            inputEnergy.Persist = true;
            inputPower.Persist = true;

            // The energy metric and its parser are created only when the tag has no metric yet.
            if (inputEnergy.IOMetric == null)
            {
                dynamic energyMetric = Environment.Model.CreateNew(new Guid("c00d9daf-3241-40e8-b2ab-6c95dce5ce8f"));
                energyMetric.PhysicalUnit = Environment.Model.GetItem(new Guid("b234bc74-d06f-4ad7-8177-38f5cff85ba1"));
                energyMetric.PhysicalQuantity = Environment.Model.GetItem(new Guid("9ce70e75-7ef4-4be2-8401-d8d1c167f184"));

                dynamic parser = Environment.Model.CreateNew(new Guid("8e6adbe8-8001-4c5f-800e-f3f51d4c2738"));
                parser.Name = "Summary parser " + currentInput.IOInterface.Name + " " + currentInput.Caption.ToString();
                // The parser is saved first, then assigned to the metric, and the metric is saved
                // afterwards.
                Environment.Model.Save(parser);

                energyMetric.ValueParser = parser;
                energyMetric.Name = "Energy " + currentInput.IOInterface.Name + " " + currentInput.Caption.ToString() + " Wh";

                Environment.Model.Save(energyMetric);
                inputEnergy.IOMetric = energyMetric;
            }

            if (inputPower.IOMetric == null)
            {
                dynamic powerMetric = Environment.Model.CreateNew(new Guid("c00d9daf-3241-40e8-b2ab-6c95dce5ce8f"));
                powerMetric.PhysicalUnit = Environment.Model.GetItem(new Guid("4a35726f-4d46-4a67-aea9-310310cd7c9c"));
                powerMetric.PhysicalQuantity = Environment.Model.GetItem(new Guid("39a58bfe-1144-4d9b-b7f6-e442045da4ff"));
                powerMetric.Name = "Power " + currentInput.IOInterface.Name + " " + currentInput.Caption.ToString() + " W";

                Environment.Model.Save(powerMetric);
                inputPower.IOMetric = powerMetric;
            }

            // The tags are saved after the metric blocks so that any newly assigned metrics are
            // stored with them.
            Environment.Model.Save(inputEnergy);
            Environment.Model.Save(inputPower);

            // Whether a source is reused depends only on the power metric. An existing source
            // keeps its WattHourSerie, name and other settings unchanged.
            dynamic powerSource = Environment.Model.GetItems(new Guid("efdba573-8467-4a48-b94e-bd1a6bede895"), true).FirstOrDefault(x => ((dynamic)x).WattSerie == inputPower.IOMetric);
            if (powerSource == null)
            {
                powerSource = Environment.Model.CreateNew(new Guid("efdba573-8467-4a48-b94e-bd1a6bede895"));
                powerSource.WattSerie = inputPower.IOMetric;
                powerSource.WattHourSerie = inputEnergy.IOMetric;
                powerSource.Name = "Power source " + currentInput.IOInterface.Name + " " + currentInput.Caption.ToString();
                powerSource.Distribution = 1;
                powerSource.EnergyType = Environment.Model.GetItem(new Guid("c8752320-5917-4710-be3b-2f70b551e33c"));
                Environment.Model.Save(powerSource);
            }

        }

       
    }
}
