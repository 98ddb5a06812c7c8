/*
 * Builds a timeline bar for one stop record, with its start trimmed to the report window, or
 * returns null when the stop is too short to show.
 */
using System;
using ALNEVIO.RSProduction.Data.Client.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class ProductionOverviewFilterViewModel : FilterViewModelBase
    {
        private TimeLineInterval GetStopInterval(DateTime startTime, DateTime endTime, dynamic s)
        {
            // A stop that began before the window is drawn from startTime, and an open stop with
            // no IntervalEnd runs to endTime.
            DateTime sF = s.IntervalStart < startTime ? startTime : s.IntervalStart;
            DateTime eF = s.IntervalEnd == null ? endTime : s.IntervalEnd;
            sF = sF.AddMilliseconds(1);
            eF = eF.AddMilliseconds(-eF.Millisecond);

            // For example, sF 10:00:00.001 and eF 10:00:01.000 span 0.999 s, so null is returned,
            // and callers must handle that.
            if ((eF - sF).TotalSeconds > 1)
            {
                string eText = "";
                if (s.Station != null)
                    eText = ": " + s.Station.Caption;

                dynamic eColor = s.StopReasonColor;

                // Micro stops take the shared microstopColor in place of their stop reason color.
                if (s.IsMicroStop)
                {
                    eColor = microstopColor;
                }

                var dlg = new TimeLineInterval()
                {
                    Date = sF,
                    Duration = eF - sF,
                    Caption = s.StopReasonCaption + eText,
                    EditItem = s,
                    VisualItem = s,
                    Color = eColor,
                    Group = env.GetLanguageString("PRODUCTIONOVERVIEW_STOP_GROUPHEADER", true),
                    OpenAction = OpenStop,
                    Type = TimeLineIntervalType.Stops
                };
                return dlg;
            }
            else
            {
                return null;
            }
        }
    }
}
