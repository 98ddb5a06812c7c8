/*
 * Backs a popup that edits a Python script stored in one property of an object. The constructor
 * resolves a code editor seeded with the given text, then wires three commands. Save writes the
 * editor's text back into the named property as an RSPythonString, and it saves the object through
 * the current environment model when the object is a proxy item. SaveAndClose does the same and
 * then closes the window. Close only closes it.
 */
using Microsoft.Practices.Unity;
using System;
using RSUtils = ALNEVIO.RSProduction.Utils;
using GalaSoft.MvvmLight.Command;
using RSFramework = ALNEVIO.RSProduction.Framework;
using RSData = ALNEVIO.RSProduction.Framework.Data.Model;
using Library.DataRepositoryShared;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.View;
using System.Windows;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    public class PythonEditorViewModel : ViewModelBase
    {
        /// <summary>
        /// Kept so the commands can resolve the logger when a save throws.
        /// </summary>
        IUnityContainer _container;

        public PythonCodeEditorViewModel CodeEditor { get; set; }

        public RelayCommand Save { get; set; }

        public RelayCommand SaveAndClose { get; set; }

        public RelayCommand Close { get; set; }

        public string PropertyName { get; set; }

        public object Item { get; set; }

        public PythonEditorViewModel(string propertyName,  string python, object item, IUnityContainer container, RSData.IDataModel dataModel) : base(container)
        {
            _container = container;

            // The ParameterOverride fills the editor's constructor argument named python with the
            // initial script text.
            CodeEditor = _container.Resolve<PythonCodeEditorViewModel>(
                new ParameterOverride("python", python));

            Item = item;

            PropertyName = propertyName;

            Close = new RelayCommand(() => { CloseWindow(); });

            SaveAndClose = new RelayCommand(() => {
                try
                {
                    // Sets the property named by PropertyName on Item, wrapping the editor's
                    // current text in a new RSPythonString.
                    RSUtils.TypeHelper.SetProperty(Item, PropertyName, new RSPythonString { Value = CodeEditor.Python });

                    // Only proxy items are passed to the model's Save; for other objects the
                    // property is set and nothing more.
                    if (Item is RSData.IRSProxyItem)
                        Framework.UI.Model.Environment.Current.Model.Save(Item as RSData.IRSProxyItem);
                }
                catch (Exception ex)
                {
                    // The failure is logged instead of rethrown, so the window still closes below.
                    _container.Resolve<RSFramework.Infrastructure.ILog>().UnhandledException(ex, ".ctor");
                }

                // Runs whether the save succeeded or failed.
                CloseWindow();
            });

            // Same write and save as SaveAndClose, but the window stays open for further edits.
            Save = new RelayCommand(() => {

                try
                {
                    RSUtils.TypeHelper.SetProperty(Item, PropertyName, new RSPythonString { Value = CodeEditor.Python });

                    if (Item is RSData.IRSProxyItem)
                        Framework.UI.Model.Environment.Current.Model.Save(Item as RSData.IRSProxyItem);
                }
                catch (Exception ex)
                {
                    _container.Resolve<RSFramework.Infrastructure.ILog>().UnhandledException(ex, ".ctor");
                }
            });
        }

        /// <summary>
        /// Closes only when a popup service is attached. The view model is disposed right after, so
        /// it must not be used once this has run.
        /// </summary>
        void CloseWindow()
        {
            if (PopupService != null)
            {
                PopupService.CloseWindow();
                this.Dispose();
            }
        }
    }
}
