/*
 * View model for a Python component node in a workflow. It hands all of its constructor arguments
 * straight to ComponentViewModel. It then fixes the icon to the Python image and reports the node
 * as read-only and not a container.
 */
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Workflow.Activities
{
    public class PythonComponentViewModel : ComponentViewModel
    {
        public PythonComponentViewModel(IComponent component, IComponentFactory factory, ComponentViewModel parent, IUnityContainer container,
            IComponentViewModelFactory vmFactory, string xamlView)
            : base(component, factory, parent, container, vmFactory, xamlView) 
        { 
        }

        public override string Icon 
        { 
            get 
            {
                return "/RSPResource;component/Images/Icons/Workflow/Python.png";
            } 
        }

        /// <summary>
        /// This getter ignores the wrapped component's state and always returns true.
        /// </summary>
        public override bool IsReadOnly
        {
            get { return true; }
        }

        public override bool IsContainer
        {
            get { return false; }
        }
    }
}
