using BRIROTO.BasicObjects;
using System;
using System.Collections.Generic;

namespace BRIROTO.GUI.IBaseUserControl
{
    /// <summary>
    /// The values are numbered explicitly, so they must not be renumbered.
    /// </summary>
    public enum UdcHostAppType
    {
        Undefined = 0,
        DriveExplorer = 1,
        DriveTools = 2,
        AddOnProfile = 3,
        /// <summary>
        /// Marked obsolete as an error, so any use of NewApp does not compile.
        /// </summary>
        [Obsolete("This is a reserved item in the Wizards", true)]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        NewApp = 4,
        CCW = 5,
        // Host kinds the wizard and diagram browsers are asked for.
        MelvizaHost = 6,
        BeltTension = 7,
        REX_MELVIZA_INSTALL = 8,
        DPI = 9
    };

    /// <summary>
    /// Each member is a single bit so several can be combined; new members need an unused bit.
    /// </summary>
    [Flags]
    public enum UDCHostSupportBits : ulong
    {
        HostManagesMainView = 0x00000001,
        HostManagesActionView = 0x00000002,
        HostManagesHelp = 0x00000004,
        HostSupportsControlBar = 0x00000008,
        AllowDeleteConnectedCommModule = 0x00000010,
        AllowShowConnectButton = 0x00000020,
        ShowBatchViewsAsModal = 0x00000040,
        DisableRevisionSelection = 0x00000080,
        HideUserText = 0x00000100,
        ForceReadOnly = 0x00000200,
        HideCompareToFile = 0x00000400,
        ElectronicKeyingForPeripherals = 0x00000800,
        UseSummaryUpload = 0x00001000,
        HostManagesIO = 0x00002000,
        HideActionBarHelp = 0x00004000,
        ADCSupported = 0x00008000,
        TryGetPreferredDatabases = 0x00010000,
        DisableAddPeripheral = 0x00020000,
        PendingChangesLost = 0x00040000,
        ForceClearFaultsReadOnly = 0x00080000,
        HideUniversalActionBar = 0x00100000,
        OnScreenManagerHostIsPersistant = 0x00200000,
        DeviceHelpFromULIN = 0x00400000,
        NoModuleDelete = 0x00800000,
        NoAutomaticNodeChange = 0x01000000,
        ControlBar = HostSupportsControlBar,
        EXMODE0 = HideUniversalActionBar,
        // Other names callers use: the host disables revision and rating changes of the primary port.
        DisableRevisionRating = DisableRevisionSelection,
        NoPrimaryConfigRevChange = DisableRevisionSelection,
        HostInReadOnlyMode = ForceReadOnly,
        // The next free bits, assigned here.
        ForceOnChangingCommDialogClosing = 0x02000000,
        CommRead = 0x04000000,
        NodeSelectable = 0x08000000,
        Offline = 0x10000000,
        // The drive device manager's (159) host bits: none, unsent changes discarded, and the next free bits.
        None = 0,
        PendingActionsDiscarded = PendingChangesLost,
        P2pConnect = 0x20000000,
        P2pDisconnect = 0x40000000,
        ShowReconnectScreen = 0x80000000,
        UploadDownload = 0x100000000,
        ModifiedReadOnlyInterlock = 0x200000000,
        // Names the DSI correlation screens (099) read: other names of the bits above, then the next free bits.
        ReadOnly = ForceReadOnly,
        kShowUploadSummaryDialog = UseSummaryUpload,
        MultiDrive = 0x400000000,
        DSIMultidrive = MultiDrive,
        MultiDriveCorrelationMode = 0x800000000,
        kShowMultidriveLoadRequiredValuesDialog = 0x1000000000,
        ImprovedUpload_ListView = 0x2000000000,
        IsLibraryMode = 0x4000000000,
        SupportsProcessPids = 0x8000000000,
        UsesSeparateOfflineApp = 0x10000000000,
        // Names the DSI wizards (088) read: the next free bits.
        SupportsOnlineEmulator = 0x20000000000,
        SupportsOfflineEmulator = 0x40000000000,
        // Names the DSI properties (118) read: other names of the bits above, then the next free bits.
        DisableConfigRev = DisableRevisionSelection,
        SupportReadOnlyProperties = ForceReadOnly,
        SupportElectronicKeying = ElectronicKeyingForPeripherals,
        MULTIDRIVE_COMM_QUIRKS = 0x80000000000,
        SupportsWriteUserProperties = 0x100000000000,
        SupportUMConnectedMode = 0x200000000000
    };

