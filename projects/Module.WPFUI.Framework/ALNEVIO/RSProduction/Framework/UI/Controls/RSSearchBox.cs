/*
 * Filters SearchableItems into SearchResult as the user types, so a bound list can show matches
 * for the box's Text. Every Text change reaches SearchStringUpdated through the TextProperty
 * metadata override. When Text is empty and QuickPicks is set, the result is QuickPicks; otherwise
 * items are matched against the properties named in SearchProperty or, failing that, against their
 * ToString text. Replacing SearchableItems, or editing it when it is an ObservableCollection,
 * reruns the same filter. Escape clears Text, and the KeyUp hook that does this is attached on
 * Loaded and removed on Unloaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Specialized;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
  [TemplatePart(Name = "PART_RSRSSearchBox", Type = typeof(ContentPresenter))]
  public class RSSearchBox : TextBox
  {
    /// <summary>
    /// Guards the DefaultStyleKey override in the instance constructor so it runs only for the
    /// first instance, because WPF rejects a second OverrideMetadata call for the same type.
    /// </summary>
    private static bool defaultStyleSet = false;

    #region Custom DependencyProperties

    #region DependencyProperty: Search
    /// <summary>
    /// Holds one item property name, or several names separated by commas. Names are looked up
    /// case-sensitively on the first item's runtime type and are not trimmed, so "Name, Code" looks
    /// for " Code".
    /// </summary>
    public static readonly DependencyProperty SearchPropertyProperty =
             DependencyProperty.Register("SearchProperty",
             typeof(string), typeof(RSSearchBox), new PropertyMetadata(null));
    
    /// <summary>
    /// Each update assigns a new collection rather than editing the old one, so bindings to this
    /// property see every change.
    /// </summary>
    public static readonly DependencyProperty SearchResultProperty =
            DependencyProperty.Register("SearchResult",
            typeof(ObservableCollection<Object>), typeof(RSSearchBox), new PropertyMetadata(null));

    public static readonly DependencyProperty QuickPicksProperty =
            DependencyProperty.Register("QuickPicks",
            typeof(IEnumerable<Object>), typeof(RSSearchBox), new PropertyMetadata(QuickPicksUpdated));

    public static readonly DependencyProperty SearchableItemsProperty =
            DependencyProperty.Register("SearchableItems",
            typeof(IEnumerable<Object>), typeof(RSSearchBox), new PropertyMetadata(SearchableItemsUpdated));

    public static readonly DependencyProperty LeftIconProperty =
              DependencyProperty.Register("LeftIcon",
              typeof( Object), typeof(RSSearchBox), new PropertyMetadata(null));
    public static readonly DependencyProperty RightIconProperty =
              DependencyProperty.Register("RightIcon",
              typeof(Object), typeof(RSSearchBox), new PropertyMetadata(null));
    public static readonly DependencyProperty HintTextProperty =
             DependencyProperty.Register("HintText",
             typeof(string), typeof(RSSearchBox), new PropertyMetadata(null));
    #endregion DependencyProperty: Search

    #endregion Custom DependencyProperties

    #region Custom Wrapper Variables
    public string SearchProperty
    {
      get { return (string)GetValue(SearchPropertyProperty); }
      set { SetValue(SearchPropertyProperty, value); }
    }
    public ObservableCollection<Object> SearchResult
    {
      get { return (ObservableCollection<Object>)GetValue(SearchResultProperty); }
      set { SetValue(SearchResultProperty, value); }
    }
    public IEnumerable<Object> QuickPicks
    {
      get { return (IEnumerable<Object>)GetValue(QuickPicksProperty); }
      set { SetValue(QuickPicksProperty, value); }
    }
    /// <summary>
    /// A non-null QuickPicks is copied into SearchResult at once, whatever Text holds. Setting
    /// QuickPicks to null leaves SearchResult as it was.
    /// </summary>
    private static void QuickPicksUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      RSSearchBox sb = d as RSSearchBox;
      if (sb != null && sb.QuickPicks != null)
        sb.SearchResult = new ObservableCollection<Object>(sb.QuickPicks);
    }

    public IEnumerable<Object> SearchableItems
    {
      get { return (IEnumerable<Object>)GetValue(SearchableItemsProperty); }
      set { SetValue(SearchableItemsProperty, value); }
    }
    /// <summary>
    /// Only a runtime type that is exactly a constructed ObservableCollection&lt;T&gt; is
    /// subscribed. Edits to a subclass or to another INotifyCollectionChanged collection do not
    /// refilter.
    /// </summary>
    private static void SearchableItemsUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      RSSearchBox sb = d as RSSearchBox;
      if (sb != null)
      {
        //Listen to changes when the bound collection is observable
        if (sb.SearchableItems != null && sb.SearchableItems.GetType().IsGenericType &&
            sb.SearchableItems.GetType().GetGenericTypeDefinition() == typeof(ObservableCollection<>))
        {
          (sb.SearchableItems as INotifyCollectionChanged).CollectionChanged += sb.SearchableItemsCollectionUpdated;
        }

        //Update searchresults if Quickpicks are not set
        if (sb.QuickPicks == null && sb.SearchableItems != null)
        {
          sb.SearchStringUpdated();
        }
      }
    }

    public object LeftIcon
    {
      get { return GetValue(LeftIconProperty); }
      set { SetValue(LeftIconProperty, value); }
    }
    public object RightIcon
    {
      get { return GetValue(RightIconProperty); }
      set { SetValue(RightIconProperty, value); }
    }
    public string HintText
    {
      get { return (string)GetValue(HintTextProperty); }
      set { SetValue(HintTextProperty, value); }
    }
    #endregion

    #region Constructor

    public RSSearchBox()
    {
      if (!defaultStyleSet)
      {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(RSSearchBox), new FrameworkPropertyMetadata(typeof(RSSearchBox)));
        defaultStyleSet = true;
      }

      this.Loaded += RSSearchBox_Loaded;
    }


    /// <summary>
    /// Overrides Text's metadata for this type so that each change, whether typed or bound, calls
    /// SearchStringUpdated.
    /// </summary>
    static RSSearchBox()
    {
      TextProperty.OverrideMetadata(typeof(RSSearchBox), new FrameworkPropertyMetadata(ContentChanged));
    }

    private static void ContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((d as RSSearchBox)).SearchStringUpdated();
    }

    /// <summary>
    /// With empty Text and no QuickPicks, the else branch runs and every item matches, because any
    /// string contains the empty string. With no items, the result is an empty collection.
    /// </summary>
    private void SearchStringUpdated()
    {
      if (string.IsNullOrEmpty(Text) && QuickPicks != null)
      {
        SearchResult = new ObservableCollection<object>(QuickPicks);
      }
      else
      {
        if (SearchableItems != null && SearchableItems.Count() > 0)
        {
          bool tryText = false;
          if (!string.IsNullOrEmpty(SearchProperty))
          {
            var props = new List<PropertyInfo>();
            // Property lookup uses only the first item's type, so mixed-type lists are matched by
            // the first item's properties. Names that type lacks are skipped.
            var prototype = SearchableItems.First().GetType();
            if (SearchProperty.Contains(","))
            {
              foreach (string item in SearchProperty.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
              {
                var prop = prototype.GetProperty(item);
                if (prop != null)
                {
                  props.Add(prop);
                }
              }
            }
            else
            {
              var prop = prototype.GetProperty(SearchProperty);
              if (prop != null)
              {
                props.Add(prop);
              }
            }
            // If no listed name resolves to a property, tryText stays false and the ToString match
            // below is used.
            if (props.Count > 0)
            { 
              try
              {
                // An item matches when any listed property's text contains Text, ignoring case.
                // For example, SearchProperty "Name,Code" and Text "ab" keep an item whose Code is
                // "XAB1". A null property value does not match. Any exception, such as an item of
                // another type, leaves tryText false, so the ToString match below runs instead.
                SearchResult = new ObservableCollection<object>(
                  SearchableItems.Where(x => props.Any(y => y.GetValue(x)?.ToString().ToLower().Contains(Text.ToLower()) == true)).ToList());
                tryText = true;
              }
              catch
              {
              }
            }
          }
          if (!tryText)
            SearchResult = new ObservableCollection<object>(
              SearchableItems.Where(x => (x.ToString().ToLower().Contains(Text.ToLower()))).ToList());
        }
        else
        {
          SearchResult = new ObservableCollection<Object>();
        }
      }

    }

    ///Updates on changes in the searchable collection
    private void SearchableItemsCollectionUpdated(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      SearchStringUpdated();
    }

    /// <summary>
    /// Swapping the Loaded, KeyUp and Unloaded handlers here, and reversing the swap on Unloaded,
    /// keeps a single KeyUp subscription however often the control is reloaded.
    /// </summary>
    void RSSearchBox_Loaded(object sender, RoutedEventArgs e)
    {
      Loaded -= RSSearchBox_Loaded;
      KeyUp += RSSearchBox_KeyUp;
      Unloaded += RSSearchBox_Unloaded;
    }

    void RSSearchBox_Unloaded(object sender, RoutedEventArgs e)
    {
      Unloaded -= RSSearchBox_Unloaded;
      KeyUp -= RSSearchBox_KeyUp;
      Loaded += RSSearchBox_Loaded;
    }

    void RSSearchBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
    {
      // Clearing Text reruns the filter through the Text metadata callback, which restores
      // QuickPicks or, without them, the full item list.
      if (e.Key == System.Windows.Input.Key.Escape)
        Text = "";
    }
    #endregion
  }
}
