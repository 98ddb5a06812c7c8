/*
 * Turns XAML markup strings into live WPF objects and builds the markup for a set of property
 * editor controls. Load is the single parser. Every other method either composes a string and
 * passes it to Load, or goes through one of two static dictionaries that keep the first object
 * built for each key. Editor fragments come from private Get...Template string builders and are
 * used in two ways: Create... methods wrap the fragment in a DataTemplate and cache it, while
 * Create...UserControl methods wrap it in a new UserControl on each call. When parsing fails, Load
 * tries a script-based conversion and then falls back to a small UserControl showing the error
 * text, so callers normally get an object back rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using telerik = Telerik.Windows.Controls;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.UI.Model;
using System.Collections.ObjectModel;

namespace ALNEVIO.RSProduction.Framework.UI.Services
{
    /// <summary>
    /// Every member is static, so all callers share the same caches and error collection through
    /// the class itself rather than through an instance.
    /// </summary>
    public class XamlService
    {
        /// <summary>
        /// Returns the same static collection instance on every call, so a view bound to it sees
        /// additions and removals through the collection's change notifications.
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<XamlLoadError> LoadErrors
        {
            get
            {
                return _loadErrors;
            }
        }
        private static System.Collections.ObjectModel.ObservableCollection<XamlLoadError> _loadErrors = new System.Collections.ObjectModel.ObservableCollection<XamlLoadError>();

        /// <summary>
        /// Parses s as XAML and returns the root object, whose type depends on the markup's root
        /// element. On a parse failure it logs the exception. When fallback is true it then tries a
        /// conversion script and after that an error view. When fallback is false it goes straight
        /// to an error view built from the first exception's message. An exception leaves this
        /// method only when the last error view it builds fails to parse as well.
        /// </summary>
        public static object Load(string s, bool fallback = true, string source = "")
        {
            try
            {
                // Create a stream for the Xaml
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
                // The writer turns the string into bytes in the memory stream, because
                // XamlReader.Load reads from a stream rather than from a string.
                System.IO.StreamWriter writer = new System.IO.StreamWriter(memoryStream);
                writer.Write(s);
                // Flush pushes the writer's buffered characters into the stream; without it the
                // reader could find the stream empty or cut short.
                writer.Flush();
                // Rewind to the start, otherwise XamlReader would begin reading at the end of what
                // was written and find nothing.
                memoryStream.Position = 0;

                // Create the Xaml
                return System.Windows.Markup.XamlReader.Load(memoryStream);
            }
            catch (Exception ex)
            {
                // The original failure is logged before any fallback runs, so it is recorded even
                // when the conversion below succeeds.
                ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Log.Error("XAML exception", ex, "XamlService::Load");
                
                // Every path inside this block returns, so the error view after the block is built
                // only when fallback is false.
                if (fallback)
                {
                    try
                    {
                        var env = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current;

                        // Fetches a model item by a fixed id. Because the value is dynamic, a
                        // missing item or one without Value.Code fails only at run time, and that
                        // exception lands in the catch below.
                        dynamic xamlDeclaration = env.Model.GetItem(new Guid("07543ab3-f14e-4bb5-809d-9c0aa0fa9ff4"));

                        var scope = env.PythonHost.CreateEmptyScopeWithEnvironment();
                        // The original, unparsed markup is handed to the script as the variable
                        // scriptStr.
                        scope.SetVariable("scriptStr", s);
                        // The item's code is evaluated as an expression, and its result is treated
                        // as replacement markup and parsed the same way as the input.
                        var pyOutput = env.PythonHost.ExecuteExpression(xamlDeclaration.Value.Code, scope);

                        System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
                        System.IO.StreamWriter writer = new System.IO.StreamWriter(memoryStream);
                        writer.Write(pyOutput);
                        writer.Flush();
                        memoryStream.Position = 0;


                        // The converted markup may have any root element, so this is the one
                        // fallback path whose result need not be a UserControl.
                        return System.Windows.Markup.XamlReader.Load(memoryStream);
                    }
                    catch(Exception ex2)
                    {
                        try
                        {
                            // Reached when the conversion item is missing, the script throws, or
                            // the script's output still does not parse; ex2 is whichever of these
                            // failed.
                            ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Log.Error("XAML exception even after conversion attempt", ex2, "XamlService::Load");

                            //ex2 is an exception from the conversion attempt, gracefully display it!
                            StringBuilder _sb = new StringBuilder();

                            _sb.Append("<UserControl ");
                            _sb.Append("xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' ");
                            _sb.Append("xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' ");
                            _sb.Append("xmlns:i='clr-namespace:System.Windows.Interactivity;assembly=System.Windows.Interactivity' ");
                            _sb.Append("xmlns:mvvmToolkit='clr-namespace:GalaSoft.MvvmLight.Command;assembly=GalaSoft.MvvmLight.Platform' ");
                            _sb.Append("xmlns:clr='clr-namespace:System;assembly=mscorlib' ");
                            _sb.Append("xmlns:telerik='http://schemas.telerik.com/2008/xaml/presentation' ");
                            _sb.Append("xmlns:gs='http://schemas.alritro.se/2011/xaml/presentation'>");
                            // The full exception text goes in as element content, with single and
                            // double quotes turned into spaces and backslashes into '|'. For
                            // example, a path like C:\a becomes C:|a. Characters such as '<' or
                            // '&' are left as they are, so exception text containing them makes
                            // this markup fail to parse and hands control to the catch below.
                            _sb.Append(string.Format("<TextBlock TextWrapping=\"Wrap\">{0}</TextBlock>", ex2.ToString().Replace('\'', ' ').Replace('"', ' ').Replace('\\', '|')));
                            _sb.Append("</UserControl>");

                            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
                            System.IO.StreamWriter writer = new System.IO.StreamWriter(memoryStream);
                            writer.Write(_sb.ToString());
                            writer.Flush();
                            memoryStream.Position = 0;

                            // The result is a UserControl whatever root element the caller's
                            // markup had.
                            return System.Windows.Markup.XamlReader.Load(memoryStream);
                        }
                        catch (Exception ex3)
                        {
                            // Runs after the error view above itself failed to parse; it shows
                            // only ex3's message, at a fixed width of 500 with wrapping.
                            StringBuilder _sb = new StringBuilder();

                            _sb.Append("<UserControl ");
                            _sb.Append("xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' ");
                            _sb.Append("xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' ");
                            _sb.Append("xmlns:i='clr-namespace:System.Windows.Interactivity;assembly=System.Windows.Interactivity' ");
                            _sb.Append("xmlns:mvvmToolkit='clr-namespace:GalaSoft.MvvmLight.Command;assembly=GalaSoft.MvvmLight.Platform' ");
                            _sb.Append("xmlns:clr='clr-namespace:System;assembly=mscorlib' ");
                            _sb.Append("xmlns:telerik='http://schemas.telerik.com/2008/xaml/presentation' ");
                            _sb.Append("xmlns:gs='http://schemas.alritro.se/2011/xaml/presentation'>");
                            // SecurityElement.Escape replaces '<', '>', '&' and both quote
                            // characters with XML entities, so the message cannot end the
                            // double-quoted Text attribute early. For example, a < b is written as
                            // a &lt; b and still displays as a < b.
                            _sb.Append("<TextBlock  Width=\"500\" TextWrapping=\"Wrap\" Text=\"" + System.Security.SecurityElement.Escape(ex3.Message) + "\"/>");
                            _sb.Append("</UserControl>");

                            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
                            System.IO.StreamWriter writer = new System.IO.StreamWriter(memoryStream);
                            writer.Write(_sb.ToString());
                            writer.Flush();
                            memoryStream.Position = 0;

                            // No handler wraps this catch block, so if this load also throws, the
                            // exception leaves Load.
                            return System.Windows.Markup.XamlReader.Load(memoryStream);
                        }
                    }
                }
                //ex is an exception from the actual load attempt, gracefully display it!
                StringBuilder sb = new StringBuilder();

                    // Built only when fallback is false: it shows the first exception's message,
                    // escaped the same way as above, in a wrapping TextBlock 500 wide.
                    sb.Append("<UserControl ");
                    sb.Append("xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' ");
                    sb.Append("xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' ");
                    sb.Append("xmlns:i='clr-namespace:System.Windows.Interactivity;assembly=System.Windows.Interactivity' ");
                    sb.Append("xmlns:mvvmToolkit='clr-namespace:GalaSoft.MvvmLight.Command;assembly=GalaSoft.MvvmLight.Platform' ");
                    sb.Append("xmlns:clr='clr-namespace:System;assembly=mscorlib' ");
                    sb.Append("xmlns:telerik='http://schemas.telerik.com/2008/xaml/presentation' ");
                    sb.Append("xmlns:gs='http://schemas.alritro.se/2011/xaml/presentation'>");
                    sb.Append("<TextBlock Width=\"500\" TextWrapping=\"Wrap\" Text=\"" + System.Security.SecurityElement.Escape(ex.Message) + "\"/>");
                    sb.Append("</UserControl>");

                    System.IO.MemoryStream exmemoryStream = new System.IO.MemoryStream();
                    System.IO.StreamWriter exwriter = new System.IO.StreamWriter(exmemoryStream);
                    exwriter.Write(sb.ToString());
                    exwriter.Flush();
                    exmemoryStream.Position = 0;

                    // No handler surrounds this load, so a failure here propagates to the caller.
                    return System.Windows.Markup.XamlReader.Load(exmemoryStream);
            }
        }
        /// <summary>
        /// Wraps innerXAML in a UserControl root whose DataContext attribute is
        /// dataContextExpression, inserted verbatim inside double quotes. The expression may
        /// therefore be a markup extension such as a binding, but it must not contain a double
        /// quote. This root declares neither the telerik nor the local prefix, so inner markup that
        /// uses them fails to parse and takes the fallback path, which is always on here.
        /// </summary>
        public static UserControl CreateUserControl(string innerXAML, string dataContextExpression, string source = "")
        {
            var env = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current;
            StringBuilder _sb = new StringBuilder();
            
            _sb.Append("<UserControl DataContext=\"" + dataContextExpression + "\" ");
            _sb.Append("xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' ");
            _sb.Append("xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' ");
            _sb.Append("xmlns:i='clr-namespace:System.Windows.Interactivity;assembly=System.Windows.Interactivity' ");
            _sb.Append("xmlns:mvvmToolkit='clr-namespace:GalaSoft.MvvmLight.Command;assembly=GalaSoft.MvvmLight.Platform' ");
            _sb.Append("xmlns:clr='clr-namespace:System;assembly=mscorlib' ");
            _sb.Append("xmlns:gs='http://schemas.alritro.se/2011/xaml/presentation'>");
            _sb.Append(innerXAML);
            _sb.Append("</UserControl>");
            
            // The as cast yields null only when the parsed root is not a UserControl. The wrapper
            // and every error view Load builds are UserControls, so only script-converted markup
            // can cause this.
            return Load(_sb.ToString(), true, source) as UserControl;
        }

        /// <summary>
        /// Same wrapping without a DataContext, but it also declares the telerik and local
        /// prefixes, so it accepts every fragment the Get...Template builders produce. All the
        /// Create...UserControl methods below call this overload with its default fallback of true.
        /// </summary>
        public static UserControl CreateUserControl(string innerXAML, bool fallback = true, string source = "")
        {
            var env = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current;
            StringBuilder _sb = new StringBuilder();
            
            _sb.Append("<UserControl ");
            _sb.Append("xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' ");
            _sb.Append("xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' ");
            _sb.Append("xmlns:i='clr-namespace:System.Windows.Interactivity;assembly=System.Windows.Interactivity' ");
            _sb.Append("xmlns:mvvmToolkit='clr-namespace:GalaSoft.MvvmLight.Command;assembly=GalaSoft.MvvmLight.Platform' ");
            _sb.Append("xmlns:clr='clr-namespace:System;assembly=mscorlib' ");
            _sb.Append("xmlns:telerik='http://schemas.telerik.com/2008/xaml/presentation' ");
            _sb.Append("xmlns:local='clr-namespace:ALNEVIO.RSProduction.Modules.OfficeTools;assembly=RSPOfficeTools' ");
            _sb.Append("xmlns:gs='http://schemas.alritro.se/2011/xaml/presentation'>");
            _sb.Append(innerXAML);
            _sb.Append("</UserControl>");
            
            return Load(_sb.ToString(), fallback, source) as UserControl;
        }

        /// <summary>
        /// Loads markup that is already a whole UserControl. The owner type names the source in
        /// load errors when no source is given.
        /// </summary>
        public static UserControl CreateUserControl(Type owner, string xaml, bool fallback, string source = "")
        {
            // The markup is parsed as given, so it must supply its own root element and namespace
            // declarations. For example, owner typeof(A.B) with source "" passes "A.B" as source,
            // while a non-empty source is passed unchanged.
            return Load(xaml, fallback, string.IsNullOrEmpty(source) && owner != null ? owner.FullName : source) as UserControl;
        }

        public static UserControl CreateUserControl(Type owner, string xaml, string source = "")
        {
            // Same as the overload above, with fallback fixed to true.
            return CreateUserControl(owner, xaml, true, source);
        }

        /// <summary>
        /// Wraps inner markup in a DataTemplate that declares the local prefix, which the reference
        /// combo box templates need. The UserControl wrapper with a DataContext expression does not declare local.
        /// </summary>
        internal static DataTemplate CreateDataTemplate(string innerXAML, string source = "")
        {
            StringBuilder _sb = new StringBuilder();

            _sb.Append("<DataTemplate ");
            _sb.Append("xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' ");
            _sb.Append("xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' ");
            _sb.Append("xmlns:local='clr-namespace:ALNEVIO.RSProduction.Modules.OfficeTools;assembly=RSPOfficeTools' ");
            _sb.Append("xmlns:gs='http://schemas.alritro.se/2011/xaml/presentation' ");
            _sb.Append("xmlns:telerik='http://schemas.telerik.com/2008/xaml/presentation'>");
            _sb.Append(innerXAML);
            _sb.Append("</DataTemplate>");

            // The hard cast needs a DataTemplate root. The error view that Load returns after a
            // failed parse is a UserControl, so a template that fails to parse surfaces here as an
            // InvalidCastException rather than as an error view.
            return (DataTemplate)Load(_sb.ToString(), true, source);
        }

        /// <summary>
        /// Cache of parsed objects keyed by a caller-chosen identifier; entries stay until
        /// PurgeRawXamlCache clears them all.
        /// </summary>
        static Dictionary<string, object> RawXamlControl = new Dictionary<string, object>();
        public static void PurgeRawXamlCache()
        {
            // After clearing, the next GetRawXaml call for any identifier parses the template it
            // is given at that time.
            RawXamlControl.Clear();
        }
        /// <summary>
        /// Returns the object built on the first request for identifier. Later calls with the same
        /// identifier return that same instance and ignore their template argument, even if it
        /// differs. A failed parse is cached too, because Load returns an error view instead of
        /// throwing. A null identifier makes the dictionary throw ArgumentNullException.
        /// </summary>
        static public object GetRawXaml(string identifier, string template)
        {
            if (!RawXamlControl.ContainsKey(identifier))
            {
                // identifier also serves as the source passed to Load.
                RawXamlControl.Add(identifier, Load(template, true, identifier));
                
            }
            return RawXamlControl[identifier];

        }
        private static object CreateRawXaml(string template)
        {
            return null;
        }

        /// <summary>
        /// Template cache keyed by the strings the Create... methods build. Each key must encode
        /// every input that changes the markup, or two different templates would share one entry.
        /// </summary>
        static Dictionary<string, DataTemplate> DataTemplateCache = new Dictionary<string, DataTemplate>();
        public static void PurgeDataTemplateCache()
        {
            DataTemplateCache.Clear();
        }
        /// <summary>
        /// The first request for unique_Id builds the template through CreateDataTemplate.
        /// Afterwards the stored instance is returned and template is not parsed again, although
        /// callers still build the template string on every call because it is an argument.
        /// </summary>
        static public DataTemplate GetDataTemplate(string unique_Id, string template)
        {
            if (!DataTemplateCache.ContainsKey(unique_Id))
            {
                DataTemplateCache.Add(unique_Id, CreateDataTemplate(template));

            }
            return DataTemplateCache[unique_Id];

        }

        /// <summary>
        /// Emits one gs element that receives the whole data context as ParentItem and the property
        /// name as a literal. itemProperty is inserted unescaped into a single-quoted attribute, so
        /// it must not contain a single quote. Most of the builders below follow this shape with a
        /// different element.
        /// </summary>
        private static string GetHtmlWebLinkTemplate(string itemProperty)
        {
            StringBuilder _sb = new StringBuilder();

            _sb.Append("<gs:RSHtmlWebLink ");
            _sb.Append("ParentItem='{Binding}' PropertyName='" + itemProperty + "' ");
            _sb.Append(" />");

            return _sb.ToString();
        }
        /// <summary>
        /// The caption falls back to the property name when propertyCaption is null, so ("Owner",
        /// null) gives PropertyCaption='Owner'. The local prefix used here is declared only by
        /// CreateDataTemplate and by the two-argument string overload of CreateUserControl.
        /// </summary>
        private static string GetManyReferenceComboBoxTemplate(string itemProperty, string propertyCaption = null)
        {
            StringBuilder _sb = new StringBuilder();

            _sb.Append("<local:ManyReferenceComboBox ");
            _sb.Append("ParentItem='{Binding}' PropertyCaption='" + (propertyCaption ?? itemProperty) + "' PropertyName='" + itemProperty + "' ");
            _sb.Append(" />");

            return _sb.ToString();
        }

        /// <summary>
        /// Uses the local prefix as well, so it parses only inside the wrappers that declare it.
        /// </summary>
        private static string GetSingleReferenceComboBoxTemplate(string itemProperty)
        {
            StringBuilder _sb = new StringBuilder();

            _sb.Append("<local:SingleReferenceComboBox ");
            _sb.Append("ParentItem='{Binding}' PropertyName='" + itemProperty + "' ");
            _sb.Append(" />");

            return _sb.ToString();
        }

        /// <summary>
        /// ReferenceItem binds to the property's value rather than to the whole item. Disabling
        /// browse also disables creating new: DisableBrowse true with DisableCreateNew false writes
        /// DisableCreateNew='True'. bool.ToString gives True or False, which XAML accepts for
        /// boolean attributes.
        /// </summary>
        private static string GetSingleReferenceLinkTemplate(string itemProperty, bool DisableBrowse, bool DisableCreateNew)
        {
            StringBuilder _sb = new StringBuilder();

            _sb.Append("<gs:RSLink ");
            _sb.Append("ReferenceItem='{Binding " + itemProperty + "}' PropertyName='" + itemProperty + "' DisableBrowse='" + DisableBrowse.ToString() + "' DisableCreateNew='" + (DisableCreateNew | DisableBrowse).ToString() + "'");
            _sb.Append(" />");

            return _sb.ToString();
        }

		/// <summary>
		/// Unlike most builders, this one binds Value directly to the property path instead of
		/// passing the whole item as ParentItem.
		/// </summary>
		private static string GetLocalizedStringTemplate(string itemProperty)
        {
            StringBuilder _sb = new StringBuilder();
            _sb.Append("<gs:RSLocalizedString ");
            _sb.Append("PropertyName='" + itemProperty + "' Value='{Binding Path=" + itemProperty + "}' ");
            _sb.Append(" />");
            return _sb.ToString();
        }

        private static string GetHTMLDocumentLinkTemplate(string itemProperty)
        {
            StringBuilder _sb = new StringBuilder();
            _sb.Append("<gs:RSHtmlLink ");
            _sb.Append("ParentItem='{Binding}' PropertyName='" + itemProperty + "'");
            _sb.Append(" />");
            return _sb.ToString();
        }

        private static string GetPythonScriptLinkTemplate(string itemProperty)
        {
            StringBuilder _sb = new StringBuilder();
            _sb.Append("<gs:RSPythonLink ");
            _sb.Append("ParentItem='{Binding}' PropertyName='" + itemProperty + "'");
            _sb.Append(" />");
            return _sb.ToString();
        }
        /// <summary>
        /// Same ParentItem and PropertyName shape as the link builders around it, emitting an
        /// RSXamlLink element.
        /// </summary>
        private static string GetXamlDoucmentLinkTemplate(string itemProperty)
        {
            StringBuilder _sb = new StringBuilder();
            _sb.Append("<gs:RSXamlLink ");
            _sb.Append("ParentItem='{Binding}' PropertyName='" + itemProperty + "'");
            _sb.Append(" />");
            return _sb.ToString();
        }

        private static string GetPathLinkTemplate(string itemProperty)
        {
            StringBuilder _sb = new StringBuilder();
            _sb.Append("<gs:RSPathLink ");
            _sb.Append("ParentItem='{Binding}' PropertyName='" + itemProperty + "'");
            _sb.Append(" />");
            return _sb.ToString();
        }

        /// <summary>
        /// Same shape again, emitting an RSWorkflowLink element.
        /// </summary>
        private static string GetWorkflowLinkTemplate(string itemProperty)
        {
            StringBuilder _sb = new StringBuilder();

            _sb.Append("<gs:RSWorkflowLink ");
            _sb.Append("ParentItem='{Binding}' PropertyName='" + itemProperty + "'");
            _sb.Append(" />");
            return _sb.ToString();
        }

        private static string GetExpressionLinkTemplate(string itemProperty)
        {
            StringBuilder _sb = new StringBuilder();

            _sb.Append("<gs:RSExpressionLink ");
            _sb.Append("ParentItem='{Binding}' PropertyName='" + itemProperty + "'");
            _sb.Append(" />");
            return _sb.ToString();
        }
        /// <summary>
        /// The touch builders here and below follow the ParentItem and PropertyName pattern with
        /// their own gs elements.
        /// </summary>
        private static string GetTouchTextFieldTemplate(string itemProperty)
        {
            StringBuilder _sb = new StringBuilder();
            _sb.Append("<gs:RSTouchTextBox ");
            _sb.Append("ParentItem='{Binding}' PropertyName='" + itemProperty + "' ");
            _sb.Append(" />");
            return _sb.ToString();
        }

        private static string GetCategorizeButtonTemplate(string itemProperty)
        {
            StringBuilder _sb = new StringBuilder();
            _sb.Append("<gs:RSCategorizeButton ");
            _sb.Append("ParentItem='{Binding}' PropertyName='" + itemProperty + "' ");
            _sb.Append(" />");
            return _sb.ToString();
        }

        private static string GetTouchCheckboxTemplate(string itemProperty)
        {
            StringBuilder _sb = new StringBuilder();

            _sb.Append("<gs:RSTouchCheckbox ");
            _sb.Append("ParentItem='{Binding}' PropertyName='" + itemProperty + "' ");
            _sb.Append(" />");

            return _sb.ToString();
        }

		/// <summary>
		/// Builds a drop-down button whose face is a rectangle filled with the property's color,
		/// and whose drop-down holds a color editor. readOnly only switches the editor's binding to
		/// OneWay, so a picked color is not written back; the button still opens.
		/// </summary>
		private static string GetColorPickerTemplate(string itemProperty, bool readOnly = false)
        {
            StringBuilder _sb = new StringBuilder();

            _sb.Append("<Grid>");
            _sb.Append("<Grid.Resources>");
            _sb.Append("<ResourceDictionary>");
            // The brush sits in the Grid's resources and is reached through StaticResource below,
            // so the rectangle gets its fill from this binding. The x prefix it uses is declared
            // by both the DataTemplate wrapper and the UserControl wrapper.
            _sb.Append("<SolidColorBrush x:Name='color' x:Key='color' Color='{Binding Path=" + itemProperty + "}'/>");
            _sb.Append("</ResourceDictionary>");
            _sb.Append("</Grid.Resources>");
            _sb.Append("<telerik:RadDropDownButton HorizontalContentAlignment='Left' BorderThickness='0,0,0,1' >");
            _sb.Append("<telerik:RadDropDownButton.Content>");
			_sb.Append("<Rectangle MinWidth='30' Height='20' Fill='{StaticResource color}'/>");    
		    _sb.Append("</telerik:RadDropDownButton.Content>");
            _sb.Append("<telerik:RadDropDownButton.DropDownContent>");
            _sb.Append("<telerik:RadColorEditor ");
            // The binding path and mode are assembled as text, so itemProperty must be a valid
            // binding path.
            if (readOnly)
                _sb.Append("SelectedColor='{Binding Path=" + itemProperty + " , Mode=OneWay}' />");
            else
               _sb.Append("SelectedColor='{Binding Path=" + itemProperty + " , Mode=TwoWay}' />");

			_sb.Append("</telerik:RadDropDownButton.DropDownContent>");
            _sb.Append("</telerik:RadDropDownButton>");
            _sb.Append("</Grid>");
            return _sb.ToString();
        }
           
        /// <summary>
        /// Shows itemProperty as literal text, not as a binding: CreateLabel("Name") always
        /// displays Name.
        /// </summary>
        private static string GetLableTemplate(string itemProperty)
        {
            StringBuilder _sb = new StringBuilder();

            _sb.Append("<TextBlock VerticalAlignment='Center' Width='170' Height='35' FontSize='22' ");
            _sb.Append("Text='" + itemProperty + "' ");
            _sb.Append(" />");

            return _sb.ToString();
        }

        /// <summary>
        /// Passes the whole data context as ProxyItem rather than as ParentItem.
        /// </summary>
        private static string GetGenericProxyItemTextBoxTemplate(string itemProperty)
        {
            StringBuilder _sb = new StringBuilder();

            _sb.Append("<gs:RSGenericProxyItemTextBox ");
            _sb.Append("ProxyItem='{Binding}' PropertyName='" + itemProperty + "' ");
            _sb.Append(" />");
            return _sb.ToString();
        }

        /// <summary>
        /// readOnly switches the binding to OneWay, so toggles are not written back. With
        /// UpdateSourceTrigger=PropertyChanged an editable box writes back on each click.
        /// isNullable turns on the third, null state that a bool? property needs.
        /// </summary>
        private static string GetCheckboxTemplate(string itemProperty, bool readOnly = false, bool isNullable = false)
        {
            StringBuilder _sb = new StringBuilder();

            _sb.Append("<CheckBox Margin='5,0,0,0' ");
            if (readOnly)
                _sb.Append("IsChecked='{Binding Path=" + itemProperty + ", Mode=OneWay, UpdateSourceTrigger=PropertyChanged}' ");
            else
                _sb.Append("IsChecked='{Binding Path=" + itemProperty + ", Mode=TwoWay, UpdateSourceTrigger=PropertyChanged}' ");
            // string.Format renders the flag as True or False.
            _sb.Append(string.Format("IsThreeState='{0}'", isNullable));
            _sb.Append("/>");

            return _sb.ToString();
        }

        /// <summary>
        /// readOnly sets OneWay and IsReadOnly together. ValidatesOnExceptions shows exceptions
        /// thrown while writing the value back as validation errors on the picker.
        /// </summary>
        private static string GetDateTimePickerTemplate(string itemProperty, bool readOnly = false)
        {
            StringBuilder _sb = new StringBuilder();

            _sb.Append("<telerik:RadDateTimePicker BorderThickness='0,0,0,1' ");
            if (readOnly)
                _sb.Append("SelectedValue='{Binding Path=" + itemProperty + " , Mode=OneWay, UpdateSourceTrigger=PropertyChanged, ValidatesOnExceptions=True}' IsReadOnly='true'");
            else
                _sb.Append("SelectedValue='{Binding Path=" + itemProperty + " , Mode=TwoWay, UpdateSourceTrigger=PropertyChanged, ValidatesOnExceptions=True}' ");
            _sb.Append(" />");

            return _sb.ToString();
        }


        /// <summary>
        /// Key example: ("Owner", null) gives "MRCB.Owner.-" and ("Owner", "Owners") gives
        /// "MRCB.Owner.Owners", so each caption gets its own cached template.
        /// </summary>
        public static DataTemplate CreateManyReferenceComboBox(string itemProperty, string propertyCaption = null)
        {
            return GetDataTemplate("MRCB." + itemProperty + "." + (propertyCaption ?? "-"), GetManyReferenceComboBoxTemplate(itemProperty, propertyCaption));
        }
        public static DataTemplate CreateSingleReferenceComboBox(string itemProperty)
        {
            return GetDataTemplate("SRCB." + itemProperty, GetSingleReferenceComboBoxTemplate(itemProperty));
        }
        /// <summary>
        /// The key holds the raw flags, as in "SRL.OwnerTrueFalse", while the markup ORs them. So
        /// (True, False) and (True, True) cache separate entries with identical markup.
        /// </summary>
        public static DataTemplate CreateSingleReferenceLink(string itemPropertyKey, string itemProperty, bool DisableBrowse, bool DisableCreateNew)
        {
            return GetDataTemplate("SRL." + itemProperty + DisableBrowse.ToString() + DisableCreateNew.ToString(), GetSingleReferenceLinkTemplate(itemProperty, DisableBrowse,DisableCreateNew));
        }
        public static DataTemplate CreateLocalizedString(string itemProperty)
        {
            return GetDataTemplate("LS." + itemProperty, GetLocalizedStringTemplate(itemProperty));
        }
        public static DataTemplate CreateHTMLDocumentLink(string itemProperty)
        {
            return GetDataTemplate("HDL." + itemProperty, GetHTMLDocumentLinkTemplate(itemProperty));
        }
        public static DataTemplate CreatePythonScriptLink(string itemProperty)
        {
            return GetDataTemplate("PSL." + itemProperty, GetPythonScriptLinkTemplate(itemProperty));
        }

        public static DataTemplate CreateXamlDocumentLink(string itemProperty)
        {
            return GetDataTemplate("XDL." + itemProperty, GetXamlDoucmentLinkTemplate(itemProperty));
        }

        public static DataTemplate CreatePathLink(string itemProperty)
        {
            return GetDataTemplate("PL." + itemProperty, GetPathLinkTemplate(itemProperty));
        }

        public static DataTemplate CreateWorkflowLink(string itemProperty)
        {
            return GetDataTemplate("WL." + itemProperty, GetWorkflowLinkTemplate(itemProperty));
        }

        public static DataTemplate CreateExpressionLink(string itemProperty)
        {
            return GetDataTemplate("EL." + itemProperty, GetExpressionLinkTemplate(itemProperty));
        }
        public static DataTemplate CreateTouchTextField(string itemProperty)
        {
            return GetDataTemplate("TTF." + itemProperty, GetTouchTextFieldTemplate(itemProperty));
        }
        public static DataTemplate CreateCategorizeButton(string itemProperty)
        {
            return GetDataTemplate("CATB." + itemProperty, GetCategorizeButtonTemplate(itemProperty));
        }
        public static DataTemplate CreateTouchCheckbox(string itemProperty)
        {
            return GetDataTemplate("TCB." + itemProperty, GetTouchCheckboxTemplate(itemProperty));
        }

        /// <summary>
        /// Builds its fragment inline rather than through a private builder;
        /// CreateTouchOK_ActionUserControl repeats the same markup.
        /// </summary>
        public static DataTemplate CreateTouchOK_Action(string itemProperty)
        {
            StringBuilder _sb = new StringBuilder();
            _sb.Append("<gs:RSTouchOK_Action ");
            _sb.Append("ParentItem='{Binding}' PropertyName='" + itemProperty + "' ");
            _sb.Append(" />");

            return GetDataTemplate("TOA." + itemProperty, _sb.ToString());
        }

        public static DataTemplate CreateColorPicker(string itemProperty, bool readOnly = false)
        {
            // readOnly is part of the key, as in "CP.Color.False", so editable and read-only
            // pickers are cached apart.
            return GetDataTemplate("CP." + itemProperty + "." + readOnly, GetColorPickerTemplate(itemProperty, readOnly));
        }
        public static DataTemplate CreateDateTimePicker(string itemProperty, bool readOnly = false)
        {
            // Same keying as the color picker, for example "DTP.Due.True" for a read-only picker.
            return GetDataTemplate("DTP." + itemProperty + "." + readOnly, GetDateTimePickerTemplate(itemProperty, readOnly));
        }
        public static DataTemplate CreateHtmlWebLink(string itemProperty)
        {
            return GetDataTemplate("WebL." + itemProperty, GetHtmlWebLinkTemplate(itemProperty));
        }
       
        public static DataTemplate CreateLabel(string itemProperty)
        {
            // The key is built from the label text itself, so each distinct text gets its own
            // cached template.
            return GetDataTemplate("L." + itemProperty, GetLableTemplate(itemProperty));
        }

        public static DataTemplate CreateGenericProxyItemTextBox(string itemProperty)
        {
            return GetDataTemplate("GPIT." + itemProperty, GetGenericProxyItemTextBoxTemplate(itemProperty));
        }

        internal static DataTemplate CreateCheckbox(string itemProperty, bool readOnly = false, bool isNullable = false)
        {
            // The key holds the property name and both flags, so each variant is cached
            // separately.
            return GetDataTemplate("CB." + itemProperty + "." + readOnly + "." + isNullable, GetCheckboxTemplate(itemProperty, readOnly, isNullable));
        }


//-------------------------------------------------------

        public static UserControl CreateManyReferenceComboBoxUserControl(string itemProperty, string propertyCaption = null)
        {
            // Each UserControl variant builds a new control on every call, with no caching, from
            // the same fragment as its DataTemplate counterpart.
            return CreateUserControl(GetManyReferenceComboBoxTemplate(itemProperty, propertyCaption));
        }
        public static UserControl CreateSingleReferenceComboBoxUserControl(string itemProperty)
        {
            return CreateUserControl(GetSingleReferenceComboBoxTemplate(itemProperty));
        }
        public static UserControl CreateSingleReferenceLinkUserControl(string itemPropertyKey, string itemProperty, bool DisableBrowse, bool DisableCreateNew)
        {
            // The markup depends only on itemProperty and the two flags, with the same OR of the
            // flags as the cached version.
            return CreateUserControl(GetSingleReferenceLinkTemplate(itemProperty, DisableBrowse, DisableCreateNew));
        }
        public static UserControl CreateLocalizedStringUserControl(string itemProperty)
        {
            return CreateUserControl(GetLocalizedStringTemplate(itemProperty));
        }
        public static UserControl CreateHTMLDocumentLinkUserControl(string itemProperty)
        {
            return CreateUserControl(GetHTMLDocumentLinkTemplate(itemProperty));
        }
        public static UserControl CreatePythonScriptLinkUserControl(string itemProperty)
        {
            return CreateUserControl(GetPythonScriptLinkTemplate(itemProperty));
        }

        public static UserControl CreateXamlDocumentLinkUserControl(string itemProperty)
        {
            return CreateUserControl(GetXamlDoucmentLinkTemplate(itemProperty));
        }

        public static UserControl CreatePathLinkUserControl(string itemProperty)
        {
            return CreateUserControl(GetPathLinkTemplate(itemProperty));
        }

        public static UserControl CreateWorkflowLinkUserControl(string itemProperty)
        {
            return CreateUserControl(GetWorkflowLinkTemplate(itemProperty));
        }

        public static UserControl CreateExpressionLinkUserControl(string itemProperty)
        {
            return CreateUserControl(GetExpressionLinkTemplate(itemProperty));
        }
        public static UserControl CreateTouchTextFieldUserControl(string itemProperty)
        {
            return CreateUserControl(GetTouchTextFieldTemplate(itemProperty));
        }
        public static UserControl CreateCategorizeButtonUserControl(string itemProperty)
        {
            return CreateUserControl(GetCategorizeButtonTemplate(itemProperty));
        }
        public static UserControl CreateTouchCheckboxUserControl(string itemProperty)
        {
            return CreateUserControl(GetTouchCheckboxTemplate(itemProperty));
        }

        public static UserControl CreateTouchOK_ActionUserControl(string itemProperty)
        {
            StringBuilder _sb = new StringBuilder();
            _sb.Append("<gs:RSTouchOK_Action ");
            _sb.Append("ParentItem='{Binding}' PropertyName='" + itemProperty + "' ");
            _sb.Append(" />");

            // Same inline markup as CreateTouchOK_Action, wrapped in a UserControl instead of a
            // template.
            return CreateUserControl(_sb.ToString());
        }

        public static UserControl CreateColorPickerUserControl(string itemProperty, bool readOnly = false)
        {
            // Every call parses the color picker markup again, unlike CreateColorPicker, which
            // reuses one cached template per key.
            return CreateUserControl(GetColorPickerTemplate(itemProperty, readOnly));
        }
        public static UserControl CreateDateTimePickerUserControl(string itemProperty, bool readOnly = false)
        {
            return CreateUserControl(GetDateTimePickerTemplate(itemProperty, readOnly));
        }
        public static UserControl CreateHtmlWebLinkUserControl(string itemProperty)
        {
            return CreateUserControl(GetHtmlWebLinkTemplate(itemProperty));
        }
       
        public static UserControl CreateLabelUserControl(string itemProperty)
        {
            // Like CreateLabel, it displays itemProperty as literal text.
            return CreateUserControl(GetLableTemplate(itemProperty));
        }

        public static UserControl CreateGenericProxyItemTextBoxUserControl(string itemProperty)
        {
            // The new control has no DataContext of its own, so ProxyItem binds to whatever
            // context the control inherits where it is placed.
            return CreateUserControl(GetGenericProxyItemTextBoxTemplate(itemProperty));
        }
    }

}
