/*
 * Holds a protobuf-serialized shift break: an interval start, an optional end and the producing
 * unit it belongs to, exposed through ICompressedIntervalItem. Changes to these values go through
 * SetSerializedProperty. ProducingUnit resolves ProducingUnitID via GetModelItem and stores only
 * the ID when assigned. The ID is kept outside the protobuf fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using ProtoBuf;
using DataRepositoryShared;

namespace Library.DataProxy.Model
{
    [ProtoContract]
    public class CompressedShiftBreak : CompressedBase, ICompressedIntervalItem
    {
        /// <summary>
        /// Protobuf field numbers 1 to 3 define the stored layout; the id below has no number.
        /// </summary>
        [ProtoMember(1)]
        private DateTime intervalStart;
        [ProtoMember(2)]
        private DateTime? intervalEnd;

        [ProtoMember(3)]
        private Guid producingUnitID;

        /// <summary>
        /// Not a ProtoMember, so it is not written with the other fields; each instance starts with
        /// a fresh random Guid from this initializer.
        /// </summary>
        private Guid id = System.Guid.NewGuid();
        
        /// <summary>
        /// Change tracking uses the compressed type, while consumers see a shift break instance
        /// whose base type is the general interval type.
        /// </summary>
        protected override Guid GetChangeEntityTypeID()
        {
            return RSEntityTypes.RSCompressedShiftBreak;
        }

        public override Guid EntityTypeID
        {
            get
            {
                return RSEntityTypes.RSShiftBreakInstance;
            }
            set
            {
                
            }
        }

        public override Guid BaseTypeID
        {
            get
            {
                return RSEntityTypes.RSInterval;
            }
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

        public override Guid ID
        {
            get { return id; }
            set
            {
                SetSerializedProperty(ref id, value);
            }
        }

        public ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem ProducingUnit
        {
            get { return GetModelItem(ProducingUnitID); }
            // Stores only the referenced item's ID under the name "ProducingUnit"; the getter
            // looks the item up again each time.
            set { SetReferenceProperty(ref producingUnitID, "ProducingUnit", value); }
        }

        public override string Caption
        {
            // DateTime.ToString uses the current culture, so the caption text varies with regional
            // settings.
            get { return IntervalStart.ToString(); }
            set
            { 
                // ignore changes
            }
        }
    }
}
