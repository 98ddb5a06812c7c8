/*
 * Report filter element that passes its data through unchanged and only adds appearance, namely a
 * print menu with a button colour. On a newly created backend item the constructor sets default
 * size, colours and font; existing items keep the values the base class loaded. Reads of
 * FilteredSource always return the base Source, so the assignment in ApplyFilter does not change
 * what callers read back.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

using Microsoft.Practices.Unity;

using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.IxnoLor;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class ReportPrintMenuViewModel : FilterViewModelBase
    {
        private Color _buttonColor = Colors.White;

        public ReportPrintMenuViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
            // Defaults apply only to new backend items, so stored appearance settings are not
            // overwritten when an item is loaded.
            if (HasBackend && this.BackendInstance.IsNew)
            {
                Width = 400;
                Height = 60;
                BackgroundColor = new System.Windows.Media.Color { A = 255, R = 255, G = 255, B = 255 };
                BorderColor = IxnoLor.SignatureColor;
                FontColor = new System.Windows.Media.Color{A=255,R=30,G=30,B=30};
                FontFamilyString = "Segoe UI";
                FontSize = 14;
            }
        }

        [System.ComponentModel.Category("Appearance")]
        [FilterSetting(true)]
        public Color ButtonColor
        {
            get { return _buttonColor; }
            set
            {
                // Notifies only on an actual change, so setting the same colour again causes no
                // GUI update.
                if (_buttonColor != value)
                {
                    _buttonColor = value;
                    NotifyPropertyChangedGUI(() => ButtonColor);
                }
            }
        }

        public override IEnumerable<ReportDataItem> FilteredSource
        {
            get { return base.Source; }
        }

        public override string Name { get { return "Print menu"; } }

        protected override void ApplyFilter()
        {
            this.FilteredSource = Source;
        }
    }
}
