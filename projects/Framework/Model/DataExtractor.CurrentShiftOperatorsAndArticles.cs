/*
 * Finds what is active on a producing unit right now: the shift instance that covers the current
 * time, and the distinct operators and articles taken from work-time records returned by
 * GetCurrentOperatorWorkTimes and GetCurrentPUWorkTimes.
 */
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Utils;


namespace ALNEVIO.RSProduction.Framework.Model {
    public partial class DataExtractor: IDataExtractor {

        public object GetCurrentShift(dynamic producingUnit, IDataModel model) {
            var now = RSProduction.Data.Client.Model.RSDateTime.Now;
            // FirstOrDefault returns null when no shift matches, and if shifts overlap, the first
            // one in model order wins.
            return model.GetItems(DataRepositoryShared.RSEntityTypes.RSShiftInstance, true).Cast<object>().
                FirstOrDefault( (dynamic s) =>  {
                        return (s.ProducingUnit != null && s.ProducingUnit.ID == producingUnit.ID) 
                                    &&  
                                    (s.IntervalEnd == null || s.IntervalEnd >= now)
                                    &&
                                        s.IntervalStart <= now;
                    }
                );
        }


        public List<object> GetCurrentOperators(IRSProxyItem producingUnit, IDataModel model) {
            return 
                GetCurrentOperatorWorkTimes(producingUnit, model)
                .Select( x => x.Operator)
                .Distinct()
                .ToList();
            
        }

        public List<object> GetCurrentArticles( IRSProxyItem producingUnit, IDataModel model) {
            return GetCurrentPUWorkTimes(producingUnit, model)
             .Select(wt => {
                        // Work times without an Article property give null, and Distinct leaves at
                        // most one null in the list.
                        if (TypeHelper.PropertyExists(wt, "Article")) { 
                            return wt.Article;
                        }
                        return null;
                    }
                )
            .Distinct()
            .ToList();    
        }

    }
}
