using System;
using System.Diagnostics;
using System.Windows.Input;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// A command whose sole purpose is to relay its functionality to other objects by invoking delegates.
    /// The default return value for the CanExecute method is 'true'.
    /// </summary>

    public class RelayCommand : ICommand
    {
        readonly Action<object> _execute;
        readonly Predicate<object> _canExecute;

        /// <summary>
        /// Construct with the default action handler.
        /// </summary>
        /// <param name="execute">The action delegate callback.</param>
        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// Construct with an action handler and a predicate
        /// </summary>
        /// <param name="execute">The action delegate callback.</param>
        /// <param name="canExecute">The predicate delegate</param>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// With no predicate supplied, the command is always enabled.
        /// </summary>
        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            return _canExecute == null ? true : _canExecute(parameter);
        }
        
        /// <summary>
        /// Handlers are forwarded to the requery event of the WPF command manager instead of being
        /// stored here, so CanExecute is re-evaluated whenever WPF suggests a requery. The command
        /// manager holds these handlers weakly, so subscribers must keep their own delegate alive.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add 
            { 
                CommandManager.RequerySuggested += value; 
            }
            remove 
            {
                CommandManager.RequerySuggested -= value; 
            }
        }

        /// <summary>
        /// The parameter is passed through unchanged. The action runs without checking CanExecute,
        /// so a caller that skips that check can run a disabled command.
        /// </summary>
        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
