// Stand-in for Telerik UI for WPF's column filtering (Telerik.Windows.Controls.GridView): the parts of a
// column's filter that the client saves and restores. Setting any part calls back to the owning filter.
using System;
using System.Collections.Generic;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    public interface IColumnFilterDescriptor : IFilterDescriptor
    {
        GridViewColumn Column { get; }
        IDistinctValuesFilterDescriptor DistinctFilter { get; }
        IFieldFilterDescriptor FieldFilter { get; }
        bool IsActive { get; }
    }

    public interface IDistinctValuesFilterDescriptor
    {
        IEnumerable<object> DistinctValues { get; }
        void AddDistinctValue(object value);
    }

    public interface IFieldFilterDescriptor
    {
        OperatorValueFilterDescriptorBase Filter1 { get; }
        OperatorValueFilterDescriptorBase Filter2 { get; }
        FilterCompositionLogicalOperator LogicalOperator { get; set; }
    }

    internal class DistinctValuesFilterDescriptor : IDistinctValuesFilterDescriptor
    {
        private readonly List<object> values = new List<object>();
        private readonly Action changed;
        public DistinctValuesFilterDescriptor(Action changed) { this.changed = changed; }
        public IEnumerable<object> DistinctValues { get { return values; } }
        public void AddDistinctValue(object value) { if (!values.Contains(value)) values.Add(value); changed(); }
    }

    internal class FieldFilterDescriptor : IFieldFilterDescriptor
    {
        private readonly Action changed;
        private FilterCompositionLogicalOperator logicalOperator;
        public FieldFilterDescriptor(Action changed)
        {
            this.changed = changed;
            Filter1 = new OperatorValueFilterDescriptorBase(changed);
            Filter2 = new OperatorValueFilterDescriptorBase(changed);
        }
        public OperatorValueFilterDescriptorBase Filter1 { get; private set; }
        public OperatorValueFilterDescriptorBase Filter2 { get; private set; }
        public FilterCompositionLogicalOperator LogicalOperator { get { return logicalOperator; } set { logicalOperator = value; changed(); } }
    }

    /// <summary>One operator filter; it is active once it has a value.</summary>
    public class OperatorValueFilterDescriptorBase
    {
        private readonly Action changed;
        private FilterOperator filterOperator;
        private object value;
        private bool isCaseSensitive;
        internal OperatorValueFilterDescriptorBase(Action changed) { this.changed = changed; }
        public bool IsActive { get { return value != null; } }
        public FilterOperator Operator { get { return filterOperator; } set { filterOperator = value; changed(); } }
        public object Value { get { return value; } set { this.value = value; changed(); } }
        public bool IsCaseSensitive { get { return isCaseSensitive; } set { isCaseSensitive = value; changed(); } }
    }
}
