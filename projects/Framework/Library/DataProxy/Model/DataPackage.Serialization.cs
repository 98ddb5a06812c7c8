/*
 * Serializes a data package with protobuf, either to a file or to a Base64 string stamped with the
 * current time zone id, and fills the package from a report model cache. It also rewrites the
 * interval end of a matching work time or stop inside every enabled stored package and saves each
 * changed package. ApplyPackedTimeZone reads the TimeZoneId that Serialize stamps and shifts the
 * packed date-times into the reader's zone.
 */
using System;
using System.Linq;
using DataRepositoryShared;
using System.ComponentModel.DataAnnotations;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Library.DataProxy.Model
{
    public partial class DataPackage
    {
        /// <summary>
        /// Deserializes each enabled package entity and looks up the work time or stop by the
        /// item's ID. It re-serializes and saves only when that entry's IntervalEnd differs, so
        /// packages that already agree cause no writes.
        /// </summary>
        private void VerifyIntervalInPreviousPackages(IRSProxyItem item, bool isWorkTime) {
            foreach (dynamic packageEntity in item.Model.GetItems(RSEntityTypes.RSDataPackage, true).Where(s => !s.Disabled).ToList()) {
                DataPackage package = DataPackage.Deserialize(packageEntity.Data);
                dynamic matchingItem;

                if (isWorkTime) {
                    matchingItem = package.WorkTimes.FirstOrDefault(wt => wt.ID == item.ID);
                } else {
                    matchingItem = package.Stops.FirstOrDefault(stop => stop.ID == item.ID);
                }

                if (matchingItem != null && matchingItem.IntervalEnd != ((dynamic)item).IntervalEnd) {
                    matchingItem.IntervalEnd = ((dynamic)item).IntervalEnd;
                    // Serialize stamps the current time zone id, so the saved data takes on this
                    // process's zone.
                    packageEntity.Data = package.Serialize();
                    item.Model.Save(packageEntity);
                }
            }
        }

        public void SerializeToFile(string fileName) {
            if (System.IO.File.Exists(fileName)) {
                System.IO.File.Delete(fileName);
            }
            using (var file = System.IO.File.Create(fileName)) {
                ProtoBuf.Serializer.Serialize(file, this);
            }
        }

        public void PopulateDataFromReportModel(IReportModelCache reportModel) {
            // Each of the seven collections is cut to intervals that intersect this package's
            // start, end and producing unit, and the adds run without change registration.
            CompressedBase.RunWithoutChangeRegistration(() => {
                AddScraps(reportModel.PreparedScraps.GetIntersectingIntervals(IntervalStart, IntervalEnd, ProducingUnitID));
                AddReworks(reportModel.PreparedReworks.GetIntersectingIntervals(IntervalStart, IntervalEnd, ProducingUnitID));
                AddShifts(reportModel.PreparedShifts.GetIntersectingIntervals(IntervalStart, IntervalEnd, ProducingUnitID));
                AddStops(reportModel.PreparedStops.GetIntersectingIntervals(IntervalStart, IntervalEnd, ProducingUnitID));
                AddWorkTimes(reportModel.PreparedWorkTimes.GetIntersectingIntervals(IntervalStart, IntervalEnd, ProducingUnitID));
                AddBreaks(reportModel.PreparedShiftBreaks.GetIntersectingIntervals(IntervalStart, IntervalEnd, ProducingUnitID));
                // Cycles are added as their OriginalItem rather than the prepared wrapper.
                AddCycles(reportModel.PreparedCycles.GetIntersectingIntervals(IntervalStart, IntervalEnd, ProducingUnitID)
                    .Select(x => x.OriginalItem).ToList());
            });
        }

        public string Serialize() {
            StampPackedTimeZone();
            using (var stream = new System.IO.MemoryStream()) {
                ProtoBuf.Serializer.Serialize(stream, this);
                // Base64 lets the binary protobuf output be stored as text in an entity's Data.
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        private void StampPackedTimeZone() {
            TimeZoneId = RSDateTime.CurrentTimeZone.Id;
        }

        /// <summary>
        /// Leaves the package unchanged when no id was packed, when the id matches the consumer
        /// zone, or when the system cannot find or load it. For example, data stamped in zone A and
        /// read in zone B is converted from A to B and then relabelled B, so a second call does
        /// nothing.
        /// </summary>
        private void ApplyPackedTimeZone() {
            if (string.IsNullOrEmpty(TimeZoneId)) {
                return;
            }

            TimeZoneInfo consumerZone = RSDateTime.CurrentTimeZone;
            if (TimeZoneId == consumerZone.Id) {
                return;
            }

            TimeZoneInfo producerZone;
            try {
                producerZone = TimeZoneInfo.FindSystemTimeZoneById(TimeZoneId);
            } catch (TimeZoneNotFoundException) {
                return;
            } catch (InvalidTimeZoneException) {
                return;
            }

            if (producerZone.Id == consumerZone.Id) {
                return;
            }

            CompressedBase.ConvertDateTimesBetweenTimeZones(this, producerZone, consumerZone);
            TimeZoneId = consumerZone.Id;
        }
    }
}
