/*
 * Rebuilds the dashboard's filtered link list on a background task once loading has finished. Each
 * preview link is matched against the filter text, the favorites flag and the selected tags. The
 * result is then merged into the bound collection on the UI dispatcher, keeping items that still
 * match instead of clearing the list.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.UX2020.View;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UX2020.ViewModel
{
    public abstract partial class BaseDashboardViewModel : ViewModelBase
    {
        private void UpdateFilteredLinks()
        {
            Task.Run(() =>
            {
                // Holds a thread-pool thread, polling every 100 ms until loaded is true.
                do
                    System.Threading.Thread.Sleep(100);
                while (!loaded);
                // Text matching is a case-insensitive substring test on Name, Template, CreatedBy
                // or LastVisited. With tags, a link tagged a,b passes selection a but not a,c.
                // ToDictionary throws if two matches share a Menu.
                var filteredItems = (from dynamic link in AllPreviewLinks.Values
                                     where (link.Name.ToLower().Contains(FilterString.ToLower())
                                     || (!String.IsNullOrEmpty(link.Template) && link.Template.ToLower().Contains(FilterString.ToLower()))
                                     || (link.CreatedBy != null && !String.IsNullOrEmpty(link.CreatedBy.ToString()) && link.CreatedBy.ToString().ToLower().Contains(FilterString.ToLower()))
                                     || (link.LastVisited != null && !String.IsNullOrEmpty(link.LastVisited.ToString()) && link.LastVisited.ToString().ToLower().Contains(FilterString.ToLower())))
                                     && (!FilterByFavorites || FilterByFavorites && link.IsFavorite)
                                     && (SelectedTags.Count == 0 || SelectedTags.All(currentElement => link.Tags.Contains(currentElement)))
                                     select link).Cast<DashboardPreviewLink>().ToDictionary(x => x.Menu);

                // Stays true for the whole UI update and is reset only after UpdateScrollBar runs.
                SaveVerticalOffset = true;
                container.Resolve<IDispatcherHelper>().Invoke(() =>
                {
                    // Iterates over a copy because items are removed from the collection inside
                    // the loop.
                    foreach (var item in FilteredMenuItems.ToList())
                    {
                        // A kept item is removed from filteredItems so that it is not added a
                        // second time.
                        if (!filteredItems.ContainsKey(item.Menu) || item.CompareTo(filteredItems[item.Menu]) > 0)
                            FilteredMenuItems.Remove(item);
                        else
                            filteredItems.Remove(item.Menu);
                    }
                    if (filteredItems.Count > 0)
                    {
                        // The remaining entries are new matches, and they are appended at the end.
                        FilteredMenuItems.AddRange(filteredItems.Values);
                    }
                    UpdateScrollBar();
                    SaveVerticalOffset = false;
                });
            });
        }
    }
}
