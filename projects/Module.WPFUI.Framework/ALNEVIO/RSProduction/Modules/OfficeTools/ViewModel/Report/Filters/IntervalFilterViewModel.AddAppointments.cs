/*
 * Builds scheduler data for an interval report filter. A report item tree is walked recursively,
 * and each leaf becomes a resource on the root resource type. For each selected type, the entities
 * found in that leaf's dimension intervals become appointments tied to the leaf and to a matching
 * entity-type resource. The nested resource and appointment classes carry the proxy item behind
 * each scheduler entry, and the appointment derives a coloured category from that item when it is
 * read. A separate action saves the model's first item.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class IntervalFilterViewModel : FilterViewModelBase
    {
        /// <summary>
        /// Scheduler resource for one entity type; IterateReportItemAddAppointments matches it to
        /// entities by Item.ID, so Item must be set on every instance placed in the child resource
        /// type.
        /// </summary>
        public class RSEntityTypeResource : Telerik.Windows.Controls.Resource
        {
            public RSEntityTypeResource() : base() { }
            public RSEntityTypeResource(IRSProxyItem entity, string name) : base(name)
            {
                this.Item = entity;
            }

            public System.Windows.Media.Color Color { get; set; }

            public ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem Item { get; set; }
        }
        public partial class RSIntervalAppointment : Telerik.Windows.Controls.ScheduleView.AppointmentBase
        {
            public RSIntervalAppointment() { }

            public event PropertyChangedEventHandler PropertyChanged;

            DateTime end = RSDateTime.Now;

            Telerik.Windows.Controls.ICategory category;

            /// <summary>
            /// Built lazily from the item's Caption and Color the first time it is read while still
            /// null, then the stored value is returned; when Item is not an IRSProxyItem the getter
            /// yields null even after a category was assigned.
            /// </summary>
            public override Telerik.Windows.Controls.ICategory Category
            {
                get
                {
                    if (this.Item is IRSProxyItem)
                    {
                        if ((category == null) && (TypeHelper.PropertyExists(this.Item, "Color")))
                        {
                            this.category = new Telerik.Windows.Controls.Category(this.Item.Caption, new SolidColorBrush(this.Item.Color));
                        }

                        return category;
                    }

                    return null;
                }
                set
                {
                    this.category = value;
                }
            }
            DateTime _start = RSDateTime.Now.AddHours(-1);

        }

        /// <summary>
        /// Recurses depth first, and only leaves (items without ReportDataItems) produce a resource
        /// and appointments. Inner captions are joined with " &gt; ", while a leaf appends its own
        /// caption after a plain space, so A → B → leaf C gives "A &gt; B C" and a top-level leaf
        /// keeps just its caption.
        /// </summary>
        private void IterateReportItemAddAppointments(Telerik.Windows.Controls.ResourceType root, Telerik.Windows.Controls.ResourceType child, ReportDataItem item, string depthName)
        {
            if (item.ReportDataItems.Count > 0)
            {
                foreach (var subItem in item.ReportDataItems)
                {
                    string sDepthName = "";
                    if (string.IsNullOrEmpty(depthName))
                    {
                        sDepthName = item.GroupCaption;
                    }
                    else
                    {
                        sDepthName = depthName + " > " + item.GroupCaption;
                    }
                    IterateReportItemAddAppointments(root, child, subItem, sDepthName);
                }
            }
            else
            {
                string sDepthName = item.GroupCaption;
                if (!string.IsNullOrEmpty(depthName))
                {
                    sDepthName = depthName + " " + item.GroupCaption;
                }
                RSReportItemResource resource = new RSReportItemResource(item, sDepthName);

                root.Resources.Add(resource);

                IEnumerable<DimensionInterval> intervals = null;
                // The payload is used only when intervalsInPayload is set; if it is null, the
                // item's distinct DimensionIntervals are used instead.
                if (intervalsInPayload)
                {
                    intervals = (IEnumerable<DimensionInterval>)item.Payload;
                }

                if (intervals == null)
                {
                    intervals = item.DimensionIntervals.Distinct();
                }

                foreach (var typeProxy in SelectedTypes)
                {
                    // Entities from all intervals of this type are gathered and then deduplicated,
                    // so an entity spanning several intervals yields a single appointment.
                    List<dynamic> ProxyIntervals = new List<dynamic>();
                    intervals.ToList().ForEach(x => ProxyIntervals.AddRange(x.GetEntities(typeProxy.ID)));
                    ProxyIntervals = ProxyIntervals.Distinct().ToList();

                    foreach (var itemOrProxy in ProxyIntervals)
                    {
                        dynamic entity;

                        // Only entities that expose IntervalStart become appointments; any others
                        // are skipped.
                        if (!((!TypeHelper.PropertyExists(itemOrProxy, "IntervalStart"))))
                        {
                            entity = itemOrProxy;

                            RSIntervalAppointment intervalRes = new RSIntervalAppointment();
                            intervalRes.Item = entity;
                            intervalRes.Resources.Add(resource);

                            // Every resource in child is cast to RSEntityTypeResource, so child
                            // must hold only that type; an entity with no matching type resource
                            // is linked only to the leaf resource.
                            var typeResource = child.Resources.FirstOrDefault(x => ((RSEntityTypeResource)x).Item.ID == entity.EntityTypeID);
                            if (typeResource != null)
                            {
                                intervalRes.Resources.Add(typeResource);
                            }

                            if (TypeHelper.PropertyExists(intervalRes, "Color"))
                            {
                                intervalRes.Category = new Telerik.Windows.Controls.Category(entity.Caption, new SolidColorBrush((Color)entity.Color));
                            }
                            Appointments.Add(intervalRes);

                        }
                    }
                }
            }
        }


        /// <summary>
        /// First throws if GetAllItems returns no items.
        /// </summary>
        void SaveAction()
        {
            env.Model.Save(env.Model.GetAllItems().First());
        }
    }
}
