/*
 * Presents the controller's user interrupts for editing. It builds a UserInterruptObjects model
 * from the Micro800 resource and wraps each of its entries in an Interrupt item held in an
 * observable collection. It keeps that collection in step with program list changes and with
 * device uninitialization, and it deletes entries after the user confirms. Every deletion goes
 * through one path: remove the entry from the model, commit it, drop the matching view item, then
 * notify ControllerPresenter. CleanUp detaches the handlers that the constructor and
 * InitializeInterruptObject attach.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    using Micro800DeviceDetailsDataModel;
    using Micro800DeviceDetailsMetadata;
    using SELDALOR.CCWShellUtilities;
    using SELDALOR.Micro800.Globalization;
    using SELDALOR.UI.Framework;
    using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
    using static SELDALOR.BridgedObjects.BridgedInterruptData;
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using ViewModel.UserInterrupt;

    public class UserInterruptViewModel : CCWViewModelBase
    {
        private IOConfig _ioConfigObj;
        private IOObjectEmbedded _embeddedIoObj;
        /// <summary>
        /// Stays null when no IOConfig object is found, and is then passed as null into each
        /// Interrupt built in InitializeInterruptObject.
        /// </summary>
        private EmbeddedIOConfigElement _embeddedIoConfigElement;
        private Interrupt _selectedInterrupt;
        private RelayCommand _deleteInterruptCommand;

        public UserInterruptViewModel()
        {
            this.ConfigObj = null;
            // Removing before adding keeps a single subscription of this instance's handler to
            // UnInitialized.
            CCWSingleton.Instance.GetDeviceInfo().UnInitialized -= this.DeviceInfo_UnInitialized;
            CCWSingleton.Instance.GetDeviceInfo().UnInitialized += this.DeviceInfo_UnInitialized;
            // FindObject may return null, so the embedded IO references are read only inside the
            // guard below.
            this._ioConfigObj = CCWSingleton.Instance.GetDeviceInfo().FindObject<IOConfig>(SuperTDBConstants.GUID_IOConfig);
            if (this._ioConfigObj != null)
            {
                this._embeddedIoObj = this._ioConfigObj.EmbeddedIO;
                this._embeddedIoConfigElement = this._embeddedIoObj.ConfigElement;
            }

            // Replaces the null ConfigObj set above with a model loaded from the resource.
            this.InitializeInterruptObject();
        }

        public bool AreInterruptsConfigured
        {
            get
            {
                // True only when the model exists and holds at least one entry; views are told to
                // re-read it through Interrupts_CollectionChanged.
                if (this.ConfigObj != null && this.ConfigObj.InterruptList != null && this.ConfigObj.InterruptList.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }

        public UserInterruptObjects ConfigObj { get; set; }

        public ObservableCollection<Interrupt> Interrupts { get; set; }

        public Interrupt SelectedInterrupt
        {
            get { return this._selectedInterrupt; }
            set
            {
                this._selectedInterrupt = value;
                this.OnPropertyChanged("SelectedInterrupt");
            }
        }

        public RelayCommand DeleteInterruptCommand
        {
            get
            {
                // Created once on first access; CanExecute always returns true, so any filtering
                // of the argument happens inside DeleteInterrupt.
                return this._deleteInterruptCommand ??
                       (this._deleteInterruptCommand = new RelayCommand(this.DeleteInterrupt, this.CanExecute));
            }
        }

        public Interrupt GetInterruptWithProgramName(string programName)
        {
            if (this.Interrupts == null)
            {
                return null;
            }

            // Compares SelectedProgramEntry with an exact, case-sensitive Equals and returns the
            // first match or null.
            return this.Interrupts.FirstOrDefault(x => x.SelectedProgramEntry.Equals(programName));
        }

        public InterruptEntry GetInterruptBasedOnProgramName(string name)
        {
            // Unlike GetInterruptWithProgramName, this searches the model entries by AssignedPou
            // and ignores case.
            return this.ConfigObj.InterruptList.FirstOrDefault(item =>
                        item.AssignedPou.Equals(name, System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns an empty string when adding is allowed, and also when the view is not editable
        /// or no model is loaded; otherwise it returns a formatted message naming the first reason
        /// found.
        /// </summary>
        public string CanAddInterrupt()
        {
            if (!this.IsViewEditable)
            {
                return string.Empty;
            }

            if (this.ConfigObj == null || this.ConfigObj.PouList == null)
            {
                return string.Empty;
            }

            // The program list is reloaded first so that programs created since the last load are
            // counted.
            this.ConfigObj.UpdatePrograms(Micro800Utility.GetMicro800Resource());
            if (!this.ConfigObj.PouList.Any())
            {
                return string.Format(PresentationAndUIRes.InterruptNoInterruptMessage, System.Environment.NewLine, PresentationAndUIRes.NoProgramsFound);
            }

            // Checked only after the empty case, because All over an empty PouList would return
            // true.
            if (this.AreAllProgramsUsed())
            {
                return string.Format(PresentationAndUIRes.InterruptNoInterruptMessage, System.Environment.NewLine, PresentationAndUIRes.AllProgramsAreUsed);
            }

            if (this.AreAllInterruptTypeGroupUsed())
            {
                return string.Format(PresentationAndUIRes.InterruptNoInterruptMessage, System.Environment.NewLine, PresentationAndUIRes.AllInterruptGroupsAreUsed);
            }

            return string.Empty;
        }

        public void InitializeInterruptObject()
        {
            // The same remove-then-add pattern keeps one OnPouListChange subscription when this
            // method runs again.
            CCWSingleton.Instance.GetCCWBridgeManager().Unsubscribe(CCWBridgeManagerConstants.Pous, this.OnPouListChange);
            CCWSingleton.Instance.GetCCWBridgeManager().Subscribe(CCWBridgeManagerConstants.Pous, this.OnPouListChange);

            this.UpdateConfigObject();
            this.Interrupts = new ObservableCollection<Interrupt>();
            this.Interrupts.CollectionChanged += this.Interrupts_CollectionChanged;
            foreach (var entry in this.ConfigObj.InterruptList)
            {
                this.Interrupts.Add(new Interrupt(this.ConfigObj, entry, this._embeddedIoConfigElement));
            }

            // Selects the first interrupt, or null when the model has no entries.
            this.SelectedInterrupt = (this.Interrupts != null && this.Interrupts.Count > 0) ? this.Interrupts[0] : null;
        }

        public void RefreshInterruptList(InterruptEventArgs eventArgs)
        {
            if (this.ConfigObj != null && eventArgs.InterruptEntry != null)
            {
                // View items and model entries are matched by InterruptInstance.
                Interrupt interrupt = this.Interrupts.FirstOrDefault(x => x.InterruptInstance.Equals(eventArgs.InterruptEntry.InterruptInstance));
                if (interrupt == null)
                {
                    // Wraps the model entry with the same instance, passing EiiEdgeConfigured from
                    // the event arguments.
                    this.Interrupts.Add(new Interrupt(this.ConfigObj, this.ConfigObj.InterruptList.Find(x => x.InterruptInstance.Equals(eventArgs.InterruptEntry.InterruptInstance)), eventArgs.EiiEdgeConfigured));
                }
                else
                {
                    interrupt.RefreshDataContext(eventArgs.EiiEdgeConfigured);
                }
            }

            // Runs even when nothing was added or refreshed.
            ControllerPresenter.Instance.OnInterruptChanged();
        }

        public UserInterruptObjects GetUserInterruptObjects()
        {
            return this.ConfigObj;
        }

        /// <summary>
        /// This method will delete the interrupt from the list
        /// </summary>
        /// <param name="parameter">Index of the interrupt that needs to be deleted</param>
        public void DeleteInterrupt(object parameter)
        {
            // Any non-int argument, including null, is ignored.
            if (!(parameter is int))
            {
                return;
            }

            // The int is used as an interrupt instance number: it is looked up here and matched
            // against InterruptInstance in DeleteInterruptFromModel.
            InterruptEntry interruptEntry = this.ConfigObj.GetSpecificEntryInstance((int)parameter);
            if (interruptEntry != null)
            {
                // The entry is deleted only when the user answers Yes.
                if (MessageBox.Show(PresentationAndUIRes.InterruptDeleteInterruptMessage, PresentationAndUIRes.ConnectedComponentsCaption, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    this.DeleteInterruptFromModel(parameter, interruptEntry);
                }
            }
        }

        private void UpdateConfigObject()
        {
            // A new model replaces the previous one, and its program list is loaded right away.
            this.ConfigObj = new UserInterruptObjects(Micro800Utility.GetMicro800Resource());
            this.ConfigObj.UpdatePrograms(Micro800Utility.GetMicro800Resource());
        }

        private void DeleteInterruptFromModel(object parameter, InterruptEntry entry)
        {
            // The model entry is removed and committed before the view item is touched, so the
            // resource reflects the deletion first.
            this.ConfigObj.InterruptList.Remove(entry);
            if (this.ConfigObj != null)
            {
                this.ConfigObj.Commit(Micro800Utility.GetMicro800Resource());
            }

            Interrupt selectedInterrupt = this.Interrupts.FirstOrDefault(x => x.InterruptInstance.Equals((int)parameter));
            if (selectedInterrupt != null)
            {
                // The EII edge trigger is reset before the item leaves the collection.
                if (selectedInterrupt.IsEiiInterruptTypeSelected)
                {
                    selectedInterrupt.ResetEdgeTrigger();
                }

                this.Interrupts.Remove(selectedInterrupt);
            }

            ControllerPresenter.Instance.OnInterruptChanged();
        }

        private bool AreAllProgramsUsed()
        {
            // True when every program's PouNumber is already assigned to some interrupt entry.
            return this.ConfigObj.PouList.All(program => this.ConfigObj.InterruptList.Exists(data =>
                        data.PouNumber == program.PouNumber));
        }

        private bool AreAllInterruptTypeGroupUsed()
        {
            // For each group, compares the number of configured entries with the number of
            // available types; it is true only when every group is full, and also true when there
            // are no groups.
            return this.ConfigObj.InterruptGroups.Select(groupName => this.ConfigObj.GetSpecificTypeEntryList(groupName).Count == this.ConfigObj.GetSpecificTypelist(groupName).Count).All(isAllUsed => isAllUsed);
        }

        private void Interrupts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove or reset of the collection can change AreInterruptsConfigured.
            this.OnPropertyChanged("AreInterruptsConfigured");
        }

        /// <summary>
        /// Event to be called when program list changes
        /// </summary>
        /// <param name="sender">Caller</param>
        private void OnPouListChange(object sender)
        {
            if (this.ConfigObj == null || this.ConfigObj.InterruptList == null)
            {
                return;
            }

            // The program list is reloaded so that entries pointing at deleted programs can be
            // found.
            this.ConfigObj.UpdatePrograms(Micro800Utility.GetMicro800Resource());

            // Finds entries whose program no longer exists; the matches are copied first because
            // deleting alters InterruptList and would break the enumeration.
            foreach (InterruptEntry p in this.ConfigObj.InterruptList.Select(entry => new { entry, pou = this.ConfigObj.PouList.Find(data => data.PouNumber == entry.PouNumber) }).Where(a => a.pou == null).Select(a => a.entry).ToList())
            {
                // Entries whose program is gone are deleted without a prompt; each deletion
                // commits and notifies ControllerPresenter on its own.
                this.DeleteInterruptFromModel(p.InterruptInstance, p);
            }
        }

        private void DeviceInfo_UnInitialized(object sender, EventArgs e)
        {
            if (ConfigObj != null)
            {
                // Only the model's entry list is cleared; the Interrupts collection is left as it
                // is.
                ConfigObj.InterruptList.Clear();
            }
        }

        private bool CanExecute(object parameter)
        {
            return true;
        }

        public override void CleanUp()
        {
            try
            {
                if (this.Interrupts != null)
                {
                    this.Interrupts.CollectionChanged -= this.Interrupts_CollectionChanged;
                }

                CCWSingleton.Instance.GetDeviceInfo().UnInitialized -= this.DeviceInfo_UnInitialized;
                CCWSingleton.Instance.GetCCWBridgeManager().Unsubscribe(CCWBridgeManagerConstants.Pous, this.OnPouListChange);
            }
            finally
            {
                // Runs even if detaching a handler throws.
                base.CleanUp();
            }
        }
    }
}
