/*
 * Guarded setters write interval bounds and categorization onto a stop model through dynamic
 * binding. The two interval setters skip any value that would not keep the start strictly before
 * the end.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class RSStopItem : IRSProxyItem, System.ComponentModel.INotifyPropertyChanged, IComparable<RSStopItem>
    {

        private static void SetIntervalEnd(dynamic stopInModel,DateTime? setIntervalEnd)
        {
            // A null end is ignored, and so is one not after the start: start 10:00 with end 09:00
            // keeps the old end.
            if (setIntervalEnd.HasValue && setIntervalEnd > stopInModel.IntervalStart)
                stopInModel.IntervalEnd = setIntervalEnd;
        }

        private static void SetIntervalStart(dynamic stopInModel, DateTime setIntervalStart)
        {
            // An open interval (null end) accepts any start, and a start equal to the end is
            // rejected.
            if ((setIntervalStart < stopInModel.IntervalEnd) || (stopInModel.IntervalEnd==null))
                stopInModel.IntervalStart = setIntervalStart;
        }
        

        private static void SetCategory(dynamic stopInModel, dynamic setCategory, dynamic setStation,dynamic setComment)
        {
            // No checks here, so null arguments overwrite the existing values.
            stopInModel.StopReason = setCategory;
            stopInModel.Station = setStation;
            stopInModel.Comment = setComment;
        }

    }

}
