/*
 * Routed event arguments that carry a Telerik grid's column auto-generation event data, plus a
 * flag recording whether a caption has already been assigned.
 */
using Telerik.Windows.Controls;
using Telerik.Windows;
using System.Windows;

namespace ALNEVIO.RSProduction.Framework.UI.Controls {
	public class AutoGenerateColumnArgs : RadRoutedEventArgs {
		public AutoGenerateColumnArgs() { }

		public AutoGenerateColumnArgs(RoutedEvent routedEvent, object source) : base(routedEvent,source) {
		}

		public GridViewAutoGeneratingColumnEventArgs Args { get; set; }

		public bool CaptionIsSet { get; set; }
	}
}
