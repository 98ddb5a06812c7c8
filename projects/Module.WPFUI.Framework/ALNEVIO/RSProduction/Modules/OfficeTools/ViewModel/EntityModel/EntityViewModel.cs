using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.EntityModel
{
    /// <summary>
    /// Box of the entity model diagram: one entity definition with its fields as members.
    /// </summary>
    public class EntityViewModel : PropertyChangedBase
    {
        private readonly IDataModel _model;
        private bool _highlight;

        public EntityViewModel(dynamic entity, IDataModel model)
        {
            Entity = entity;
            _model = model;
        }

        public dynamic Entity { get; private set; }

        public Guid GUID { get { return Entity.ID; } }

        public string Name { get { return (string)Entity.Name.ToString(); } }

        public ObservableCollection<EntityFieldViewModel> Members { get; } = new ObservableCollection<EntityFieldViewModel>();

        /// <summary>Set when the entity's name matches the model filter.</summary>
        public bool Highlight
        {
            get { return _highlight; }
            set
            {
                if (_highlight != value)
                {
                    _highlight = value;
                    NotifyPropertyChanged(() => Highlight);
                }
            }
        }

        /// <summary>
        /// Adds a member per field definition of the entity and returns the reference fields, which
        /// the diagram also shows on the entity they point to.
        /// </summary>
        public List<dynamic> AddMembers(dynamic entity)
        {
            var references = new List<dynamic>();
            foreach (var field in (IEnumerable<dynamic>)entity.FieldDefinitions)
            {
                Members.Add(new EntityFieldViewModel(field));
                if (field.IsReference) references.Add(field);
            }
            return references;
        }
    }

    /// <summary>The entity model editor the page service opens for an entity model page.</summary>
    public interface IEntityModelViewModel : IViewModelBase
    {
    }
}
