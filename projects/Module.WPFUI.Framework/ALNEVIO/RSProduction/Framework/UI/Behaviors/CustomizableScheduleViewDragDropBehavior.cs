using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls.ScheduleView;
using Library.GUIControls.Model;
using Telerik.Windows.DragDrop.Behaviors;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Telerik.Windows.Controls;
using DragDropState = Telerik.Windows.Controls.DragDropState;

namespace ALNEVIO.RSProduction.Framework.UI.Behaviors
{
    /// <summary>
    /// CustomizableScheduleViewDragDropBehavior
    /// </summary>
    public class CustomizableScheduleViewDragDropBehavior : ScheduleViewDragDropBehavior
    {
        /// <summary>
        /// CanDrop
        /// </summary>
        public Func<object, bool> CanDropFunction { get; set; }

        /// <summary>
        /// CanDrop
        /// </summary>
        /// <copydocfrom cref="ScheduleViewDragDropBehavior.CanDrop(DragDropState)" />
        public override bool CanDrop(DragDropState state)
        {
            // A set CanDropFunction replaces every built-in check, including the shift-row refusal
            // below, and receives the whole DragDropState.
            if (this.CanDropFunction != null)
                return this.CanDropFunction(state);
            if(state != null )
            {
                // Only the first destination slot is inspected; a drop spanning several slots is
                // judged by that one alone.
                Slot destinationSlot = state.DestinationSlots.FirstOrDefault();
                IOccurrence draggedItem = state.DraggedAppointments.FirstOrDefault();
                if(destinationSlot != null)
                {
                    // Exact type match only, so subclasses of RSScheduleViewResource are not
                    // checked; the Key lookup is dynamic and throws at run time if the resource
                    // has no Key member.
                    if (destinationSlot.Resources.Any(x => x.GetType() == typeof(RSScheduleViewResource) && (x as dynamic).Key == "shift"))
                        return false;
                }
            }
            
            // A null state is accepted; a slot with no shift resource is judged by the base rules.
            return state == null || base.CanDrop(state);
        }

        /// <summary>
        /// CanResize
        /// </summary>
        public Func<object, bool> CanResizeFunction { get; set; }

        /// <summary>
        /// CanResize
        /// </summary>
        /// <copydocfrom cref="ScheduleViewDragDropBehavior.CanResize(DragDropState)" />
        public override bool CanResize(DragDropState state)
        {
            // The delegate fully replaces the base rule; base.CanResize is not also consulted.
            if (this.CanResizeFunction != null)
            {
                return this.CanResizeFunction(state);
            }
            return base.CanResize(state);
        }

        /// <summary>
        /// CanStartDrag
        /// </summary>
        public Func<object, bool> CanStartDragFunction { get; set; }

        /// <summary>
        /// CanStartDrag
        /// </summary>
        /// <copydocfrom cref="ScheduleViewDragDropBehavior.CanStartDrag(DragDropState)" />
        public override bool CanStartDrag(DragDropState state)
        {
            // When set, the delegate alone decides; the base check is skipped.
            if (this.CanStartDragFunction != null)
            {
                return this.CanStartDragFunction(state);
            }
            return base.CanStartDrag(state);
        }

        /// <summary>
        /// CanStartResize
        /// </summary>
        public Func<object, bool> CanStartResizeFunction { get; set; }

        /// <summary>
        /// CanStartResize
        /// </summary>
        /// <copydocfrom cref="ScheduleViewDragDropBehavior.CanStartResize(DragDropState)" />
        public override bool CanStartResize(DragDropState state)
        {
            // When set, the delegate alone decides; the base check is skipped.
            if (this.CanStartResizeFunction != null)
            {
                return this.CanStartResizeFunction(state);
            }
            return base.CanStartResize(state);
        }

        /// <summary>
        /// This method is executed before drag is started to provide the possibility to customize the drag source objects.
        /// </summary>
        public Func<object, object> CoerceDraggedItemsFunction { get; set; }

        /// <summary>
        /// This method is executed before drag is started to provide the possibility to customize the drag source objects.
        /// </summary>
        /// <copydocfrom cref="ScheduleViewDragDropBehavior.CoerceDraggedItems(DragDropState)" />
        public override IEnumerable<IOccurrence> CoerceDraggedItems(DragDropState state)
        {
            if (this.CoerceDraggedItemsFunction != null)
            {
                // A delegate result that is not an IEnumerable<IOccurrence> becomes null rather
                // than raising a cast error.
                return this.CoerceDraggedItemsFunction(state) as IEnumerable<IOccurrence>;
            }
            return base.CoerceDraggedItems(state);
        }

        /// <summary>
        /// This method is called when SchedulerView is the target of the drag drop operation.
        /// </summary>
        public Func<object, object> ConvertDraggedDataFunction { get; set; }

