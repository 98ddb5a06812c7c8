/*
 * Wraps a delegate as an ICommand that a bound control can invoke. Both classes report the command
 * as executable for every parameter, and neither raises CanExecuteChanged.
 */
using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace ALNEVIO.RSProduction.Framework
{
    public class DelegateCommand<T> : ICommand
    {

        private Action<T> ExecuteAction { get; set; }

        public event EventHandler CanExecuteChanged;
        public DelegateCommand(Action<T> executeAction)
        {
            ExecuteAction = executeAction;
        }
        public bool CanExecute(object parameter)
        {
            return true;
        }
        public void Execute(object parameter)
        {
            // The parameter goes through Convert.ChangeType before the cast, so a string "5"
            // reaches an Action<int> as 5. A value that cannot convert throws here, before the
            // action runs.
            ExecuteAction((T)Convert.ChangeType(parameter, typeof(T)));
        }
    }

    public class DelegateCommand : ICommand
    {

        private Action  ExecuteAction { get; set; }

        public event EventHandler CanExecuteChanged;
        public DelegateCommand(Action executeAction)
        {
            ExecuteAction = executeAction;
        }
        public bool CanExecute(object parameter)
        {
            return true;
        }
        public void Execute(object parameter)
        {
            ExecuteAction();
        }
    }
}
