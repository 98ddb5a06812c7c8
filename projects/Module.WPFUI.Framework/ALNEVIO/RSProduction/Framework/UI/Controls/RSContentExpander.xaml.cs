/*
 * A lookless content control that shows a header and can show or hide an expanded area. Its look
 * comes from a default style keyed to this type. Each time a template is applied, the control
 * looks up a button in it that toggles ExpandedVisibility. The other dependency properties (header
 * text, header content for both states, delete command and the delete and drag-drop visibilities)
 * have no logic here and are only stored for the template to read.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;

namespace ALNEVIO.RSProduction.Framework.UI.Controls {
	[TemplatePart(Name = "PART_RSContentExpander", Type = typeof(ContentPresenter))]
	public class RSContentExpander : ContentControl {

		/// <summary>
		/// Shared by every instance, so the default style key metadata is overridden only once per
		/// process.
		/// </summary>
		private static bool defaultStyleSet = false;

		public RSContentExpander()
			: base() {
			// OverrideMetadata may only be called once for a given type, so a second call from a
			// later instance would throw; the flag prevents that.
			if (!defaultStyleSet) {
				DefaultStyleKeyProperty.OverrideMetadata(typeof(RSContentExpander), new FrameworkPropertyMetadata(typeof(RSContentExpander)));
				defaultStyleSet = true;
			}
		}

		public override void OnApplyTemplate() {
			base.OnApplyTemplate();
			// FindName returns null when the template has no element by that name, or a non-Button
			// element is returned as null by the cast; in both cases there is no toggle.
			var expandButton = Template.FindName("PART_ExpandButton", this) as Button;
			if (expandButton != null) {
				// The handler is attached to whatever button the current template holds, so a new
				// template gets its own wiring. Any state other than Visible, including Hidden,
				// switches to Visible.
				expandButton.Click += (s, a) => {
					if (ExpandedVisibility == System.Windows.Visibility.Visible)
						ExpandedVisibility = Visibility.Collapsed;
					else
						ExpandedVisibility = Visibility.Visible;
				};
			}
		}

		/// <summary>
		/// Default metadata, so the command starts as null until something assigns it.
		/// </summary>
		public static readonly DependencyProperty DeleteCommandProperty = DependencyProperty.Register("DeleteCommand", typeof(ICommand), typeof(RSContentExpander), new PropertyMetadata());

		/// <summary>
		/// Defaults to Collapsed, so the expanded area starts hidden.
		/// </summary>
		public static readonly DependencyProperty ExpandedVisibilityProperty = DependencyProperty.Register("ExpandedVisibility", typeof(Visibility), typeof(RSContentExpander), new PropertyMetadata(Visibility.Collapsed));

		public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(RSContentExpander), new PropertyMetadata());

		/// <summary>
		/// Both the delete button and the drag-drop area start Collapsed unless a caller sets them.
		/// </summary>
		public static readonly DependencyProperty DeleteButtonVisibleProperty = DependencyProperty.Register("DeleteButtonVisible", typeof(Visibility), typeof(RSContentExpander), new PropertyMetadata(Visibility.Collapsed));

		public static readonly DependencyProperty DragDropVisibleProperty = DependencyProperty.Register("DragDropVisible", typeof(Visibility), typeof(RSContentExpander), new PropertyMetadata(Visibility.Collapsed));

		public static readonly DependencyProperty HeaderContentProperty = DependencyProperty.Register("HeaderContent", typeof(FrameworkElement), typeof(RSContentExpander), new PropertyMetadata());

		public static readonly DependencyProperty HeaderContentExpandedProperty = DependencyProperty.Register("HeaderContentExpanded", typeof(FrameworkElement), typeof(RSContentExpander), new PropertyMetadata());

		public ICommand DeleteCommand {
			get { return (ICommand)GetValue(DeleteCommandProperty); }
			set { SetValue(DeleteCommandProperty, value); }
		}

		public Visibility ExpandedVisibility {
			get { return (Visibility)GetValue(ExpandedVisibilityProperty); }
			set { SetValue(ExpandedVisibilityProperty, value); }
		}

		public string Header {
			get { return (string)GetValue(HeaderProperty); }
			set { SetValue(HeaderProperty, value); }
		}

		public Visibility DeleteButtonVisible {
			get { return (Visibility)GetValue(DeleteButtonVisibleProperty); }
			set { SetValue(DeleteButtonVisibleProperty, value); }
		}

		public Visibility DragDropVisible {
			get { return (Visibility)GetValue(DragDropVisibleProperty); }
			set { SetValue(DragDropVisibleProperty, value); }
		}

		public FrameworkElement HeaderContent {
			get { return (FrameworkElement)GetValue(HeaderContentProperty); }
			set { SetValue(HeaderContentProperty, value); }
		}

		public FrameworkElement HeaderContentExpanded {
			get { return (FrameworkElement)GetValue(HeaderContentExpandedProperty); }
			set { SetValue(HeaderContentExpandedProperty, value); }
		}
	}
}
