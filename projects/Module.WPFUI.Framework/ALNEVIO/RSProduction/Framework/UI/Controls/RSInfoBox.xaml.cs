/*
 * Gives a control an information tooltip whose text is looked up from its Item. When Item changes,
 * the static callback takes the part of Item's text before the first colon, asks the current
 * environment for the matching language string, and sets it as a wrapped tooltip. A static
 * dictionary of entity definitions, keyed by ID, is filled once by the first instance constructed
 * and then shared by all instances.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Collections.Generic;
using System.Linq;
using DataRepositoryShared;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;
namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    public partial class RSInfoBox : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion

        private static Dictionary<Guid, IRSProxyItem> entityDefinitions;

        #region Dependency Properties

        /// <summary>
        /// Item property
        /// </summary>
        public static readonly DependencyProperty ItemProperty =
           DependencyProperty.Register(
               "Item",
               typeof(object),
               typeof(RSInfoBox),
               new PropertyMetadata(ItemChanged));

        #region Public Dependency Property Wrappers

        /// <summary>
        /// Access the item
        /// </summary>
        public object Item
        {
            get { return this.GetValue(ItemProperty); }
            set { this.SetValue(ItemProperty, value); }
        }


        #endregion

        #endregion
        public RSInfoBox()
        {
            InitializeComponent();

            // ToDictionary throws if two definitions share an ID.
            if (entityDefinitions == null)
            {
                entityDefinitions = Environment.Current.Model.GetItems(RSEntityTypes.RSEntityDefinition, true).ToDictionary(x => x.ID);
            }
            
        }
        private static void ItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IEnvironment env = Environment.Current;

            try
            {
                TextBlock infotext = new TextBlock();
                infotext.TextWrapping = System.Windows.TextWrapping.Wrap;
                infotext.MaxWidth = 300;
                RSInfoBox box = d as RSInfoBox;

                // For example, an Item whose text is "Width:Some note" gives the key "Width"; text
                // with no colon is used whole.
                string value = box.Item?.ToString().Split(':').FirstOrDefault();

                string infostring = env.GetLanguageString(value, true);
                infotext.Text = infostring;
                // An empty or blank key hides the box; nothing in this callback makes it visible
                // again.
                if (String.IsNullOrEmpty(value) || String.IsNullOrWhiteSpace(value))
                    box.Visibility = Visibility.Hidden;

                box.ToolTip = infotext;
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failed lookup leaves the previous tooltip
                // in place.
                env.Log.Error("Error in RSInfoBox control when retrieving description", ex, "ItemChanged");
            }
        }
    }
}
