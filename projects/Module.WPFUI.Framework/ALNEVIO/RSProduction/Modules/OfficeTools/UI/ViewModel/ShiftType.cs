/*
 * Four shift patterns, numbered implicitly zero to three in declaration order.
 */
using Telerik.Windows.Controls.ScheduleView;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public enum ShiftType
    {
        TwentyFourHour,

        DayShift,

        TwoShift,

        ThreeShift
    }
}
