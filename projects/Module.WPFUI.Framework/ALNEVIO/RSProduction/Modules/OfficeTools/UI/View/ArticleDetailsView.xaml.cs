/*
 * Code-behind for a Telerik data form view with a tab control. On the first layout pass where the
 * DataContext is a DetailsViewModel, it adds one tab for each of the model's References and puts
 * the form into edit mode. It then unhooks itself, so this setup runs at most once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;
using Telerik.Windows.Controls.Data.DataForm;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View {
    public partial class ArticleDetailsView : UserControl, IArticleDetailsView {
        #region fields

        /// <summary>
        /// Set once setup has run or failed, so later LayoutUpdated events do nothing.
        /// </summary>
        bool _initialized = false;

        #endregion

        #region constructor

        public ArticleDetailsView() {
            try {
                InitializeComponent();
                // LayoutUpdated is used rather than Loaded because it keeps firing until the
                // DataContext has been assigned.
                this.LayoutUpdated += new EventHandler(DetailsView_Loaded);
            }
            catch (Exception) {
            }
        }

        #endregion

        #region methods

        private void DetailsView_Loaded(object sender, EventArgs e) {
            if (!_initialized) {
                try {
                    if ((DataContext != null) && (DataContext is DetailsViewModel)) {
                        foreach (IViewModelBase reference in ((DetailsViewModel)DataContext).References) {
                            Telerik.Windows.Controls.RadTabItem tab = new Telerik.Windows.Controls.RadTabItem();
                            tab.Header = reference.Caption;
                            // Each reference's View must be a UserControl, or the cast throws and
                            // the catch below ends the setup.
                            tab.Content = (UserControl)reference.View;
                            tabs.Items.Add(tab);
                        }

                        details.BeginEdit();
                        // Removing a new delegate works because delegates built on the same target
                        // and method compare as equal.
                        this.LayoutUpdated -= new EventHandler(DetailsView_Loaded);
                        _initialized = true;
                    }
                }
                catch (Exception) {
                    // After a failure the handler is still removed, so a faulty model is not
                    // retried on every layout pass.
                    this.LayoutUpdated -= new EventHandler(DetailsView_Loaded);
                    _initialized = true;
                }
            }
        }

        /// <summary>
        /// Switching to another item leaves edit mode, so the form is put back into editing for the
        /// new item.
        /// </summary>
        private void details_CurrentItemChanged(object sender, EventArgs e) {
            try {
                details.BeginEdit();
            }
            catch (Exception) {
            }
        }

        private void RadDataForm_AutoGeneratingField(object sender, AutoGeneratingFieldEventArgs e) {
        }

        #endregion
    }
}
