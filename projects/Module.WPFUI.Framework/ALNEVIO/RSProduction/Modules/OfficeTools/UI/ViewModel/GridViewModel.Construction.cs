/*
 * Builds a grid view model for one entity type and, optionally, a parent reference. It stores the
 * injected services, then resolves the set of entity types the grid covers. It decides whether a
 * usable parent exists and whether create/delete is offered. It loads the grid view settings
 * visible to the current user, then builds columns, loads items and wires action handlers. Finally
 * it subscribes to the parent collection and to model add/remove messages. GenerateRSColumns and
 * Refresh run only after the type hierarchy, parent state and view settings have been set.
 */
using CollectionViewSource = System.Windows.Data.CollectionViewSource;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Services;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Utils;
using ALNEVIO.RSProduction.Framework.Collections;
using System.ComponentModel;
using System.Windows.Data;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using System.Windows.Documents;
using System.Windows;
using Telerik.Windows;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;
using Microsoft.Win32;
using NPOI.HSSF.UserModel;
using NPOI.OpenXmlFormats.Dml.Spreadsheet;
using NPOI.POIFS.FileSystem;
using NPOI.XSSF.UserModel;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Diagrams.Core;
using System.Windows.Threading;
using Telerik.Windows.Data;
using Microsoft.CSharp.RuntimeBinder;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public partial class GridViewModel : ViewModelBase, IGridViewModel
    {
        #region Declarations

        /// <summary>
        /// Rows shown in the grid; a range collection, so bulk loads can be added at once.
        /// </summary>
        private RangeObservableCollection<IRSProxyItem> _items = new RangeObservableCollection<IRSProxyItem>();

        private List<IRSProxyItem> _gridViewSettings = new List<IRSProxyItem>();

        #endregion
  

        #region Constructors

        public GridViewModel(IUnityContainer container, IEnvironment environment, IWindowController windowController, Guid dataType, RSReferenceInfo reference, IRSProxyItem parent, ILocalizationService localizationService)
            : base(container)
        {
            _environment = environment;
            _messenger = container.Resolve<IMessenger>();
            _dispatcher = container.Resolve<IDispatcherHelper>();
            _container = container;
            _windowController = windowController;
            _localizationService = localizationService;

            BaseType = dataType;

            try
            {
                // Child type IDs come back as strings. The base type is appended so the dictionary
                // covers it too; with children A and B the result has three entries, keyed by
                // parsed Guid.
                var types = _environment.Model.TypeHierarchy.GetChildren(BaseType.ToString());
                types.Add(BaseType.ToString());
                typeHierarchy = types.ToDictionary(x => new Guid(x));
            }
            catch (Exception ex)
            {
                // A hierarchy lookup failure, bad Guid text or duplicate key lands here. The grid
                // then falls back to the base type alone.
                _environment.Log.UnhandledException(ex);
                typeHierarchy = new Dictionary<Guid, string>();
                typeHierarchy.Add(BaseType, BaseType.ToString());
            }
            

            InitializeSubTypes();

            // A parent with an empty EntityTypeID counts as no parent. The reference is dropped as
            // well, so later steps never read a reference without its parent.
            if (parent == null || parent.EntityTypeID.Equals(Guid.Empty))
            {
                reference = null;
                parent = null;
            }

            _parentItem = parent;
            _parentReference = reference;

            HasParent = parent != null;

            dynamic type = _environment.Model.GetItem(DataRepositoryShared.RSEntityTypes.RSEntityDefinition, dataType, false);

            // Create/delete is offered when the type is not read-only, or when the current user is
            // the super admin. If the type is not found, the field keeps its default.
            if (type != null)
                _showDeleteAndCreateButton = type.IsReadOnly == false || ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.CurrentUserID == DataRepositoryShared.RSInstances.RSSuperAdmin;

            if (type != null && TypeHelper.PropertyExists(type, "ViewSettings"))
            {
                try
                {
                    // Keeps only RSGridViewSetting entries, ordered by Sortnumber. A setting with
                    // no users and no groups applies to everyone. Otherwise the current user must
                    // be listed directly or be a member of one of its groups.
                    GridViewSettings = ((RSReferenceCollectionBase)type.ViewSettings).Where((dynamic x) => x.EntityTypeID == DataRepositoryShared.RSEntityTypes.RSGridViewSetting && ((x.Users.Count == 0 && x.UserGroups.Count == 0) || x.Users.Contains(_environment.CurrentUser) || ((RSReferenceCollectionBase)x.UserGroups).Any((dynamic y) => y.Users.Contains(_environment.CurrentUser)))).OrderBy(x => x.Sortnumber).Cast<IRSProxyItem>().ToList();
                }
                catch (Exception ex)
                {
                    // On failure the grid keeps its previous settings and only a warning is
                    // logged.
                    _environment.Log.Warning("Could not load view settings", ex);
                }
            }

            GenerateRSColumns();

            Refresh();

            InitActionHandlers();

            if (_parentItem != null)
            {
                // The parent's collection property is looked up by the reference's
                // ParentPropertyName.
                var col = TypeHelper.GetProperty<RSReferenceCollectionBase>(_parentItem, _parentReference.ParentPropertyName);

                if (col != null)
                    col.InternalCollectionChangedEvent += col_InternalCollectionChangedEvent;
            }

            if (HasParent)
            {
                // The parent-side field matching the reference is found by FieldID. If that field
                // is calculated or read-only, the grid stops acting as a child view and hides
                // create/delete.
                var metaFieldParent = parent.MetaEntity.Columns.Values.FirstOrDefault(x => x.ID == reference.FieldID);

                if (metaFieldParent != null)
                {
                    if (metaFieldParent.IsCalculated || metaFieldParent.IsReadOnly)
                    {
                        HasParent = false;
                        _showDeleteAndCreateButton = false;
                    }
                }
            }

            // Both added and removed messages go through the same sync handler.
            _messenger.Register<ModelItemAdded>(this, SyncItemsWithChanges);
            _messenger.Register<ModelItemRemoved>(this, SyncItemsWithChanges);

        }

        #endregion

    }
}
