/*
 * Writes every property marked with FilterSetting into an XML-like string: one child element per
 * property, named after it, with the declared type's full name in a Type attribute and the value
 * as text encoded by type. The static method does the work, and the instance overload hands it
 * this object's container. A property whose read or formatting throws is logged through ILog and
 * left out, so the others are still written. ParseSettings forwards to its four-argument overload
 * with the same container.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.UI.Model;
using System.Windows.Media.Effects;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.Model;
using Telerik.Windows.Diagrams.Core;
using System.Reflection;
using ALNEVIO.RSProduction.Utils;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Point = System.Windows.Point;
using System.Web;
using RSEnvironment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public abstract partial class FilterViewModelBase : ReportItemViewModelBase, IFilterViewModel
    {
        public static String GetSettingsString(object instance, String rootName, IUnityContainer container = null)
        {
            // With no container given, the one from the current environment is used, and only for
            // logging.
            if (container == null)
                container = RSEnvironment.Current.Container;
            // The markup is built by string concatenation, so rootName and property names go into
            // tag names unescaped.
            String rootString = "<" + rootName + ">";
            foreach (PropertyInfo pi in TypeHelper.GetPropertiesWithAttribute(instance, typeof(FilterSetting), true))
            {
                try
                {
                    var val = TypeHelper.GetProperty(instance, pi.Name);
                    // The Type attribute holds the declared property type, not the runtime type of
                    // the value.
                    String tmpString = "<" + pi.Name + " Type=\"" + pi.PropertyType.FullName + "\">";
                    // A null value leaves an empty element, such as <Name
                    // Type="System.String"></Name>.
                    if (val != null)
                    {
                        if (val is IRSProxyItem)
                            tmpString += val.ID.ToString();
                        else if (val is System.Windows.Media.Color)
                        {
                            System.Windows.Media.Color color = (System.Windows.Media.Color)val;
                            // Channels are written as A;R;G;B bytes, so opaque red becomes
                            // "255;255;0;0".
                            tmpString += color.A + ";" + color.R + ";" + color.G + ";" + color.B;
                        }
                        else if (val is System.Windows.Thickness)
                        {
                            System.Windows.Thickness thickness = (System.Windows.Thickness)val;
                            // The order is Left;Top;Right;Bottom, each formatted with saveCulture
                            // like every number here.
                            tmpString += thickness.Left.ToString(saveCulture) + ";" + thickness.Top.ToString(saveCulture) + ";" + thickness.Right.ToString(saveCulture) + ";" + thickness.Bottom.ToString(saveCulture);
                        }
                        else if (val is CornerRadius)
                        {
                            CornerRadius cornerRadius = (CornerRadius)val;
                            // Corners go clockwise from TopLeft, ending with BottomLeft.
                            tmpString += cornerRadius.TopLeft.ToString(saveCulture) + ";" + cornerRadius.TopRight.ToString(saveCulture) + ";" + cornerRadius.BottomRight.ToString(saveCulture) + ";" + cornerRadius.BottomLeft.ToString(saveCulture);
                        }
                        else if (val is LocalizedText)
                        {
                            LocalizedText localizedText = (LocalizedText)val;
                            // The flag comes before "~", and the text is HTML-encoded so markup
                            // characters in it cannot break the element.
                            tmpString += localizedText.IsLocalized.ToString(saveCulture) + "~" + HttpUtility.HtmlEncode(localizedText.Text);
                        }
                        else if (val is System.Windows.Point)
                        {
                            System.Windows.Point point = (System.Windows.Point)val;
                            tmpString += point.ToString(saveCulture);
                        }
                        else if (val is double)
                        {
                            double number = (double)val;
                            tmpString += number.ToString(saveCulture);
                        }
                        else if (val is List<IRSProxyItem>)
                        {
                            // Each ID is followed by ";", so IDs 3 and 7 give "3;7;", while the
                            // List<int> case below gives "3;7".
                            foreach (var it in val as List<IRSProxyItem>)
                            {
                                tmpString += it.ID.ToString() + ";";
                            }
                        }
                        else if (val is List<int>)
                        {
                            // The type checks are exact, so a list of another type falls through
                            // to ToString below.
                            tmpString += String.Join(";", val as List<int>);
                        }
                        else
                            tmpString += HttpUtility.HtmlEncode(val.ToString());
                    }
                    tmpString += "</" + pi.Name + ">";
                    // The element is only appended once it is complete, so a failure part way
                    // drops the whole property.
                    rootString += tmpString;
                }
                catch (Exception e)
                {
                    try
                    {
                        container.Resolve<ILog>()?.Error("While loading settings for " + pi.Name, e, "FilterViewModelBase::GetSettingsString");
                    }
                    catch
                    {
                        // This runs only if the first logging attempt throws, and it tries again
                        // with a generic message.
                        container.Resolve<ILog>()?.Error("While getting settings string", e, "FilterViewModelBase::GetSettingsString");
                    }
                }
            }
            rootString += "</" + rootName + ">";
            return rootString;

        }
        public String GetSettingsString(object instance, String rootName)
        {
            // Uses this object's own container instead of the environment's.
            return GetSettingsString(instance, rootName, container);
        }
        public void ParseSettings(object instance, String settingsString, bool loadAllBaseSettings = true)
        {
            ParseSettings(instance, settingsString, loadAllBaseSettings, container);
        }
    }
}
