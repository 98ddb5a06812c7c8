// Stand-in for Prism (Prism.Regions): named regions that hold the views added to them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Prism.Regions
{
    /// <summary>The views of a region, in the order they were added; raises CollectionChanged.</summary>
    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
        bool Contains(object value);
    }

    public interface IRegion
    {
        string Name { get; set; }
        IViewsCollection Views { get; }
        IRegionManager Add(object view);
        void Remove(object view);
    }

    public interface IRegionCollection : IEnumerable<IRegion>
    {
        IRegion this[string regionName] { get; }
        void Add(IRegion region);
        bool Remove(string regionName);
        bool ContainsRegionWithName(string regionName);
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }
        IRegionManager AddToRegion(string regionName, object view);
    }

    public class Region : IRegion
    {
        private readonly ViewsCollection views = new ViewsCollection();

        public string Name { get; set; }
        public IViewsCollection Views { get { return views; } }
        public IRegionManager RegionManager { get; set; }

        public IRegionManager Add(object view)
        {
            if (view == null) throw new ArgumentNullException(nameof(view));
            if (views.Contains(view)) throw new InvalidOperationException("The view is already in region " + Name + ".");
            views.Add(view);
            return RegionManager;
        }

        public void Remove(object view)
        {
            if (!views.Remove(view)) throw new ArgumentException("The view is not in region " + Name + ".", nameof(view));
        }

        private class ViewsCollection : ObservableCollection<object>, IViewsCollection { }
    }

    public class RegionManager : IRegionManager
    {
        private readonly RegionCollection regions;

        public RegionManager() { regions = new RegionCollection(this); }

        public IRegionCollection Regions { get { return regions; } }

        /// <summary>Adds the view to the named region, which must have been added to Regions.</summary>
        public IRegionManager AddToRegion(string regionName, object view)
        {
            regions[regionName].Add(view);
            return this;
        }

        private class RegionCollection : IRegionCollection
        {
            private readonly Dictionary<string, IRegion> byName = new Dictionary<string, IRegion>();
            private readonly RegionManager owner;

            public RegionCollection(RegionManager owner) { this.owner = owner; }

            public IRegion this[string regionName]
            {
                get
                {
                    IRegion region;
                    if (!byName.TryGetValue(regionName, out region))
                        throw new KeyNotFoundException("No region named " + regionName + ".");
                    return region;
                }
            }

            public void Add(IRegion region)
            {
                if (region.Name == null) throw new InvalidOperationException("A region needs a name.");
                if (byName.ContainsKey(region.Name)) throw new ArgumentException("Region " + region.Name + " is already registered.");
                var r = region as Region;
                // Sets the manager even when the region already has one, while Prism sets it only
                // when the region's RegionManager is still null.
                if (r != null) r.RegionManager = owner;
                byName.Add(region.Name, region);
            }

            /// <summary>
            /// Only drops the name, while Prism also clears the region's RegionManager when it
            /// points to this manager.
            /// </summary>
            public bool Remove(string regionName) { return byName.Remove(regionName); }
            public bool ContainsRegionWithName(string regionName) { return byName.ContainsKey(regionName); }
            public IEnumerator<IRegion> GetEnumerator() { return byName.Values.GetEnumerator(); }
            IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        }
    }
}
