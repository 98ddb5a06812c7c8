/*
 * Holds the state that every report item shares: the backend record, the render context, and its
 * place and look on the canvas (position, size, z-order, padding, margin, border, colours, corner
 * radius and font), most of it marked with FilterSetting(true). Each setter stores the value and
 * raises a GUI change notice only when the value differs, so assigning the same value again
 * notifies nothing. Assigning a different context runs the OnContextSet hook, and OnReportLoaded
 * is a second empty hook for derived items. ContentWidth and ContentHeight derive the room left
 * inside the border and padding.
 */
using System;
using System.Windows;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    /// <summary>
    /// Base of the items placed on a report (filters and layouts): the backend record the item was
    /// built from, the render context it runs in and its place on the report canvas.
    /// </summary>
    public abstract class ReportItemViewModelBase : ViewModelBase
    {
        private RenderContext context;
        private Point position;
        private double width;
        private double height;
        private int zOrder;
        private string signature;

        /// <summary>
        /// BackendInstance is set before Context, so an OnContextSet override called during
        /// construction can already read the record.
        /// </summary>
        protected ReportItemViewModelBase(IUnityContainer container, IRSProxyItem item, RenderContext context)
            : base(container)
        {
            BackendInstance = item;
            // Going through the property runs OnContextSet from this constructor, before any
            // derived constructor body has run; a null context equals the field's starting null,
            // so the hook is skipped.
            Context = context;
        }

        /// <summary>
        /// The report item record (a filter instance or a layout) the view model was built from.
        /// </summary>
        public dynamic BackendInstance { get; set; }

        public bool HasBackend { get { return BackendInstance != null; } }

        /// <summary>
        /// Defaults to the runtime type's name; derived items may override it.
        /// </summary>
        public virtual string Name { get { return GetType().Name; } }

        public string Signature
        {
            get { return signature; }
            set { if (signature != value) { signature = value; NotifyPropertyChangedGUI(() => Signature); } }
        }

        public RenderContext Context
        {
            get { return context; }
            // OnContextSet runs only when the new context differs from the current one, after the
            // field is updated so the hook sees the new value.
            set { if (context != value) { context = value; OnContextSet(); } }
        }

        /// <summary>
        /// The layout the item is placed in; empty while it is shown in the layout editor.
        /// </summary>
        public Guid Layout { get; set; }

        public bool IsLoading { get; set; }

        public bool ShowBusyIndicatior { get; set; }

        [FilterSetting(true)]
        public Point Position
        {
            get { return position; }
            // Point compares X and Y, so moving an item to the coordinates it already has raises
            // no notice.
            set { if (position != value) { position = value; NotifyPropertyChangedGUI(() => Position); } }
        }

        [FilterSetting(true)]
        public double Width
        {
            get { return width; }
            set { if (width != value) { width = value; NotifyPropertyChangedGUI(() => Width); } }
        }

        [FilterSetting(true)]
        public double Height
        {
            get { return height; }
            set { if (height != value) { height = value; NotifyPropertyChangedGUI(() => Height); } }
        }

        [FilterSetting(true)]
        public int ZOrder
        {
            get { return zOrder; }
            set { if (zOrder != value) { zOrder = value; NotifyPropertyChangedGUI(() => ZOrder); } }
        }

        private Thickness padding;
        private Thickness margin;
        private Thickness borderThickness;
        private System.Windows.Media.Color borderColor;
        private System.Windows.Media.Color backgroundColor;
        private CornerRadius cornerRadius;
        /// <summary>
        /// Starts true, so an item shows on a rendered report unless something clears it.
        /// </summary>
        private bool visibleDuringRendering = true;
        private bool hide;
        private bool viewIsLoaded;

        [FilterSetting(true)]
        public Thickness Padding
        {
            get { return padding; }
            set { if (padding != value) { padding = value; NotifyPropertyChangedGUI(() => Padding); } }
        }

        [FilterSetting(true)]
        public Thickness Margin
        {
            get { return margin; }
            set { if (margin != value) { margin = value; NotifyPropertyChangedGUI(() => Margin); } }
        }

        [FilterSetting(true)]
        public Thickness BorderThickness
        {
            get { return borderThickness; }
            set { if (borderThickness != value) { borderThickness = value; NotifyPropertyChangedGUI(() => BorderThickness); } }
        }

        [FilterSetting(true)]
        public System.Windows.Media.Color BorderColor
        {
            get { return borderColor; }
            set { if (borderColor != value) { borderColor = value; NotifyPropertyChangedGUI(() => BorderColor); } }
        }

        [FilterSetting(true)]
        public System.Windows.Media.Color BackgroundColor
        {
            get { return backgroundColor; }
            set { if (backgroundColor != value) { backgroundColor = value; NotifyPropertyChangedGUI(() => BackgroundColor); } }
        }

        [FilterSetting(true)]
        public CornerRadius CornerRadius
        {
            get { return cornerRadius; }
            set { if (cornerRadius != value) { cornerRadius = value; NotifyPropertyChangedGUI(() => CornerRadius); } }
        }

        private string fontFamilyString;
        private double fontSize;
        private System.Windows.Media.Color fontColor;

        /// <summary>
        /// The font's family name, the form the setting is saved in.
        /// </summary>
        [FilterSetting(true)]
        public string FontFamilyString
        {
            get { return fontFamilyString; }
            // FontFamily is computed from this string, so both notices are raised whenever the
            // name changes.
            set { if (fontFamilyString != value) { fontFamilyString = value; NotifyPropertyChangedGUI(() => FontFamilyString); NotifyPropertyChangedGUI(() => FontFamily); } }
        }

        public System.Windows.Media.FontFamily FontFamily
        {
            // Builds a new FontFamily from the saved name on each read; a null or empty name gives
            // null.
            get { return string.IsNullOrEmpty(fontFamilyString) ? null : new System.Windows.Media.FontFamily(fontFamilyString); }
            // Stores only the family's Source name and goes through FontFamilyString, so the
            // change check and both notices still apply; null clears the name.
            set { FontFamilyString = value == null ? null : value.Source; }
        }

        [FilterSetting(true)]
        public double FontSize
        {
            get { return fontSize; }
            set { if (fontSize != value) { fontSize = value; NotifyPropertyChangedGUI(() => FontSize); } }
        }

        [FilterSetting(true)]
        public System.Windows.Media.Color FontColor
        {
            get { return fontColor; }
            set { if (fontColor != value) { fontColor = value; NotifyPropertyChangedGUI(() => FontColor); } }
        }

        /// <summary>
        /// The room inside the item's border and padding.
        /// </summary>
        public double ContentWidth
        {
            // Width 100 with padding 5 and 5 and border 1 and 1 gives 100 - 5 - 5 - 1 - 1 = 88;
            // with Width 10 the result would be -2, so it is clamped to 0.
            get { return Math.Max(0, Width - Padding.Left - Padding.Right - BorderThickness.Left - BorderThickness.Right); }
        }

        public double ContentHeight
        {
            // Same as ContentWidth, using the top and bottom padding and border thickness.
            get { return Math.Max(0, Height - Padding.Top - Padding.Bottom - BorderThickness.Top - BorderThickness.Bottom); }
        }

        /// <summary>
        /// Whether the item is shown on a rendered report; helper filters clear it.
        /// </summary>
        public bool VisibleDuringRendering
        {
            get { return visibleDuringRendering; }
            set { if (visibleDuringRendering != value) { visibleDuringRendering = value; NotifyPropertyChangedGUI(() => VisibleDuringRendering); } }
        }

        public bool Hide
        {
            get { return hide; }
            set { if (hide != value) { hide = value; NotifyPropertyChangedGUI(() => Hide); } }
        }

        public bool ViewIsLoaded
        {
            get { return viewIsLoaded; }
            set { if (viewIsLoaded != value) { viewIsLoaded = value; NotifyPropertyChangedGUI(() => ViewIsLoaded); } }
        }

        /// <summary>
        /// Empty hook called by the Context setter after a changed context is stored.
        /// </summary>
        protected virtual void OnContextSet()
        {
        }

        /// <summary>
        /// Empty hook that derived items can override; it is internal, so only this assembly can
        /// call it.
        /// </summary>
        internal virtual void OnReportLoaded()
        {
        }
    }
}
