/*
 * Holds one article's energy, emission and cost totals over a Start to End span, along with its
 * produced, approved, scrapped and reworked counts, and derives per-unit figures from them. The
 * figures form three parallel sets: whole, waste and production. Waste totals are set from
 * outside, production totals are whole minus waste, and every average divides its total by
 * Approved.
 */
using System;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public class ArticleData
    {
        public Guid ID { get; set; }
        public string ArticleNumber { get; set; }
        public string ArticleName { get; set; }
        public double TotalkWh { get; set; }
        public double TotalEmissionkWh { get; set; }
        public double TotalCostkWh { get; set; }
        public double Produced { get; set; }
        public double Approved { get; set; }
        public double Scrapped { get; set; }
        public double Reworked { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }

        public double AveragekWhPerProduced
        {
            get
            {
                // Every average here divides by Approved, not Produced, and returns 0 instead of
                // dividing when nothing is approved; for example TotalkWh 120 with Approved 40
                // gives 3.
                if (Approved == 0)
                    return 0;

                return TotalkWh / Approved;
            }
        }

        public double AverageCostkWhPerProduced
        {
            get
            {
                if (Approved == 0)
                    return 0;

                return TotalCostkWh / Approved;
            }
        }

        public double AverageEmissionkWhPerProduced
        {
            get
            {
                if (Approved == 0)
                    return 0;

                return TotalEmissionkWh / Approved;
            }
        }

        public double ProductionTotalkWh
        { 
            get
            {
                // Production energy is what remains after subtracting waste, so TotalkWh 120 and
                // WasteTotalkWh 20 give 100. Nothing clamps the result, so a waste total above the
                // whole total yields a negative value.
                return TotalkWh - WasteTotalkWh;
            }
        }

        public double ProductionTotalEmissionkWh
        {
            get
            {
                return TotalEmissionkWh - WasteTotalEmissionkWh;
            }
        }

        public double ProductionTotalCostkWh
        {
            get
            {
                return TotalCostkWh - WasteTotalCostkWh;
            }
        }

        public double ProductionAveragekWhPerProduced
        {
            get
            {
                if (Approved == 0)
                    return 0;

                // Built on the derived production total, so 100 kWh over 40 approved gives 2.5.
                // Together with the waste average (20 / 40 = 0.5), it adds back up to the overall
                // average of 3.
                return ProductionTotalkWh / Approved;
            }
        }

        public double ProductionAverageCostkWhPerProduced
        {
            get
            {
                if (Approved == 0)
                    return 0;

                return ProductionTotalCostkWh / Approved;
            }
        }

        public double ProductionAverageEmissionkWhPerProduced
        {
            get
            {
                if (Approved == 0)
                    return 0;

                return ProductionTotalEmissionkWh / Approved;
            }
        }

        /// <summary>
        /// The waste totals are the only inputs that separate the production set from the whole
        /// set. They default to 0, so production figures equal the overall ones until these are
        /// assigned.
        /// </summary>
        public double WasteTotalkWh { get; set; }
        public double WasteTotalEmissionkWh { get; set; }
        public double WasteTotalCostkWh { get; set; }

        public double WasteAveragekWhPerProduced
        {
            get
            {
                if (Approved == 0)
                    return 0;

                return WasteTotalkWh / Approved;
            }
        }

        public double WasteAverageCostkWhPerProduced
        {
            get
            {
                if (Approved == 0)
                    return 0;

                return WasteTotalCostkWh / Approved;
            }
        }

        public double WasteAverageEmissionkWhPerProduced
        {
            get
            {
                if (Approved == 0)
                    return 0;

                return WasteTotalEmissionkWh / Approved;
            }
        }
    }
}
