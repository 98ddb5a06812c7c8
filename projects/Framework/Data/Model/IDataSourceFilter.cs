/*
 * Declares a filter over dimension intervals. Source holds the input intervals and FilteredSource
 * the result. Operator, Propertyname and EntityType describe the condition applied.
 */
using System;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    public enum FilterOperator { Equals, GreaterThan, GreaterThanOrEqual, LessThan, LessThanOrEqual };

    public interface IDimensionFilter
    {
        Guid EntityType { get; set; }
        IEnumerable<DimensionInterval> FilteredSource { get; }
        IEnumerable<DimensionInterval> Source { get; set; }
        FilterOperator Operator { get; set; }
        string Propertyname { get; set; }
    }
}
