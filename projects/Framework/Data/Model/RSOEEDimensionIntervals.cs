using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ALNEVIO.RSProduction.Utils;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Utils.Time;
using System.ComponentModel.DataAnnotations;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Data.Client.Model;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    public enum FilterOperator
    {
        Equal,
        GreaterThan,
        GreaterThanOrEqual,
        LessThan,
        LessThanOrEqual
        
    }

    public class DimensionProperty
    {
        public string Name { get; set; }

        public Type PropertyType { get; set; }
    }


    /// <summary>
    /// Generic filter whose type argument T is the type of the compared value. FilterFactory builds
    /// it by reflection from a runtime Type, so T is never named at a call site.
    /// </summary>
    internal class DimensionFilter<T> : IDimensionFilter
    {

        public IEnumerable<DimensionInterval> Source { get; set; }



        /// <summary>
        /// Builds and compiles a fresh predicate on every read. Each enumeration of the getter
        /// compiles an expression tree again, so cache the result if it is read in a loop.
        /// </summary>
        public IEnumerable<DimensionInterval> FilteredSource
        {
            get
            {
                Func<DimensionInterval, bool> lambda;
                // A non-empty EntityType switches to matching against the linked entities of that
                // type. Guid.Empty compares a property of the interval itself.
                if (this.EntityType != Guid.Empty)
                {
                    lambda = CreateOperatorLambda2();
                }
                else
                {
                    lambda = CreateOperatorLambda();
                }
                // The returned sequence is lazy. Changes to Source made before enumeration are
                // seen by the filter.
                return Source.Where(i => lambda(i));

            }
        }

        public Guid EntityType { get; set; }
        public FilterOperator Operator { get; set; }

        public string Propertyname { get; set; }
        public T FilterValue { get; set; }

        public IDataModel Model { get; set; }




        private Func<DimensionInterval, bool> filterFunction = null;

        /// <summary>
        /// Compiles "interval.Propertyname &lt;op&gt; FilterValue". The property type must match T
        /// exactly, since Expression.Equal and the comparisons do not convert types. An int
        /// property with a long FilterValue throws when the expression is built.
        /// </summary>
        private Func<DimensionInterval, bool> CreateOperatorLambda()
        {
            BinaryExpression expression = null;
            var paramExpression = Expression.Parameter(typeof(DimensionInterval));
            MemberExpression property = Expression.Property(paramExpression, Propertyname);
            // The constant is typed as T, taken from the generic argument, so its type is fixed
            // when the filter is constructed.
            ConstantExpression someValue = Expression.Constant(FilterValue);
            switch (this.Operator)
            {
                case FilterOperator.Equal:
                    expression = Expression.Equal(property, someValue);
                    break;
                case FilterOperator.GreaterThan:
                    expression = Expression.GreaterThan(property, someValue);
                    break;
                case FilterOperator.GreaterThanOrEqual:
                    expression = Expression.GreaterThanOrEqual(property, someValue);
                    break;
                case FilterOperator.LessThan:
                    expression = Expression.LessThan(property, someValue);
                    break;
                case FilterOperator.LessThanOrEqual:
                    expression = Expression.LessThanOrEqual(property, someValue);
                    break;
                default:
                    break;
            }


            // If Operator is outside the listed values, expression stays null and
            // Expression.Lambda throws.
            var lambda = Expression.Lambda<Func<DimensionInterval, bool>>(expression, paramExpression);
            return lambda.Compile();
        }


        /// <summary>
        /// Compiles "interval.GetEntities(EntityType).Cast&lt;IRSProxyItem&gt;().Count(e =&gt;
        /// e.Propertyname &lt;op&gt; FilterValue) &gt; 0". An interval passes when at least one
        /// linked entity of that type matches.
        /// </summary>
        private Func<DimensionInterval, bool> CreateOperatorLambda2()
        {
            BinaryExpression expression = null;
            var paramExpression = Expression.Parameter(typeof(DimensionInterval));
            var someValue = Expression.Constant(this.EntityType);
            var entities = Expression.Call(paramExpression, typeof(DimensionInterval).GetMethod("GetEntities",
                      new[] { typeof(Guid) }), someValue);


            // The property is looked up on the IRSProxyItem interface, not on the concrete entity
            // type. Propertyname must therefore be declared on IRSProxyItem.
            var runtimeType = typeof(IRSProxyItem);

            var param2Expression = Expression.Parameter(runtimeType);
            MemberExpression property = Expression.Property(param2Expression, Propertyname);
            ConstantExpression someValue2 = Expression.Constant(FilterValue);

            switch (this.Operator)
            {
                case FilterOperator.Equal:
                    expression = Expression.Equal(property, someValue2);
                    break;
                case FilterOperator.GreaterThan:
                    expression = Expression.GreaterThan(property, someValue2);
                    break;
                case FilterOperator.GreaterThanOrEqual:
                    expression = Expression.GreaterThanOrEqual(property, someValue2);
                    break;
                case FilterOperator.LessThan:
                    expression = Expression.LessThan(property, someValue2);
                    break;
                case FilterOperator.LessThanOrEqual:
                    expression = Expression.LessThanOrEqual(property, someValue2);
                    break;
                default:
                    break;
            }

            var additionalFilter = Expression.Lambda(expression, param2Expression);


            // Takes the first public static method named "Cast". Enumerable has only one, so
            // MakeGenericMethod gets a single-parameter generic definition.
            var castMethod = typeof(Enumerable).GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).Where(m => m.Name == "Cast").FirstOrDefault();
            castMethod = castMethod.MakeGenericMethod(runtimeType);

            // Picks the Count overload that has a predicate parameter. The single-argument Count
            // overload is filtered out by the parameter count test.
            var countMethodGeneric = typeof(Enumerable).GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).Where(m => m.Name == "Count").Where(m => m.GetParameters().Count() > 1).FirstOrDefault();
            countMethodGeneric = countMethodGeneric.MakeGenericMethod(runtimeType);
            var enumerableEntities = Expression.Call(null, castMethod, entities);

            var countCallExpression =
                Expression.Call(null, countMethodGeneric, enumerableEntities, additionalFilter);

            // Count is compared with 0, so an interval with no linked entities of the type never
            // passes, whatever the operator.
            var expr = Expression.GreaterThan(countCallExpression, Expression.Constant(0));

            var lambda = Expression.Lambda<Func<DimensionInterval, bool>>(expr, paramExpression);
            return lambda.Compile();
        }

    }

    /// <summary>
    /// One interval of production time, with the plant entities linked to it grouped by entity
    /// type.
    /// </summary>
    public class DimensionInterval
    {


        /// <summary>
        /// Links all the entities for all relevant datasets to this interval
        /// For performance reasons, the entities are stored in a dictionary with the type of the dataset as key
        /// </summary>
        public Dictionary<Guid, HashSet<Guid>> ConnectedDimensions { get; set; } = new Dictionary<Guid, HashSet<Guid>>(11);

        private object _IntervalEntity;

        /// <summary>
        /// If this interval groups on an entity, a reference to that entity is returned here
        /// </summary>
        public dynamic IntervalEntity
        {
            get
            {
                return _IntervalEntity;
            }
            set
            {
                _IntervalEntity = value;
                // The 'as' cast yields null for a value that is not an IRSProxyItem, and reading
                // LastModifiedDate then throws. Assigning null throws in the same way.
                this.IntervalEntityModifiedDateOnCreation = (_IntervalEntity as IRSProxyItem).LastModifiedDate;
            }
        }

        /// <summary>
        /// We do NOT want to include this when serializing because the WCF Proxies does not understand this
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime IntervalEntityModifiedDateOnCreation { get; set; }

        private DateTime _startTime;

        /// <summary>
        /// The start time of this interval. Automatically sets the variables that is used for grouping data by time intervals
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;
                // Keeps the calendar fields in step with the start time. Only StartTime is
                // covered; EndTime has no derived fields.
                UpdateTimeVariales();
            }
        }

        /// <summary>
        /// The end time of this interval
        /// </summary>
        public DateTime EndTime { get; set; }

        #region Time dimensions. Only used when the interval is a result of a Time grouping

        /// <summary>
        /// The year of the start time (only used if the interval is a time group interval)
        /// </summary>
        public int IntervalYear { get; private set; }

        /// <summary>
        /// The Quarter of the start time (only used if the interval is a time group interval)
        /// </summary>
        public int IntervalQuarter { get; private set; }

        /// <summary>
        /// The month of the start time (only used if the interval is a time group interval)
        /// </summary>
        public int IntervalMonth { get; private set; }

        /// <summary>
        /// The week of the start time (only used if the interval is a time group interval)
        /// </summary>
        public int IntervalWeek { get; private set; }

        /// <summary>
        /// The day of week of the start time (only used if the interval is a time group interval)
        /// </summary>
        public int IntervalDayOfWeek { get; private set; }

        /// <summary>
        /// The hour of the start time (only used if the interval is a time group interval)
        /// </summary>
        public int IntervalHour { get; private set; }

        /// <summary>
        /// The day of month of the start time (only used if the interval is a time group interval)
        /// </summary>
        public int IntervalDayOfMonth { get; private set; }

        /// <summary>
        /// The day of the year of the start time (only used if the interval is a time group interval)
        /// </summary>
        public int IntervalDayOfYear { get; private set; }

        /// <summary>
        /// Set the time group variables when the interval starttime is changed
        /// </summary>
        private void UpdateTimeVariales()
        {
            IntervalYear = _startTime.Year;
            IntervalQuarter = _startTime.Quarter();
            IntervalMonth = _startTime.Month;
            // Uses the ISO-8601 week numbering. For example, 1 Jan 2021, a Friday, is week 53 of
            // 2020, while IntervalYear stays 2021.
            IntervalWeek = _startTime.GetIso8601WeekOfYear();
            // Sunday is 0 and Saturday is 6, following System.DayOfWeek, not the ISO numbering.
            IntervalDayOfWeek = (int)_startTime.DayOfWeek;
            IntervalDayOfYear = _startTime.DayOfYear;
            IntervalDayOfMonth = _startTime.Day;
            IntervalHour = _startTime.Hour;
        }


        /// <summary>
        /// True is the interval is a time interval (used for grouping by time)
        /// </summary>
        public Boolean IsTimeInterval { get; set; }

        /// <summary>
        /// Unused
        /// </summary>
        public Object TimeIntervalUnit { get; set; }

        /// <summary>
        /// If this is a time interval, this property contains the grouping date
        /// </summary>
        public DateTime TimeIntervalGroupingDate { get; set; }

        #endregion

        #region Methods
        /// <summary>
        /// Makes a deep clone of the interval (including the dictionary with all dimensions)
        /// </summary>
        /// <param name="deepClone">If true, a deep clone is made</param>
        /// <returns></returns>
        public DimensionInterval Clone(bool deepClone = true)
        {
            var returnInterval = new DimensionInterval();

            // Model is shared with the clone, never copied. The time-group fields IsTimeInterval,
            // TimeIntervalUnit and TimeIntervalGroupingDate are not copied and keep their
            // defaults.
            returnInterval.Model = this.Model;
            if (deepClone)
            {
                returnInterval.ConnectedDimensions = new Dictionary<Guid, HashSet<Guid>>(11);
                foreach (var item in ConnectedDimensions)
                {
                    var newset = new HashSet<Guid>(item.Value);
                    returnInterval.ConnectedDimensions.Add(item.Key, newset);
                }
            }
            else
            {
                // A shallow clone shares the same dictionary, so AddDimension or Merge on either
                // interval changes both.
                returnInterval.ConnectedDimensions = this.ConnectedDimensions;
            }
            returnInterval._startTime = new DateTime(this._startTime.Ticks);
            returnInterval.EndTime = new DateTime(this.EndTime.Ticks);
            returnInterval.IntervalEntityModifiedDateOnCreation = this.IntervalEntityModifiedDateOnCreation;
            // Writes the backing field directly so the entity's modified date is not read again.
            // The clone keeps the date captured at the original's creation.
            returnInterval._IntervalEntity = this._IntervalEntity;

            // Recomputes the calendar fields, because _startTime was set without going through the
            // property setter.
            returnInterval.UpdateTimeVariales();
            return returnInterval;
        }
        /// <summary>
        /// Adds a dimension EntityType && ID to this interval
        /// </summary>
        /// <param name="entityType"></param>
        /// <param name="id"></param>
        public void AddDimension(Guid entityType, Guid id)
        {
            // Creates the set on first use of an entity type. A duplicate id is ignored by the
            // HashSet.
            if (!ConnectedDimensions.ContainsKey(entityType))
            {
                ConnectedDimensions.Add(entityType, new HashSet<Guid>());
            }

            ConnectedDimensions[entityType].Add(id);
        }

        /// <summary>
        /// Adds all dimensions from a list. Much faster than looping the list and call AddDimension for each item
        /// </summary>
        /// <param name="entityType"></param>
        /// <param name="id"></param>
        public void AddDimensions(Guid entityType, List<Guid> id)
        {
            // An empty list still creates an empty set for the type. That makes the type present
            // but with no ids.
            if (!ConnectedDimensions.ContainsKey(entityType))
            {
                ConnectedDimensions.Add(entityType, new HashSet<Guid>());
            }
            foreach (Guid i in id)
            {
                ConnectedDimensions[entityType].Add(i);
            }
        }

        /// <summary>
        /// Merges the entities from the provided interval into this interval. The provided interval is NOT altered.
        /// </summary>
        /// <param name="connectedDimensions"></param>
        public void Merge(Dictionary<Guid, HashSet<Guid>> connectedDimensions)
        {
            foreach (Guid entityType in connectedDimensions.Keys)
            {
                if (!this.ConnectedDimensions.ContainsKey(entityType))
                {
                    ConnectedDimensions.Add(entityType, new HashSet<Guid>());
                }
                // The source sets are read and never aliased. This interval gets its own union, so
                // later changes to the argument do not leak in.
                this.ConnectedDimensions[entityType].UnionWith(connectedDimensions[entityType]);
            }
        }

        /// <summary>
        /// Returns a List of IRSProxyItems of a specified Entitytype. If cached, the ones in the cache is returned. If not found in cache, 
        /// the proxy items are retrieved from the data repository
        /// </summary>
        /// <param name="entityType"></param>
        /// <returns></returns>
        public IEnumerable<IRSProxyItem> GetEntities(Guid entityType)
        {
            List<IRSProxyItem> retList = new List<IRSProxyItem>();
            if (ConnectedDimensions.ContainsKey(entityType))
            {
                var ids = ConnectedDimensions[entityType];
                if (ids != null)
                {
                    foreach (var id in ids)
                    {

                        // The item is first looked up with Guid.Empty as the type. Only when that
                        // returns null is the report model searched with the real entity type.
                        var proxyItem = this.Model.GetItem(Guid.Empty, id, false);
                        if (proxyItem != null)
                        {
                            retList.Add(proxyItem);
                        }
                        else
                        {
                            var item = this.Model.ReportModel.GetItem(entityType, id);
                            if (item != null)
                            {
                                retList.Add((IRSProxyItem)item);
                            }
                        }
                    }
                }
            }

            // Ids that resolve to nothing are skipped silently. An unknown entity type gives an
            // empty list, never null.
            return retList;
        }


        #endregion

        public IDataModel Model { get; set; }
    }
}
