using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Scripting;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.Settings
{
	class EmptySettingItem : IRSProxyItem
	{
		/// <summary>
		/// A new empty dictionary is returned on each read, so entries added to it are lost.
		/// </summary>
		public Dictionary<Guid, RSMetaEntity> MetaEntities {
			get {
				return new Dictionary<Guid, RSMetaEntity>();
			}
			set {
				
			}
		}
		public IDataModel Model {
			get {
				return null;
			}
			set {
				
			}
		}

		public IPythonHost Python {
			get {
				return null;
			}
			set {
				
			}
		}

		public string Caption {
			get {
				return "";
			}
		}

		/// <summary>
		/// A new RSMetaEntity is built on every read, so two reads never return the same instance.
		/// </summary>
		public RSMetaEntity MetaEntity {
			get {
				return new RSMetaEntity();
			}
			set {
				
			}
		}

		public string Icon {
			get {
				return "";
			}
		}

		/// <summary>
		/// Returns the default Guid. All Guid members here return that same default value.
		/// </summary>
		public Guid ID {
			get {
				return new Guid();
			}
			set {
				
			}
		}

		public Guid EntityTypeID {
			get {
				return new Guid();
			}
			set {
				
			}
		}

		public Guid BaseTypeID {
			get {
				return new Guid();
			}
			set {
				
			}
		}

		/// <summary>
		/// Reports the item as new and initialized but not disabled. The setters cannot change any
		/// of this.
		/// </summary>
		public bool IsNew {
			get {
				return true;
			}
			set {
				
			}
		}

		public bool Disabled {
			get {
				return false;
			}
			set {
				
			}
		}

		public Guid DataSource {
			get {
				return new Guid();
			}
			set {
				
			}
		}

		public bool Initialized {
			get {
				return true;
			}
			set {
				
			}
		}

		/// <summary>
		/// Reads the clock on every access, so two consecutive reads can differ.
		/// </summary>
		public DateTime LastModifiedDate {
			get {
				return DateTime.Now;
			}
		}

		public Guid CreateScript {
			get {
				return new Guid();
			}
			set {
				
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;


		public dynamic CalculateValue(string id, Type type) {
			return null;
		}
		
		/// <summary>
		/// Returns a new empty item rather than this instance. The clone is equivalent because
		/// there is no state to copy.
		/// </summary>
		public dynamic Clone() {
			return new EmptySettingItem();
		}
		
		public string GetExpressionQuery(string exprPropertyName) {
			return "";
		}

		public IEnumerable<RSReferenceInfo> GetReferenceCollections() {
			return new List<RSReferenceInfo>();
		}

		/// <summary>
		/// Returns null rather than an empty info object, so callers must check the result.
		/// </summary>
		public RSReferenceInfo GetReferenceInfo(string propertyName) {
			return null;
		}

		public IEnumerable<RSReferenceInfo> GetReferences() {
			return new List<RSReferenceInfo>();
		}

		public IEnumerable<RSReferenceInfo> GetReferences(List<Guid> fieldDefinitionIds) {
			return new List<RSReferenceInfo>();
		}

		public IEnumerable<RSReferenceInfo> GetSingleReferences() {
			return new List<RSReferenceInfo>();
		}

		public IEnumerable<RSReferenceInfo> GetUncalculatedReferences() {
			return new List<RSReferenceInfo>();
		}

		public IEnumerable<RSReferenceInfo> GetUncalculatedSingleReferences() {
			return new List<RSReferenceInfo>();
		}
		
		/// <summary>
		/// The cache, reference and notification methods below are deliberate no-ops. Calling them
		/// has no effect on the item.
		/// </summary>
		public void InvalidateCalculatedValueFromCache(Guid fieldID) {
			
		}
		
		public bool IsSubclassOf(Guid rsType) {
			return false;
		}
		
		public void RaisePropertyChanged(string propertyName) {
			
		}
		
		public void RaisePropertyChangedNoUpdate(string propertyName) {
			
		}
		
		public void RegisterChangeHandler(RSReferenceCollectionBase refCollection) {
			
		}
		
		public void RSManyReferenceCollection_Changed(object sender, NotifyCollectionChangedEventArgs eventArgs) {
			
		}
		
		public void SetSingleReference(IRSProxyItem newItem, string propertyName) {
			
		}

		public void UpdateReference(RSMetaField reference, IRSProxyItem valueChanged, ReferenceChangeMode changeType, bool updateValueChangedReferences, bool addChangeItem, bool raisePropertyChanged, bool endPointChange = false) {
			
		}
		
		public void UpdateReference(RSMetaField reference, List<IRSProxyItem> valueChangedList, ReferenceChangeMode changeType, bool updateValueChangedReferences, bool addChangeItem, bool raisePropertyChanged, bool endPointChange = false) {
			
		}
		
		public void UpdateWithChanges(ChangeBase change) {
			
		}

		public override string ToString()
		{
			return this.Caption;
		}
	}
}
