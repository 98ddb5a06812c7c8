/*
 * Turns quality reports into rows of dynamic objects for a grid, grouped by report name, and lets
 * the view switch which group the grid shows. The constructor builds a column list per name from
 * the report items of every report with that name, then converts each report that has a template
 * of the same name into an ExpandoObject. Each row gets the report's own scalar properties under
 * translated labels, then one entry per column. Items starts with the first group's rows,
 * Alternatives holds every group name, and ChangeGrid refills Items from a chosen name.
 */
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.JALVOLIA.View;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.JALVOLIA.ViewModel
{
    public class QualityReportReportViewModel : ViewModelBase
    {
        private IEnvironment _environment;

        /// <summary>
        /// Maps a report name to its rows; filled only in the constructor, so ChangeGrid sees only
        /// names present at construction.
        /// </summary>
        private Dictionary<string, List<object>> _reportDictionary;

        public QualityReportReportViewModel(IUnityContainer container, IEnvironment environment) : base(container)
        {
            _environment = environment;
            _reportDictionary = new Dictionary<string, List<object>>();
            Items = new List<Object>();
            Alternatives = new List<string>();
            // Throws KeyNotFoundException for a non-null name that is not a key; a null name does
            // nothing.
            ChangeGrid = new RelayCommand<string>(x =>
            {
                if (x != null)
                {
                    Items.Clear();
                    foreach (dynamic item in _reportDictionary[x])
                    {
                        Items.Add(item);
                    }

                    // The grid is reset to null and back because Items is the same plain List,
                    // which raises no change notifications, so reassigning makes the grid read the
                    // new rows.
                    QualityReportReportView view = View as QualityReportReportView;
                    view.grid.ItemsSource = null;
                    view.grid.Rebind();
                    view.grid.ItemsSource = Items;
                    view.grid.Rebind();
                }

            });



            // Columns are the union of item names over all reports with that name, in first-seen
            // order. For example, two reports named A with items [X, Y] and [Y, Z] give columns
            // [X, Y, Z].
            Dictionary<string, List<string>> Columns = new Dictionary<string, List<string>>();


            var allReports = environment.Model.GetItems(RSEntityTypes.RSQualityReport, true);
            var allReportTemplates = environment.Model.GetItems(RSEntityTypes.RSQualityReportTemplate, true);


            foreach (dynamic report in allReports)
            {
               

                if (!Columns.ContainsKey(report.Name))
                {
                    Columns.Add(report.Name, new List<string>());
                }

                foreach (var item in report.ReportItems)
                {
                    if (!Columns[report.Name].Contains(item.Name))
                    {
                        Columns[report.Name].Add(item.Name);
                    }
                }
            }

            foreach (dynamic qualityReport in allReports)
            {
                // A report is matched to a template only by name; reports without one still added
                // columns above but get no row.
                var template = allReportTemplates.FirstOrDefault(x => ((dynamic)x).Name == qualityReport.Name);
                if (template != null)
                {
                    if (!_reportDictionary.ContainsKey(qualityReport.Name))
                    {
                        _reportDictionary.Add(qualityReport.Name, new List<object>());
                    }

                    dynamic expando = new ExpandoObject();
                    // Real properties are added with Add, which throws on a duplicate label. Item
                    // columns are then set through the indexer, so a column whose cleaned name
                    // equals a label replaces that value.
                    AddRealPropertiesToExando(expando, qualityReport);

                    AddPropertiesToExpando(expando, qualityReport, Columns[(string)qualityReport.Name]);

                    _reportDictionary[qualityReport.Name].Add(expando);

                }
            }

            // The initial grid content is the rows of the first key enumerated; with no matching
            // reports, Items and Alternatives stay empty.
            if (_reportDictionary.Count > 0)
            {
                foreach (dynamic item in _reportDictionary[_reportDictionary.Keys.FirstOrDefault()])
                {
                    Items.Add(item);
                }

                foreach (var item in _reportDictionary.Keys)
                {
                    Alternatives.Add(item);
                }
            }
        }

        private void AddRealPropertiesToExando(ExpandoObject expando, dynamic report)
        {
            // These property names are never copied into a row.
            var reportingProperties = new List<string>() { "DueDate", "Aborted", "CreateDate", "StatusColor", "BaseMessage", "SentMessages","StartDate" };

            // DeclaredOnly leaves out properties inherited from base types of the report's runtime
            // type.
            PropertyInfo[] allproperties = report.GetType().GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
            foreach (var property in allproperties)
            {
                // Any value implementing IEnumerable is skipped; a null value passes this test and
                // is kept.
                if (!(property.GetValue(report, null) is System.Collections.IEnumerable))
                {
                    if (!reportingProperties.Contains(property.Name))
                    {
                        string realName = property.Name;
                        // The label comes from a lookup such as LOGBOOK_DUEDATE; if the lookup
                        // returns the tag unchanged, the raw property name is used.
                        var tag = "LOGBOOK_" + realName.ToUpper();
                        var result = _environment.GetLanguageString(tag, true);
                        if (result != tag)
                        {
                            realName = result;
                        }

                        // DateTime values are stored as formatted strings, so the grid sorts them
                        // as text.
                        if (property.GetValue(report, null) is DateTime)
                        {
                            ((IDictionary<String, Object>)expando).Add(realName, ((DateTime)property.GetValue(report, null)).ToString(_environment.GetLanguageString("GENERIC_DATETIME_FORMATSTRING:sv-SE|yyyy-MM-dd HH:mm|en-EN|yyyy-MM-dd HH:mm", true)));
                        }
                        else
                        {
                            ((IDictionary<String, Object>)expando).Add(realName, property.GetValue(report, null));
                        }
                      
                    }                   
                }
                
            }
        }

        private void AddPropertiesToExpando(ExpandoObject expando, dynamic qualityReport, List<string> allProperties)
        {

            foreach (var property in allProperties)
            {
                // Uses the first report item with this name; when the report has none, the column
                // gets an empty string.
                var reportItem = ((IEnumerable<dynamic>)qualityReport.ReportItems).FirstOrDefault(x => x.Name == property);

                AddProperty(property, reportItem, expando);

            }
        }

        /// <summary>
        /// The stored value is an empty string by default, otherwise the item's value as a string.
        /// That string can then become a model item or localized boolean text.
        /// </summary>
        public void AddProperty(dynamic property, dynamic valueProperty, dynamic expando)
        {

            object value = "";

            if (valueProperty != null && valueProperty.Value != null)
            {
                value = valueProperty.Value.ToString();
            }

            Guid id;
            // Any value that parses as a Guid, whatever the column, is replaced by the model item
            // with that id.
            if (Guid.TryParse(value.ToString(), out id))
            {
                value = _environment.Model.GetItem(id);
            }
            else
            {
                // The comparison ignores case, so "True" and "TRUE" both get the localized true
                // text.
                var checkBool = value.ToString().ToLower();
                if (checkBool == "true")
                {
                    value = _environment.GetLanguageString("GENERICPROXYITEM_TRUE:sv-SE|Sant|en-EN|True", true);
                }
                else if (checkBool == "false")
                {
                    value = _environment.GetLanguageString("GENERICPROXYITEM_FALSE:sv-SE|Falskt|en-EN|False", true);
                }
            }


            ((System.Collections.Generic.IDictionary<String, Object>)expando)[RemoveIllegalChars(property)] = value;


        }

        public RelayCommand<string> ChangeGrid { get; set; }
        /// <summary>
        /// The list instance bound to the grid; ChangeGrid clears and refills it rather than
        /// replacing it.
        /// </summary>
        public List<object> Items { get; set; }

        /// <summary>
        /// One entry per report name, in the same order as the dictionary keys.
        /// </summary>
        public List<string> Alternatives { get; set; }

        /// <summary>
        /// Strips characters unusable in a bound column name, e.g. "Temp (C.)" becomes "Temp C".
        /// Two names that collapse to the same key share one expando entry, the later value replacing the earlier.
        /// </summary>
        public string RemoveIllegalChars(string p)
        {
            return new StringBuilder(p).Replace(":", "").Replace("-", "").Replace("/", "").Replace("+", "").Replace("\\", "").Replace("(", "").Replace(")", "").Replace("#", "").Replace(".", "").Replace(",", "").Replace("&", "").ToString();
        }
    }
}
