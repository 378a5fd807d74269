/*
 * Two ICommand implementations that forward Execute and CanExecute to delegates supplied at
 * construction; one passes a typed parameter and the other ignores the parameter. An execute
 * delegate is required. Without a CanExecute predicate, a command always reports itself enabled.
 * CanExecuteChanged is tied to WPF's CommandManager.RequerySuggested, so re-evaluation is prompted
 * by the command manager and is never raised by these classes themselves.
 */
using System;
using System.Windows.Input;
using System.Diagnostics;

namespace SELDALOR.DeviceManager.Utilities
{
    public class RelayCommand<T> : ICommand
    {
        readonly Predicate<T> _canExecute;
        readonly Action<T> _execute;

        public RelayCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Subscriptions are forwarded only when a predicate exists, since a command without one
        /// never changes state. The same check on remove keeps adds and removes paired.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (_canExecute != null)
                    CommandManager.RequerySuggested += value;
            }
            remove
            {
                if (_canExecute != null)
                    CommandManager.RequerySuggested -= value;
            }
        }

        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // The parameter is cast to T, so a parameter of another type throws
            // InvalidCastException, and a null parameter throws NullReferenceException when T is a
            // value type.
            return _canExecute == null || _canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }

    public class RelayCommand : ICommand
    {
        readonly Func<bool> _canExecute;
        readonly Action _execute;

        public RelayCommand(Action execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (_canExecute != null)
                    CommandManager.RequerySuggested += value;
            }
            remove
            {
                if (_canExecute != null)
                    CommandManager.RequerySuggested -= value;
            }
        }

        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // The command parameter is ignored; only the parameterless predicate decides.
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }
}
