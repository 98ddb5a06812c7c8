using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Framework.Model
{
    public partial class DataExtractor : IDataExtractor
    {
        /// <summary>
        /// Gets the scrap records of a producing unit within a time range for the given data model, ordered by time stamp.
        /// </summary>
        public  List<ReportDataItem> GetScraps(dynamic producingUnit, DateTime startTime, DateTime? endTime, IDataModel model)
        {
            var scraps = new List<ReportDataItem>();
            var rdi = new ReportDataItem();
            
            var di = new DimensionInterval();
            // producingUnit is dynamic, so ID is resolved at run time and throws if the object has
            // no such member.
            di.AddDimension(RSEntityTypes.RSProducingUnit,producingUnit.ID); 
            di.StartTime = startTime;
            // A missing end time means "up to now", so open ranges stop at the current clock
            // reading.
            di.EndTime = endTime==null?RSDateTime.Now:endTime.Value;
            //指定数据模型
            di.Model = model;
            (rdi.DimensionIntervals as List<DimensionInterval>).Add(di);
            scraps.AddRange(GetScraps(rdi));

            // Sorting happens here because the records returned by the overload carry no
            // guaranteed order. The time stamp is boxed to object, so the comparison uses the
            // default comparer at run time.
            return scraps.OrderBy(x => (object)x.Payload.TimeStamp).ToList(); ;

        }
    }
}
