/*
 * Turns a report item whose payload is an RSOEEDataItem into a chart point with its OEE_data
 * value, a red colour and a fixed category text; any other item or a null item yields null.
 */
using System.Windows.Media;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
	public class GraphItem
	{
		public dynamic Category { get; set; }
		public dynamic Color { get; set; }
		public dynamic Value { get; set; }
	}

	public class OEEPerProducingUnitGraph : IGraphItemBuilder
	{
		public GraphItem Build(ReportDataItem item)
		{
			if (item != null && item.Payload is RSOEEDataItem)
			{
				return new GraphItem()
				{
					Value = (item.Payload as RSOEEDataItem).OEE_data,
					Color = Colors.Red,
					Category = "Jaha?",
				};
			}
			return null;
		}
	}
}
