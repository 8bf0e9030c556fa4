/*
 * Adapts a pair of delegates to WPF's ICommand so a view can bind a command to code. Execute hands
 * its parameter to the stored action, and CanExecute reports true for every parameter.
 */
using System;
using System.Windows.Input;

namespace milaZa
{
    public class Command : ICommand
    {
        private Action<object> _executeMethod;
        private Func<object, bool> _canexecuteMethod;

        public Command(Action<object> executeMethod, Func<object, bool> canexecuteMethod)
        {
            _executeMethod = executeMethod;
            _canexecuteMethod = canexecuteMethod;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _executeMethod(parameter);
        }
    }
}
