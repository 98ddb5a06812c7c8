/*
 * Gathers a producing unit's power readings, its energy, cost and CO2e totals, its stops and its
 * per-article data in one object. Instances nest: Parent points up, PowerSources lists child
 * instances, and SelectedPowerSources holds another collection of them. Most list properties start
 * empty, but status and OEE intervals start null.
 */
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public sealed class ProducingUnitPowerData
    {
        public IRSProxyItem ProducingUnit { get; set; }

        public double TotalkWh { get; set; }
        public double TotalCost { get; set; }
        public double TotalCO2e { get; set; }

        public double WasteTotalkWh { get; set; }
        public double WasteTotalCost { get; set; }
        public double WasteTotalCO2e { get; set; }

        public List<DataLogValue> WattValues 
        { 
            get;
            set;
        } = new List<DataLogValue>();

        public List<DataLogValue> KiloWattHourValues
        {
            get;
            set;
        } = new List<DataLogValue>();

        /// <summary>
        /// Starts null, unlike the lists around it, so readers must check for null before
        /// enumerating. This also lets an unset value be told apart from an empty list of
        /// intervals.
        /// </summary>
        public List<ProductionStatusInterval> ProductionStatusIntervals
        {
            get;
            set;
        } = null;

        /// <summary>
        /// Also null by default, so the same null check is needed before use.
        /// </summary>
        public List<PreparedIntervalDataItem> OEEIntervals
        {
            get;
            set;
        } = null;

        public double MaxWatt { get; set; }
        public double LastWatt { get; set; }
        public string Name { get; set; }

        public List<StopDataItem> StopData
        {
            get;
            set;
        } = new List<StopDataItem>();

        /// <summary>
        /// ArticleData and ArticleIntervals share the element type but are separate lists, and each
        /// starts empty.
        /// </summary>
        public List<ArticleData> ArticleData
        {
            get;
            set;
        } = new List<ArticleData>();

        public ProducingUnitPowerData Parent { get; set; }
        public List<ArticleData> ArticleIntervals { get; set; } = new List<ArticleData>();

        public Guid EnergyType { get; set; }
        public List<DataLogValue>  KiloWattHourValuesPerHour { get; set; } = new List<DataLogValue>();

        public double WattHourThreshold
        {
            get;
            set;
        }

        public double WattThreshold
        {
            get;
            set;
        }

        public Guid PowerSource
        {
            get;
            set;
        }

        /// <summary>
        /// Child instances of the same type form a tree whose nodes can point back through Parent.
        /// Nothing here sets Parent, so it must be assigned when a child is added.
        /// </summary>
        public ObservableCollection<ProducingUnitPowerData> PowerSources 
        { 
            get;
            set;
        } = new ObservableCollection<ProducingUnitPowerData>();

        public RangeObservableCollection<ProducingUnitPowerData> SelectedPowerSources
        {
            get;
            set;
        } = new RangeObservableCollection<ProducingUnitPowerData>();

        public bool IsSelected { get; set; }
        public bool Stack { get; set; }
    }
}
