/*
 * Code-behind for a user control defined in XAML; IView callers get and set its data context
 * through the explicit property below.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
	using System.Windows.Controls;
	using ALNEVIO.RSProduction.Framework.UI.View;

	public interface ICollapsibleTimeFilterView : IView { }

	public partial class CollapsibleTimeFilterView : UserControl, ICollapsibleTimeFilterView
	{
		public CollapsibleTimeFilterView()
		{
			InitializeComponent();
		}

		object IView.DataContext
		{
			get { return DataContext; }
			// A null value clears the data context, so bindings fall back to inherited context.
			set { DataContext = value; }
		}
	}
}
