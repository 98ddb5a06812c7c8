/*
 * Presents an execute-on-true workflow step as a read-only container that can hold child
 * components, shown with its own icon.
 */
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Workflow.Activities
{
	public class ExecuteOnTrueComponentViewModel : ComponentViewModel
	{
		public ExecuteOnTrueComponentViewModel(IComponent component, IComponentFactory factory, ComponentViewModel parent, IUnityContainer container, IComponentViewModelFactory vmFactory, string xamlView) : base(component, factory, parent, container, vmFactory, xamlView)
		{
		}
		public override string Icon
		{
			get { return "/RSPResource;component/Images/Icons/Workflow/ExecuteOnTrue.png"; }
		}
		/// <summary>
		/// Unlike the event and entity picker nodes, this one reports itself as a container; its
		/// size comes from the base class.
		/// </summary>
		public override bool IsContainer
		{
			get { return true; }
		}
		public override bool IsReadOnly
		{
			get { return true; }
		}
	}
}
