/*
 * Builds a diagram of the entity definitions that belong to one selected part, for a Telerik
 * diagram bound to GraphSource. Setting CurrentPart to a new value rebuilds the graph. The rebuild
 * takes three passes: it adds one entity view per matching definition, then links entities through
 * their reference fields, then adds a generated field to each referenced entity. ModelFilter then
 * highlights the entities in the current graph whose names contain the filter text.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.EntityModel
{
    #region
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DataRepositoryShared;
    using ALNEVIO.RSProduction.Framework.Data.Model;
    using ALNEVIO.RSProduction.Framework.UI.ViewModel;
    using Microsoft.Practices.Unity;
    using Telerik.Windows.Diagrams.Core;

    #endregion

    
    public class EntityModelViewModel : ViewModelBase, IEntityModelViewModel
    {
        #region  Fields
        private IUnityContainer _container;
        /// <summary>
        /// Replaced on every rebuild, so GraphSource always returns the graph built most recently.
        /// </summary>
        private EntityModelGraph _items = new EntityModelGraph();
        private IDataModel _model;
        private dynamic _currentPart;
        private string _modelFilter;
        private bool _showPartSelector = true;
        #endregion Fields

        #region  Constructors
        public EntityModelViewModel(IUnityContainer container, IDataModel model) : base(container)
        {
            _container = container;
            _model = model;
            BuildGraph();
        }

        #endregion Constructors

        #region  Properties
        public IGraphSource GraphSource => _items;

        /// <summary>
        /// Queried again on every read, using a fixed type ID and the same include flag that
        /// BuildGraph passes.
        /// </summary>
        public List<IRSProxyItem> AllParts => _model.GetItems(new Guid("821e8776-afde-42f2-be73-dd35ea465230"), true).ToList();

        public bool ShowPartSelector
        {
            get { return _showPartSelector; }
            set
            {
                _showPartSelector = value;
            }
        }

        public dynamic CurrentPart
        {
            get
            {
                return _currentPart;
            }
            set
            {
                // Only a different value triggers a rebuild, so assigning the same part again
                // leaves the graph as it is.
                if (value != _currentPart)
                {
                    _currentPart = value;
                    BuildGraph();
                }
            }
        }

        private void BuildGraph()
        {
            _items = new EntityModelGraph();
            // The notification fires on the new, still empty graph, and the passes below fill that
            // same instance.
            NotifyPropertyChanged(() => GraphSource);

            // With no part selected, the graph stays empty.
            if (CurrentPart != null)
            {
                List<dynamic> items = ((IEnumerable<dynamic>)_model
                    .GetItems(RSEntityTypes.RSEntityDefinition, true))
                    .Where(x => x.Parts.Contains(CurrentPart))
                    .ToList();

                var references = new List<dynamic>();
                foreach (var entity in items)
                {
                    EntityViewModel ev = new EntityViewModel(entity, _model);
                    // AddMembers returns items that the third pass turns into extra fields.
                    references.AddRange(ev.AddMembers(entity));
                    _items.AddEntity(ev);
                }

                // This pass runs after every entity has been added, so both ends of a reference
                // can be found; FirstOrDefault yields null for a target outside this part.
                foreach (var entity in items)
                {
                    foreach (var reference in ((IEnumerable<dynamic>)entity.FieldDefinitions).Where(f => f.IsReference).ToList())
                    {
                        // Any exception here is caught and discarded, so that reference is skipped
                        // and the loop goes on.
                        try
                        {
                            var r = new EntityReferenceViewModel(
                                _items.Items.FirstOrDefault(e => e.Entity.ID == entity.ID),
                                _items.Items.FirstOrDefault(e => e.Entity.ID == reference.DataType.ID));
                            _items.AddReference(r);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                foreach (var reference in references)
                {
                    // Each generated field has an empty ID, takes its name from DestinationCaption
                    // and its data type from EntityType.
                    IRSProxyItem fieldDef = _model.CreateNew(RSEntityTypes.RSFieldDefinition);
                    ((dynamic)fieldDef).Name = reference.DestinationCaption;
                    ((dynamic)fieldDef).ID = Guid.Empty;
                    ((dynamic)fieldDef).DataType = reference.EntityType;

                    if (reference != null && reference.DataType != null)
                    {
                        // The field goes to the entity whose GUID equals the reference's DataType
                        // ID; if that entity is not in the graph, the field is not added.
                        var viewModel = _items.Items.FirstOrDefault(x => x.GUID == reference.DataType.ID);
                        if (viewModel != null)
                        {
                            viewModel.Members.Add(new EntityFieldViewModel(fieldDef));
                        }
                    }
                }
            } 
        }

        public string ModelFilter
        {
            get { return _modelFilter; }
            set
            {
                // Both sides are lowercased, so the match is a case-insensitive substring test;
                // for example, "ord" highlights "PurchaseOrder", and an empty filter highlights
                // every entity.
                _modelFilter = value.ToLower();
                foreach (var entityViewWrapper in _items.Items)
                {
                    if (entityViewWrapper.Name.ToLower().Contains(_modelFilter))
                    {
                        entityViewWrapper.Highlight = true;
                    }
                    else
                    {
                        entityViewWrapper.Highlight = false;
                    }
                }

                NotifyPropertyChanged(() => ModelFilter);
            }
        }
        #endregion Properties
    }
}
