using System.Collections.Generic;
using System.Collections;
using Telerik.Windows.Controls.DragDrop;

namespace ALNEVIO.RSProduction.Framework.UI.Behaviors
{
    /// <summary>
    /// Drag Drop Parameter
    /// </summary>
    public class DragDropParameter
    {
        /// <summary>
        /// Dragged Item
        /// </summary>
        public object DraggedItem { get; set; }

        /// <summary>
        /// Itesm Source
        /// </summary>
        public IEnumerable ItemsSource { get; set; }

        /// <summary>
        /// Drag Status
        /// </summary>
        public DragStatus DragStatus { get; set; }
    }
}
