/*
 * A multi-select combo box over proxy items. AvailableItems holds the choices and SelectedItems
 * holds the chosen references. The CheckedClick and UncheckedClick commands, created in the
 * constructor, add or remove the clicked item. After every change, and whenever either collection
 * property is replaced, the selected captions are joined into ItemsBox.EmptyText. The control
 * shows this as its summary text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Framework.UI.Controls {
	public partial class RSManyReferenceComboBox : UserControl {
		public static readonly DependencyProperty PropertyNameProperty = DependencyProperty.Register("PropertyName", typeof(string), typeof(RSManyReferenceComboBox), new PropertyMetadata(null));
		public static readonly DependencyProperty PropertyCaptionProperty = DependencyProperty.Register("PropertyCaption", typeof(string), typeof(RSManyReferenceComboBox), new PropertyMetadata(null));
		public static readonly DependencyProperty ParentItemProperty = DependencyProperty.Register("ParentItem", typeof(IRSProxyItem), typeof(RSManyReferenceComboBox), new PropertyMetadata(null));
		/// <summary>
		/// The metadata argument is a change callback, not a default value, so the default is null
		/// and replacing the collection rebuilds the text.
		/// </summary>
		public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register("SelectedItems", typeof(RSReferenceCollectionBase), typeof(RSManyReferenceComboBox), new PropertyMetadata(UpdateText));
		/// <summary>
		/// AvailableItems does not feed the text, but replacing it still runs the same rebuild.
		/// </summary>
		public static readonly DependencyProperty AvailableItemsProperty = DependencyProperty.Register("AvailableItems", typeof(System.Collections.ObjectModel.ObservableCollection<IRSProxyItem>), typeof(RSManyReferenceComboBox), new PropertyMetadata(UpdateText));
		public RSManyReferenceComboBox() {
			InitializeComponent();
			CheckedClick = new RelayCommand<object>(Checked);
			UncheckedClick = new RelayCommand<object>(Unchecked);
		}

		/// <summary>
		/// Adds only when the item is absent, so the same item is never added twice. The dynamic
		/// cast picks the Add overload that matches the item's runtime type.
		/// </summary>
		public void Checked(object obj) {
			if (SelectedItems != null && !SelectedItems.Contains(obj)) {
				SelectedItems.Add((dynamic)obj);
			}
			// Runs even when nothing was added, so the text is refreshed anyway.
			GenerateText();
		}

		public void Unchecked(object obj) {
			if (SelectedItems != null && SelectedItems.Contains(obj)) {
				SelectedItems.Remove((dynamic)obj);
			}
			GenerateText();
		}

		/// <summary>
		/// With null SelectedItems the previous text stays. For selected captions "A" and "B" the
		/// text becomes "A, B", and an empty selection gives an empty string.
		/// </summary>
		private void GenerateText() {
			if (SelectedItems != null)
				ItemsBox.EmptyText = string.Join(", ", SelectedItems.Select(x => x.Caption).ToArray());
		}

		private static void UpdateText(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			(d as RSManyReferenceComboBox).GenerateText();
		}

		public RelayCommand<object> CheckedClick { get; set; }

		public RelayCommand<object> UncheckedClick { get; set; }

		public IRSProxyItem ParentItem {
			get { return (IRSProxyItem)GetValue(ParentItemProperty); }
			set { SetValue(ParentItemProperty, value); }
		}

		public System.Collections.ObjectModel.ObservableCollection<IRSProxyItem> AvailableItems {
			get { return (System.Collections.ObjectModel.ObservableCollection<IRSProxyItem>)GetValue(AvailableItemsProperty); }
			set { SetValue(AvailableItemsProperty, value); }
		}

		public RSReferenceCollectionBase SelectedItems {
			get { return (RSReferenceCollectionBase)GetValue(SelectedItemsProperty); }
			// SetValue already fires the change callback when the value changes; the extra call
			// also refreshes the text when the same collection is assigned again.
			set { SetValue(SelectedItemsProperty, value); GenerateText(); }
		}

		public string PropertyName {
			get { return (string)GetValue(PropertyNameProperty); }
			set { SetValue(PropertyNameProperty, value); }
		}

		public string PropertyCaption {
			get { return (string)GetValue(PropertyCaptionProperty); }
			set { SetValue(PropertyCaptionProperty, value); }
		}


	}
}
