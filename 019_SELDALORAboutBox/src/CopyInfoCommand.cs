using System;
using System.Windows.Input;

namespace SELDALOR.AboutBox
{
    /// <summary>
    /// The about box's "copy" command: puts the product and component information on the clipboard.
    /// </summary>
    internal class CopyInfoCommand : ICommand
    {
        private readonly AboutBoxViewModel viewModel;

        public CopyInfoCommand(AboutBoxViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            this.viewModel.CopyInfo();
        }
    }
}
