/*
 * A tree node for report data: each item holds grouping information, ten untyped field slots, a
 * display payload, date intervals, applied filters and a list of child items whose Parent points
 * back to it. On a server, every constructor registers the new item with ReportDataItemCleaner and
 * Dispose unregisters it, so each constructed item should eventually be disposed. Dispose walks
 * down the child list and disposes each descendant. The copy constructor can clone a whole subtree
 * or only the node's own values, while ShallowCopy and ShallowCopyEmpty copy scalar members
 * between existing items. Change notification is raised through INotifyPropertyChanged, currently
 * only by IsFilteredOn.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    public class ReportDataItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Stamped with the local time when a constructor runs; DisposeDate is stamped in Dispose,
        /// so it stays default until then.
        /// </summary>
        public DateTime CreateDate { get; set; }
        public DateTime DisposeDate { get; set; }

        /// <summary>
        /// Starts at construction time and only changes when GroupEntity is set to a non-null
        /// entity.
        /// </summary>
        public DateTime GroupEntityLastModifiedDate { get; set; } = DateTime.Now;
        public ReportDataItem()
        {
            IsGrouped = false;
            DimensionIntervals = new List<DimensionInterval>();
            ReportDataItems = new List<ReportDataItem>();

            AppliedFilters = new ConcurrentBag<object>();

            CreateDate = DateTime.Now;
            // Registration happens only on the server, and a failure is logged rather than thrown,
            // so construction never fails because of the cleaner.
            if (ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.IsServer)
            {
                try
                {
                    ReportDataItemCleaner.ReportDataItems.Add(this);
                }
                catch (Exception)
                {
                    ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Log.Error("Failed adding reportdataitem to cleaner", "ReportRenderService");
                }
            }
        }
        /// <summary>
        /// Set by Dispose; nothing in this class reads it, so members stay usable after disposal.
        /// </summary>
        public bool Disposed { get; set; } = false;
        public void Dispose()
        {

           
            // Unregisters first, then releases contents; a second call repeats the removal and
            // clears the intervals again but skips the already nulled child list and filters.
            if (ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.IsServer)
            {
               try
                {
                    ReportDataItemCleaner.ReportDataItems.Remove(this);
                }   
                catch (Exception)
                {
                    ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Log.Error("Failed removing reportdataitem from cleaner", "ReportRenderService");
                }

            }

            Disposed = true;
            DisposeDate = DateTime.Now;
            if (ReportDataItems != null)
            {
                // Recursion disposes the whole subtree, so a child shared with another tree would
                // be emptied there too.
                foreach (var r in ReportDataItems)
                {
                    r.Dispose();
                }
                ReportDataItems.Clear();
                ReportDataItems = null;
            }

            if (AppliedFilters != null)
            {
                // Draining with TryTake empties the bag item by item before the reference is
                // dropped.
                while (AppliedFilters != null && !AppliedFilters.IsEmpty)
                {
                    Object outputObj;
                    AppliedFilters.TryTake(out outputObj);
                }
            }
            AppliedFilters = null;

            // The cast relies on the value being a List, which is what both constructors assign.
            if (DimensionIntervals != null)
            {
                ((List<DimensionInterval>)DimensionIntervals).Clear();
            }
        }



        /// <summary>
        /// Does not chain to the parameterless constructor, so it repeats the list setup,
        /// CreateDate stamp and cleaner registration itself.
        /// </summary>
        public ReportDataItem(ReportDataItem item, bool DeepClone)
        {
            IsGrouped = item.IsGrouped;
            GroupCaption = item.GroupCaption;
            GroupSortKey = item.GroupSortKey;
            // Goes through the GroupEntity setter, so GroupEntityLastModifiedDate follows the
            // entity's date; a null entity leaves it at construction time.
            GroupEntity = item.GroupEntity;
            
            // ShallowCopy also copies Parent, so the clone initially points to the same parent as
            // the source.
            ShallowCopy(item, this);

            if (DeepClone)
            {
                // Reading item.Date returns either its explicit date or the earliest interval
                // start, and storing it makes that value explicit on the clone; without deep
                // cloning the clone's Date ends up null.
                Date = item.Date;
                if (item.DimensionIntervals != null)
                {
                    // The new list drops null entries but holds the same interval objects, so
                    // changing an interval affects both items.
                    List<DimensionInterval> dic = new List<DimensionInterval>();
                    foreach (var dim in item.DimensionIntervals)
                   {
                        if (dim != null)
                        {
                            dic.Add(dim);
                        }
                    }
                    DimensionIntervals = dic;
                }

                if (item.ReportDataItems != null)
                {
                    ReportDataItems = new List<ReportDataItem>();
                    foreach (var r in item.ReportDataItems)
                    {
                        // This overload deep clones, so the whole subtree is copied; reassigning
                        // Parent makes each copied child point to the clone instead of the
                        // original.
                        ReportDataItem rdi = new ReportDataItem(r);
                        rdi.Parent = this;
                        ReportDataItems.Add(rdi);
                    }
                }
            }

            // Without deep cloning ShallowCopy leaves these unset, so the clone gets empty lists
            // and no children.
            if (DimensionIntervals == null)
            {
                DimensionIntervals = new List<DimensionInterval>();
            }
            if (ReportDataItems == null)
            {
                ReportDataItems = new List<ReportDataItem>();
            }
            // Filters go into a new bag but refer to the same filter objects; when the source bag
            // is null the clone's stays null.
            if (item.AppliedFilters != null)
            {
                AppliedFilters = new ConcurrentBag<object>();
                foreach (dynamic f in item.AppliedFilters)
                {
                    AppliedFilters.Add(f);
                }
            }

            CreateDate = DateTime.Now;
            if (ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.IsServer)
            {
                try
                {
                    ReportDataItemCleaner.ReportDataItems.Add(this);
                }
                catch
                {
                    ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Log.Error("Failed adding reportdataitem to cleaner", "ReportRenderService");
                }
            }
        }





        /// <summary>
        /// Copies references only, overwriting every destination value, including null ones;
        /// grouping data, intervals, children and filters are not touched.
        /// </summary>
        public static void ShallowCopy(ReportDataItem source, ReportDataItem destination)
        {
            destination.Color = source.Color;
            destination.DataPoint = source.DataPoint;
            destination.DisplayPoint = source.DisplayPoint;
            destination.Payload = source.Payload;
            destination.Parent = source.Parent;
            destination.Field1 = source.Field1;
            destination.Field2 = source.Field2;
            destination.Field3 = source.Field3;
            destination.Field4 = source.Field4;
            destination.Field5 = source.Field5;
            destination.Field6 = source.Field6;
            destination.Field7 = source.Field7;
            destination.Field8 = source.Field8;
            destination.Field9 = source.Field9;
            destination.Field10 = source.Field10;
        }

        /// <summary>
        /// Fills only the destination members that are null. Example: destination Field1 = 5 and
        /// Field2 = null, source Field1 = 7 and Field2 = 9, gives destination Field1 = 5 and Field2
        /// = 9.
        /// </summary>
        public static void ShallowCopyEmpty(ReportDataItem source, ReportDataItem destination)
        {
            if (destination.Color == null)
            {
                destination.Color = source.Color;
            }

            if (destination.DataPoint == null)
            {
                destination.DataPoint = source.DataPoint;
            }
            if (destination.DisplayPoint == null)
            {
                destination.DisplayPoint = source.DisplayPoint;
            }
            if (destination.Payload == null)
            {
                destination.Payload = source.Payload;
            }
            if (destination.Parent == null)
            {
                destination.Parent = source.Parent;
            }
            if (destination.Field1 == null)
            {
                destination.Field1= source.Field1;
            }
            if (destination.Field2 == null)
            {
                destination.Field2 = source.Field2;
            }
            if (destination.Field3 == null)
            {
                destination.Field3 = source.Field3;
            }
            if (destination.Field4 == null)
            {
                destination.Field4 = source.Field4;
            }
            if (destination.Field5 == null)
            {
                destination.Field5 = source.Field5;
            }
            if (destination.Field6 == null)
            {
                destination.Field6 = source.Field6;
            }
            if (destination.Field7 == null)
            {
                destination.Field7 = source.Field7;
            }
            if (destination.Field8 == null)
            {
                destination.Field8 = source.Field8;
            }
            if (destination.Field9 == null)
            {
                destination.Field9 = source.Field9;
            }
            if (destination.Field10 == null)
            {
                destination.Field10 = source.Field10;
            }
        }


        /// <summary>
        /// Copying through this overload always clones the full subtree.
        /// </summary>
        public ReportDataItem(ReportDataItem item) : this(item, true)
        {

        }

        public bool IsGrouped { get; set; }
        public Object Color { get; set; }
        private IRSProxyItem _groupEntity;

        public IRSProxyItem GroupEntity
        {
            get
            {
                return _groupEntity;
            }
            set
            {
                // Assigning null clears the entity but keeps the last recorded modification date.
                if (value != null)
                {
                    GroupEntityLastModifiedDate = value.LastModifiedDate;
                }

                _groupEntity = value;
            }
        } 
        public String GroupCaption { get; set; }
        public IComparable GroupSortKey { get; set; }
        public dynamic DataPoint { get; set; }
        public dynamic DisplayPoint { get; set; }
        public dynamic Payload { get; set; }
        public ReportDataItem Parent { get; set; }

        public dynamic Field1 { get; set; }
        public dynamic Field2 { get; set; }
        public dynamic Field3 { get; set; }
        public dynamic Field4 { get; set; }
        public dynamic Field5 { get; set; }
        public dynamic Field6 { get; set; }
        public dynamic Field7 { get; set; }
        public dynamic Field8 { get; set; }
        public dynamic Field9 { get; set; }
        public dynamic Field10 { get; set; }

        private DateTime? _setDate;
        /// <summary>
        /// An explicitly set date wins; otherwise the earliest interval start is used. Example:
        /// intervals starting at 08:00 and 06:00 give 06:00. Setting null restores this fallback.
        /// </summary>
        public DateTime? Date
        {
            get
            {
                if (_setDate != null)
                {
                    return _setDate;
                }
                else if (DimensionIntervals != null && DimensionIntervals.Count() > 0)
                {
                    return DimensionIntervals.OrderBy(x => x.StartTime).FirstOrDefault().StartTime;
                }
                else
                {
                    return null;
                }

            }
            set
            {
                _setDate = value;
            }

        }

        /// <summary>
        /// Declared as a bag of dynamic, so the object values added by the constructors fit it.
        /// </summary>
        public ConcurrentBag<dynamic> AppliedFilters { get; set; }
        public IEnumerable<DimensionInterval> DimensionIntervals { get; set; }


        public List<ReportDataItem> ReportDataItems { get; set; }

        private bool _isFilteredOn = false;
        /// <summary>
        /// Raises PropertyChanged only when the value actually changes, so repeated assignments of
        /// the same value stay silent.
        /// </summary>
        public bool IsFilteredOn
        {
            get { return _isFilteredOn; }
            set
            {
                if (_isFilteredOn != value)
                {
                    _isFilteredOn = value;
                    NotifyPropertyChanged(() => IsFilteredOn);
                }
            }

        }



        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The property name is only resolved when someone is subscribed, and
        /// OnNotifyPropertyChanged runs only in that case too.
        /// </summary>
        protected void NotifyPropertyChanged(Expression<Func<object>> propertyExpression)
        {
            if (propertyExpression == null)
                throw new ArgumentNullException("propertyExpression");
            if (this.PropertyChanged != null)
            {
                string propertyName = GetPropertyName(propertyExpression);
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                OnNotifyPropertyChanged();
            }
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                OnNotifyPropertyChanged();
            }
        }


        /// <summary>
        /// Hook for subclasses, called right after each raised notification.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged()
        { }

        /// <summary>
        /// A lambda such as () =&gt; IsFilteredOn boxes the bool to object, so its body is a
        /// conversion wrapping the member access; a reference-type property gives the member access
        /// directly. Any other expression shape fails with an invalid cast.
        /// </summary>
        private string GetPropertyName(Expression<Func<object>> propertyExpression)
        {
            var lambda = (LambdaExpression)propertyExpression;
            MemberExpression memberExpression;
            if (lambda.Body is UnaryExpression)
            {
                var unaryExpression = (UnaryExpression)lambda.Body;
                memberExpression = (MemberExpression)unaryExpression.Operand;
            }
            else
            {
                memberExpression = (MemberExpression)lambda.Body;
            }
            return memberExpression.Member.Name;
        }


        protected void RemoveAllEventHandlers()
        {
            if (PropertyChanged != null)
            {
                // ToList takes a copy of the invocation list, so unsubscribing inside the loop
                // does not disturb the enumeration; any exception is ignored.
                foreach (PropertyChangedEventHandler propertyChanged in PropertyChanged.GetInvocationList().ToList())
                {
                    try
                    {
                        PropertyChanged -= propertyChanged;
                    }
                    catch
                    {

                    }
                }
            }
        }

    }
}
