/*
 * Code-behind for a user control that only declares two object-valued dependency properties,
 * Category and OldDataContext, for XAML binding. Both default to null and have no change
 * callbacks, so setting them only stores the value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    public partial class RSCategoryItem : UserControl
    {
        public RSCategoryItem()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty CategoryProperty = DependencyProperty.Register("Category", typeof(object), typeof(RSCategoryItem), new PropertyMetadata(null));
        public object OldDataContext
        {
            get { return GetValue(OldDataContextProperty); }
            set { SetValue(OldDataContextProperty, value); }
        }
        public static readonly DependencyProperty OldDataContextProperty = DependencyProperty.Register("OldDataContext", typeof(object), typeof(RSCategoryItem), new PropertyMetadata(null));
        public object Category
        {
            get { return GetValue(CategoryProperty); }
            set { SetValue(CategoryProperty, value); }
        }
    }
}
