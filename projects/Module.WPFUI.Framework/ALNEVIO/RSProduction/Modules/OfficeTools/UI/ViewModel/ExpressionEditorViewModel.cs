namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{    
    using ALNEVIO.RSProduction.Framework;
    using DataRepositoryShared.Syncronization;
    using GalaSoft.MvvmLight.Command;
    using ALNEVIO.RSProduction.Framework.Data.Model;
    using ALNEVIO.RSProduction.Framework.Infrastructure;
    using ALNEVIO.RSProduction.Framework.UI.ViewModel;
    using Microsoft.Practices.Unity;
    using System;
    using ALNEVIO.RSProduction.Utils;

    /// <summary>
    /// The ExpressionEditorViewModel enables the user to edit a field's calculation start.
    /// </summary>
    public class ExpressionEditorViewModel
        : ViewModelBase
    {
        /// <summary>
        /// The name of the expression property.
        /// </summary>
        public string ExpressionPropertyName { get; set; }
        
        private IRSProxyItem item;
        /// <summary>
        /// Gets or sets the line.
        /// </summary>
        /// <value>The line.</value>
        public IRSProxyItem Item
        {
            get
            {
                return item;
            }

            set
            {
                item = value;                
                NotifyPropertyChanged(() => Item); 
            }
        }    

        /// <summary>
        /// Gets or sets the code editor view.
        /// </summary>
        /// <value>The code editor.</value>
        public PythonCodeEditorViewModel CodeEditor { get; set; }

        /// <summary>
        /// Gets or sets the field.
        /// </summary>
        /// <value>The field.</value>
        public IRSProxyItem Field { get; set; }

        /// <summary>
        /// Gets or sets the calculation expression.
        /// </summary>
        /// <value>
        /// The calculation expression.
        /// </value>
        public string ExpressionText
        {
            get
            {
                // With no code editor the text reads as empty, and the setter drops the value
                // without raising a notification.
                if (CodeEditor != null)
                {
                    return CodeEditor.Python;
                }
                return "";
            }

            set
            {
                if (CodeEditor != null)
                {
                    CodeEditor.Python = value;
                    NotifyPropertyChanged(() => ExpressionText);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Save command.
        /// </summary>
        /// <value>The Save command.</value>
        public RelayCommand Save { get; set; }

        /// <summary>
        /// Gets or sets the Close command.
        /// </summary>
        /// <value>The Close command.</value>
        public RelayCommand Close { get; set; }

        private bool _expressionIsValid;

        /// <summary>
        /// Gets or sets a value indicating whether [calculation expression state valid].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [calculation expression state valid]; otherwise, <c>false</c>.
        /// </value>
        public bool ExpressionIsValid
        {
            get
            {
                return _expressionIsValid;
            }

            set
            {
                // The change notification is raised only on a real change.
                if (value != _expressionIsValid)
                {
                    _expressionIsValid = value;
                    NotifyPropertyChanged(() => ExpressionIsValid);
                }
                // Save is notified on every set, even when the value does not change, so its
                // enabled state is checked again each time.
                Save.RaiseCanExecuteChanged();
            }
        }


        private ILog _log;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionEditorViewModel"/> class.
        /// </summary>
        public ExpressionEditorViewModel(IUnityContainer container, ILog log)
            : base(container)
        {
            this._log = log;
            // At this point CodeEditor is still null, so ExpressionText returns "" and the editor
            // always starts with empty source. Text assigned before this line is never passed on.
            this.CodeEditor = container.Resolve<PythonCodeEditorViewModel>(new ParameterOverride("python", ExpressionText));

            this.Close = new RelayCommand(() =>
            {
                CloseWindow();
            });

            this.Save = new RelayCommand(
                () =>
                {
                    try
                    {
                        // The edited text is written by reflection to the property named
                        // "CalculationQuery" on Field. ExpressionPropertyName and Item play no
                        // part here, and Field must be set before Save runs.
                        TypeHelper.SetProperty(Field, "CalculationQuery", ExpressionText);
                    }
                    catch (Exception ex)
                    {
                        // A failed write is only logged; the window still closes, so the user gets
                        // no sign that the save did not happen.
                        this._log.UnhandledException(ex, ".ctor");
                    }
                    CloseWindow();
                },
                () =>
                {
                    // Save can always run; ExpressionIsValid raises CanExecuteChanged, but this
                    // check ignores it.
                    return true;
                });
        }

        private void CloseWindow()
        {
            // Without a PopupService nothing happens, and the view model is not disposed.
            if (PopupService != null)
            {
                PopupService.CloseWindow();
                // Dispose runs right after the popup closes, so nothing may use this view model
                // once a command has closed it.
                this.Dispose();
            }
        }
    }
}
