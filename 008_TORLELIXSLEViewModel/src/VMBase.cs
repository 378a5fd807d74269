using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using TORLELIX.Logger;
using TORLELIX.ModelInterface;
using TORLELIX.ModelInterface.Comms;
using TORLELIX.ModuleExtensionInterface;
using TORLELIX.ServicesProvider;
using TORLELIX.SLE.Interfaces;
using TORLELIX.Utility;

namespace TORLELIX.SLE.ViewModel
{
    /// <summary>
    /// Base of every editor view model: its parent, a unique id, selection and grouping, change
    /// notification, deletion, and the editor's shared services.
    /// </summary>
    public abstract class VMBase : INotifyPropertyChanged, IDisposable
    {
        public delegate void DeleteEventHandler(VMBase sender);

        private static BELMEMEXLogger logger_;
        private bool isSelected_;
        private bool disposed_;

        public VMBase(VMBase parent)
        {
            VMParent = parent;
            VMID = UniqueIDGenerator.GenerateId().ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when the view model is deleted from the editor.
        /// </summary>
        public event DeleteEventHandler DeleteEvent;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected static BELMEMEXLogger Logger
        {
            get
            {
                if (logger_ == null)
                {
                    logger_ = BELMEMEXLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                }
                return logger_;
            }
        }

        #region Shared services

        public static IOnlineSession OnlineSession
        {
            get { return BelmemexServicesProvider.Instance.GetServiceProvider(typeof(IOnlineSession)) as IOnlineSession; }
        }

        private static IDeviceDataManager DeviceDataMgr
        {
            get { return BelmemexServicesProvider.Instance.GetServiceProvider(typeof(IDeviceDataManager)) as IDeviceDataManager; }
        }

        public static IDeviceMetaData BELMEMEXActiveDeviceMetaData
        {
            get { return DeviceDataMgr == null ? null : DeviceDataMgr.ActiveDeviceMetaData; }
        }

        public static IPluginConfiguration BELMEMEXActivePluginConfig
        {
            get
            {
                var manager = BelmemexServicesProvider.Instance.GetServiceProvider(typeof(IModuleExtensionManager)) as IModuleExtensionManager;
                return manager == null ? null : manager.ActiveConfig;
            }
        }

        private static ISLEDataManager SleDataManager
        {
            get { return BelmemexServicesProvider.Instance.GetServiceProvider(typeof(ISLEDataManager)) as ISLEDataManager; }
        }

        /// <summary>
        /// The function block definitions of the active device's firmware.
        /// </summary>
        public static ISafetyFunctionDefinition FunctionDefs
        {
            get
            {
                if (SleDataManager == null || BELMEMEXActiveDeviceMetaData == null)
                {
                    return null;
                }
                return SleDataManager.GetSafetyFunctionDefs(BELMEMEXActiveDeviceMetaData.FunctionBlockDefinitionFileName);
            }
        }

        public ISLEDataManager SleDataMgr
        {
            get { return SleDataManager; }
        }

        #endregion

        #region Properties

        public VMBase VMParent { get; protected set; }

        public string VMID { get; private set; }

        /// <summary>
        /// View models of one group are selected and deleted together; null is no group.
        /// </summary>
        public string GroupID { get; set; }

        /// <summary>
        /// Whether the view shows a context menu for this item.
        /// </summary>
        public bool DisplayContextMenu { get; set; }

        /// <summary>
        /// The editor view model this one belongs to, found through the parents.
        /// </summary>
        public SafetyEditorVM EditorVM
        {
            get
            {
                VMBase vm = this;
                while (vm != null && !(vm is SafetyEditorVM))
                {
                    vm = vm.VMParent;
                }
                return vm as SafetyEditorVM;
            }
        }

        public bool IsSelected
        {
            get { return isSelected_; }
            set
            {
                if (isSelected_ != value)
                {
                    isSelected_ = value;
                    OnIsSelectedChanged();
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public virtual bool Selectable
        {
            get { return true; }
        }

        /// <summary>
        /// The logic can be edited only while the device is not online.
        /// </summary>
        public bool IsEditEnabled
        {
            get { return OnlineSession == null || !OnlineSession.IsOnline; }
        }

        #endregion

        #region Methods

        protected virtual void OnIsSelectedChanged()
        {
        }

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void OnPropertyChangedAndTriggerDirty(string propertyName)
        {
            OnPropertyChanged(propertyName);
            ChangeSafetyLogicDirty();
        }

        /// <summary>
        /// Marks the editor's logic as changed.
        /// </summary>
        public void ChangeSafetyLogicDirty()
        {
            var editor = EditorVM;
            if (editor != null && editor.SafetyConfigDataModel != null)
            {
                editor.SafetyConfigDataModel.IsSLEDirty = true;
            }
        }

        /// <summary>
        /// Deletes the view model: its own clean-up, then the listeners are told, then it is disposed.
        /// </summary>
        public void Delete()
        {
            InternalDelete();
            if (DeleteEvent != null)
            {
                DeleteEvent(this);
            }
            Dispose();
        }

        protected virtual void InternalDelete()
        {
        }

        protected virtual void Cleanup()
        {
            DeleteEvent = null;
        }

        public void Dispose()
        {
            if (!disposed_)
            {
                disposed_ = true;
                Cleanup();
            }
        }

        #endregion
    }
}
