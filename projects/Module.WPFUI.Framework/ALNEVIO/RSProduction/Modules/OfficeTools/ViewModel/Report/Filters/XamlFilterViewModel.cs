/*
 * Report filter that renders user-supplied XAML as a WPF control, wrapping the markup in a
 * UserControl and Grid and optionally adding TextBlock styles bound to the data context's font
 * settings. XamlContentView rebuilds the control on every read and records in ShowingControl
 * whether real content or a placeholder came out. ApplyFilter reads that flag to decide whether to
 * raise a change notification through the dispatcher. Source and FilteredSource share the
 * _filteredSource override, which assigning a new Source clears.
 */
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class XamlFilterViewModel : FilterCommandViewModelBase
    {
        private IEnumerable<ReportDataItem> _filteredSource;
        /// <summary>
        /// Only a newly created backend gets the 400 by 400 default size; existing ones keep the
        /// size they already have.
        /// </summary>
        public XamlFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context)
        {
            if (HasBackend && BackendInstance.IsNew)
            {
                Width = 400;
                Height = 400;
            }
        }
        [SLPropertyGrid.Browsable(false)]
        public bool FilteredSourceExists
        {
            get
            {
                // True only after FilteredSource was assigned since the last Source change,
                // because the FilteredSource getter otherwise falls back to Source.
                return _filteredSource != null;
            }
        }
        public override IEnumerable<ReportDataItem> FilteredSource
        {
            get
            {
                if (_filteredSource == null)
                    return Source;
                else
                    return _filteredSource;
            }
            set
            {
                _filteredSource = value;
            }
        }
        public override IEnumerable<ReportDataItem> Source
        {
            get
            {
                return base.Source;
            }
            set
            {
                base.Source = value;
                _filteredSource = null;
            }
        }
        public override string Name
        {
            get
            {
                return "XAML";
            }
        }
        private DataRepositoryShared.RSXAMLString _xamlContent = new DataRepositoryShared.RSXAMLString();

        [SLPropertyGrid.Browsable(true)]
        [System.ComponentModel.Category("Visuals")]
        [FilterSetting]
        public DataRepositoryShared.RSXAMLString XamlContent
        {
            get { return _xamlContent; }
            set
            {
                _xamlContent = value;
                // XamlContentView is built from this content, so bindings to the rendered control
                // are told to rebuild it too.
                NotifyPropertyChangedGUI(() => XamlContent);
                NotifyPropertyChangedGUI(() => XamlContentView);
            }
        }
        private bool _setXAMLTextStyles = true;
        [System.ComponentModel.Category("Text")]
        [FilterSetting]
        public bool SetXAMLTextStyles
        {
            get
            {
                return _setXAMLTextStyles;
            }
            set
            {
                // No change notification is raised here, so the new setting only affects the
                // control built on the next read of XamlContentView.
                _setXAMLTextStyles = value;
            }
        }
        private bool _disableIfSourceIsNull;
        [FilterSetting]
        public bool DisableIfSourceIsNull
        {
            get
            {
                return _disableIfSourceIsNull;
            }
            set
            {
                // The checks that use this flag also treat an empty Source as missing, since they
                // require Count() above zero.
                _disableIfSourceIsNull = value;
            }
        }

        /// <summary>
        /// Written only by the XamlContentView getter, so it reflects the last built control rather
        /// than the current settings.
        /// </summary>
        private bool ShowingControl = false;
        [SLPropertyGrid.Browsable(false)]
        public object XamlContentView
        {
            get
            {
                var ownerDescription = "XAMLFilterViewModel belonging to this report: " + BackendInstance.ID.ToString();
                try
                {
                    if (!string.IsNullOrEmpty(XamlContent.Value))
                    {
                        // Example: with DisableIfSourceIsNull true and a Source of zero items this
                        // test fails and the transparent placeholder is returned. Count()
                        // enumerates the source on every read.
                        if ((Source != null && Source.Count() > 0) || !DisableIfSourceIsNull)
                        {
                            ShowingControl = true;
                            // When enabled, the resource block styles every TextBlock with
                            // FontFamily, FontSize and a brush of FontColor from the data context;
                            // otherwise a single space is inserted.
                            string textStylesContent = SetXAMLTextStyles ? "<UserControl.Resources><SolidColorBrush x:Name=\"colorzero\" x:Key=\"colorzero\" Color=\"{Binding FontColor}\"/><Style TargetType=\"TextBlock\"><Setter Property=\"FontFamily\" Value=\"{Binding FontFamily}\"/><Setter Property=\"FontSize\" Value=\"{Binding FontSize}\"/><Setter Property=\"Foreground\" Value=\"{StaticResource colorzero}\"/></Style></UserControl.Resources>" : " ";
                            return XamlService.CreateUserControl(typeof(XamlService), "<UserControl xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:telerik=\"http://schemas.telerik.com/2008/xaml/presentation\" xmlns:gs=\"http://schemas.vendor.example/2011/xaml/presentation\">" + textStylesContent + "<Grid>" + XamlContent.Value + "</Grid></UserControl>", true, ownerDescription);
                        }
                    }
                    ShowingControl = false;
                    return XamlService.CreateUserControl(typeof(XamlService), "<UserControl xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"><Border BorderThickness=\"0\" Background=\"Transparent\"><Grid></Grid></Border></UserControl>", ownerDescription);
                }
                catch (Exception ex)
                {
                    ShowingControl = false;
                    // Escape turns characters such as < and & into entities, so the exception
                    // message cannot break the markup of the error control.
                    return XamlService.CreateUserControl(typeof(XamlService), "<UserControl xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"><Grid><TextBlock>" + System.Security.SecurityElement.Escape(ex.Message.ToString()) + "</TextBlock></Grid></UserControl>", true, ownerDescription);
                }
            }
        }
        protected override void ApplyFilter()
        {
            // Hidden content is refreshed once it could be shown, meaning Source has items or the
            // source check is off.
            if (!ShowingControl)
            {
                if ((Source != null && Source.Count() > 0) || !DisableIfSourceIsNull)
                {
                    dispatcherHelper.Invoke(() => { NotifyPropertyChangedGUI(() => XamlContentView); });
                }
            }

            if (ShowingControl)
            {
                // Shown content is refreshed when Source is null or the check is off; with the
                // check on and a non-null Source, the existing control is left as it is.
                if (Source == null || !DisableIfSourceIsNull)
                {
                    dispatcherHelper.Invoke(() => { NotifyPropertyChangedGUI(() => XamlContentView); });
                }
            }
        }
    }
}
