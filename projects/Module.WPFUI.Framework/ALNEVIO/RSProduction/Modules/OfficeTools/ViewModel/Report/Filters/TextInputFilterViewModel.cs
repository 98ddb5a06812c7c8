/*
 * Report filter element that holds a line of user text and, when the filter runs, executes a
 * configurable Python script against itself to change the source data. The script gets this view
 * model as item, so it can read Text and Source. The default script sets each source item's
 * DataPoint to the text parsed as a float. ExecuteOnFocusLost can start a run, gated by
 * FocusLostExecute, and the text, the flag and the script are filter settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

using Microsoft.Practices.Unity;

using GalaSoft.MvvmLight.Command;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.IxnoLor;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class TextInputFilterViewModel : FilterViewModelBase
    {
        private bool _focusLostExecute;
        private string _textContent;
        private RSPythonString _textUpdatedScript;

        public TextInputFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
            // Defaults are to run on focus loss, an empty text, and a script that writes the
            // parsed text into every item of item.Source.
            _focusLostExecute = true;
            _textContent = "";
            _textUpdatedScript = new RSPythonString
            {
                Value = "import System\n" +
                            "from System import *\n" +
                            "import clr\n" +
                            "clr.AddReference(\"System.Core\")\n" +
                            "clr.ImportExtensions(System.Linq)\n" +
                            "from DataRepositoryShared import *\n" +
                            "from System.Collections.Generic import *\n\n" +
                            "for p in item.Source:\n" +
                            "\tp.DataPoint = float(item.Text)\n"
            };

            // Size, colour and font defaults are set only for new backend items, so stored
            // settings survive reloading.
            if (HasBackend && this.BackendInstance.IsNew)
            {
                Width = 400;
                Height = 40;
                BackgroundColor = new System.Windows.Media.Color { A = 255, R = 255, G = 255, B = 255 };
                BorderColor = IxnoLor.SignatureColor;
                FontColor = new System.Windows.Media.Color{A=255,R=0,G=0,B=0};
                FontFamilyString = "Segoe UI";
                FontSize = 14;
            }
            

            CheckIfEnter = new RelayCommand<TextBox>(CheckIfEnterAction);
            // Lets the view start a filter run when the input loses focus; if FocusLostExecute is
            // false, the command does nothing.
            ExecuteOnFocusLost = new RelayCommand(() =>
            {
                if (_focusLostExecute)
                    ExecuteFilter();
            });
        }

        public void CheckIfEnterAction(TextBox keyEv)
        {

        }

        [SLPropertyGrid.Browsable(false)]
        public RelayCommand ExecuteOnFocusLost { get; set; }

        [SLPropertyGrid.Browsable(true)]
        [FilterSetting]
        public bool FocusLostExecute
        {
            get { return _focusLostExecute; }
            set
            {
                if (value != _focusLostExecute)
                {
                    _focusLostExecute = value;
                    NotifyPropertyChangedGUI(() => FocusLostExecute);
                }
            }
        }

        public override string Name { get { return "Text input"; } }
        [SLPropertyGrid.Browsable(false)]
        [FilterSetting]
        [System.ComponentModel.Category("Input")]
        public string Text
        {
            get { return _textContent; }
            // Notifies even when the value is unchanged, and setting it does not run the filter by
            // itself.
            set { _textContent = value; NotifyPropertyChangedGUI(() => Text); }
        }

        [SLPropertyGrid.Browsable(true)]
        [FilterSetting]
        [System.ComponentModel.Category("Input")]
        public RSPythonString TextUpdatedScript
        {
            get { return _textUpdatedScript; }
            set
            {
                _textUpdatedScript = value;
                NotifyPropertyChangedGUI(() => TextUpdatedScript);
            }
        }

        [SLPropertyGrid.Browsable(false)]
        public RelayCommand<TextBox> CheckIfEnter { get; set; }

        protected override void ApplyFilter()
        {
            // With no script, or a blank one, the source passes through unchanged.
            if (TextUpdatedScript == null || string.IsNullOrWhiteSpace(TextUpdatedScript.Value))
            {
                FilteredSource = Source;
                return;
            }

            try
            {
                // Runs the script with this view model as its context before FilteredSource is
                // rebuilt, so any changes it makes to Source items are already in place when the
                // new list is built.
                this.python.ExecuteExpression(TextUpdatedScript.Value, this);
                // FilteredSource becomes a new list holding one new ReportDataItem built from each
                // Source item, in Source order; an empty Source gives an empty list.
                FilteredSource = new List<ReportDataItem>();
                Source.ToList().ForEach(x => (FilteredSource as List<ReportDataItem>).Add(new ReportDataItem(x)));
            }
            catch (Exception ex)
            {
                // A script failure, for example Text "abc" making float() throw in the default
                // script, is only logged and skips the rebuild, so FilteredSource keeps its
                // previous value.
                env.Log.Information("Pythonscript Failed (TextInput): " + ex.Message.ToString(), "ApplyFilter");
            }
        }
    }
}
