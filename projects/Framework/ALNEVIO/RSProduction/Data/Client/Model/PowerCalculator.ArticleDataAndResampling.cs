using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Deedle;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Collections;
#if CLIENT
using DataProxy;
#else
#endif

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class PowerCalculator : IPowerCalculator
    {
        private void CalculateArticleData(DateTime selectedStartDate, DateTime selectedEndDate)
        {
            Task[] tasks = new Task[producingUnitPowerSourceData.Count];

            int iCount = 0;

            foreach (ProducingUnitPowerData producingUnitData in producingUnitPowerSourceData)
            {
                tasks[iCount++] = Task.Run(() =>
                        {
                            Series<DateTime, double> kilowattHourPortionSerie = this.CreateTimeSerie(producingUnitData.KiloWattHourValues);

                            List<ArticleData> articleIntervals = new List<ArticleData>();

                            foreach (PreparedIntervalDataItem intervalData in producingUnitData.OEEIntervals)
                            {
                                if (intervalData.HasWorkTime)
                                {
                                    double workTimePortion = 1.0 / intervalData.WorkTimes.Count;
                                    //интервалы могут начинаться между точками 1 минуты прихода порции квтч на ед. оборудования
                                    Series<DateTime, double> kilowattHourPortionSerieBetweenWorkTimes =
                                        kilowattHourPortionSerie.Between(intervalData.IntervalStart, intervalData.IntervalEnd);
                                    Series<DateTime, double> co2e =
                                        co2efactorsSerie[producingUnitData.EnergyType]
                                        .Between(intervalData.IntervalStart, intervalData.IntervalEnd);
                                    Series<DateTime, double> price =
                                        priceSerie[producingUnitData.EnergyType]
                                        .Between(intervalData.IntervalStart, intervalData.IntervalEnd);

                                    //если значений нет - предоставим последнее из прошлого
                                    if (kilowattHourPortionSerieBetweenWorkTimes.IsEmpty && !kilowattHourPortionSerie.Before(intervalData.IntervalStart).IsEmpty)
                                    {
                                        DateTime key = kilowattHourPortionSerie.Before(intervalData.IntervalStart).LastKey();
                                        //перераспределим равномерно на прошедшее время
                                        double kWhRated = kilowattHourPortionSerie[key] * (intervalData.IntervalEnd - intervalData.IntervalStart).TotalSeconds / 60;
                                        kilowattHourPortionSerieBetweenWorkTimes =
                                            new Series<DateTime, double>(new[] { new KeyValuePair<DateTime, double>(key, kWhRated) });

                                        price = new Series<DateTime, double>(new[] { new KeyValuePair<DateTime, double>(key, priceSerie[producingUnitData.EnergyType][key]) });
                                        co2e = new Series<DateTime, double>(new[] { new KeyValuePair<DateTime, double>(key, co2efactorsSerie[producingUnitData.EnergyType][key]) });
                                    }

                                    double kWhTotal = kilowattHourPortionSerieBetweenWorkTimes.Sum() * workTimePortion;
                                    double co2eTotal = (co2e * kilowattHourPortionSerieBetweenWorkTimes).Sum() * workTimePortion;
                                    double priceTotal = (price * kilowattHourPortionSerieBetweenWorkTimes).Sum() * workTimePortion;


                                    double wastekWhTotal = 0.0;
                                    double wastepriceTotal = 0.0;
                                    double wasteco2eTotal = 0.0;

                                    if (intervalData.Category != null)
                                    {
                                        wastekWhTotal = kWhTotal;
                                        wastepriceTotal = priceTotal;
                                        wasteco2eTotal = co2eTotal;
                                    }


                                    //найдем артикулы по всем соответствующим изделиям
                                    foreach (var workTime in intervalData.WorkTimes)
                                    {
                                        var article = workTime.EntityTypeID == RSEntityTypes.RSArticleUsage ? workTime.Article : workTime.Order.Article;

                                        RSOEEDataItem dataOEE = RSOEEDataItem.GetRSOEEDataItem(producingUnitData.ProducingUnit,intervalData.IntervalStart, new DateTime?(intervalData.IntervalEnd), false, false);

                                        articleIntervals.Add(new ArticleData()
                                        {
                                            ID = article.ID,
                                            Start = intervalData.IntervalStart,
                                            End = intervalData.IntervalEnd,
                                            ArticleName = article.Name,
                                            ArticleNumber = article.ArticleNumber,
                                            TotalkWh = kWhTotal,
                                            TotalCostkWh = priceTotal,
                                            TotalEmissionkWh = co2eTotal,
                                            WasteTotalkWh = wastekWhTotal,
                                            WasteTotalCostkWh = wastepriceTotal,
                                            WasteTotalEmissionkWh = wasteco2eTotal,
                                            Approved = dataOEE.ApprovedUnits_Total_data * workTimePortion,
                                            Produced = dataOEE.ProducedUnits_Total_data * workTimePortion,
                                            Scrapped = dataOEE.ScrappedUnits_Total_data * workTimePortion,
                                            Reworked = dataOEE.ReworkedUnits_Total_data * workTimePortion
                                        });

                                    }
                                }
                            }

                            producingUnitData.ArticleIntervals = articleIntervals;
                            producingUnitData.ArticleData = (from x in articleIntervals
                                                             group x by x.ID into g
                                                             let articles = g.Select(x => x).ToList()
                                                             select new ArticleData
                                                             {
                                                                 ID = g.Key,
                                                                 ArticleName = articles.First().ArticleName,
                                                                 ArticleNumber = articles.First().ArticleNumber,
                                                                 TotalkWh = articles.Sum(x => x.TotalkWh),
                                                                 TotalCostkWh = articles.Sum(x => x.TotalCostkWh),
                                                                 TotalEmissionkWh = articles.Sum(x => x.TotalEmissionkWh),
                                                                 WasteTotalkWh = articles.Sum(x => x.WasteTotalkWh),
                                                                 WasteTotalCostkWh = articles.Sum(x => x.WasteTotalCostkWh),
                                                                 WasteTotalEmissionkWh = articles.Sum(x => x.WasteTotalEmissionkWh),
                                                                 Approved = articles.Sum(x => x.Approved),
                                                                 Produced = articles.Sum(x => x.Produced),
                                                                 Scrapped = articles.Sum(x => x.Scrapped),
                                                                 Reworked = articles.Sum(x => x.Reworked)
                                                             }).OrderBy(x => x.TotalkWh).ToList();



                            
                        });
            }
            Task.WaitAll(tasks);

        }

        private Series<DateTime, double> CreateTimeSerie(IEnumerable<DataLogValue> dataValues)
        {
            return dataValues.GroupBy(x => x.Time)
                .Select(x => x.First())
                .OrderBy(x => x.Time)
                .Select(x => KeyValue.Create(x.Time, x.Value))
                .ToSeries();
        }

        private static List<DataLogValue> CreateEmptyList(DateTime startDate, DateTime endDate)
        {
            return new List<DataLogValue>
                                {
                                    new DataLogValue(startDate, 0.0),
                                    new DataLogValue(endDate, 0.0)
                                };
        }

        private static List<DataLogValue> CreateEmptyList(DateTime startDate, DateTime endDate, TimeSpan step)
        {
            List<DataLogValue> result = new List<DataLogValue>();

            for (DateTime i = startDate; i < endDate; i = i + step)
            {
                result.Add(new DataLogValue(i, 0.0));
            }

            return result;
        }

        private Series<DateTime, double> GetNearest(Series<DateTime, double> series, DateTime start, DateTime end)
        {
            DateTime nearestStart;

            if (series.ContainsKey(start))
                nearestStart = start;
            else
                nearestStart = series.Before(start).LastKey();

            DateTime nearestEnd;
            if (series.ContainsKey(end))
                nearestEnd = end;
            else
                nearestEnd = series.After(end).FirstKey();

            return series.Between(nearestStart, nearestEnd);
        }


        private Series<DateTime, double> SumPerTimePeriod(Series<DateTime, double> series, TimeSpan period, Lookup lookup)
        {
            if (series == null)
                return null;

            List<DateTime> groups = GenerateTimeGroups(series.FirstKey(), series.LastKey(), period);

            return series.Resample(
                groups,
                Direction.Forward,
                (date, chunk) => chunk.Sum(),
                (k2, chunk) => k2 + period);
        }

        private Series<DateTime, double> ResampleToTimePeriod(Series<DateTime, double> series, TimeSpan period, Lookup lookup)
        {
            Dictionary<DateTime, double> finalData = new Dictionary<DateTime, double>();

            var numOfKeys = series.KeyCount;

            for (var i = 0; i < numOfKeys - 1; i++)
            {
                var k1 = series.Keys.ElementAt(i);
                var k2 = series.Keys.ElementAt(i + 1);

                var v = series.Values.ElementAt(i);

                for (DateTime k = k1; k < k2; k = k.AddMinutes(1))
                {
                    finalData.Add(k, v);
                }

            }

            return new Series<DateTime, double>(finalData);
        }

        private DataLogValue GetNearest(DateTime date, IEnumerable<DataLogValue> values)
        {
            long nearestDiff =
                values
                    .Select(x => Math.Abs((date - x.Time).Ticks))
                    .Min();

            return
                values
                    .Where(x => Math.Abs((date - x.Time).Ticks) == nearestDiff)
                    .FirstOrDefault();
        }

    }
}
