/*
 * Turns one dynamic operator work-time record into an operator-type timeline interval: the start
 * is raised to the report window start, an open end takes the window end, and the label becomes
 * the operator's caption when one is set.
 */
using System;

using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters {
    public partial class ProductionOverviewFilterViewModel : FilterViewModelBase {

        private TimeLineInterval GetOperatorWorkTimeInterval(DateTime startTime, DateTime endTime, dynamic operatorWorkTime) {
            dynamic parsedEndTime = operatorWorkTime.IntervalEnd;
            // A record with no end is still running, so it is drawn up to the window end.
            if (parsedEndTime == null) {
                parsedEndTime = endTime;
            }
            dynamic parsedStartTime = operatorWorkTime.IntervalStart < startTime ? startTime : operatorWorkTime.IntervalStart;
            TimeLineInterval interval = new TimeLineInterval() {
                Date = parsedStartTime,
                Duration = parsedEndTime.AddMilliseconds(-1) - parsedStartTime,
                Caption = operatorWorkTime.Caption,
                EditItem = operatorWorkTime,
                VisualItem = operatorWorkTime,
                OEEData = operatorWorkTime.OEE,
                Group = env.GetLanguageString("PRODUCTIONOVERVIEW_INTERVAL_" + operatorWorkTime.MetaEntity.Caption.ToUpper()),
                Type = TimeLineIntervalType.Operator
            };
            if (operatorWorkTime.Operator != null) {
                interval.Caption = operatorWorkTime.Operator.Caption;
            }
            // Set after the operator override so the tooltip matches the final caption.
            interval.ToolTip = interval.Caption;
            return interval;
        }

    }

}
