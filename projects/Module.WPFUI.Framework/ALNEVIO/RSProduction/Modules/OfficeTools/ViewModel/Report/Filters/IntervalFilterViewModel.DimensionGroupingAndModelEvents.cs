/*
 * Builds schedule appointments from dimension intervals and keeps them in step with model events.
 * The grouping method skips intervals whose entity has an IntervalStart property; for the others
 * it finds or creates one resource per connected dimension entity under the given root, then adds
 * an appointment wrapping the interval entity for each. HandleEvent matches an incoming ModelEvent
 * to an appointment by its Item and, on the dispatcher, either removes it from the schedule view
 * or refreshes it.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using ALNEVIO.RSProduction.Utils;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class IntervalFilterViewModel : FilterViewModelBase
    {

        #region Private methods

        private void GroupByDimensionIntervalTypeAddAppointments(Telerik.Windows.Controls.ResourceType root, IEnumerable<DimensionInterval> intervals)
        {
            foreach (var interval in intervals)
            {
                if (!TypeHelper.PropertyExists(interval.IntervalEntity, "IntervalStart"))
                {
                    List<IRSProxyItem> dimTypes = new List<IRSProxyItem>();
                    // Entities from every connected dimension key are gathered into one flat list.
                    interval.ConnectedDimensions.Keys.ToList().ForEach(x =>
                    {
                        dimTypes.AddRange(interval.GetEntities(x));
                    });

                    foreach (var type in dimTypes)
                    {
                        // Resources are matched by reference to the same entity, so a repeated
                        // entity reuses one resource.
                        var resource = root.Resources.FirstOrDefault(x => (x as RSEntityTypeResource).Item == type) as RSEntityTypeResource;
                        if (resource == null)
                        {
                            // A null entity is skipped only when no resource was found for it.
                            if (type == null) continue;
                            resource = new RSEntityTypeResource(type, type.Caption);
                            resource.Color = default(System.Windows.Media.Color);
                            root.Resources.Add(resource);
                        }
                        // The entity is dynamic so that Caption and Color are resolved at run
                        // time.
                        dynamic entity = interval.IntervalEntity;
                        var rule = new RSIntervalAppointment()
                        {
                            Item = entity
                        };

                        rule.Resources.Add(resource);

                        if (TypeHelper.PropertyExists(entity, "Color"))
                            rule.Category = new Telerik.Windows.Controls.Category(entity.Caption, new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)entity.Color));
                        // One appointment is added per dimension entity, so an interval with three
                        // entities yields three appointments.
                        Appointments.Add(rule);
                    }
                }
            }
        }

        private void HandleEvent(object item)
        {
            var evt = item as ModelEvent;

            if (ScheduleView == null)
                return;

            if (this.Appointments != null && evt != null && evt.Item != null)
            {
                var intervalChanged = Appointments.FirstOrDefault(x => x.Item == evt.Item);
                if (intervalChanged != null)
                {
                    // Schedule view changes run through the dispatcher helper.
                    dispatcherHelper.Invoke(() =>
                    {
                        if (item is ItemRemovedEvent)
                        {
                            ScheduleView.Remove(intervalChanged);
                        }
                        else
                        {
                            // Commit runs only if BeginEdit returns true; that edit round
                            // refreshes the appointment.
                            if (ScheduleView.BeginEdit(intervalChanged))
                                ScheduleView.Commit();
                        }
                    });
                }
            }
        }

        #endregion
    }
}
