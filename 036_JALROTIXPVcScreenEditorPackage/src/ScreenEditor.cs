namespace JALROTIX.PVcScreenEditorPackage
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Resources;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Reflection;
    using System.Data;
    using System.Diagnostics;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Linq;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.VisualStudio;
    using EnvDTE;
    using JALROTIX.PVcPrjOrgPackage.Interfaces;
    using JALROTIX.PanelDeviceLibrary;
    using JALROTIX.PVcValidationUIPackage.Interfaces.Runtime;
    using JALROTIX.CommonLibrary.Designtime;
    using JALROTIX.CommonLibrary.Designtime.ComponentModel;
    using JALROTIX.CommonLibrary.Designtime.Events;
    using JALROTIX.CommonLibrary.Runtime;
    using JALROTIX.PanelDeviceLibrary.MetaObjects;
    using JALROTIX.PVcBridgePackage.Interfaces;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher;
    using JALROTIX.PVcBridgePackage.Interfaces.RuntimeTags;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcProjectManager;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcScreenManager;
    using JALROTIX.PVcBridgePackage.Interfaces.PanelDevices;
    using JALROTIX.PVcReportViewerLibrary;
    using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
    using ColorConverter = JALROTIX.PVcCommonLibrary.Designtime.TypeConverters.ColorConverter;

    /// <summary>
    /// Hosts every screen of the project as a child ScreenDevice control and keeps exactly one of
    /// them visible as the current screen. It is also a Win32 clipboard viewer and a listener for
    /// shell selection events. Delete must be called before the control goes away, because it
    /// undoes the clipboard-chain and event hookups made in the constructor.
    /// </summary>
    public class ScreenEditor : UserControl, IVsSelectionEvents
    {
        /// <summary>
        /// Zoom levels are indexes into the platform's zoom table. CanZoomIn and CanZoomOut keep
        /// CurrentZoomLevel within 0..3 when the menu commands are gated by them.
        /// </summary>
        private const int MIN_ZOOM_LEVEL = 0;
        private const int MAX_ZOOM_LEVEL = 3;

        // Reserved screen numbers.
        private const int BANNER_FRAME_SCREEN_NUM = 1000;
        /// <summary>
        /// 1002 and 1001 screens are drawn inside the 1000 banner frame, which OnPaint and
        /// ShowScreen handle apart from ordinary screens.
        /// </summary>
        private const int DIAGNOSTIC_SCREEN_NUM = 1001;
        private const int BANNER_SCREEN_NUM = 1002;

        // Maximum length of a screen name.
        private const int MAX_SCREEN_NAME_LENGTH = 50;

        // Windows clipboard viewer messages.
        private const int WM_DRAWCLIPBOARD = 0x0308;
        /// <summary>
        /// When this arrives, WParam is the window leaving the chain and LParam is the window after
        /// it. WndProc uses both to keep nextClipboardViewer pointing at a live window.
        /// </summary>
        private const int WM_CHANGECBCHAIN = 0x030D;

        // Configure the editor for 100% zoom level.
        private int m_CurrentZoomLevel = 1;
        /// <summary>
        /// Null until the first ShowScreen succeeds. Every edit, zoom, undo and report member reads
        /// CurrentScreen without a null check, so InitializeScreens must run first. OnPaint is the
        /// only member that tolerates null.
        /// </summary>
        private ScreenDevice m_CurrentScreen = null;

        /// <summary>
        /// Assigned from outside. UpdateWindowTitle and every ScreenDevice created here depend on
        /// it, so it must be set before the first ShowScreen.
        /// </summary>
        public IServiceProvider m_serviceProvider;
        private bool m_bDrawGrid = false;

        // Set when the user changes language text in the UI. Screens and panel devices
        // are refreshed on the next window frame change, after which the flag is reset.
        // See OnElementValueChanged.
        private bool m_AppLanguageTextChanged = false;

        // These pens are used to draw selection marks around panel
        // device controls.
        // Border pen.
        Pen BorderPen;
        // Pen for drawing banner frame indicator
        Pen BorderPenBanner;
        /// <summary>
        /// Returned by AdviseSelectionEvents and needed by UnadviseSelectionEvents in Delete. It
        /// stays 0 if the selection monitor service was unavailable.
        /// </summary>
        private uint m_SelectionEventsCookie = default(uint);

        /// <summary>
        /// Handle for the Next Clipboard Viewer
        /// </summary>
        private IntPtr nextClipboardViewer;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PrintDialog printDialog1;

        #region API Methods

        /// <summary>
        /// Sets the clipboard viewer by calling the Windows API Method 
        /// </summary>
        /// <param name="hWndNewViewer">Window Handle</param>
        /// <returns>New Clipboard Viewer Handle</returns>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        protected static extern int SetClipboardViewer(int hWndNewViewer);

        /// <summary>
        /// Removes the window from the Chain of Clipboard Viewers by calling the Windows API Method 
        /// </summary>
        /// <param name="hWndRemove">Window to remove</param>
        /// <param name="hWndNewNext">Handle of the new Cliboard Viewer that isn't being removed</param>
        /// <returns></returns>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern bool ChangeClipboardChain(IntPtr hWndRemove, IntPtr hWndNewNext);

        /// <summary>
        /// Calls a Window API method to send window messages
        /// </summary>
        /// <param name="hwnd">Window Handle</param>
        /// <param name="wMsg">Window Message</param>
        /// <param name="wParam">Message Parameter</param>
        /// <param name="lParam">Message Parameter</param>
        /// <returns></returns>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int SendMessage(
            IntPtr hwnd,
            int wMsg,
            IntPtr wParam,
            IntPtr lParam);
        #endregion

        /// <summary>
        /// Looked up each time from the current application's platform info, so a change of
        /// platform takes effect without resetting the editor. Falls back to 1.0 (no scaling) when
        /// the project service is absent.
        /// </summary>
        public float ZoomFactor
        {
            get 
            { 
				IPVcPrjOrgService prjOrgService = Package.GetGlobalService(
					typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;

                if (prjOrgService != null)
                {
				    // get ApplicationInfo - this refers to current APM
				    ApplicationInfo currentAppInfo;
				    // The out value is used without a null check, so the service must always
				    // supply application info while a project is open.
				    prjOrgService.GetCurrentApplicationInfo(out currentAppInfo);

                    return currentAppInfo.PlatformInfo.GetZoomFactor(m_CurrentZoomLevel);

                }
                return 1.0f;
            }

        }

        public int CurrentZoomLevel
        {
            get { return m_CurrentZoomLevel; }
            // No range check here. ZoomIn and ZoomOut rely on callers honouring CanZoomIn and
            // CanZoomOut.
            set { m_CurrentZoomLevel = value; }
        }

        public bool IsGridVisible
        {
            get { return m_bDrawGrid; }
        }

        public ScreenDevice CurrentScreen
        {
            get { return m_CurrentScreen; }
        }

        // we need to conditionally update screen device snapshots
        private Dictionary<int, float> storeUpdateSnopshot = new Dictionary<int,float>();

        #region Constructor Destructor
        /// <summary>
        /// Order matters: InitializeComponent first, then the clipboard chain, which reads
        /// this.Handle and so forces the window handle to exist. After that come the event
        /// subscriptions, the initial zoom level and finally the pens.
        /// </summary>
        public ScreenEditor() 
        {
            InitializeComponent();
		    
			// The Clipboard is a type resource that is sharable by all applications. 
			// Applications can thus utilize this additional channel to 
			// communicate with other applications. 
			// To begin viewing the contents of the Clipboard 
			// your control must become a ClipboardViewer. 

			// Get handle for the Next Clipboard Viewer
            // The clipboard viewer chain is a Windows one; elsewhere (Mono) the editor is not in it.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                nextClipboardViewer = (IntPtr)SetClipboardViewer((int)this.Handle);

            // Both screen-manager subscriptions are removed again in Delete with the same handler
            // delegates. Any new subscription here needs a matching unsubscription there.
            IPVcEventPublisher eventPublisher = Package.GetGlobalService(
                typeof(SPVcBridgeServices)) as IPVcEventPublisher;
            if (eventPublisher != null)
            {
                // Hook up events to receive events from SPVcProjectManager. This
                // results in reverse dependencies, but in order to 
                // remove the dependency on project manager, we need to
                // apply Publisher/Subscriber pattern. We're getting ready -
                // all events of SPVcProjectManager already are marked with 
                // [PVcEventPublisher()]. See PVcProjectManagerPackage.cs.
                eventPublisher.SubscribePVcScreenManagerEvent<ScreenEventArgs>(
                    PVcScreenManagerEventType.ScreenNameChanged,
                    OnScreenNameChanged);
                eventPublisher.SubscribePVcScreenManagerEvent<ScreenEventArgs>(
                    PVcScreenManagerEventType.ScreenNumberChanged,
                    OnScreenNumberChanged);
            }

            // Hook up events for VS document selection events.
            IVsMonitorSelection selectMonitor = Package.GetGlobalService(
                typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
            if (selectMonitor != null)
            {
                // Makes this control receive OnElementValueChanged for window and document frame
                // switches. That is where the deferred language-text refresh runs.
                selectMonitor.AdviseSelectionEvents(this, out m_SelectionEventsCookie);
            }

            // Hook up language switch events
            IPVcEventPublisher languagePublisher = Package.GetGlobalService(
                typeof(SPVcBridgeServices)) as IPVcEventPublisher;
            if (languagePublisher != null)
            {
                languagePublisher.SubscribePVcLocaleManagerEvent<EventArgs>(
                    PVcLocaleManagerEventType.AppLanguageTextChanged,
                    OnAppLanguageTextChanged);
                languagePublisher.SubscribePVcLocaleManagerEvent<EventArgs>(
                    PVcLocaleManagerEventType.AppLanguageChanged,
                    OnAppLanguageChanged);
            }

            // Get default zoom level setting from application info.
            IPVcPrjOrgService prjOrgService = Package.GetGlobalService(
                typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (prjOrgService != null)
            {
                ApplicationInfo currentAppInfo;
                prjOrgService.GetCurrentApplicationInfo(out currentAppInfo);
                // Overrides the field default of 1 with the platform's starting zoom level, so the
                // editor opens at the platform's preferred zoom.
                m_CurrentZoomLevel = currentAppInfo.PlatformInfo.InitialZoom;
            }

            // Each editor creates its own pens, which are disposed in Delete. They
            // are only valid between an editor's construction and its Delete.
            BorderPen = new Pen(Color.Crimson, 4F);
            BorderPen.DashStyle = DashStyle.Solid;
            BorderPenBanner = new Pen(Color.Gray, 4F);
            BorderPenBanner.DashStyle = DashStyle.Solid;
        }
        #endregion
            
        #region General IPVcScreenEditor Interface Methods
        // This method is called when an object of ScreenEditor is created.
        // This can happen in a following case.
        // When an editor is opend in an existing project in the OnDocumentOpend method
        // of Microsoft.VisualStudio.Shell.Interop.IVsShellPropertyEvents.
        // You should not consider when this method is called.
        // Call SetScreenXXX and GetSelectedElementType methods after this method.
        // note: These conditions are too strict. I just want to say, we have no
        // way to know when Package window is open before IPVcScreenEditor object
        // creation is done. As part of IPVcScreenEditor object creation process,
        // we set up data from global PVcDS object that's in current project's
        // hierarchy. WindowPackage has mechanism to match window with current
        // hierarchy and open the window corresponding to the hierarchy.
        // Therefore we need this mechanism to make sure window, editor, serlected
        // top-level element, etc. are matched with the current hierarchy.
        public bool InitializeScreens()
        {
            // The startup screen number is read from the screen manager.
            int NewScreenNumber = 0;

            // Returns false without touching the view if the screen manager service or the startup
            // screen number is unavailable. CurrentScreen then stays null.
            IPVcScreenManager screenManager = Package.GetGlobalService(
                typeof(SPVcBridgeServices)) as IPVcScreenManager;

            if (screenManager == null)
            {
                return false;
            }

            bool result = false;
            result = screenManager.GetStartupScreen(out NewScreenNumber);
            if (result == false)
            {
                return false;
            }

            result = ShowScreen(NewScreenNumber);
            return result;
        }

        /// <summary>
        /// Tears down in reverse of the constructor: event subscriptions, selection cookie, child
        /// screens, pens, then removal from the clipboard viewer chain. The chain removal is
        /// needed, or clipboard messages keep being routed to this destroyed window.
        /// </summary>
        public bool Delete()
        {
            IPVcEventPublisher eventPublisher = Package.GetGlobalService(typeof(SPVcBridgeServices))
                as IPVcEventPublisher;
            if (eventPublisher != null)
            {
                // Unsubscribe PVcScreenManagerEvents.
                eventPublisher.UnsubscribePVcScreenManagerEvent<ScreenEventArgs>(
                    PVcScreenManagerEventType.ScreenNameChanged,
                    OnScreenNameChanged);
                eventPublisher.UnsubscribePVcScreenManagerEvent<ScreenEventArgs>(
                    PVcScreenManagerEventType.ScreenNumberChanged,
                    OnScreenNumberChanged);
            }

            // Unhook from VS document selection events
            IVsMonitorSelection uiShell = Package.GetGlobalService(
                typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
            if (uiShell != null)
            {
                uiShell.UnadviseSelectionEvents(m_SelectionEventsCookie);
            }

            // Unsubscribe PVcLocaleManagerEvent
            IPVcEventPublisher localePublisher = Package.GetGlobalService(
                typeof(SPVcBridgeServices)) as IPVcEventPublisher;
            if (localePublisher != null)
            {
                localePublisher.UnsubscribePVcLocaleManagerEvent<EventArgs>(
                    PVcLocaleManagerEventType.AppLanguageTextChanged,
                    OnAppLanguageTextChanged);
                localePublisher.UnsubscribePVcLocaleManagerEvent<EventArgs>(
                    PVcLocaleManagerEventType.AppLanguageChanged,
                    OnAppLanguageChanged);
            }

            // Remove controls.
            foreach (Control control in this.Controls)
            {
                // Only ScreenDevice children own project-side resources to release; other controls
                // are just cleared.
                if (control is ScreenDevice)
                {
                    ((ScreenDevice)control).Delete();
                }
            }
            this.Controls.Clear();

            // Dispose Pens...
            BorderPen.Dispose();
            BorderPenBanner.Dispose();

            // remove current viewer from Chain of Clipboard Viewers
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                ChangeClipboardChain(this.Handle, nextClipboardViewer);

            return true;
        }
        #endregion

        #region Edit Menu Methods
        /// <summary>
        /// Builds one clipboard entry per selected panel device, recording its id, device type,
        /// absolute position, z index and size. Any exception or a refusal by the panel device
        /// service leaves bRet false. That empties the in-process DeviceClipboard, so a failed copy
        /// never leaves a partial selection to paste.
        /// </summary>
        public bool DoCopy()
        {
            bool bRet = false;

            try
            {
                List<DeviceClipboardData> deviceClipboardDataList = new List<DeviceClipboardData>();
                foreach (PanelDevice panelDevice in CurrentScreen.SelectedPanelDeviceList)
                {
                    DeviceClipboardData deviceClipboardData = new DeviceClipboardData();

                    Device copiedDevice = new Device();

                    copiedDevice.Id = panelDevice.MetaObject.Id;
                    Type type = panelDevice.MetaObject.GetType();
                    // Maps the meta object's runtime type back to its registered device type. This
                    // needs every selectable panel device type to be registered with
                    // DeviceManager.
                    copiedDevice.DeviceType = DeviceManager.FindPanelDeviceInfoByDesignTimeType(type).DeviceType;
                    deviceClipboardData.copiedDevice = copiedDevice;

                    deviceClipboardData.copiedDevicePos = new Point(panelDevice.MetaObject.AbsX, 
                                                                    panelDevice.MetaObject.AbsY);
                    // The child index is the z order within the screen (0 is the front), kept so
                    // paste can restore stacking.
                    deviceClipboardData.copiedDeviceZIndex = CurrentScreen.Controls.GetChildIndex(panelDevice);
                    deviceClipboardData.copiedDeviceWidth = panelDevice.AbsWidth;
                    deviceClipboardData.copiedDeviceHeight = panelDevice.AbsHeight;

                    deviceClipboardDataList.Add(deviceClipboardData);
                }

                IPVcPanelDevices panelDevices = Package.GetGlobalService(
                    typeof(SPVcBridgeServices)) as IPVcPanelDevices;
                if (panelDevices != null)
                {
                    // The service may rewrite the list by ref, so the in-process copy, the Windows
                    // clipboard and the blob are all built from the list it returns.
                    bRet = panelDevices.CopyPanelDevices(CurrentScreen.m_ScreenMetaObject.Id, ref deviceClipboardDataList);
                    if (bRet)
                    {
                        // The data goes to three places: the in-process DeviceClipboard, the
                        // Windows clipboard in the custom screen format, and the screen's blob
                        // list that ValidatePaste later checks against.
                        DeviceClipboard.Copy(deviceClipboardDataList);

                        // also store to Windows clipboard for use in sample project
                        CopyToClipboard(deviceClipboardDataList);

                        // Update the blob data with the latest copied devices
                        CurrentScreen.CreateClipboardBlob();
                    }
                }
            }
            catch (Exception)
            {

            }
            if (!bRet)
            {
                DeviceClipboard.Reset();
            }

            return bRet;
        }

        /// <summary>
        /// Store DeviceClipboardData as Windows clipboard format
        /// </summary>
        /// <param name="deviceClipboardDataList"></param>
        private void CopyToClipboard(List<DeviceClipboardData> deviceClipboardDataList)
        {
            // The list is stored under the custom screen format without auto-conversion. Passing
            // true to SetDataObject keeps the data on the clipboard after this process exits.
            IDataObject dat = new DataObject();
            dat.SetData(PVcClipBoardFormats.PVC_CBF_SCREEN_FORMAT, false, deviceClipboardDataList);
            Clipboard.SetDataObject(dat, true);
        }

        /// <summary>
        /// Yields null when the clipboard holds nothing in the screen format, or when the stored
        /// object is not a List&lt;DeviceClipboardData&gt;. DoPaste treats both cases as nothing to
        /// paste.
        /// </summary>
        private void GetFromClipboard(out List<DeviceClipboardData> deviceClipboardDataList)
        {
            deviceClipboardDataList = null;
            IDataObject dat = Clipboard.GetDataObject();
            // retrieve custom format for studio screens
            if (dat.GetDataPresent(PVcClipBoardFormats.PVC_CBF_SCREEN_FORMAT))
            {
                deviceClipboardDataList = dat.GetData(PVcClipBoardFormats.PVC_CBF_SCREEN_FORMAT) as List<DeviceClipboardData>;
            }            
        }

        /// <summary>
        /// Windows message OnDrawClipboard is triggered
        /// </summary>
        private void OnClipboardDataChanged()
        {
            // Runs for every clipboard change in the system, including this editor's own copies.
            // Whenever the new content is in the screen format, every screen's cached blob list is
            // emptied. ValidatePaste then accepts the next paste without matching.
            IDataObject dat = Clipboard.GetDataObject();
            string format = PVcClipBoardFormats.PVC_CBF_SCREEN_FORMAT;
            // the contents of clipboard data in current screen device is no longer valid, clear it
            if (dat.GetDataPresent(format))
            {
                foreach (var control in this.Controls)
                {
                    if (control is ScreenDevice)
                    {
                        // cached data is now stale, flush new copy will come in on next paste
                        ((ScreenDevice)control).ClipboardBlobList.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Paste pipeline: read the Windows clipboard, let the panel device service accept the
        /// list, check it against the current screen's blob, then add the devices to the screen. A
        /// failure at any step, or an exception, resets DeviceClipboard and returns false.
        /// </summary>
        public bool DoPaste(bool bPasteFromContextMenu)
        {
            bool bRet = false;

            try
            {
                List<DeviceClipboardData> deviceClipboardDataList;

                GetFromClipboard(out deviceClipboardDataList);
                
                // A null or empty list returns before the reset below, so DeviceClipboard is left
                // as it was.
                if (deviceClipboardDataList == null)
                {
                    return bRet;
                }

                if (deviceClipboardDataList.Count == 0)
                {
                    return bRet;
                }
                IPVcPanelDevices panelDevices = Package.GetGlobalService(
                typeof(SPVcBridgeServices)) as IPVcPanelDevices;
                if (panelDevices != null)
                {
                    // As in DoCopy, the service may replace the list through ref. Validation and
                    // insertion use the returned list.
                    bRet = panelDevices.PastePanelDevices(CurrentScreen.m_ScreenMetaObject.Id, ref deviceClipboardDataList);
                    if (bRet)
                    {
                        // Validate copied screen devices
                        bRet = ValidatePaste(deviceClipboardDataList);
                        if (bRet)
                        {
                            // bPasteFromContextMenu is passed through to ScreenDevice, which
                            // decides placement from it.
                            CurrentScreen.PastePanelDevices(deviceClipboardDataList, bPasteFromContextMenu);
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            if (!bRet)
            {
                DeviceClipboard.Reset();
            }

            return bRet;
        }

        public void DoSelectAll()
        {
            CurrentScreen.SelectAllPanelDevices();
        }

        /// <summary>
        /// Paste needs special checking to prevent pasting unrelated copied devices, or mixing devices
        /// from different screens.
        /// </summary>
        /// <param name="deviceClipboardDataList"></param>
        /// <returns></returns>
        public bool ValidatePaste(List<DeviceClipboardData> deviceClipboardDataList)
        {
            bool bValid = true;

            // clipboard is global, potentially could have screen data copied from other instance of VS
            // If there is no meta data for previous copied devices, just accept all data
            if (CurrentScreen.ClipboardBlobList.Count == 0)
            {
                return true;
            }

            // check that we got the correct number of devices, should match the number copied
            // previously from the same screen (source->dest must be the same)
            if (deviceClipboardDataList.Count != CurrentScreen.ClipboardBlobList.Count)
            {
                bValid = false;
            }

            // we require all devices match from source copy to destination paste,
            // reject any new ones from other screens or altered data
            if (bValid)
            {
                foreach (DeviceClipboardData data in deviceClipboardDataList)
                {
                    var matches = from element
                                  in CurrentScreen.ClipboardBlobList
                                  where element.m_clipboardDevice.Id == data.copiedDevice.Id
                                  select element;

                    // A count of 0 means a device from elsewhere. A count of 2 or more means
                    // duplicate ids in the blob, which also makes the match ambiguous.
                    if (matches.Count() != 1)
                    {
                        bValid = false;
                        break;
                    }
                }
            }

            return bValid;
        }

        /// <summary>
        /// Deletes only after DoCopy succeeds, so a failed copy never loses the selected devices.
        /// </summary>
        public void DoCut()
        {
            bool bRet = false;
            // method will populate DeviceClipboard static class with data
            // it will also copy the data to Windows clipboard
            bRet = DoCopy();

            if (bRet)
            {
                // The true argument is the same one DoDelete passes. It is left for ScreenDevice
                // to interpret.
                CurrentScreen.DeleteSelectedPanelDevices(true);
            }
        }

        public void DoDelete()
        {
            CurrentScreen.DeleteSelectedPanelDevices(true);
        }
        #endregion

        #region Undo/Redo Edit Methods
        public void DoUndo()
        {
            // Undoes and redoes one command per call. CanUndo and CanRedo report whether the
            // stacks have anything left.
            CurrentScreen.Undo(1);
        }
        #endregion

        #region CanXXX Methods
        public bool CanCopy()
        {
            if (GetSelectedPanelDeviceCount() <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks only for the format's presence on the Windows clipboard, not its content. DoPaste
        /// can still return false when the data fails to cast or fails validation.
        /// </summary>
        public bool CanPaste()
        {
            IDataObject dat = Clipboard.GetDataObject();
            if (dat.GetDataPresent(PVcClipBoardFormats.PVC_CBF_SCREEN_FORMAT))
            {
                return true;
            }
            return false;
        }
        public bool CanCut()
        {
            return CanCopy();           
        }
        #endregion

        #region WndProc
        /// <summary>
        /// This method will receive all the window messages for this window (form)
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            // The clipboard viewer chain is a linked list of windows that each forward messages to
            // the next. If this window stops forwarding, every viewer after it misses clipboard
            // notifications.
            switch (m.Msg)
            {
			    // The WM_DRAWCLIPBOARD message is sent to the first window in the clipboard viewer chain when the content of 
				// the clipboard changes. This enables a clipboard viewer window to display the new content of the clipboard. 
                case WM_DRAWCLIPBOARD:
                    // The local cache is refreshed before forwarding, so this editor's blob lists
                    // are already cleared when the next viewer reacts.
                    OnClipboardDataChanged();

                    //pass the message to the next control in the chain
                    SendMessage(nextClipboardViewer, m.Msg, m.WParam, m.LParam);
                    break;

                // notifies clipboard viewer applications that a window is being removed from 
                // the chain of clipboard viewers. 
                case WM_CHANGECBCHAIN:
                    // If the leaving window is our successor, we link to its successor and drop
                    // the message, because nobody after it needs it. Otherwise the message passes
                    // down the chain untouched.
                    if (m.WParam == nextClipboardViewer)
                        nextClipboardViewer = m.LParam;
                    else
                        SendMessage(nextClipboardViewer, m.Msg, m.WParam, m.LParam);
                    break;

                default:
                    // Everything other than the two clipboard messages goes through normal control
                    // processing.
                    base.WndProc(ref m);
                    break;
            }
        }
        #endregion



        #region IPVcScreenEditor Interface Methods
        public void DoRedo()
        {
            CurrentScreen.Redo(1);
        }

        public bool CanDelete()
        {
            return CanCopy();
        }

        public bool CanUndo()
        {
            if (CurrentScreen.m_UndoCommands.Count <= 0)
            {
                return false;
            }
            return true;
        }

        public bool CanRedo()
        {
            if (CurrentScreen.m_RedoCommands.Count <= 0)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Zoom Methods
        /// <summary>
        /// After a zoom step, the current screen's panel snapshots are redrawn right away. The new
        /// zoom factor is recorded against the screen's id, so ShowScreen later knows this screen's
        /// snapshots already match this zoom. The banner frame behind 1001 and 1002 is refreshed
        /// too, and the editor is invalidated so OnPaint redraws the corner marks at the new
        /// bounds.
        /// </summary>
        public void ZoomIn()
        {
            CurrentZoomLevel++;

            CurrentScreen.Refresh();
			
			// always remember to update screen device snapshots
			CurrentScreen.UpdateSnapshots();
            // Indexer assignment adds or overwrites the entry. The banner and diagnostic screens,
            // which ShowScreen never adds, get their entry here.
            storeUpdateSnopshot[CurrentScreen.m_ScreenMetaObject.Id] = CurrentScreen.ZoomFactor;


            // need to refresh banner device when zooming occurs
            if((CurrentScreen.m_ScreenMetaObject.ScreenNum == DIAGNOSTIC_SCREEN_NUM)
                || (CurrentScreen.m_ScreenMetaObject.ScreenNum == BANNER_SCREEN_NUM))
            {
                // Assumes the banner frame exists, which ShowScreen ensures whenever a 1001 or
                // 1002 screen has been shown.
                FindBannerFrame().Refresh();
            }

			// refresh our borders
            this.Invalidate();
        }
        
        public void ZoomOut()
        {
            CurrentZoomLevel--;
            CurrentScreen.Refresh();

            // always remember to update screen device snapshots
            CurrentScreen.UpdateSnapshots();
            storeUpdateSnopshot[CurrentScreen.m_ScreenMetaObject.Id] = CurrentScreen.ZoomFactor;

            // need to refresh banner device when zooming occurs
            if ((CurrentScreen.m_ScreenMetaObject.ScreenNum == DIAGNOSTIC_SCREEN_NUM)
                || (CurrentScreen.m_ScreenMetaObject.ScreenNum == BANNER_SCREEN_NUM))
            {
                FindBannerFrame().Refresh();
            }

            // refresh our borders
            this.Invalidate();
        }
        
        /// <summary>
        /// With MAX_ZOOM_LEVEL 3 and MIN_ZOOM_LEVEL 0, zoom-in is enabled at levels 0 to 2 and
        /// zoom-out at levels 1 to 3.
        /// </summary>
        public bool CanZoomIn()
        {
            if (CurrentZoomLevel >= MAX_ZOOM_LEVEL)
            {
                return false;
            }
            else
            {
                return true;
            }

        }

        public bool CanZoomOut()
        {
            if (CurrentZoomLevel <= MIN_ZOOM_LEVEL)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        #endregion

        #region View Menu Methods
        public void ToggleGrid()
        {
            m_bDrawGrid = !m_bDrawGrid;
            // Only the current screen is invalidated. Other screens pick up the grid flag when
            // they are next painted.
            CurrentScreen.Invalidate();
        }

        // This is used to prevent the error when the screen device is not created yet.
        private delegate void EnableWindowDelegate(bool bEnable);
        /// <summary>
        /// May be called from a worker thread. BeginInvoke posts the call to the UI thread without
        /// waiting, so Enabled may not have changed yet when this returns.
        /// </summary>
        public void EnableWindow(bool bEnable)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EnableWindowDelegate(EnableWindow), new object[] { bEnable });
            }
            else
            {
                this.Enabled = bEnable;
            }
        }
        #endregion
        #region Event Handlers
        // Handles PVcScreenManagerEvent.ScreenNameChanged event.
        private void OnScreenNameChanged(object sender, ScreenEventArgs args) 
        {
            // Name and number change events arrive for every screen in the project. Only the one
            // for the screen on display changes the caption, in the form "number - name".
            if (args.Id == CurrentScreen.m_ScreenMetaObject.Id)
            {
                string title = args.Number.ToString() + " - " + args.Name;
                UpdateWindowTitle(title);
            }
        }

        // Handles PVcScreenManagerEvent.ScreenNumberChanged event.
        private void OnScreenNumberChanged(object sender, ScreenEventArgs args) 
        {
            if (args.Id == CurrentScreen.m_ScreenMetaObject.Id)
            {
                string title = args.Number.ToString() + " - " + args.Name;
                UpdateWindowTitle(title);
            }
        }

        // AppLanguageTextChanged event is fires whenever user changes language text
        // in PVC UI. We flag it here and refresh screens and panel devices later.
        // See OnElementValueChanged.
        private void OnAppLanguageTextChanged(object sender, EventArgs args)
        {
            // Only sets a flag. The refresh waits until an editor frame is next activated, in
            // OnElementValueChanged, so repeated text edits cause only one refresh.
            m_AppLanguageTextChanged = true;
        }

        // AppLanguageChanged event is fires whenever user changes application language.
        // Refresh screens and panel devices with the newly selected language.
        private void OnAppLanguageChanged(object sender, EventArgs args)
        {
            // A change of language refreshes everything at once, unlike the deferred text-change
            // path.
            InvalidateScreen();
        }
        #endregion

        #region Painting Methods
        /// <summary>
        /// Render the screen
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Draws an L-shaped mark at each corner of the screen's bounds, in crimson for normal
            // screens. For 1001 and 1002 screens the mark is gray and sits around the banner frame
            // instead.
            base.OnPaint(e);
            
            if(CurrentScreen == null)
            {
                return;
            }

            ScreenDevice bannerFrameDevice = null;
            Pen PenToUse;

            // Draw the screen border and frame for Banner and Diagnostics
            if (( CurrentScreen.m_ScreenMetaObject.ScreenNum == DIAGNOSTIC_SCREEN_NUM)
               || (CurrentScreen.m_ScreenMetaObject.ScreenNum == BANNER_SCREEN_NUM))
                {
                    PenToUse = BorderPenBanner;
                    bannerFrameDevice = FindBannerFrame();
                }
            else
                {
                    PenToUse = BorderPen;
                    // For ordinary screens the marks frame the screen control itself.
                    bannerFrameDevice = CurrentScreen;
                }

             // If the banner frame has not been created yet, nothing is drawn.
             if (bannerFrameDevice == null)
                {
                    return;
                }
	
                // Example: bounds (10, 20, 800, 600) give right 810 and bottom 620. The top-left
                // mark is then a line from (10,20) to (10,40) and one from (8,20) to (30,20), 20
                // px each, plus the overlap.
                int left = bannerFrameDevice.Bounds.X;
                int top = bannerFrameDevice.Bounds.Y;
                int right = left + bannerFrameDevice.Bounds.Width; 
                int bottom = top + bannerFrameDevice.Bounds.Height;

                // length of lines that make border
                int border = 20;

                Point StartPoint = new Point(left, top);
                Point EndPoint   = new Point(left, top + border);
                e.Graphics.DrawLine(PenToUse, StartPoint, EndPoint);

                // The horizontal strokes reach 2 px beyond the corner. With a 4 px pen this fills
                // the notch where the two strokes of a corner meet.
                StartPoint.X = left - 2;
                StartPoint.Y = top;
                EndPoint.X   = left + border;
                EndPoint.Y   = top;
                e.Graphics.DrawLine(PenToUse, StartPoint, EndPoint);

                StartPoint.X = right;
                StartPoint.Y = top;
                EndPoint.X   = right - border;
                EndPoint.Y   = top;
                e.Graphics.DrawLine(PenToUse, StartPoint, EndPoint);

                StartPoint.X = right;
                StartPoint.Y = top - 2;
                EndPoint.X   = right;
                EndPoint.Y   = top + border;
                e.Graphics.DrawLine(PenToUse, StartPoint, EndPoint);

                StartPoint.X = right;
                StartPoint.Y = bottom;
                EndPoint.X   = right;
                EndPoint.Y   = bottom - border;
                e.Graphics.DrawLine(PenToUse, StartPoint, EndPoint);

                StartPoint.X = right + 2;
                StartPoint.Y = bottom;
                EndPoint.X   = right - border;
                EndPoint.Y   = bottom;
                e.Graphics.DrawLine(PenToUse, StartPoint, EndPoint);

                StartPoint.X = left;
                StartPoint.Y = bottom;
                EndPoint.X   = left;
                EndPoint.Y   = bottom - border;
                e.Graphics.DrawLine(PenToUse, StartPoint, EndPoint);

                StartPoint.X = left - 2;
                StartPoint.Y = bottom;
                EndPoint.X   = left + border;
                EndPoint.Y   = bottom;
                e.Graphics.DrawLine(PenToUse, StartPoint, EndPoint);
        }
        #endregion
        #region ShowScreen Method
        // This method is used to show screen by showScreenNum. We can create, update, and delete a screen.

        /// <summary>
        /// Requests the ProjectManager to show a screen, by the screen number.
        /// If the screen does not exist, we will create one.
        /// </summary>
        /// <param name="showScreenNum">Screen Number to show</param>
        /// <returns>True if successful, else False</returns>
        public bool ShowScreen(int showScreenNum)
        {
            // Flow: tell the screen manager the new current number, resolve the number to a screen
            // id, then reuse the matching child control or create one. Then hide all the others,
            // refresh stale data and make the screen current, visible and focused.
            bool bRet = false;
            bool screenDeviceFound = false;
            string szScreenName = string.Empty;
            int screenId = 0;

            ScreenDevice showScreenDevice = null;
            ScreenDevice bannerFrameDevice = null;

            // Workaround to fix flickering issue whenever swtiching between screens
            SuspendLayout();
            try
            {
                // Get A Reference To ScreenManager.
                IPVcScreenManager screenManager = Package.GetGlobalService(
                    typeof(SPVcBridgeServices)) as IPVcScreenManager;
                if (screenManager == null)
                {
                    return false;
                }

                // Set the current screen. Save the previous screen.
                bRet = screenManager.SetCurrentScreenNumber(showScreenNum);
                // The manager is told first. If it rejects the number, the view stays on the
                // previous screen.
                if (!bRet)
                {
                    return false;
                }

                // Get all the screens.
                List<Device> listScreens = null;
                bRet = screenManager.GetScreens(out listScreens);
                if (!bRet)
                {
                    return false;
                }

                // Resolves the number to an id. The last screen with a matching number wins. If
                // none matches, screenId stays 0 and a new device is created for id 0.
                foreach (Device device in listScreens)
                {
                    szScreenName = string.Empty;
                    int ScreenNum = 0;
                    screenManager.GetScreen(device.Id, out szScreenName, out ScreenNum);

                    // Set the screenId according to screen Number.
                    if (showScreenNum == ScreenNum)
                    {
                        screenId = device.Id;
                    }
                }

                // Visible the current Screen Device Control - the unselected screen device should be
                // not displayed any more.
                if (m_CurrentScreen != null)
                {
                    // Deselecting before switching keeps the property browser from showing devices
                    // on a screen that is about to be hidden.
                    m_CurrentScreen.DeselectAllPanelDevices();
                }


                // Find a requested screen device control.
                foreach (Control control in this.Controls)
                {
                    if (control is ScreenDevice)
                    {
                        ScreenDevice screenDevice = (ScreenDevice)control;
                        if (screenDevice.m_ScreenMetaObject.Id == screenId)
                        {
                            m_CurrentScreen = screenDevice;
                            showScreenDevice = screenDevice;
                            screenDeviceFound = true;

                            // we need to maintain a collection of the devices and zoom status - if this has changed,
                            // we need to update the snapshot of all the panel devices
                            if ((this.storeUpdateSnopshot != null) &&
                                storeUpdateSnopshot.ContainsKey(screenId) &&
                                (showScreenDevice.ZoomFactor != storeUpdateSnopshot[screenId]))
                            {
                                showScreenDevice.m_UpdateSnapshots = true;
                                storeUpdateSnopshot[screenId] = showScreenDevice.ZoomFactor;
                            }

                        }
                        else
                        {
                            // Every other screen is hidden, the banner frame included. The banner
                            // frame is shown again below only for 1001 and 1002.
                            screenDevice.Visible = false;
                        }
                    }
                }

                if (!screenDeviceFound)       // If nothing is found in the ScreenDeviceMetaObject Collection, create a new one.
                {
                    // Reserved numbers get their own device type. Every other number becomes a
                    // plain ScreenDevice.
                    if (showScreenNum == DIAGNOSTIC_SCREEN_NUM)
                    {
                        showScreenDevice = new DiagnosticsDevice(m_serviceProvider, this);
                    }
                    else if (showScreenNum == BANNER_SCREEN_NUM)
                    {
                        showScreenDevice = new AlarmBannerDevice(m_serviceProvider, this);
                    }
                    else   // Generic screen (1-999)
                    {
                        showScreenDevice = new ScreenDevice(m_serviceProvider, this);

                        // we need to maintain a collection of the devices and zoom status - if this has changed,
                        // we need to update the snapshot of all the panel devices
                        storeUpdateSnopshot.Add(screenId, showScreenDevice.ZoomFactor);
                    }

                    // On failure the new control is never added, and the user sees the error box.
                    if (!showScreenDevice.Create(screenId))
                    {
                        MessageBox.Show(PVcPanelDeviceLibStrRes.FailedCreateScreenMessage,
                                         PVcPanelDeviceLibStrRes.Error,
                                         MessageBoxButtons.OK,
                                         MessageBoxIcon.Error);
                        return false;
                    }
                    this.Controls.Add(showScreenDevice);
                }

                // Reset current screen to the one being created
                m_CurrentScreen = showScreenDevice;


                // These flags are set by the language-invalidation methods for screens that were
                // not current at the time. The refresh is deferred until a screen is shown.
                if (showScreenDevice.MetaObjectDirty == true)
                {
                    showScreenDevice.RefreshScreenMetaObject();
                }
                if(showScreenDevice.m_UpdateSnapshots == true)
                {
                    // Redraws snapshots marked stale by a zoom change or by a language change.
                    showScreenDevice.UpdateSnapshots();
                }

                // Show the screen - adding control will not show it first time
                showScreenDevice.Visible = true;

                // refresh display
                showScreenDevice.Refresh();

                // need to manage the banner frame device / diagnostic frame device separately
                // banner and diagnostic screens always bring to front with banner/diag frame
                if ((showScreenNum == DIAGNOSTIC_SCREEN_NUM)
                    || (showScreenNum == BANNER_SCREEN_NUM))
                {
                    // Find the banner frame device control.
                    bannerFrameDevice = FindBannerFrame();
                    {
                        // if banner frame wasn't found... create it first
                        if (bannerFrameDevice == null)
                        {
                            // Created on the first visit to a 1001 or 1002 screen and reused
                            // afterwards, because FindBannerFrame finds it by screen number 1000.
                            CreateBannerFrame(out bannerFrameDevice);
                        }

                        // if it wasn't null to begin and still isn't, or if we just created it, go ahead
                        // and sort z ordering and show it
                        if (bannerFrameDevice != null)
                        {
                            // Show the screen
                            bannerFrameDevice.Visible = true;

                            // refresh display
                            bannerFrameDevice.Refresh();

                            // bring it to front
                            showScreenDevice.BringToFront();
                        }
                    }
                }

                // Switch panel focus to the current active screen - Using Focus()
                // will not bring screen to front - allow user to set manually
                // using Index list.
                showScreenDevice.Focus();

                // Refresh the properties and toolbox->panel device list.
                showScreenDevice.TrackSelection();

                // update window title because we only update it when screen number, name changes are
                // all published by the packages
                UpdateWindowTitle(showScreenDevice.m_ScreenMetaObject.DisplayName);

                // Refresh our screen editor boundaries with invalidation
                this.Invalidate();
            }
            catch (Exception e)
            {
                // Errors are only traced. ShowScreen then returns whatever bRet held when the
                // exception was thrown.
                Trace.WriteLine("ShowScreen Method: " + e.Message);
                Trace.WriteLine(e.StackTrace);
            }
            finally
            {
                // Pairs with the SuspendLayout above, so that hiding the old screen and showing the
                // new one happens in one layout pass.
                this.ResumeLayout();
            }

            return bRet;

        }		
		#endregion

        #region SetScreenXXX Methods
        /// <summary>
        /// Sets the name of the screen.
        /// </summary>
        /// <param name="screenNum">The number (ID) of the screen to change</param>
        /// <param name="screenName">The new screen name</param>
        /// <returns></returns>
        public bool SetScreenName(int screenNum, string screenName)
        {
            // A screen that is loaded is renamed directly on its meta object. A screen that is not
            // loaded is renamed through the screen manager, where the name is cut to 50 characters
            // and the change is recorded on the current screen's undo stack.
            bool bRet = true;
            bool bFind = false;

            foreach (Control control in this.Controls)
            {
                // First try to see if the screen is currently loaded in PVc Studio (opened and ready to edit).
                if (control is ScreenDevice || control is AlarmBannerDevice || control is DiagnosticsDevice)
                {
                    ScreenDevice device = (ScreenDevice)control;

                    if (device.m_ScreenMetaObject.ScreenNum == screenNum)
                    {
                        device.m_ScreenMetaObject.Name = screenName;
                        bFind = true;
                        break;
                    }
                }
            }

            // If the screen was not loaded into PVC Studio, then ask project manager to apply the name change
            if (!bFind)
            {
                IPVcScreenManager screenManager = Package.GetGlobalService(
                    typeof(SPVcBridgeServices)) as IPVcScreenManager;

                if (screenManager != null)
                {
                    int iScreenNum = 0;
                    string szOldScreenName = string.Empty;
                    // The return value is not checked. If the number is unknown, iScreenNum stays
                    // 0 and the old name stays empty.
                    screenManager.GetScreenByNumber(screenNum, out iScreenNum, out szOldScreenName);

                    // check the length of the input, truncate it if it's too long
                    if (screenName.Length > MAX_SCREEN_NAME_LENGTH)
                    {
                        string message = string.Format(
                             PVcPanelDeviceLibStrRes.TextLengthExceedAndTruncate,
                             PVcPanelDeviceLibStrRes.Name,
                             MAX_SCREEN_NAME_LENGTH);

                        // Example: a 60-character name keeps its first 50 characters. A warning
                        // box names the limit.
                        screenName = screenName.Substring(0, MAX_SCREEN_NAME_LENGTH);

                        MessageBox.Show(
                            message,
                            PVcPanelDeviceLibStrRes.Warning,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning
                        );
                    }
                    // The undo entry is added only after the manager accepts the change, so undo
                    // never restores a name that was never applied.
                    bRet = screenManager.SetScreenProperty(iScreenNum, "Name", screenName, typeof(ScreenMetaObject));

                    if (bRet)
                    {
                        // Save change name to undo stack.
                        CurrentScreen.InsertScreenPropertyChangedCommandToUndoStack("Name", screenName, szOldScreenName,
                                                                                     CurrentScreen);
                    }
                }
            }

            return bRet;
        }
        #endregion

        /// <summary>
        /// Responsible for creating the Banner Frame - a collection of a devices that includes logo, banner, 
        /// and alarm severity frame devices.  screenDevice is only created here since it's not part of the
        /// visible controls in the scrrens editor view (except is back to front by one layer).
        /// </summary>
        /// <param name="bannerFrameDevice"> returned ScreenDevice </param>
        private void CreateBannerFrame(out ScreenDevice bannerFrameDevice)
        {
            // Create a device by it's name
            bannerFrameDevice = new ScreenDevice(m_serviceProvider, this);

            // double member as architecture currently requires this. we can use m_ScreenMetaObject now.
            bannerFrameDevice.m_ScreenMetaObject = new ScreenMetaObject(bannerFrameDevice);

            // this is absolutely critical to tell system you are a banner device or very bad things can happen,
            // MetaObject ID (as registered with project manager) also needs to be set, but can't be set here because
            // it may significantly increase our projct load time.

            if (bannerFrameDevice.m_ScreenMetaObject != null)
            {
                // If the project service is absent, the size stays 0x0 and the frame is 2x2.
                Size screenSize;
                screenSize = new Size();
                IPVcPrjOrgService prjOrgService = Package.GetGlobalService(
                    typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
                if (prjOrgService != null)
                {
                    ApplicationInfo currentAppInfo;
                    prjOrgService.GetCurrentApplicationInfo(out currentAppInfo);
                    screenSize.Width = currentAppInfo.MonitorWidth;
                    screenSize.Height = currentAppInfo.MonitorHeight;
                    bannerFrameDevice.m_ScreenMetaObject.AbsHeight = currentAppInfo.MonitorHeight;
                    bannerFrameDevice.m_ScreenMetaObject.AbsWidth = currentAppInfo.MonitorWidth;
                }

                // Set size, 2 for the 1 pixel border of the frame.
                bannerFrameDevice.Size = new System.Drawing.Size(screenSize.Width + 2, screenSize.Height + 2);

                // Set the screen number for the ScreenDevice.
                // The banner frame uses the reserved screen number 1000.
                bannerFrameDevice.m_ScreenMetaObject.ScreenNum = BANNER_FRAME_SCREEN_NUM;

                // Set backcolor property.
                // Set a default color as a winforms Color.
                bannerFrameDevice.BackColor = System.Drawing.Color.DarkBlue;

                // since screenDevice are both controls (Winforms) and metaobjects, we need to
                // update the MetaObject backcolor with the equivalent to the default one
                bannerFrameDevice.m_ScreenMetaObject.BackColor = JALROTIX.PVcCommonLibrary.Designtime.ColorPalette.TranslateColor(System.Drawing.Color.DarkBlue);

                // Add the screen deivce to the parent.
                this.Controls.Add(bannerFrameDevice);
            }
        }

        /// <summary>
        /// As we can't depend on existance of screens... we need to be able to search
        /// by attribute instead of position in the visible controls collection
        /// </summary>
        /// <returns></returns>
        private ScreenDevice FindBannerFrame()
        {
            // The search is by reserved number 1000 instead of position, because the order of
            // child controls changes as screens are added and brought to front.
            foreach (Control control in this.Controls)
            {
                if (control is ScreenDevice)
                {
                    ScreenDevice device = (ScreenDevice)control;

                    // should be our only user of 1000, nobody should use reserved other ones
                    if (device.m_ScreenMetaObject.ScreenNum == BANNER_FRAME_SCREEN_NUM)
                    {
                        return device;
                    }
                }
            }
                    // nowhere to be found... gone.
                    return null;
        }

        /// <summary>
        /// Retrieves the number of panel devices selected in the current screen
        /// </summary>
        /// <returns>Number of selected panel devices</returns>
        public int GetSelectedPanelDeviceCount()
        {
            // Both counts require a current screen. CanCopy, CanCut and CanDelete call them, so
            // those must not be queried before a screen is shown.
            return m_CurrentScreen.GetSelectedPanelDeviceCount();
        }

        /// <summary>
        /// Retrieves the number of panel devices in the current screen
        /// </summary>
        /// <returns>Number of panel devices</returns>
        public int GetPanelDeviceCount()
        {
            return m_CurrentScreen.GetPanelDeviceCount();
        }

        #region DeleteScreen Method
        // This method is used to delete a screen by its deleteScreenNum.

        /// <summary>
        /// Deletes the screen.
        /// </summary>
        /// <param name="deleteScreenNum">Screen number</param>
        public bool DeleteScreen(int deleteScreenNum)
        {
            // The screen manager deletes first. The local control is deleted and removed only
            // after that succeeds, so a refused delete leaves the view intact.
            bool bRet = false;
            try
            {
                string szName = string.Empty;
                // Get A Reference To ScreenManager.
                IPVcScreenManager screenManager = Package.GetGlobalService(
                    typeof(SPVcBridgeServices)) as IPVcScreenManager;
                if (screenManager == null)
                {
                    return false;
                }

                ScreenDevice screenDevice = null;

                // Get the given screen's name & Num.
                int currScreenNum = 0;
                // The screen number is resolved to the manager's id and name, which DeleteScreen
                // needs alongside the number.
                bRet = screenManager.GetScreenByNumber(deleteScreenNum, out currScreenNum, out szName);
                if (!bRet)
                {
                    return false;
                }
                // Delete it
                bRet = screenManager.DeleteScreen(currScreenNum, deleteScreenNum, szName);
                if (!bRet)
                {
                    return false;
                }

                // Find the deleted screen device control.
                foreach (Control control in this.Controls)
                {
                    if (control is ScreenDevice)
                    {
                        screenDevice = (ScreenDevice)control;
                        if ((screenDevice).m_ScreenMetaObject.ScreenNum == deleteScreenNum)
                        {
                            // If the device's own Delete fails, the control stays in Controls and
                            // bRet is false. Its zoom entry is still dropped, so the next
                            // ShowScreen treats it as not yet recorded.
                            bRet = screenDevice.Delete();
                            if (bRet)
                            {
                                this.Controls.Remove(screenDevice);
                            }

                            // we need to maintain a collection of the devices and zoom status - if this has changed,
                            // we need to update the snapshot of all the panel devices
                            storeUpdateSnopshot.Remove(screenDevice.m_ScreenMetaObject.Id);

                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("DeleteScreen Method: " + e.Message);
                Trace.WriteLine(e.StackTrace);
            }
            return bRet;
        }
        #endregion

        // This is required when application language is changed *externally*
        // in PVcProjectManager so that some language sensitive properties such
        // as "TagName" need to be refreshed.
        public void InvalidateScreenMetaObjects()
        {
            // Every screen is marked dirty, but only the current one is rebuilt now. ShowScreen
            // rebuilds the others when they are next shown.
            foreach (Control control in this.Controls)
            {
                if (control is ScreenDevice)
                {
                    ScreenDevice screen = (ScreenDevice)control;

                    // Invalidate screen meta object.
                    screen.MetaObjectDirty = true;

                    // Don't make the other screens in view update the meta object,
                    // that would be wasting CPU... only the currently selected
                    // one will be updated. If first thing user does is select a screen,
                    // our own method ShowScreen() will handle that.
                    if (screen == m_CurrentScreen)
                    {
                        IDeviceDataService dataService = screen;
                        screen.RefreshScreenMetaObject();
                        dataService.RefreshPropertyBrowser();
                    }
                }
            }
        }

        // This is required when application language is changed *externally*
        // in PVcProjectManager so that some language sensitive properties such
        // as "TagName" need to be refreshed.
        public void InvalidatePanelDeviceMetaObjects()
        {
            // Invalidation reaches every screen's panel devices. Only the current screen's
            // selected devices and property browser are redisplayed now.
            foreach (Control control in this.Controls)
            {
                if (control is ScreenDevice)
                {
                    ScreenDevice screen = (ScreenDevice)control;

                    // Invalidate panel device meta objects.
                    screen.InvalidatePanelDeviceMetaObjects();

                    if (screen == m_CurrentScreen)
                    {
                        // Now that application language has been changed, re-display these properties.
                        // Notes: We only need to refresh selected panel devices. Those unselected 
                        //        will be refreshed when they become selected later, in which case
                        //        SelectPanelDevice will be called.
                        IDeviceDataService dataService = screen;
                        dataService.RefreshSelectedPanelDevicesProperties();
                        dataService.RefreshPropertyBrowser();
                    }
                }
            }
        }

        // This is required when application language is changed *externally*
        // in PVcProjectManager so that some panel devices that displays text
        // snapshots in the screen area, such as Tagged or Function Button, will
        // display proerly in our screen area.
        public void InvalidatePanelDeviceSnapshots()
        {
            // Every screen is flagged, but only the current one redraws now. ShowScreen redraws
            // the others on demand.
            foreach (Control control in this.Controls)
            {
                if (control is ScreenDevice)
                {
                    ScreenDevice screen = (ScreenDevice)control;
                    // Don't make the other screens in view update the snapshot,
                    // that would be wasting CPU... only the currently selected
                    // one will be updated. If first thing user does is select a screen,
                    // our own method ShowScreen() will handle that.
                    screen.m_UpdateSnapshots = true;
                    if (screen == m_CurrentScreen)
                        screen.UpdateSnapshots();
                }
            }
        }

        public void UpdateWindowTitle(string title)
        {
            string caption = string.Empty;

            // The window frame comes from m_serviceProvider, not the global provider. The caption
            // is the localized prefix followed by the title, for example prefix + "3 - Main".
            IVsWindowFrame windowFrame = (IVsWindowFrame)m_serviceProvider.GetService(
                typeof(SVsWindowFrame));
            if (windowFrame != null)
            {
                caption = PVcScreenEditorPkgStrRes.WindowTitle + title;
                windowFrame.SetProperty((int)__VSFPROPID.VSFPROPID_OwnerCaption, caption);
            }
        }

        // Handles AppLanguageChanged and AppLanguageTextChanged events.
        private void InvalidateScreen()
        {
            // Refresh screen editor and panel devices with the currently selected 
            // language.
            InvalidatePanelDeviceMetaObjects();
            // Panel device meta objects are refreshed before the screen meta objects, and
            // snapshots last, so the snapshots are drawn from text already refreshed.
            InvalidateScreenMetaObjects();
            InvalidatePanelDeviceSnapshots();
        }

        /// <summary>
        /// Switches the editor through every screen in the project, because snapshots and device
        /// properties are read from the live controls. It then returns to the screen that was
        /// current at the start. If a screen fails to show, collection stops there, and the list
        /// holds only the screens gathered so far.
        /// </summary>
        public void GetScreenReportData(out List<ScreenReportData> listScreenData)
        {
            listScreenData = new List<ScreenReportData>();

            IPVcPrjOrgService prjOrgService = Package.GetGlobalService(
                typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            
            if (prjOrgService == null)
            {
                return;
            }

            List<ScreenInfo> listScreens;
            bool bRet = prjOrgService.GetScreenInfoList(out listScreens);
            if (!bRet)
                return;

            // Preserve screen number
            int currentScreenNumber = CurrentScreen.m_ScreenMetaObject.ScreenNum;

            foreach (ScreenInfo item in listScreens)
            {
                // Showing each screen also creates any screen control not yet loaded, so the
                // report loads every screen into the editor.
                bRet = ShowScreen(item.ScreenNum);
                if (!bRet)
                {
                    break;
                }

                ScreenReportData screenData = new ScreenReportData();
		
		        screenData.ScreenId   = CurrentScreen.m_ScreenMetaObject.Id;
			    screenData.ScreenName = CurrentScreen.m_ScreenMetaObject.Name;
	

                // Screen Snapshot
	
			    Bitmap screen_Bitmap = GenerateSnapshot(CurrentScreen);

			    // Conver Bitmap to a byte ARRAY.
			    MemoryStream ms = new MemoryStream();
		        // The bitmap is encoded as BMP bytes for the report, and both the bitmap and the
		        // stream are released for each screen.
		        screen_Bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
			    screenData.ScreenImage = ms.ToArray();
			    screen_Bitmap.Dispose();
			    ms.Dispose();
	
                // Screen Number.
                screenData.ScreenNum = CurrentScreen.m_ScreenMetaObject.ScreenNum;
	
                // Screen Desc
                screenData.ScreenDesc = CurrentScreen.m_ScreenMetaObject.Description;
	
                // Screen Access rights.
                screenData.ScreenRights = CurrentScreen.m_ScreenMetaObject.AccessRights;
	
                // Screen Color.
				ColorConverter converter = new ColorConverter();
                // Uses the project's own ColorConverter (aliased above), so the report shows the
                // color as the property grid would.
                string ColorString =  (string)converter.ConvertTo(
                    CurrentScreen.m_ScreenMetaObject.BackColor, typeof(string));
	
                screenData.ScreenColor = ColorString;

                // This list contains all the PVcReportViewerLibrary_PanelDeviceData.
                screenData.PanelDeviceList = new List<PanelDeviceReportData>();

                foreach (PanelDevice child in CurrentScreen.Controls.OfType<PanelDevice>())
                {
                    // Devices whose properties were never loaded are loaded now, or their meta
                    // objects would give default values.
                    if (child.Initialized == false)
                    {
                        child.GetProperties();
                    }
			        PanelDeviceReportData panelDevice = new PanelDeviceReportData();

                    Type objectType = child.MetaObject.GetType();
                    panelDevice.m_AbsX      = child.AbsX;
                    panelDevice.m_AbsY      = child.AbsY;
                    panelDevice.m_AbsWidth  = child.AbsWidth;
                    panelDevice.m_AbsHeight = child.AbsHeight;

                    // Panel device name.
                    panelDevice.DeviceName = child.MetaObject.Name;
			
			        // Focus.
                    PropertyInfo propInfo = objectType.GetProperty("AcceptFocus");
                    if (propInfo != null)
                    {
                        // The boolean's text is swapped for localized True or False. Other values
                        // are kept as they are.
                        panelDevice.Focus = propInfo.GetValue(child.MetaObject, null).ToString();
                        if (panelDevice.Focus.ToUpperInvariant() == "TRUE")
                        {
                            panelDevice.Focus = PVcScreenEditorPkgStrRes.True;
                        }
                        if (panelDevice.Focus.ToUpperInvariant() == "FALSE")
				        {
                            panelDevice.Focus = PVcScreenEditorPkgStrRes.False;
                        }
                    }
			        else
                    {
                        panelDevice.Focus = "N/A";
                    }

			        // Touch.
                    propInfo = objectType.GetProperty("TouchEnable");
                    if (propInfo != null)
                    {
                        panelDevice.Touch   = propInfo.GetValue(child.MetaObject, null).ToString();
                        if (panelDevice.Touch.ToUpperInvariant() == "TRUE")
                        {
                            panelDevice.Touch = PVcScreenEditorPkgStrRes.True;
                        }
                        if (panelDevice.Touch.ToUpperInvariant() == "FALSE")
                        {
                            panelDevice.Touch = PVcScreenEditorPkgStrRes.False;
                        }
                    }
			        else
                    {
                        panelDevice.Touch = "N/A";
                    }

			        // Function Key.
                    propInfo = objectType.GetProperty("KeyAssignment");
                    if (propInfo != null)
                    {
                        panelDevice.Functionkey = propInfo.GetValue(child.MetaObject, null).ToString();
                    }
			        else
                    {
                        panelDevice.Functionkey = "N/A";
                    }

         	        Dictionary<String, String> connList;
			        // Connections.
			        GetPanelDeviceConnections(child, out connList);

			        // Panel devices with no connections to be shown in report.
			        if (connList.Count == 0)
			        {
				        panelDevice.TagType = "-";
				        panelDevice.TagName = "-";
                        screenData.PanelDeviceList.Add(panelDevice);
			        }
			        // Panel device with many connction to be shown in different rows in rpeort.
			        else
			        {
                        // The first connection fills the device's own row. Each further connection
                        // becomes an extra row that carries only TagType and TagName, so the
                        // report lists one tag per row under the device.
                        panelDevice.TagType = connList.ElementAt(0).Key;
                        panelDevice.TagName = connList.ElementAt(0).Value;
                        screenData.PanelDeviceList.Add(panelDevice);
				        for (int i = 1; i < connList.Count; i++)
				        {
					        PanelDeviceReportData extraPanelDevice = new PanelDeviceReportData();
					        extraPanelDevice.TagType = connList.ElementAt(i).Key;
					        extraPanelDevice.TagName = connList.ElementAt(i).Value;
					        screenData.PanelDeviceList.Add(extraPanelDevice);
				        }
			        }
		        }

		        listScreenData.Add(screenData);
	        }

            // Go back to selected screen before this method was called.
            ShowScreen(currentScreenNumber);
	        return;
        }

        public Bitmap GenerateSnapshot(ScreenDevice screenDevice)
        {
	        // 24 bpp has no alpha channel, so the screen is first filled with its back color.
	        Bitmap bitmap = new Bitmap(screenDevice.ClientRectangle.Width, screenDevice.ClientRectangle.Height,
		        System.Drawing.Imaging.PixelFormat.Format24bppRgb);
	        Graphics g = Graphics.FromImage(bitmap);
	
	        SolidBrush solidBrush = new SolidBrush(screenDevice.BackColor);
	        g.FillRectangle(solidBrush, screenDevice.ClientRectangle);

	        // Controls index 0 is the front of the z order. Reversing draws back to front, so
	        // devices in front paint over those behind.
	        IEnumerable<PanelDevice> controls = screenDevice.Controls.OfType<PanelDevice>().Reverse();
	        foreach (PanelDevice control in controls)
	        {
               	// Locations are relative to the screen's client area, matching the bitmap's
               	// origin.
               	control.DrawToBitmap(bitmap, new Rectangle(control.Location, control.Size));
            } 
	        solidBrush.Dispose();
	        g.Dispose();
	        return bitmap;
        }

	    /// <summary>
	    /// Collects every property in the localized "Connections" category, keyed by its display
	    /// name, with empty values skipped. Dictionary.Add throws if two such properties share a
	    /// display name, and properties without the attribute use an empty key.
	    /// </summary>
	    private void GetPanelDeviceConnections(PanelDevice pd, out Dictionary<String, String> connList)
	    {

		    // "Connections" category panel devices.
		    connList = new Dictionary<String, String>();
		
		    Type type = pd.MetaObject.GetType();
		    PropertyInfo[] properties = type.GetProperties();

		    foreach (PropertyInfo property in properties)
		    {
                CategoryExAttribute[] attrCategoryArr = property.GetCustomAttributes(typeof(CategoryExAttribute), true) as CategoryExAttribute[];

                if (attrCategoryArr != null && attrCategoryArr.Length > 0 && attrCategoryArr[0].Category == PVcPanelDeviceLibStrRes.Connections)
			    {
				    String strConn = String.Empty;
				    String strDispName = String.Empty;
                    DisplayNameExAttribute[] attributes =
                        property.GetCustomAttributes(typeof(DisplayNameExAttribute), true) as DisplayNameExAttribute[];
                    if (attributes != null && attributes.Length > 0)
					    strDispName = attributes[0].DisplayName;
                    // The category check allows only properties whose value is not null. ToString
                    // on a null value would throw here.
                    strConn = property.GetValue(pd.MetaObject, null).ToString();
                    if (strConn != String.Empty)
					    connList.Add(strDispName, strConn);
			    }
		    }
	    }

        #region IVsSelectionEvents Members
        public int OnCmdUIContextChanged(uint dwCmdUICookie, int fActive)
        {
            return VSConstants.S_OK;
        }

        public int OnElementValueChanged(uint elementid, object varValueOld, object varValueNew)
        {
            // Both window and document frame switches are watched. The deferred language-text
            // refresh runs the first time any EditorPane frame becomes active after the flag is
            // set.
            if (elementid == (uint)VSConstants.VSSELELEMID.SEID_WindowFrame ||
                elementid == (uint)VSConstants.VSSELELEMID.SEID_DocumentFrame)
            {
                IVsWindowFrame windowFrame = varValueNew as IVsWindowFrame;
                if (windowFrame != null)
                {
                    object tempDocView;
                    int hr = windowFrame.GetProperty(
                        (int)__VSFPROPID.VSFPROPID_DocView, out tempDocView);
                    if (!ErrorHandler.Failed(hr))
                    {
                        EditorPane screenEditorPane = tempDocView as EditorPane;
                        if (screenEditorPane != null && this.m_AppLanguageTextChanged)
                        {
                            // AppLanguageTextChanged event is fires whenever user changes language text
                            // in PVC UI. We refresh screen editor and panel devices here once
                            // an editor frame becomes active, then change the flag back to FALSE.
                            InvalidateScreen();
                            // The flag is cleared only after the refresh, so a text change made
                            // during it starts another refresh next time.
                            this.m_AppLanguageTextChanged = false;
                        }
                    }
                }
            }

            return VSConstants.S_OK;
        }

        public int OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld, IVsHierarchy pHierNew, uint itemidNew, IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew)
        {
            return VSConstants.S_OK;
        }
        #endregion

        #region Clean up any resources being used.
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The pens, the clipboard chain and the subscriptions are not released here. That is
            // done only in Delete.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.printDialog1 = new System.Windows.Forms.PrintDialog();
            this.SuspendLayout();
            // 
            // printDialog1
            // 
            this.printDialog1.UseEXDialog = true;
            // 
            // ScreenEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoScrollMargin = new System.Drawing.Size(10, 10);
            this.Name = "ScreenEditor";
            this.Size = new System.Drawing.Size(225, 247);
            this.ResumeLayout(false);
        }
        #endregion
        #endregion

    }
}
