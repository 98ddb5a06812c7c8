/*
 * Holds the totals and time series of an energy result over a span as a protobuf-net contract:
 * kWh, cost and CO2e, both overall and split into waste and production, plus per-unit data, stops
 * and thresholds. The class only stores values, and whatever fills it computes them. The
 * ProtoMember tags fix each member's number in the serialized form.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ALNEVIO.RSProduction.Framework.Collections;

using System.Runtime.CompilerServices;
using Library.DataRepositoryShared;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    [ProtoContract]
    public class PowerResults
    {
        /// <summary>
        /// Each tag number identifies its member in the serialized bytes, so renumbering or reusing
        /// a tag makes earlier data land in the wrong member or be dropped.
        /// </summary>
        [ProtoMember(30)]
        public double TotalkWh { get; set; }
        [ProtoMember(31)]
        public double TotalCost { get; set; }

        [ProtoMember(33)]
        public double TotalCO2e { get; set; }

        [ProtoMember(34)]
        public double WattHourThreshold { get; set; }
        [ProtoMember(35)]
        public double WattThreshold { get; set; }

        [ProtoMember(36)]
        public List<DataLogValue> TotalWattHourValues { get; set; }
        [ProtoMember(37)]
        public List<DataLogValue> CostValues { get; set; }
        [ProtoMember(38)]
        public List<DataLogValue> EmissonValues { get; set; }


        /// <summary>
        /// Start and End keep plain backing fields with no extra logic, and the tags sit on the
        /// properties, so serialization goes through the getters and setters.
        /// </summary>
        private DateTime start;
        [ProtoMember(40)]
        public DateTime Start
        {
            get { return this.start; }
            set
            {
                this.start = value;
            }

        }
        private DateTime end;
        [ProtoMember(41)]
        public DateTime End
        {
            get { return this.end; }
            set
            {
                this.end = value;
            }

        }


        [ProtoMember(42)]
        public List<StopDataItem> TotalStopData { get; set; }
        [ProtoMember(43)]
        public double WasteTotalCO2e { get; set; }
        [ProtoMember(44)]
        public double AverageCO2eFactor { get; set; }
        [ProtoMember(45)]
        public double WasteTotalCost { get; set; }
        [ProtoMember(46)]
        public double WasteTotalkWh { get; set; }
        [ProtoMember(47)]
        public double ProductionTotalkWh { get; set; }
        [ProtoMember(48)]
        public double ProductionTotalCost { get; set; }
        [ProtoMember(49)]
        public double ProductionTotalCO2e { get; set; }
        /// <summary>
        /// Unlike the other lists, which stay null until set, this one starts empty, so callers can
        /// add to it without a null check.
        /// </summary>
        [ProtoMember(50)]
        public List<ProducingUnitPowerData> ProducingUnitData { get; set; } = new List<ProducingUnitPowerData>();
        [ProtoMember(51)]
        public double AverageCost { get; set; }
        [ProtoMember(52)]
        public double TotalMaxWatt { get; set; }
        [ProtoMember(53)]
        public double LastWatt { get; set; }
        [ProtoMember(54)]
        public List<DataLogValue> TotalWattValues { get; set; }
        [ProtoMember(55)]
        public List<DataLogValue> TotalWattHourValuesPerHour { get; set; }
        [ProtoMember(56)]
        public string Currency { get; set; }
    }

}
