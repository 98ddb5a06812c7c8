/*
 * Holds one producing-unit work time as a protobuf-serializable compressed proxy. It carries the
 * interval, flags, referenced IDs, an owned production-data object and three owned child lists of
 * scraps, reworks and produced-unit cycles. Scalar setters go through SetSerializedProperty. Each
 * child list has a plain backing list, which is what gets serialized, and an RSReferenceCollection
 * view obtained through EnsureBoundCollection. Edits made through a view arrive in
 * OnBoundCollectionChanged and are mirrored into the backing list. Edits to the backing lists from
 * setters, attach, remove or deserialization are pushed to any existing view by
 * SyncWorkTimeCollections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Library.DataProxy.Model;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;
using ProtoBuf;

namespace Library.DataProxy.Model
{
	/// <summary>
	/// <p>Komprimierter Proxy für das von RSProductionClient</p>
	/// </summary>
	[ProtoContract]
	public class CompressedProducingUnitWorkTime : CompressedBase, ICompressedIntervalItem
	{
		#region Properties
		
		
		/// <summary>
		/// <p>ID</p> <br>
		/// </summary>		
		[ProtoMember(1)]
		private System.Guid id;
		/// <summary>
		/// <p>IntervalStart</p> <br>
		/// </summary>		
		[ProtoMember(2)]
		private System.DateTime intervalStart;
		/// <summary>
		/// <p>IntervalEnd</p> <br>
		/// </summary>		
		[ProtoMember(3)]
		private System.Nullable<System.DateTime> intervalEnd;
		/// <summary>
		/// <p>ProducingUnitWorkTimeScraps</p><p>Fremdobjektauflistung<br>Zweiseitige Beziehung zu ProducingUnitWorkTime.ID</p> <br>
		/// </summary>		
		[ProtoMember(5)]
		private System.Collections.Generic.List<CompressedScrap> producingUnitWorkTimeScraps = new System.Collections.Generic.List<CompressedScrap>();
		/// <summary>
		/// <p>ProducingUnitWorkTimeReworks</p><p>Fremdobjektauflistung<br>Zweiseitige Beziehung zu ProducingUnitWorkTime.ID</p> <br>
		/// </summary>		
		[ProtoMember(6)]
		private System.Collections.Generic.List<CompressedRework> producingUnitWorkTimeReworks = new System.Collections.Generic.List<CompressedRework>();
		/// <summary>
		/// <p>ProducingUnitWorkTimeProducedUnits</p><p>Fremdobjektauflistung<br>Zweiseitige Beziehung zu ProducingUnitWorkTime.ID</p> <br>
		/// </summary>		
		[ProtoMember(7)]
		private System.Collections.Generic.List<CompressedWorkTimeCycle> producingUnitWorkTimeProducedUnits = new System.Collections.Generic.List<CompressedWorkTimeCycle>();
		/// <summary>
		/// <p>ProductionData</p><p>Einzelobjektreferenz</p> <br>
		/// </summary>		
		[ProtoMember(4)]
		private CompressedProductionData productionData;
		/// <summary>
		/// <p>IsOrderusage</p> <br>
		/// </summary>		
		[ProtoMember(8)]
		private System.Boolean isOrderusage;
		/// <summary>
		/// <p>ArticleID</p> <br>
		/// </summary>		
		[ProtoMember(9)]
		private System.Guid articleID;
		/// <summary>
		/// <p>Order</p><p>Fremdobjektreferenz<br>Einzelobjektreferenz</p> <br>
		/// </summary>		
		[ProtoMember(10)]
		private CompressedProductionOrder order;
		/// <summary>
		/// <p>ProducingUnitID</p> <br>
		/// </summary>		
		[ProtoMember(11)]
		private System.Guid producingUnitID;
		/// <summary>
		/// <p>ExcludeFromReports</p> <br>
		/// </summary>		
		[ProtoMember(12)]
		private System.Boolean excludeFromReports;
		/// <summary>
		/// The three views are excluded from serialization; only the backing lists carry the
		/// children. In this class they are assigned only by passing the field by reference to
		/// EnsureBoundCollection, from the view properties, GetReferenceCollections and
		/// SyncWorkTimeCollections.
		/// </summary>
		[ProtoIgnore]
		private RSReferenceCollection<CompressedScrap> workTimeScrapsView;
		[ProtoIgnore]
		private RSReferenceCollection<CompressedRework> workTimeReworksView;
		[ProtoIgnore]
		private RSReferenceCollection<CompressedWorkTimeCycle> workTimeProducedUnitsView;
		/// <summary>
		/// <p>Die ID des Typs dieses Objekts für die Änderungsverfolgung</p>		
		/// </summary>
		protected override Guid GetChangeEntityTypeID() 
		{
			// A fixed change-tracking type for this class; unlike EntityTypeID it does not depend
			// on IsOrderusage.
			return global::DataRepositoryShared.RSEntityTypes.RSCompressedProducingUnitWorkTime;
		}
		/// <summary>
		/// <p>ID</p> <br>
		/// </summary>		
		public override System.Guid ID 
		{ 
			get  
			{
				return this.id;
			}
			 
			set  
			{
				// Like the other scalar setters, this passes the field by reference and the
				// property's own name to SetSerializedProperty instead of assigning directly.
				this.SetSerializedProperty(ref this.id, value, "ID");
				
			}
		}
		/// <summary>
		/// <p>IntervalStart</p> <br>
		/// </summary>		
		public System.DateTime IntervalStart 
		{ 
			get  
			{
				return this.intervalStart;
			}
			 
			set  
			{
				this.SetSerializedProperty(ref this.intervalStart, value, "IntervalStart");
				
			}
		}
		/// <summary>
		/// <p>IntervalEnd</p> <br>
		/// </summary>		
		public System.Nullable<System.DateTime> IntervalEnd 
		{ 
			get  
			{
				return this.intervalEnd;
			}
			 
			set  
			{
				// Null is accepted and is later handed unchanged to the OEE lookup.
				this.SetSerializedProperty(ref this.intervalEnd, value, "IntervalEnd");
				
			}
		}
		/// <summary>
		/// <p>ProductionData</p><p>Einzelobjektreferenz</p> <br>
		/// </summary>		
		public CompressedProductionData ProductionData 
		{ 
			get  
			{
				return this.productionData;
			}
			set  
			{
				// While change registration is suppressed, the value is stored and parented
				// unconditionally: no reference check, no property-changed event and no change
				// registration.
				if (this.IsChangeRegistrationSuppressed)
				{
					this.productionData = value;
					this.productionData?.SetParent(this);
					return;
				}

				// Compared by reference only. Assigning a different instance with identical
				// content still raises a change, while reassigning the same instance does nothing,
				// not even SetParent.
				if (object.ReferenceEquals(this.productionData, value))
				{
					return;
				}

				this.productionData = value;
				// SetParent runs before the notification, so event handlers already see the new
				// object linked to this owner. Assigning null clears the field without any parent
				// call.
				this.productionData?.SetParent(this);

				this.RaisePropertyChangedInternal("ProductionData");
				this.RegisterCompressedEntityChange("ProductionData", false);
			}
		}
		/// <summary>
		/// <p>ProducingUnitWorkTimeScraps</p><p>Fremdobjektauflistung<br>Zweiseitige Beziehung zu ProducingUnitWorkTime.ID</p> <br>
		/// </summary>		
		[Browsable(false)]		
		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]		
		public System.Collections.Generic.List<CompressedScrap> ProducingUnitWorkTimeScraps 
		{ 
			get  
			{
				return this.producingUnitWorkTimeScraps;
			}
			 
			set  
			{
				// Null is replaced by a new empty list, so this setter never leaves the backing
				// list null; assigning null stores an empty List<CompressedScrap>.
				this.SetSerializedProperty(ref this.producingUnitWorkTimeScraps, value ?? new System.Collections.Generic.List<CompressedScrap>(), "ProducingUnitWorkTimeScraps");
				// Only an already bound view triggers a refresh, and SyncWorkTimeCollections then
				// refreshes all three existing views, not just this one.
				if (this.workTimeScrapsView != null)
				{
					//Vorhandene GRC-View neu synchronisieren, damit Indizes und Werte korrekt sind
					this.SyncWorkTimeCollections();
				}
			}
		}
		/// <summary>
		/// <p>ProducingUnitWorkTimeReworks</p><p>Fremdobjektauflistung<br>Zweiseitige Beziehung zu ProducingUnitWorkTime.ID</p> <br>
		/// </summary>		
		[Browsable(false)]		
		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]		
		public System.Collections.Generic.List<CompressedRework> ProducingUnitWorkTimeReworks 
		{ 
			get  
			{
				return this.producingUnitWorkTimeReworks;
			}
			 
			set  
			{
				// Same null-to-empty rule and view refresh as the scrap list setter.
				this.SetSerializedProperty(ref this.producingUnitWorkTimeReworks, value ?? new System.Collections.Generic.List<CompressedRework>(), "ProducingUnitWorkTimeReworks");
				if (this.workTimeReworksView != null)
				{
					//Vorhandene GRC-View neu synchronisieren, damit Indizes und Werte korrekt sind
					this.SyncWorkTimeCollections();
				}
			}
		}
		/// <summary>
		/// <p>ProducingUnitWorkTimeProducedUnits</p><p>Fremdobjektauflistung<br>Zweiseitige Beziehung zu ProducingUnitWorkTime.ID</p> <br>
		/// </summary>		
		[Browsable(false)]		
		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]		
		public System.Collections.Generic.List<CompressedWorkTimeCycle> ProducingUnitWorkTimeProducedUnits 
		{ 
			get  
			{
				return this.producingUnitWorkTimeProducedUnits;
			}
			 
			set  
			{
				this.SetSerializedProperty(ref this.producingUnitWorkTimeProducedUnits, value ?? new System.Collections.Generic.List<CompressedWorkTimeCycle>(), "ProducingUnitWorkTimeProducedUnits");
				if (this.workTimeProducedUnitsView != null)
				{
					//Vorhandene GRC-View neu synchronisieren, damit Indizes und Werte korrekt sind
					this.SyncWorkTimeCollections();
				}
			}
		}
		/// <summary>
		/// <p>ProducingUnitWorkTimeScraps</p><p>Fremdobjektauflistung<br>Zweiseitige Beziehung zu ProducingUnitWorkTime.ID</p> <br>
		/// </summary>	
		[Browsable(false)]
		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
		public RSReferenceCollection<CompressedScrap> WorkTimeScraps 
		{
			get
			{
				// Every read hands EnsureBoundCollection the view field by reference together with
				// the backing list the field holds at that moment.
				return this.EnsureBoundCollection(ref this.workTimeScrapsView, this.producingUnitWorkTimeScraps, "WorkTimeScraps");
			}
		}
		/// <summary>
		/// <p>ProducingUnitWorkTimeReworks</p><p>Fremdobjektauflistung<br>Zweiseitige Beziehung zu ProducingUnitWorkTime.ID</p> <br>
		/// </summary>	
		[Browsable(false)]
		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
		public RSReferenceCollection<CompressedRework> WorkTimeReworks 
		{
			get
			{
				return this.EnsureBoundCollection(ref this.workTimeReworksView, this.producingUnitWorkTimeReworks, "WorkTimeReworks");
			}
		}
		/// <summary>
		/// <p>ProducingUnitWorkTimeProducedUnits</p><p>Fremdobjektauflistung<br>Zweiseitige Beziehung zu ProducingUnitWorkTime.ID</p> <br>
		/// </summary>	
		[Browsable(false)]
		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
		public RSReferenceCollection<CompressedWorkTimeCycle> WorkTimeProducedUnits 
		{
			get
			{
				return this.EnsureBoundCollection(ref this.workTimeProducedUnitsView, this.producingUnitWorkTimeProducedUnits, "WorkTimeProducedUnits");
			}
		}
		/// <summary>
		/// <p>IsOrderusage</p> <br>
		/// </summary>		
		[Browsable(false)]		
		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]		
		public System.Boolean IsOrderusage 
		{ 
			get  
			{
				return this.isOrderusage;
			}
			 
			set  
			{
				this.SetSerializedProperty(ref this.isOrderusage, value, "IsOrderusage");
				
			}
		}
		/// <summary>
		/// <p>ArticleID</p> <br>
		/// </summary>		
		[Browsable(false)]		
		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]		
		public System.Guid ArticleID 
		{ 
			get  
			{
				return this.articleID;
			}
			 
			set  
			{
				this.SetSerializedProperty(ref this.articleID, value, "ArticleID");
				
			}
		}
		/// <summary>
		/// <p>Order</p><p>Fremdobjektreferenz<br>Einzelobjektreferenz</p> <br>
		/// </summary>		
		public CompressedProductionOrder Order 
		{ 
			get  
			{
				return this.order;
			}
			 
			set  
			{
				// Unlike ProductionData, the order is stored through SetSerializedProperty without
				// any parent link.
				this.SetSerializedProperty(ref this.order, value, "Order");
				
			}
		}
		/// <summary>
		/// <p>Article</p><p>Einzelobjektreferenz</p> <br>
		/// </summary>		
		public ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem Article 
		{ 
			get  
			{
				// Only the ID is stored; the article object is looked up from ArticleID through
				// GetModelItem on each read.
				return GetModelItem(this.ArticleID);
			}
			 
			set  
			{
				// SetReferenceProperty receives the articleID field by reference, since there is
				// no object field for Article.
				SetReferenceProperty(ref this.articleID, "Article", value);
				
			}
		}
		/// <summary>
		/// <p>ProducingUnitID</p> <br>
		/// </summary>		
		[Browsable(false)]		
		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]		
		public System.Guid ProducingUnitID 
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
		/// <p>ExcludeFromReports</p> <br>
		/// </summary>		
		public System.Boolean ExcludeFromReports 
		{ 
			get  
			{
				return this.excludeFromReports;
			}
			 
			set  
			{
				this.SetSerializedProperty(ref this.excludeFromReports, value, "ExcludeFromReports");
				
			}
		}
		/// <summary>
		/// <p>ProducingUnit</p><p>Einzelobjektreferenz</p> <br>
		/// </summary>		
		public ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem ProducingUnit 
		{ 
			get  
			{
				// Same ID-only scheme as Article, keyed by ProducingUnitID.
				return GetModelItem(this.ProducingUnitID);
			}
			 
			set  
			{
				SetReferenceProperty(ref this.producingUnitID, "ProducingUnit", value);
				
			}
		}
		public override Guid EntityTypeID
		{
			get
			{
				// Derived on each read: IsOrderusage true yields RSOrderUsage, false yields
				// RSArticleUsage. The empty setter discards assigned values, so this can only
				// change through IsOrderusage.
				return this.IsOrderusage ? RSEntityTypes.RSOrderUsage: RSEntityTypes.RSArticleUsage;
			}
			set
			{ }
		}
		public override Guid BaseTypeID
		{
			get
			{
				// The generic work-time type regardless of which usage variant EntityTypeID
				// reports; assignments are ignored.
				return RSEntityTypes.RSProducingUnitWorkTime;
			}
			set
			{ }
		}
		#endregion //Properties
		#region Methods
		/// <summary>
		/// Aktionen nach dem Deserialisieren setzen - muss von allen spezialisierten Klassen überschrieben werden
		/// </summary>
		protected override void OnDeserialized()
		{
			// After protobuf deserialization the production data is linked back to this owner
			// first. Then its edited properties are filled, a ProductionData notification is
			// raised and any existing views are resynchronised with the freshly read backing
			// lists.
			this.productionData?.SetParent(this);
			// Sicherstellen dass EditedProperties befüllt ist (aus protobuf deserialisiert aber nicht enthalten)
			this.productionData?.NotifyEditedProperties();
			this.RaisePropertyChangedInternal("ProductionData");
			this.SyncWorkTimeCollections();
		}
		
		/// <summary>
		/// <p>Gibt alle Referenzen zurück, welche für die Beziehung dieses Objekts hergestellt werden müssen</p>
		/// <b>NICHT LÖSCHEN UND ÄNDERN!</b>		
		/// </summary>
		public override IEnumerable<RSReferenceInfo> GetReferenceCollections()
		{
			// All three views are passed to EnsureBoundCollection before the infos are built,
			// whether or not a view property was read before.
			this.EnsureBoundCollection(ref this.workTimeScrapsView, this.producingUnitWorkTimeScraps, "WorkTimeScraps");
			this.EnsureBoundCollection(ref this.workTimeReworksView, this.producingUnitWorkTimeReworks, "WorkTimeReworks");
			this.EnsureBoundCollection(ref this.workTimeProducedUnitsView, this.producingUnitWorkTimeProducedUnits, "WorkTimeProducedUnits");

			var collections = new List<RSReferenceInfo>();
			// Each call passes the specific work-time child type first and the plain
			// producing-unit type second; the first is also the fallback data type and field ID.
			// The result has exactly three entries, in the order scraps, reworks, produced units.
			AddWorkTimeCollection(collections, "WorkTimeScraps", RSEntityTypes.RSProducingUnitWorkTimeScrap, RSEntityTypes.RSProducingUnitScrap);
			AddWorkTimeCollection(collections, "WorkTimeReworks", RSEntityTypes.RSProducingUnitWorkTimeRework, RSEntityTypes.RSProducingUnitRework);
			AddWorkTimeCollection(collections, "WorkTimeProducedUnits", RSEntityTypes.RSProducingUnitWorkTimeProducedUnit, RSEntityTypes.RSProducingUnitCycle);

			return collections;
		}
		/// <summary>
		/// Called after a bound collection has changed; applies the change to the matching
		/// backing list and queues a compressed change.
		/// </summary>
		protected override void OnBoundCollectionChanged(object sender, CollectionChangedEventArgs e)
		{
			// The sender is matched by reference against the three views; a sender matching none
			// leaves every backing list untouched.
			if (object.ReferenceEquals(sender, this.workTimeScrapsView))
			{
				this.AcceptCollectionChange(this.workTimeScrapsView, ref this.producingUnitWorkTimeScraps, e, this.ToCompressedScrap);
			}
			else if (object.ReferenceEquals(sender, this.workTimeReworksView))
			{
				this.AcceptCollectionChange(this.workTimeReworksView, ref this.producingUnitWorkTimeReworks, e, this.ToCompressedRework);
			}
			else if (object.ReferenceEquals(sender, this.workTimeProducedUnitsView))
			{
				this.AcceptCollectionChange(this.workTimeProducedUnitsView, ref this.producingUnitWorkTimeProducedUnits, e, this.ToCompressedProducedUnit);
			}

			// Runs after every event, including one from an unmatched sender.
			this.QueueCompressedChange();
		}

		/// <summary>
		/// Fügt bekannte geladene Kindobjekte in ihre vorhandene Verwaltungsstruktur ein, ohne sie neu zu holen.
		/// </summary>
		public bool TryAddLiveNestedItem(IRSProxyItem item)
		{
			// Null and the owner itself are rejected with false, and no change is queued.
			if (item == null || object.ReferenceEquals(item, this))
			{
				return false;
			}

			// The instance tests come first. The type-ID tests then let non-compressed items
			// through when their entity or base type marks them as one of the four child kinds;
			// anything else returns false.
			if (!(item is CompressedScrap) && !(item is CompressedRework) && !(item is CompressedWorkTimeCycle) && !(item is CompressedProductionData)
				&& !IsScrapItem(item) && !IsReworkItem(item) && !IsProducedUnitItem(item) && !IsProductionDataItem(item))
			{
				return false;
			}

			// The attach runs without change registration, so this single QueueCompressedChange is
			// what records the edit. True is returned even when the item only replaced an existing
			// child with the same ID.
			this.AttachOrUpdateNestedItem(item);
			this.QueueCompressedChange();
			return true;
		}

		/// <summary>
		/// Ersetzt vorhandene Kinder durch eine geänderte Instanz und setzt fehlende neu ein.
		/// </summary>
		public void AttachOrUpdateNestedItem(IRSProxyItem item)
		{
			// Same guard as TryAddLiveNestedItem, but silent, and nothing is queued here;
			// TryAddLiveNestedItem queues the change itself after calling this.
			if (item == null || object.ReferenceEquals(item, this))
			{
				return;
			}

			RunWithoutChangeRegistration(() => { this.AttachOrUpdateNestedItemCore(item); });
		}

		/// <summary>
		/// Entfernt ein Kindobjekt aus den zugehörigen Listen.
		/// </summary>
		public void RemoveNestedItem(IRSProxyItem item)
		{
			if (item == null)
			{
				return;
			}

			// Removal runs without change registration and queues no change.
			RunWithoutChangeRegistration(() =>
			{
				// Production data is cleared without comparing IDs: any item recognised as
				// production data empties the field. No ProductionData notification is raised
				// because the field is written directly.
				if (item is CompressedProductionData || IsProductionDataItem(item))
				{
					this.productionData = null;
				}
				else if (item is CompressedScrap || IsScrapItem(item))
				{
					// Children are matched by ID, so a different instance with the same ID removes
					// the stored copy, and every entry with that ID goes.
					this.producingUnitWorkTimeScraps?.RemoveAll(x => x.ID == item.ID);
				}
				else if (item is CompressedRework || IsReworkItem(item))
				{
					this.producingUnitWorkTimeReworks?.RemoveAll(x => x.ID == item.ID);
				}
				else if (item is CompressedWorkTimeCycle || IsProducedUnitItem(item))
				{
					this.producingUnitWorkTimeProducedUnits?.RemoveAll(x => x.ID == item.ID);
				}

				// Runs even when the item matched no category, refreshing whichever views exist.
				this.SyncWorkTimeCollections();
			});
		}

		private void AttachOrUpdateNestedItemCore(IRSProxyItem item)
		{
			// A CompressedProductionData instance is adopted as the owned object. A foreign
			// production-data item instead has its fields copied into the owned object, which is
			// created first if absent. Neither path raises a ProductionData property-changed
			// event.
			var productionData = item as CompressedProductionData;
			if (productionData != null)
			{
				if (!object.ReferenceEquals(this.productionData, productionData))
				{
					this.productionData = productionData;
				}
				// SetParent is called even when the same instance was already held.
				productionData.SetParent(this);
				return;
			}

			if (IsProductionDataItem(item))
			{
				if (this.productionData == null)
				{
					this.productionData = new CompressedProductionData();
				}
				this.productionData.SetParent(this);
				CopyProductionDataFields(this.productionData, item);
				return;
			}

			// Each child branch converts the item, reusing compressed instances and copying
			// others. It then replaces the child with the same ID or appends it, and refreshes
			// existing views. Only the first matching branch runs, so this order decides the
			// category of an item whose type IDs match several.
			if (item is CompressedScrap || IsScrapItem(item))
			{
				ReplaceOrAdd(ref this.producingUnitWorkTimeScraps, this.ToCompressedScrap(item));
				this.SyncWorkTimeCollections();
				return;
			}

			if (item is CompressedRework || IsReworkItem(item))
			{
				ReplaceOrAdd(ref this.producingUnitWorkTimeReworks, this.ToCompressedRework(item));
				this.SyncWorkTimeCollections();
				return;
			}

			if (item is CompressedWorkTimeCycle || IsProducedUnitItem(item))
			{
				ReplaceOrAdd(ref this.producingUnitWorkTimeProducedUnits, this.ToCompressedProducedUnit(item));
				this.SyncWorkTimeCollections();
			}
		}

		/// <summary>
		/// Mirrors one view event into the backing list: Remove deletes by ID, Add converts and
		/// merges by ID, and any other action rebuilds the list from the view. The list comes by
		/// reference so a rebuild, or a new list created by ReplaceOrAdd, replaces the owner's
		/// field itself.
		/// </summary>
		private void AcceptCollectionChange<T>(RSReferenceCollection<T> view, ref List<T> backing, CollectionChangedEventArgs e, Func<IRSProxyItem, T> convert)
			where T : CompressedBase
		{
			if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
			{
				// The view has already dropped the item. Every backing entry with its ID is
				// removed, and a null backing list is skipped.
				backing?.RemoveAll(x => x.ID == e.Item.ID);
				return;
			}

			if (e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Add)
			{
				// For replace, move or reset events the backing list becomes a new list built from
				// the view's current contents, leaving out any item the converter returns null
				// for.
				backing = view.Select(convert).Where(x => x != null).ToList();
				return;
			}

			// A null conversion, which the converters give only for a null item, is ignored.
			var converted = convert(e.Item);
			if (converted == null)
			{
				return;
			}

			ReplaceOrAdd(ref backing, converted);

			// If the view already holds the very instance now stored in the backing list, nothing
			// more is needed. Otherwise the view still holds the foreign item and is swapped
			// below. For example, adding a non-compressed scrap with ID X stores a new
			// CompressedScrap with ID X in the backing list and then replaces the foreign item in
			// the view with that copy.
			if (object.ReferenceEquals(converted, e.Item))
			{
				return;
			}

			// Den gerade angenommenen Eintrag in der View durch die im Besitzer verwaltete Kopie ersetzen,
			// ohne erneut Änderungen zu erzeugen.
			rebuildingBoundCollections = true;
			// The flag is reset in finally, so an exception from InternalRemove or InternalAdd
			// cannot leave it set.
			try
			{
				view.InternalRemove(e.Item);
				view.InternalAdd(converted);
			}
			finally
			{
				rebuildingBoundCollections = false;
			}
		}

		private CompressedScrap ToCompressedScrap(IRSProxyItem item)
		{
			// An item that already is a CompressedScrap is reused, so the back-reference below is
			// written onto the caller's own instance; any other item gets a new copy.
			var compressed = item as CompressedScrap ?? CreateCompressedScrap(item);
			if (compressed != null)
			{
				compressed.ProducingUnitWorkTime = this;
			}
			return compressed;
		}

		private CompressedRework ToCompressedRework(IRSProxyItem item)
		{
			var compressed = item as CompressedRework ?? CreateCompressedRework(item);
			if (compressed != null)
			{
				compressed.ProducingUnitWorkTime = this;
			}
			return compressed;
		}

		private CompressedWorkTimeCycle ToCompressedProducedUnit(IRSProxyItem item)
		{
			var compressed = item as CompressedWorkTimeCycle ?? CreateCompressedProducedUnit(item);
			if (compressed != null)
			{
				compressed.ProducingUnitWorkTime = this;
			}
			return compressed;
		}

		/// <summary>
		/// Merges by ID: the first entry with a matching ID is overwritten in place, otherwise the
		/// item is appended. For example, with IDs [A, B], passing B' gives [A, B'] and passing C
		/// gives [A, B, C]. A null item is ignored, and a null list is replaced by a new one
		/// through the ref parameter.
		/// </summary>
		private static void ReplaceOrAdd<T>(ref List<T> list, T item)
			where T : CompressedBase
		{
			if (item == null)
			{
				return;
			}

			if (list == null)
			{
				list = new List<T>();
			}

			// Only the first match is replaced; later entries with the same ID stay.
			var index = list.FindIndex(x => x.ID == item.ID);
			if (index >= 0)
			{
				list[index] = item;
				return;
			}

			list.Add(item);
		}

		/// <summary>
		/// Builds a copy through dynamic access, keeping the source ID. Each field is copied only
		/// when the source has a property of that name, so missing properties leave the new
		/// object's defaults.
		/// </summary>
		private static CompressedScrap CreateCompressedScrap(IRSProxyItem item)
		{
			if (item == null)
			{
				return null;
			}

			dynamic dynamicItem = item;
			var compressed = new CompressedScrap
			{
				ID = item.ID
			};
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(item, "Quantity"))
			{
				compressed.Quantity = Convert.ToDouble(dynamicItem.Quantity);
			}
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(item, "TimeStamp"))
			{
				compressed.TimeStamp = dynamicItem.TimeStamp;
			}
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(item, "LastTimeStamp"))
			{
				compressed.LastTimeStamp = dynamicItem.LastTimeStamp;
			}
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(item, "Comment"))
			{
				compressed.Comment = dynamicItem.Comment;
			}
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(item, "AddedBySignal"))
			{
				compressed.AddedBySignal = dynamicItem.AddedBySignal;
			}
			// References are reduced to their ID, and only when the referenced object is not null;
			// && ensures the null check runs only after PropertyExists succeeded.
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(item, "ScrapReason") && dynamicItem.ScrapReason != null)
			{
				compressed.ScrapReasonID = dynamicItem.ScrapReason.ID;
			}
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(item, "ProducingUnit") && dynamicItem.ProducingUnit != null)
			{
				compressed.ProducingUnitID = dynamicItem.ProducingUnit.ID;
			}
			return compressed;
		}

		/// <summary>
		/// Same copying rules as CreateCompressedScrap, with ReworkReason in place of ScrapReason.
		/// </summary>
		private static CompressedRework CreateCompressedRework(IRSProxyItem item)
		{
			if (item == null)
			{
				return null;
			}

			dynamic dynamicItem = item;
			var compressed = new CompressedRework
			{
				ID = item.ID
			};
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(item, "Quantity"))
			{
				compressed.Quantity = Convert.ToDouble(dynamicItem.Quantity);
			}
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(item, "TimeStamp"))
			{
				compressed.TimeStamp = dynamicItem.TimeStamp;
			}
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(item, "LastTimeStamp"))
			{
				compressed.LastTimeStamp = dynamicItem.LastTimeStamp;
			}
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(item, "Comment"))
			{
				compressed.Comment = dynamicItem.Comment;
			}
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(item, "AddedBySignal"))
			{
				compressed.AddedBySignal = dynamicItem.AddedBySignal;
			}
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(item, "ReworkReason") && dynamicItem.ReworkReason != null)
			{
				compressed.ReworkReasonID = dynamicItem.ReworkReason.ID;
			}
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(item, "ProducingUnit") && dynamicItem.ProducingUnit != null)
			{
				compressed.ProducingUnitID = dynamicItem.ProducingUnit.ID;
			}
			return compressed;
		}

		/// <summary>
		/// Copies fewer fields than the scrap and rework variants: only ID, Quantity, TimeStamp and
		/// LastTimeStamp.
		/// </summary>
		private static CompressedWorkTimeCycle CreateCompressedProducedUnit(IRSProxyItem item)
		{
			if (item == null)
			{
				return null;
			}

			dynamic dynamicItem = item;
			var compressed = new CompressedWorkTimeCycle
			{
				ID = item.ID
			};
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(item, "Quantity"))
			{
				compressed.Quantity = Convert.ToDouble(dynamicItem.Quantity);
			}
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(item, "TimeStamp"))
			{
				compressed.TimeStamp = dynamicItem.TimeStamp;
			}
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(item, "LastTimeStamp"))
			{
				compressed.LastTimeStamp = dynamicItem.LastTimeStamp;
			}

			return compressed;
		}

		/// <summary>
		/// Copies the listed production-data settings from any object that has properties of those
		/// names. Absent properties keep the target's current values, and a null target or source
		/// does nothing.
		/// </summary>
		internal static void CopyProductionDataFields(CompressedProductionData target, object source)
		{
			if (target == null || source == null)
			{
				return;
			}

			dynamic dynamicSource = source;
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(source, "AssignedCycleTime"))
			{
				target.AssignedCycleTime = dynamicSource.AssignedCycleTime;
			}
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(source, "AssignedSetupTime"))
			{
				target.AssignedSetupTime = dynamicSource.AssignedSetupTime;
			}
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(source, "DisableCycleSignalStopHandling"))
			{
				target.DisableCycleSignalStopHandling = dynamicSource.DisableCycleSignalStopHandling;
			}
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(source, "GoalValueOEE"))
			{
				target.GoalValueOEE = dynamicSource.GoalValueOEE;
			}
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(source, "LongestCycleTime"))
			{
				target.LongestCycleTime = dynamicSource.LongestCycleTime;
			}
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(source, "OptimalCycleTime"))
			{
				target.OptimalCycleTime = dynamicSource.OptimalCycleTime;
			}
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(source, "ProductionStopThreshold"))
			{
				target.ProductionStopThreshold = dynamicSource.ProductionStopThreshold;
			}
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(source, "ShortestStopToDisplay"))
			{
				target.ShortestStopToDisplay = dynamicSource.ShortestStopToDisplay;
			}
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(source, "UnitsPerCycle"))
			{
				target.UnitsPerCycle = dynamicSource.UnitsPerCycle;
			}
			if (ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(source, "SetupCycles"))
			{
				target.SetupCycles = dynamicSource.SetupCycles;
			}
		}

		private static bool IsScrapItem(IRSProxyItem item)
		{
			// A scrap item is recognised by its own entity type or base type, or by the plain
			// producing-unit scrap type. The produced-unit check further down has a matching
			// third alternative.
			return item.EntityTypeID == RSEntityTypes.RSProducingUnitWorkTimeScrap
				|| item.BaseTypeID == RSEntityTypes.RSProducingUnitWorkTimeScrap
				|| item.EntityTypeID == RSEntityTypes.RSProducingUnitScrap;
		}

		/// <summary>
		/// The same three-way type test as IsScrapItem, for rework types.
		/// </summary>
		private static bool IsReworkItem(IRSProxyItem item)
		{
			return item.EntityTypeID == RSEntityTypes.RSProducingUnitWorkTimeRework
				|| item.BaseTypeID == RSEntityTypes.RSProducingUnitWorkTimeRework
				|| item.EntityTypeID == RSEntityTypes.RSProducingUnitRework;
		}

		private static bool IsProducedUnitItem(IRSProxyItem item)
		{
			return item.EntityTypeID == RSEntityTypes.RSProducingUnitWorkTimeProducedUnit
				|| item.BaseTypeID == RSEntityTypes.RSProducingUnitWorkTimeProducedUnit
				|| item.EntityTypeID == RSEntityTypes.RSProducingUnitCycle;
		}

		/// <summary>
		/// Refreshes only views that already exist, handing each its current backing list; a null
		/// view is never passed on here.
		/// </summary>
		private void SyncWorkTimeCollections()
		{
			if (this.workTimeScrapsView != null)
			{
				this.EnsureBoundCollection(ref this.workTimeScrapsView, this.producingUnitWorkTimeScraps, "WorkTimeScraps");
			}
			if (this.workTimeReworksView != null)
			{
				this.EnsureBoundCollection(ref this.workTimeReworksView, this.producingUnitWorkTimeReworks, "WorkTimeReworks");
			}
			if (this.workTimeProducedUnitsView != null)
			{
				this.EnsureBoundCollection(ref this.workTimeProducedUnitsView, this.producingUnitWorkTimeProducedUnits, "WorkTimeProducedUnits");
			}
		}

		private void AddWorkTimeCollection(List<RSReferenceInfo> collections, string propertyName, params Guid[] dataTypes)
		{
			// Picks the first meta column that is a many-reference whose data type is one of the
			// given types; a null MetaEntity or Columns simply yields no column.
			var field = this.MetaEntity?.Columns?.Values.FirstOrDefault(column => column.IsReference && column.ManyReference && dataTypes.Contains(column.DataType));
			// Without a column the info falls back to the property name as caption, and to the
			// first data type as both reference data type and field ID. WorkTimeScraps would then
			// get caption "WorkTimeScraps" and RSProducingUnitWorkTimeScrap as type and field ID.
			collections.Add(new RSReferenceInfo
			{
				Caption = field != null ? ALNEVIO.RSProduction.Utils.TypeHelper.RemoveIllegalChars(field.Caption) : propertyName,
				Parent = this,
				ParentPropertyName = propertyName,
				PropertyName = propertyName,
				ReferenceDataType = field != null ? field.DataType : dataTypes[0],
				IsManyReference = true,
				FieldID = field != null ? field.ID : dataTypes[0],
				MetaField = field,
				IsCalculated = field != null && field.IsCalculated
			});
		}
		#endregion //Methods
		/// <summary>
		/// <p>Die abhängige OEE</p>		
		/// </summary>
		public ALNEVIO.RSProduction.Data.Client.Model.RSOEEDataItem OEE 
		{ 
			get  
			{
				// Computed anew on every read from the producing unit resolved by ID and the
				// interval; a null IntervalEnd is passed through as null.
				return ALNEVIO.RSProduction.Data.Client.Model.RSOEEDataItem.GetRSOEEDataItem(this.ProducingUnit, this.IntervalStart, this.IntervalEnd, false, false);
				
			}
		}
        #region ICompressedBase Member

        #region ICompressedBase Member

        /// <summary>
        /// <p>Die Überschrift(Name oder ID) des Objekts</p>		
        /// </summary>
        public override string Caption 
        { 
			get
			{
				// ?: binds looser than ??, so an order usage shows Order.Name or "N/A". An article
				// usage tries the article's dynamic Name, then its Caption, then "N/A". For
				// example, IsOrderusage false with no article resolved gives "N/A".
				return IsOrderusage ? Order?.Name??"N/A" : ((dynamic)Article)?.Name ?? Article?.Caption ?? "N/A";
			}
			// Assignments are discarded; the caption is always derived.
			set
			{ }
        }

        #endregion

        #endregion
    }
}
