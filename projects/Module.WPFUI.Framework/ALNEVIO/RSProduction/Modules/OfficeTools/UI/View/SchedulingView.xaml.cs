/*
 * Code-behind for a scheduling screen that pairs a main Telerik schedule view with a minimap
 * schedule and a time bar, keeps their visible periods in step, and passes shift edits and
 * deletions to a SchedulingViewModel held in DataContext. Time bar period changes are snapped to
 * whole days and copied to the minimap's start date and visible day count, while main view range
 * changes pick the timeline's tick providers. Several handlers force the schedules to regroup by
 * clearing and re-setting their group-description source, limited to once per half second by a
 * shared timestamp. Two style selectors at the end choose appointment item styles.
 */
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Framework.UI.Model;
using System.Collections;
using Telerik.Windows.Data;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View
{
    public partial class SchedulingView : UserControl, ISchedulingView, IViewWithThumbnail
    {
        private IUnityContainer container;
        /// <summary>
        /// Time of the last forced regroup; starting at MinValue means the first
        /// ScheduleForceRefresh call always passes the half-second check.
        /// </summary>
        private DateTime LastScheduleForceRefresh = DateTime.MinValue;

        public SchedulingView(IUnityContainer container, IEnvironment environment)
        {
            InitializeComponent();
            this.container = container;
            // The minimap's visible day count is seeded once here when the main schedule finishes
            // loading; later changes go through UpdateMinimap.
            this.Schedule.Loaded += Schedule_Loaded;
            this.Schedule.AppointmentDeleted += Schedule_AppointmentDeleted;
            
        }


        /// <summary>
        /// Passes an appointment deleted in the main schedule to the view model's Delete as a
        /// ShiftInstance, but only when both a DataContext and an appointment are present.
        /// </summary>
        private void Schedule_AppointmentDeleted(object sender, AppointmentDeletedEventArgs e)
        {
            if (this.DataContext != null && e != null && e.Appointment != null)
                (this.DataContext as SchedulingViewModel).Delete((ShiftInstance)e.Appointment);
        }


        private void Schedule_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null && this.DataContext is SchedulingViewModel)
            {
                // Times are dropped before subtracting, so a period from 08:00 on one day to 14:00
                // four days later gives 4 visible days, not 4.25.
                MinimapSchedule.ActiveViewDefinition.VisibleDays = (int)TimeBar.VisiblePeriodEnd.Date.Subtract(TimeBar.VisiblePeriodStart.Date).TotalDays;
            }
        }

        /// <summary>
        /// Snaps the time bar period to midnight boundaries, then mirrors it onto the minimap.
        /// </summary>
        private void TimeBar_VisiblePeriodChanged(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            if (TimeBar != null)
            {
                DateTime start, end;
                start = TimeBar.VisiblePeriodStart.Date;
                end = TimeBar.VisiblePeriodEnd.Date;

                // Assigning only when the value differs means that, if these setters raise this
                // event again, the nested call finds whole days and makes no further assignment.
                if (start != TimeBar.VisiblePeriodStart)
                    TimeBar.VisiblePeriodStart = start;

                if (end != TimeBar.VisiblePeriodEnd)
                    TimeBar.VisiblePeriodEnd = end;

                UpdateMinimap();
            }
        }


        private void UpdateMinimap()
        {
            // Whole days between start and end; a period that starts and ends on the same day
            // gives 0, and zero or negative values fall back to 10 days.
            int visibleDays = (int)TimeBar.VisiblePeriodEnd.Date.Subtract(TimeBar.VisiblePeriodStart.Date).TotalDays;
            if (visibleDays <= 0)
                visibleDays = 10;

            // The minimap begins on the same day as the time bar, so both show the same window.
            MinimapSchedule.CurrentDate = TimeBar.VisiblePeriodStart;
            MinimapSchedule.ActiveViewDefinition.VisibleDays = visibleDays;
            
            // Forces an immediate layout pass on both controls so the new period and day count are
            // shown at once.
            TimeBar.UpdateLayout();
            MinimapSchedule.UpdateLayout();
        }

        private void Schedule_VisibleRangeChanged(object sender, EventArgs e)
        {
            // TimeSpan.Days truncates, so a range of 2 days 20 hours counts as 2 and takes the
            // first branch.
            var duration = Schedule.VisibleRange.End.Subtract(Schedule.VisibleRange.Start);

            // Buckets are up to 2, 6, 13 and 29 days, then anything longer; each bucket sets a
            // matching pair of major and minor tick providers.
            if (duration.Days <= 2)
            {
                this.timeLineDefinition.MajorTickLength = new FixedTickProvider(new DateTimeInterval(1, 0, 0, 0));
                this.timeLineDefinition.MinorTickLength = new FixedTickProvider(new DateTimeInterval(15, 0, 0, 0, 0));
            }
            else if (duration.Days <= 6)
            {
                this.timeLineDefinition.MajorTickLength = new FixedTickProvider(new DateTimeInterval(3, 0, 0, 0));
                this.timeLineDefinition.MinorTickLength = new FixedTickProvider(new DateTimeInterval(1, 0, 0, 0));
            }
            else if (duration.Days <= 13)
            {
                this.timeLineDefinition.MajorTickLength = new FixedTickProvider(new DateTimeInterval(12, 0, 0, 0));
                this.timeLineDefinition.MinorTickLength = new FixedTickProvider(new DateTimeInterval(2, 0, 0, 0));
            }
            else if (duration.Days <= 29)
            {
                this.timeLineDefinition.MajorTickLength = new FixedTickProvider(new DateTimeInterval(1, 0, 0));
                this.timeLineDefinition.MinorTickLength = new FixedTickProvider(new DateTimeInterval(1, 0, 0));
            }
            else
            {
                this.timeLineDefinition.MajorTickLength = new FixedTickProvider(new DateTimeInterval(2, 0, 0));
                this.timeLineDefinition.MinorTickLength = new FixedTickProvider(new DateTimeInterval(2, 0, 0));
            }
        }


        private void ChangeSection(Section sec)
        {
            if (this.DataContext == null)
                return;

            // Regroups only on an actual section change, so choosing the current section again
            // costs nothing.
            if ((this.DataContext as SchedulingViewModel).CurrentSection != sec)
            {
                (this.DataContext as SchedulingViewModel).CurrentSection = sec;
                ScheduleForceRefresh();
            }
        }


        private void ScheduleForceRefresh()
        {
            // Throttle: after a refresh at t=0, a call at 300 ms is skipped and one at 600 ms
            // runs; skipped calls leave the timestamp unchanged.
            if (DateTime.Now > LastScheduleForceRefresh.AddMilliseconds(500))
            {
                // Both current sources are read before clearing, because ClearValue drops the
                // local value and these references are what get put back.
                IEnumerable<GroupDescription> existingSchedulerGroupDescription = this.Schedule.GroupDescriptionsSource;
                IEnumerable<GroupDescription> existingMiniScheduleGroupDescription = this.MinimapSchedule.GroupDescriptionsSource;

                // Forces Refresh
                this.Schedule.ClearValue(ScheduleViewBase.GroupDescriptionsSourceProperty);
                this.Schedule.SetValue(ScheduleViewBase.GroupDescriptionsSourceProperty, existingSchedulerGroupDescription);

                // The minimap goes through the same clear and re-set so both views regroup
                // together.
                this.MinimapSchedule.ClearValue(ScheduleViewBase.GroupDescriptionsSourceProperty);
                this.MinimapSchedule.SetValue(ScheduleViewBase.GroupDescriptionsSourceProperty, existingMiniScheduleGroupDescription);


                LastScheduleForceRefresh = DateTime.Now;
            }
        }

        private void Schedule_AppointmentSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void RadDataForm_AutoGeneratingField(object sender, Telerik.Windows.Controls.Data.DataForm.AutoGeneratingFieldEventArgs e)
        {
           
        }

        /// <summary>
        /// After an edit, only the minimap is regrouped, without the throttle, and both the edited
        /// shift and the view model are marked dirty.
        /// </summary>
        private void Schedule_AppointmentEdited(object sender, AppointmentEditedEventArgs e)
        {

            if (this.DataContext == null)
                return;


            IEnumerable<GroupDescription> existingMiniScheduleGroupDescription = this.MinimapSchedule.GroupDescriptionsSource;
            this.MinimapSchedule.ClearValue(ScheduleViewBase.GroupDescriptionsSourceProperty);
            this.MinimapSchedule.SetValue(ScheduleViewBase.GroupDescriptionsSourceProperty, existingMiniScheduleGroupDescription);

            // The chain of checks comes down to "the edited appointment is a ShiftInstance"; other
            // appointments skip the per-shift flag, but the view model below is still marked
            // dirty.
            if(e != null && e.Appointment != null && (e.Appointment as IAppointment) !=null && (e.Appointment as IAppointment) is ShiftInstance)
                (e.Appointment as IAppointment as ShiftInstance).IsDirty = true;

            if (this.DataContext is SchedulingViewModel)
            {
                (this.DataContext as SchedulingViewModel).IsDirty = true;
            }


        }

        #region IViewWithThumbnail Receiver

        /// <summary>
        /// Built lazily on the first Thumbnail read and reused afterwards.
        /// </summary>
        Telerik.Windows.Controls.RadFluidContentControl thumbView;
        public Telerik.Windows.Controls.RadFluidContentControl Thumbnail
        {
            get
            {
                if (thumbView == null)
                {
                    thumbView = new RadFluidContentControl();
                    // The small state shows a thumbnail view resolved from the Unity container;
                    // the large state shows this view itself.
                    thumbView.SmallContent = this.container.Resolve<SchedulingThumbnailView>();
                    thumbView.LargeContent = this;
                    thumbView.State = FluidContentControlState.Small;
                    // Manual mode keeps the control in the Small state set above until code
                    // changes it, instead of switching content by size.
                    thumbView.ContentChangeMode = Telerik.Windows.Controls.ContentChangeMode.Manual;
                    // DataContext is copied once at creation; a DataContext set on this view later
                    // is not reassigned here.
                    thumbView.DataContext = this.DataContext;
                }
                return thumbView;
            }
            // The setter discards its value, so callers cannot replace the lazily built control.
            set {; }
        }

        public string ThumbnailTitle { get; set; }

        #endregion

        /// <summary>
        /// When the selected shift's schedule has moved, the view model recomputes as if its shift
        /// collection had changed, the views regroup, and the flag is cleared so the same move is
        /// not handled twice.
        /// </summary>
        private void ScheduleDateTime_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DataContext != null && this.DataContext is SchedulingViewModel 
                && this.Schedule.SelectedAppointment != null && (this.Schedule.SelectedAppointment as ShiftInstance).Schedule != null
                && (this.Schedule.SelectedAppointment as ShiftInstance).Schedule.ScheduleMoved)
            {
                (this.DataContext as SchedulingViewModel).ShiftInstances_CollectionChanged(null,null);
                ScheduleForceRefresh();
                (this.Schedule.SelectedAppointment as ShiftInstance).Schedule.ScheduleMoved = false;
            }
               
        }

        private void ShiftDateTimeStart_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DataContext != null && this.DataContext is SchedulingViewModel)
            {
                // The sender is read through dynamic so any control with a DataContext can raise
                // this event; only a ShiftInstance context is handled.
                if (((dynamic)sender).DataContext != null && 
                    ((dynamic)sender).DataContext is ShiftInstance)
                {
                    ShiftInstance shift = ((dynamic)sender).DataContext;
                    if (shift.ShiftMoved)
                    {
                        (this.DataContext as SchedulingViewModel).ShiftInstances_CollectionChanged(null, null);
                        ScheduleForceRefresh();
                        // Clearing the flag after handling means later selection changes for the
                        // same shift don't trigger the recompute again.
                        shift.ShiftMoved = false;
                    }
                }
                
            }
        }

        private void RadTreeView_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }



    /// <summary>
    /// Minimap selector: returns DefaultStyle for every item, whatever its type or the active view,
    /// and returns null while DefaultStyle is unset.
    /// </summary>
    public class SchedulingViewMiniStyleSelector : OrientedAppointmentItemStyleSelector
    {
        Style defaultStyle;
        public Style DefaultStyle
        {
            get { return defaultStyle; }
            set { defaultStyle = value; }
        }

        public override System.Windows.Style SelectStyle(object item, System.Windows.DependencyObject container, Telerik.Windows.Controls.ViewDefinitionBase activeViewDefinition)
        {
            return DefaultStyle;
        }
    }


    /// <summary>
    /// Main view selector: IAppointment items get AppointmentStyle, and any other item falls back
    /// to the base class's choice.
    /// </summary>
    public class SchedulingViewStyleSelector : OrientedAppointmentItemStyleSelector
    {
        Style appointmentStyle;
        public Style AppointmentStyle
        {
            get { return appointmentStyle; }
            set { appointmentStyle = value; }
        }

        public override System.Windows.Style SelectStyle(object item, System.Windows.DependencyObject container, Telerik.Windows.Controls.ViewDefinitionBase activeViewDefinition)
        {
            if (!(item is IAppointment))
                return base.SelectStyle(item, container, activeViewDefinition);

            return AppointmentStyle;
        }
    }
}
