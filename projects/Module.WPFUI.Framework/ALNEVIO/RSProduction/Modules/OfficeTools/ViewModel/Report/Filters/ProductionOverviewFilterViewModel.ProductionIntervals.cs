/*
 * Turns one OEE data item per time slot into timeline bars for the production overview report:
 * rework, scrap, produced units and OEE. Each builder returns a single TimeLineInterval whose
 * BarData holds the colored values drawn in that slot, and sets its Group from a localized header.
 * The OEE item is set as the visual, edit and data object of each interval. A separate check tells
 * whether the current user may edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Windows.Media;
using GalaSoft.MvvmLight.CommandWpf;
using System.ComponentModel.DataAnnotations;
using ALNEVIO.RSProduction.Data.Client.Model;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class ProductionOverviewFilterViewModel : FilterViewModelBase
    {
        /// <summary>
        /// Returns true when any of the current user's groups has one of three RSInstances IDs.
        /// CurrentUser is read through dynamic. If Groups is not an
        /// IEnumerable&lt;IRSProxyItem&gt;, the as cast yields null and FirstOrDefault throws.
        /// </summary>
        private bool CheckUserEditingRights()
        {
            return (((dynamic)env.CurrentUser).Groups as IEnumerable<IRSProxyItem>).FirstOrDefault(x => x.ID == RSInstances.RSDeveloperGroup || x.ID == RSInstances.RSAdministratorGroup || x.ID == RSInstances.RSQualityAssuranceUser) != null;
        }

        /// <summary>
        /// Date is moved forward by half the offset and Duration is shortened by the full offset,
        /// so the bar is inset by offset/2 on each side. For a one-hour slot with offset 600
        /// seconds, Date is start plus 5 minutes and Duration is 50 minutes.
        /// </summary>
        private TimeLineInterval GetReworkInterval(ReportDataItem reportDataItem, DateTime intervalStart, DateTime intervalEnd, RSOEEDataItem oee, double offset)
        {
            TimeLineInterval barPoint = new TimeLineInterval
            {
                StartTime = intervalStart,
                Date = intervalStart.AddSeconds(offset / 2),
                Duration = intervalEnd - intervalStart.AddSeconds(offset),
                Caption = reportDataItem.GroupCaption + "rew",
                BarData = new List<TimeLineInterval.BarPoint>(),
                VisualItem = oee,
                EditItem = oee,
                OEEData = oee,
                Height = 40,
                Type = TimeLineIntervalType.Reworks
            };
            // The single bar point carries the total reworked units in the rework color.
            TimeLineInterval.BarPoint p = new TimeLineInterval.BarPoint()
            {
                Value = oee.ReworkedUnits_Total_data,
                Color = reworkColor
            };
            barPoint.BarData.Add(p);
            barPoint.Group = env.GetLanguageString("PRODUCTIONOVERVIEW_REWORKED_GROUPHEADER", true);
            return barPoint;
        }
        
        /// <summary>
        /// This method has the same inset layout and single bar as the rework bar, but it uses the
        /// scrapped-unit total, the scrap color and the scrap group header.
        /// </summary>
        private TimeLineInterval GetScrapInterval(ReportDataItem reportDataItem, DateTime intervalStart, DateTime intervalEnd, RSOEEDataItem oee, double offset)
        {
            TimeLineInterval barPoint = new TimeLineInterval
            {
                StartTime = intervalStart,
                Date = intervalStart.AddSeconds(offset / 2),
                Duration = intervalEnd - intervalStart.AddSeconds(offset),
                Caption = reportDataItem.GroupCaption + "scr",
                BarData = new List<TimeLineInterval.BarPoint>(),
                VisualItem = oee,
                EditItem = oee,
                OEEData = oee,
                Height = 40,
                Type = TimeLineIntervalType.Scraps
            };
            TimeLineInterval.BarPoint p = new TimeLineInterval.BarPoint()
            {
                Value = oee.ScrappedUnits_Total_data,
                Color = scrapColor
            };
            barPoint.BarData.Add(p);
            barPoint.Group = env.GetLanguageString("PRODUCTIONOVERVIEW_SCRAPPED_GROUPHEADER", true);
            return barPoint;
        }

        /// <summary>
        /// The produced-units bar is scaled from 0 to the item's ProducedUnitsMaxValue_data. Its
        /// caption is the fixed text "Produced", not a localized string.
        /// </summary>
        private TimeLineInterval GetProductionInterval(DateTime intervalStart, DateTime intervalEnd, RSOEEDataItem oee, double offset)
        {
            TimeLineInterval barPoint = new TimeLineInterval
            {
                StartTime = intervalStart,
                Date = intervalStart.AddSeconds(offset / 2),
                Duration = intervalEnd - intervalStart.AddSeconds(offset),
                Caption = "Produced",
                BarData = new List<TimeLineInterval.BarPoint>(),
                BarMax = oee.ProducedUnitsMaxValue_data,
                BarMin = 0,
                VisualItem = oee,
                EditItem = oee,
                OEEData = oee,
                Height = 40,
                Type = TimeLineIntervalType.Produced
            };
            TimeLineInterval.BarPoint p = new TimeLineInterval.BarPoint()
            {
                Value = oee.ProducedUnits_Total_data,
                Color = oee.ProducedUnits_Total_data < oee.ProducedUnitsGoalValue_data ? badColor : goodColor,
                DataHealthWarning = oee.ProducedUnits_Total_data - oee.ProducedUnits_Scheduled_data > 0
            };
            barPoint.BarData.Add(p);
            barPoint.Group = env.GetLanguageString("PRODUCTIONOVERVIEW_PRODUCED_GROUPHEADER", true);
            return barPoint;
        }
        /// <summary>
        /// The OEE bar uses a fixed 0 to 100 scale, and its caption is the item's OEE text.
        /// </summary>
        private TimeLineInterval GetOEEInterval(DateTime intervalStart, DateTime intervalEnd, RSOEEDataItem oee, double offset)
        {
            TimeLineInterval t = new TimeLineInterval
            {
                StartTime = intervalStart,
                Date = intervalStart.AddSeconds(offset / 2),
                Duration = intervalEnd - intervalStart.AddSeconds(offset),
                Caption = oee.OEE,
                BarData = new List<TimeLineInterval.BarPoint>(),
                BarMax = 100,
                BarMin = 0,
                EditItem = oee,
                VisualItem = oee,
                OEEData = oee,
                Type = TimeLineIntervalType.OEE,
                Height = 40
            };
            // Each segment is added only when its value is positive. The order is quality loss,
            // performance loss, availability loss, then OEE. If all four values are zero or
            // negative, BarData stays empty.
            if (oee.QualityLoss_data > 0d)
            {
                TimeLineInterval.BarPoint p = new TimeLineInterval.BarPoint()
                {
                    Value = oee.QualityLoss_data,
                    Color = qualityLossColor,
                };
                t.BarData.Add(p);
            }
            if (oee.PerformanceLoss_data > 0d)
            {
                TimeLineInterval.BarPoint p = new TimeLineInterval.BarPoint()
                {
                    Value = oee.PerformanceLoss_data,
                    Color = performanceLossColor,
                };
                t.BarData.Add(p);
            }
            if (oee.AvailabilityLoss_data > 0d)
            {
                TimeLineInterval.BarPoint p = new TimeLineInterval.BarPoint()
                {
                    Value = oee.AvailabilityLoss_data,
                    Color = availabiltyLossColor,
                };
                t.BarData.Add(p);
            }
            if (oee.OEE_data > 0d)
            {
                t.BarData.Add(new TimeLineInterval.BarPoint()
                {
                    Value = oee.OEE_data,
                    Color = oeeColor,
                });
            }
            // The group header is set after the segments are added, just as in the other builders.
            t.Group = env.GetLanguageString("PRODUCTIONOVERVIEW_OEE_GROUPHEADER", true);

            return t;
        }
    }
}
