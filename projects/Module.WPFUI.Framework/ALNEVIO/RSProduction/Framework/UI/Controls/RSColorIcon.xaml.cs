/*
 * Code-behind for a XAML user control whose constructor only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace ALNEVIO.RSProduction.Framework.UI.Controls {
	public partial class RSColorIcon : UserControl {
		public RSColorIcon() {
			InitializeComponent();
		}

	}
}
