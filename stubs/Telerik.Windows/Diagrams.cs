// Stand-in for Telerik UI for WPF's diagram (Telerik.Windows.Diagrams.Core, Telerik.Windows.Controls.Diagrams):
// a graph source that holds nodes and links, the link and node view-model bases, and a plain diagram control.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Diagrams.Core;

namespace Telerik.Windows.Diagrams.Core
{
    public interface IGraphSource
    {
        IEnumerable Items { get; }
        IEnumerable<ILink> Links { get; }
    }

    public interface IGraphSource<TNode> : IGraphSource
    {
        IEnumerable<TNode> Items { get; }
        IEnumerable<ILink<TNode>> Links { get; }
    }

    public interface ILink
    {
        object Source { get; set; }
        object Target { get; set; }
    }

    public interface ILink<T> : ILink
    {
        new T Source { get; set; }
        new T Target { get; set; }
    }

    public interface IShape
    {
        object Content { get; set; }
    }

    /// <summary>Key/value store that a diagram item writes itself into and reads itself back from.</summary>
    public class SerializationInfo : Dictionary<string, object> { }
}

namespace Telerik.Windows.Controls.Diagrams.Extensions
{
    /// <summary>An entry of a shape gallery.</summary>
    public class GalleryItem { }
}

namespace Telerik.Windows.Controls.Diagrams.Extensions.ViewModels
{
    public class NodeViewModelBase : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public Point Position { get; set; }
        public string Content { get; set; }
        protected void OnPropertyChanged(string name)
        {
            var h = PropertyChanged;
            if (h != null) h(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
    }

    public class LinkViewModelBase<T> : ILink<T> where T : class
    {
        public T Source { get; set; }
        public T Target { get; set; }
        object ILink.Source { get { return Source; } set { Source = (T)value; } }
        object ILink.Target { get { return Target; } set { Target = (T)value; } }
    }

    /// <summary>Holds the nodes and links of a graph in observable collections.</summary>
    public class ObservableGraphSourceBase<TNode, TLink> : IGraphSource where TLink : ILink
    {
        private readonly ObservableCollection<TNode> items = new ObservableCollection<TNode>();
        private readonly ObservableCollection<TLink> links = new ObservableCollection<TLink>();

        public ObservableCollection<TNode> InternalItems { get { return items; } }
        public ObservableCollection<TLink> InternalLinks { get { return links; } }
        public IEnumerable Items { get { return items; } }
        public IEnumerable<ILink> Links { get { foreach (var l in links) yield return l; } }

        /// <summary>Called by the diagram for a shape drawn by the user; no default node is made.</summary>
        public virtual object CreateNode(IShape shape) { return null; }
        /// <summary>Called by the diagram for a connection drawn by the user; no default link is made.</summary>
        public virtual ILink CreateLink(object source, object target) { return null; }

        public virtual void AddNode(TNode node) { items.Add(node); }
        public virtual void AddLink(TLink link) { links.Add(link); }

        /// <summary>Removes the node together with the links that start or end at it.</summary>
        public virtual bool RemoveItem(TNode node)
        {
            for (int i = links.Count - 1; i >= 0; i--)
                if (Equals(links[i].Source, node) || Equals(links[i].Target, node)) links.RemoveAt(i);
            return items.Remove(node);
        }

        public virtual bool RemoveLink(TLink link) { return links.Remove(link); }
    }
}

namespace Telerik.Windows.Controls
{
    public class RadDiagram : ItemsControl
    {
        private readonly List<object> selectedItems = new List<object>();
        public object SelectedItem
        {
            get { return selectedItems.Count > 0 ? selectedItems[0] : null; }
            set { selectedItems.Clear(); if (value != null) selectedItems.Add(value); }
        }
        public IEnumerable<object> SelectedItems { get { return selectedItems; } }
        public Rect Viewport { get; set; }
        public double Zoom { get; set; } = 1;
        public event EventHandler<Diagrams.ShapeRoutedEventArgs> ShapeClicked;
        public event EventHandler<Diagrams.DragRoutedEventArgs> PreviewDrag;

        public static readonly DependencyProperty GraphSourceProperty =
            DependencyProperty.Register("GraphSource", typeof(IGraphSource), typeof(RadDiagram), new PropertyMetadata(null));

        public IGraphSource GraphSource { get { return (IGraphSource)GetValue(GraphSourceProperty); } set { SetValue(GraphSourceProperty, value); } }

        /// <summary>The shapes among the diagram's items.</summary>
        public IEnumerable<IShape> Shapes { get { return System.Linq.Enumerable.OfType<IShape>(Items); } }
    }
}

namespace Telerik.Windows.Controls.Diagrams
{
    public class RadDiagramShapeBase : ContentControl, IShape
    {
        public virtual SerializationInfo Serialize()
        {
            var info = new SerializationInfo();
            info["Name"] = Name;
            return info;
        }

        public virtual void Deserialize(SerializationInfo info)
        {
            object name;
            if (info != null && info.TryGetValue("Name", out name)) Name = (string)name ?? "";
        }
    }

    public class DiagramItemsChangedEventArgs : EventArgs
    {
        public IEnumerable NewItems { get; set; }
        public IEnumerable OldItems { get; set; }
    }

    public class ShapeRoutedEventArgs : RadRoutedEventArgs
    {
        public IShape Shape { get; set; }
    }

    public class DragRoutedEventArgs : RadRoutedEventArgs { }
}
