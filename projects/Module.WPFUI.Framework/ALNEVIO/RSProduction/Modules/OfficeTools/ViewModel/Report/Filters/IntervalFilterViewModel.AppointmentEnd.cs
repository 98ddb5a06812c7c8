/*
 * Supplies the End time of an interval appointment, read from and written to the dynamic Item's
 * IntervalEnd when an Item is attached, or to the local end field otherwise, and raises a GUI
 * change notification whenever the value changes.
 */
#region NamespaceHeader

using System;
using System.ComponentModel.Composition;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Serialization.Json;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Data.Client.Model;
using Microsoft.Practices.Unity;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.ScheduleView;
using Telerik.Windows.Diagrams.Core;
using GalaSoft.MvvmLight.Messaging;
#endregion

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class IntervalFilterViewModel : FilterViewModelBase
    {
        public partial class RSIntervalAppointment : AppointmentBase
        {
            /// <summary>
            /// Being dynamic, IntervalStart and IntervalEnd are resolved on the runtime object.
            /// </summary>
            public dynamic Item { get; set; }

            public override DateTime End
            {
                get
                {
                    if (null == Item)
                    {
                        return end;
                    }
                    // A null IntervalEnd reads as the current time, so an open interval ends at
                    // present.
                    return Item.IntervalEnd ?? RSDateTime.Now;
                }
                set
                {
                    if (End != value)
                    {

                        if (null == Item)
                        {
                            end = value;
                        }
                        else
                        {
                            // An end before the item's start drags Start along first, e.g. start
                            // 10:00 with new end 09:00 assigns Start 09:00.
                            if (null != Item.IntervalStart && value < Item.IntervalStart) Start = value;
                            Item.IntervalEnd = value;
                        }
                        // Raised only after a real change because of the comparison above.
                        NotifyPropertyChangedGUI(() => End);
                    }
                }
            }
        }
    }
}
