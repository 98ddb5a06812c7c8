/*
 * Defines protobuf-serializable records for production data on a producing unit: cycles, work-time
 * cycles, scrap, rework and stops, each deriving from CompressedBase. Every class keeps its
 * persisted state in private fields tagged with ProtoMember. The public properties read those
 * fields directly and route writes through SetSerializedProperty, while reference properties turn
 * a stored ID into a proxy item with GetModelItem and back with SetReferenceProperty. Type
 * identity comes from EntityTypeID and BaseTypeID getters that return constants and ignore
 * assignment. GetChangeEntityTypeID supplies the change-tracking type, which for scrap, rework and
 * work-time cycles depends on whether ProducingUnitWorkTime is set, and those three classes send
 * both change registration and saves to RegisterNestedWorkTimeChange.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using ALNEVIO.RSProduction.Data;
using DataRepositoryShared;
using Library.DataProxy;

using ProtoBuf;
using ALNEVIO.RSProduction.Framework.Data.Model;


namespace Library.DataProxy.Model
{
    /// <summary>
    /// An RS producing unit cycle without EF attributes.
    /// </summary>
    [ProtoContract]
    public class CompressedCycle : CompressedBase, ICompressedProductionItem 
    {
        /// <summary>
        /// The ProtoMember numbers are the field keys on the wire, so changing or reusing one makes
        /// earlier serialized cycles read into the wrong field or drop the value. protobuf-net
        /// fills these private fields directly, so deserialization does not go through
        /// SetSerializedProperty. Quantity is a 64-bit integer here, while the other production
        /// classes use Double.
        /// </summary>
        [ProtoMember(1)]
        private Int64 quantity;
        [ProtoMember(2)]
        private DateTime? timeStamp;
        [ProtoMember(3)]
        private DateTime? lastTimeStamp;
        [ProtoMember(4)]
        private Guid producingUnitID;
        [ProtoMember(5)]
        private Double maxCycleTime;
        [ProtoMember(6)]
        private Double minCycleTime;
        /// <summary>
        /// Tag numbers are per class, so the same number means different fields in the other
        /// classes here. A new field in this class needs a tag not yet used in it, such as 8.
        /// </summary>
        [ProtoMember(7)]
        private Guid id;

        #region ICompressedEntity

        /// <summary>
        /// Both type IDs are fixed to RSProducingUnitCycle. The setters are empty, so an assignment
        /// is silently dropped and the getter keeps returning the constant.
        /// </summary>
        public override Guid EntityTypeID
        {
            get
            {
                return RSEntityTypes.RSProducingUnitCycle;
            }
            set
            {

            }
        }

        public override Guid BaseTypeID
        {
            get
            {
                return RSEntityTypes.RSProducingUnitCycle;
            }
            set
            {

            }
        }

        /// <summary>
        /// Change tracking for a cycle always uses RSCompressedCycle, unlike the scrap, rework and
        /// work-time classes, which switch on ProducingUnitWorkTime. This class overrides neither
        /// RegisterCompressedEntityChange nor OnSave, so it keeps CompressedBase's behaviour for
        /// both.
        /// </summary>
        protected override Guid GetChangeEntityTypeID()
        {
            return RSEntityTypes.RSCompressedCycle;
        }

        #endregion ICompressedEntity

        #region Model Properties

        /// <summary>
        /// Gets or sets the Quantity.
        /// </summary>
        /// <value>
        /// The Quantity
        /// </value>
        public Int64 Quantity
        {
            get
            {
                return this.quantity;
            }

            set
            {
                // The property name is passed as a string literal rather than with nameof, so
                // renaming the property leaves it unchanged; the same holds for every setter in
                // this document.
                this.SetSerializedProperty(ref this.quantity, value, "Quantity");
            }
        }

        /// <summary>
        /// Gets or sets the TimeStamp.
        /// </summary>
        /// <value>
        /// The TimeStamp
        /// </value>
        public DateTime? TimeStamp
        {
            get
            {
                return this.timeStamp;
            }

            set
            {
                this.SetSerializedProperty(ref this.timeStamp, value, "TimeStamp");
            }
        }

        /// <summary>
        /// Gets or sets the LastTimeStamp.
        /// </summary>
        /// <value>
        /// The LastTimeStamp
        /// </value>
        public DateTime? LastTimeStamp
        {
            get
            {
                return this.lastTimeStamp;
            }

            set
            {
                this.SetSerializedProperty(ref this.lastTimeStamp, value, "LastTimeStamp");
            }
        }

        /// <summary>
        /// Gets or sets the ProducingUnitID.
        /// </summary>
        /// <value>
        /// The ProducingUnitID
        /// </value>
        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public Guid ProducingUnitID
        {
            get
            {
                return this.producingUnitID;
            }

            set
            {
                this.SetSerializedProperty(ref this.producingUnitID, value, "ProducingUnitID");
            }
        }

        /// <summary>
        /// Gets or sets the MaxCycleTime.
        /// </summary>
        /// <value>
        /// The MaxCycleTime
        /// </value>
        public Double MaxCycleTime
        {
            get
            {
                return this.maxCycleTime;
            }

            set
            {
                // MinCycleTime and MaxCycleTime are set independently, and neither setter compares
                // the two values, so their order is up to the caller.
                this.SetSerializedProperty(ref this.maxCycleTime, value, "MaxCycleTime");
            }
        }

        /// <summary>
        /// Gets or sets the MinCycleTime.
        /// </summary>
        /// <value>
        /// The MinCycleTime
        /// </value>
        public Double MinCycleTime
        {
            get
            {
                return this.minCycleTime;
            }

            set
            {
                this.SetSerializedProperty(ref this.minCycleTime, value, "MinCycleTime");
            }
        }

        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        /// <value>
        /// The ID
        /// </value>
        public override Guid ID
        {
            get
            {
                return this.id;
            }

            set
            {
                this.SetSerializedProperty(ref this.id, value, "ID");
            }
        }

        /// <summary>
        /// Gets or sets the ProducingUnitWorkTime.
        /// </summary>
        /// <value>
        /// The ProducingUnitWorkTime
        /// </value>
        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public IRSProxyItem ProducingUnitWorkTime { get; set; }

        /// <summary>
        /// Gets or sets the ProducingUnit.
        /// </summary>
        /// <value>
        /// The ProducingUnit
        /// </value>
        public IRSProxyItem ProducingUnit
        {
            // The class holds no reference to the producing unit item, only its ID, so this getter
            // always resolves from the current ProducingUnitID.
            get
            {
                return GetModelItem(this.ProducingUnitID);
            }
            set
            {
                // The setter writes through the producingUnitID field by reference and names the
                // change "ProducingUnit", the reference name, not "ProducingUnitID" as the ID
                // setter does.
                SetReferenceProperty(ref this.producingUnitID, "ProducingUnit", value);
            }
        }

        /// <summary>
        /// Gets the ProductionUnit.
        /// </summary>
        /// <value>
        /// The ProductionUnit
        /// </value>
        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public IRSProxyItem ProductionUnit
        {
            // A cycle stores no production unit or station ID, so these read-only getters have
            // nothing to resolve and always return null; callers have to handle null.
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the Station.
        /// </summary>
        /// <value>
        /// The Station
        /// </value>
        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public IRSProxyItem Station
        {
            // Station, like ProducingUnitWorkTime and DisableStopHandling, carries no ProtoMember
            // tag. The latter two are plain in-memory values, so a deserialized cycle has them at
            // their defaults, null and false.
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the disable stop handling
        /// </summary>
        /// <value>
        /// disable or enable
        /// </value>
        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public bool DisableStopHandling { get; set; }

        #endregion Local Properties

        #region ICaption

        public override String Caption
        {
            get
            {
                // Nullable DateTime.ToString formats the value with the current culture, so the
                // caption text varies with the machine's settings; a cycle with no TimeStamp shows
                // "N/A". The setter below ignores assignments.
                return (this.TimeStamp != null) ? this.TimeStamp.ToString() : "N/A";
            }
            set
            {
            }
        }

        #endregion ICaption
    }

    /// <summary>
    /// An RS producing unit cycle without EF attributes.
    /// </summary>
    [ProtoContract]
    public class CompressedWorkTimeCycle : CompressedBase, ICompressedProductionItem
    {
        /// <summary>
        /// Tags 1 to 3 match CompressedCycle, but Quantity is Double and tag 4 holds the ID. A
        /// work-time cycle stores no producing unit and no min or max cycle time.
        /// </summary>
        [ProtoMember(1)]
        private Double quantity;
        [ProtoMember(2)]
        private DateTime? timeStamp;
        [ProtoMember(3)]
        private DateTime? lastTimeStamp;
        [ProtoMember(4)]
        private Guid id;

        #region ICompressedEntity

        /// <summary>
        /// Reports the same RSProducingUnitCycle for both IDs as CompressedCycle does, so the two
        /// classes cannot be told apart by EntityTypeID or BaseTypeID; GetChangeEntityTypeID is
        /// where they differ.
        /// </summary>
        public override Guid EntityTypeID
        {
            get
            {
                return RSEntityTypes.RSProducingUnitCycle;
            }
            set
            {

            }
        }

        public override Guid BaseTypeID
        {
            get
            {
                return RSEntityTypes.RSProducingUnitCycle;
            }
            set
            {

            }
        }

        /// <summary>
        /// With ProducingUnitWorkTime null the change type is RSCompressedWorkTimeCycle, otherwise
        /// RSCompressedProducingUnitWorkTimeProducedUnit. ProducingUnitWorkTime is not serialized,
        /// so after deserialization it is null and the first branch applies until it is assigned
        /// again.
        /// </summary>
        protected override Guid GetChangeEntityTypeID()
        {
            if (this.ProducingUnitWorkTime == null)
            {
                return RSEntityTypes.RSCompressedWorkTimeCycle;
            }
            else
            {
                return RSEntityTypes.RSCompressedProducingUnitWorkTimeProducedUnit;
            }

        }

        /// <summary>
        /// Ignores propertyName and forwards only the delete flag. Every property change, whichever
        /// property it is, therefore takes the same RegisterNestedWorkTimeChange path.
        /// </summary>
        internal override void RegisterCompressedEntityChange(string propertyName = null, bool delete = false)
        {
            this.RegisterNestedWorkTimeChange(delete);
        }

        #endregion ICompressedEntity

        #region Model Properties

        /// <summary>
        /// Gets or sets the Quantity.
        /// </summary>
        /// <value>
        /// The Quantity
        /// </value>
        public Double Quantity
        {
            get
            {
                return this.quantity;
            }

            set
            {
                this.SetSerializedProperty(ref this.quantity, value, "Quantity");
            }
        }

        /// <summary>
        /// Gets or sets the TimeStamp.
        /// </summary>
        /// <value>
        /// The TimeStamp
        /// </value>
        public DateTime? TimeStamp
        {
            get
            {
                return this.timeStamp;
            }

            set
            {
                this.SetSerializedProperty(ref this.timeStamp, value, "TimeStamp");
            }
        }

        /// <summary>
        /// Gets or sets the LastTimeStamp.
        /// </summary>
        /// <value>
        /// The LastTimeStamp
        /// </value>
        public DateTime? LastTimeStamp
        {
            get
            {
                return this.lastTimeStamp;
            }

            set
            {
                this.SetSerializedProperty(ref this.lastTimeStamp, value, "LastTimeStamp");
            }
        }

        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        /// <value>
        /// The ID
        /// </value>
        public override Guid ID
        {
            get
            {
                return this.id;
            }

            set
            {
                this.SetSerializedProperty(ref this.id, value, "ID");
            }
        }

        /// <summary>
        /// Gets or sets the ProducingUnitWorkTime.
        /// </summary>
        /// <value>
        /// The ProducingUnitWorkTime
        /// </value>
        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public IRSProxyItem ProducingUnitWorkTime { get; set; }

        #endregion Local Properties

        #region ICaption

        public override String Caption
        {
            get
            {
                return (this.TimeStamp != null) ? this.TimeStamp.ToString() : "N/A";
            }
            set
            {
            }
        }

        #endregion ICaption

        /// <summary>
        /// Does not call base.OnSave(), so saving goes only through RegisterNestedWorkTimeChange.
        /// Called without an argument, it uses that method's default for delete, whereas
        /// RegisterCompressedEntityChange passes its own flag through.
        /// </summary>
        public override void OnSave()
        {
            this.RegisterNestedWorkTimeChange();
        }
    }

    /// <summary>
    /// An RS scrap without EF attributes.
    /// </summary>
    [ProtoContract]
    public class CompressedScrap : CompressedBase, ICompressedProductionItem
    {
        /// <summary>
        /// Scrap keeps the shared tags 1 to 3, then adds an optional reason, the producing unit, a
        /// signal flag and a comment, with the ID last at tag 8.
        /// </summary>
        [ProtoMember(1)]
        private Double quantity;
        [ProtoMember(2)]
        private DateTime? timeStamp;
        [ProtoMember(3)]
        private DateTime? lastTimeStamp;
        /// <summary>
        /// Nullable, so a scrap may have no reason. ScrapReason then passes a null ID to
        /// GetModelItem, and what it returns in that case is up to GetModelItem.
        /// </summary>
        [ProtoMember(4)]
        private Guid? scrapReasonID;
        [ProtoMember(5)]
        private Guid producingUnitID;
        [ProtoMember(6)]
        private Boolean addedBySignal;
        /// <summary>
        /// protobuf-net does not write a null string, so a null comment is read back as null rather
        /// than as an empty string.
        /// </summary>
        [ProtoMember(7)]
        private String comment;
        [ProtoMember(8)]
        private Guid id;

        #region ICompressedEntity

        /// <summary>
        /// EntityTypeID is RSProducingUnitScrap but BaseTypeID is RSScrapBase, so scrap, unlike the
        /// cycle classes, reports a base type distinct from its own type.
        /// </summary>
        public override Guid EntityTypeID
        {
            get
            {
                return RSEntityTypes.RSProducingUnitScrap;
            }
            set
            {

            }
        }

        public override Guid BaseTypeID
        {
            get
            {
                return RSEntityTypes.RSScrapBase;
            }
            set
            {

            }
        }

        /// <summary>
        /// The change type is RSCompressedScrap without a work time and
        /// RSCompressedProducingUnitWorkTimeScrap with one. ProducingUnitWorkTime is a plain
        /// auto-property, so assigning it raises no change of its own, yet it decides which change
        /// type later registrations use.
        /// </summary>
        protected override Guid GetChangeEntityTypeID()
        {
            if(this.ProducingUnitWorkTime == null)
            {
                return RSEntityTypes.RSCompressedScrap;
            }
            else
            {
                return RSEntityTypes.RSCompressedProducingUnitWorkTimeScrap;
            }            
        }

        /// <summary>
        /// As in the work-time cycle, the property name is dropped and only delete is forwarded.
        /// </summary>
        internal override void RegisterCompressedEntityChange(string propertyName = null, bool delete = false)
        {
            this.RegisterNestedWorkTimeChange(delete);
        }

        #endregion ICompressedEntity

        #region Model Properties

        /// <summary>
        /// Gets or sets the Quantity.
        /// </summary>
        /// <value>
        /// The Quantity
        /// </value>
        public Double Quantity
        {
            get
            {
                return this.quantity;
            }

            set
            {
                this.SetSerializedProperty(ref this.quantity, value, "Quantity");
            }
        }

        /// <summary>
        /// Gets or sets the TimeStamp.
        /// </summary>
        /// <value>
        /// The TimeStamp
        /// </value>
        public DateTime? TimeStamp
        {
            get
            {
                return this.timeStamp;
            }

            set
            {
                this.SetSerializedProperty(ref this.timeStamp, value, "TimeStamp");
            }
        }

        /// <summary>
        /// Gets or sets the LastTimeStamp.
        /// </summary>
        /// <value>
        /// The LastTimeStamp
        /// </value>
        public DateTime? LastTimeStamp
        {
            get
            {
                return this.lastTimeStamp;
            }

            set
            {
                this.SetSerializedProperty(ref this.lastTimeStamp, value, "LastTimeStamp");
            }
        }

        /// <summary>
        /// Gets or sets the ScrapReasonID.
        /// </summary>
        /// <value>
        /// The ScrapReasonID
        /// </value>
        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public Guid? ScrapReasonID
        {
            get
            {
                return this.scrapReasonID;
            }

            set
            {
                this.SetSerializedProperty(ref this.scrapReasonID, value, "ScrapReasonID");
            }
        }

        /// <summary>
        /// Gets or sets the ScrapReason.
        /// </summary>
        /// <value>
        /// The ScrapReason
        /// </value>
        public IRSProxyItem ScrapReason
        {
            get
            {
                return GetModelItem(this.ScrapReasonID);
            }
            set
            {
                // Writes the reason through scrapReasonID under the name "ScrapReason", so the
                // nullable ID field and this reference property stay two views of one stored
                // value.
                SetReferenceProperty(ref this.scrapReasonID, "ScrapReason", value);
            }
        }

        /// <summary>
        /// Gets or sets the ProducingUnitID.
        /// </summary>
        /// <value>
        /// The ProducingUnitID
        /// </value>
        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public Guid ProducingUnitID
        {
            get
            {
                return this.producingUnitID;
            }

            set
            {
                this.SetSerializedProperty(ref this.producingUnitID, value, "ProducingUnitID");
            }
        }

        /// <summary>
        /// Gets or sets the AddedBySignal.
        /// </summary>
        /// <value>
        /// The AddedBySignal
        /// </value>
        public Boolean AddedBySignal
        {
            get
            {
                return this.addedBySignal;
            }

            set
            {
                this.SetSerializedProperty(ref this.addedBySignal, value, "AddedBySignal");
            }
        }

        /// <summary>
        /// Gets or sets the Comment.
        /// </summary>
        /// <value>
        /// The Comment
        /// </value>
        public String Comment
        {
            get
            {
                return this.comment;
            }

            set
            {
                this.SetSerializedProperty(ref this.comment, value, "Comment");
            }
        }

        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        /// <value>
        /// The ID
        /// </value>
        public override Guid ID
        {
            get
            {
                return this.id;
            }

            set
            {
                this.SetSerializedProperty(ref this.id, value, "ID");
            }
        }

        /// <summary>
        /// Gets or sets the ProducingUnitWorkTime.
        /// </summary>
        /// <value>
        /// The ProducingUnitWorkTime
        /// </value>
        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public IRSProxyItem ProducingUnitWorkTime { get; set; }

        /// <summary>
        /// Gets or sets the ProducingUnit.
        /// </summary>
        /// <value>
        /// The ProducingUnit
        /// </value>
        public IRSProxyItem ProducingUnit
        {
            get
            {
                return GetModelItem(this.ProducingUnitID);
            }
            set
            {
                SetReferenceProperty(ref this.producingUnitID, "ProducingUnit", value);
            }
        }

        #endregion Local Properties

        #region ICaption

        public override String Caption
        {
            get
            {

                return (this.TimeStamp != null) ? this.TimeStamp.ToString() : "N/A";
            }
            set
            {
            }
        }

        #endregion ICaption

        /// <summary>
        /// As with the work-time cycle, base.OnSave() is not called, and saving a scrap goes only
        /// through RegisterNestedWorkTimeChange.
        /// </summary>
        public override void OnSave()
        {
            this.RegisterNestedWorkTimeChange();
        }
    }

    /// <summary>
    /// An RS rework without EF attributes.
    /// </summary>
    [ProtoContract]
    public class CompressedRework : CompressedBase, ICompressedProductionItem
    {
        /// <summary>
        /// Rework has the same field types and tag numbers as CompressedScrap, with reworkReasonID
        /// at tag 4 in place of the scrap reason, so the two serialized forms line up tag for tag.
        /// </summary>
        [ProtoMember(1)]
        private Double quantity;
        [ProtoMember(2)]
        private DateTime? timeStamp;
        [ProtoMember(3)]
        private DateTime? lastTimeStamp;
        [ProtoMember(4)]
        private Guid? reworkReasonID;
        [ProtoMember(5)]
        private Guid producingUnitID;
        [ProtoMember(6)]
        private Boolean addedBySignal;
        [ProtoMember(7)]
        private String comment;
        [ProtoMember(8)]
        private Guid id;

        #region ICompressedEntity

        public override Guid EntityTypeID
        {
            get
            {
                return RSEntityTypes.RSProducingUnitRework;
            }
            set
            {

            }
        }

        public override Guid BaseTypeID
        {
            get
            {
                // Each read parses this literal into a new Guid. It is the only type ID in this
                // document not taken from RSEntityTypes, so a search for RSEntityTypes members
                // will not find it.
                return new Guid("8f2435d8-62e5-47fb-a869-a5726d971ba4");
                
            }
            set
            {

            }
        }

        /// <summary>
        /// RSCompressedRework without a work time and RSCompressedProducingUnitWorkTimeRework with
        /// one, following the same switch as scrap and the work-time cycle.
        /// </summary>
        protected override Guid GetChangeEntityTypeID()
        {
            if (this.ProducingUnitWorkTime == null)
            {
                return RSEntityTypes.RSCompressedRework;
            }
            else
            {
                return RSEntityTypes.RSCompressedProducingUnitWorkTimeRework;
            }
            
        }
        internal override void RegisterCompressedEntityChange(string propertyName = null, bool delete = false)
        {
            this.RegisterNestedWorkTimeChange(delete);
        }

        #endregion ICompressedEntity

        #region Model Properties

        /// <summary>
        /// Gets or sets the Quantity.
        /// </summary>
        /// <value>
        /// The Quantity
        /// </value>
        public Double Quantity
        {
            get
            {
                return this.quantity;
            }

            set
            {
                this.SetSerializedProperty(ref this.quantity, value, "Quantity");
            }
        }

        /// <summary>
        /// Gets or sets the TimeStamp.
        /// </summary>
        /// <value>
        /// The TimeStamp
        /// </value>
        public DateTime? TimeStamp
        {
            get
            {
                return this.timeStamp;
            }

            set
            {
                this.SetSerializedProperty(ref this.timeStamp, value, "TimeStamp");
            }
        }

        /// <summary>
        /// Gets or sets the LastTimeStamp.
        /// </summary>
        /// <value>
        /// The LastTimeStamp
        /// </value>
        public DateTime? LastTimeStamp
        {
            get
            {
                return this.lastTimeStamp;
            }

            set
            {
                this.SetSerializedProperty(ref this.lastTimeStamp, value, "LastTimeStamp");
            }
        }

        /// <summary>
        /// Gets or sets the ReworkReasonID.
        /// </summary>
        /// <value>
        /// The ReworkReasonID
        /// </value>
        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public Guid? ReworkReasonID
        {
            get
            {
                return this.reworkReasonID;
            }

            set
            {
                // The reason ID may be null, as with scrap; ReworkReason reads and writes this
                // same field.
                this.SetSerializedProperty(ref this.reworkReasonID, value, "ReworkReasonID");
            }
        }

        /// <summary>
        /// Gets or sets the ReworkReason.
        /// </summary>
        /// <value>
        /// The ReworkReason
        /// </value>
        public IRSProxyItem ReworkReason
        {
            get
            {
                return GetModelItem(this.ReworkReasonID);
            }
            set
            {
                SetReferenceProperty(ref this.reworkReasonID, "ReworkReason", value);
            }
        }

        /// <summary>
        /// Gets or sets the ProducingUnitID.
        /// </summary>
        /// <value>
        /// The ProducingUnitID
        /// </value>
        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public Guid ProducingUnitID
        {
            get
            {
                return this.producingUnitID;
            }

            set
            {
                this.SetSerializedProperty(ref this.producingUnitID, value, "ProducingUnitID");
            }
        }

        /// <summary>
        /// Gets or sets the AddedBySignal.
        /// </summary>
        /// <value>
        /// The AddedBySignal
        /// </value>
        public Boolean AddedBySignal
        {
            get
            {
                return this.addedBySignal;
            }

            set
            {
                this.SetSerializedProperty(ref this.addedBySignal, value, "AddedBySignal");
            }
        }

        /// <summary>
        /// Gets or sets the Comment.
        /// </summary>
        /// <value>
        /// The Comment
        /// </value>
        public String Comment
        {
            get
            {
                return this.comment;
            }

            set
            {
                this.SetSerializedProperty(ref this.comment, value, "Comment");
            }
        }

        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        /// <value>
        /// The ID
        /// </value>
        public override Guid ID
        {
            get
            {
                return this.id;
            }

            set
            {
                this.SetSerializedProperty(ref this.id, value, "ID");
            }
        }

        /// <summary>
        /// Gets or sets the ProducingUnit.
        /// </summary>
        /// <value>
        /// The ProducingUnit
        /// </value>
        public IRSProxyItem ProducingUnit
        {
            get
            {
                return GetModelItem(this.ProducingUnitID);
            }
            set
            {
                SetReferenceProperty(ref this.producingUnitID, "ProducingUnit", value);
            }
        }

        /// <summary>
        /// Gets or sets the ProducingUnitWorkTime.
        /// </summary>
        /// <value>
        /// The ProducingUnitWorkTime
        /// </value>
        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public IRSProxyItem ProducingUnitWorkTime { get; set; }

        #endregion Local Properties

        #region ICaption

        public override String Caption
        {
            get
            {

                return (this.TimeStamp != null) ? this.TimeStamp.ToString() : "N/A";
            }
            set
            {
            }
        }

        #endregion ICaption

        /// <summary>
        /// Like scrap, this replaces base.OnSave() rather than extending it.
        /// </summary>
        public override void OnSave()
        {
            this.RegisterNestedWorkTimeChange();
        }
    }

    /// <summary>
    /// Records a stop on a producing unit as an interval with a start, an optional end, an optional
    /// station and stop reason, and a comment. It implements ICompressedIntervalItem rather than
    /// ICompressedProductionItem and has no work-time link. It also overrides neither
    /// RegisterCompressedEntityChange nor OnSave, so both keep CompressedBase's behaviour.
    /// </summary>
    [ProtoContract]
    public class CompressedStop : CompressedBase, ICompressedIntervalItem
    {
        /// <summary>
        /// Unlike the production classes, the ID here is tag 1 and the producing unit is last at
        /// tag 7.
        /// </summary>
        [ProtoMember(1)]
        private Guid id;
        /// <summary>
        /// IntervalStart is a non-nullable DateTime, so a stop always has a start,
        /// DateTime.MinValue if never set, while intervalEnd may be null. The setters do not
        /// compare start and end, so their order is up to the caller.
        /// </summary>
        [ProtoMember(2)]
        private DateTime intervalStart;
        [ProtoMember(3)]
        private DateTime? intervalEnd;
        [ProtoMember(4)]
        private String comment;
        [ProtoMember(5)]
        private Guid? stationID;
        [ProtoMember(6)]
        private Guid? stopReasonID;
        [ProtoMember(7)]
        private Guid producingUnitID;

        #region ICompressedEntity

        /// <summary>
        /// The change type is always RSCompressedStop, while EntityTypeID and BaseTypeID below are
        /// both RSCategorizedStop, with setters that ignore assignment.
        /// </summary>
        protected override Guid GetChangeEntityTypeID()
        {
            return RSEntityTypes.RSCompressedStop;
        }

        public override Guid ID
        {
            get
            {
                return this.id;
            }
            set
            {
                SetSerializedProperty(ref this.id, value, "ID");
            }
        }

        public override Guid EntityTypeID
        {
            get
            {
                return RSEntityTypes.RSCategorizedStop;
            }

            set
            {
                
            }
        }

        public override Guid BaseTypeID
        {
            get
            {
                return RSEntityTypes.RSCategorizedStop;
            }
            set
            {
                
            }
        }

        #endregion ICompressedEntity

        #region EF model properties
        
        public DateTime IntervalStart
        {
            get
            {
                return this.intervalStart;
            }
            set
            {
                SetSerializedProperty(ref this.intervalStart, value, "IntervalStart");
            }
        }

        public DateTime? IntervalEnd
        {
            get
            {
                return this.intervalEnd;
            }
            set
            {
                SetSerializedProperty(ref this.intervalEnd, value, "IntervalEnd");
            }
        }

        public String Comment
        {
            get
            {
                return this.comment;
            }
            set
            {
                SetSerializedProperty(ref this.comment, value, "Comment");
            }
        }

        /// <summary>
        /// StationID and StopReasonID are nullable and hidden from generated UI by the Browsable
        /// and Display attributes. The Station and StopReason properties below resolve them to
        /// proxy items.
        /// </summary>
        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public Guid? StationID
        {
            get
            {
                return this.stationID;
            }
            set
            {
                SetSerializedProperty(ref this.stationID, value, "StationID");
            }
        }

        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public Guid? StopReasonID
        {
            get
            {
                return this.stopReasonID;
            }
            set
            {
                SetSerializedProperty(ref this.stopReasonID, value, "StopReasonID");
            }
        }

        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public Guid ProducingUnitID
        {
            get
            {
                return this.producingUnitID;
            }
            set
            {
                SetSerializedProperty(ref this.producingUnitID, value, "ProducingUnitID");
            }
        }

        #endregion EF model properties

        #region Local Properties

        /// <summary>
        /// Gets or sets the IsManuallySplit.
        /// </summary>
        /// <value>
        /// The IsManuallySplit
        /// </value>
        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public Boolean IsManuallySplit { get; set; }

        /// <summary>
        /// Gets or sets the ProducingUnit.
        /// </summary>
        /// <value>
        /// The ProducingUnit
        /// </value>
        public IRSProxyItem ProducingUnit
        {
            get
            {
                // IsManuallySplit above has no ProtoMember tag, so it is not serialized and reads
                // false on a deserialized stop.
                return GetModelItem(this.ProducingUnitID);
            }
            set
            {
                SetReferenceProperty(ref this.producingUnitID, "ProducingUnit", value);
            }
        }


        /// <summary>
        /// Gets or sets the Station.
        /// </summary>
        /// <value>
        /// The Station
        /// </value>
        public IRSProxyItem Station
        {
            get
            {
                return GetModelItem(this.StationID);
            }
            set
            {
                // The change is named "Station", and a station may be absent because stationID is
                // nullable.
                SetReferenceProperty(ref this.stationID, "Station", value);
            }
        }

        /// <summary>
        /// Gets or sets the StopReason.
        /// </summary>
        /// <value>
        /// The StopReason
        /// </value>
        public IRSProxyItem StopReason
        {
            get
            {
                return GetModelItem(this.StopReasonID);
            }
            set
            {
                SetReferenceProperty(ref this.stopReasonID, "StopReason", value);
            }
        }

        #endregion Local Properties

        #region ICaption

        public override String Caption
        {
            get
            {
                // IntervalStart can never be null, so unlike the other classes there is no "N/A"
                // case. An unset start shows DateTime.MinValue, formatted with the current
                // culture.
                return this.IntervalStart.ToString();
            }

            set
            {

            }
        }

        #endregion ICaption


    }

}
