/*
 * Adds a nested two-member enum to the partial stop-reason filter view model.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
	public partial class StopReasonFilterViewModel : FilterViewModelBase
	{
		public enum StopFilterType
		{
			StopReasonSchedule,
			StopCategories
		}
	}
}
