/*
 * Builds and saves a categorized stop entity for this item's producing unit over a given interval,
 * with category, station and comment, returning the saved entity.
 */
using System;
using System.ComponentModel;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Utils;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class RSStopItem : IRSProxyItem, INotifyPropertyChanged, IComparable<RSStopItem>
    {
        #region Method to convert stop to new representation

        private object CreateStop(DateTime setIntervalStart, DateTime? setIntervalEnd, object setCategory,
                                  object setStation, object setComment, bool isManuallySplit = false)
        {
            // A null end never matches this test, so open intervals are created; an end equal to
            // or before the start (for example 10:00 to 10:00) yields null and nothing is saved.
            if (setIntervalEnd <= setIntervalStart) return null;
            dynamic dbItem = Model.CreateNew(RSEntityTypes.RSCategorizedStop);

            dbItem.ProducingUnit = ProducingUnit;
            dbItem.IntervalStart = setIntervalStart;
            dbItem.IntervalEnd = setIntervalEnd;
            dbItem.StopReason = setCategory;
            dbItem.Station = setStation;
            dbItem.Comment = setComment;

            //Check wheter is exists
            if (TypeHelper.PropertyExists(dbItem, "IsManuallySplit"))
            {
                // Set only when the created entity has this property, since assigning a missing
                // member on a dynamic object would fail at runtime.
                dbItem.IsManuallySplit = isManuallySplit;
            }

            // Add it 
            Model.Save(dbItem);

            // The returned entity has already been passed to Model.Save.
            return dbItem;
        }  

        #endregion
    }
}
