/*
 * DataPackage is a protobuf-serialized bundle of one producing unit's shifts, breaks, cycles,
 * scraps, reworks, stops and work times over an interval. It is rebuilt either from a file, under
 * a shared lock, or from a base64 string. Both paths deserialize inside
 * CompressedBase.RunWithoutChangeRegistration, then call ApplyPackedTimeZone and Initialize in
 * that order. Initialize gives missing IDs to scraps and reworks and links each work time's child
 * items back to that work time.
 */
using DataRepositoryShared;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;

namespace Library.DataProxy.Model
{
    [ProtoContract]
    public partial class DataPackage
    {
        public DataPackage() { }
        public DataPackage(Guid producingUnitID, DateTime intervalStart, DateTime intervalEnd)
        {
            this.ProducingUnitID = producingUnitID;
            this.IntervalStart = intervalStart;
            this.IntervalEnd = intervalEnd;
        }

        /// <summary>
        /// Assigns a new Guid only when ID is Guid.Empty, so existing IDs survive and repeated
        /// calls leave an item unchanged.
        /// </summary>
        static void EnsureItemId(CompressedBase item)
        {
            if (item.ID != System.Guid.Empty) return;
            item.ID = Guid.NewGuid();
        }

        public static DataPackage DeserializeFile(string fileName)
        {
            // The existence check and the open happen under the same lock, so callers sharing
            // lockVariable read files one at a time.
            lock (lockVariable)
            {
                if (File.Exists(fileName))
                {
                    using (FileStream file = File.Open(fileName, FileMode.Open))
                    {
                        DataPackage package = null;
                        CompressedBase.RunWithoutChangeRegistration(() =>
                        {
                            package = Serializer.Deserialize<DataPackage>(file);
                            package.ApplyPackedTimeZone();
                            package.Initialize();
                        });

                        return package;
                    }
                }
                else
                {
                    // A missing file yields null instead of throwing, so callers must check the
                    // result.
                    return null;
                }
            }
        }

        public void Initialize()
        {
            foreach (CompressedScrap scrap in Scraps)
            {
                EnsureItemId(scrap);
            }

            foreach (CompressedRework rework in Reworks)
            {
                EnsureItemId(rework);
            }

            // Initialize iterates these lists without null checks and relies on the property
            // initializers below. A null ProductionData is skipped.
            foreach (CompressedProducingUnitWorkTime workTimeRef in this.WorkTimes)
            {
                workTimeRef.ProductionData?.SetParent(workTimeRef);

                foreach (CompressedScrap scrap in workTimeRef.ProducingUnitWorkTimeScraps)
                {
                    EnsureItemId(scrap);
                    // The entity type is overwritten with the work-time-scoped value and the back
                    // reference is set. Top-level Scraps and Reworks above only receive IDs.
                    scrap.EntityTypeID = RSEntityTypes.RSProducingUnitWorkTimeScrap;
                    scrap.ProducingUnitWorkTime = workTimeRef;
                }

                foreach (CompressedRework rework in workTimeRef.ProducingUnitWorkTimeReworks)
                {
                    EnsureItemId(rework);
                    rework.EntityTypeID = RSEntityTypes.RSProducingUnitWorkTimeRework;
                    rework.ProducingUnitWorkTime = workTimeRef;
                }
                // Produced units get a type and a parent but no ID.
                foreach (CompressedWorkTimeCycle workTimeCycle in workTimeRef.ProducingUnitWorkTimeProducedUnits)
                {
                    workTimeCycle.EntityTypeID = RSEntityTypes.RSProducingUnitWorkTimeProducedUnit;
                    workTimeCycle.ProducingUnitWorkTime = workTimeRef;
                }
            }
        }

        public static DataPackage Deserialize(string Data)
        {
            // Convert.FromBase64String throws FormatException on invalid input and
            // ArgumentNullException on null.
            using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(Data)))
            {
                DataPackage package = null;
                CompressedBase.RunWithoutChangeRegistration(() =>
                {
                    package = Serializer.Deserialize<DataPackage>(stream);
                    package.ApplyPackedTimeZone();
                    package.Initialize();
                });

                return package;
            }
        }

        /// <summary>
        /// Returns the shared static dictionary itself, so changes made by any caller are visible
        /// to all callers.
        /// </summary>
        public static Dictionary<System.Guid, DateTime> EarliestDataLoaded
        {
            get
            {
                return earliestDataLoaded;
            }
        }

        /// <summary>
        /// These ProtoMember numbers are the wire field tags. Renumbering them makes previously
        /// serialized packages read into the wrong fields.
        /// </summary>
        [ProtoMember(1)]
        public System.Guid ProducingUnitID { get; set; }

        [ProtoMember(2)]
        public DateTime IntervalStart { get; set; }

        [ProtoMember(3)]
        public DateTime IntervalEnd { get; set; }

        [ProtoMember(4)]
        public List<CompressedShiftInstance> Shifts { get; set; } = new List<CompressedShiftInstance>();

        [ProtoMember(5)]
        public List<CompressedShiftBreak> Breaks { get; set; } = new List<CompressedShiftBreak>();

        [ProtoMember(6)]
        public List<CompressedCycle> Cycles { get; set; } = new List<CompressedCycle>();

        [ProtoMember(7)]
        public List<CompressedScrap> Scraps { get; set; } = new List<CompressedScrap>();

        [ProtoMember(8)]
        public List<CompressedRework> Reworks { get; set; } = new List<CompressedRework>();

        [ProtoMember(9)]
        public List<CompressedStop> Stops { get; set; } = new List<CompressedStop>();

        [ProtoMember(10)]
        public List<CompressedProducingUnitWorkTime> WorkTimes { get; set; } = new List<CompressedProducingUnitWorkTime>();

        [ProtoMember(11)]
        public string TimeZoneId { get; set; }
    }
}
