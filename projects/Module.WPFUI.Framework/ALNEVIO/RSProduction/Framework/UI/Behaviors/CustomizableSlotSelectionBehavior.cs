/*
 * Extends slot selection so that an optional caller-supplied action receives each slot the base
 * behavior selects, which is then returned unchanged.
 */
using System;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace ALNEVIO.RSProduction.Framework.UI.Behaviors
{
    /// <summary>
    /// Customizable Slot Selection Behavior
    /// </summary>
    public class CustomizableSlotSelectionBehavior : SlotSelectionBehavior
    {
        /// <summary>
        /// Slot Selected Action
        /// </summary>
        public Action<object> SlotSelectedAction { get; set; }

        /// <summary>
        /// Get Selection Override
        /// </summary>
        protected override Slot GetSelectionOverride(SlotSelectionState state, Slot currentSlot)
        {
            // The base selection is computed first, so the action sees the final slot; with no
            // action set, behavior matches the base class.
            var result = base.GetSelectionOverride(state, currentSlot);
            if(this.SlotSelectedAction!=null)
            {
                this.SlotSelectedAction(result);
            }
            return result;
        }
    }
}
