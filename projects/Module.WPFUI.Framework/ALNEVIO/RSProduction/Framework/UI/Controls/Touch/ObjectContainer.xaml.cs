/*
 * A user control whose only addition is a bindable CurrentObject property that accepts a value of
 * any type.
 */
using System.Windows;
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    public class ObjectContainer : UserControl
	{
        /// <summary>
        /// Defaults to null and has no change callback, so setting it runs no code in this class.
        /// </summary>
        public static readonly DependencyProperty CurrentObjectProperty = DependencyProperty.Register("CurrentObject", typeof(object), typeof(ObjectContainer), new PropertyMetadata(null));

        public object CurrentObject
        {
            get { return this.GetValue(CurrentObjectProperty); }
            set { this.SetValue(CurrentObjectProperty, value); }
        }
	}
}
