using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    /// <summary>
    /// View model for a dialog with a list of properties.
    /// </summary>
    public class PropertySelectorViewModel : ViewModelBase
    {
        #region Properties.

        private ObservableCollection<IProperty> _properties;

        /// <summary>
        /// Collection with the properties.
        /// </summary>
        public ObservableCollection<IProperty> Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }

        /// <summary>
        /// Selected source property in the property selector view.
        /// </summary>
        private IProperty _sourceProperty;

        /// <summary>
        /// Selected destination property in the property selector view.
        /// </summary>
        private IProperty _destinationProperty;

        /// <summary>
        /// Source component for the selectable properties.
        /// </summary>
        private IComponent _source;

        /// <summary>
        /// Destination component for the selectable properties.
        /// </summary>
        private IComponent _destination;

        /// <summary>
        /// Selectable source properties.
        /// </summary>
        private ObservableCollection<IProperty> _sourceProperties = new ObservableCollection<IProperty>();

        /// <summary>
        /// Selectable destination properties.
        /// </summary>
        private ObservableCollection<IProperty> _destinationProperties = new ObservableCollection<IProperty>();
        #endregion Properties.

        #region Constructor.
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="container">The Unity container</param>
        public PropertySelectorViewModel(IUnityContainer container)
            : base(container)
        {
            this._properties = new ObservableCollection<IProperty>();
        }
        #endregion Constructor.

        #region Commands.
        /// <summary>
        /// The selected source property.
        /// </summary>
        public IProperty SourceProperty
        {
            get { return _sourceProperty; }
            set
            {
                _sourceProperty = value;

                // With no destination yet, the source is stored but the destination list stays
                // unchanged and no change is raised.
                if (_sourceProperty != null && _destination != null)
                {
                    DestinationProperties.Clear();

                    // A destination qualifies when it can hold the source's data type, is not
                    // system defined, is writable, and is not already the destination of a link
                    // under the destination's parent. With no parent, only the type, system and
                    // write checks apply.
                    foreach (IProperty destinationProperty in _destination.Properties.Where(p => p.DataType.IsAssignableFrom(_sourceProperty.DataType) && !p.Presentation.IsSystemDefined && p.CanWrite
                        && (_destination.Parent == null || _destination.Parent.Links.Where(l => l.Destination == p).Count() == 0)))
                    {
                        DestinationProperties.Add(destinationProperty);
                    }
                    NotifyPropertyChanged(() => SourceProperty);
                }
            }
        }

        /// <summary>
        /// The selected destination property.
        /// </summary>
        public IProperty DestinationProperty
        {
            get { return _destinationProperty; }
            set
            {
                _destinationProperty = value;

                // The popup closes only once both a source and a destination property are set;
                // choosing the destination first leaves it open.
                if (PopupService != null && _destinationProperty!=null && _sourceProperty != null)
                {
                    PopupService.CloseWindow();
                }
            }
        }

        /// <summary>
        /// Gets or sets the source component.
        /// </summary>
        public IComponent Source
        {
            get { return _source; }
            set
            {
                // Null is ignored, so the previous source and its lists are kept.
                if (value != null)
                {
                    _source = value;
                    NotifyPropertyChanged(() => Source);

                    // Both lists are cleared because a destination list built for the old source's
                    // type may no longer match.
                    DestinationProperties.Clear();
                    SourceProperties.Clear();

                    // Only readable properties that are not system defined are offered as sources.
                    foreach (IProperty sourceProperty in _source.Properties.Where(x => !x.Presentation.IsSystemDefined && x.CanRead))
                    {
                        SourceProperties.Add(sourceProperty);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the destination component.
        /// </summary>
        public IComponent Destination
        {
            get { return _destination; }
            set
            {
                // Changing the destination does not rebuild DestinationProperties; the list is
                // rebuilt on the next SourceProperty assignment.
                _destination = value;
                NotifyPropertyChanged(() => Destination);
            }
        }

        /// <summary>
        /// Gets or sets the selectable source properties.
        /// </summary>
        public ObservableCollection<IProperty> SourceProperties
        {
            get { return _sourceProperties; }
            set { _sourceProperties = value; }
        }

        /// <summary>
        /// Gets or sets the selectable destination properties.
        /// </summary>
        public ObservableCollection<IProperty> DestinationProperties
        {
            get { return _destinationProperties; }
            set { _destinationProperties = value; }
        }
        #endregion Commands.
    }
}
