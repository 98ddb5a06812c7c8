/*
 * Wraps a dynamically typed stop-reason record so a WPF wizard can bind to and edit it. Loading a
 * record copies its name, colour and three flags into change-notifying properties and creates
 * commands that track keyboard focus. Renaming a loaded reason detaches all of its
 * interrupt-reason categories, but only when CanRemove finds no producing units that still use it.
 * Warning runs the same three producing-unit checks as CanRemove and names the first one found as
 * a key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.Model.Wizard
{
    public class StopReasonContainer : PropertyChangedBase
    {
        public StopReasonContainer()
        { }
        public StopReasonContainer(dynamic stopReason)
        {
            LoadStopReason(stopReason);
        }
        private void LoadStopReason(dynamic stopReason)
        {
            // Assigning through the property makes its setter call this method once more on the
            // same record. On that second pass the value already matches, so the setter stops and
            // the recursion ends after one extra load.
            StopReason = stopReason;

            dynamic sr = stopReason as dynamic;
            // Writing the backing field skips the Name setter, so loading does not clear
            // categories. The change is then raised by hand.
            name = sr.ReasonName;
            NotifyPropertyChanged("Name");
            Color = sr.Color;


            ExcludeFromOEE = sr.ExcludeFromOEE;
            ForceComment = sr.ForceComment;
            ExcludeFromSchedule = sr.ExcludeFromSchedule;

            // Both commands are rebuilt on every load, so a view bound to the old instances loses
            // them after StopReason changes.
            GotKeyboardFocus = new RelayCommand<KeyboardFocusChangedEventArgs>((e) => { IsFocused = true; });
            LostKeyboardFocus = new RelayCommand<KeyboardFocusChangedEventArgs>((e) => { IsFocused = false; });
        }
        private bool isFocused = false;
        public bool IsFocused 
        {
            get { return isFocused; }
            set
            {
                if (isFocused != value)
                {
                    isFocused = value;
                    NotifyPropertyChanged("IsFocused");
                }
            }
        }
        public RelayCommand<KeyboardFocusChangedEventArgs> GotKeyboardFocus { get; set; }
        public RelayCommand<KeyboardFocusChangedEventArgs> LostKeyboardFocus { get; set; }

        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                // Loading a reason sets the field directly, so only later edits count as a change
                // and can clear the categories.
                if (name != value)
                {
                    name = value;

                    // With no record loaded, renaming only changes the text. Categories are
                    // removed only when at least one exists and no producing unit depends on the
                    // reason.
                    if (stopReason != null 
                        && HasCategory
                        && CanRemove)
                    {
                        dynamic sr = stopReason as dynamic;
                        // The copy made by ToList lets the loop remove items from the live
                        // collection without changing the sequence it is walking.
                        foreach (IRSProxyItem parent in (sr.InterruptReasonCategories as IEnumerable<IRSProxyItem>).ToList())
                        {
                            (sr.InterruptReasonCategories as dynamic).Remove(parent);
                        }
                    }


                    NotifyPropertyChanged("Name");
                }
            }
        }

        private Color color;
        public Color Color
        {
            get { return color; }
            set
            {
                if (color != value)
                {
                    color = value;
                    NotifyPropertyChanged("Color");
                }
            }
        }

        private bool forceComment = false;
        public bool ForceComment 
        {
            get { return forceComment; }
            set
            {
                if (forceComment != value)
                {
                    forceComment = value;
                    NotifyPropertyChanged("ForceComment");
                }
            }
        }

        private bool excludeFromOEE = false;
        public bool ExcludeFromOEE
        {
            get { return excludeFromOEE; }
            set
            {
                if (excludeFromOEE != value)
                {
                    excludeFromOEE = value;
                    NotifyPropertyChanged("ExcludeFromOEE");
                }
            }
        }

        private bool excludeFromSchedule = false;
        public bool ExcludeFromSchedule 
        {
            get { return excludeFromSchedule; }
            set
            {
                if (excludeFromSchedule != value)
                {
                    excludeFromSchedule = value;
                    NotifyPropertyChanged("ExcludeFromSchedule");
                }
            }
        }

        /// <summary>
        /// Reports false rather than failing when no record is loaded. Otherwise it is true only
        /// when the record's category collection holds at least one entry.
        /// </summary>
        public bool HasCategory 
        {
            get
            {
                if (stopReason == null) return false;

                dynamic r = stopReason;

                if (r.InterruptReasonCategories.Count > 0) return true;

                return false;
            }
        }

        /// <summary>
        /// With nothing loaded, the reason counts as removable. Any entry in the no-schedule,
        /// no-worktime or setup collections blocks removal.
        /// </summary>
        public bool CanRemove
        {
            get
            {
                if (stopReason == null) return true;
                dynamic r = stopReason;
                if (r.ProducingUnitNoScheduleReason.Count > 0) return false;
                if (r.ProducingUnitsNoActiveWorktime.Count > 0) return false;
                if (r.ProducingUnitsSetupReason.Count > 0) return false;

                return true;
            }
        }

        private object stopReason;
        public dynamic StopReason
        {
            get { return stopReason; }
            set
            {
                // Reference comparison, so giving the same record again skips the reload, while a
                // different object always reloads every field.
                if (stopReason != value)
                {
                    stopReason = value;
                    LoadStopReason(value);
                }
            }
        }

        /// <summary>
        /// Returns a string key, not display text. The checks run in a fixed order and the first
        /// non-empty collection wins. For example, a reason used as both a no-schedule reason and a
        /// setup reason yields the no-schedule key. For a loaded record, the result is non-empty
        /// exactly when CanRemove is false.
        /// </summary>
        public string Warning 
        {
            get
            {
                if (stopReason == null || false == stopReason is dynamic) return "";
                dynamic reason = stopReason as dynamic;
                if(reason.ProducingUnitNoScheduleReason.Count > 0) return "WIZARD_STOP_REASON_STEP_NO_SCHEDULE_REASON_WARNING";
                if(reason.ProducingUnitsNoActiveWorktime.Count > 0) return "WIZARD_STOP_REASON_STEP_NO_WORKTIME_REASON_WARNING";
                if(reason.ProducingUnitsSetupReason.Count > 0) return "WIZARD_STOP_REASON_STEP_SETUP_REASON_WARNING";

                return "";
            }
        }

    }
}
