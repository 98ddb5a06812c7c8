/*
 * Report element that shows a block of static text and passes its data through unfiltered. The
 * text, the one-letter alignment codes and the localisation flag are filter settings.
 * VerticalAlign and HorizontalAlign translate those codes to and from the WPF alignment values
 * held in VAlign and HAlign. DisplayText is the value meant for display: either the raw text or,
 * when IsLocalizedString is set and an environment exists, a language lookup of it.
 */
using System;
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
    public class TextItemViewModel : FilterViewModelBase
    {
        /// <summary>
        /// New elements start with the literal "Text" as their content.
        /// </summary>
        private string _textContent = "Text";
        private System.Windows.VerticalAlignment _vAlign;
        private bool _isLocalizedString;
        private System.Windows.HorizontalAlignment _hAlign;
        private bool _edit;
        public TextItemViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
            // Defaults are written only for new backend items, so saved appearance survives
            // reloading.
            if (HasBackend && this.BackendInstance.IsNew)
            {
                Width = 400;
                Height = 400;
                BackgroundColor = IxnoLor.SignatureColor;
                BorderColor = new System.Windows.Media.Color { A = 255, R = 255, G = 230, B = 17 };
                FontColor = new System.Windows.Media.Color { A = 255, R = 255, G = 255, B = 255 };
                FontFamilyString = "Segoe UI";
                FontSize = 14;
            }
        }

        /// <summary>
        /// Reads always return the base Source, whatever ApplyFilter assigns.
        /// </summary>
        public override IEnumerable<ReportDataItem> FilteredSource
        {
            get { return base.Source; }
        }

        public System.Windows.VerticalAlignment VAlign
        {
            get { return _vAlign; }
            set
            {
                if (_vAlign != value)
                {
                    _vAlign = value;
                    NotifyPropertyChangedGUI(() => VAlign);
                }
            }
        }
        [SLPropertyGrid.Browsable(true)]
        [FilterSetting]
        [System.ComponentModel.Category("Text")]
        public string VerticalAlign
        {
            get
            {
                // Maps Center to "C", Bottom to "B", and every other value, including Top and
                // Stretch, to "T".
                if (VAlign == System.Windows.VerticalAlignment.Center)
                    return "C";
                else if (VAlign == System.Windows.VerticalAlignment.Bottom)
                    return "B";
                else
                    return "T";
            }
            set
            {
                // Accepts only single characters and ignores case: "b" becomes "B" and sets
                // Bottom, while empty, longer or unknown values such as "X" or "Top" leave VAlign
                // untouched. Only VAlign raises a change notification here.
                if (!string.IsNullOrEmpty(value) && value.Length == 1)
                {
                    var txt = value.ToUpper();
                    if (txt == "C")
                        VAlign = System.Windows.VerticalAlignment.Center;
                    else if (txt == "B")
                        VAlign = System.Windows.VerticalAlignment.Bottom;
                    else if (txt == "T")
                        VAlign = System.Windows.VerticalAlignment.Top;
                }
            }
        }

        [SLPropertyGrid.Browsable(true)]
        [FilterSetting]
        [System.ComponentModel.Category("Text")]
        public bool IsLocalizedString
        {
            get { return _isLocalizedString; }
            set
            {
                if (_isLocalizedString != value)
                {
                    _isLocalizedString = value;
                    NotifyPropertyChangedGUI(() => IsLocalizedString);
                    // DisplayText is computed from this flag, so its binding is refreshed as well.
                    NotifyPropertyChangedGUI(() => DisplayText);
                }
            }
        }

        public System.Windows.HorizontalAlignment HAlign
        {
            get { return _hAlign; }
            set
            {
                if (_hAlign != value)
                {
                    _hAlign = value;
                    NotifyPropertyChangedGUI(() => HAlign);
                }
            }
        }
        [SLPropertyGrid.Browsable(true)]
        [FilterSetting]
        [System.ComponentModel.Category("Text")]
        public string HorizontalAlign
        {
            get
            {
                // Maps Center to "C", Right to "R", and every other value, including Left and
                // Stretch, to "L".
                if (HAlign == System.Windows.HorizontalAlignment.Center)
                    return "C";
                else if (HAlign == System.Windows.HorizontalAlignment.Right)
                    return "R";
                else
                    return "L";
            }
            set
            {
                // Parses one letter without regard to case, in the same way as VerticalAlign: "r"
                // selects Right, while "" or "Left" are ignored.
                if (!string.IsNullOrEmpty(value) && value.Length == 1)
                {
                    var txt = value.ToUpper();
                    if (txt == "C")
                        HAlign = System.Windows.HorizontalAlignment.Center;
                    else if (txt == "R")
                        HAlign = System.Windows.HorizontalAlignment.Right;
                    else if (txt == "L")
                        HAlign = System.Windows.HorizontalAlignment.Left;
                }
            }
        }

        public override string Name { get { return "Text"; } }

        [SLPropertyGrid.Browsable(true)]
        [FilterSetting]
        [System.ComponentModel.Category("Text")]
        public string Text
        {
            get { return _textContent; }
            // Notifies DisplayText but not Text, and does so even when the value is unchanged.
            set { _textContent = value; NotifyPropertyChangedGUI(() => DisplayText); }
        }


        public string DisplayText
        {
            get
            {
                // Text that contains both '|' and ':' is looked up with the second argument true,
                // and other non-empty text with false; for example, "a|b:c" takes the first branch
                // and "abc" the second. Without the flag, an environment or any text, the raw Text
                // is returned.
                if(IsLocalizedString && this.env != null && !string.IsNullOrEmpty(this.Text) && this.Text.Contains("|") && this.Text.Contains(":"))
                {
                    return this.env.GetLanguageString(this.Text, true);
                }
                else if (IsLocalizedString && this.env != null && !string.IsNullOrEmpty(this.Text))
                {
                    return this.env.GetLanguageString(this.Text,false);
                }
                else
                {
                    return this.Text;
                }
            }
        }

        [SLPropertyGrid.Browsable(false)]
        public bool Edit
        {
            get { return _edit; }
            // Edit is not a filter setting and is hidden from the property grid; the setter always
            // notifies.
            set { _edit = value; NotifyPropertyChangedGUI(() => Edit); }
        }

        protected override void ApplyFilter()
        {
            this.FilteredSource = Source;
        }
    }
}