    public delegate ResultInfo UDCHostHandler(Object sender, EventArgs e);

    public interface IUDCHost
    {
        UDCHostSupportBits SupportBits { get; }
        bool HostManagesMainView { get; } // true if HostManagesMainView bit is on
        bool HostManagesActionView { get; }// true if HostManagesActionView bit is on
        bool HostManagesHelp { get; } // true if HostManagesHelp bit is on
        IHostNodeInfo NodeInfo { get; } // may return null
        bool CanDelete();
        void DeleteItem();
        /// <summary>
        /// Returns the window id to keep for later calls, or 0 when no view was opened.
        /// </summary>
        int CreateActionView(int nViewID, int nViewGroupID, Type typeOfUserControl, ModulePort currentModulePort, String strDeviceName);

        int UpdateActionViewModulePort(int nViewID, ModulePort currentModulePort);	//multi-port needs to call this if views are open when a user switches ports
        int UpdateActionViewDeviceName(int nViewID, String strDeviceName);
        /// <summary>
        /// Returns 0 on success, 1 when closing fails, and the id itself when it was already
        /// closed.
        /// </summary>
        int CloseActionView(int nViewID); // Close an action view.
        void SetHelpContext(String helpContext);
        void DisplayHelpTopic(string helpContext);
        void ToggleReconnectionScreen(TaskEventArgs e, string dialogTitle);
        ResultInfo CloseAllActionViews(int nViewGroupID, bool deleting); // view group 0 is all, will force user control closing

        event UDCHostHandler OnDeviceDeleting;
        event UDCHostHandler OnMainWindowClosing;
    }

    public interface IUDCHost2 : IUDCHost
    {
        /// <summary>
        /// Returns true if SupportBits.AllowDeleteConnectedCommModule is set
        /// </summary>
        bool GetAllowDeleteConnectedCommModule();
        /// <summary>
        /// Returns true if SupportBits.AllowShowConnectButton is set
        /// </summary>
        bool GetAllowShowConnectButton();
        /// <summary>
        /// Same as the base method, with the choice of a modal or modeless window added.
        /// </summary>
        int CreateActionView(int nViewID, int nViewGroupID, Type typeOfUserControl, ModulePort currentModulePort, String strDeviceName, bool modal);

        event EventHandler OnHostReadOnlyStatusChanged;
        // Used by ElectronicKeying class to determine valid keying IDs for peripherals attached to port, should return empty if port doesn't support valid keying IDs
        SortedList<int, String> GetKeyingIDs(int portNumber);
        // Return the current keying ID configured for port, return 0 if not configured
        int GetCurrentKeyingID(int portNumber);
        // Set the current keying ID, context of the value (IPIM, Drive, ModuleCard) is indicated by the portNumber
        bool SetCurrentKeyingID(int portNumber, int value);
        string DatalinkConfigLocation { get; }
        bool GetPortADCSupported(int portNumber);
        bool GetPortADCEnabled(int portNumber);
        bool GetPortADCShutdownParentOnFault(int portNumber);

        /// <summary>
        /// portNumer Ip# EtherNet# or AuxCommPort
        /// </summary>
        void SetPortADC(int portNumber, bool bDrivesADCEnabled, bool bShutdownParentOnFault);
        void CommitADC();

        event EventHandler OnADCEnabledChanged;
    }



}
