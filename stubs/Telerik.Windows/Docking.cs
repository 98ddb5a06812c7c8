// Stand-in for Telerik UI for WPF's docking, theming, localization and chart controls
// (Telerik.Windows.Controls, .Docking, .ChartView): plain WPF containers under the names the XAML uses.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadDocking : ContentControl
    {
        public static readonly DependencyProperty DocumentHostProperty =
            DependencyProperty.Register("DocumentHost", typeof(object), typeof(RadDocking), new PropertyMetadata(null));

        public object DocumentHost { get { return GetValue(DocumentHostProperty); } set { SetValue(DocumentHostProperty, value); } }
    }

    public class RadSplitContainer : ItemsControl { }

    public enum DockPosition { Center, Left, Top, Right, Bottom }

    public class RadPaneGroup : RadTabControl
    {
        /// <summary>Adds the pane to the group (the stand-in does not split the group by position).</summary>
        public void AddItem(RadPane pane, DockPosition dockPosition) { Items.Add(pane); }
    }

    public class RadPane : HeaderedContentControl
    {
        public object Title { get; set; }
        public bool IsPinned { get; set; }
        public bool CanUserClose { get; set; } = true;
    }

    public class RadSelectionChangedEventArgs : SelectionChangedEventArgs
    {
        public RadSelectionChangedEventArgs(RoutedEvent id, System.Collections.IList removedItems, System.Collections.IList addedItems) : base(id, removedItems, addedItems) { }
    }

    public class SelectionChangeEventArgs : EventArgs
    {
        public System.Collections.IList AddedItems { get; set; }
        public System.Collections.IList RemovedItems { get; set; }
    }

    /// <summary>Gives the text for a key; overridden to supply the program's own translations.</summary>
    public class LocalizationManager
    {
        public static LocalizationManager Manager { get; set; }

        public virtual string GetStringOverride(string key) { return null; }

        public string GetString(string key) { return GetStringOverride(key) ?? key; }
    }

    public class Theme { }

    public class Windows8Theme : Theme { }

    public class Office_BlueTheme : Theme { }

    public static class StyleManager
    {
        public static Theme ApplicationTheme { get; set; }

        public static readonly DependencyProperty ThemeProperty =
            DependencyProperty.RegisterAttached("Theme", typeof(Theme), typeof(StyleManager), new PropertyMetadata(null));

        /// <summary>
        /// Setting a theme only stores the value, and nothing restyles the element, unlike
        /// Telerik's StyleManager, which applies the theme's styles.
        /// </summary>
        public static void SetTheme(DependencyObject element, Theme theme) { element.SetValue(ThemeProperty, theme); }
        public static Theme GetTheme(DependencyObject element) { return (Theme)element.GetValue(ThemeProperty); }
    }
}

namespace Telerik.Windows.Controls.ChartView
{
    public class Axis : Control { }
    public class LinearAxis : Axis { }
    public class CategoricalAxis : Axis { }

    /// <summary>
    /// The chart keeps its axes and series but draws nothing, where Telerik's chart plots the
    /// series.
    /// </summary>
    public class RadCartesianChart : Control
    {
        private readonly ObservableCollection<object> series = new ObservableCollection<object>();
        public Axis HorizontalAxis { get; set; }
        public Axis VerticalAxis { get; set; }
        public ObservableCollection<object> Series { get { return series; } }
    }
}
