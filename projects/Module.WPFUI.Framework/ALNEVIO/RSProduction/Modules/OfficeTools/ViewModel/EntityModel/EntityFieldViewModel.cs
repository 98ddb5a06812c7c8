/*
 * Wraps dynamically typed field objects for display and collects entity view models and their
 * reference links into a graph source for a Telerik diagram. EntityFieldViewModel forwards reads
 * and writes to the wrapped object, bound at run time; EntityModelGraph fills two observable
 * collections through AddEntity and AddReference and exposes each as typed and untyped views.
 */
using System;
using Telerik.Windows.Diagrams.Core;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.EntityModel
{
    public class EntityFieldViewModel
    {
        public EntityFieldViewModel(dynamic field)
        {
            _field = field;
        }

        private dynamic _field;
        public dynamic Field
        {
            get { return _field; }
            set { _field = value; }
        }

        public string ID
        {
            get
            {
                // An empty Guid yields a fixed message in place of the all-zero text.
                if (Field.ID == Guid.Empty) { return "Guid? Sorry, check DB"; }
                return Field.ID.ToString();
            }
        }

        public string Name
        {
            get { return _field.Name; }
            set { _field.Name = value; }
        }


        public string DataType
        {
            // Reads Name off the field's DataType, so DataType must expose a Name member.
            get { return _field.DataType.Name; }
        }
    }

    public class EntityModelGraph : IGraphSource<EntityViewModel>
    {
        private System.Collections.ObjectModel.ObservableCollection<EntityViewModel> _items = new System.Collections.ObjectModel.ObservableCollection<EntityViewModel>();
        private System.Collections.ObjectModel.ObservableCollection<EntityReferenceViewModel> _references = new System.Collections.ObjectModel.ObservableCollection<EntityReferenceViewModel>(); 

        public void AddEntity(EntityViewModel entity)
        {
            _items.Add(entity);
        }

        public void AddReference(EntityReferenceViewModel reference)
        {
            _references.Add(reference);
        }

        public System.Collections.Generic.IEnumerable<EntityViewModel> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// IEnumerable covariance lets the reference collection be returned as
        /// ILink&lt;EntityViewModel&gt; links.
        /// </summary>
        public System.Collections.Generic.IEnumerable<ILink<EntityViewModel>> Links
        {
            get { return _references; }
        }

        /// <summary>
        /// The non-generic views return the same collections, so both views see every addition.
        /// </summary>
        System.Collections.IEnumerable IGraphSource.Items
        {
            get { return _items; }
        }

        System.Collections.Generic.IEnumerable<ILink> IGraphSource.Links
        {
            get { return _references; }
        }
    }
}
