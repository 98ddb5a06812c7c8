/*
 * Schedule is a Telerik ScheduleView appointment that holds a name, a color and a collection of
 * ShiftInstance items, and can wrap an IRSProxyItem whose properties are copied onto it. Its start
 * and end are not stored but derived from the shifts, and setting the start moves every shift by
 * the same amount. After a Schedule is built from an item, AddShiftsFromBaseItem fills Shifts from
 * that item, and HookupShiftTypes then links each shift to its Shift type by matching IDs.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Media;
using ALNEVIO.RSProduction.Utils;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class Schedule : Telerik.Windows.Controls.ScheduleView.Appointment
    {
        #region Constructors

        public Schedule() : base()
        {
            Initialize();
        }

        /// <summary>
        /// Initialize runs again here after this(item), resetting Shifts, IsSelected, Color and
        /// Name before the base schedule's color, name and shift entries are applied.
        /// </summary>
        public Schedule(Schedule baseSchedule, IRSProxyItem item = null) : this(item)
        {

            Initialize();

            Color = baseSchedule.Color;
            Name = baseSchedule.Name;

            Shifts.AddRange(baseSchedule.Shifts);

            IsDirty = false;

        }

        public Schedule(IRSProxyItem Item) : this()
        {
            if (Item == null) return;

            RSBaseItem = Item;
            // Properties are copied first, so the explicit Color assignment below takes precedence
            // over whatever CopyProperties set.
            TypeHelper.CopyProperties(Item, this);

            if (RSBaseItem.Color != null)
            {
                Color = RSBaseItem.Color;
            }

            IsDirty = false;
        }

        private void Initialize()
        {
            Shifts = new ObservableCollection<ShiftInstance>();
            IsSelected = false;
            // Default color is opaque ARGB 255, 31, 163, 235.
            Color = new Color
            {
                A = 255,
                R = 31,
                G = 163,
                B = 235,
            };
            Name = "New Schedule";
            IsDirty = false;
        }

        #endregion

        #region Public Properties
        public dynamic RSBaseItem { get; set; }

        public bool IsSelected { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Declared with new, so it hides the Color member of the Telerik base type, and code that
        /// reaches this object through the base type does not see this property.
        /// </summary>
        public new Color Color { get; set; }

        public ObservableCollection<ShiftInstance> Shifts { get; set; }

        /// <summary>
        /// Earliest Start among the shifts, or null when there are none; shifts starting at 08:00
        /// and 06:00 give 06:00.
        /// </summary>
        public DateTime? ScheduleStart
        {
            get
            {
                DateTime? result = null;

                Shifts.ToList().ForEach(i =>
                {
                    if (result == null)
                    {
                        result = i.Start;
                        return;
                    }

                    if (result > i.Start)
                    {
                        result = i.Start;
                    }
                });

                return result;
            }
            // With a current start of Monday 06:00 and a value of Tuesday 06:00, the delta is one
            // day, and every shift's Start and End move by one day. With no shifts or a null
            // value, nothing changes and ScheduleMoved keeps its old value.
            set
            {
                var baseDate = this.ScheduleStart;
                if (baseDate != null && value != null)
                {
                    var delta = value - baseDate;

                    if (delta?.TotalSeconds != 0)
                    {
                        Shifts.ToList().ForEach(i =>
                        {
                            i.End = i.End.Add((TimeSpan)delta);
                            i.Start = i.Start.Add((TimeSpan)delta);
                        });

                        ScheduleMoved = true;
                    }
                    else
                    {
                        ScheduleMoved = false;
                    }
                }
            }
        }

        /// <summary>
        /// Latest End among the shifts, or null when there are none; it is read-only.
        /// </summary>
        public DateTime? ScheduleEnd
        {
            get
            {
                DateTime? result = null;

                Shifts.ToList().ForEach(i =>
                {
                    if (result == null)
                    {
                        result = i.End;
                        return;
                    }

                    if (result < i.End)
                    {
                        result = i.End;
                    }
                });

                return result;
            }
        }

        public bool ScheduleMoved { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Appends without clearing, so a second call adds duplicate shift instances.
        /// </summary>
        public void AddShiftsFromBaseItem()
        {
            (RSBaseItem.Shifts as IEnumerable<IRSProxyItem>)
                .ToList()
                .ForEach(i => Shifts.Add(new ShiftInstance(i)));
        }

        /// <summary>
        /// Each shift is compared with every type, so the last matching type wins, and a shift with
        /// no match keeps its previous ShiftBase.
        /// </summary>
        public void HookupShiftTypes(IEnumerable<Shift> ShiftTypes)
        {
            foreach (ShiftInstance shift in Shifts)
            {
                foreach (Shift type in ShiftTypes)
                {
                    if (type.RSBaseItem.ID == shift.RSBaseItem.ShiftType.ID)
                    {
                        shift.ShiftBase = type;
                    }
                }
            }
        }
        #endregion

        private bool isDirty;
        /// <summary>
        /// The constructors end by setting this to false, so the setup they do is not reported as a
        /// change.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return isDirty;
            }
            set
            {
                isDirty = value;
            }
        }
    }
}
