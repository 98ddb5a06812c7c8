/*
 * Reads an XML settings string and copies its values onto the properties of an object that carry
 * the FilterSetting attribute. For each such property, ParseSettings finds the child element with
 * the same name and resolves a type from that element's first attribute. It then converts the
 * element's text into that type and assigns it through SetProperty. Any conversion that fails
 * leaves the property unchanged. Failures are logged as warnings instead of being thrown, and the
 * time each call takes is added to the shared static totalParseSeconds field.
 */
using DataRepositoryShared;
using GalaSoft.MvvmLight.CommandWpf;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using ALNEVIO.RSProduction.Utils;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public abstract partial class FilterViewModelBase : ReportItemViewModelBase, IFilterViewModel
    {
        /// <summary>
        /// Callers can pass loadAllBaseSettings as false to reload only the non-base settings and
        /// leave the properties flagged IsBaseSetting as they are.
        /// </summary>
        public static void ParseSettings(object instance, string settingsString, bool loadAllBaseSettings = true, IUnityContainer container = null)
        {
            try
            {
                // In this method the container is used only to resolve ILog for the warnings, so a
                // null argument falls back to the environment's container.
                if (container == null)
                {
                    container = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Container;
                }
                // Malformed XML throws here and goes to the outer catch, so no property is set at
                // all.
                XElement element = XElement.Parse(settingsString);
                List<System.Reflection.PropertyInfo> filterProperties = instance.GetPropertiesWithAttribute(typeof(FilterSetting), true).ToList();
                Task[] tasks = new Task[filterProperties.Count];
                // The start time is wall-clock time from DateTime.Now, and it is used only for the
                // duration added to totalParseSeconds.
                DateTime now = DateTime.Now;

                foreach (System.Reflection.PropertyInfo prop in filterProperties)
                {
                    // The attribute lookup below matches the exact FilterSetting type, not
                    // subclasses of it.
                    if (!loadAllBaseSettings)
                    {
                        // Check if this is a base setting.
                        FilterSetting setting = (prop.GetCustomAttributes(false).FirstOrDefault(x => x.GetType() == typeof(FilterSetting)) as FilterSetting);
                        if (setting.IsBaseSetting)
                        {
                            continue;
                        }
                    }
                    // Errors inside this try are caught for one property at a time, so a bad value
                    // is logged and the loop moves on to the next property.
                    try
                    {
                        // The element name must match the property name exactly; a property with
                        // no matching element is left untouched.
                        dynamic settingNode = element.Nodes().FirstOrDefault(x => ((dynamic)x).Name == prop.Name);
                        if (settingNode != null)
                        {
                            // A value that stays null means nothing could be parsed, and the
                            // property keeps its current value.
                            object propertyValue = null;

                            // The first attribute's value is treated as a type name for
                            // typeResolver, so the attribute order in the XML matters.
                            dynamic type = typeResolver.Resolve(settingNode.FirstAttribute.Value.ToString());
                            if (type == typeof(bool))
                            {
                                bool val = false;
                                if (bool.TryParse(settingNode.Value.ToString(), out val))
                                {
                                    propertyValue = val;
                                }
                            }
                            else if (type == typeof(RSPythonString) || prop.PropertyType == typeof(RSPythonString))
                            {
                                propertyValue = new RSPythonString { Value = HttpUtility.HtmlDecode(settingNode.Value.ToString()) };
                            }
                            else if (type == typeof(RSXAMLString) || prop.PropertyType == typeof(RSXAMLString))
                            {
                                propertyValue = new RSXAMLString { Value = HttpUtility.HtmlDecode(settingNode.Value.ToString()) };
                            }
                            else if (type == typeof(Color) && prop.PropertyType == typeof(Color))
                            {
                                // Empty entries are dropped, so "255;;255;0;0" still counts as
                                // four parts, while three or five parts leave the value null.
                                string[] data = ((string)settingNode.Value.ToString()).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                                byte a, r, g, b;
                                if (data.Count() == 4 && byte.TryParse(data[0], out a) && byte.TryParse(data[1], out r) && byte.TryParse(data[2], out g) && byte.TryParse(data[3], out b))
                                {
                                    propertyValue = new Color { A = a, R = r, G = g, B = b };
                                }
                            }
                            else if (type == typeof(Point))
                            {
                                string[] data = ((string)settingNode.Value.ToString()).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                                double x, y;
                                // Coordinates are parsed with saveCulture and NumberStyles.Any, so
                                // the decimal separator follows that culture and not the user's
                                // culture.
                                if (data.Count() == 2 && double.TryParse(data[0], System.Globalization.NumberStyles.Any, saveCulture, out x) && double.TryParse(data[1], System.Globalization.NumberStyles.Any, saveCulture, out y))
                                {
                                    propertyValue = new Point(x, y);
                                }

                            }
                            else if (type == typeof(Thickness))
                            {
                                string[] data = ((string)settingNode.Value.ToString()).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                                double l, t, r, b;
                                // The order is left;top;right;bottom, so "0;10;20;30" gives
                                // Thickness(0, 10, 20, 30).
                                if (data.Count() == 4 && double.TryParse(data[0], System.Globalization.NumberStyles.Any, saveCulture, out l) && double.TryParse(data[1], System.Globalization.NumberStyles.Any, saveCulture, out t) && double.TryParse(data[2], System.Globalization.NumberStyles.Any, saveCulture, out r) && double.TryParse(data[3], System.Globalization.NumberStyles.Any, saveCulture, out b))
                                {
                                    propertyValue = new Thickness(l, t, r, b);
                                }

                            }
                            else if (type == typeof(CornerRadius))
                            {
                                string[] data = ((string)settingNode.Value.ToString()).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                                double tl, tr, br, bl;
                                // The order is topLeft;topRight;bottomRight;bottomLeft, and all
                                // four parts must parse.
                                if (data.Count() == 4 && double.TryParse(data[0], System.Globalization.NumberStyles.Any, saveCulture, out tl) && double.TryParse(data[1], System.Globalization.NumberStyles.Any, saveCulture, out tr) && double.TryParse(data[2], System.Globalization.NumberStyles.Any, saveCulture, out br) && double.TryParse(data[3], System.Globalization.NumberStyles.Any, saveCulture, out bl))
                                {
                                    propertyValue = new CornerRadius(tl, tr, br, bl);
                                }

                            }
                            else if (type == typeof(int))
                            {
                                int val = 0;
                                // Unlike the double branch, int parsing uses the current culture's
                                // default rules.
                                if (int.TryParse(settingNode.Value.ToString(), out val))
                                {
                                    propertyValue = val;
                                }
                            }
                            else if (type == typeof(double))
                            {
                                double val = 0;
                                if (double.TryParse(settingNode.Value.ToString(), System.Globalization.NumberStyles.Any, saveCulture, out val))
                                {
                                    propertyValue = val;
                                }
                            }
                            else if (type == typeof(Guid))
                            {
                                Guid val = Guid.Empty;
                                if (Guid.TryParse(settingNode.Value.ToString(), out val))
                                {
                                    propertyValue = val;
                                }
                            }
                            else if (type == typeof(object) || type == typeof(IRSProxyItem))
                            {
                                // Parse the proxy item.
                                Guid modelGuidId = Guid.Empty;
                                // Text that parses as a Guid is looked up through model.GetItem,
                                // and an unknown id leaves the property unchanged.
                                if (Guid.TryParse(settingNode.Value.ToString(), out modelGuidId))
                                {
                                    IRSProxyItem item = model.GetItem(Guid.Empty, modelGuidId, false);
                                    if (item != null)
                                    {
                                        propertyValue = item;
                                    }
                                }
                                else
                                {
                                    // Text that is not a Guid is kept as a string, and a failure
                                    // while reading child nodes falls back to the plain text.
                                    try
                                    {
                                        if (settingNode.FirstNode != null)
                                        {
                                            propertyValue = HttpUtility.HtmlDecode(settingNode.FirstNode.ToString());
                                        }

                                        propertyValue = settingNode.Value.ToString();
                                    }
                                    catch
                                    {
                                        propertyValue = settingNode.Value.ToString();
                                    }
                                }
                            }
                            else if (type == typeof(LocalizedText))
                            {
                                // The text is read as "flag~text"; for example "true~Hello" gives
                                // IsLocalized true and Text "Hello".
                                LocalizedText evt = new LocalizedText { Text = settingNode.Value.ToString() };
                                string[] splitter = ((string)settingNode.Value.ToString()).Split(new string[] { "~" }, StringSplitOptions.RemoveEmptyEntries);
                                // With no "~", or with an empty side such as "~Hello", only one
                                // part remains, so Text keeps the whole value; a flag that does
                                // not parse gives false, and any text after a second "~" is
                                // dropped.
                                if (splitter.Count() > 1)
                                {
                                    bool isLocalized = false;
                                    bool.TryParse(splitter[0], out isLocalized);
                                    evt.IsLocalized = isLocalized;
                                    evt.Text = splitter[1];
                                }
                                propertyValue = evt;
                            }
                            else if (type == typeof(List<IRSProxyItem>))
                            {
                                // The value is a semicolon-separated list of Guids; ids that fail
                                // to parse or that GetItem does not resolve are skipped.
                                string[] guids = settingNode.Value.ToString().Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                                List<IRSProxyItem> items = new List<IRSProxyItem>();
                                if (guids.Count() > 0)
                                {
                                    foreach (string guid in guids)
                                    {
                                        Guid guid_Id = Guid.Empty;
                                        if (Guid.TryParse(guid, out guid_Id))
                                        {
                                            IRSProxyItem item = model.GetItem(guid_Id);
                                            if (item != null)
                                            {
                                                items.Add(item);
                                            }
                                        }
                                    }
                                }
                                // An empty list is still assigned, because the non-empty ToString
                                // check below sees the list's type name and not its contents.
                                propertyValue = items;
                            }
                            else if (type == typeof(List<int>))
                            {
                                List<int> integers = new List<int>();
                                // Empty pieces from ";;" fail TryParse and are dropped, so
                                // "1;x;;3" gives [1, 3].
                                foreach (string input in ((string)settingNode.Value.ToString()).Split(';'))
                                {
                                    int value;
                                    if (int.TryParse(input, out value))
                                    {
                                        integers.Add(value);
                                    }
                                }
                                propertyValue = integers;
                            }
                            else if (prop.PropertyType == typeof(LocalizedText))
                            {
                                LocalizedText evt = new LocalizedText { Text = settingNode.Value.ToString() };
                                evt.IsLocalized = false;
                                propertyValue = evt;
                            }
                            else
                            {
                                // A child node is serialized as XML, which escapes entities again.
                                // HtmlDecode turns "a &amp; b" back into "a & b". An element with
                                // no children has an empty Value, which is skipped below.
                                if (settingNode.FirstNode != null)
                                {
                                    propertyValue = HttpUtility.HtmlDecode(settingNode.FirstNode.ToString());
                                }
                                else
                                {
                                    propertyValue = settingNode.Value.ToString();
                                }
                            }
                            // A value is set only when its ToString is non-empty; false gives
                            // "False" and Guid.Empty gives zeros, so both are still assigned,
                            // while an empty string is skipped.
                            if (propertyValue != null && string.IsNullOrEmpty(propertyValue.ToString()) == false)
                                instance.SetProperty(prop.Name, propertyValue);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The warning is logged and the exception is swallowed, so properties
                        // handled before and after this one are unaffected.
                        container.Resolve<ILog>().Warning("Failed property setting attribute", ex, "ParseSettings");
                    }
                }
                TimeSpan duration = DateTime.Now - now;
                // Elapsed seconds add up across calls in the static totalParseSeconds field.
                totalParseSeconds += duration.TotalSeconds;
            }
            catch (Exception ex)
            {
                // This catch covers failures outside the per-property loop, such as XML parsing or
                // the property lookup; the duration is then not added to the total.
                container.Resolve<ILog>().Warning("Failed filter setting parsing", ex, "ParseSettings");
            }
        }
    }
}
