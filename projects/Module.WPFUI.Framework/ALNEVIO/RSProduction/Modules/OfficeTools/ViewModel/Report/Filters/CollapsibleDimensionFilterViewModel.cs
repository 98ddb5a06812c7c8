/*
 * A collapsible dropdown variant of the dimension filter that adds appearance and placement
 * settings and keeps three display strings in step with the selection: a header, a short summary
 * and a tooltip. The constructor gives new elements a default size and seeds the strings from the
 * language lookup by resource key. ApplyFilter lets the base filter run first. It then rebuilds
 * the summary and tooltip from the filtered entities and notifies the three text properties
 * together on the UI thread. The FilterSetting properties raise GUI notifications only on a real
 * change. The text properties raise nothing themselves and rely on the explicit notifications in
 * ApplyFilter and CustomHeaderText.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using Microsoft.Practices.Unity;
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class CollapsibleDimensionFilterViewModel : DimensionFilterViewModel
    {

        /// <summary>
        /// Holds a language resource key, not display text; FilterHeader receives its translation.
        /// </summary>
        private string _customHeaderText = "GENERIC_DROPDOWN_FILTER";
        private double _dropdownHeight = 150;
        private double _dropdownWidth = 300;
        private Color _mainColor = Colors.White;
        private double _horizontalOffset = 0;
        private Color _accentColor = Colors.Yellow;
        /// <summary>
        /// These three text defaults are placeholders that the constructor replaces with translated
        /// strings.
        /// </summary>
        private string _tooltipSummary = "Datafilter";
        private string _filterHeader = "Datafilter";
        private string _filterSummary = "Filtrera här";
        /// <summary>
        /// A border of 5 on the left side only; the other three sides are 0.
        /// </summary>
        private Thickness _buttonBorderThickness = new Thickness(5, 0, 0, 0);
        private Thickness _dropDownContentPadding = new Thickness(5);

        public CollapsibleDimensionFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context)
        {

            // Defaults are applied only to elements whose backend instance is new; the wrap panel
            // layout is switched on along with the size.
            if (HasBackend && BackendInstance.IsNew)
            {
                Width = 250;
                Height = 65;
                WrapPanelView = true;
            }

            // The text starts in the same empty-selection state that ApplyFilter sets when nothing
            // is selected.
            TooltipSummary = env.GetLanguageString("GENERIC_DROPDOWN_FILTER_EMPTY_TOOLTIP");
            FilterHeader = env.GetLanguageString(_customHeaderText);
            FilterSummary = env.GetLanguageString("GENERIC_DROPDOWN_FILTER_EMPTY_SUMMARY");
            
        }

        [System.ComponentModel.Category("Appearance")]
        [FilterSetting(true)]
        public Color AccentColor
        {
            get { return _accentColor; }
            set
            {
                // The equality check prevents a notification when the same value is set again.
                if (value != _accentColor)
                {
                    _accentColor = value;
                    NotifyPropertyChangedGUI(() => AccentColor);
                }
            }
        }

        [System.ComponentModel.Category("Appearance")]
        [FilterSetting(true)]
        public Thickness ButtonBorderThickness
        {
            get { return _buttonBorderThickness; }
            set
            {
                if (value != _buttonBorderThickness)
                {
                    _buttonBorderThickness = value;
                    NotifyPropertyChangedGUI(() => ButtonBorderThickness);
                }
            }
        }

        [System.ComponentModel.Category("Appearance")]
        public string CustomHeaderText
        {
            get { return _customHeaderText; }
            set
            {
                // A changed key translates the header at once and notifies it through the
                // dispatcher, because the FilterHeader setter raises no notification of its own.
                if (value != _customHeaderText)
                {
                    _customHeaderText = value;

                    // set filterheader also
                    FilterHeader = env.GetLanguageString(_customHeaderText);

                    this.dispatcherHelper.Invoke(() => 
                        {
                            NotifyPropertyChanged(() => _customHeaderText);
                            NotifyPropertyChanged(() => FilterHeader);
                        });
                }
            }
        }

        [System.ComponentModel.Category("Appearance")]
        [FilterSetting(true)]
        public Thickness DropDownContentPadding
        {
            get { return _dropDownContentPadding; }
            set
            {
                if (value != _dropDownContentPadding)
                {
                    _dropDownContentPadding = value;
                    NotifyPropertyChangedGUI(() => DropDownContentPadding);
                }
            }
        }

        [System.ComponentModel.Category("Positioning")]
        [FilterSetting(true)]
        public double DropdownHeight
        {
            get { return _dropdownHeight; }
            set
            {
                if (value != _dropdownHeight)
                {
                    _dropdownHeight = value;
                    NotifyPropertyChangedGUI(() => DropdownHeight);
                }
            }
        }

        [System.ComponentModel.Category("Positioning")]
        [FilterSetting(true)]
        public double DropdownWidth
        {
            get { return _dropdownWidth; }
            set
            {
                if (value != _dropdownWidth)
                {
                    _dropdownWidth = value;
                    NotifyPropertyChangedGUI(() => DropdownWidth);
                }
            }
        }

        /// <summary>
        /// Set by ApplyFilter to the number of filtered entities; it raises no change notification.
        /// </summary>
        public int FilteredCount { get; set; }

        public string FilterHeader
        {
            get { return _filterHeader; }
            set
            {
                // This stores the value without notifying; callers such as ApplyFilter and
                // CustomHeaderText raise the notification afterwards.
                if (value != _filterHeader)
                {
                    _filterHeader = value;
                }
            }
        }

        public string FilterSummary
        {
            get
            { return _filterSummary; }
            set
            {
                if (value != _filterSummary)
                {
                    _filterSummary = value;
                }
            }
        }

        [System.ComponentModel.Category("Positioning")]
        [FilterSetting(true)]
        public double HorizontalOffset
        {
            get { return _horizontalOffset; }
            set
            {
                if (value != _horizontalOffset)
                {
                    _horizontalOffset = value;
                    NotifyPropertyChangedGUI(() => HorizontalOffset);
                }
            }
        }

        [System.ComponentModel.Category("Appearance")]
        [FilterSetting(true)]
        public Color MainColor
        {
            get { return _mainColor; }
            set
            {
                if (value != _mainColor)
                {
                    _mainColor = value;
                    NotifyPropertyChangedGUI(() => MainColor);
                }
            }
        }

        public override string Name
        {
            get
            {
                // The display name is derived from the base name, so it follows any change there.
                return "Collapsible " + base.Name;
            }
        }

        public string TooltipSummary
        {
            get
            { return _tooltipSummary; }
            set
            {
                if (value != _tooltipSummary)
                {
                    _tooltipSummary = value;
                }
            }
        }

        protected override void ApplyFilter()
        {

            // The base filter runs first so that FilteredEntities and SelectedDimension reflect
            // the new state before any text is built.
            base.ApplyFilter();

            // update filtersummary
            string summary = "";
            bool hasSelectedEntities = false;

            // A summary is built only when at least one entity is filtered and a dimension is
            // selected; otherwise hasSelectedEntities stays false.
            if (FilteredEntities.Count() > 0 && SelectedDimension != null)
            {
                hasSelectedEntities = true;

                // Captions are joined in alphabetical order, so selecting "B" and then "A" gives
                // "A, B". A separator is added only after the summary holds non-blank text, so a
                // leading blank caption adds no comma.
                foreach (IRSProxyItem item in FilteredEntities.OrderBy(x => x.Caption))
                {
                    if (!string.IsNullOrWhiteSpace(summary))
                    {
                        summary += ", ";
                    }

                    summary += item.Caption;
                    
                }
            }

            FilteredCount = FilteredEntities.Count();

            // With more than one entity, the visible summary becomes a count. For example, three
            // entities of a dimension named Region give the translation of "ENTITY_REGION", then "
            // (3 ", the translated short word for pieces, and ")". The full list still goes to the
            // tooltip.
            if(FilteredCount > 1 && SelectedDimension != null)
            {
                FilterSummary = env.GetLanguageString("ENTITY_" + SelectedDimension.Name.ToUpper()) + " (" + FilteredCount.ToString() + " " + env.GetLanguageString("GENERIC_PIECES_SHORT") + ")";
            }
            else if (hasSelectedEntities)
            {
                // This branch is reached only with exactly one entity and a selected dimension, so
                // the summary is that entity's caption.
                FilterSummary = summary;
            }

            // The tooltip always takes the full caption list; the block below overwrites it when
            // nothing is selected.
            TooltipSummary = summary;
                        
                        
            // Covers both an empty result and entities that have no selected dimension; both
            // strings return to their translated empty-state texts.
            if (!hasSelectedEntities)
            {
                TooltipSummary = env.GetLanguageString("GENERIC_DROPDOWN_FILTER_EMPTY_TOOLTIP");
                FilterSummary = env.GetLanguageString("GENERIC_DROPDOWN_FILTER_EMPTY_SUMMARY");
            }

            // update vm with new values
            dispatcherHelper.Invoke(() => 
            {
                // The three text properties are notified together on the UI thread because their
                // setters raise nothing. FilterHeader is included even though ApplyFilter leaves
                // it unchanged.
                NotifyPropertyChanged(() => FilterSummary);
                NotifyPropertyChanged(() => FilterHeader);
                NotifyPropertyChanged(() => TooltipSummary);
            });
        }
    }

    
}
