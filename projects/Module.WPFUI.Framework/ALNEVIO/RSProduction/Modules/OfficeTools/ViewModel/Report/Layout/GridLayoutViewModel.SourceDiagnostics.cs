/*
 * Recursively totals the data sources in a layout tree and gathers the distinct runtime type names
 * of their applied filters. This node's cell content is counted first, then every cell of every
 * row, then every tab, each of which runs the same collection on itself. The count goes by ref and
 * the name list is shared, so all levels add into one total and one list.
 */
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.View.Report;
using ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Layout;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using System;
using System.Collections.Generic;
using System.Linq;
using Library.DataProxy;
using System.Xml.Serialization;
using System.Windows;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Printing;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Layout
{
    public partial class GridLayoutViewModel : ViewModelBase, ILayout, IPrintObjectContentProvider
    {
        private void CollectSourceDiagnostics(ref int sourceCount, List<string> appliedFilterTypes)
        {
            if (CellContent?.Source != null)
            {
                // Null entries in Source are counted too, because Count() runs before the loop
                // skips them.
                sourceCount += CellContent.Source.Count();
                foreach (var source in CellContent.Source)
                {
                    if (source?.AppliedFilters != null)
                    {
                        foreach (var af in source.AppliedFilters)
                        {
                            var name = af?.GetType().Name;
                            // Null filters give a null name and are skipped. The Contains check
                            // stops duplicates across the whole recursion, and names stay in order
                            // of first appearance.
                            if (!string.IsNullOrEmpty(name) && !appliedFilterTypes.Contains(name))
                            {
                                appliedFilterTypes.Add(name);
                            }
                        }
                    }
                }
            }
            if (Cells != null)
            {
                foreach (var row in Cells)
                {
                    if (row != null)
                    {
                        foreach (var cell in row)
                        {
                            // Null rows and null cells are skipped, not treated as errors.
                            cell?.CollectSourceDiagnostics(ref sourceCount, appliedFilterTypes);
                        }
                    }
                }
            }
            if (Tabs != null)
            {
                foreach (var tab in Tabs)
                {
                    tab?.CollectSourceDiagnostics(ref sourceCount, appliedFilterTypes);
                }
            }
        }
    }
}
