/*
 * A user control whose content is laid out in its XAML and which exposes two untyped bindable
 * properties, CategoryResource and ScheduleResource. Both default to null and have no change
 * callback, so this class runs no logic when they are set.
 */
using System.Windows;
using System.Windows.Controls;

using Deedle;

namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    /// <summary>
    /// Interaction logic for RSCategories.xaml
    /// </summary>
    public partial class RSCategories : UserControl
    {
        /// <summary>
        /// Typed as object, so a value of any type, including null, can be bound here without
        /// conversion.
        /// </summary>
        public static readonly DependencyProperty CategoryResourceProperty = DependencyProperty.Register("CategoryResource", typeof(object), typeof(RSCategories), new PropertyMetadata(null));
        public static readonly DependencyProperty ScheduleResourceProperty = DependencyProperty.Register("ScheduleResource", typeof(object), typeof(RSCategories), new PropertyMetadata(null));

        public RSCategories()
        {
            this.InitializeComponent();
        }

        public object CategoryResource
        {
            get { return this.GetValue(CategoryResourceProperty); }
            set { this.SetValue(CategoryResourceProperty, value); }
        }

        public object ScheduleResource
        {
            get { return this.GetValue(ScheduleResourceProperty); }
            set { this.SetValue(ScheduleResourceProperty, value); }
        }
    }
}