        /// <summary>
        /// This method is called when SchedulerView is the target of the drag drop operation.
        /// </summary>
        /// <copydocfrom cref="ScheduleViewDragDropBehavior.ConvertDraggedData(object)" />
        public override IEnumerable<IOccurrence> ConvertDraggedData(object data)
        {
            // A set delegate alone decides the conversion; otherwise the custom conversion below runs.
            if (this.ConvertDraggedDataFunction != null)
                return this.ConvertDraggedDataFunction(data) as IEnumerable<IOccurrence>;
            if (this.ConvertDraggedDataFunction == null)
            {
                // The object format is tried first, so IRSProxyItem data that also answers to
                // object never reaches the second branch.
                if (DataObjectHelper.GetDataPresent(data, typeof(object), false))
                {
                    IEnumerable items = DataObjectHelper.GetData(data, typeof(object), true) as IEnumerable;
                    if (items != null)
                    {
                        // The query is deferred; appointments are created each time the result is
                        // enumerated, and an item without a Caption member fails at run time
                        // through dynamic.
                        var occurrences = from item in items.Cast<object>()
                                          select new RSPlanningOperationAppointment() { Subject = (item as dynamic).Caption, ConvertItem = item };
                        // Each appointment keeps the source row in ConvertItem so the drop handler
                        // can reach it.
                        return occurrences;
                    }
                }
                else if (DataObjectHelper.GetDataPresent(data, typeof(IRSProxyItem), false))
                {
                    IEnumerable items = DataObjectHelper.GetData(data, typeof(IRSProxyItem), true) as IEnumerable;
                    if (items != null)
                    {
                        var occurrences = from item in items.Cast<object>()
                                          select new RSPlanningOperationAppointment() { Subject = (item as dynamic).Caption, ConvertItem = item };
                        return occurrences;
                    }
                }
            }
            // Reached when the data matches neither format or is not an IEnumerable.
            return base.ConvertDraggedData(data);
        }

        /// <summary>
        /// This method is callback of DragDropCanceled event of Drag&Drop operation.
        /// </summary>
        public Action<object> DragDropCanceledAction { get; set; }

        /// <summary>
        /// Indicate whether to execute base implementation
        /// </summary>
        public bool ExecuteBaseDragDropCanceled = true;

        /// <summary>
        /// This method is callback of DragDropCanceled event of Drag & Drop operation.
        /// </summary>
        /// <copydocfrom cref="ScheduleViewResizeBehavior.DragDropCanceled(DragDropState)" />
        public override void DragDropCanceled(DragDropState state)
        {           
            // The custom action runs before the base handling, so it sees the state before the
            // base reacts.
            if(this.DragDropCanceledAction!=null)
            {
                this.DragDropCanceledAction(state);
            }

            // Set ExecuteBaseDragDropCanceled to false to suppress the default cancel handling
            // entirely.
            if (this.ExecuteBaseDragDropCanceled)
                base.DragDropCanceled(state);
        }

        /// <summary>
        /// This method is callback of DragDropCompleted event of Drag&Drop operation.
        /// </summary>
        public Action<object> DragDropCompletedAction { get; set; }

        /// <summary>
        /// Indicate whether to execute base implementation
        /// </summary>
        public bool ExecuteBaseDragDropCompleted = true;

        /// <summary>
        /// This method is callback of DragDropCompleted event of Drag & Drop operation.
        /// </summary>
        /// <copydocfrom cref="ScheduleViewResizeBehavior.DragDropCompleted(DragDropState)" />
        public override void DragDropCompleted(DragDropState state)
        {
            // Runs before the base completion logic.
            if (this.DragDropCompletedAction != null)
            {
                this.DragDropCompletedAction(state);
            }

            // Setting ExecuteBaseDragDropCompleted to false leaves completion entirely to the
            // action.
            if (this.ExecuteBaseDragDropCompleted)
                base.DragDropCompleted(state);
        }

        /// <summary>
        /// This method is callback of Drop event of Drag&Drop operation.
        /// </summary>
        public Action<object> DropAction { get; set; }

        /// <summary>
        /// Indicate whether to execute base implementation
        /// </summary>
        public bool ExecuteBaseDrop = true;

        /// <summary>
        /// This method is callback of Drop event of Drag & Drop operation.
        /// </summary>
        /// <copydocfrom cref="ScheduleViewDragDropBehavior.Drop(DragDropState)" />
        public override void Drop(DragDropState state)
        {
            // Runs before the base drop, so the appointments have not yet been placed by the base
            // when the action sees them.
            if (this.DropAction != null)
            {
                this.DropAction(state);
            }
            // With ExecuteBaseDrop false the action must place the appointments itself or the drop
            // has no effect.
            if (this.ExecuteBaseDrop)
                base.Drop(state);
        }

        /// <summary>
        /// Common callback for ResizeCompleted, ResizeDelta and ResizeStarted events
        /// </summary>
        public Action<object> ResizeAction { get; set; }

        /// <summary>
        /// Indicate whether to execute base implementation
        /// </summary>
        public bool ExecuteBaseResize = true;

        /// <summary>
        /// Common callback for ResizeCompleted, ResizeDelta and ResizeStarted events
        /// </summary>
        /// <copydocfrom cref="ScheduleViewResizeBehavior.Resize(DragDropState)" />
        public override void Resize(DragDropState state)
        {
            // Called for start, delta and completion alike, so the action must distinguish them
            // from the state.
            if (this.ResizeAction != null)
            {
                this.ResizeAction(state);
            }
            // Skipping the base leaves the appointment's times unchanged by the resize.
            if (this.ExecuteBaseResize)
                base.Resize(state);
        }

        /// <summary>
        /// This callback is executed when resize operation is cancelled.
        /// </summary>
        public Action<object> ResizeCanceledAction { get; set; }

        /// <summary>
        /// Indicate whether to execute base implementation
        /// </summary>
        public bool ExecuteBaseResizeCanceled = true;

        /// <summary>
        /// This method is called when Cancel method is invoked. Default implementation does nothing.
        /// When override this method you can execute specific code when customized resize is cancelled.
        /// </summary>
        /// <copydocfrom cref="ScheduleViewResizeBehavior.ResizeCanceled(DragDropState)" />
        public override void ResizeCanceled(DragDropState state)
        {
            // Runs before the base cancel handling.
            if (this.ResizeCanceledAction != null)
            {
                this.ResizeCanceledAction(state);
            }
            if (this.ExecuteBaseResizeCanceled)
                base.ResizeCanceled(state);
        }
    }
}
