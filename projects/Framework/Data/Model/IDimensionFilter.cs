/*
 * Contract for filters that narrow Source down to FilteredSource by comparing the named property
 * with Operator; a non-empty EntityType compares linked entities instead.
 */
using System;
using System.Collections.Generic;


namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    public interface IDimensionFilter
    {
        IEnumerable<DimensionInterval> FilteredSource { get; }

        IEnumerable<DimensionInterval> Source { get; set; }

        FilterOperator Operator { get; set; }

        String Propertyname { get; set; }

        Guid EntityType { get; set; }

        IDataModel Model { get; set; }
    }
}
