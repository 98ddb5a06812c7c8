/*
 * Keeps the injected services and the cached series and results used to compute power figures, and
 * exposes the computed results through Data. LoadData runs LoadEnergyData to completion on the
 * calling thread, then passes this same instance to the caller's callback so it can read Data.
 * ValidatePowerSources narrows a list of proxy items to those with enough data to use.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Media;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Microsoft.Practices.Unity;
using Deedle;
using System.Net.Http;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class PowerCalculator : IPowerCalculator
    {
        private readonly IEnvironment environment;
        private readonly IUnityContainer container;
        private ConcurrentBag<ProducingUnitPowerData> powerSourceData;
        private List<ProducingUnitPowerData> producingUnitPowerSourceData;
        private PowerResults data;
        private IDictionary<Guid, Series<DateTime, double>> priceSerie;
        private IDictionary<Guid, Series<DateTime, double>> co2efactorsSerie;
        private Series<DateTime, double> fixedCO2eSerie;
        private readonly IIOMetricServiceClient ioMetricClient;
        private readonly ILog log;
        private Series<DateTime, double> spotPriceSerie;
        private double lastEmissonBeforeWindow;
        private double lastPriceBeforeWindow;

        public PowerResults Data
        {
            get
            {
                return data;
            }
        }
        /// <summary>
        /// Each hex string is parsed by ColorConverter into a Color and wrapped in a
        /// SolidColorBrush once, when the instance is built.
        /// </summary>
        private System.Windows.Media.Brush stopStatusBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#D12429"));
        private System.Windows.Media.Brush productionStatusBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#008000"));
        private System.Windows.Media.Brush scheduleStatusBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#AAAAAA"));
        private System.Windows.Media.Brush idleStatusBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#7A7A7A"));

        private int daysToLookBack = 10;

        public PowerCalculator(IEnvironment environement, IUnityContainer container, IIOMetricServiceClient ioMetricClient, ILog log)
        {

            this.environment = environement;
            this.container = container;
            this.ioMetricClient = ioMetricClient;
            this.log = log;

        }

        /// <summary>
        /// The two trailing nulls are passed straight to LoadEnergyData. The callback runs only
        /// after loading returns, and a null callback throws NullReferenceException at that call.
        /// </summary>
        public void LoadData(DateTime startDate, DateTime endDate, TimeSpan timeSpan, bool calculateDetails, Action<IPowerCalculator> callback)
        {

            LoadEnergyData(startDate, endDate, timeSpan, calculateDetails, null, null);

            //return the filled with results PowerCalculator
            callback(this);
        }

        private IEnumerable<IRSProxyItem> ValidatePowerSources(IList<IRSProxyItem> powerSources)
        {

            var res = new List<IRSProxyItem>();

            try
            {
                // Members are bound at run time through dynamic. An item is kept only if it has a
                // ProducingUnit, at least one of WattHourSerie or WattSerie, and a Distribution
                // above zero, so an item with Distribution 0 is dropped.
                foreach (dynamic item in powerSources)
                {
                    if (item.ProducingUnit != null && (item.WattHourSerie != null || item.WattSerie != null) && item.Distribution > 0)
                    {
                        res.Add(item);
                    }

                }

            }
            catch (Exception e)
            {
                // Any exception, including a null list or a missing member, is logged and the
                // items added so far are returned.
                log.UnhandledException(e, "ValidatePowerSources");
            }
            return res;
        }
    }

}
