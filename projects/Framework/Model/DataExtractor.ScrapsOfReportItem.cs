/*
 * Builds chart-ready rows for the scrap recorded against a report item's producing units. It walks
 * each dimension interval and collects the producing units in it, plus the scrap records stamped
 * inside that interval. It also gathers unit-and-interval pairs for an OEE calculation. Direct
 * scrap records become rows with a reason-adjusted quantity. Scrap attached to OEE work times is
 * then scaled by the ratio of calculated production time to the work time's whole production time.
 * Both passes use the same adjustment and drop results that are not positive.
 */
namespace ALNEVIO.RSProduction.Framework.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using ALNEVIO.RSProduction.Data.Client.Model;
    using ALNEVIO.RSProduction.Framework.Data.Model;
    using ALNEVIO.RSProduction.Utils;


    public partial class DataExtractor : IDataExtractor
    {
        /// <summary>
        /// Gets the scraps payload for the specified item.
        /// </summary>
        /// <param name="item">The report data item.</param>
        public List<ReportDataItem> GetScraps(ReportDataItem item)
        {
            List<ReportDataItem> groupList = new List<ReportDataItem>();

            // Collects scrap references across all intervals, holding each only once.
            List<dynamic> ScrappedUnits = new List<dynamic>();
            // Each producing unit is paired with the interval it was found in, so one unit seen in
            // several intervals gives several entries.
            List<ProductionDataInterval> pdis = new List<ProductionDataInterval>();
            foreach (var di in item.DimensionIntervals)
            {
                var producingUnits = di.GetEntities(DataRepositoryShared.RSEntityTypes.RSProducingUnit);


                List<ProductionDataInterval> producingUnitPDIS = producingUnits.Select(x => new ProductionDataInterval()
                {
                    ProducingUnit = x,
                    IntervalStart = di.StartTime,
                    IntervalEnd = di.EndTime
                }).ToList();

                if (producingUnitPDIS.Count > 0)
                {
                    pdis.AddRange(producingUnitPDIS);
                }

                foreach (dynamic producingUnit in producingUnits)
                {
                    // The window is half-open, so a scrap stamped exactly at EndTime is left for
                    // the next interval. The Contains check skips scraps already taken from an
                    // earlier interval.
                    ScrappedUnits.AddRange(((RSReferenceCollectionBase)producingUnit.ProducingUnitScraps).Where(x => ((((dynamic)x).TimeStamp >= di.StartTime && (((dynamic)x).TimeStamp) < di.EndTime) && !ScrappedUnits.Contains(x))));

                }
            }

            // GetRSOEEDataItem is called only when at least one unit interval exists; otherwise
            // this default instance is used.
            RSOEEDataItem producingunitOEEData = new RSOEEDataItem();
            if (pdis.Count > 0)
            {
                producingunitOEEData = RSOEEDataItem.GetRSOEEDataItem(pdis, false);
            }

            // Only entries of the producing-unit-scrap entity type become rows.
            foreach (var scrapItem
                in ScrappedUnits.Where(x => x.EntityTypeID == DataRepositoryShared.RSEntityTypes.RSProducingUnitScrap).ToList())
            {

                double scrappedValue = scrapItem.Quantity;
                // For example, Quantity 10 and Constant 2 give 12 when Factor is 0, which is
                // treated as 1, and 18 when Factor is 1.5. A reason without a Factor property
                // leaves the raw quantity.
                if (scrapItem.ScrapReason != null && TypeHelper.PropertyExist(scrapItem.ScrapReason, "Factor"))
                {
                    scrappedValue = ((scrapItem.Quantity + scrapItem.ScrapReason.Constant) * (scrapItem.ScrapReason.Factor == 0 ? 1 : scrapItem.ScrapReason.Factor));
                }

                // Zero or negative adjusted quantities produce no row.
                if (scrappedValue > 0)
                {
                    // GroupSortKey rounds with Convert.ToInt32, which rounds halves to even, so
                    // 2.5 gives 2.
                    groupList.Add(new ReportDataItem
                    {
                        GroupCaption = scrapItem.ScrapReason != null ? scrapItem.ScrapReason.Name : "",
                        Color = scrapItem.ScrapReason != null ? scrapItem.ScrapReason.Color : null,
                        Date = scrapItem.TimeStamp,
                        DisplayPoint = scrapItem.ProducingUnit.DefaultUnitPrefix + scrappedValue + scrapItem.ProducingUnit.DefaultUnitSuffix,
                        DataPoint = scrappedValue,
                        GroupSortKey = Convert.ToInt32(scrappedValue),
                        Payload = scrapItem

                    });
                }

            }

            foreach (CalculatedWorkTime calculatedValue in producingunitOEEData.CalculatedWorkTimes)
            {

                // Only work times with positive calculated production time, scheduled scrap and at
                // least one scrap record contribute.
                if (calculatedValue.ProductionTimeDuration_data > 0 && calculatedValue.ScrappedUnits_Scheduled_data > 0 && calculatedValue.WorkTime.ProducingUnitWorkTimeScraps.Count > 0)
                {
                    foreach (var scrapItem in calculatedValue.WorkTime.ProducingUnitWorkTimeScraps)
                    {

                        double scrappedValue = scrapItem.Quantity;
                        if (scrapItem.ScrapReason != null && TypeHelper.PropertyExist(scrapItem.ScrapReason, "Factor"))
                        {
                            scrappedValue = ((scrapItem.Quantity + scrapItem.ScrapReason.Constant) * (scrapItem.ScrapReason.Factor == 0 ? 1 : scrapItem.ScrapReason.Factor));
                        }

                        // For example, an adjusted 12 with a work-time production duration of 60
                        // and a calculated duration of 15 gives 12 / 60 × 15 = 3.
                        scrappedValue = (scrappedValue / calculatedValue.WorkTime.OEE.ProductionTimeDuration_data) * calculatedValue.ProductionTimeDuration_data;

                        if (scrappedValue > 0)
                        {
                            // DisplayPoint shows the raw Quantity, while DataPoint holds the
                            // prorated value.
                            groupList.Add(new ReportDataItem
                            {
                                GroupCaption = scrapItem.ScrapReason != null ? scrapItem.ScrapReason.Name : "",
                                Color = scrapItem.ScrapReason != null ? scrapItem.ScrapReason.Color : null,
                                Date = scrapItem.TimeStamp,
                                DisplayPoint = scrapItem.ProducingUnitWorkTime.ProducingUnit.DefaultUnitPrefix + scrapItem.Quantity + scrapItem.ProducingUnitWorkTime.ProducingUnit.DefaultUnitSuffix,
                                DataPoint = scrappedValue,
                                GroupSortKey = Convert.ToInt32(scrappedValue),
                                Payload = scrapItem

                            });

                        }

                    }
                }

            }

            // Direct scrap rows come first, followed by the prorated work-time rows.
            return groupList;
        }
    }
}
