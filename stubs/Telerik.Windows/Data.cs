// Stand-in for Telerik UI for WPF (Telerik.Windows.Data): sort, group and filter descriptors that the
// grid keeps.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Telerik.Windows.Data
{
    public enum FilterOperator
    {
        IsLessThan, IsLessThanOrEqualTo, IsEqualTo, IsNotEqualTo, IsGreaterThanOrEqualTo, IsGreaterThan,
        StartsWith, EndsWith, Contains, DoesNotContain, IsContainedIn, IsNotContainedIn,
        IsNull, IsNotNull, IsEmpty, IsNotEmpty
    }

    public enum FilterCompositionLogicalOperator { And, Or }

    public interface ISortDescriptor { ListSortDirection SortDirection { get; set; } }
    public interface IGroupDescriptor { ListSortDirection? SortDirection { get; set; } }
    public interface IFilterDescriptor { }

    public class SortDescriptor : ISortDescriptor
    {
        public string Member { get; set; }
        public ListSortDirection SortDirection { get; set; }
    }

    public class GroupDescriptor : IGroupDescriptor
    {
        public string Member { get; set; }
        public ListSortDirection? SortDirection { get; set; }
        public object DisplayContent { get; set; }
    }

    public class FilterDescriptor : IFilterDescriptor
    {
        public string Member { get; set; }
        public FilterOperator Operator { get; set; }
        public object Value { get; set; }
        public bool IsCaseSensitive { get; set; }
    }

    public class SortDescriptorCollection : ObservableCollection<ISortDescriptor> { }
    public class GroupDescriptorCollection : ObservableCollection<IGroupDescriptor> { }
    /// <summary>While notifications are suspended, changes are held back and announced as one reset on resume.</summary>
    public class FilterDescriptorCollection : ObservableCollection<IFilterDescriptor>
    {
        private bool suspended;
        private bool changed;

        public void SuspendNotifications() { suspended = true; }

        public void ResumeNotifications()
        {
            suspended = false;
            if (changed)
            {
                changed = false;
                OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
            }
        }

        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (suspended) { changed = true; return; }
            base.OnCollectionChanged(e);
        }
    }
}
