namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers
{
    using System;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
    using System.Windows.Input;
    using SELDALOR.CCWShellUtilities;

    /// <summary>
    /// This class implements ICommand 
    /// </summary>
    internal class AddVariableCommand : ICommand
    {
        /// <summary>
        /// Datalog Recipe Command View Model
        /// </summary>
        private readonly DatalogRecipeCommandViewModel m_ViewModel;

        /// <summary>
        /// Initializes a new instance of the AddVariableCommand class.
        /// </summary>
        /// <param name="viewModel">view model</param>
        public AddVariableCommand(DatalogRecipeCommandViewModel viewModel)
        {
            m_ViewModel = viewModel;
        }

        /// <summary>
        /// Overrides CanExecute
        /// </summary>
        /// <param name="parameter">parameter</param>
        /// <returns> returns the canexecute value</returns>
        public bool CanExecute(object parameter)
        {
            return m_ViewModel.CanExecute(this);
        }

        /// <summary>
        /// Event for CanExecuteChanged
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Hooking RequerySuggested lets WPF requery CanExecute whenever the command manager
            // suggests it.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }


        /// <summary>
        /// Invokes when Clicked.
        /// </summary>
        public void Execute(object parameter)
        {           
            // Both strings start null and are filled by the dictionary dialog through ref
            // parameters.
            ZalveLia_RESULT retVal;            
            string str = null;
            string fullName = null;                    
            retVal = Micro800Utility.SelectVariableFromDictionary(ref str, ref fullName);

            // The variable is added only on success; a cancelled or failed pick leaves the view
            // model unchanged.
            if (retVal == ZalveLia_RESULT.SUCCESS)
            {
                m_ViewModel.AddVariable(str, fullName);
            }
        }        
    }
}
