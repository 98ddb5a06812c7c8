/*
 * Holds one weekday and a selection flag for data binding, raising a change notification when
 * either is set, and shows the weekday's abbreviated name in the current culture.
 */
using System;
using System.Globalization;
using ALNEVIO.RSProduction.Framework.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class DayContainer : PropertyChangedBase
    {
        private DayOfWeek day;
        private bool isSelected;



        public DayOfWeek Day
        {
            get { return day; }
            set
            {
                day = value;
                NotifyPropertyChanged("Day");
            }
        }

        /// <summary>
        /// Computed on every read, so with an en-US culture Monday gives "Mon"; setting Day
        /// notifies only "Day", not this property.
        /// </summary>
        public string DayNameShort
        {
            get { return CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName(Day); }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        public DayContainer()
        {
           
        }
    }
}
