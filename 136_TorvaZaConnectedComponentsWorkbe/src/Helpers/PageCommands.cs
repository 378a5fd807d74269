namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.Helpers.Commands
{
    using System;
    using System.Windows.Input;
    using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers;

    /// <summary>
    /// The buttons of the configuration pages: each runs its page's action and is enabled as the page says.
    /// </summary>
    public abstract class PageCommandBase<TViewModel> : ICommand
    {
        /// <summary>
        /// The predicate receives the command itself, so one view model method decides for all of
        /// its commands by checking which one asks.
        /// </summary>
        private readonly Func<ICommand, bool> canExecute;

        protected PageCommandBase(TViewModel viewModel, Func<ICommand, bool> canExecute)
        {
            ViewModel = viewModel;
            this.canExecute = canExecute;
        }

        protected TViewModel ViewModel { get; private set; }

        public bool CanExecute(object parameter)
        {
            // The parameter is ignored; the enabled state comes only from the view model.
            return canExecute(this);
        }

        public event EventHandler CanExecuteChanged
        {
            // WPF asks CanExecute again only after input or focus changes, or after
            // CommandManager.InvalidateRequerySuggested. CommandManager holds these handlers
            // weakly, so a subscriber must keep its own reference to the handler.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Reached through the bound control, which WPF disables while CanExecute returns false.
        /// </summary>
        public abstract void Execute(object parameter);
    }

    /// <summary>
    /// The buttons of the datalog and recipe pages.
    /// </summary>
    public abstract class DatalogRecipeCommandViewModelCommandBase : PageCommandBase<DatalogRecipeCommandViewModel>
    {
        protected DatalogRecipeCommandViewModelCommandBase(DatalogRecipeCommandViewModel viewModel)
            : base(viewModel, command => viewModel.CanExecute(command))
        {
        }
    }

    public class AddDataSetCommand : DatalogRecipeCommandViewModelCommandBase
    {
        public AddDataSetCommand(DatalogRecipeCommandViewModel viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            ViewModel.AddDataSet();
        }
    }

    public class DeleteDataSetCommand : DatalogRecipeCommandViewModelCommandBase
    {
        public DeleteDataSetCommand(DatalogRecipeCommandViewModel viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            ViewModel.DeleteDataSet();
        }
    }

    public class DeleteVariableCommand : DatalogRecipeCommandViewModelCommandBase
    {
        public DeleteVariableCommand(DatalogRecipeCommandViewModel viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            ViewModel.DeleteVariable();
        }
    }

    public class IncrementOrderCommand : DatalogRecipeCommandViewModelCommandBase
    {
        public IncrementOrderCommand(DatalogRecipeCommandViewModel viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            ViewModel.IncrementVariableOrder();
        }
    }

    public class DecrementOrderCommand : DatalogRecipeCommandViewModelCommandBase
    {
        public DecrementOrderCommand(DatalogRecipeCommandViewModel viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            ViewModel.DecrementVariableOrder();
        }
    }

    public class ImportRecipeCommand : DatalogRecipeCommandViewModelCommandBase
    {
        public ImportRecipeCommand(DatalogRecipeCommandViewModel viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            ViewModel.ImportRecipe();
        }
    }

    public class ExportRecipeCommand : DatalogRecipeCommandViewModelCommandBase
    {
        public ExportRecipeCommand(DatalogRecipeCommandViewModel viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            ViewModel.ExportRecipe();
        }
    }

    public class ImportDatalogCommand : DatalogRecipeCommandViewModelCommandBase
    {
        public ImportDatalogCommand(DatalogRecipeCommandViewModel viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            ViewModel.ImportDatalog();
        }
    }

    public class ExportDatalogCommand : DatalogRecipeCommandViewModelCommandBase
    {
        public ExportDatalogCommand(DatalogRecipeCommandViewModel viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            ViewModel.ExportDatalog();
        }
    }
}

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers
{
    using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.Helpers.Commands;

    /// <summary>
    /// The buttons of the memory card file pages (datalog and recipe files).
    /// </summary>
    public abstract class ManageFactoryViewModelCommandBase : PageCommandBase<ManageFactoryViewModel>
    {
        /// <summary>
        /// Same pattern as the datalog and recipe commands, with ManageFactoryViewModel.CanExecute
        /// deciding.
        /// </summary>
        protected ManageFactoryViewModelCommandBase(ManageFactoryViewModel viewModel)
            : base(viewModel, command => viewModel.CanExecute(command))
        {
        }
    }

    public class UploadCommand : ManageFactoryViewModelCommandBase
    {
        public UploadCommand(ManageFactoryViewModel viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            ViewModel.UploadFiles();
        }
    }

    public class DeleteCommand : ManageFactoryViewModelCommandBase
    {
        public DeleteCommand(ManageFactoryViewModel viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            ViewModel.DeleteFiles();
        }
    }

    /// <summary>
    /// The cancel commands share the one predicate, so it has to tell each one apart from the
    /// command it stops.
    /// </summary>
    public class CancelUploadCommand : ManageFactoryViewModelCommandBase
    {
        public CancelUploadCommand(ManageFactoryViewModel viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            ViewModel.CancelUpload();
        }
    }

    /// <summary>
    /// Despite its name, this command only runs RefreshMemoryModuleStatus.
    /// </summary>
    public class MemoryModuleCommand : ManageFactoryViewModelCommandBase
    {
        public MemoryModuleCommand(ManageFactoryViewModel viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            ViewModel.RefreshMemoryModuleStatus();
        }
    }

    public class CancelDeleteCommand : ManageFactoryViewModelCommandBase
    {
        public CancelDeleteCommand(ManageFactoryViewModel viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            ViewModel.CancelDelete();
        }
    }

    public class CancelSearchCommand : ManageFactoryViewModelCommandBase
    {
        public CancelSearchCommand(ManageFactoryViewModel viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            ViewModel.CancelSearch();
        }
    }

    public class DownloadCommand : ManageFactoryViewModelCommandBase
    {
        public DownloadCommand(ManageFactoryViewModel viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            ViewModel.DownloadRecipes();
        }
    }

    public class CancelDownloadCommand : ManageFactoryViewModelCommandBase
    {
        public CancelDownloadCommand(ManageFactoryViewModel viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            ViewModel.CancelDownload();
        }
    }
}
