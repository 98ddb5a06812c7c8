/*
 * Rebuilds the dashboard's two scroll-bar categories, recently visited and most visited, from the
 * current user's history entries of the last 30 days. Each list is padded with other preview links
 * up to five. The method then selects the category at scrollBarIndex and raises a change
 * notification so bound views refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UX2020.ViewModel
{
    public abstract partial class BaseDashboardViewModel : ViewModelBase
    {
        #region Additional Functionality
        #region Support methods
        private void UpdateScrollBar()
        {
            ScrollBarCategories.Clear();

            int numberToTake = 5;

            dynamic history = environment.CurrentUser.History;

            // These queries are deferred, so this filter runs again each time mostRecent or
            // mostVisited is enumerated inside the Where calls below.
            var sortedWithTimestamp =
                (history as IEnumerable<dynamic>).Where(x => x.Menu != null && AllPreviewLinks.ContainsKey(x.Menu.ID) && x.TimeStamp > RSDateTime.Now.AddDays(-30)).OrderByDescending(x => x.TimeStamp);

            var mostRecent = sortedWithTimestamp.Select(x => x.Menu).Distinct().Take(numberToTake);

            // OrderByDescending is stable, so menus with equal visit counts keep their
            // newest-first order.
            var mostVisited = sortedWithTimestamp.GroupBy(x => x.Menu).OrderByDescending(x => x.Count()).Select(x => x.Key).Take(numberToTake);

            List<DashboardPreviewLink> recentPreviewLinks = AllPreviewLinks.Values.Where(x => mostRecent.Contains(AllMenuItems[x.Menu])).OrderByDescending(x => x.LastVisited).ToList();
            // Pads with links not yet listed until there are five; for example, three recent links
            // get two more, and five get none.
            recentPreviewLinks.AddRange(AllPreviewLinks.Values.Where(x => !recentPreviewLinks.Contains(x)).Take(numberToTake - recentPreviewLinks.Count()));

            ScrollBarCategories.Add(new ScrollBarCategory { Title = environment.GetLanguageString("RECENTLY_VISITED", true), PreviewLinks = recentPreviewLinks });

            List<DashboardPreviewLink> mostVisitedPreviewLinks = AllPreviewLinks.Values.Where(x => mostVisited.Contains(AllMenuItems[x.Menu])).ToList();
            mostVisitedPreviewLinks.AddRange(AllPreviewLinks.Values.Where(x => !mostVisitedPreviewLinks.Contains(x)).Take(numberToTake - mostVisitedPreviewLinks.Count()));

            ScrollBarCategories.Add(new ScrollBarCategory { Title = environment.GetLanguageString("MOST_VISITED", true), PreviewLinks = mostVisitedPreviewLinks });

            // Only indexes 0 and 1 exist here.
            ScrollBarCategory = ScrollBarCategories[scrollBarIndex];
            NotifyPropertyChanged(nameof(ScrollBarCategory));
        }
        #endregion
        #endregion
    }
}
