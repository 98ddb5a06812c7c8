/*
 * Shows a Label's Content as text that is translated through the current environment's language
 * strings and can be upper-cased. A value set on Text becomes string Content, and each Content
 * change raises PropertyChanged for FormattedText so that bindings read it again. Reading
 * FormattedText records whether a translation was found, which drives EditModeVisible. Setting
 * TranslationModificationText writes an edited translation back to its language resource and saves
 * it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;
using System.ComponentModel;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
  [TemplatePart(Name = "PART_RSTextBlock", Type= typeof(ContentPresenter))]
  public class RSTextBlock : Label , INotifyPropertyChanged
  {
    private static bool _defaultStyleSet = false;
    /// <summary>
    /// Set by the FormattedText getter on every read. It is true only when a lookup without '|'
    /// returned something other than the upper-cased phrase.
    /// </summary>
    bool _isTranslated = false;
    string _translationModificationText;

    #region Custom DependencyProperties
    public static readonly DependencyProperty DoNotTranslateProperty =
              DependencyProperty.Register("DoNotTranslate",
              typeof(bool), typeof(RSTextBlock), new PropertyMetadata(null));
    public static readonly DependencyProperty TextProperty =
              DependencyProperty.Register("Text",
              typeof(object), typeof(RSTextBlock), new PropertyMetadata(TextChanged));
    public static readonly DependencyProperty TextWrappingProperty =
              DependencyProperty.Register("TextWrapping",
              typeof(TextWrapping), typeof(RSTextBlock), new PropertyMetadata(TextWrapping.NoWrap));
    public static readonly DependencyProperty TextTrimmingProperty =
            DependencyProperty.Register("TextTrimming",
            typeof(TextTrimming), typeof(RSTextBlock), new PropertyMetadata(TextTrimming.None));
     public static readonly DependencyProperty CapitalizeProperty =
              DependencyProperty.Register("Capitalize",
              typeof(bool), typeof(RSTextBlock), new PropertyMetadata(null));

    #endregion Custom DependencyProperties

    /// <summary>
    /// Read from Environment.Current on each access, so a replaced environment takes effect on the
    /// next lookup.
    /// </summary>
    ALNEVIO.RSProduction.Framework.UI.Model.IEnvironment _environment
    {
      get { return ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current; }
    }

   
    #region Constructor
    public RSTextBlock() {
      if (!_defaultStyleSet) {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(RSTextBlock), new FrameworkPropertyMetadata(typeof(RSTextBlock)));
        _defaultStyleSet = true;
      }
    }

    /// <summary>
    /// Hooks Content's metadata for this type so that every Content change, including those made by
    /// TextChanged, announces FormattedText.
    /// </summary>
    static RSTextBlock()
    {
      ContentProperty.OverrideMetadata(typeof(RSTextBlock), new FrameworkPropertyMetadata(ContentChanged));
    }

    private static void ContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((d as RSTextBlock)).NotifyPropertyChanged("FormattedText");
    }

    /// <summary>
    /// Translates the string when requested.
    /// </summary>
    /// <returns>
    /// Translated string is supplied, else original string.
    /// </returns>
    public string FormattedText {
      // The getter has side effects: it resets _isTranslated and, when a translation is found,
      // raises EditModeVisible and TranslationModificationText. Phrases containing '|' go through
      // the keyless lookup and never count as translated. For other phrases, a result equal to the
      // upper-cased phrase keeps the original, so Content "Save" with result "SAVE" shows "Save".
      // Capitalize is applied last in every case.
      get {
        // Translate string
        string catPhrase = "";
        if (Content != null) catPhrase = Content.ToString();
        _isTranslated = false;
        if (!DoNotTranslate)
        {
          if (catPhrase.Contains('|'))
          {
            catPhrase = _environment.GetKeylessLanguageString(catPhrase);
          }
          else
          {
            string resultString = _environment.GetLanguageString(catPhrase, false);
            if (resultString != catPhrase.ToUpper())
            {
              _isTranslated = true;
              NotifyPropertyChanged("EditModeVisible");
              // Writes the field rather than the property, so showing a translation does not
              // trigger the setter's save.
              _translationModificationText = resultString;
              NotifyPropertyChanged("TranslationModificationText");
              catPhrase = resultString;
            }
          }
        }
        if (Capitalize)
          return catPhrase.ToUpper();
        return catPhrase;
      }
    }

    public Visibility EditModeVisible
    {
      get {
        // Visible only while the environment is in translation mode and the last FormattedText
        // read found a translation.
        return (_environment.TranslationMode && _isTranslated) ? Visibility.Visible : Visibility.Collapsed;
      }
    }
    public string TranslationModificationText
    {
      get { return _translationModificationText; }
      set {
        _translationModificationText = value;
        // The resource is looked up by the upper-cased Content. If none exists, the new text stays
        // in the field only, with no save and no notification.
        dynamic stringResource =_environment.GetLanguageStringInstance(Content.ToString().ToUpper());
        if (stringResource == null)
          return;

        //Properties updates automatically when they contain an instance of an IDataModel, as they are hosted
        //by the Resource Store. Resource items which are simple value types (strings, numbers etc) must be updated using
        //the .Value field.
        stringResource.Value = _translationModificationText;
        _environment.Model.Save(stringResource);
        NotifyPropertyChanged("TranslationModificationText");
      }
    }

    public void NotifyPropertyChanged(string propertyName) {
      if (PropertyChanged != null) {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); 
      }
    }
   
    #endregion

    #region DataBinding Helper
    public bool DoNotTranslate
    {
      get { return (bool)GetValue(DoNotTranslateProperty); }
      set { SetValue(DoNotTranslateProperty, value); }
    }
    #endregion

    #region INotifyPropertyChanged Members
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion

    #region TextBlock DataBinding Helper
    public object Text {
      get { return GetValue(TextProperty); }
      set { SetValue(TextProperty, value); }
    }

    public System.Windows.TextWrapping TextWrapping
    {
      get { return (TextWrapping)GetValue(TextWrappingProperty); }
      set { SetValue(TextWrappingProperty, value); }
    }
    public System.Windows.TextTrimming TextTrimming
    {
      get { return (TextTrimming)GetValue(TextTrimmingProperty); }
      set { SetValue(TextTrimmingProperty, value); }
    }

    /// <summary>
    /// Int, long, float and double values use the current culture's "N2" format, so 1234 becomes
    /// "1,234.00" under en-US. Other types, including decimal, use plain ToString, and null gives
    /// an empty string. Content set directly does not flow back into Text.
    /// </summary>
    private static void TextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      RSTextBlock dd = d as RSTextBlock;
      if (e.NewValue != null)
      {
        Type t = e.NewValue.GetType();
        if ((t == typeof(int) || t == typeof(Int64) || t == typeof(float) ||
          t == typeof(double)))
        {
          dd.Content = ((dynamic)e.NewValue).ToString("N2");
        }
        else
        {
          dd.Content = e.NewValue.ToString();
        }
      }
      else
      {
        dd.Content = string.Empty;
      }
    }

    public bool Capitalize {
      get { return (bool)GetValue(CapitalizeProperty); }
      set { SetValue(CapitalizeProperty, value); }
    }
    #endregion
  }
}
