/*
 * A one-way WPF binding converter that turns a ShiftInstance into the Color of its Schedule, or
 * into null when the instance has no Schedule.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    using System;
    using System.Windows.Data;
    using Telerik.Windows.Controls.ScheduleView;
    
    /// <summary>
    /// Converts Values
    /// </summary>
    public class ScheduleColorFromAppointment : IValueConverter
    {
        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a non-null ShiftInstance, or the cast or the Schedule access
            // throws.
            ShiftInstance shift = (ShiftInstance)value;
            if (shift.Schedule == null)
            {
                return null;
            }


            return shift.Schedule.Color;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding back always throws, so use this only in one-way bindings.
            throw new NotSupportedException();
        }

        #endregion Public Methods
    }
}
