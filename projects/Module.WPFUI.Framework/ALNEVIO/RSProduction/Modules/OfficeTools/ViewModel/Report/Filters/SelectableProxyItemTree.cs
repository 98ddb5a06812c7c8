using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    /// <summary>
    /// A proxy item in the station tree the reason filters offer (a station category with its
    /// stations) with its check state: true, false, or null when its children are mixed.
    /// </summary>
    public class SelectableProxyItemTree : PropertyChangedBase
    {
        private bool? _selected = false;

        public IRSProxyItem ProxyItem { get; set; }

        public SelectableProxyItemTree Parent { get; set; }

        public List<SelectableProxyItemTree> Children { get; set; } = new List<SelectableProxyItemTree>();

        public string Name { get { return ProxyItem != null ? ProxyItem.Caption : ""; } }

        public bool? Selected
        {
            get { return _selected; }
            set { SetNonEscalatingSelectState(value); }
        }

        /// <summary>
        /// Sets the state without passing it down to the children; the parent (unless it is the
        /// excluded one or parents are ignored) takes the state its children now have.
        /// </summary>
        public void SetNonEscalatingSelectState(bool? selected, SelectableProxyItemTree excludeParent = null, bool ignoreParents = false)
        {
            _selected = selected;
            NotifyPropertyChanged(() => Selected);
            if (!ignoreParents && Parent != null && Parent != excludeParent)
            {
                var all = Parent.Children;
                bool? state = all.All(x => x.Selected == true) ? true : all.All(x => x.Selected == false) ? false : null;
                Parent.SetNonEscalatingSelectState(state, excludeParent, false);
            }
        }
    }
}
