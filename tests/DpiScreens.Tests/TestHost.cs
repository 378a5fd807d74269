using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.IBaseUserControl;

namespace DpiScreens.Tests
{
    // Plays the device window's part: support bits as set, records the views asked for.
    class TestHost : IUDCHost2
    {
        public UDCHostSupportBits SupportBits { get; set; }
        public bool HostManagesMainView { get { return false; } }
        public bool HostManagesActionView { get { return (SupportBits & UDCHostSupportBits.HostManagesActionView) != 0; } }
        public bool HostManagesHelp { get { return false; } }
        public IHostNodeInfo NodeInfo { get { return null; } }
        public List<Tuple<Type, ModulePort, string, bool>> Views = new List<Tuple<Type, ModulePort, string, bool>>();

        public int CreateActionView(int nViewID, int nViewGroupID, Type typeOfUserControl, ModulePort currentModulePort, string strDeviceName, bool modal)
        {
            Views.Add(Tuple.Create(typeOfUserControl, currentModulePort, strDeviceName, modal));
            return Views.Count;
        }
        public int CreateActionView(int nViewID, int nViewGroupID, Type typeOfUserControl, ModulePort currentModulePort, string strDeviceName)
        {
            return CreateActionView(nViewID, nViewGroupID, typeOfUserControl, currentModulePort, strDeviceName, false);
        }
        public bool CanDelete() { return false; }
        public void DeleteItem() { }
        public int UpdateActionViewModulePort(int nViewID, ModulePort currentModulePort) { return nViewID; }
        public int UpdateActionViewDeviceName(int nViewID, string strDeviceName) { return nViewID; }
        public int CloseActionView(int nViewID) { return 0; }
        public void SetHelpContext(string helpContext) { }
        public void DisplayHelpTopic(string helpContext) { }
        public void ToggleReconnectionScreen(TaskEventArgs e, string dialogTitle) { }
        public ResultInfo CloseAllActionViews(int nViewGroupID, bool deleting) { return ResultInfo.GetSuccessResult(); }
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
}
