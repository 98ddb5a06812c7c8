/*
 * Lets items be dragged out of a list box while the list itself stays unchanged.
 */
using System.Collections.Generic;
using Telerik.Windows.DragDrop.Behaviors;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View 
{
    public class ListBoxReadonlyBehavior : ListBoxDragDropBehavior
    {
        /// <summary>
        /// Skipping the base completion step keeps the source list untouched.
        /// </summary>
        public override void DragDropCompleted(DragDropState state)
        {
            return;
        }

        protected override IEnumerable<object> CopyDraggedItems(DragDropState state)
        {
            return base.CopyDraggedItems(state);
        }
    }
}
