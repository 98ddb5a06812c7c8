/*
 * Shows a clickable link for one workflow XML property of a proxy item. On a left-button release
 * over its text, it raises the bubbling OpenEditor routed event so an ancestor can open an editor.
 * The event arguments carry ParentItem, PropertyName and the property's current string, read at
 * click time. Both properties must be set before a click, since the handler reads ParentItem
 * without a null check.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel;
using ALNEVIO.RSProduction.Framework.Data.Model;

using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Utils;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    public partial class RSWorkflowLink : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Bubbles from this control up the element tree, so any ancestor can handle it and show
        /// the editor.
        /// </summary>
        public static readonly RoutedEvent OpenEditorEvent = EventManager.RegisterRoutedEvent("OpenEditor", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RSWorkflowLink));
        public static readonly System.Windows.DependencyProperty ParentItemProperty = System.Windows.DependencyProperty.Register("ParentItem", typeof(IRSProxyItem), typeof(RSWorkflowLink), new System.Windows.PropertyMetadata(null));
        public static readonly System.Windows.DependencyProperty PropertyNameProperty = System.Windows.DependencyProperty.Register("PropertyName", typeof(string), typeof(RSWorkflowLink), new System.Windows.PropertyMetadata(null));

        public RSWorkflowLink()
        {            
            InitializeComponent();            
        }

        #region Sample Editor Event

        private void txtContent_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The RSWorkflowXmlString value is read on each click, so the editor receives the
            // latest text rather than one cached at binding time.
            string content = ParentItem.GetProperty<RSWorkflowXmlString>(PropertyName).Value;
            var item = ParentItem;
            var propertyName = PropertyName;
            OpenEditorEventArgs args = new OpenEditorEventArgs(OpenEditorEvent, this);
            args.Item = item;
            args.Content = content;
            args.PropertyName = propertyName;
            this.RaiseEvent(args);
        }

        #endregion

        #region Dependency properties

        public IRSProxyItem ParentItem
        {
            get { return (IRSProxyItem)this.GetValue(ParentItemProperty); }
            set { this.SetValue(ParentItemProperty, value); }
        }

        public string PropertyName
        {
            get { return (string)this.GetValue(PropertyNameProperty); }
            set { this.SetValue(PropertyNameProperty, value); }
        }

        #endregion

        #region INotify Property

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
