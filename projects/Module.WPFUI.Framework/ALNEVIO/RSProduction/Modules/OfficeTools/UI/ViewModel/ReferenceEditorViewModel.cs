/*
 * Keeps an observable list of references in step with one component's references. Assigning Source
 * refills the list from that component. The Add command builds a reference from the typed Name
 * through the factory, and the Delete command removes one. Each command changes the component and
 * the list together, then broadcasts a ReferencesUpdatedMessage. Neither command does anything
 * while Source is null.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;


namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class ReferenceEditorViewModel : ViewModelBase
    {
        /// <summary>
        /// Add, Delete and Source change this collection in place, so views bound to it see each
        /// change.
        /// </summary>
        private ObservableCollection<IReference> _references;
        private IComponentFactory _factory;
        public ObservableCollection<IReference> References
        {
            get { return _references; }
            set { _references = value; }
        }

        public RelayCommand Add { get; private set; }
        public RelayCommand<IReference> Delete { get; private set; }

        private IUnityContainer _container;
        private string _name;
        private IComponent _source;
        private IMessenger _messenger;

        public ReferenceEditorViewModel(IUnityContainer container,IComponentFactory factory,IMessenger messenger):
            base(container)
        {
            _messenger = messenger;
            _references = new ObservableCollection<IReference>();
            this._container = container;
            _factory = factory;
            Add = new RelayCommand(AddAction);
            Delete=new RelayCommand<IReference>(DeleteAction);
        }

        public string Name
        {
            get { return _name; }
            set
            {
                // Notifies only on a real change, so assigning the same text raises no event.
                if (value != _name)
                {
                    _name = value;
                    this.NotifyPropertyChanged(() => Name);
                }
            }
        }
        private void AddAction()
        {
            // Adds only when a source is set and the name has visible text; a name of "  " is
            // rejected by the whitespace check.
            if (_source != null && !string.IsNullOrEmpty(_name) && !string.IsNullOrWhiteSpace(_name))
            {
                IReference reference=  _factory.CreateReference(_name);
                _source.AddReference(reference);
                _references.Add(reference);
                // Going through the property raises the change event, so the bound input empties
                // after each add.
                Name = "";
                _messenger.Send(new ReferencesUpdatedMessage());
            }
        }

        private void DeleteAction(IReference reference)
        {
            // With no source, the reference stays in the list and no message is sent.
            if (_source != null)
            {
                _source.RemoveReference(reference);
                _references.Remove(reference);
                _messenger.Send(new ReferencesUpdatedMessage());
            }
        }

        public IComponent Source
        {
            get
            {
                return _source;
            }
            set
            {
                // Clears first, so a null source leaves the list empty and nothing from the
                // previous component remains.
                _references.Clear();
                IComponent tmp = value;
                this._source = value;
                if (tmp != null)
                {
                    foreach (var reference in _source.References)
                    {
                        _references.Add(reference);
                    }                    
                }
            }
        }

        

        /// <summary>
        /// Carries no data; it only signals that a reference was added or removed.
        /// </summary>
        public class ReferencesUpdatedMessage
        {

        }
    }
}
