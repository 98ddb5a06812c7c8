/*
 * Shows an exported workflow property as a fixed 32-by-32, read-only node on the workflow canvas
 * that is not a container. The node's data comes from the IProperty held in _property rather than
 * from the base component. Position reads and writes that property's Presentation coordinates
 * directly, so moving the node edits the property itself. IsSystemDefined is stored locally, can
 * be set only inside this assembly, and raises a change notification when its value changes.
 */
using System.Windows;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Workflow.Activities
{
    public class ExportedPropertyViewModel : ComponentViewModel
    {
        IProperty _property;
        bool _isSystemDefined = false;

        public ExportedPropertyViewModel(IProperty component, IComponentFactory factory, ComponentViewModel parent, IUnityContainer container,
            IComponentViewModelFactory vmFactory, string xamlView)  : base(null, factory, parent, container, vmFactory, xamlView) 
        {
            this._property = component; 
        }

        public IProperty Property 
        {
           get {
               return _property;
           }
        }

        public override bool IsSystemDefined
        { 
            get 
            { 
                return _isSystemDefined;
            }
            internal set
            {
                if(value != this._isSystemDefined) 
                {
                    this._isSystemDefined = value;
                    NotifyPropertyChanged(() => IsSystemDefined);
                }
            }
        }

        public override string Icon {
            get 
            {
                return "/RSPResource;component/Images/Icons/Workflow/Property.png";
            } 
        }

        public override System.Windows.Point Position
        {
            get 
            {
                // Each get builds a new Point, so changing the returned value moves nothing. Only
                // assigning Position writes the new coordinates back.
                return new Point(Property.Presentation.Position.X, Property.Presentation.Position.Y);
            }
            set
            {
                // X and Y are written one at a time into the presentation, which requires Property
                // and its Presentation to be non-null.
                Property.Presentation.Position.X = value.X;
                Property.Presentation.Position.Y = value.Y;
            }
        }

        public override bool IsContainer
        {
            get { return false; }
        }

        public override bool IsReadOnly
        {
            get { return true; }
        }

        public override double Height
        {
            get
            {
                return 32;
            }
            // The setter discards whatever value layout code assigns, so Height always reads back
            // as 32. Width behaves the same way.
            set
            {
                //do nothing
            }
        }

        public override double Width
        {
            get
            {
                return 32;
            }
            set
            {
                //do nothing
            }
        }
    }
}
