/*
 * Builds IDimensionFilter instances whose closed DimensionFilter<T> type is picked at runtime from
 * propertyType, then fills in the operator, source, property name and filter value. The second
 * overload also sets an entity type, which makes the filter compare properties of the linked
 * entities instead of the interval itself. Model is left unset by both overloads.
 */
using System;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Utils;


namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    public class FilterFactory
    {
        public static IDimensionFilter CreateFilter(Type propertyType,string propertyName, IEnumerable<DimensionInterval> source, FilterOperator op, Object filterValue)
        {
            var dynFilterType = typeof(DimensionFilter<>);
            // propertyType must match the compared property's type, because the filter later
            // builds a comparison between that property and a constant of type T.
            var constructedFilterType = dynFilterType.MakeGenericType(propertyType);


            var instance = (IDimensionFilter)Activator.CreateInstance(constructedFilterType);


            instance.Operator = op;
            instance.Source = source;
            instance.Propertyname = propertyName;

           

            // FilterValue has type T, which the interface cannot expose, so it is set by name
            // through reflection.
            TypeHelper.SetProperty(instance, "FilterValue", filterValue);


            return instance;            
        }

        public static IDimensionFilter CreateFilter(Guid entityTypeID, Type propertyType, string propertyName, IEnumerable<DimensionInterval> source, FilterOperator op, Object filterValue)
        {
            var dynFilterType = typeof(DimensionFilter<>);
            var constructedFilterType = dynFilterType.MakeGenericType(propertyType);


            var instance = (IDimensionFilter)Activator.CreateInstance(constructedFilterType);


            instance.Operator = op;
            instance.Source = source;
            instance.EntityType = entityTypeID;
            instance.Propertyname = propertyName;

            TypeHelper.SetProperty(instance, "FilterValue", filterValue);

            return instance;
        }


    }
}
