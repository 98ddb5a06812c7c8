/*
 * A collapsible dropdown variant of the interval-time data source filter. It carries the same
 * panel appearance and placement settings as the dimension version, but has no summary or tooltip
 * text. The constructor gives new elements a default size and dropdown size, then translates the
 * header from its resource key. The FilterSetting properties notify the GUI only on a real change,
 * while FilterHeader is notified only through CustomHeaderText. This class adds no filtering of
 * its own.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using Microsoft.Practices.Unity;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class CollapsibleIntervalTimeFilterViewModel : IntervalTimeDataSourceFilterViewModel
    {

        /// <summary>
        /// Holds a language resource key, not display text; FilterHeader receives its translation.
        /// </summary>
        private string customHeaderText = "GENERIC_DROPDOWN_TIMEFILTER";
        /// <summary>
        /// These field defaults of 200 high by 450 wide apply unless the constructor sets 150 by
        /// 550 for a new element.
        /// </summary>
        private double dropdownHeight = 200;
        private double dropdownWidth =  450;
        private Color mainColor = Colors.White;
        private double horizontalOffset = 0;
        private Color accentColor = Colors.Yellow;
        private string filterHeader = "Datafilter";
        /// <summary>
        /// A border of 5 on the left side only; the other three sides are 0.
        /// </summary>
        private Thickness buttonBorderThickness = new Thickness(5, 0, 0, 0);
        private Thickness dropDownContentPadding = new Thickness(5);

        public CollapsibleIntervalTimeFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IReportModel reportmodel,IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, reportmodel, item, context)
        {
            // Only new backend instances get these sizes. They are set through the properties, so
            // the GUI is notified of the change, unlike a plain field assignment.
            if (HasBackend && BackendInstance.IsNew)
            {
                Width = 350;
                Height = 65;

                DropdownHeight = 150;
                DropdownWidth = 550;
            }

            // The header is translated on every construction, so it follows the current language
            // lookup for the stored key.
            FilterHeader = env.GetLanguageString(customHeaderText);
        }

        [System.ComponentModel.Category("Appearance")]
        [FilterSetting(true)]
        public Color AccentColor
        {
            get { return accentColor; }
            set
            {
                // The equality check prevents a notification when the same value is set again.
                if (value != accentColor)
                {
                    accentColor = value;
                    NotifyPropertyChangedGUI(() => AccentColor);
                }
            }
        }

        [System.ComponentModel.Category("Appearance")]
        [FilterSetting(true)]
        public Thickness ButtonBorderThickness
        {
            get { return buttonBorderThickness; }
            set
            {
                if (value != buttonBorderThickness)
                {
                    buttonBorderThickness = value;
                    NotifyPropertyChangedGUI(() => ButtonBorderThickness);
                }
            }
        }

        [System.ComponentModel.Category("Appearance")]
        public string CustomHeaderText
        {
            get { return customHeaderText; }
            set
            {
                // A changed key translates the header at once and notifies it through the
                // dispatcher, because the FilterHeader setter raises no notification of its own.
                if (value != customHeaderText)
                {
                    customHeaderText = value;

                    // set filterheader also
                    FilterHeader = env.GetLanguageString(customHeaderText);

                    this.dispatcherHelper.Invoke(() =>
                    {
                        NotifyPropertyChanged(() => customHeaderText);
                        NotifyPropertyChanged(() => FilterHeader);
                    });
                }
            }
        }

        [System.ComponentModel.Category("Appearance")]
        [FilterSetting(true)]
        public Thickness DropDownContentPadding
        {
            get { return dropDownContentPadding; }
            set
            {
                if (value != dropDownContentPadding)
                {
                    dropDownContentPadding = value;
                    NotifyPropertyChangedGUI(() => DropDownContentPadding);
                }
            }
        }

        [System.ComponentModel.Category("Positioning")]
        [FilterSetting(true)]
        public double DropdownHeight
        {
            get { return dropdownHeight; }
            set
            {
                if (value != dropdownHeight)
                {
                    dropdownHeight = value;
                    NotifyPropertyChangedGUI(() => DropdownHeight);
                }
            }
        }

        [System.ComponentModel.Category("Positioning")]
        [FilterSetting(true)]
        public double DropdownWidth
        {
            get { return dropdownWidth; }
            set
            {
                if (value != dropdownWidth)
                {
                    dropdownWidth = value;
                    NotifyPropertyChangedGUI(() => DropdownWidth);
                }
            }
        }

        public string FilterHeader
        {
            get { return filterHeader; }
            set
            {
                // This stores the value without notifying; CustomHeaderText raises the
                // notification afterwards.
                if (value != filterHeader)
                {
                    filterHeader = value;
                }
            }
        }


        [System.ComponentModel.Category("Positioning")]
        [FilterSetting(true)]
        public double HorizontalOffset
        {
            get { return horizontalOffset; }
            set
            {
                if (value != horizontalOffset)
                {
                    horizontalOffset = value;
                    NotifyPropertyChangedGUI(() => HorizontalOffset);
                }
            }
        }

        [System.ComponentModel.Category("Appearance")]
        [FilterSetting(true)]
        public Color MainColor
        {
            get { return mainColor; }
            set
            {
                if (value != mainColor)
                {
                    mainColor = value;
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
    }

    
}
