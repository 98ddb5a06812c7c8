using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    /// <summary>
    /// Event object that is raised when something happens within the tab control.
    /// </summary>
    public class RSTabEvent : EventArgs
    {
        /// <summary>
        /// Gets or sets the Event type.
        /// </summary>
        public EventType EventInfo { get; set; }

        /// <summary>
        /// Gets or sets the tab object.
        /// </summary>
        public object Tab { get; set; }

        /// <summary>
        /// Event Types
        /// </summary>
        public enum EventType
        {
            /// <summary>
            /// Opened
            /// </summary>
            Opened,
            /// <summary>
            /// Closed
            /// </summary>
            Closed,
            /// <summary>
            /// The tab has been loaded
            /// </summary>
            Loaded,
            /// <summary>
            /// Enabled
            /// </summary>
            Enabled,
            /// <summary>
            /// Disabled
            /// </summary>
            Disabled,
            /// <summary>
            /// Added to the collection of tabs
            /// </summary>
            Added,
            /// <summary>
            /// Removed from the collection of tabs
            /// </summary>
            Removed,
            /// <summary>
            /// Fires when save button has been clicked
            /// </summary>
            SavedClicked,
            /// <summary>
            /// Next button clicked
            /// </summary>
            NextClicked,
            /// <summary>
            /// Tab Header has been changed
            /// </summary>
            TabNameChanged
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="evtType"></param>
        /// <param name="tab"></param>
        public RSTabEvent(EventType evtType, object tab = null)
        {
            this.EventInfo = evtType;
            this.Tab = tab;
        }
    }

    /// <summary>
    /// An individual tab in a RSTabControl
    /// </summary>
    [TemplatePart(Name = "PART_RSTabItem", Type = typeof(ContentPresenter))]
    public class RSTabItem : Control, INotifyPropertyChanged
    {
        private static bool defaultStyleSet = false;

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public RSTabItem()
        {
            // DefaultStyleKeyProperty.OverrideMetadata may be called only once per type. The
            // static flag limits it to the first RSTabItem ever constructed.
            if (!defaultStyleSet)
            {
                DefaultStyleKeyProperty.OverrideMetadata(typeof(RSTabItem), new FrameworkPropertyMetadata(typeof(RSTabItem)));
                defaultStyleSet = true;
            }
        }

        /// <summary>
        /// Backing field for the Header property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(RSTabItem), new PropertyMetadata(HeaderChanged));
        /// <summary>
        /// Gets or sets the Header of the tab
        /// </summary>
        public string Header { get { return (string)GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }

        private static void HeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var md = d as RSTabItem;
            // Renames are reported only once the tab has a Parent. A header set before the tab is
            // added to a control, like the "..." in AddTab, raises no TabNameChanged.
            if (md != null && md.Parent != null) md.Parent.ThrowEvent(RSTabEvent.EventType.TabNameChanged, md);
        }

        /// <summary>
        /// Backing field for the Content property.
        /// </summary>
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(RSTabItem), new PropertyMetadata(null));
        /// <summary>
        /// Gets or sets the Content to be displayed.
        /// </summary>
        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }

        /// <summary>
        /// Backing field for the Icon property.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(object), typeof(RSTabItem), new PropertyMetadata(null));
        /// <summary>
        /// Gets or sets an optional icon to display.
        /// </summary>
        public object Icon { get { return GetValue(IconProperty); } set { SetValue(IconProperty, value); } }

        /// <summary>
        /// Backing field for the ActionRequired property.
        /// </summary>
        public static readonly DependencyProperty ActionRequiredProperty = DependencyProperty.Register("ActionRequired", typeof(bool), typeof(RSTabItem), new PropertyMetadata(false));
        /// <summary>
        /// Gets or sets whether this tab has been changed and requires action.
        /// </summary>
        public bool ActionRequired { get { return (bool)GetValue(ActionRequiredProperty); } set { SetValue(ActionRequiredProperty, value); } }

        /// <summary>
        /// Backing field for the Payload property.
        /// </summary>
        public static readonly DependencyProperty PayloadProperty = DependencyProperty.Register("Payload", typeof(object), typeof(RSTabItem), new PropertyMetadata(null));
        /// <summary>
        /// Gets or sets any custom (non UI) object as a payload.
        /// </summary>
        public object Payload { get { return GetValue(PayloadProperty); } set { SetValue(PayloadProperty, value); } }

        /// <summary>
        /// Gets or sets the parent control for this tab.
        /// </summary>
        public RSTabControl Parent { get; set; }

        /// <summary>
        /// Backing field for the ConfirmRemove property.
        /// </summary>
        public static readonly DependencyProperty ConfirmRemoveProperty = DependencyProperty.Register("ConfirmRemove", typeof(bool), typeof(RSTabItem), new PropertyMetadata(false));
        /// <summary>
        /// Gets or sets whether to prompt with "Are you sure you want to remove this tab?" before doing so.
        /// </summary>
        public bool ConfirmRemove { get { return (bool)GetValue(ConfirmRemoveProperty); } set { SetValue(ConfirmRemoveProperty, value); } }

        /// <summary>
        /// BorderOpacity property
        /// </summary>
        private double _borderOpacity = 0;
        public double BorderOpacity
        {
            get { return _borderOpacity; }
            set
            {
                // Assigning the current value raises no PropertyChanged. SelectedTabChanged sets
                // this to 1 for the newly selected tab and 0 for the one it replaced.
                if (_borderOpacity == value) return;
                _borderOpacity = value;
                this.NotifyPropertyChanged("BorderOpacity");
            }
        }

        /// <summary>
        /// Copy of the header.
        /// </summary>
        public override string ToString() { return Header; }
    }

    /// <summary>
    /// A simple Tab custom control.
    /// Usage: &lt;alnevio:RSTabControl Tabs="{Binding YourTabs}"/&gt;
    /// </summary>
    [TemplatePart(Name = "PART_RSTabControl", Type = typeof(ContentPresenter))]
    public class RSTabControl : Control, INotifyPropertyChanged
    {
        private static bool defaultStyleSet = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public RSTabControl()
        {
            // OverrideMetadata throws when repeated for the same type, so the static flag
            // restricts it to the first RSTabControl constructed.
            if (!defaultStyleSet)
            {
                DefaultStyleKeyProperty.OverrideMetadata(typeof(RSTabControl), new FrameworkPropertyMetadata(typeof(RSTabControl)));
                defaultStyleSet = true;
            }

            // Assigning a new collection runs TabsChanged (null to new). That hooks
            // Tabs_CollectionChanged, so tabs added later get a Parent and raise Added.
            Tabs = new ObservableCollection<object>();

            TabClickedCommand = new RelayCommand<object>(TabClicked);
            TabRemovedCommand = new RelayCommand<object>(TabRemoved);

            NextClickedCommand = new RelayCommand(NextClicked);
            SaveClickedCommand = new RelayCommand(SaveClicked);

            AddTabCommand = new RelayCommand(AddTab);

            // On the first Unloaded all TabControlEvents subscribers are dropped and this handler
            // detaches itself. A control that is unloaded and loaded again keeps no earlier
            // subscribers and does not clear later ones.
            this.Unloaded += RSTabControl_Unloaded;
        }

        private void AddTab()
        {
            if (Tabs == null)
                Tabs = new ObservableCollection<object>();

            var newTab = new RSTabItem()
            {
                Header = "...",
                IsEnabled = true
            };

            // Adding goes through Tabs_CollectionChanged, which sets Parent, raises Added, and
            // selects the new tab if nothing was selected.
            Tabs.Add(newTab);
        }

        private void RSTabControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= RSTabControl_Unloaded;

            if (TabControlEvents != null)
            {
                TabControlEvents = null;
            }
        }

        private void Tabs_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The first new item becomes the selection when nothing is selected yet, for example
            // after the last tab was removed and SelectedTab fell back to null.
            if (Tabs.Count > 0 && SelectedTab == null && e.NewItems != null && e.NewItems.Count > 0)
            {
                SelectedTab = e.NewItems[0];
            }

            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                // Every added item is cast to RSTabItem, so Tabs may only receive RSTabItem
                // instances; any other type makes this loop throw.
                foreach (RSTabItem tab in e.NewItems)
                {
                    // Parent must be set before the event is raised so that later header changes
                    // on this tab reach ThrowEvent.
                    tab.Parent = this;
                    ThrowEvent(RSTabEvent.EventType.Added, tab);
                }
                UpdateNextButton();
            }

            // Removed is raised only for the Remove action. Reset and Replace raise no Removed
            // events.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove && e.OldItems.Count > 0)
            {
                foreach (object tab in e.OldItems)
                    ThrowEvent(RSTabEvent.EventType.Removed, tab);
                UpdateNextButton();
            }

            UpdateTabVisibility(this, new DependencyPropertyChangedEventArgs());
        }

        /// <summary>
        /// When applying the template, look up the content presenter.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            ContentPresenter cPresenter = this.GetTemplateChild("PART_RSTabControl") as ContentPresenter;

            if (cPresenter != null)
            {
            }
        }

        private void TabClicked(object tab)
        {
            System.Console.WriteLine(tab);
            SelectedTab = tab;
        }

        private void SaveClicked()
        {
            ThrowEvent(RSTabEvent.EventType.SavedClicked, this);
        }

        private void NextClicked()
        {
            int curTab = Tabs.IndexOf(SelectedTab);
            // On the last tab the button is switched off instead of moving. If SelectedTab is not
            // in Tabs, IndexOf returns -1 and the first tab is selected.
            if (curTab + 1 >= Tabs.Count)
            {
                NextButtonPossible = false;
                return;
            }
            SelectedTab = Tabs[curTab + 1];
        }

        private void RemoveTab(object tab)
        {
            // The removal is queued on the dispatcher, so it runs after the current command or
            // dialog callback has returned.
            this.Dispatcher.InvokeAsync(() =>
            {
                // The index is taken before removal so the selection can move to the tab that
                // slides into the freed slot. Example: with 3 tabs and index 2 selected and
                // removed, Count becomes 2, so sel drops to 1. When the list becomes empty,
                // ElementAtOrDefault yields null.
                int sel = Tabs.IndexOf(SelectedTab);
                Tabs.Remove(tab);
                // A removed tab that was not selected leaves the selection unchanged.
                if (SelectedTab == tab)
                {
                    if (sel >= Tabs.Count) sel--;
                    SelectedTab = Tabs.ElementAtOrDefault(sel);
                }
                NotifyPropertyChanged("Tabs");
                NotifyPropertyChanged("SelectedTab");
            });
        }

        private void TabRemoved(object tab)
        {
            RSTabItem t = tab as RSTabItem;
            bool confirm = false;
            if (t != null) confirm = t.ConfirmRemove;

            // Only RSTabItem instances with ConfirmRemove set ask first. Any other object is
            // removed at once.
            if (confirm)
            {
                var env = Model.Environment.Current;
                // The "CANCEL" string is shown on the cancel button and the "OK" string on the OK
                // button.
                string okToClose = env.GetLanguageString("CANCEL", true);
                string confirmClose = env.GetLanguageString("OK", true);
                string confirmMsg = env.GetLanguageString("REMOVE_TAB", true);
                TextBlock msg = new TextBlock();
                msg.Text = confirmMsg;
                msg.MinWidth = 200;
                msg.MaxWidth = 300;
                msg.TextWrapping = TextWrapping.Wrap;
                msg.Margin = new Thickness(5);

                RadWindow.Confirm(new DialogParameters()
                {
                    Content = msg,
                    CancelButtonContent = okToClose,
                    OkButtonContent = confirmClose,
                    Closed = (o, args) =>
                    {
                        // Only an explicit OK (DialogResult true) removes the tab. Cancel or
                        // closing the window (false or null) keeps it.
                        if (args.DialogResult.HasValue && args.DialogResult.Value)
                            RemoveTab(tab);
                    }
                });
            }
            else RemoveTab(tab);
        }

        /// <summary>
        /// Tab clicked command.
        /// </summary>
        public RelayCommand<object> TabClickedCommand { get; set; }

        /// <summary>
        /// Remove tab button clicked
        /// </summary>
        public RelayCommand<object> TabRemovedCommand { get; set; }

        /// <summary>
        /// Add tab clicked
        /// </summary>
        public RelayCommand AddTabCommand { get; set; }

        /// <summary>
        /// Save button clicked
        /// </summary>
        public RelayCommand SaveClickedCommand { get; set; }

        /// <summary>
        /// Next button clicked
        /// </summary>
        public RelayCommand NextClickedCommand { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Backing field for the LeftSaveIcon property.
        /// </summary>
        public static readonly DependencyProperty LeftSaveIconProperty = DependencyProperty.Register("LeftSaveIcon", typeof(object), typeof(RSTabControl), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the left save icon.
        /// </summary>
        public object LeftSaveIcon { get { return GetValue(LeftSaveIconProperty); } set { SetValue(LeftSaveIconProperty, value); } }

        /// <summary>
        /// Backing field for the RightSaveIcon property.
        /// </summary>
        public static readonly DependencyProperty RightSaveIconProperty = DependencyProperty.Register("RightSaveIcon", typeof(object), typeof(RSTabControl), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the right save icon.
        /// </summary>
        public object RightSaveIcon { get { return GetValue(RightSaveIconProperty); } set { SetValue(RightSaveIconProperty, value); } }


        /// <summary>
        /// Whether or not to display the "next" button.
        /// </summary>
        public static readonly DependencyProperty NextButtonPossibleProperty = DependencyProperty.Register("NextButtonPossible", typeof(bool), typeof(RSTabControl), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets whether the next button can be used
        /// </summary>
        public bool NextButtonPossible { get { return (bool)GetValue(NextButtonPossibleProperty); } set { SetValue(NextButtonPossibleProperty, value); } }

        /// <summary>
        /// The next button is possible only when NextButton is on, a tab follows the selected one,
        /// and that tab is enabled. Example: with 3 tabs and index 1 selected, index 2 is checked;
        /// with index 2 selected it is off. With no selection IndexOf is -1, so index 0 is checked.
        /// </summary>
        void UpdateNextButton()
        {
            if (NextButton)
            {
                int curTab = Tabs.IndexOf(SelectedTab);
                if (curTab + 1 >= Tabs.Count)
                {
                    NextButtonPossible = false;
                    return;
                }
                else
                {
                    // The following item must be an RSTabItem here, otherwise the cast yields null
                    // and this line throws.
                    if ((Tabs[curTab + 1] as RSTabItem).IsEnabled)
                    {
                        NextButtonPossible = true;
                        return;
                    }
                    else
                    {
                        NextButtonPossible = false;
                        return;
                    }
                }
            }

            NextButtonPossible = false;
        }

        /// <summary>
        /// Backing field for the NextButton property.
        /// </summary>
        public static readonly DependencyProperty NextButtonProperty = DependencyProperty.Register("NextButton", typeof(bool), typeof(RSTabControl), new FrameworkPropertyMetadata(false, NextButtonChanged));

        private static void NextButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var md = d as RSTabControl;
            md.UpdateNextButton();
            UpdateTabVisibility(d, e);
        }

        /// <summary>
        /// Gets or sets whether to show the Next button
        /// </summary>
        public bool NextButton
        {
            get { return (bool)GetValue(NextButtonProperty); }
            set
            {
                // Assigning the current value skips SetValue and the recalculation of
                // NextButtonPossible.
                if (NextButton == value) return;
                SetValue(NextButtonProperty, value);
                UpdateNextButton();
            }
        }

        /// <summary>
        /// Hide the header of the tab control if the "backstage" SAVE window is closed, and the tabs count is less than two.
        /// </summary>
        public bool TabHeaderIsHidden
        {
            get { return _tabHeaderIsHidden; }
            set
            {
                if (_tabHeaderIsHidden == value) return;
                _tabHeaderIsHidden = value;
                NotifyPropertyChanged("TabHeaderIsHidden");
            }
        }
        private bool _tabHeaderIsHidden = false;

        /// <summary>
        /// Backing field for the CollapseHeaderIfUseless property.
        /// </summary>
        public static readonly DependencyProperty CollapseHeaderIfUselessProperty = DependencyProperty.Register("CollapseHeaderIfUseless", typeof(bool), typeof(RSTabControl), new FrameworkPropertyMetadata(false, UpdateTabVisibility));

        /// <summary>
        /// Gets or sets whether to collapse the header when it is not needed
        /// </summary>
        public bool CollapseHeaderIfUseless { get { return (bool)GetValue(CollapseHeaderIfUselessProperty); } set { SetValue(CollapseHeaderIfUselessProperty, value); } }

        private static void UpdateTabVisibility(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var md = d as RSTabControl;
            // The header hides only when every condition holds. Example: CollapseHeaderIfUseless
            // true, EditMode false, SaveButton false, one tab and NextButton false gives hidden; a
            // second tab or a null Tabs keeps it shown. SaveButton defaults to true, so it has to
            // be switched off explicitly.
            md.TabHeaderIsHidden = md.CollapseHeaderIfUseless && !md.EditMode && !md.SaveButton && md.Tabs != null && md.Tabs.Count < 2 && !md.NextButton;
        }

        /// <summary>
        /// Backing field for the EditMode property.
        /// </summary>
        public static readonly DependencyProperty EditModeProperty = DependencyProperty.Register("EditMode", typeof(bool), typeof(RSTabControl), new FrameworkPropertyMetadata(false, UpdateTabVisibility));

        /// <summary>
        /// Gets or sets whether the edit mode is on
        /// </summary>
        public bool EditMode { get { return (bool)GetValue(EditModeProperty); } set { SetValue(EditModeProperty, value); } }

        /// <summary>
        /// Backing field for the SaveButton property.
        /// </summary>
        public static readonly DependencyProperty SaveButtonProperty = DependencyProperty.Register("SaveButton", typeof(bool), typeof(RSTabControl), new FrameworkPropertyMetadata(true, UpdateTabVisibility));
        /// <summary>
        /// Gets or sets whether the save button is visible
        /// </summary>
        public bool SaveButton { get { return (bool)GetValue(SaveButtonProperty); } set { SetValue(SaveButtonProperty, value); } }

        /// <summary>
        /// Backing field for the Space property.
        /// </summary>
        public static readonly DependencyProperty SpaceProperty = DependencyProperty.Register("Space", typeof(Thickness), typeof(RSTabControl), new FrameworkPropertyMetadata(new Thickness(5, 3, 5, 3)));
        /// <summary>
        /// Gets or sets the margin that applies to all tab headers.
        /// </summary>
        public Thickness Space { get { return (Thickness)GetValue(SpaceProperty); } set { SetValue(SpaceProperty, value); } }
        /// <summary>
        /// Backing field for the SaveButtonHeader property.
        /// </summary>
        public static readonly DependencyProperty SaveButtonHeaderProperty = DependencyProperty.Register("SaveButtonHeader", typeof(string), typeof(RSTabControl), new PropertyMetadata("Save"));
        /// <summary>
        /// Gets or sets the save button Header.
        /// </summary>
        public string SaveButtonHeader { get { return (string)GetValue(SaveButtonHeaderProperty); } set { SetValue(SaveButtonHeaderProperty, value); } }

        /// <summary>
        /// Backing field for the NextButtonHeader property.
        /// </summary>
        public static readonly DependencyProperty NextButtonHeaderProperty = DependencyProperty.Register("NextButtonHeader", typeof(string), typeof(RSTabControl), new PropertyMetadata("Next"));
        /// <summary>
        /// Gets or sets the next button Header.
        /// </summary>
        public string NextButtonHeader { get { return (string)GetValue(NextButtonHeaderProperty); } set { SetValue(NextButtonHeaderProperty, value); } }
        /// <summary>
        /// Backing field for the SaveButtonHighlightBackground property.
        /// </summary>
        public static readonly DependencyProperty SaveButtonHighlightBackgroundProperty = DependencyProperty.Register("SaveButtonHighlightBackground", typeof(Brush), typeof(RSTabControl), new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 0, 255, 138))));
        /// <summary>
        /// Gets or sets the highlight background of the save button.
        /// </summary>
        public Brush SaveButtonHighlightBackground { get { return (Brush)GetValue(SaveButtonHighlightBackgroundProperty); } set { SetValue(SaveButtonHighlightBackgroundProperty, value); } }

        /// <summary>
        /// Backing field for the NextButtonHighlightBackground property.
        /// </summary>
        public static readonly DependencyProperty NextButtonHighlightBackgroundProperty = DependencyProperty.Register("NextButtonHighlightBackground", typeof(Brush), typeof(RSTabControl), new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 246, 103, 57))));
        /// <summary>
        /// Gets or sets the highlight background of the next button.
        /// </summary>
        public Brush NextButtonHighlightBackground { get { return (Brush)GetValue(NextButtonHighlightBackgroundProperty); } set { SetValue(NextButtonHighlightBackgroundProperty, value); } }

        /// <summary>
        /// Backing field for the SelectedBorderBrush property.
        /// </summary>
        public static readonly DependencyProperty SelectedBorderBrushProperty = DependencyProperty.Register("SelectedBorderBrush", typeof(Brush), typeof(RSTabControl), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 246, 103, 57))));
        /// <summary>
        /// Gets or sets the border brush used to draw the selection box
        /// </summary>
        public Brush SelectedBorderBrush { get { return (Brush)GetValue(SelectedBorderBrushProperty); } set { SetValue(SelectedBorderBrushProperty, value); } }

        /// <summary>
        /// Backing field for the TabEventCommand property.
        /// </summary>
        public static readonly DependencyProperty TabEventCommandProperty = DependencyProperty.Register("TabEventCommand", typeof(RelayCommand<object>), typeof(RSTabControl), new PropertyMetadata(null));
        /// <summary>
        /// Gets or sets the command that executes after an RSTabEvent has been thrown.
        /// </summary>
        public RelayCommand<object> TabEventCommand { get { return (RelayCommand<object>)GetValue(TabEventCommandProperty); } set { SetValue(TabEventCommandProperty, value); } }

        /// <summary>
        /// Backing field for the SelectedTab property.
        /// </summary>
        public static readonly DependencyProperty SelectedTabProperty = DependencyProperty.Register("SelectedTab", typeof(object), typeof(RSTabControl), new FrameworkPropertyMetadata(SelectedTabChanged));
        /// <summary>
        /// Gets or sets the currently selected tab
        /// </summary>
        public object SelectedTab { get { return GetValue(SelectedTabProperty); } set { SetValue(SelectedTabProperty, value); } }

        /// <summary>
        /// Backing field for the HeaderBackground property.
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty = DependencyProperty.Register("HeaderBackground", typeof(Brush), typeof(RSTabControl), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 240, 240, 240))));
        /// <summary>
        /// Gets or sets the background of the tab header.
        /// </summary>
        public Brush HeaderBackground { get { return (Brush)GetValue(HeaderBackgroundProperty); } set { SetValue(HeaderBackgroundProperty, value); } }

        /// <summary>
        /// Backing field for the Tabs property.
        /// </summary>
        public static readonly DependencyProperty TabsProperty = DependencyProperty.Register("Tabs", typeof(ObservableCollection<object>), typeof(RSTabControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, TabsChanged));
        /// <summary>
        /// Gets or sets the tabs to be added.
        /// </summary>
        public ObservableCollection<object> Tabs { get { return (ObservableCollection<object>)GetValue(TabsProperty); } set { SetValue(TabsProperty, value); } }

        private static void SelectedTabChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var md = d as RSTabControl;
            // The new tab gets its Opened event before the old tab gets Closed, so hosts see
            // Opened first on every switch.
            var newval = e.NewValue;
            RSTabItem t = newval as RSTabItem;
            if (t != null)
            {
                t.BorderOpacity = 1;
                md.ThrowEvent(RSTabEvent.EventType.Opened, t);
            }

            RSTabItem p = e.OldValue as RSTabItem;
            if (p != null)
            {
                p.BorderOpacity = 0;
                md.ThrowEvent(RSTabEvent.EventType.Closed, p);
            }
            // Falls back to the first tab (null if Tabs is empty) only when the new value is not a
            // tab and SelectedTab holds the integer -1.
            if (t == null && md.SelectedTab as Int32? == -1)
                md.SelectedTab = md.Tabs.FirstOrDefault();

            // The next button depends on the selected position, so it is recalculated after every
            // selection change.
            md.UpdateNextButton();
        }

        private static void TabsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var md = d as RSTabControl;
            var n = e.NewValue as ObservableCollection<object>;
            var o = e.OldValue as ObservableCollection<object>;

            // The old collection is unhooked so its later changes no longer reach this control.
            if (o != null) o.CollectionChanged -= md.Tabs_CollectionChanged;

            if (n != null)
            {
                // Items already in the collection never pass through CollectionChanged, so their
                // Parent is set here. Each must be an RSTabItem.
                foreach (var t in n)
                {
                    (t as RSTabItem).Parent = md;
                }
                // The first tab, or null for an empty collection, is selected before subscribing.
                // Setting SelectedTab does not go through Tabs_CollectionChanged.
                md.SelectedTab = n.FirstOrDefault();
                n.CollectionChanged += md.Tabs_CollectionChanged;
            }

            // Header visibility depends on the tab count, so it is recalculated for every new Tabs
            // collection, including null.
            RSTabControl.UpdateTabVisibility(d, e);
        }

        public event RSTabEventHandler TabControlEvents;
        public void ThrowEvent(RSTabEvent.EventType type, object payload)
        {
            // Event subscribers are called first, then TabEventCommand. Each receives its own
            // RSTabEvent instance with the same type and payload.
            if (TabControlEvents != null) TabControlEvents(this, new RSTabEvent(type, payload));
            if (TabEventCommand != null) TabEventCommand.Execute(new RSTabEvent(type, payload));
        }
    }
}
