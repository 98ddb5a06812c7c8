/*
 * Holds a production settings record (OEE goal, cycle times, stop thresholds and setup values)
 * that belongs to a CompressedProducingUnitWorkTime but keeps no serialized link to it. Because
 * the parent field is excluded from protobuf, the link is restored either directly through
 * SetParent or lazily by ParentWorkTime, which scans GetLoadedCompressedWorkTimes for the work
 * time whose ProductionData is this object. ID is borrowed from that parent. Every property setter
 * goes through SetProperty, which notifies listeners and then registers a "ProductionData" change
 * on the parent unless the parent suppresses change registration. OnSave only queues the owning
 * work time through QueueOwningWorkTimeChange.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.ComponentModel;
using ProtoBuf;
using System.Runtime.CompilerServices;
using DataRepositoryShared;

namespace Library.DataProxy.Model
{
    [ProtoContract]
    public class CompressedProductionData : CompressedBase
    {
        /// <summary>
        /// Neither serialized nor shown as a generated UI field, so it is null after construction
        /// until SetParent or the ParentWorkTime getter fills it.
        /// </summary>
        [ProtoIgnore]
        [Browsable(false), Display(AutoGenerateField = false)]
        private CompressedProducingUnitWorkTime parent;

        /// <summary>
        /// Protobuf field numbers 1 to 10 define the stored layout; renumbering or reusing one
        /// makes data written earlier read into the wrong field.
        /// </summary>
        [ProtoMember(1)]
        private double goalValueOEE;

        [ProtoMember(2)]
        private bool disableCycleSignalStopHandling;


        [ProtoMember(3)]
        private double unitsPerCycle;

        [ProtoMember(4)]
        private double optimalCycleTime;

        [ProtoMember(5)]
        private double longestCycleTime;

        [ProtoMember(6)]
        private double productionStopThreshold;

        [ProtoMember(7)]
        private double shortestStopToDisplay;

        [ProtoMember(8)]
        private double assignedCycleTime;

        [ProtoMember(9)]
        private double assignedSetupTime;

        [ProtoMember(10)]
        private int setupCycles;


        /// <summary>
        /// The setters of EntityTypeID, BaseTypeID, ID and Caption discard any assignment; the
        /// getters alone determine the values.
        /// </summary>
        public override Guid EntityTypeID
        {
            get
            {
                return RSEntityTypes.RSPulseProductionData;
            }
            set
            {
                
            }
        }

        public override Guid BaseTypeID
        {
            get
            {
                return RSEntityTypes.RSProductionData;
            }
            set
            {
                // ignore
            }
        }

        /// <summary>
        /// Reads the parent field directly rather than ParentWorkTime, so it never starts the
        /// search and yields Guid.Empty while no parent has been set or resolved.
        /// </summary>
        public override Guid ID
        {
            // muss mit der ID des Parents übereinstimmen
            get { return this.parent?.ID ?? Guid.Empty; }
            set
            {
                // ignore
            }
        }

        public override string Caption
        {
            get
            {
                IRSProxyItem item; 
                // Prefers the caption of the emptyInstance entry registered for EntityTypeID, then
                // MetaEntity's caption, and falls back to an empty string when both are missing or
                // empty.
                if(emptyInstance.TryGetValue(EntityTypeID, out item)
                    && !string.IsNullOrEmpty(item.Caption))
                {
                    return item.Caption;
                }

                return MetaEntity?.Caption ?? string.Empty; 
            }
            set
            {
                // ignore
            }
        }



        /// <summary>
        /// Change tracking uses the compressed type, which differs from the EntityTypeID reported
        /// to consumers.
        /// </summary>
        protected override Guid GetChangeEntityTypeID()
        {
            return RSEntityTypes.RSCompressedProductionData;
        }

        [Browsable(false), Display(AutoGenerateField = false)]
        public CompressedProducingUnitWorkTime ParentWorkTime
        {
            get
            {
                // A failed search leaves parent null, so each later access repeats the full scan
                // until a parent is found or set.
                if (parent == null)
                {
                    parent = FindParentWorkTime();
                }

                return parent;
            }
        }

        /// <summary>
        /// Lets the owner attach itself without the scan; passing null clears the link and the next
        /// ParentWorkTime access searches again.
        /// </summary>
        public void SetParent(CompressedProducingUnitWorkTime parentWorkTime)
        {
            this.parent = parentWorkTime;
        }

        /// <summary>
        /// Da der Parent-Verweis nicht serialisiert wird, muss nach dem Editieren
        /// eigens registriert werden, welche Arbeitszeit sich zu speichern hätte... diese
        /// habe ich hier zusammengefaßt (bitte nach dem Änderung am übergeordneten Objekt aufrufen...)
        /// </summary>
        public void QueueParentWorkTimeChange()
        {
            QueueOwningWorkTimeChange(this);
        }

        /// <summary>
        /// Saving this object does nothing beyond queueing its owning work time.
        /// </summary>
        public override void OnSave()
        {
            this.QueueParentWorkTimeChange();
        }

        /// <summary>
        /// Ignores propertyName and reports the change to the parent under the fixed name
        /// "ProductionData", passing delete through; nothing happens when no parent is found.
        /// </summary>
        internal override void RegisterCompressedEntityChange(string propertyName = null, bool delete = false)
        {
            this.ParentWorkTime?.RegisterCompressedEntityChange("ProductionData", delete);
        }

        /// <summary>
        /// Raises notifications for all ten edited properties at once, but unlike SetProperty it
        /// registers no change with the parent work time.
        /// </summary>
        internal void NotifyEditedProperties()
        {
            RaisePropertyChangedInternal("GoalValueOEE");
            RaisePropertyChangedInternal("DisableCycleSignalStopHandling");
            RaisePropertyChangedInternal("UnitsPerCycle");
            RaisePropertyChangedInternal("OptimalCycleTime");
            RaisePropertyChangedInternal("LongestCycleTime");
            RaisePropertyChangedInternal("ProductionStopThreshold");
            RaisePropertyChangedInternal("ShortestStopToDisplay");
            RaisePropertyChangedInternal("AssignedCycleTime");
            RaisePropertyChangedInternal("AssignedSetupTime");
            RaisePropertyChangedInternal("SetupCycles");
        }

        private CompressedProducingUnitWorkTime FindParentWorkTime()
        {
            try
            {
                // Matches by the == comparison of the work time's ProductionData with this
                // instance, and returns the first match.
                foreach (CompressedProducingUnitWorkTime cpuwt in GetLoadedCompressedWorkTimes())
                {
                    if (cpuwt.ProductionData == this)
                    {
                        return cpuwt;
                    }
                }
            } catch
            {
                // ignore
            }
            return null;
        }

        /// <summary>
        /// Equal values end the call with no notification and no change registration; for example,
        /// setting UnitsPerCycle to 2.0 when it already holds 2.0 does nothing. Double NaN also
        /// counts as equal to NaN here.
        /// </summary>
        private void SetProperty<T>(ref T field,  T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;

            field = value;

            // The field is assigned before the notification so that handlers read the new value.
            RaisePropertyChangedInternal(propertyName);

            var parent = this.ParentWorkTime;
            // Without a parent, or while the parent suppresses registration, the change is still
            // notified locally but is not recorded for saving.
            if (parent == null || parent.IsChangeRegistrationSuppressed)
                return;

            // not all compressed properties have actually delta-change handling (makes for more efficient
            // save operations in most cases), so RegisterCompressedEntityChange would be overkill here...
            parent.RegisterCompressedEntityChange("ProductionData");
        }

        /// <summary>
        /// Each setter below relies on CallerMemberName to pass its own property name, which
        /// matches the names listed in NotifyEditedProperties.
        /// </summary>
        public double GoalValueOEE
        {
            get
            {
                return goalValueOEE;
            }
            set
            {
                SetProperty(ref goalValueOEE, value);
            }
        }

        public bool DisableCycleSignalStopHandling
        {
            get
            {
                return disableCycleSignalStopHandling;
            }
            set
            {
                SetProperty(ref disableCycleSignalStopHandling, value);
            }
        }

        public double UnitsPerCycle
        {
            get
            {
                return unitsPerCycle;
            }
            set
            {
                SetProperty(ref unitsPerCycle, value);
            }
        }

        public double OptimalCycleTime
        {
            get
            {
                return optimalCycleTime;
            }
            set
            {
                SetProperty(ref optimalCycleTime, value);
            }
        }

        public double LongestCycleTime
        {
            get
            {
                return longestCycleTime;
            }
            set
            {
                SetProperty(ref longestCycleTime, value);
            }
        }

        public double ProductionStopThreshold
        {
            get
            {
                return productionStopThreshold;
            }
            set
            {
                SetProperty(ref productionStopThreshold, value);
            }
        }

        public double ShortestStopToDisplay
        {
            get
            {
                return shortestStopToDisplay;
            }
            set
            {
                SetProperty(ref shortestStopToDisplay, value);
            }
        }

        public double AssignedCycleTime
        {
            get
            {
                return assignedCycleTime;
            }
            set
            {
                SetProperty(ref assignedCycleTime, value);
            }
        }

        public double AssignedSetupTime
        {
            get
            {
                return assignedSetupTime;
            }
            set
            {
                SetProperty(ref assignedSetupTime, value);
            }
        }

        /// <summary>
        /// The only integer setting, so it is compared exactly and never needs the NaN handling
        /// that applies to the double values.
        /// </summary>
        public int SetupCycles
        {
            get
            {
                return setupCycles;
            }
            set
            {
                SetProperty(ref setupCycles, value);
            }
        }
    }
}
