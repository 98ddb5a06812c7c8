/*
 * Holds form view models, the selected one and a display time for a view to bind to.
 */
using ALNEVIO.RSProduction.Framework.Model;
using System.Collections.ObjectModel;

namespace Module.WPFUI.Framework.UI.ViewModel
{
    public class FormsCollection : PropertyChangedBase
    {
        public FormUI SelectedFormUI { get; set; }

        /// <summary>
        /// Starts empty rather than null.
        /// </summary>
        public ObservableCollection<FormUI> FormsUIs { get; set; } = new ObservableCollection<FormUI>();

        public int FormsDisplayTime { get; set; } = 7;
    }
}
