/*
 * Builds the view model for a component model item and places it under the given parent view
 * model.
 */
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Workflow.Activities
{
    public interface IComponentViewModelFactory
    {
        IComponentViewModel CreateComponentViewModel(IComponentModelItem comp, IComponentViewModel parent);
    }
}
