using System;
using System.Collections.Generic;
using TORLELIX.ModelInterface.Common;

namespace TORLELIX.ModelInterface.Comms
{
    /// <summary>
    /// Online actions the user starts.
    /// </summary>
    public enum UserAction
    {
        None,
        Connect,
        Upload,
        Download,
        Verify,
        Idle
    }

    /// <summary>
    /// Operations a state machine is told to carry out next.
    /// </summary>
    public enum StateMachineVerbs
    {
        IDLE,
        NONE,
        Step,
        Jmptoidle,
        Reset,
        Complete,
        CANCEL,
        TERMINATE
    }

    /// <summary>
    /// One state of an online user action.
    /// </summary>
    public interface IState
    {
        bool InProgress { get; }

        IState NextState();

        SELDALOR.TransactionManager.ITransaction NextTransaction();
    }

    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(IConfigObject currentState)
        {
            CurrentState = currentState;
        }

        /// <summary>
        /// The system status object read from the device.
        /// </summary>
        public IConfigObject CurrentState { get; private set; }
    }

    public class DiagnosticDataChangedEventArgs : EventArgs
    {
        public DiagnosticDataChangedEventArgs(ICIPFile diagnosticFile)
        {
            DiagnosticFile = diagnosticFile;
        }

        public ICIPFile DiagnosticFile { get; private set; }
    }

    public class OnlineChangeEventArgs : EventArgs
    {
        public OnlineChangeEventArgs(bool isOnline)
        {
            IsOnline = isOnline;
        }

        public bool IsOnline { get; private set; }
    }

    /// <summary>
    /// The connection to one relay.
    /// </summary>
    public interface IOnlineSession
    {
        bool IsOnline { get; }

        bool IsConnected { get; }

        bool IsConnAuthenticated { get; }

        bool IsPasswordSupportted { get; }

        bool IsUserQuotaExceeded { get; }

        /// <summary>
        /// Lets the user pick the path to the device; false when none was chosen.
        /// </summary>
        bool SelectOnlinePath();

        bool ConnectToDevice();

        void GoOffline();

        bool VerifyPassword(string password, ref string errorMessage);

        bool IsDeviceInMode(SystemStatusValueConsts.DeviceModes mode);

        /// <summary>
        /// Reads every object of the configuration from the device into the given objects.
        /// </summary>
        bool UploadConfiguration(List<IConfigObject> configuration);

        IConfigObject UploadCIPObject(string key);

        /// <summary>
        /// Reads the device's reverted (read-back) copy of a safety file.
        /// </summary>
        IConfigObject UploadRevertedCIPObject(string key);

        bool DownloadCIPObject(IConfigObject configObject);

        event EventHandler<StateChangedEventArgs> DeviceStateChanged;

        event EventHandler<DiagnosticDataChangedEventArgs> DiagnosticDataChanged;

        event EventHandler<OnlineChangeEventArgs> IsOnlineChanged;
    }
}

namespace TORLELIX.ModelInterface.Comms
{
    /// <summary>
    /// A task run on each scanned item (e.g. an online session) by the periodic scan.
    /// </summary>
    public interface IScanItemTask
    {
        string Name { get; }

        void Execute(object item);
    }
}
