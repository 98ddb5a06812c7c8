/*
 * Decides which model items of a fixed set of entity types are shown, based on product features
 * enabled by valid licenses, an optional preview test item and stored per-feature settings.
 * RefreshCaches rebuilds three pieces of state in order: the feature list with licensed and active
 * flags, a per-type set of item IDs to hide, and the list of elements that belong to at least one
 * part. It runs again when a license is loaded, when the preview test changes, when a feature
 * state changes, or when the installation's change date differs from the stored one. IsValid reads
 * the hide set under a read lock, while the refresh swaps in a new set under a write lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Utils;


namespace ALNEVIO.RSProduction.Framework.Infrastructure.License {
	/// <summary>
	/// Class used by framework to determin if a RSItem is licensed and should be visible
	/// or if it should be "hidden" due to invalid or missing licenses
	/// </summary>
	public sealed class ProductFeatureHandler : IProductFeatureHandler {
		/// <summary>
		/// Used both as the persistence variable key and as the name of the installation property
		/// it mirrors.
		/// </summary>
		private const string FEATURECONFIGCHANGED_PROPERTY = "FeatureConfigChanged";

		/// <summary>
		/// Entity types that take part in feature licensing; only Initialize assigns it, and every
		/// refresh iterates it.
		/// </summary>
		private HashSet<Guid> productFeatureElementTypes;
		/// <summary>
		/// Elements of those types that share at least one part with the model's RSPart items; null
		/// until the first RefreshCaches.
		/// </summary>
		private List<IRSProxyItem> allElements;
		/// <summary>
		/// Per entity type, the IDs of items to hide; a type without an entry hides nothing, and
		/// while the map is null IsValid lets every item through.
		/// </summary>
		private Dictionary<Guid, HashSet<Guid>> elementCache;
		private readonly ReaderWriterLockSlim locker = new ReaderWriterLockSlim();
		private ILicenseHandler licenseHandler;
		private List<IProductFeature> allFeatures = new List<IProductFeature>();
		private IEnvironment environment;
		private IMessenger messenger;
		/// <summary>
		/// Guid.Empty means no preview is applied.
		/// </summary>
		private Guid featurePreviewTest;

		public static IProductFeatureHandler Current { get; private set; }

		public ProductFeatureHandler( ILicenseHandler licenseHandler, IMessenger messenger, IEnvironment environment ) {
			this.licenseHandler = licenseHandler;
			this.environment = environment;
			this.messenger = messenger;
			// Must run before any refresh, because every refresh method loops over
			// productFeatureElementTypes.
			Initialize();
			// Holds the most recently constructed handler.
			Current = this;
			messenger.Register<LicenseLoadedMessage>( this, LicenseLoaded );
			messenger.Register<FrameworkInitialized>( this, FrameworkInitialized );
		}

		private void FrameworkInitialized( FrameworkInitialized msg ) {
			try {
				if ( InstallationSupportFeatures ) {
					UpdateFeatureSettingChangeDate( environment.Installation.FeatureConfigChanged );
				}
			} catch ( Exception ex ) {
				environment.Log.UnhandledException( ex, "FrameworkInitialized" );
			}
		}

		/// <summary>
		/// Make shure that all persistance settings required for product features are present
		/// </summary>
		public void EnsureFeatureConfigSettings() {
			if ( InstallationSupportFeatures ) {
				bool persistenceSettingIsEmpty = !environment.PersistenceVariables.ContainsKey( FEATURECONFIGCHANGED_PROPERTY );

				// The stored value is written back before the caches are rebuilt, so the next call
				// finds the two values equal and skips the refresh.
				if ( persistenceSettingIsEmpty || ( environment.Installation.FeatureConfigChanged != environment.PersistenceVariables[FEATURECONFIGCHANGED_PROPERTY] ) ) {
					UpdateFeatureSettingChangeDate( environment.Installation.FeatureConfigChanged );
					RefreshCaches();
				}
			}
		}

		private void Initialize() {
			productFeatureElementTypes = new HashSet<Guid>() {
				RSEntityTypes.RSMenuItem, 
				RSEntityTypes.OperatorToolsHeaderField,
				RSEntityTypes.RSSystemEvent,
				RSEntityTypes.RSPythonScript,
				RSEntityTypes.RSStreamOperation,
				RSEntityTypes.RSReportView,
				RSEntityTypes.RSScreenComponent,
				RSEntityTypes.MenuSettingItem,
				RSEntityTypes.GeneratedSettingItem,
				RSEntityTypes.SettingCategoryItem,
				RSEntityTypes.SettingMenu,
			};
		}

		/// <summary>
		/// Refresh caches of needed elements
		/// </summary>
		public void RefreshCaches() {
			// Order matters: RefreshLicensedFeatureCache reads the allFeatures list that
			// RefreshProductFeatureList has just rebuilt.
			RefreshProductFeatureList();
			RefreshLicensedFeatureCache();
			RefreshElementCache();
		}

		private void RefreshElementCache() {
			// Distinct runs over the items as objects, so a part returned more than once enters
			// the set once.
			var parts = new HashSet<IRSProxyItem>( environment.Model.GetItems( RSEntityTypes.RSPart, true ).Cast<object>().Distinct().Cast<IRSProxyItem>() );
			allElements = new List<IRSProxyItem>();
			foreach ( Guid productFeatureElementTyp in productFeatureElementTypes ) {
				// An item is kept when its Parts shares at least one entry with the part set;
				// Except stops an item already collected under another type from being added
				// twice.
				var tmp = environment.Model.GetItems( productFeatureElementTyp, true ).Cast<dynamic>().Where( x => parts.Intersect( (IEnumerable<IRSProxyItem>)x.Parts ).Count() > 0 ).Cast<IRSProxyItem>().Except( allElements ).ToList();
				allElements.AddRange( tmp );
			}
		}

		private void RefreshProductFeatureList() {
			allFeatures.Clear();
			var allFeatureList = GetAllRawFeatures();

			// A preview makes its features licensed and active even without a license.
			if ( FeaturePreviewTest != Guid.Empty ) {
				dynamic previewFeature = environment.Model.GetItem( FeaturePreviewTest );
				foreach ( dynamic item in previewFeature.Features ) {
					if ( allFeatureList.ContainsKey( item.ProductFeature.ID ) ) {
						allFeatureList[item.ProductFeature.ID].IsLicensed = true;
						allFeatureList[item.ProductFeature.ID].IsActive = true;
					}
				}
			}
			// This runs after the preview step, so a licensed toggable feature ends up inactive
			// even when previewed: IsToggable true gives IsActive false, unless a stored setting
			// below turns it back on.
			foreach ( Guid id in GetLicensedFeaturesIDs() ) {
				if ( allFeatureList.ContainsKey( id ) ) {
					allFeatureList[id].IsLicensed = true;
					allFeatureList[id].IsActive = !allFeatureList[id].IsToggable;

				}
			}
			// Stored settings are applied last, so they decide IsActive for any feature that has
			// one.
			foreach ( dynamic item in GetFeatureAllSettings() ) {
				if ( allFeatureList.ContainsKey( item.ProductFeature.ID ) ) {
					allFeatureList[item.ProductFeature.ID].IsActive = item.IsActive;
				}
			}

			allFeatures = new List<IProductFeature>( allFeatureList.Values );
		}

		public IEnumerable<IProductFeature> GetAllFeatures() {
			return allFeatures;
		}
		public IProductFeature GetProductFeatureById( Guid id ) {
			// Returns null when no feature has the ID.
			return GetAllFeatures().FirstOrDefault( x => x.ID == id );
		}

		private IEnumerable<dynamic> GetFeatureAllSettings() {
			return environment.Model.GetItems( RSEntityTypes.ProductFeatureSetting, true ).Cast<dynamic>()
				.Where( x => x.ProductFeature != null );
		}

		/// <summary>
		/// Gets a list of license
		/// </summary>
		/// <returns></returns>
		private IEnumerable<Guid> GetLicensedFeaturesIDs() {
			// Licenses that are not valid are skipped, and Distinct keeps a feature enabled by
			// several licenses from appearing more than once.
			return licenseHandler.AllLicenses.Where( l => l.IsValid )
				.SelectMany( x => x.EnablesProductFeatures )
				.Distinct();
		}
		/// <summary>
		/// Get a list of all available features
		/// </summary>
		/// <returns></returns>
		private IEnumerable<ProductFeature> GetAvailableFeatures() {
			return environment.Model.GetItems( RSEntityTypes.ProductFeature, true )
				.Select( x => new ProductFeature() {
					ID = x.ID,
					Name = x.Caption,
				} );
		}
		/// <summary>
		/// Get all features in raw form
		/// </summary>
		/// <returns></returns>
		private Dictionary<Guid, ProductFeature> GetAllRawFeatures() {
			Dictionary<Guid, ProductFeature> tmp = new Dictionary<Guid, ProductFeature>();

			foreach ( dynamic item in environment.Model.GetItems( RSEntityTypes.ProductFeature, true ).Cast<object>() ) {
				// A feature counts as toggable only when it is also an add-on; a repeated ID makes
				// Dictionary.Add throw.
				tmp.Add( item.ID, new ProductFeature() {
					ID = item.ID,
					Name = item.Name,
					Icon = "",
					Summary = item.Summary,
					Description = item.Description,
					IsAddon = item.IsAddOn,
					IsToggable = item.IsToggable && item.IsAddOn

				} );
			}
			return tmp;
		}


		private void LicenseLoaded( LicenseLoadedMessage obj ) {
			RefreshCaches();
		}

		/// <summary>
		/// Gets or sets the preview testid.
		/// </summary>
		/// <value>The preview test id.</value>
		public Guid FeaturePreviewTest {
			get { return featurePreviewTest; }
			set {
				featurePreviewTest = value;
				// Every assignment, including one with the same value, triggers a full refresh.
				RefreshCaches();
			}
		}

		/// <summary>
		/// Cache loaded production features
		/// </summary>
		public void RefreshLicensedFeatureCache() {
			// Preview features are added here whatever their active flag, so a previewed toggable
			// feature that ended up inactive still keeps its elements visible.
			HashSet<Guid> licensedProducts = new HashSet<Guid>( allFeatures.Where( x => x.IsLicensed && x.IsActive ).Select( x => x.ID ) );
			if ( FeaturePreviewTest != Guid.Empty ) {
				dynamic previewFeature = environment.Model.GetItem( FeaturePreviewTest );
				foreach ( dynamic feature in previewFeature.Features ) {
					licensedProducts.Add( feature.ProductFeature.ID );
				}
			}
			Dictionary<Guid, HashSet<Guid>> tmp = new Dictionary<Guid, HashSet<Guid>>();
			foreach ( Guid id in productFeatureElementTypes ) {
				var stash = environment.Model.GetItems( id, true ).Cast<object>();
				HashSet<Guid> itemStash = new HashSet<Guid>();
				// A type whose first item has no Features property gets no entry, so all its items
				// pass IsValid; an empty type gets an empty entry.
				if ( !stash.Any() || ( TypeHelper.PropertyExists( stash.First(), "Features" ) ) ) {
					foreach ( dynamic item in stash ) {
						// Items linked to no feature are never hidden.
						if ( item.Features.Count > 0 ) {
							HashSet<Guid> licensedFeatures = licensedProducts;
							// An item is hidden only when none of its features is in the licensed
							// set; with features A and B and only B licensed and active, the item
							// stays visible.
							if ( licensedFeatures.Intersect( ( (IEnumerable<dynamic>)item.Features ).Select( x => (Guid)x.ID ) ).Count() == 0 ) {
								itemStash.Add( item.ID );
							}
						}
					}
					tmp.Add( id, itemStash );
				}
			}
			// The message is sent before the new map is assigned below.
			messenger.Send( new ProductFeatureConfigurationChangedMessage() );
			// Only the assignment is locked; the map is built outside the lock and replaced as a
			// whole.
			locker.EnterWriteLock();
			try {
				elementCache = tmp;
			} finally {
				locker.ExitWriteLock();
			}
		}

		public IEnumerable<IRSProxyItem> Filter( IEnumerable<IRSProxyItem> items ) {
			return items.Where( x => IsValid( x ) );
		}


		private object GetDataContext( IProductFeature feature ) {
			object item = environment.Model.GetItem( feature.ID );
			return item;
		}

		public void RemoveElementFromFeature( IProductFeature feature, IRSProxyItem element ) {
			dynamic dataContext = GetDataContext( feature );

			( (dynamic)element ).Features.Remove( dataContext );
			// The caches are not refreshed here, so visibility only changes after the next
			// RefreshCaches.
			environment.Model.Save( element );
		}

		public void AddElementToFeature( IProductFeature feature, IRSProxyItem element ) {
			dynamic dataContext = GetDataContext( feature );
			( (dynamic)element ).Features.Add( dataContext );
			environment.Model.Save( element );
		}

		public IEnumerable<IRSProxyItem> FilterByLicense( IEnumerable<IRSProxyItem> items, ILicenseBase license ) {
			List<IRSProxyItem> tmp = new List<IRSProxyItem>();
			foreach ( var id in license.EnablesProductFeatures ) {
				IProductFeature feature = GetProductFeatureById( id );
				tmp.AddRange( FilterByProductFeature( items, feature ) );

			}
			// An item may belong to several features of the same license, so duplicates are
			// removed.
			return tmp.Distinct();
		}

		public IEnumerable<IRSProxyItem> FilterByProductFeature( IEnumerable<IRSProxyItem> items, IProductFeature feature ) {
			return items.Where( x => IsValid( x, feature ) );
		}

		public bool IsValid( IRSProxyItem item, IProductFeature feature ) {
			var elements = GetAllElements( feature );
			bool valid = elements.Contains( item );
			// Checks the feature's IsLicensed flag only, not IsActive, on top of the item's
			// general visibility.
			return IsValid( item ) && valid && feature.IsLicensed;
		}

		public bool IsValid( IRSProxyItem item ) {
			// A user with admin rights who holds a valid RSWeb license sees every item, including
			// null.
			if ( licenseHandler.HasValidRSWebLicense && environment.CurrentUserHasAdminRights ) {
				return true;
			}
			else if ( item == null ) {
				return false;
			} else if ( licenseHandler.AllLicenses.Count() == 0 && FeaturePreviewTest == Guid.Empty ) {
				return true;
			} else if ( elementCache == null ) {
				return true;
			} else {
				locker.EnterReadLock();
				try {
					if ( elementCache.ContainsKey( item.EntityTypeID ) ) {
						// If the item's type has an entry, the item is visible unless its ID is in
						// the hide set; a type without an entry falls through to true.
						return !elementCache[item.EntityTypeID].Contains( item.ID );
					}
				} finally {
					locker.ExitReadLock();
				}
			}
			return true;
		}

		private dynamic GetOrCreateFeatureSetting( IProductFeature obj ) {
			// Looks up the setting by the feature's ID; when none exists, a new one linked to the
			// feature's model item is created and saved right away.
			dynamic dynItem = GetFeatureAllSettings().FirstOrDefault( x => x.ProductFeature.ID == obj.ID );
			if ( dynItem == null ) {
				dynItem = environment.Model.CreateNew( RSEntityTypes.ProductFeatureSetting );
				dynItem.ProductFeature = environment.Model.GetItem( obj.ID );
				environment.Model.Save( dynItem );
			}
			return dynItem;
		}

		public void SetFeatureState( IProductFeature obj ) {
			dynamic dynItem = GetOrCreateFeatureSetting( obj );
			// Only a real change is saved, gets a new change date and triggers the costly refresh.
			if ( dynItem.IsActive != obj.IsActive ) {
				dynItem.IsActive = obj.IsActive;
				environment.Model.Save( dynItem );
				UpdateFeatureSettingChangeDate( RSDateTime.Now );
				RefreshCaches();
			}
		}

		#region Support checking


		/// <summary>
		/// Overwrites the value when the key exists, otherwise adds it.
		/// </summary>
		private void CreateAndSetPersitanceVariable( string key, object value ) {
			if ( environment.PersistenceVariables.ContainsKey( key ) ) {
				environment.PersistenceVariables[key] = value;
			} else {
				environment.PersistenceVariables.Add( key, value );
			}
		}

		private bool InstallationSupportFeatures {
			get {
				// Feature support is detected by whether the installation object exposes the
				// change-date property.
				return TypeHelper.PropertyExist( environment.Installation, FEATURECONFIGCHANGED_PROPERTY );
			}
		}

		/// <summary>
		/// 	Update the last known change date of the features
		/// </summary>
		/// <param name="changeDate"></param>
		private void UpdateFeatureSettingChangeDate( DateTime? changeDate ) {
			if ( InstallationSupportFeatures ) {
				environment.Installation.FeatureConfigChanged = changeDate;
				CreateAndSetPersitanceVariable( FEATURECONFIGCHANGED_PROPERTY, changeDate );
			}
		}
		#endregion

		/// <summary>
		/// Gets all elements in the systems that participate in product feature licensing
		/// </summary>
		/// <returns></returns>
		public IEnumerable<IRSProxyItem> GetAllElements() {
			return allElements;
		}
		/// <summary>
		/// Updates the name, summary and description of the feature
		/// </summary>
		/// <param name="feature"></param>
		public void UpdateFeature( IProductFeature feature ) {
			// Only the model item is saved; the cached feature list keeps its old values until the
			// next refresh.
			dynamic dynObj = GetDataContext( feature );
			dynObj.Name = feature.Name;
			dynObj.Summary = feature.Summary;
			dynObj.Description = feature.Description;
			environment.Model.Save( dynObj );
		}

		/// <summary>
		/// Gets the feature specific elements
		/// </summary>
		/// <param name="feature"></param>
		/// <returns></returns>
		public IEnumerable<IRSProxyItem> GetAllElements( IProductFeature feature ) {
			dynamic dc = GetDataContext( feature );
			// An element belongs to the feature when its Features collection contains the
			// feature's model item; this reads allElements, so it needs a prior RefreshCaches.
			return allElements.Cast<dynamic>().Where( x => x.Features.Contains( dc ) ).Cast<IRSProxyItem>();
		}
	}
}
