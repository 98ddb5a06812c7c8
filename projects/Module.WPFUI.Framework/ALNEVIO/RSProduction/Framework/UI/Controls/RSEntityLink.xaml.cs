/*
 * A clickable link control for an entity. It shows a caption taken from the assigned entity and
 * holds the entity's Guid. When the user releases the left mouse button on the text, it raises a
 * bubbling ShowDetails routed event with both values in an EntityLinkEventArgs. A containing
 * element handles that event to show the details.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Utils;

namespace ALNEVIO.RSProduction.Framework.UI.Controls {
	public partial class RSEntityLink : UserControl, INotifyPropertyChanged {
		

		public static readonly DependencyProperty EntityProperty = DependencyProperty.Register("Entity", typeof(object), typeof(RSEntityLink), new PropertyMetadata(null));
		public static readonly DependencyProperty EntityGuidProperty = DependencyProperty.Register("EntityGuid", typeof(Guid), typeof(RSEntityLink), new PropertyMetadata(Guid.Empty));
		/// <summary>
		/// Shows "unknown" until an entity is assigned through the Entity setter.
		/// </summary>
		public static readonly DependencyProperty LinkTextProperty = DependencyProperty.Register("LinkText", typeof(string), typeof(RSEntityLink), new PropertyMetadata("unknown"));
		public static readonly RoutedEvent ShowDetailsEvent = EventManager.RegisterRoutedEvent("ShowDetails", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RSEntityLink));

		public RSEntityLink() {
			InitializeComponent();
		}

		public object Entity {
			get { return GetValue(EntityProperty); }
			// LinkText is derived only when this CLR setter runs; it becomes the caption for an
			// IRSProxyItem and the empty string for null or any other object.
			set { SetValue(EntityProperty, value);
				if (value != null && value is IRSProxyItem)
					LinkText = (value as IRSProxyItem).Caption;
				else
					LinkText = "";
				NotifyPropertyChanged("Entity"); }
		}

		/// <summary>
		/// Typed as object so both a Guid and its string form can be assigned.
		/// </summary>
		public object EntityGuid {
			get { return GetValue(EntityGuidProperty); }
			set { 
				// A string is converted with Guid.Parse, which throws FormatException for text
				// that is not a Guid. Any other value goes straight to a Guid-typed property, so a
				// non-Guid object is rejected by SetValue.
				if (value is string) 
					SetValue(EntityGuidProperty, Guid.Parse(value as string));
				else
					SetValue(EntityGuidProperty, value); 
			}
		}

		public string LinkText {
			get { return (string)GetValue(LinkTextProperty); }
			set { SetValue(LinkTextProperty, value); }
		}

		public new event PropertyChangedEventHandler PropertyChanged;

		protected new void NotifyPropertyChanged(string propertyName) {
			if (PropertyChanged != null) {
				PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Item is null when Entity is not an IRSProxyItem; the Guid is unboxed from the dependency
		/// property, which defaults to Guid.Empty.
		/// </summary>
		private void txtContent_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
			var item = Entity as IRSProxyItem;
			RaiseEvent(new EntityLinkEventArgs(ShowDetailsEvent, this) {
				Item = item,
				ItemGuid = (Guid)EntityGuid
			});
		}
	}

	/// <summary>
	/// Payload of the ShowDetails event: the clicked proxy item, if any, and its Guid.
	/// </summary>
	public class EntityLinkEventArgs : Telerik.Windows.RadRoutedEventArgs {
		public EntityLinkEventArgs() { }

		public EntityLinkEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }

		public IRSProxyItem Item { get; set; }

		public Guid ItemGuid { get; set; }
	}
}
