using System;
using System.Windows.Input;

namespace JALROTIX.PVcRecipePackage.ViewModel
{
    /// <summary>
    /// Class ViewModelCommand
    /// </summary>
    public class ViewModelCommand : ICommand
    {
        /// <summary>
        /// Event CanExecuteChanged
        /// </summary>
        public event EventHandler CanExecuteChanged;
        /// <summary>
        /// The _can execute
        /// </summary>
		Func<object, bool> _canExecute;
        /// <summary>
        /// The _execute
        /// </summary>
		Action<object> _execute;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ViewModelCommand"/> class.
        /// </summary>
        /// <param name="canExecute">The can execute.</param>
        /// <param name="execute">The execute.</param>
		public ViewModelCommand(Func<object, bool> canExecute, Action<object> execute)
		{
			// A null canExecute means the command is always enabled, and a null execute makes
			// Execute do nothing.
			_canExecute = canExecute;
			_execute = execute;

            // construct the event if not assigned
            this.CanExecuteChanged = null;
		}

        /// <summary>
        /// Determines whether this instance can execute the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can execute the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        public bool CanExecute(object parameter)
		{
			if (_canExecute == null)
            {
                return true;
            }

            return _canExecute(parameter);
		}

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
		public void Execute(object parameter)
		{
			if (_execute != null)
            {
                _execute(parameter);
            }
        }

        /// <summary>
        /// Updates the command status.
        /// </summary>
        public void UpdateCommandStatus()
        {
            if (this.CanExecuteChanged != null)
            {
                // WPF re-queries CanExecute only when this event is raised; these commands are not
                // tied to CommandManager.RequerySuggested.
                this.CanExecuteChanged(this, null);
            }
        }
    }
}
