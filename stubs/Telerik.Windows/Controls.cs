// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): plain WPF controls under the names the
// client's code and XAML use, with the dependency properties that they set.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    public class RadButton : Button { }

    public class RadToggleButton : ToggleButton { }

    public class RadDropDownButton : Button
    {
        public static readonly DependencyProperty DropDownContentProperty =
            DependencyProperty.Register("DropDownContent", typeof(object), typeof(RadDropDownButton), new PropertyMetadata(null));
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register("IsOpen", typeof(bool), typeof(RadDropDownButton), new PropertyMetadata(false));

        public object DropDownContent { get { return GetValue(DropDownContentProperty); } set { SetValue(DropDownContentProperty, value); } }
        public bool IsOpen { get { return (bool)GetValue(IsOpenProperty); } set { SetValue(IsOpenProperty, value); } }

        /// <summary>
        /// Clicking only flips IsOpen, and no popup shows DropDownContent, unlike Telerik's
        /// control, which opens that content in a drop-down.
        /// </summary>
        protected override void OnClick()
        {
            IsOpen = !IsOpen;
            base.OnClick();
        }
    }

    public class RadComboBox : ComboBox
    {
        /// <summary>
        /// EmptyText is only stored here, while Telerik's combo box shows it when nothing is
        /// selected.
        /// </summary>
        public string EmptyText { get; set; }
    }

    public class RadSlider : Slider { }

    public class RadMenu : Menu { }

    public class RadMenuItem : MenuItem
    {
        /// <summary>
        /// IsSeparator is only stored, and the item is not drawn as a separator the way Telerik's
        /// menu draws one.
        /// </summary>
        public bool IsSeparator { get; set; }
    }

    public class RadTreeView : System.Windows.Controls.TreeView
    {
        public bool IsDragDropEnabled { get; set; }
    }

    public enum TabStripAlign { Left, Center, Right, Justify }

    public delegate void RadSelectionChangedEventHandler(object sender, RadSelectionChangedEventArgs e);

    public class RadTabControl : TabControl
    {
        public Orientation TabOrientation { get; set; }
        public TabStripAlign Align { get; set; }

        public event RadSelectionChangedEventHandler PreviewSelectionChanged;
        public new event RadSelectionChangedEventHandler SelectionChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            var args = new RadSelectionChangedEventArgs(e.RoutedEvent, e.RemovedItems, e.AddedItems);
            PreviewSelectionChanged?.Invoke(this, args);
            base.OnSelectionChanged(e);
            SelectionChanged?.Invoke(this, args);
        }
    }

    public class RadTabItem : TabItem { }

    public class RadBusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register("IsBusy", typeof(bool), typeof(RadBusyIndicator), new PropertyMetadata(false));
        public static readonly DependencyProperty BusyContentProperty =
            DependencyProperty.Register("BusyContent", typeof(object), typeof(RadBusyIndicator), new PropertyMetadata(null));

        /// <summary>
        /// IsBusy and BusyContent are only stored, and nothing shows the busy content or covers the
        /// wrapped content, as Telerik's indicator does.
        /// </summary>
        public bool IsBusy { get { return (bool)GetValue(IsBusyProperty); } set { SetValue(IsBusyProperty, value); } }
        public object BusyContent { get { return GetValue(BusyContentProperty); } set { SetValue(BusyContentProperty, value); } }
    }

    public partial class RadDateTimePicker : Control
    {
        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register("SelectedValue", typeof(DateTime?), typeof(RadDateTimePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(RadDateTimePicker), new PropertyMetadata(false));

        public DateTime? SelectedValue { get { return (DateTime?)GetValue(SelectedValueProperty); } set { SetValue(SelectedValueProperty, value); } }
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
    }

    public class RadColorEditor : Control
    {
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(System.Windows.Media.Color), typeof(RadColorEditor),
                new FrameworkPropertyMetadata(default(System.Windows.Media.Color), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public System.Windows.Media.Color SelectedColor { get { return (System.Windows.Media.Color)GetValue(SelectedColorProperty); } set { SetValue(SelectedColorProperty, value); } }
    }

    public partial class RadFluidContentControl : ContentControl { }

    public partial class RadTimeBar : ContentControl { }

    public class RadPdfViewer : Control
    {
        public Telerik.Windows.Data.PdfDocumentSource DocumentSource { get; set; }
    }
}
