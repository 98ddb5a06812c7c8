/*
 * Supplies the view model's helper logic: recursively flattening a definition's child types,
 * building 24×24 menu icons and a disabled spacer item for menus, and gathering the proxy items
 * currently selected in the schedule view. The selection helper merges three sources in order: the
 * single selected appointment, the multi-selection and any appointments inside the selected slot,
 * skipping items already taken.
 */
using GalaSoft.MvvmLight;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls.ScheduleView;
using Telerik.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Media;
using Telerik.Windows.Diagrams.Core;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class IntervalFilterViewModel : FilterViewModelBase
    {
        #region Private Methods
        /// <summary>
        /// Walks the child hierarchy depth-first, adding each child followed by its descendants;
        /// for A with child B and B with child C the result is [B, C].
        /// </summary>
        private List<IRSProxyItem> GetChilds(dynamic definition)
        {
            List<IRSProxyItem> result = new List<IRSProxyItem>();

            // Skips a child whose ID equals the parent's, so a type listing itself as a child is
            // not returned or recursed into.
            foreach (dynamic dynamicObj in ((RSReferenceCollectionBase)definition.ChildTypes).Where(x => x.ID != definition.ID).ToList())
            {
                result.Add(dynamicObj);
                result.AddRange(GetChilds(dynamicObj));
            }

            return result;
        }
        #endregion

        private object GetIcon(string p)
        {
            return new Image()
            {
                Source = new BitmapImage(new Uri(p, UriKind.Relative)),
                Opacity = 0.8,
                Height = 24,
                Width = 24
            };
        }

        /// <summary>
        /// Builds a disabled, narrow item whose icon is a 1-pixel light-grey rectangle, drawing a
        /// thin vertical divider between menu entries.
        /// </summary>
        private RadMenuItem GetEmptyMenu()
        {
            return new RadMenuItem()
            {
                Width = 11,
                Height = 34,
                Margin = new Thickness(5, 0, 5, 0),
                IsEnabled = false,
                Icon = new Rectangle()
                {
                    Width = 1,
                    Fill = new SolidColorBrush(Color.FromRgb(224, 224, 224)),
                    HorizontalAlignment = HorizontalAlignment.Center
                }
            };
        }

        private List<IRSProxyItem> GetSelectedItems()
        {
            List<IRSProxyItem> result = new List<IRSProxyItem>();

            if (SelectedAppointment != null)
                result.Add((IRSProxyItem)SelectedAppointment.Item);

            // Except compares against items already collected, so the single selected appointment
            // is not added twice.
            if (SelectedAppointments.Select(x => x.Item as IRSProxyItem).Except(result).Any())
            {
                result.AddRange(SelectedAppointments.Select(x => x.Item as IRSProxyItem).Except(result));
            }

            if (SelectedSlot != null && Appointments != null)
            {
                // Keeps appointments lying wholly within the slot's time range that share a
                // resource with it and whose first report-item resource matches the slot's.
                List<IRSProxyItem> selectedAppointment = Appointments
                                                             .Where(x => x.Start >= SelectedSlot.Start &&
                                                                         x.End <= SelectedSlot.End &&
                                                                         SelectedSlot.Resources.Intersect(x.Resources).Count() > 0 &&
                                                                         SelectedSlot.Resources.FirstOrDefault(y => y is RSReportItemResource) == x.Resources.FirstOrDefault(y => y is RSReportItemResource))
                                                             .Select(x => x.Item as IRSProxyItem)
                                                             .Except(result).ToList();
                if (selectedAppointment.Count > 0)
                {
                    result.AddRange(selectedAppointment);
                }
            }

            return result;
        }

    }
}
