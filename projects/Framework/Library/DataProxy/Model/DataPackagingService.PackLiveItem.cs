using System;
using System.Collections.Generic;
using System.Linq;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Library.DataProxy.Model
{
    public partial class DataPackagingService
    {
        /// <summary>
        /// Lägger till en liveitem i ett DataPackage.
        /// </summary>
        /// <param name="package">Paket att lägga till item i</param>
        /// <param name="item">Liveitem som ska puttas in i paketet</param>
        /// <param name="compressedType">Paketets "komprimerade" enumtyp. </param>
        /// <returns>true om item finns i paketet efter tillägget, annars false</returns>
        private static bool AddLiveItemToPackage(DataPackage package, IRSProxyItem item, Guid compressedType)
        {
            // The item is wrapped in a one-element list because the package's Add* methods all
            // take lists of objects.
            var list = new List<object> { item };

            if (compressedType == RSEntityTypes.RSCompressedShiftInstance)
            {
                package.AddShifts(list);
                // Success is read back from the package rather than assumed, so an item the Add
                // call does not keep reports false.
                return PackageContainsEntity(package, compressedType, item.ID);
            }

            if (compressedType == RSEntityTypes.RSCompressedShiftBreak)
            {
                package.AddBreaks(list);
                return PackageContainsEntity(package, compressedType, item.ID);
            }

            if (compressedType == RSEntityTypes.RSCompressedStop)
            {
                package.AddStops(list);
                return PackageContainsEntity(package, compressedType, item.ID);
            }

            if (compressedType == RSEntityTypes.RSCompressedCycle)
            {
                package.AddCycles(list);
                return PackageContainsEntity(package, compressedType, item.ID);
            }

            if (compressedType == RSEntityTypes.RSCompressedScrap)
            {
                package.AddScraps(list);
                return PackageContainsEntity(package, compressedType, item.ID);
            }

            if (compressedType == RSEntityTypes.RSCompressedRework)
            {
                package.AddReworks(list);
                return PackageContainsEntity(package, compressedType, item.ID);
            }

            // Order usage and article usage share the work-time collection with producing-unit
            // work time.
            if (compressedType == RSEntityTypes.RSCompressedProducingUnitWorkTime ||
                compressedType == RSEntityTypes.RSCompressedOrderUsage ||
                compressedType == RSEntityTypes.RSCompressedArticleUsage)
            {
                package.AddWorkTimes(list);
                return PackageContainsEntity(package, compressedType, item.ID);
            }

            // Nästlade arbetstidstyper läggs in i en redan packad arbetstid.
            if (
                compressedType == RSEntityTypes.RSCompressedProducingUnitWorkTimeScrap ||
                compressedType == RSEntityTypes.RSCompressedProducingUnitWorkTimeRework ||
                compressedType == RSEntityTypes.RSCompressedProducingUnitWorkTimeProducedUnit ||
                compressedType == RSEntityTypes.RSCompressedProductionData
                )
            {
                // Nested items are never added at top level; they only land if a matching work
                // time is already packed.
                return AddLiveNestedItemToPackedWorkTime(package, item);
            }

            // Any other compressed type is ignored and reported as not in the package.
            return false;
        }

        /// <summary>
        /// Försöker uppdatera ett redan packat stopp med reason/station/comment från den
        /// givna IRSProxyItem:en (live-stoppet). Stoppet hittas i Stops-kollektionen via ID,
        /// annars via (IntervalStart, IntervalEnd). Kopierar INTE arbetstider eller statistik
        /// — bara de tre fälten som kan ändras när samma stopp redan finns i bufferten.
        /// </summary>
        /// <param name="package">Paket som ska uppdateras</param>
        /// <param name="item">Livegenererat item (typiskt RSInitiatedStop)</param>
        /// <param name="compressedType">Paketets compressed-typ (RSCompressedStop krävs)</param>
        /// <returns>
        /// Updated om matchning och uppdatering gjordes; Unchanged om matchningen gjordes men
        /// reason/station/comment redan var identiska; NotFound om inget packat stopp matchar.
        /// </returns>
        private static PackedStopMatch TryUpdatePackedStop(DataPackage package, IRSProxyItem item, Guid compressedType)
        {
            // Only stops can be updated; a null package, stop list or item yields NotFound rather
            // than an exception.
            if (compressedType != RSEntityTypes.RSCompressedStop || package?.Stops == null || item == null)
                return PackedStopMatch.NotFound;

            // The dynamic binding fails at runtime if the live item lacks IntervalStart,
            // IntervalEnd, StopReason, Station or Comment.
            dynamic live = item;
            if (live.IntervalStart == null)
                return PackedStopMatch.NotFound;

            DateTime start = live.IntervalStart;
            DateTime? end = live.IntervalEnd;
            Guid? reasonId = live.StopReason != null ? (Guid?)live.StopReason.ID : null;
            Guid? stationId = live.Station != null ? (Guid?)live.Station.ID : null;
            // An empty station ID is treated as no station so it compares equal to a packed stop
            // without one.
            if (stationId.HasValue && stationId.Value == Guid.Empty)
                stationId = null;
            // A null comment becomes "" so a null and an empty comment count as the same value.
            string comment = (string)(live.Comment ?? "");

            // Primär matchning via ID, annars via samma (IntervalStart, IntervalEnd).
            CompressedStop match = package.Stops.FirstOrDefault(s => s.ID == item.ID)
                                ?? package.Stops.FirstOrDefault(s =>
                                    s.IntervalStart == start &&
                                    ((!s.IntervalEnd.HasValue && !end.HasValue) || s.IntervalEnd == end));
            // When neither the ID nor the interval matches, the caller must decide whether to pack
            // the stop as new.
            if (match == null)
                return PackedStopMatch.NotFound;

            // The packed side gets the same empty-to-null mapping so both sides compare alike.
            Guid? matchStation = match.StationID != Guid.Empty ? match.StationID : null;
            // Returning Unchanged here skips the write entirely when nothing differs.
            if (match.StopReasonID == reasonId && matchStation == stationId && (match.Comment ?? "") == comment)
                return PackedStopMatch.Unchanged;

            // Writes happen without change registration so an already packed stop is not counted
            // again as a new change.
            CompressedBase.RunWithoutChangeRegistration(() =>
            {
                match.StopReasonID = reasonId;
                match.StationID = stationId;
                match.Comment = comment;
            });
            return PackedStopMatch.Updated;
        }
    }
}
