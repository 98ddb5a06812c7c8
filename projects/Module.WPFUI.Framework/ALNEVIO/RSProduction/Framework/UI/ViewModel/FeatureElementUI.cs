using System;
using System.Collections.ObjectModel;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Model;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    /// <summary>
    /// A node of the product configurator's element trees: a group (one per entity type, no
    /// Context) or an element (Context is its item). Selection and expansion are bound to the tree.
    /// </summary>
    public class FeatureElementUI : PropertyChangedBase
    {
        bool isSelected;
        bool isExpanded;

        public Guid ID { get; set; }
        public string Name { get; set; }
        public IRSProxyItem Context { get; set; }
        /// <summary>An image source: a resource path or a decoded bitmap.</summary>
        public object Icon { get; set; }
        public ObservableCollection<FeatureElementUI> Children { get; } = new ObservableCollection<FeatureElementUI>();

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; NotifyPropertyChanged(); }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set { isExpanded = value; NotifyPropertyChanged(); }
        }

        public void Add(FeatureElementUI element)
        {
            Children.Add(element);
        }

        public void Remove(FeatureElementUI element)
        {
            Children.Remove(element);
        }
    }
}
