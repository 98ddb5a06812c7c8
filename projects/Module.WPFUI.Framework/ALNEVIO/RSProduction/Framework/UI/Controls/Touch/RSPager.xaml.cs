/*
 * Touch pager that splits Source into pages of PageSize items, optionally sorted by a named
 * property, and exposes the current page, the button states and an "n / m" label as computed
 * properties. Apart from the dependency properties, its only state is _pageIndex. The click
 * handlers and the Source/PageSize change callback adjust that index, then UpdateStuff raises
 * PropertyChanged for every computed property so bindings read them again. PagerDirection swaps
 * which button moves ahead, and GoRound lets either button wrap from one end to the other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Reflection;

using System.Collections.Specialized;

namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    public partial class RSPager : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The computed properties below are not dependency properties, so bindings learn of their
        /// changes only through this event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// No metadata is given, so AlwaysVisible defaults to false, and changing it refreshes
        /// nothing until UpdateStuff next runs.
        /// </summary>
        public static readonly DependencyProperty AlwaysVisibleProperty =
            DependencyProperty.Register("AlwaysVisible", typeof(bool), typeof(RSPager), null);

        public bool AlwaysVisible
        {
            get { return (bool)GetValue(AlwaysVisibleProperty); }
            set { SetValue(AlwaysVisibleProperty, value); }
        }

        public static readonly DependencyProperty PagerTextVisibleProperty =
            DependencyProperty.Register("PagerTextVisible", typeof(Visibility), typeof(RSPager), new PropertyMetadata(PagerTextVisibleChanged));

        public Visibility PagerTextVisible
        {
            get { return (Visibility)GetValue(PagerTextVisibleProperty); }
            set { SetValue(PagerTextVisibleProperty, value); }
        }

        /// <summary>
        /// When true, both buttons stay enabled and a move past either end wraps to the other end.
        /// </summary>
        public static readonly DependencyProperty GoRoundProperty =
            DependencyProperty.Register("GoRound", typeof(bool), typeof(RSPager), null);

        public bool GoRound
        {
            get { return (bool)GetValue(GoRoundProperty); }
            set { SetValue(GoRoundProperty, value); }
        }

        /// <summary>
        /// Forward means the forward button moves to higher page indexes; any other value swaps the
        /// roles of the two buttons.
        /// </summary>
        public static readonly DependencyProperty PagerDirectionProperty =
            DependencyProperty.Register("PagerDirection", typeof(Deedle.Direction), typeof(RSPager), new PropertyMetadata(Deedle.Direction.Forward));

        public Deedle.Direction PagerDirection
        {
            get { return (Deedle.Direction)GetValue(PagerDirectionProperty); }
            set { SetValue(PagerDirectionProperty, value); }
        }

        public static readonly DependencyProperty ButtonSizeProperty =
            DependencyProperty.Register("ButtonSize", typeof(int), typeof(RSPager), null);

        public int ButtonSize
        {
            get { return (int)GetValue(ButtonSizeProperty); }
            set { SetValue(ButtonSizeProperty, value); }
        }

        /// <summary>
        /// PageSize shares SourceChanged with Source, so changing either one clamps the page index
        /// and refreshes the view. A PageSize of 0 counts as one page and shows no items.
        /// </summary>
        public static readonly DependencyProperty PageSizeProperty =
            DependencyProperty.Register("PageSize", typeof(int), typeof(RSPager), new PropertyMetadata(SourceChanged));

        public int PageSize
        {
            get { return (int)GetValue(PageSizeProperty); }
            set { SetValue(PageSizeProperty, value); }
        }

        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(RSPager), null);

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Registered under the name Source to match the CLR wrapper, which differs from the field
        /// name.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("Source", typeof(IEnumerable<object>), typeof(RSPager), new PropertyMetadata(SourceChanged));

        public IEnumerable<object> Source
        {
            get { return (IEnumerable<object>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        private static void PagerTextVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as RSPager).UpdateVisibility(d, e);
        }
        private static void SourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as RSPager).UpdatePager(d, e);
        }

        //Sorting functionality
        public static readonly DependencyProperty SortDirectionProperty =
            DependencyProperty.Register("SortDirection", typeof(ListSortDirection), typeof(RSPager), new PropertyMetadata(ListSortDirection.Ascending));

        public ListSortDirection SortDirection
        {
            get { return (ListSortDirection)GetValue(SortDirectionProperty); }
            set { SetValue(SortDirectionProperty, value); }
        }

        /// <summary>
        /// The empty default turns sorting off in PagedSource. A set name is matched,
        /// case-sensitively, against a public instance property of the first item's type.
        /// </summary>
        public static readonly DependencyProperty SortPropertyNameProperty =
            DependencyProperty.Register("SortPropertyName", typeof(string), typeof(RSPager), new PropertyMetadata(""));

        public string SortPropertyName
        {
            get { return (string)GetValue(SortPropertyNameProperty); }
            set { SetValue(SortPropertyNameProperty, value); }
        }

#region Properties
        /// <summary>
        /// Exactly one of HorizontalVisible and VerticalVisible is Visible. Orientation has no
        /// change callback, so bindings re-read these two only when UpdateStuff runs.
        /// </summary>
        public Visibility HorizontalVisible
        {
            get { return (Orientation == Orientation.Horizontal) ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility VerticalVisible
        {
            get { return (Orientation == Orientation.Horizontal) ? Visibility.Collapsed : Visibility.Visible; }
        }

        /// <summary>
        /// Collapsed when everything fits on one page, unless AlwaysVisible is set.
        /// </summary>
        public Visibility PagerVisible 
        { 
            get 
            {
                if (AlwaysVisible) return Visibility.Visible;
                else return (GetNumberOfPages() > 1) ? Visibility.Visible : Visibility.Collapsed; 
            } 
        }

        /// <summary>
        /// Builds a new list of the current page's items on every read. A null or empty Source
        /// yields null rather than an empty list.
        /// </summary>
        public object PagedSource
        {
            get
            {
                if (Source != null && Source.Count() > 0)
                {
                    List<object> sourceList = new List<object>();
                    int pageIndex = _pageIndex;
                    int pageSize = PageSize;
                    IEnumerable<object> actualSource = Source;
                    
                    //Sort
                    if (!String.IsNullOrWhiteSpace(SortPropertyName))
                    {
                        // The sort key is looked up on the first item's runtime type, and that
                        // PropertyInfo is then read from every item. If no such property exists,
                        // the source is paged unsorted.
                        Type sourceType = Source.First().GetType();
                        PropertyInfo prop = sourceType.GetProperty(SortPropertyName);
                        if (prop != null)
                        {
                            if (SortDirection == ListSortDirection.Ascending)
                            {
                                actualSource = Source.OrderBy(x => prop.GetValue(x));
                            }
                            else
                            {
                                actualSource = Source.OrderByDescending(x => prop.GetValue(x));
                            }
                        }
                    }

                    // Takes indexes from PageSize * _pageIndex up to, but not including, the start
                    // of the next page. For example, PageSize 10 and _pageIndex 2 read indexes 20
                    // to 29; with 23 items, ElementAtOrDefault returns null after 22 and the loop
                    // stops.
                    for (int i = (pageSize * pageIndex); i < (pageSize * pageIndex + pageSize); i++)
                    {
                        object item = actualSource.Cast<object>().ElementAtOrDefault(i);
                        if (item != null)
                            sourceList.Add(item);
                        else
                        {
                            break;
                        }
                    }

                    return sourceList;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// The button is disabled on the last page when the direction is Forward, and on the first
        /// page otherwise, unless GoRound is set.
        /// </summary>
        public bool ForwardEnabled
        {
            get
            {
                if (GoRound)
                    return true;

                if (PagerDirection == Deedle.Direction.Forward)
                    return !(_pageIndex + 1 == GetNumberOfPages());
                else
                    return (_pageIndex != 0);
            }
        }

        /// <summary>
        /// Mirror of ForwardEnabled: disabled on the first page when the direction is Forward, and
        /// on the last page otherwise, unless GoRound is set.
        /// </summary>
        public bool BackwardEnabled
        {
            get
            {
                if (GoRound)
                    return true;

                if (PagerDirection == Deedle.Direction.Forward)
                    return (_pageIndex != 0);
                else
                    return !(_pageIndex + 1 == GetNumberOfPages());
            }
        }

        /// <summary>
        /// For example, _pageIndex 0 with 3 pages shows "1 / 3". A null or empty Source still shows
        /// "1 / 1", since GetNumberOfPages never returns less than 1.
        /// </summary>
        public string PagerString
        {
            get
            {
                //".. / .." is shown fromn the first page, adding one to the page index
                return (_pageIndex + 1).ToString() + " / " + GetNumberOfPages().ToString();
            }
        }
        #endregion

        /// <summary>
        /// Zero-based index of the shown page. The move methods and UpdatePager keep it between 0
        /// and GetNumberOfPages() - 1.
        /// </summary>
        private int _pageIndex = 0;

        public RSPager()
        {
            // Horizontal is only the starting value here; a value set where the control is used
            // replaces it.
            Orientation = Orientation.Horizontal;
            InitializeComponent();
        }

        /// <summary>
        /// Called from the PagerTextVisible change callback to pass the change on to
        /// INotifyPropertyChanged listeners.
        /// </summary>
        public void UpdateVisibility(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("PagerTextVisible");
        }

        /// <summary>
        /// Runs after Source or PageSize changes. If the current page no longer exists, it moves to
        /// the last page. For example, with _pageIndex 4 and PageSize raised so that only 3 pages
        /// remain, _pageIndex becomes 2. Index 0 is left alone because GetNumberOfPages always
        /// returns at least 1.
        /// </summary>
        public void UpdatePager(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            //Ensures that we are not out of range when changing page size
            if (_pageIndex > 0)
            {
                int numPages = GetNumberOfPages();
                if (_pageIndex > numPages - 1)
                    _pageIndex = numPages - 1;
            }
            UpdateStuff();
        }
        
        /// <summary>
        /// Handler for a source collection's CollectionChanged event. Assigning the same collection
        /// again does not fire the dependency property callback, because the value has not changed,
        /// so UpdatePager is called directly to re-page after items are added or removed.
        /// </summary>
        public void RSPager_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Source = sender as IEnumerable<object>;
            UpdatePager(this, new DependencyPropertyChangedEventArgs());
        }

        //Handling of pager navigation below:
        private void Forward_Click(object sender, RoutedEventArgs e)
        {
            // With the Forward direction, the forward button advances, wrapping from the last page
            // to the first when GoRound is set. With any other direction, it steps back, wrapping
            // from the first page to the last. UpdateStuff then refreshes every bound property.
            if (PagerDirection == Deedle.Direction.Forward)
            {
                if (GoRound && _pageIndex + 1 == GetNumberOfPages())
                    MoveToFirstPage();
                else
                    MoveToNextPage();
            }
            else
            {
                if (GoRound && _pageIndex == 0)
                    MoveToLastPage();
                else
                    MoveToPreviousPage();
            }
            UpdateStuff();
        }

        private void MoveToFirstPage()
        {
            _pageIndex = 0;
        }

        private void Backward_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors Forward_Click. With the Forward direction it steps back, wrapping from the
            // first page to the last under GoRound; otherwise it advances, wrapping from the last
            // page to the first.
            if (PagerDirection == Deedle.Direction.Forward)
            {
                if (GoRound && _pageIndex == 0)
                    MoveToLastPage();
                else
                    MoveToPreviousPage();
            }
            else
            {
                if (GoRound && _pageIndex + 1 == GetNumberOfPages())
                    MoveToFirstPage();
                else
                    MoveToNextPage();
            }
            UpdateStuff();
        }

        private void MoveToNextPage()
        {
            // This bound check means a click at the end with GoRound off leaves the page
            // unchanged; MoveToPreviousPage does the same at index 0.
            if (_pageIndex < GetNumberOfPages() - 1)
            _pageIndex++;
        }

        private void MoveToPreviousPage()
        {
            if (_pageIndex > 0)
            _pageIndex--;
        }

        private void MoveToLastPage()
        {
            // GetNumberOfPages is at least 1, so this never sets a negative index.
            _pageIndex = GetNumberOfPages() - 1;
        }

        private int GetNumberOfPages()
        {
            // Rounds Source.Count() / PageSize up; for example, 23 items with PageSize 10 gives
            // 2.3, so 3 pages. A null Source, a PageSize of 0 and an empty Source each count as
            // one page, so page index 0 is always valid.
            if (Source == null || PageSize == 0)
                return 1;
            double numberOfPages = (double)((double)Source.Count() / PageSize);
            int ret = (int)(Math.Ceiling(numberOfPages));

            if (ret == 0)
                return 1;
            return ret;
        }

        //Call to notify layout to update the custom panel dependency properties
        public void UpdateStuff()
        {
            // Each computed property depends on _pageIndex, Source or the settings, and none
            // raises its own notification, so all of them are announced together after any change.
            NotifyPropertyChanged("PagedSource");
            NotifyPropertyChanged("BackwardEnabled");
            NotifyPropertyChanged("ForwardEnabled");
            NotifyPropertyChanged("PagerString");
            NotifyPropertyChanged("PagerVisible");

            NotifyPropertyChanged("HorizontalVisible");
            NotifyPropertyChanged("VerticalVisible");
        }

    }
}
