// The device window's part that a host of the drive screens plays (after 159's DummyMainPageHost), shared by the
// examples and tests: its support bits as set; no main view, help, deletion, keying or ADC; the action views as the
// derived host shows them (none here).
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.IBaseUserControl;

class UdcHost : IUDCHost2
{
    public UDCHostSupportBits SupportBits { get; set; }
    public bool HostManagesMainView { get { return false; } }
    /// <summary>
    /// Only this property follows SupportBits. The other Host* answers are fixed.
    /// </summary>
    public bool HostManagesActionView { get { return (SupportBits & UDCHostSupportBits.HostManagesActionView) != 0; } }
    public bool HostManagesHelp { get { return false; } }
    public IHostNodeInfo NodeInfo { get { return null; } }
    /// <summary>
    /// Returns 0 and shows nothing. A derived host overrides this overload to show views.
    /// </summary>
    public virtual int CreateActionView(int nViewID, int nViewGroupID, Type typeOfUserControl, ModulePort currentModulePort, string strDeviceName, bool modal) { return 0; }
    /// <summary>
    /// Forwards with modal false, so overriding the six-argument overload covers both.
    /// </summary>
    public int CreateActionView(int nViewID, int nViewGroupID, Type typeOfUserControl, ModulePort currentModulePort, string strDeviceName)
    {
        return CreateActionView(nViewID, nViewGroupID, typeOfUserControl, currentModulePort, strDeviceName, false);
    }
    /// <summary>
    /// Returns the view ID unchanged; the same holds for the device name update below.
    /// </summary>
    public virtual int UpdateActionViewModulePort(int nViewID, ModulePort currentModulePort) { return nViewID; }
    public virtual int UpdateActionViewDeviceName(int nViewID, string strDeviceName) { return nViewID; }
    public virtual int CloseActionView(int nViewID) { return 0; }
    public virtual void ToggleReconnectionScreen(TaskEventArgs e, string dialogTitle) { }
    /// <summary>
    /// Reports success without closing anything.
    /// </summary>
    public virtual ResultInfo CloseAllActionViews(int nViewGroupID, bool deleting) { return ResultInfo.GetSuccessResult(); }
    public bool CanDelete() { return false; }
    public void DeleteItem() { }
    public void SetHelpContext(string helpContext) { }
    public void DisplayHelpTopic(string helpContext) { }
    public bool GetAllowDeleteConnectedCommModule() { return false; }
    public bool GetAllowShowConnectButton() { return false; }
    /// <summary>
    /// Gives a new empty list on each call.
    /// </summary>
    public SortedList<int, string> GetKeyingIDs(int portNumber) { return new SortedList<int, string>(); }
    public int GetCurrentKeyingID(int portNumber) { return 0; }
    public bool SetCurrentKeyingID(int portNumber, int value) { return false; }
    public string DatalinkConfigLocation { get { return string.Empty; } }
    public bool GetPortADCSupported(int portNumber) { return false; }
    public bool GetPortADCEnabled(int portNumber) { return false; }
    public bool GetPortADCShutdownParentOnFault(int portNumber) { return false; }
    public void SetPortADC(int portNumber, bool bDrivesADCEnabled, bool bShutdownParentOnFault) { }
    public void CommitADC() { }
    /// <summary>
    /// Handlers are accepted and dropped, so these events never fire.
    /// </summary>
    public event UDCHostHandler OnDeviceDeleting { add { } remove { } }
    public event UDCHostHandler OnMainWindowClosing { add { } remove { } }
    public event EventHandler OnHostReadOnlyStatusChanged { add { } remove { } }
    public event EventHandler OnADCEnabledChanged { add { } remove { } }
}
