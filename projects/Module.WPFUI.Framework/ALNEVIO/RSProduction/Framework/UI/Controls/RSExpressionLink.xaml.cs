/*
 * A link control that asks for an editor to be opened for one string property of a proxy item.
 * ParentItem and PropertyName name the item and the property. When the user releases the left
 * mouse button on the text, it reads the current value through TypeHelper. It then raises a
 * bubbling OpenEditor routed event that carries the item, the property name and that value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.ComponentModel;
using Telerik.Windows.Controls;
using ALNEVIO.RSProduction.Utils;
using Telerik.Windows;

namespace ALNEVIO.RSProduction.Framework.UI.Controls {
	public partial class RSExpressionLink : UserControl, INotifyPropertyChanged {

		/// <summary>
		/// Bubbles, so any ancestor element can handle the request to open the editor.
		/// </summary>
		public static readonly RoutedEvent OpenEditorEvent = EventManager.RegisterRoutedEvent("OpenEditor", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RSExpressionLink));
		public static readonly DependencyProperty ParentItemProperty = DependencyProperty.Register("ParentItem", typeof(IRSProxyItem), typeof(RSExpressionLink), new PropertyMetadata(null));
		public static readonly DependencyProperty PropertyNameProperty = DependencyProperty.Register("PropertyName", typeof(string), typeof(RSExpressionLink), new PropertyMetadata(null));

		public RSExpressionLink() {
			InitializeComponent();
		}

		public IRSProxyItem ParentItem {
			get { return (IRSProxyItem)GetValue(ParentItemProperty); }
			set { SetValue(ParentItemProperty, value); }
		}

		public string PropertyName {
			get { return (string)GetValue(PropertyNameProperty); }
			set { SetValue(PropertyNameProperty, value); }
		}

		public new event PropertyChangedEventHandler PropertyChanged;

		protected new void NotifyPropertyChanged(string propertyName) {
			if (PropertyChanged != null) {
				PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private void txtContent_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
			// The content is read at click time, so the event carries the value as it is at that
			// moment rather than when the control was bound.
			var content = TypeHelper.GetProperty<string>(ParentItem, PropertyName);
			var item = ParentItem;
			var propName = PropertyName;
			RaiseEvent(new OpenEditorEventArgs(OpenEditorEvent, this) { 
				Item = item,
				Content = content,
				PropertyName = propName
			});
		}
	}

	
}
