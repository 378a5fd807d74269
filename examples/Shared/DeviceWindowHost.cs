// The device window's host part for the drive-screen examples and tests: action views are the FormActionManager's
// forms, owned by the window.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BRIROTO.GUI.IBaseUserControl;

class DeviceWindowHost : FormActionManager, IUDCHost2
{
    public DeviceWindowHost(Form window) : base(window, null) { }
    public UDCHostSupportBits SupportBits { get { return UDCHostSupportBits.HostManagesActionView; } }
    public bool HostManagesMainView { get { return false; } }
    public bool HostManagesActionView { get { return true; } }
    public bool HostManagesHelp { get { return false; } }
    public IHostNodeInfo NodeInfo { get { return null; } }
    public int CreateActionView(int nViewID, int nViewGroupID, Type typeOfUserControl, ModulePort currentModulePort, string strDeviceName)
    {
        return CreateActionView(nViewID, nViewGroupID, typeOfUserControl, currentModulePort, strDeviceName, false);
    }
    public bool CanDelete() { return false; }
    public void DeleteItem() { }
    public void SetHelpContext(string helpContext) { }
    public void DisplayHelpTopic(string helpContext) { }
    public bool GetAllowDeleteConnectedCommModule() { return false; }
    public bool GetAllowShowConnectButton() { return false; }
    public SortedList<int, string> GetKeyingIDs(int portNumber) { return new SortedList<int, string>(); }
    public int GetCurrentKeyingID(int portNumber) { return 0; }
    public bool SetCurrentKeyingID(int portNumber, int value) { return false; }
    public string DatalinkConfigLocation { get { return string.Empty; } }
    public bool GetPortADCSupported(int portNumber) { return false; }
    public bool GetPortADCEnabled(int portNumber) { return false; }
    public bool GetPortADCShutdownParentOnFault(int portNumber) { return false; }
    public void SetPortADC(int portNumber, bool bDrivesADCEnabled, bool bShutdownParentOnFault) { }
    public void CommitADC() { }
    public event UDCHostHandler OnDeviceDeleting { add { } remove { } }
    public event UDCHostHandler OnMainWindowClosing { add { } remove { } }
    public event EventHandler OnHostReadOnlyStatusChanged { add { } remove { } }
    public event EventHandler OnADCEnabledChanged { add { } remove { } }
}
