/*
 * View model for a primitive workflow component node. It passes every constructor argument
 * unchanged to ComponentViewModel. It only sets the primitive icon and reports that the node is
 * not a container.
 */
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Workflow.Activities
{
    public class PrimitiveComponentViewModel : ComponentViewModel
    {
        public PrimitiveComponentViewModel(IComponent component, IComponentFactory factory, ComponentViewModel parent, IUnityContainer container,
            IComponentViewModelFactory vmFactory, string xamlView)
            : base(component, factory, parent, container, vmFactory, xamlView) 
        { 
        }

        public override string Icon
        {
            get 
            { 
                return "/RSPResource;component/Images/Icons/Workflow/Primitive.png";
            }
        }

        /// <summary>
        /// Unlike the Python and Type node view models, this class does not override IsReadOnly, so
        /// it keeps the base class behaviour.
        /// </summary>
        public override bool IsContainer
        {
            get { return false; }
        }
    }
}
