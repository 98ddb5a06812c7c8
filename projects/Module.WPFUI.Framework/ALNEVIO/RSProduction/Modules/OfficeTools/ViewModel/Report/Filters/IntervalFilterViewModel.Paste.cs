/*
 * Pastes the copied schedule items into the timeline slot the user selected, creating new entities
 * rather than moving the originals. The earliest copied item, cut back to its whole hour, is
 * aligned with the slot start, and every item is shifted by that same offset so their spacing is
 * kept. Each copy takes a type chosen from the selected types, gets the source's plain field
 * values, and is bound to the group entity of the slot's report row. All copies are saved in one
 * call, and then the timeline is redrawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GalaSoft.MvvmLight.Command;
using Telerik.Windows.Controls.ScheduleView;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Utils;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class IntervalFilterViewModel : FilterViewModelBase
    {
        private void PasteAction(object sender)
        {
            DateTime intervalStart = ((DateSpan)SelectedSlot).Start;

            // Only the earliest copied item sets the offset; the other items follow it by the same
            // amount.
            dynamic firstCopyItem = CopyItems.OrderBy(x => ((dynamic)x).IntervalStart).FirstOrDefault<dynamic>();

            // The slot's resource of type RSReportItemResource tells which report row, and so
            // which group entity, the pasted items belong to.
            ReportDataItem reportItem = ((dynamic)SelectedSlot.Resources.FirstOrDefault<object>(x => x is RSReportItemResource)).Item as ReportDataItem;

            if (firstCopyItem != null && reportItem != null)
            {
                // Minutes and seconds are dropped, so the offset is counted from the hour.
                // Example: slot at 10:00 and first item at 08:45 give 08:00 and an offset of 7200
                // seconds, so an item from 08:45 to 09:30 becomes 10:45 to 11:30.
                DateTime intervalStartDate = new DateTime(
                        firstCopyItem.IntervalStart.Year,
                        firstCopyItem.IntervalStart.Month,
                        firstCopyItem.IntervalStart.Day,
                        firstCopyItem.IntervalStart.Hour,
                        0,
                        0);

                double timeSpan = (intervalStart - intervalStartDate).TotalSeconds;

                List<IRSProxyItem> results = new List<IRSProxyItem>();

                foreach (IRSProxyItem copyItem in CopyItems)
                {
                    var types = SelectedTypes.Select(x => x.ID).ToList();
                    Guid? type = null;

                    // A copied type that is not selected may still be pasted as its counterpart: a
                    // shift or break instance becomes its template, and a template becomes its
                    // instance, if that counterpart is selected. Items with no match are skipped.
                    if (types.Contains(copyItem.EntityTypeID))
                    {
                        type = copyItem.EntityTypeID;
                    }

                    //Если это смена или шаблон
                    else if (copyItem.EntityTypeID == RSEntityTypes.RSShiftInstance
                        && types.Contains(RSEntityTypes.RSShiftInstanceTemplate))
                    {
                        type = RSEntityTypes.RSShiftInstanceTemplate;
                    }

                    //Если это смена или шаблон
                    else if (copyItem.EntityTypeID == RSEntityTypes.RSShiftInstanceTemplate
                        && types.Contains(RSEntityTypes.RSShiftInstance))
                    {
                        type = RSEntityTypes.RSShiftInstance;
                    }

                    //Если это перерыв или шаблон
                    else if (copyItem.EntityTypeID == RSEntityTypes.RSShiftBreakInstance
                        && types.Contains(RSEntityTypes.RSShiftBreakInstanceTemplate))
                    {
                        type = RSEntityTypes.RSShiftBreakInstanceTemplate;
                    }

                    //Если это перерыв или шаблон
                    else if (copyItem.EntityTypeID == RSEntityTypes.RSShiftBreakInstanceTemplate
                        && types.Contains(RSEntityTypes.RSShiftBreakInstance))
                    {
                        type = RSEntityTypes.RSShiftBreakInstance;
                    }

                    if (type != null)
                    {
                        dynamic resultItem = env.Model.CreateNew((Guid)type);

                        //Обновление данных элемента
                        foreach (dynamic field in resultItem.MetaEntity.Columns)
                        {
                            // Calculated fields and many-references are not copied, and neither
                            // are null values or references to schedule instances.
                            if (field.Value.IsCalculated == false && field.Value.ManyReference == false)
                            {
                                var value = TypeHelper.GetProperty(copyItem, field.Value.Caption);

                                if (value != null && (!(value is IRSProxyItem) || value.EntityTypeID != RSEntityTypes.RSScheduleInstance))
                                {
                                    TypeHelper.SetProperty(resultItem, field.Value.Caption, TypeHelper.GetProperty(copyItem, field.Value.Caption));
                                }
                            }
                        }

                        // When moving forward the end is moved first, and when moving back the
                        // start is moved first, so the start never passes the end between the two
                        // assignments.
                        if (timeSpan > 0)
                        {
                            resultItem.IntervalEnd = resultItem.IntervalEnd.AddSeconds(timeSpan);
                            resultItem.IntervalStart = resultItem.IntervalStart.AddSeconds(timeSpan);
                        }
                        else
                        {
                            resultItem.IntervalStart = resultItem.IntervalStart.AddSeconds(timeSpan);
                            resultItem.IntervalEnd = resultItem.IntervalEnd.AddSeconds(timeSpan);
                        }

                        // Every property whose type fits the row's group entity is set to it, and
                        // this replaces any value copied from the source.
                        foreach (System.Reflection.PropertyInfo itemProperty in resultItem.GetType().GetProperties())
                        {
                            if (itemProperty.PropertyType.IsInstanceOfType(reportItem.GroupEntity)
                                || reportItem.GroupEntity.GetType().IsSubclassOf(itemProperty.PropertyType))
                            {
                                itemProperty.SetValue(resultItem, reportItem.GroupEntity, null);
                            }
                        }

                        results.Add(resultItem);
                    }
                }

                // Only the items that found a matching type are saved. If none matched, an empty
                // list is saved.
                env.Model.Save(results);
                RepaintTimeline();
            }
        }
    }
}
