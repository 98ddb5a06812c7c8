/*
 * Presents a workflow event as a fixed 64 by 64 node that shows the event icon and cannot hold
 * child components.
 */
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Workflow.Activities
{
	public class EventComponentViewModel : ComponentViewModel
	{
		public EventComponentViewModel(IComponent component, IComponentFactory factory, ComponentViewModel parent, IUnityContainer container, IComponentViewModelFactory vmFactory, string xamlView) : base(component, factory, parent, container, vmFactory, xamlView)
		{
		}
		public override string Icon
		{
			get { return "/RSPResource;component/Images/Icons/Workflow/Event.png"; }
		}
		public override bool IsContainer
		{
			get { return false; }
		}
		/// <summary>
		/// Both dimensions are fixed at 64, and their setters discard any assigned value.
		/// </summary>
		public override double Height
		{
			get { return 64; }
			set { }
		}
		public override double Width
		{
			get { return 64; }
			set { }
		}
	}
}
