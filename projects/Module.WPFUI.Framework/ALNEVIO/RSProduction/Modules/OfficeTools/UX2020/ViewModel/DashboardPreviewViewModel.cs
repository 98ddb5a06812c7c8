/*
 * Describes dashboard preview links and groups them into titled lists.
 * DashboardPreviewLink.CompareTo works as an equality test rather than an ordering: it returns 0
 * only when the tags and every other field match, and 1 otherwise, never a negative value.
 */
using System;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UX2020.ViewModel
{
    public class DashboardPreviewLink : IComparable<DashboardPreviewLink>
    {
        public Guid Menu { get; set; }
        public string Name { get; set; }
        public string Template { get; set; }
        public string CreatedBy { get; set; }
        public string LastVisited { get; set; }
        public RangeObservableCollection<IRSProxyItem> Tags { get; set; } = new RangeObservableCollection<IRSProxyItem>();
        public bool IsEditable { get; set; }
        public bool IsFavorite { get; set; }
        /// <summary>
        /// other must not be null, since its Tags are read at once. Tags match when every tag ID of
        /// other occurs in this link and the counts agree; for example, this {A,B} against other
        /// {A} passes the ID check but fails on count and returns 1.
        /// </summary>
        public int CompareTo(DashboardPreviewLink other)
        {
            HashSet<Guid> otherTagIds = new HashSet<Guid>();
            foreach (var tag in this.Tags)
            {
                otherTagIds.Add(tag.ID);
            }
            foreach (var tag in other.Tags)
            {
                if (!otherTagIds.Contains(tag.ID)) 
                {
                    return 1;
                }
            }
            
            if (this.Menu != other.Menu || this.Name != other.Name
                || this.Template != other.Template || this.CreatedBy != other.CreatedBy
                || this.LastVisited != other.LastVisited || this.Tags.Count != other.Tags.Count
                || this.IsFavorite != other.IsFavorite || this.IsEditable != other.IsEditable)
            {
                return 1;
            }
            return 0;
        }
    }

    public class ScrollBarCategory
    {
        public string Title { get; set; }
        public List<DashboardPreviewLink> PreviewLinks { get; set; } = new List<DashboardPreviewLink>();
    }
}
