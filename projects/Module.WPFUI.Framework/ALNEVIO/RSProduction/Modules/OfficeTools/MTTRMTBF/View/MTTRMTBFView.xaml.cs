namespace ALNEVIO.RSProduction.Modules.OfficeTools.MTTRMTBF.View
{
    using ALNEVIO.RSProduction.Framework.UI.View;

    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MTTRMTBFView.xaml
    /// </summary>
    /// <seealso cref="System.Windows.Controls.UserControl" />
    /// <seealso cref="ALNEVIO.RSProduction.Modules.OfficeTools.MTTRMTBF.View.IMTTRMTBFView" />
    /// <seealso cref="ALNEVIO.RSProduction.Framework.UI.View.IView" />
    public partial class MTTRMTBFView : UserControl, IMTTRMTBFView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MTTRMTBFView"/> class.
        /// </summary>
        public MTTRMTBFView()
        {
            // InitializeComponent must run first so the named grid exists before any data context
            // is applied.
            this.InitializeComponent();
        }

        #region Implementation of IView

        /// <summary>Gets or sets the data context.</summary>
        /// <value>The data context.</value>
        object IView.DataContext
        {
            // The explicit IView member forwards to the control's own DataContext, so a view model
            // assigned through the interface reaches the XAML bindings and is inherited by the
            // grid.
            get => this.DataContext;

            set => this.DataContext = value;
        }

        #endregion Implementation of IView
    }
}
