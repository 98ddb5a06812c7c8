/*
 * Totals a producing unit's scraps per scrap reason and returns one report item per reason. Scrap
 * items come from GetScraps for the time range and can be limited to those added by signal.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Framework.Model
{
    /// <summary>
    /// Define an IDataExtractor implementation that is used to construct a ReportDataItem
    /// for a specific report module.
    /// </summary>
    public partial class DataExtractor : IDataExtractor
    {
        /// <summary>
        /// When OnlyAddedBySignal is false, every scrap is kept.
        /// </summary>
        public List<ReportDataItem> GetScrapsByCategory(dynamic producingUnit, DateTime startTime, DateTime? endTime, IDataModel model, bool OnlyAddedBySignal = false)
        {
            // Scraps with no reason share one group, whose caption and color come out null.
            return (from scrap in (List<ReportDataItem>)GetScraps(producingUnit, startTime, endTime, model)
                    where scrap.Payload.AddedBySignal || !OnlyAddedBySignal
                    group scrap.Payload by scrap.Payload.ScrapReason into g
                    select new ReportDataItem()
                    {
                        // Each scrap counts as (Quantity + Constant) * Factor when its reason has
                        // a Factor property, with a Factor of 0 treated as 1, and otherwise as its
                        // raw Quantity. For example, quantity 5 and constant 1 give 6 with factor
                        // 0 and 12 with factor 2. That sum fills DisplayPoint (with the unit's
                        // prefix and suffix added), DataPoint, and the rounded GroupSortKey.
                        GroupCaption = g.FirstOrDefault().ScrapReason?.Name,
                        Color = g.FirstOrDefault().ScrapReason?.Color,
                        DisplayPoint = producingUnit.DefaultUnitPrefix + g.Sum(x => (double)(x.ScrapReason != null && TypeHelper.PropertyExist(x.ScrapReason, "Factor") ? (x.Quantity + x.ScrapReason.Constant) * (x.ScrapReason.Factor == 0 ? 1 : x.ScrapReason.Factor) : x.Quantity)) + producingUnit.DefaultUnitSuffix,
                        DataPoint = g.Sum(x => (double)(x.ScrapReason != null && TypeHelper.PropertyExist(x.ScrapReason, "Factor") ? (x.Quantity + x.ScrapReason.Constant) * (x.ScrapReason.Factor == 0 ? 1 : x.ScrapReason.Factor) : x.Quantity)),
                        GroupSortKey = Convert.ToInt32(Math.Round(g.Sum(x => (double)(x.ScrapReason != null && TypeHelper.PropertyExist(x.ScrapReason, "Factor") ? (x.Quantity + x.ScrapReason.Constant) * (x.ScrapReason.Factor == 0 ? 1 : x.ScrapReason.Factor) : x.Quantity))))
                    }).ToList();
        }
    }
}
