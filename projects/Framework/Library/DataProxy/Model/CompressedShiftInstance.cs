/*
 * Holds a protobuf-serialized shift: its ID, an interval with an optional end, optional shift,
 * team and weekday IDs, the producing unit ID, and two string payloads for cycle and stop data.
 * Each ID has a companion property that resolves it through GetModelItem and whose setter stores
 * only the ID through SetReferenceProperty. Name and Caption come from the caption of the resolved
 * shift type. OEE is computed on each read from the producing unit and the interval bounds.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.ComponentModel;
using ProtoBuf;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Data.Client.Model;

namespace Library.DataProxy.Model
{
    /// <summary>
    /// Zusammengepackte Schicht
    /// </summary>
    [ProtoContract]
    public class CompressedShiftInstance : CompressedBase, ICompressedIntervalItem
    {
        /// <summary>
        /// Protobuf field numbers 1 to 9 fix the stored layout; changing one makes existing data
        /// read into the wrong member.
        /// </summary>
        [ProtoMember(1)]
        private Guid id;

        [ProtoMember(2)]
        private DateTime intervalStart;

        [ProtoMember(3)]
        private DateTime? intervalEnd;

        [ProtoMember(4)]
        private Guid? shiftID;

        [ProtoMember(5)]
        private Guid? shiftTeamID;

        [ProtoMember(6)]
        private Guid? weekdayID;

        [ProtoMember(7)]
        private Guid producingUnitID;

        /// <summary>
        /// Both string payloads start as empty strings rather than null, and they stay that way
        /// unless a null value is assigned explicitly.
        /// </summary>
        [ProtoMember(8)]
        private string cycleData = "";

        [ProtoMember(9)]
        private string productionStopData = "";


        /// <summary>
        /// Change tracking uses the compressed type, which differs from the shift instance type
        /// reported by EntityTypeID.
        /// </summary>
        protected override Guid GetChangeEntityTypeID()
        {
            return RSEntityTypes.RSCompressedShiftInstance;
        }

        public override Guid ID
        {
            get { return id; }
            set
            {
                SetSerializedProperty(ref id, value);
            }
        }

        public override Guid EntityTypeID
        {
            get { return RSEntityTypes.RSShiftInstance; }
            // Type assignments are discarded here and in BaseTypeID.
            set
            {
            }
        }

        public override Guid BaseTypeID
        {
            get { return RSEntityTypes.RSInterval; }
            set
            {
            }
        }

        public DateTime IntervalStart
        {
            get
            {
                return intervalStart;
            }
            set
            {
                SetSerializedProperty(ref intervalStart, value);
            }
        }

        public DateTime? IntervalEnd
        {
            get
            {
                return intervalEnd;
            }
            set
            {
                SetSerializedProperty(ref intervalEnd, value);
            }
        }

        [Browsable(false), Display(AutoGenerateField = false)]
        public Guid? ShiftID
        {
            get { return shiftID; }
            set
            {
                SetSerializedProperty(ref shiftID, value);
            }
        }

        public IRSProxyItem ShiftType
        {
            // Passes the nullable ShiftID straight to GetModelItem; ShiftTeam and Weekday do the
            // same with their IDs.
            get { return GetModelItem(ShiftID); }
            set { SetReferenceProperty(ref shiftID, "ShiftType", value); }
        }

        [Browsable(false), Display(AutoGenerateField = false)]
        public Guid? ShiftTeamID
        {
            get { return shiftTeamID; }
            set
            {
                SetSerializedProperty(ref shiftTeamID, value);
            }
        }

        public IRSProxyItem ShiftTeam
        {
            get { return GetModelItem(ShiftTeamID); }
            set { SetReferenceProperty(ref shiftTeamID, "ShiftTeam", value); }
        }

        [Browsable(false), Display(AutoGenerateField = false)]
        public Guid? WeekdayID
        {
            get { return weekdayID; }
            set
            {
                SetSerializedProperty(ref weekdayID, value);
            }
        }

        public IRSProxyItem Weekday
        {
            get { return GetModelItem(WeekdayID); }
            set { SetReferenceProperty(ref weekdayID, "Weekday", value); }
        }

        [Browsable(false), Display(AutoGenerateField = false)]
        public Guid ProducingUnitID
        {
            get
            {
                return producingUnitID;
            }
            set
            {
                SetSerializedProperty(ref producingUnitID, value);
            }
        }

        [Browsable(false), Display(AutoGenerateField = false)]
        public string CycleData
        {
            get { return cycleData; }
            set
            {
                SetSerializedProperty(ref cycleData, value);
            }
        }

        [Browsable(false), Display(AutoGenerateField = false)]
        public string ProductionStopData
        {
            get { return productionStopData; }
            set
            {
                SetSerializedProperty(ref productionStopData, value);
            }
        }

        /// <summary>
        /// Read-only, and computed from ShiftType each time rather than stored.
        /// </summary>
        [Browsable(false), Display(AutoGenerateField = false)]
        public string Name
        {
            get
            {
                // Each read of ShiftType repeats the lookup, so a successful Name call resolves
                // the shift type twice; without a shift type the result is an empty string.
                if (ShiftType == null)
                {
                    return "";
                }

                return ShiftType.Caption;
            }
        }

        public RSOEEDataItem OEE
        {
            get
            {
                // A new OEE item is requested on every access and nothing is cached; a null
                // IntervalEnd is passed through unchanged.
                return RSOEEDataItem.GetRSOEEDataItem(this.ProducingUnit, this.IntervalStart, this.IntervalEnd, false, false);
            }
        }

        public IRSProxyItem ProducingUnit
        {
            get { return GetModelItem(ProducingUnitID); }
            // Stores only the ID under the name "ProducingUnit", as the other reference properties
            // do.
            set { SetReferenceProperty(ref producingUnitID, "ProducingUnit", value); }
        }
        public override string Caption
        {
            get
            {
                // Caption mirrors Name, so it is empty whenever no shift type can be resolved.
                return Name;
            }
            set { }
        }
    }
}
