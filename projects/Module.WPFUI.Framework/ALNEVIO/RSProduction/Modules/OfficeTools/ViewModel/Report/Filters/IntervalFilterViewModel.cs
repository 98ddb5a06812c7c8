/*
 * Builds the "create new" context menu for an interval filter view and handles the delete and copy
 * commands on its items. CreateMenu fills a caller-supplied list with one top item. The children
 * of that item depend on ResourceTypes, SelectedTypes and SelectedSlot. Each child holds its
 * entity type in DataContext and an optional target in Tag, and passes itself to the Create
 * command. Delete actions mark proxy items Disabled and save them through env.Model instead of
 * removing them, and copied items go into a static list that every instance shares.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;
using Telerik.Windows.Data;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class IntervalFilterViewModel : FilterViewModelBase
    {
        /// <summary>
        /// Only the top item is added when ResourceTypes is null or empty. If the first type has
        /// several resources, one child per selected type is added, and a second set follows under
        /// a disabled header when a slot is selected. If it has exactly one resource, only the
        /// second set is added, with no header, and it targets that resource.
        /// </summary>
        private void CreateMenu(List<RadMenuItem> _contextMenu)
        {
            RadMenuItem mnuAdd = new RadMenuItem()
            {
                Header = env.GetLanguageString("OT_INTERVALFILTER_CREATENEW:sv-SE|Lägg till|en-EN|Create new", true)
            };

            mnuAdd.Icon = this.GetIcon("/RSPResource;component/Images/core/plus-circle-32.png");
            _contextMenu.Add(mnuAdd);

            // This check must come before any use of ResourceTypes[0] below.
            if (ResourceTypes == null || ResourceTypes.Count < 1)
                return;


            // If more than one resource available, add a menuitem for each selected type
            if (ResourceTypes[0].Resources.Count > 1)
            {
                
                foreach (var type in SelectedTypes)
                {
                    RadMenuItem mnuChildAdd = new RadMenuItem()
                    {
                        Header = env.GetLanguageString($"ENTITY_{type.Caption.ToUpper()}", true),
                        DataContext = type,
                        Command = Create
                    };
                    // Passing the item itself lets the Create handler read both DataContext and
                    // Tag from one parameter.
                    mnuChildAdd.CommandParameter = mnuChildAdd;

                    mnuAdd.Items.Add(mnuChildAdd);
                }
            }


            // Add menuitems for create new on specific resource
            if (SelectedSlot != null || ResourceTypes[0].Resources.Count == 1)
            {
                // Reaching this branch with a count other than one means SelectedSlot is non-null,
                // so its Resources can be read for the header.
                if (ResourceTypes[0].Resources.Count != 1)
                {
                    // Add an empty separator item 
                    var separator1 = new RadMenuItem() { IsSeparator = false, IsEnabled = false };
                    mnuAdd.Items.Add(separator1);
                    // Add disabled menuitem
                    RadMenuItem mnuChildDisabled = new RadMenuItem()
                    {
                        Header = $"{((env.GetLanguageString("OT_INTERVALFILTER_CREATENEWONRESOURCE:sv-SE|Lägg till på|en-EN|Create new on", true)) + " " + (((IEnumerable<Object>)SelectedSlot.Resources).FirstOrDefault(x => x is RSReportItemResource))).ToString()}",
                        IsEnabled = false
                    };
                    mnuAdd.Items.Add(mnuChildDisabled);

                    var separator2 = new RadMenuItem() { IsSeparator = true, IsEnabled = false };
                    mnuAdd.Items.Add(separator2);
                }
                // Continue adding menuitems
                foreach (var type in SelectedTypes)
                {
                    RadMenuItem mnuChildAdd = new RadMenuItem()
                    {
                        Header = env.GetLanguageString($"ENTITY_{type.Caption.ToUpper()}", true),
                        DataContext = type,
                        Tag = SelectedSlot != null ? (object)SelectedSlot : ((dynamic)ResourceTypes[0].Resources.FirstOrDefault(x => x is RSReportItemResource))?.Item as ReportDataItem,
                        Command = Create
                    };
                    mnuChildAdd.CommandParameter = mnuChildAdd;

    
                    mnuAdd.Items.Add(mnuChildAdd);
                }
            }
        }

        private void DeleteAction(object sender)
        {
            var menuItem = sender as RadMenuItem;
            // Data contexts that are not IRSProxyItem are ignored, and nothing is saved.
            if (menuItem.DataContext is IRSProxyItem)
            {
                (menuItem.DataContext as IRSProxyItem).Disabled = true;
                env.Model.Save(menuItem.DataContext as IRSProxyItem);
            }
        }

        /// <summary>
        /// An empty selection does nothing. Otherwise every non-null item is marked Disabled, the
        /// whole list is saved in one call, and the timeline is repainted.
        /// </summary>
        private void DeleteAllAction()
        {
            List<IRSProxyItem> items = GetSelectedItems();
            if (items.Count > 0)
            {
                foreach (IRSProxyItem item in items)
                {
                    if (item != null)
                    {
                        item.Disabled = true;
                    }
                }
                env.Model.Save(items);
                RepaintTimeline();
            }
        }

        private void CopyAction(object sender)
        {
            List<IRSProxyItem> items = GetSelectedItems();
            // The list is replaced on every call, so an empty selection clears the earlier copy
            // and makes CopiedItemsExists false.
            CopyItems = new List<IRSProxyItem>();
            if (items.Count > 0)
            {
                foreach (IRSProxyItem item in items)
                {
                    if (item != null)
                    {
                        CopyItems.Add(item);
                    }
                }
            }


        }
        /// <summary>
        /// Static, so a copy made in one instance is visible to all others.
        /// </summary>
        public static List<IRSProxyItem> CopyItems { get; set; }

        public bool CopiedItemsExists
        {
            get { return CopyItems != null && CopyItems.Count > 0; }
        }
    }


}
