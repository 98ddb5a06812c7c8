/*
 * Code-behind for a touch checkbox that shows and toggles a bool property on the ParentItem
 * object, named by PropertyName. The property is reached by name through TypeHelper at run time
 * rather than through a binding. ChangedItem redraws the icon when either setting changes. The
 * button's click handler flips the stored value, writes it back and redraws. The state appears
 * only as a checked or unchecked image placed in the button's content.
 */
using ALNEVIO.RSProduction.Framework.UI.UIHelpers;
using ALNEVIO.RSProduction.Utils;
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

using System.Windows;
using DependencyPropertyHelper = ALNEVIO.RSProduction.Framework.UI.UIHelpers.DependencyPropertyHelper;


namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    public partial class RSTouchCheckbox : UserControl
    {

        #region COnstructors



        public RSTouchCheckbox()
        {
            // ChangedItem is handed over for both ParentItem and PropertyName before
            // InitializeComponent, so the icon can follow whichever setting changes.
            DependencyPropertyHelper.RegisterForNotification("ParentItem", this, new PropertyChangedCallback(ChangedItem));
            DependencyPropertyHelper.RegisterForNotification("PropertyName", this, new PropertyChangedCallback(ChangedItem));
            this.InitializeComponent();
        }


        #endregion

        #region Properties

        public object ParentItem
        {
            get { return GetValue(ParentItemProperty); }
            set { SetValue(ParentItemProperty, value); }
        }

        public string PropertyName
        {
            get { return (string)GetValue(PropertyNameProperty); }
            set { SetValue(PropertyNameProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        #endregion


        #region Dependency Properties
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(RSTouchCheckbox), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty ParentItemProperty = DependencyProperty.Register("ParentItem", typeof(object), typeof(RSTouchCheckbox), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty PropertyNameProperty = DependencyProperty.Register("PropertyName", typeof(string), typeof(RSTouchCheckbox), new FrameworkPropertyMetadata(null));

        #endregion

        private void ChangedItem(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Does nothing until both are present, so the first of the two settings to arrive
            // draws no icon.
            if (ParentItem != null && !string.IsNullOrEmpty(PropertyName))
            {
                var value = TypeHelper.GetProperty(ParentItem, PropertyName);
                bool isChecked = false;
                // A null or non-bool value is shown as unchecked.
                if (value is bool)
                {

                    isChecked = (bool)value;
                }

                // A new Image and BitmapImage are created on every call, and the icon loads from
                // the RSPResource assembly by relative pack URI.
                var Image = new Image();
                Uri uri = null;
                if (isChecked)
                {
                    uri = new Uri("/RSPResource;component/Images/Icons/Metro/CheckedBlack.png", UriKind.Relative);
                }
                else
                {
                    uri = new Uri("/RSPResource;component/Images/Icons/Metro/UncheckedBlack.png", UriKind.Relative);
                }
                BitmapImage src = new BitmapImage(uri);
                Image.Source = src;
                this.button.Content = Image;
            }
        }

        /// <summary>
        /// The value is read fresh from the item, so changes made elsewhere count. A stored true
        /// becomes false, and a null or non-bool value counts as unchecked, so the first click
        /// writes true. The icon is rebuilt from isChecked here directly, not through ChangedItem.
        /// </summary>
        private void RadToggleButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var value = TypeHelper.GetProperty(ParentItem, PropertyName);
            bool isChecked = true;
            if (value is bool)
            {

                isChecked = !(bool)value;
            }

            TypeHelper.SetProperty(ParentItem, PropertyName, isChecked);
            var Image = new Image();
            Uri uri = null;
            if (isChecked)
            {
                uri = new Uri("/RSPResource;component/Images/Icons/Metro/CheckedBlack.png", UriKind.Relative);
            }
            else
            {
                uri = new Uri("/RSPResource;component/Images/Icons/Metro/UncheckedBlack.png", UriKind.Relative);
            }
            BitmapImage src = new BitmapImage(uri);
            Image.Source = src;
            this.button.Content = Image;
        }
    }
}
