/*
 * Backs a workflow component that lets the user pick an entity type and then one entity of that
 * type, storing both choices as Guid values in the component's "SelectedEntityTypeID" and
 * "SelectedEntityID" properties. The constructor lists every entity definition sorted by caption
 * and then restores any saved choices. Changing the type reloads Entities from the data model and
 * clears the chosen entity.
 */
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Workflow.Activities
{
	public class EntityPickerComponentViewModel : ComponentViewModel
	{
		public EntityPickerComponentViewModel(IComponent component, IComponentFactory factory, ComponentViewModel parent, IUnityContainer container, IComponentViewModelFactory vmFactory, string xamlView) : base(component, factory, parent, container, vmFactory, xamlView)
		{

			foreach (var d in _container.Resolve<DataManager>().EntityDefinitions.Values.OrderBy(d => d.Caption).ToList())
			{
				_entityTypes.Add(d);
			}

			// A missing property value counts as Guid.Empty, which means nothing was chosen.
			Guid temp = (Guid)(Component.Properties.ByName("SelectedEntityTypeID").Value ?? Guid.Empty);
			if (temp != Guid.Empty)
			{
				// The type is restored before the entity because the type setter sets
				// SelectedEntity to null. Here that has no effect, since no entity is set yet, so
				// the saved SelectedEntityID is still there for the next step to read.
				SelectedEntityType = _container.Resolve<DataManager>().EntityDefinitions[temp];
			}
			temp = (Guid)(Component.Properties.ByName("SelectedEntityID").Value ?? Guid.Empty);
			if (temp != Guid.Empty)
			{
				SelectedEntity = _container.Resolve<IDataModel>().GetItem(Guid.Empty, temp, false);
			}
		}

		ObservableCollection<RSMetaEntity> _entityTypes = new ObservableCollection<RSMetaEntity>();
		public ObservableCollection<RSMetaEntity> EntityTypes
		{
			get { return _entityTypes; }
			set
			{
				_entityTypes = value;
			}
		}

		RangeObservableCollection<IRSProxyItem> _entities = new RangeObservableCollection<IRSProxyItem>();
		public RangeObservableCollection<IRSProxyItem> Entities
		{
			get { return _entities; }
			set
			{
				_entities = value;
			}
		}

		IRSProxyItem _selectedEntity;
		public IRSProxyItem SelectedEntity
		{
			get { return _selectedEntity; }
			set
			{
				if (_selectedEntity != value)
				{
					_selectedEntity = value;
					// Writes the ID back to the component so the choice persists; clearing the
					// entity stores null.
					Component.Properties.ByName("SelectedEntityID").Value = _selectedEntity != null ? _selectedEntity.ID : null;
					NotifyPropertyChanged(() => SelectedEntity);
				}
			}
		}

		RSMetaEntity _selectedEntityType;
		public RSMetaEntity SelectedEntityType
		{
			get { return _selectedEntityType;  }
			set
			{
				if (_selectedEntityType != value)
				{
					_selectedEntityType = value;
					Component.Properties.ByName("SelectedEntityTypeID").Value = _selectedEntityType.ID;
					NotifyPropertyChanged(() => SelectedEntityType);

					// Change notifications are held while the list is cleared and refilled, and a
					// single Entities property change is raised afterwards.
					Entities.SuspendCollectionChangeNotification();
					Entities.Clear();
					Entities.AddRange(_container.Resolve<IDataModel>().GetItems(_selectedEntityType.ID, true));
					Entities.ResumeCollectionChangeNotification();
					SelectedEntity  = null;
					NotifyPropertyChanged(() => Entities);
				}
			}
		}

		/// <summary>
		/// The size is fixed at 100 high by 200 wide, and the setters ignore any assigned value.
		/// </summary>
		public override double Height
		{
			get
			{
				return 100;
			}
			set
			{
			}
		}

		public override double Width
		{
			get
			{
				return 200;
			}
			set
			{
			}
		}

		public override bool IsContainer
		{
			get
			{
				return false;
			}
		}
	}
}
