/*
 * Wraps an ILayout in a filter view model so the layout can be edited as a bordered component
 * inside a report. SetLayout stores the layout, raises a change notification for EditorView and
 * sizes the layout to this component's content area. Later changes to Width, Height or Position
 * resize the layout and refresh it again through the PropertyChanged handler. The subscription
 * made in the constructor is removed in Dispose.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using Microsoft.Practices.Unity;
using SLPropertyGrid;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Resources;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Layout
{
    public class LayoutEditorViewModel : FilterViewModelBase
    {
        //Fields
        private ILayout _layout;

        //Constructor
        public LayoutEditorViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context) : base(container, dispatcherHelper, item, context, true)
        {
            // New backend instances start at 600 by 600, while existing ones keep their stored
            // size.
            if (HasBackend == true)
            {
                if (BackendInstance.IsNew)
                {
                    Width = 600;
                    Height = 600;
                }
            }

            Padding = new System.Windows.Thickness(0);
            Margin = new System.Windows.Thickness(0);
            BackgroundColor = Colors.Transparent;
            base.BorderThickness = new System.Windows.Thickness(8);
            base.BorderColor = Colors.MediumAquamarine;

            // Changes to this object's own size or position are forwarded to the hosted layout
            // through this subscription.
            this.PropertyChanged += LayoutEditorViewModel_PropertyChanged;
        }

        private void LayoutEditorViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Width) ||
                e.PropertyName == nameof(Height) ||
                e.PropertyName == nameof(Position))
            {
                UpdateDimensions();
            }
        }

        /// <summary>
        /// Detaches the handler so this object no longer reacts to its own property changes after
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.PropertyChanged -= LayoutEditorViewModel_PropertyChanged;
            base.Dispose(true);
        }

        /// <summary>
        /// EditorView is announced before the dimensions are applied, so the view switches to the
        /// new layout's editor and then receives the resized content.
        /// </summary>
        public void SetLayout(ILayout layout)
        {
            _layout = layout;
            NotifyPropertyChangedGUI(() => EditorView);
            this.UpdateDimensions();
        }

        private void UpdateDimensions()
        {
            // The hosted layout must be a GridLayoutViewModel: it receives ContentWidth and
            // ContentHeight, not the outer Width and Height, and is then told to refresh.
            if (_layout != null)
            {
                        (_layout as GridLayoutViewModel).Width = ContentWidth;
                        (_layout as GridLayoutViewModel).Height = ContentHeight;

                        (_layout as GridLayoutViewModel).RefreshLayout();
            }
        }
        
        /// <summary>
        /// These members hide the base ones: the getter always returns an 8-unit thickness, and any
        /// value assigned is discarded.
        /// </summary>
        public System.Windows.Thickness BorderThickness
        {
            get
            {
                return new System.Windows.Thickness(8);
            }
            set { }
        }
        
        /// <summary>
        /// Always reads back MediumAquamarine, matching the colour set on the base in the
        /// constructor, and ignores assignments.
        /// </summary>
        public System.Windows.Media.Color BorderColor
        {
            get
            {
                return Colors.MediumAquamarine;
            }
            set { }
        }

        //Properties
        public override string Name => "Grid Layout";

        //Methods
        protected override void ApplyFilter()
        {
        }

        /// <summary>
        /// Forwards the hosted layout's editor view, or returns null before SetLayout has been
        /// called, and is hidden from the property grid.
        /// </summary>
        [Browsable(false)]
        public object EditorView
        {
            get
            {
                if (_layout != null)
                {
                    return _layout.EditorView;
                }
                return null;
            }
        }
    }
}
