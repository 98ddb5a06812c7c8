/*
 * Lets an operator browse a tree of proxy items and pick one of a requested type, then passes the
 * pick to the configured callbacks and closes the popup. Setting HierarchyItem or TypeToSelect
 * rebuilds two lists by reflection. Items comes from the current node's generic collection whose
 * element type is TypeToSelect. Folders comes from the collection whose element type is the node's
 * own type, plus any item that has children of the requested type. Opening a folder pushes the
 * previous node onto a history stack, which drives the back button and the Path breadcrumb. Each
 * list is shown through an items control built from a XAML template string and cached per command
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Controls;
using ALNEVIO.RSProduction.Framework.UI.Controls.Touch;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OperatorTools.View;
using ALNEVIO.RSProduction.Utils;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OperatorTools.ViewModel
{
    public class GenericHierarchyPickerViewModel : ViewModelBase
    {
        /// <summary>
        /// Defaults to 18 until PagerSize is set; the setter raises a notification only when the
        /// value actually changes.
        /// </summary>
        private int _pagerSize = 18;

        private IOperatorToolsApplicationState _applicationState;
        private IEnvironment _environment;

        /// <summary>
        /// Passed as the second argument to CallbackWithExtraParameter when an item is picked, and
        /// reset to null in GoingToSleep.
        /// </summary>
        private object _extraParamter;
        private Action<object> _callback;
        private Action<object, object> _callbackWithExtraParameter;
        private IRSProxyItem _hierarchyItem;
        private Type _typeToSelect;
        private List<IRSProxyItem> _items;
        private List<IRSProxyItem> _folders;
        private string _itemTemplate;
        private string _folderTemplate;
        /// <summary>
        /// Nodes visited before the current one, with the top entry being the parent of
        /// HierarchyItem; it is replaced by an empty stack in WakingUp.
        /// </summary>
        private Stack<IRSProxyItem> _history;
        private IViewModelBase _headerViewModel;
        /// <summary>
        /// Keyed by command name ("FolderClicked" or "ItemClicked"); each list holds one control
        /// per distinct item sequence, so returning to a folder reuses the control built for it.
        /// </summary>
        Dictionary<string, List<RSAdaptiveItemsControl>> _cachedItemControls;

        public object ExtraParameter
        {
            get { return _extraParamter; }
            set
            {
                _extraParamter = value;
                NotifyPropertyChanged(() => ExtraParameter);
            }
        }

        public Action<object> Callback
        {
            get { return _callback; }
            set
            {
                _callback = value;
                NotifyPropertyChanged(() => Callback);
            }
        }

        public Action<object, object> CallbackWithExtraParameter
        {
            get { return _callbackWithExtraParameter; }
            set
            {
                _callbackWithExtraParameter = value;
                NotifyPropertyChanged(() => CallbackWithExtraParameter);
            }
        }

        /// <summary>
        /// Items must be rebuilt before Folders because UpdateFolders scans Items; the control
        /// properties are then re-announced so the view fetches a cached or newly built control.
        /// </summary>
        public IRSProxyItem HierarchyItem
        {
            get { return _hierarchyItem; }
            set
            {
                _hierarchyItem = value;
                UpdateItems();
                UpdateFolders();
                NotifyPropertyChanged(() => HierarchyItem);
                NotifyPropertyChanged(() => CurrentFolderItemsControl);
                NotifyPropertyChanged(() => CurrentItemItemsControl);
                NotifyPropertyChanged(() => BackButtonVisible);
            }
        }

        /// <summary>
        /// Unlike HierarchyItem, this setter does not re-announce the two control properties, so
        /// the view shows the new lists only after a HierarchyItem change or WakingUp.
        /// </summary>
        public Type TypeToSelect
        {
            get { return _typeToSelect; }
            set
            {
                _typeToSelect = value;
                UpdateItems();
                UpdateFolders();
                NotifyPropertyChanged(() => TypeToSelect);
            }
        }

        public IEnumerable<IRSProxyItem> Items { get { return _items; } }
        public IEnumerable<IRSProxyItem> Folders { get { return _folders; } }

        public int PagerSize
        {
            get { return _pagerSize; }
            set
            {
                if (value != _pagerSize)
                {
                    _pagerSize = value;
                    NotifyPropertyChanged(() => PagerSize);
                }
            }
        }

        /// <summary>
        /// A null or empty backing value falls back to the built-in markup. The string is spliced
        /// into a button's content by GetDataTemplate, so it must be a XAML fragment that uses only
        /// the prefixes declared there. Bindings such as Name, Color and Information resolve
        /// against each item.
        /// </summary>
        public string ItemTemplate
        {
            get
            {
                if (string.IsNullOrEmpty(_itemTemplate))
                {
                    return @"<Grid Width=""310"" Height=""70"">
                                <Grid.Resources>
                                    <ResourceDictionary>
                                        <SolidColorBrush x:Key=""bgColor"" Color=""{Binding Color}""/>
                                        <gs:ToVisibility x:Key=""blob""/>
                                    </ResourceDictionary>
                                </Grid.Resources>
                                <Border Style=""{StaticResource StandardBorder}"" BorderThickness=""2"" BorderBrush=""LightGray"" Background=""#DDDDDD"">
                                    <Grid>
                                        <Grid.ColumnDefinitions>
                                            <ColumnDefinition Width=""4*""/>
                                            <ColumnDefinition Width=""auto""/>
                                            <ColumnDefinition Width=""16*""/>
                                            <ColumnDefinition Width=""5*""/>
                                        </Grid.ColumnDefinitions>

                                        <Grid Grid.Column=""0"" Visibility=""{Binding EntityTypeID, Converter={StaticResource ToVisibility}, ConverterParameter=7f5047d3-3f3e-4e19-8277-3e85180dcf95, FallbackValue=Collapsed}"">
                                            <Button Margin=""5,5,0,5"" Command=""{Binding ElementName=userControl,Path=DataContext.StationInfo_Click}"" Padding=""0"" BorderThickness=""0"" Background=""Transparent"" Visibility=""{Binding ChooseStation, Converter={StaticResource blob}}"" x:Name=""StationInfoButton"">
                                                <Button.Template>
                                                    <ControlTemplate TargetType=""Button"">
                                                        <ContentPresenter />
                                                    </ControlTemplate>
                                                </Button.Template>
                                                <Image Source=""/RSPResource;component/Images/Icons/Metro/ExclamationRed.png""/>
                                            </Button>
                                        </Grid>

                                        <Border Style=""{StaticResource StandardBorder}"" Background=""{StaticResource bgColor}"" Height=""43"" Width=""40"" Margin=""15,0,0,0"" Grid.Column=""1""/>
                                        <TextBlock  FontFamily=""Segoe UI"" HorizontalAlignment=""Left"" Margin=""7,0,0,0"" TextWrapping=""Wrap"" VerticalAlignment=""Center"" Grid.Column=""2"" FontSize=""17"" Text=""{Binding Name}""/>
                                        <telerik:RadButton Command=""{Binding ElementName=userControl, Path=DataContext.CategoryInfo_Click}"" CommandParameter=""{Binding}"" Padding=""0"" Margin=""0,5,5,5"" BorderThickness=""0"" Background=""Transparent"" Grid.Column=""3"" Visibility=""{Binding Information, Converter={StaticResource blob}}"" x:Name=""InfoButton"">
                                            <Image Source=""/RSPResource;component/Images/Icons/Metro/InformationBlue.png""/>
                                        </telerik:RadButton>
                                    </Grid>
                                </Border>
                            </Grid>";
                }

                return _itemTemplate;
            }
            set
            {
                _itemTemplate = value;
                NotifyPropertyChanged(() => ItemTemplate);
            }
        }

        /// <summary>
        /// Falls back to the built-in folder markup when no template is set; the same splicing
        /// rules as ItemTemplate apply.
        /// </summary>
        public string FolderTemplate
        {
            get
            {
                if (string.IsNullOrEmpty(_folderTemplate))
                {
                    return @"<Grid Width=""310"" Height=""70"">
                                <Grid.Resources>
                                    <ResourceDictionary>
                                        <SolidColorBrush x:Key=""bgColor"" Color=""{Binding Color}""/>
                                    </ResourceDictionary>
                                </Grid.Resources>
                                <Border Style=""{StaticResource StandardBorder}"" BorderThickness=""2"" BorderBrush=""LightGray"" Background=""#DDDDDD"">
                                    <Grid>
                                        <Grid.ColumnDefinitions>
                                            <ColumnDefinition Width=""1*""/>
                                            <ColumnDefinition Width=""auto""/>
                                            <ColumnDefinition Width=""5*""/>
                                        </Grid.ColumnDefinitions>
                                        <Border Style=""{StaticResource StandardBorder}"" Background=""{StaticResource bgColor}"" Height=""43"" Width=""40"" Margin=""15,0,0,0"" Grid.Column=""1""/>
                                        <Image Margin=""5,5,0,5"" Grid.Column=""0"" Source=""/RSPResource;component/Images/Icons/Metro/FolderWOBackground.png""/>
                                        <TextBlock  FontFamily=""Segoe UI"" HorizontalAlignment=""Left"" Margin=""7,0,0,0"" TextWrapping=""Wrap"" VerticalAlignment=""Center"" Grid.Column=""2"" FontSize=""17""  Text=""{Binding Name}""/>
                                    </Grid>
                                </Border>
                            </Grid>";
                }

                return _folderTemplate;
            }
            set
            {
                _folderTemplate = value;
                NotifyPropertyChanged(() => FolderTemplate);
            }
        }

        public RelayCommand<object> ItemClicked { get; set; }
        public RelayCommand<object> FolderClicked { get; set; }
        public RelayCommand<object> CategoryInfo_Click { get; set; }
        public RelayCommand StationInfo_Click { get; set; }
        public RelayCommand BackClicked { get; set; }

        /// <summary>
        /// True once at least one earlier node is on the history stack, that is, after the first
        /// folder has been opened.
        /// </summary>
        public bool BackButtonVisible { get { return _history.Count > 0; } }

        /// <summary>
        /// Commands are wired to the private handlers below; history and cache start empty, so
        /// BackButtonVisible is false until a folder is picked.
        /// </summary>
        public GenericHierarchyPickerViewModel(IUnityContainer container, IEnvironment environment, IGenericHierarchyPickerView view, IOperatorToolsApplicationState applicationState)
            : base(container)
        {
            _applicationState = applicationState;
            _environment = environment;

            ItemClicked = new RelayCommand<object>(ItemPicked);
            FolderClicked = new RelayCommand<object>(FolderPicked);
            BackClicked = new RelayCommand(BackButtonClicked);
            CategoryInfo_Click = new RelayCommand<object>(InfoClicked);
            StationInfo_Click = new RelayCommand(StationInfoClicked);

            _history = new Stack<IRSProxyItem>();

            _cachedItemControls = new Dictionary<string, System.Collections.Generic.List<RSAdaptiveItemsControl>>();
        }

        /// <summary>
        /// Takes the first generic property whose first type argument equals TypeToSelect and reads
        /// it as a sequence of proxy items. An exception is logged and leaves _items as built so
        /// far: empty if the lookup or read failed. Items is announced in every case.
        /// </summary>
        private void UpdateItems()
        {
            _items = new List<IRSProxyItem>();
            try
            {
                if (HierarchyItem != null && TypeToSelect != null)
                {
                    var prop = HierarchyItem.GetType().GetProperties().Where(x => x.PropertyType.IsGenericType).Where(x => x.PropertyType.GetGenericArguments().FirstOrDefault() == TypeToSelect).FirstOrDefault();
                    _items.AddRange((prop.GetValue(HierarchyItem) as IEnumerable<IRSProxyItem>).ToList());

                    // Only the first item is checked, which is null when the list is empty. When
                    // it has SortOrder the whole list is ordered by SortOrder, then Caption; for
                    // example (2,"A"), (1,"B"), (1,"A") becomes (1,"A"), (1,"B"), (2,"A").
                    if (TypeHelper.PropertyExists(_items.FirstOrDefault(), "SortOrder"))
                        _items = _items.OrderBy(x => ((dynamic)x).SortOrder).ThenBy(x => x.Caption).ToList();
                    else
                        _items = _items.OrderBy(x => x.Caption).ToList();
                }
            }
            catch (Exception e)
            {
                _environment.Log.Error("", e, "UpdateItems");
            }
            NotifyPropertyChanged(() => Items);
        }

        /// <summary>
        /// Reads folderProperty from item and reports whether that collection holds at least one
        /// child.
        /// </summary>
        private bool CheckIfFolderHasItems(IRSProxyItem item, PropertyInfo folderProperty)
        {
            var childList = folderProperty.GetValue(item) as IEnumerable<IRSProxyItem>;
            return childList.Count() > 0;
        }

        /// <summary>
        /// First it collects child nodes from the collection whose element type is the node's own
        /// type. A child whose runtime type differs from TypeToSelect is always kept; one of that
        /// type is kept only when its own collection is non-empty. Failures are logged, and Folders
        /// is announced either way.
        /// </summary>
        private void UpdateFolders()
        {
            _folders = new List<IRSProxyItem>();
            try
            {
                if (HierarchyItem != null)
                {
                    IEnumerable<PropertyInfo> properties = HierarchyItem.GetType().GetProperties().Where(x => x.PropertyType.IsGenericType);

                    var folderProperty = properties.Where(x => x.PropertyType.GetGenericArguments().FirstOrDefault() == HierarchyItem.GetType()).FirstOrDefault();

                    if (folderProperty != null)
                    {
                        var childList = folderProperty.GetValue(HierarchyItem) as IEnumerable<IRSProxyItem>;
                        _folders.AddRange(childList.ToList().Where(f => (f.GetType() != TypeToSelect ? true : CheckIfFolderHasItems(f, folderProperty))));
                    }

                    // scan children
                    if (TypeToSelect != null)
                    {
                        // Depends on Items being current, which is why every caller runs
                        // UpdateItems first. An item that itself holds children of TypeToSelect
                        // becomes a folder too, so the same object can appear in both lists.
                        foreach (IRSProxyItem child in Items)
                        {
                            if (!_folders.Contains(child))
                            {
                                properties = child.GetType().GetProperties().Where(x => x.PropertyType.IsGenericType);
                                folderProperty = properties.Where(x => x.PropertyType.GetGenericArguments().FirstOrDefault() == TypeToSelect).FirstOrDefault();
                                if (CheckIfFolderHasItems(child, folderProperty))
                                {
                                    _folders.Add(child);
                                }
                            }
                        }
                    }

                    // SortOrder is checked per element, and 0 is used when it is absent. A folder
                    // without SortOrder therefore sorts ahead of one with SortOrder 3; ties are
                    // broken by Caption.
                    _folders = _folders.OrderBy(x => TypeHelper.PropertyExists((dynamic)x, "SortOrder") ? ((dynamic)x).SortOrder : 0).ThenBy(x => x.Caption).ToList();
                }

            }
            catch (Exception e)
            {
                _environment.Log.Error("", e, "UpdateFolders");
            }
            NotifyPropertyChanged(() => Folders);
        }

        /// <summary>
        /// Shows the localized text stored under the station-info language key in an alert window.
        /// </summary>
        private void StationInfoClicked()
        {
            RSWindow.Alert(_environment.GetLanguageString("OP_STOPCATEGORIZEVIEW_CHOOSESTATIONINFO", true), true);
        }

        /// <summary>
        /// The item template passes the item itself as the command parameter, so Information is
        /// read dynamically from the clicked item.
        /// </summary>
        private void InfoClicked(object obj)
        {
            RSWindow.Alert(((dynamic)obj).Information);
        }

        /// <summary>
        /// Popping goes through the HierarchyItem setter, so both lists and controls are rebuilt.
        /// The path is refreshed afterwards so it reflects the shortened stack.
        /// </summary>
        private void BackButtonClicked()
        {
            if (_history.Count > 0)
            {
                HierarchyItem = _history.Pop();
            }

            UpdatePath();
        }

        /// <summary>
        /// If both callbacks are set, both run, Callback first, each receiving the clicked item.
        /// The popup is closed only after they return.
        /// </summary>
        private void ItemPicked(dynamic item)
        {
            if (_callback != null)
                _callback(item);

            if (_callbackWithExtraParameter != null)
                _callbackWithExtraParameter(item, ExtraParameter);
            if (PopupService != null)
            {
                PopupService.CloseWindow();
            }
        }

        /// <summary>
        /// The current node is pushed before switching, so the stack top is always the parent.
        /// UpdatePath runs last because it reads the new HierarchyItem.
        /// </summary>
        private void FolderPicked(dynamic item)
        {
            _history.Push(HierarchyItem);
            HierarchyItem = item;
            UpdatePath();
        }

        private bool _showPath = true;
        /// <summary>
        /// Hidden when Path is exactly "" or the flag is off. A null Path, as before UpdatePath
        /// first runs, does not hide it.
        /// </summary>
        public bool ShowPath
        {
            get
            {
                return !(this.Path == "") && this._showPath;
            }
            set
            {
                _showPath = value;
                NotifyPropertyChanged("ShowPath");
            }
        }

        /// <summary>
        /// The stack enumerates newest first, so Reverse puts the root first and Skip(1) drops it.
        /// Example: from Root open A, then B, then C. The stack is B, A, Root; reversed and skipped
        /// this gives A, B, and Path is "A ⧸ B / C". With one entry, Path is just the current
        /// node's text, and with none it is "".
        /// </summary>
        private void UpdatePath()
        {
            if (_history.Count > 1)
            {
                Path = string.Join(" ⧸ ", _history.Reverse().Skip(1)) + " / " + HierarchyItem.ToString();
            }
            else if (_history.Count == 1) { Path = HierarchyItem.ToString(); }
            else { Path = ""; }
            NotifyPropertyChanged("Path");
            NotifyPropertyChanged("ShowPath");
        }

        /// <summary>
        /// A plain auto-property: changes are announced only by the explicit notifications in
        /// UpdatePath.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Discards any navigation history so a reopened picker starts at whatever HierarchyItem
        /// currently is. It then refreshes Items, Folders and Path in that required order and
        /// re-announces the controls.
        /// </summary>
        protected override void WakingUp()
        {
            _history = new Stack<IRSProxyItem>();
            UpdateItems();
            UpdateFolders();
            UpdatePath();
            NotifyPropertyChanged(() => CurrentFolderItemsControl);
            NotifyPropertyChanged(() => CurrentItemItemsControl);
            NotifyPropertyChanged(() => BackButtonVisible);

            base.WakingUp();
        }

        /// <summary>
        /// Clearing the extra parameter means a later opening passes null with a pick unless a
        /// caller sets it again.
        /// </summary>
        protected override void GoingToSleep()
        {
            ExtraParameter = null;
            base.GoingToSleep();
        }

        public IViewModelBase HeaderViewModel
        {
            get { return _headerViewModel; }
            set
            {
                _headerViewModel = value;
                NotifyPropertyChanged(() => HeaderViewModel);
            }
        }

        /// <summary>
        /// Every read goes through GetItemsControl, returning a cached control when one matches the
        /// current folder sequence.
        /// </summary>
        public RSAdaptiveItemsControl CurrentFolderItemsControl
        {
            get
            {
                return GetItemsControl(Folders, FolderTemplate, "FolderClicked");
            }
        }

        public RSAdaptiveItemsControl CurrentItemItemsControl
        {
            get
            {
                return GetItemsControl(Items, ItemTemplate, "ItemClicked");
            }
        }

        /// <summary>
        /// A null source returns null. Cached controls are matched by SequenceEqual with default
        /// equality, so the same items in the same order reuse a control. Otherwise a new control
        /// is built with the generated template and added; entries are only ever added to this
        /// cache.
        /// </summary>
        private RSAdaptiveItemsControl GetItemsControl(IEnumerable<object> itemsSource, string template, string commandName)
        {
            if (itemsSource == null)
                return null;

            if (!_cachedItemControls.ContainsKey(commandName))
                _cachedItemControls[commandName] = new List<RSAdaptiveItemsControl>();

            var cahsedControl = _cachedItemControls[commandName].Where(x => ((IEnumerable<object>)x.ItemsSource).SequenceEqual(itemsSource)).FirstOrDefault();
            if (cahsedControl == null)
            {
                RSAdaptiveItemsControl itemsControl = new RSAdaptiveItemsControl();
                itemsControl.ItemsSource = itemsSource;
                itemsControl.ItemTemplate = GetDataTemplate(commandName, template);
                _cachedItemControls[commandName].Add(itemsControl);
                return itemsControl;
            }

            return cahsedControl;
        }

        /// <summary>
        /// Wraps the template in a DataTemplate whose root button binds its Command to
        /// DataContext.&lt;commandName&gt; on the nearest UserControl ancestor, with the item as
        /// parameter. commandName must therefore match a command property on this view model, and
        /// the template may use only the gs, x and telerik prefixes declared here.
        /// </summary>
        private DataTemplate GetDataTemplate(string commandName, string template)
        {
            return (DataTemplate)XamlService.Load(@"
<DataTemplate
xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
xmlns:gs=""http://schemas.alritro.se/2011/xaml/presentation""
xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""
xmlns:telerik=""http://schemas.telerik.com/2008/xaml/presentation"">
    <telerik:RadButton BorderThickness=""0"" Foreground=""Black"" Background=""Transparent"" Margin=""0,7,7,7"" Command=""{Binding DataContext." + commandName + @", RelativeSource={RelativeSource AncestorType=UserControl}}"" CommandParameter=""{Binding}"">
        <telerik:RadButton.Content>" + template + @"</telerik:RadButton.Content>
    </telerik:RadButton>
</DataTemplate>", true, "");
        }
    }
}
