/*
 * Declares internal operations for adding and deleting data sets and variables, moving a
 * variable's order up or down, and checking whether a given command can execute.
 */
using System.Windows.Input;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers
{
    internal interface ICommandCollection
    {
        bool CanExecute(ICommand command);
        void AddDataSet();
        void AddVariable(string varName, string acfType);
        void DecrementVariableOrder();
        void DeleteDataSet();
        void DeleteVariable();
        void IncrementVariableOrder();
    }
}
