// A group of menus shown on the new tab page and the start page cards: a caption, an icon and a
// colour, the menus under it and the menu it leads to.
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class MenuSection
    {
        public string Name { get; set; }

        public string IconPath { get; set; }

        public object Color { get; set; }

        public string Description { get; set; }

        public object Destination { get; set; }

        /// <summary>The page type (PageType) the destination opens as.</summary>
        public int PageType { get; set; }

        public Dictionary<string, object> Parameters { get; set; } = new Dictionary<string, object>();

        public List<object> Menus { get; } = new List<object>();
    }
}
