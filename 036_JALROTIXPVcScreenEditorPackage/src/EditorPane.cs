/*
 * Hosts a screen editor control inside a Visual Studio document window and connects it to the
 * shell's persistence, command, toolbox, selection and window-frame notifications. PrivateInit
 * creates the ScreenEditor control, gives it this pane as its service provider and subscribes it
 * to tag-list, rights-list and validation events, and the WindowPane OnClose override removes
 * those subscriptions again. Shell commands arrive through IOleCommandTarget and the
 * IScreenEditorService methods, and are forwarded to the editor or its current screen, mostly
 * after a null check on the editor. Loading only asks the editor to initialize its screens, dirty
 * state is always reported as clean, and saves are routed through the shell's QuerySave and
 * SaveDocDataToFile services. OnShow registers the pane with the package as the active screen
 * editor and shows or hides a layout toolbar found through the DTE command bars.
 */
namespace JALROTIX.PVcScreenEditorPackage
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.CommandBars;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.VisualStudio.OLE.Interop;

    using JALROTIX.PVcBridgePackage.Interfaces;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher;

    using JALROTIX.PanelDeviceLibrary;
    using JALROTIX.PVcPrjOrgPackage.Interfaces;
    using JALROTIX.PVcReportViewerLibrary;
    using JALROTIX.PVcValidationUIPackage.Interfaces;
    #endregion
    /// <summary>
    /// This class implements the document window pane of the screen editor and hosts a user control.
    ///
    /// This class derives from the WindowPane class provided from the MPF in order to use its 
    /// implementation of the IVsWindowPane interface.
    /// </summary>
    [ComVisible(true)]
    public sealed partial class EditorPane :
    	WindowPane,
        IVsPersistDocData,
        IPersistFileFormat,
        IPersist,
        IVsFileChangeEvents,
        IVsDocDataFileChangeControl,
        IVsToolboxUser,
        IScreenEditorService,
        IOleCommandTarget,
        IVsWindowFrameNotify3
    {

        #region Ctor

        /// <summary>
        /// Format index returned by GetCurFile; this class reports no other index.
        /// </summary>
        private const uint FORMAT = 0;
        /// <summary>
        /// Extension that SaveAs and SilentSave append to m_FileName when the name does not already
        /// end with it, compared case-insensitively.
        /// </summary>
        private const string EXTENSION = ".cha";

        // frame show mode in which the screen layout toolbar is also shown
        private const int FRAMESHOW_EXTENDED = 12;

        // A reference to the package object, required for interaction with the VS IDE
        private PVcScreenEditorPkgPackage m_Package;

        /// <summary>
        /// The hosted control. Window returns it, nearly every forwarding method reads it, and
        /// Dispose sets it to null, after which the null-checked service methods fall back to their
        /// default results.
        /// </summary>
        private ScreenEditor m_ScreenEditor;

        /// <summary>
        /// Name reported by GetCurFile and passed to the shell on save and reload. It starts as the
        /// empty string, never becomes null, and within this class only changes by gaining
        /// EXTENSION during SaveAs or SilentSave.
        /// </summary>
        private string m_FileName = string.Empty;

        private SelectionContainer m_SelContainer;

        /// <summary>
        /// Cache behind the TrackSelection property; null means the service has not been looked up
        /// yet or the lookup returned nothing.
        /// </summary>
        private ITrackSelection m_TrackSel;
        
        /// <summary>
        /// Toolbar found lazily in OnShow and cached. It is set back to null when toggling it
        /// throws, so the next OnShow looks it up again.
        /// </summary>
        private CommandBar _screenLayoutToolbar;

        /// <summary>
        /// Standard constructor for the editor pane.
        /// </summary>
        public EditorPane(PVcScreenEditorPkgPackage package)
            : base(null)
        {
            // The base constructor receives null for its service provider, so the GetService calls
            // elsewhere in this class rely on the shell siting the pane afterwards.
            this.PrivateInit(package);
			
        }
        
        /// <summary>
        /// This property returns the handle to the user control that should
        /// be hosted in the editor window.
        /// </summary>
		public override IWin32Window Window
        {
            // The shell hosts whatever this returns; after Dispose the value is null.
            get { return m_ScreenEditor; }
		}

        /// <summary>
        /// Sets the pane up once per instance: it keeps the package for tool-window lookups and for
        /// registering this pane as the service provider, creates the editor control and links it
        /// back to this pane, then subscribes to the bridge and validation events when those global
        /// services exist. A service that is missing here means its events are never subscribed,
        /// and OnClose skips the matching unsubscribe in the same way.
        /// </summary>
        private void PrivateInit(PVcScreenEditorPkgPackage package)
        {
            m_Package = package;
            // Makes the TrackSelection property perform its lookup on first use.
            m_TrackSel = null;

            // This static WinForms switch applies to every control in the process, not only this
            // editor; with it off, touching a control from a thread other than its creator raises
            // no InvalidOperationException in debug builds.
            Control.CheckForIllegalCrossThreadCalls = false;

            m_SelContainer = new SelectionContainer(true, false);
            m_ScreenEditor = new ScreenEditor();
            // Lets the editor control request shell services through this pane.
            m_ScreenEditor.m_serviceProvider = this;

            // subscribe to tag list changed event
            IPVcEventPublisher pvcEventPublisher = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcEventPublisher;
            // When the bridge service is absent, tag-list and right-list changes never reach the
            // editor.
            if (pvcEventPublisher != null)
            {
                // Method-group delegates bound to this instance; OnClose builds equal delegates
                // from the same methods, so removal by delegate equality finds these
                // registrations.
                EventHandler<EventArgs> tagListChanged = OnTagListChanged;
                pvcEventPublisher.SubscribePVcTagManagerEvent(PVcTagManagerEventType.TagListChanged, tagListChanged);
                EventHandler<EventArgs> rightListChanged = OnRightListChanged;
                pvcEventPublisher.SubscribePVcSecurityManagerEvent(PVcSecurityManagerEventType.RightListChanged, rightListChanged);
            }

            // subscribe validation events
            IValidationUIService validationUIService = Package.GetGlobalService(typeof(SValidationUIService)) as IValidationUIService;
            // Validation events disable the editor window while a validation runs and enable it
            // again when it completes.
            if (validationUIService != null)
            {
                EventHandler<EventArgs> validationStarted = new EventHandler<EventArgs>(OnValidationStarted);
                validationUIService.SubscribePVcValidationEvent(PVcValidationUIPackageEventType.ValidationStarted, validationStarted);
                EventHandler<EventArgs> validationComplete = new EventHandler<EventArgs>(OnValidationComplete);
                validationUIService.SubscribePVcValidationEvent(PVcValidationUIPackageEventType.ValidationComplete, validationComplete);
            }
        }

        #endregion

        #region Public Methods

        public string FileName
        {
            get { return m_FileName; }
        }

        /// <summary>
        /// Looks the ITrackSelection service up on first access and caches it. If the lookup
        /// returns null, nothing is cached and the lookup is repeated on the next access.
        /// </summary>
        private ITrackSelection TrackSelection
        {
            get
            {
                if (m_TrackSel == null)
                {
                    m_TrackSel = GetService(typeof(ITrackSelection)) as ITrackSelection;
                }
                return m_TrackSel;
            }
        }

        #endregion

        #region Overridden methods

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">If true, the object is disposing.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the managed path drops the editor reference and suppresses finalization;
            // base.Dispose sits in the finally block so the WindowPane cleanup runs even if that
            // path throws.
            try
            {
                if (disposing)
                {
                    if (m_ScreenEditor != null)
                    {
                        m_ScreenEditor = null;
                    }
                    GC.SuppressFinalize(this);
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion

        #region IPersist Members

        /// <summary>
        /// Returns a fixed class GUID. IPersistFileFormat.GetClassID and
        /// IVsPersistDocData.GetGuidEditorType both end up here, so all three report the same
        /// value.
        /// </summary>
        int IPersist.GetClassID(out Guid pClassID)
        {
            pClassID = new Guid("3A1CA32A-9CF9-4054-AACC-9D4D6CE28112");
            return VSConstants.S_OK;
        }

        #endregion
    
        #region IPersistFileFormat members

        /// <summary>
        /// Accepts any file name and needs no follow-up work after a save.
        /// </summary>
        int IPersistFileFormat.SaveCompleted(string pszFilename)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Reports m_FileName, which may still be the empty string, together with format index 0.
        /// </summary>
        int IPersistFileFormat.GetCurFile(out string ppszFilename, out uint pnFormatIndex)
        {
            pnFormatIndex = FORMAT;
            ppszFilename = m_FileName;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// A new untitled document needs no preparation; SetUntitledDocPath routes here.
        /// </summary>
        int IPersistFileFormat.InitNew(uint nFormatIndex)
        {
            return VSConstants.S_OK;
        }

        int IPersistFileFormat.GetClassID(out Guid pClassID)
        {
            // ThrowOnFailure turns a failing HRESULT into an exception, so a caller that gets a
            // return value always gets S_OK.
            ErrorHandler.ThrowOnFailure(((IPersist)this).GetClassID(out pClassID));
            return VSConstants.S_OK;
        }

        int IPersistFileFormat.GetFormatList(out string ppszFormatList)
        {
            ppszFormatList = "\n";
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Rejects a null name with E_INVALIDARG. For any other name it asks the editor to build
        /// its screens and returns S_OK; the editor is not given the name, the mode or the
        /// read-only flag.
        /// </summary>
        int IPersistFileFormat.Load(string pszFilename, uint grfMode, int fReadOnly)
        {
            int result = VSConstants.S_OK;

            if (pszFilename == null)
            {
                return VSConstants.E_INVALIDARG;
            }

            result = VSConstants.E_FAIL;

            // An exception from InitializeScreens propagates out of this method rather than being
            // converted into an HRESULT.
            m_ScreenEditor.InitializeScreens();

            result = VSConstants.S_OK;

            return result;
        }

        /// <summary>
        /// Always reports the document as not dirty; IsDocDataDirty forwards here and so reports
        /// the same.
        /// </summary>
        int IPersistFileFormat.IsDirty(out int pfIsDirty)
        {
            pfIsDirty = 0;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Returns S_OK for any name, remember flag and format index; nothing in this method writes
        /// data.
        /// </summary>
        int IPersistFileFormat.Save(string pszFilename, int fRemember, uint nFormatIndex)
        {
            return VSConstants.S_OK;
        }

        #endregion

        #region IVsPersistDocData members

        int IVsPersistDocData.IsDocDataDirty(out int pfDirty)
        {
            return ((IPersistFileFormat)this).IsDirty(out pfDirty);
        }

        /// <summary>
        /// Splits the request by save flag. Save and SaveCopyAs first ask the QueryEditQuerySave
        /// service whether the file may be saved and act on its verdict; SaveAs and SilentSave make
        /// sure the name ends in EXTENSION and go straight to the shell; any other flag throws
        /// ArgumentException. pbstrMkDocumentNew starts as null and pfSaveCanceled as 0, and only
        /// the shell calls or a cancel verdict change them.
        /// </summary>
        int IVsPersistDocData.SaveDocData(VSSAVEFLAGS dwSave, out string pbstrMkDocumentNew, out int pfSaveCanceled)
        {
            pbstrMkDocumentNew = null;
            pfSaveCanceled = 0;
            int hr = VSConstants.S_OK;

            switch (dwSave)
            {
                case VSSAVEFLAGS.VSSAVE_Save:
                case VSSAVEFLAGS.VSSAVE_SaveCopyAs:
                    IVsQueryEditQuerySave2 queryEditQuerySave = (IVsQueryEditQuerySave2)GetService(typeof(SVsQueryEditQuerySave));
                    // Call QueryEditQuerySave
                    UInt32 result = 0;
                    // Passes no flags and no attribute array. A failing HRESULT is returned to the
                    // caller unchanged before any save is attempted.
                    hr = queryEditQuerySave.QuerySaveFile(
                        m_FileName,      // filename
                        0,               // flags
                        null,            // file attributes
                        out result);     // result
                    if (ErrorHandler.Failed(hr))
                    {
                        return hr;
                    }

                    // Process according to result from QueryEdit
                    switch ((tagVSQuerySaveResult)result)
                    {
                        // The save is skipped but not reported as canceled, so the method returns
                        // S_OK with pfSaveCanceled still 0.
                        case tagVSQuerySaveResult.QSR_NoSave_Continue:
                            break;

                        case tagVSQuerySaveResult.QSR_NoSave_Cancel:
                            // Inform caller that the save operation was canceled.
                            pfSaveCanceled = -1;
                            // With the cancel flag set, the method still returns S_OK; the
                            // cancellation is visible only through pfSaveCanceled.
                            break;

                        // The shell performs the save using the original flag and this pane's
                        // name, and fills both out parameters.
                        case tagVSQuerySaveResult.QSR_SaveOK:
                            {
                                // Call Save via the shell...

                                IVsUIShell svsUIShell = (IVsUIShell)GetService(typeof(SVsUIShell));
                                hr = svsUIShell.SaveDocDataToFile(dwSave, this, m_FileName, out pbstrMkDocumentNew, out pfSaveCanceled);
                                if (ErrorHandler.Failed(hr))
                                {
                                    return hr;
                                }
                            }
                            break;

                        // The query service demanded a new name, so the shell call uses SaveAs
                        // instead of the flag that was requested.
                        case tagVSQuerySaveResult.QSR_ForceSaveAs:
                            {
                                IVsUIShell svsUIShell = (IVsUIShell)GetService(typeof(SVsUIShell));
                                hr = svsUIShell.SaveDocDataToFile(VSSAVEFLAGS.VSSAVE_SaveAs, this, m_FileName, out pbstrMkDocumentNew, out pfSaveCanceled);
                                if (ErrorHandler.Failed(hr))
                                {
                                    return hr;
                                }
                            }
                            break;
                        default:
                            // Any other verdict throws instead of returning an HRESULT.
                            throw new NotSupportedException("Unsupported result from QEQS");
                    }
                    break;

                case VSSAVEFLAGS.VSSAVE_SaveAs:
                case VSSAVEFLAGS.VSSAVE_SilentSave:
                    // Case-insensitive comparison under the current culture. Example: "Main" has
                    // the extension "" and becomes "Main.cha"; "Main.CHA" compares equal and stays
                    // as it is; "Main.txt" becomes "Main.txt.cha"; an empty name becomes ".cha".
                    if (String.Compare(EXTENSION, Path.GetExtension(m_FileName), true, CultureInfo.CurrentCulture) != 0)
                    {
                        m_FileName += EXTENSION;
                    }

                    IVsUIShell vsUIShell = (IVsUIShell)GetService(typeof(SVsUIShell));
                    // The extended name stays in m_FileName even if this shell call then fails.
                    hr = vsUIShell.SaveDocDataToFile(dwSave, this, m_FileName, out pbstrMkDocumentNew, out pfSaveCanceled);
                    if (ErrorHandler.Failed(hr))
                    {
                        return hr;
                    }
                    break;

                default:
                    // Only the four flags above are handled; any other value throws.
                    throw new ArgumentException("Unsupported Save flag");
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Routes to Load with zero mode and read-only flag, so any non-null moniker makes the
        /// editor initialize its screens, while null yields E_INVALIDARG.
        /// </summary>
        int IVsPersistDocData.LoadDocData(string pszMkDocument)
        {
            return ((IPersistFileFormat)this).Load(pszMkDocument, 0, 0);
        }

        int IVsPersistDocData.SetUntitledDocPath(string pszDocDataPath)
        {
            // The untitled path is not stored; InitNew only returns S_OK.
            return ((IPersistFileFormat)this).InitNew(0);
        }

        int IVsPersistDocData.GetGuidEditorType(out Guid pClassID)
        {
            return ((IPersistFileFormat)this).GetClassID(out pClassID);
        }

        /// <summary>
        /// No work is needed here; editor cleanup happens in the WindowPane OnClose override.
        /// </summary>
        int IVsPersistDocData.Close()
        {
            return VSConstants.S_OK;
        }

        int IVsPersistDocData.IsDocDataReloadable(out int pfReloadable)
        {
            // Reports the data as reloadable; ReloadDocData then makes the editor initialize its
            // screens again.
            pfReloadable = 1;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The new moniker is not stored, so m_FileName and GetCurFile keep the old name.
        /// </summary>
        int IVsPersistDocData.RenameDocData(uint grfAttribs, IVsHierarchy pHierNew, uint itemidNew, string pszMkDocumentNew)
        {
            return VSConstants.S_OK;
        }

        int IVsPersistDocData.ReloadDocData(uint grfFlags)
        {
            // Calls Load with the stored name and passes the reload flags through as the load
            // mode. Because m_FileName is never null, this always reaches InitializeScreens.
            return ((IPersistFileFormat)this).Load(m_FileName, grfFlags, 0);
        }

        int IVsPersistDocData.OnRegisterDocData(uint docCookie, IVsHierarchy pHierNew, uint itemidNew)
        {
            return VSConstants.S_OK;
        }

        #endregion

        #region IVsFileChangeEvents Implementation
        /// <summary>
        /// File and directory change notifications are accepted and ignored.
        /// </summary>
        int IVsFileChangeEvents.FilesChanged(uint cChanges, string[] rgpszFile, uint[] rggrfChange)
        {
            return VSConstants.S_OK;
        }
        int IVsFileChangeEvents.DirectoryChanged(string pszDirectory)
        {
            return VSConstants.S_OK;
        }
        #endregion

        #region IVsDocDataFileChangeControl implementation
        /// <summary>
        /// The ignore flag is not stored; FilesChanged ignores every change in any case.
        /// </summary>
        int IVsDocDataFileChangeControl.IgnoreFileChanges(int fIgnore)
        {
            return VSConstants.S_OK;
        }
        #endregion

        /// <summary>
        /// Loads a localized string from the package resources, keyed by the package type's GUID.
        /// It throws InvalidOperationException when the resource manager service cannot be
        /// obtained, and ThrowOnFailure turns a failing lookup HRESULT into an exception instead of
        /// returning null.
        /// </summary>
        internal string GetResourceString(string resourceName)
        {
            string resourceValue;
            IVsResourceManager resourceManager = (IVsResourceManager)GetService(typeof(SVsResourceManager));
            if (resourceManager == null)
            {
                throw new InvalidOperationException("Could not get SVsResourceManager service. Make sure the package is Sited before calling this method");
            }
            Guid packageGuid = m_Package.GetType().GUID;
            int hr = resourceManager.LoadResourceString(ref packageGuid, -1, resourceName, out resourceValue);
            ErrorHandler.ThrowOnFailure(hr);
            return resourceValue;
        }

        #region WindowPane overrides
        /// <summary>
        /// Runs when the document window closes. It removes the four event subscriptions made in
        /// PrivateInit, asks the editor to release its own resources, and only then lets the base
        /// class tear down the pane, so the editor is still referenced while Delete runs.
        /// </summary>
        protected override void OnClose()
        {
            IPVcEventPublisher pvcEventPublisher = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcEventPublisher;
            if (pvcEventPublisher != null)
            {
                // A new delegate for the same method and target is equal to the one subscribed,
                // which is what allows removal by equality to match it.
                EventHandler<EventArgs> tagListChanged = OnTagListChanged;
                pvcEventPublisher.UnsubscribePVcTagManagerEvent(PVcTagManagerEventType.TagListChanged, tagListChanged);
                EventHandler<EventArgs> rightListChanged = OnRightListChanged;
                pvcEventPublisher.UnsubscribePVcSecurityManagerEvent(PVcSecurityManagerEventType.RightListChanged, rightListChanged);
            }

            IValidationUIService validationUIService = Package.GetGlobalService(typeof(SValidationUIService)) as IValidationUIService;
            if (validationUIService != null)
            {
                EventHandler<EventArgs> validationStarted = new EventHandler<EventArgs>(OnValidationStarted);
                validationUIService.UnsubscribePVcValidationEvent(PVcValidationUIPackageEventType.ValidationStarted, validationStarted);
                EventHandler<EventArgs> validationComplete = new EventHandler<EventArgs>(OnValidationComplete);
                validationUIService.UnsubscribePVcValidationEvent(PVcValidationUIPackageEventType.ValidationComplete, validationComplete);
            }

            // Clean up any editor specfic resources in case the user closed the document window via "Close" menu item or close button
            m_ScreenEditor.Delete();

            base.OnClose();
        }

        /// <summary>
        /// Passes false to the editor's EnableWindow when validation starts; OnValidationComplete
        /// passes true when it ends.
        /// </summary>
        private void OnValidationStarted(object sender, EventArgs args)
        {
            m_ScreenEditor.EnableWindow(false);
        }

        private void OnValidationComplete(object sender, EventArgs args)
        {
            m_ScreenEditor.EnableWindow(true);
        }

        /// <summary>
        /// A changed tag list invalidates the panel device metadata objects held by the editor.
        /// </summary>
        private void OnTagListChanged(object sender, EventArgs args)
        {
            m_ScreenEditor.InvalidatePanelDeviceMetaObjects();
        }
        /// <summary>
        /// A changed rights list invalidates the screen metadata objects instead.
        /// </summary>
        private void OnRightListChanged(object sender, EventArgs args)
        {
            m_ScreenEditor.InvalidateScreenMetaObjects();
        }
        #endregion

        #region IVsToolboxUser

        /// <summary>
        /// Tells the toolbox that this pane accepts an item only when its data object carries a
        /// PanelDeviceInfo: S_OK for those, S_FALSE for anything else.
        /// </summary>
        int IVsToolboxUser.IsSupported(Microsoft.VisualStudio.OLE.Interop.IDataObject pDO)
        {
            OleDataObject dataObject = new OleDataObject(pDO);

            if (dataObject.GetDataPresent(typeof(PanelDeviceInfo)))
            {
                return VSConstants.S_OK;
            }

            return VSConstants.S_FALSE;
        }

        /// <summary>
        /// Creates a device on the current screen from a picked toolbox item. Items without
        /// PanelDeviceInfo and multi-point devices are ignored, and the method returns S_OK in
        /// every case, including when CreatePanelDevice returns null.
        /// </summary>
        int IVsToolboxUser.ItemPicked(Microsoft.VisualStudio.OLE.Interop.IDataObject pDO)
        {
            OleDataObject dataObject = new OleDataObject(pDO);

            if (dataObject.GetDataPresent(typeof(PanelDeviceInfo)))
            {
                PanelDeviceInfo panelDeviceInfo = (PanelDeviceInfo)dataObject.GetData(typeof(PanelDeviceInfo));
                if (!panelDeviceInfo.MultiPointDevice)
                {
                    // All numeric arguments are passed as 0 and the object argument as null.
                    PanelDevice panelDevice = m_ScreenEditor.CurrentScreen.CreatePanelDevice(panelDeviceInfo.DeviceEnum, 0, 0, 0, 0, null, 0, true);

                    if (panelDevice != null)
                    {
                        // The new device becomes the only selection, the window gets focus, and
                        // the toolbox selection is cleared by selecting null.
                        m_ScreenEditor.CurrentScreen.DeselectAllPanelDevices();
                        m_ScreenEditor.CurrentScreen.SelectDevice(panelDevice);
                        SetFocus();

                        // clear selection
                        IVsToolbox2 tbx2 = (IVsToolbox2)GetService(typeof(SVsToolbox));
                        if (tbx2 != null)
                        {
                            tbx2.SelectItem(null);
                        }
                    }
                }
            }

            return VSConstants.S_OK;
        }
        #endregion

        /// <summary>
        /// Sets focus on the Window Frame containing the Designer view
        /// </summary>
        public void SetFocus()
        {
            // Shows the frame first when the frame service is available, then focuses the current
            // screen; a missing frame service only skips the Show call.
            IVsWindowFrame windowFrame = (IVsWindowFrame)GetService(typeof(SVsWindowFrame));
            if (windowFrame != null)
            {
                windowFrame.Show();
            }
            m_ScreenEditor.CurrentScreen.Focus();
        }

        #region IScreenDesignerService Members
        /// <summary>
        /// Forwards to the editor and returns its result. Like the other methods in this block it
        /// checks the editor for null first and falls back to false.
        /// </summary>
        public bool ShowScreen(int screenNum)
        {
            if (m_ScreenEditor != null)
            {
                return m_ScreenEditor.ShowScreen(screenNum);
            }
            return false;
        }

        public bool DeleteScreen(int screenNum)
        {
            if (m_ScreenEditor != null)
            {
                return m_ScreenEditor.DeleteScreen(screenNum);
            }
            return false;
        }

        public bool SetScreenName(int screenNum, string screenName)
        {
            if (m_ScreenEditor != null)
            {
                return m_ScreenEditor.SetScreenName( screenNum, screenName );
            }
            return false;
        }

        /// <summary>
        /// Calls ToggleGrid, so each call flips grid visibility and two calls restore the original
        /// state.
        /// </summary>
        public void ShowGrid()
        {
            if (m_ScreenEditor != null)
            {
                m_ScreenEditor.ToggleGrid();
            }
        }
        public bool IsGridVisible()
        {
            if (m_ScreenEditor != null)
            {
                return m_ScreenEditor.IsGridVisible;
            }
            return false;
        }
        /// <summary>
        /// Aligns the selected devices on the current screen. It returns true whether or not the
        /// editor exists, and the same holds for the other align, distribute, reorder and zoom
        /// commands below.
        /// </summary>
        public bool AlignLeft()
        {
            if (m_ScreenEditor != null)
            {
                m_ScreenEditor.CurrentScreen.AlignLeft();
            }
            return true;
        }

        public bool AlignRight()
        {
            if (m_ScreenEditor != null)
            {
                m_ScreenEditor.CurrentScreen.AlignRight();
            }
            return true;
        }

        public bool AlignTop()
        {
            if (m_ScreenEditor != null)
            {
                m_ScreenEditor.CurrentScreen.AlignTop();
            }
            return true;
        }

        public bool AlignBottom()
        {
            if (m_ScreenEditor != null)
            {
                m_ScreenEditor.CurrentScreen.AlignBottom();
            }
            return true;
        }

        public bool AlignCenters()
        {
            if (m_ScreenEditor != null)
            {
                m_ScreenEditor.CurrentScreen.AlignCenters();
            }
            return true;
        }

        public bool AlignMiddles()
        {
            if (m_ScreenEditor != null)
            {
                m_ScreenEditor.CurrentScreen.AlignMiddles();
            }
            return true;
        }

        /// <summary>
        /// Alignment needs at least two selected devices: 0 or 1 selected gives false, 2 or more
        /// gives true.
        /// </summary>
        public bool CanAlign()
        {
            if (m_ScreenEditor != null)
            {
                if (m_ScreenEditor.GetSelectedPanelDeviceCount() < 2)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        public bool DistributeHorizontally()
        {
            if (m_ScreenEditor != null)
            {
                m_ScreenEditor.CurrentScreen.DistributeHorizontally();
            }
            return true;
        }

        public bool DistributeVertically()
        {
            if (m_ScreenEditor != null)
            {
                m_ScreenEditor.CurrentScreen.DistributeVertically();
            }
            return true;
        }

        /// <summary>
        /// Distribution needs at least three selected devices: 2 selected gives false, 3 gives
        /// true.
        /// </summary>
        public bool CanDistribute()
        {
            if (m_ScreenEditor != null)
            {
                if (m_ScreenEditor.GetSelectedPanelDeviceCount() < 3)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        public bool BringToFront()
        {
            if (m_ScreenEditor != null)
            {
                m_ScreenEditor.CurrentScreen.BringDevicesToFront();
            }
            return true;
        }

        public bool SendToBack()
        {
            if (m_ScreenEditor != null)
            {
                m_ScreenEditor.CurrentScreen.SendDevicesToBack();
            }
            return true;
        }

        public bool BringForward()
        {
            if (m_ScreenEditor != null)
            {
                m_ScreenEditor.CurrentScreen.BringDevicesForward();
            }
            return true;
        }

        public bool SendBackward()
        {
            if (m_ScreenEditor !=null)
            {
                m_ScreenEditor.CurrentScreen.SendDevicesBackward();
            }
            return true;
        }

        /// <summary>
        /// Reordering is offered only when exactly one device is selected and it is not the only
        /// device the editor counts. Example: 1 selected of 5 gives true; 1 of 1, or 2 of 5, gives
        /// false.
        /// </summary>
        public bool CanReOrder()
        {
            if (m_ScreenEditor != null)
            {
                if ((m_ScreenEditor.GetSelectedPanelDeviceCount() == 1) &&
                    (m_ScreenEditor.GetSelectedPanelDeviceCount() != m_ScreenEditor.GetPanelDeviceCount()))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public bool ZoomIn()
        {
            if (m_ScreenEditor != null)
            {
                m_ScreenEditor.ZoomIn();
            }
            return true;
        }

        public bool ZoomOut()
        {
            if (m_ScreenEditor != null)
            {
                m_ScreenEditor.ZoomOut();
            }
            return true;
        }

        /// <summary>
        /// The editor decides the zoom limits; a null editor reports neither direction as
        /// available.
        /// </summary>
        public bool CanZoomIn()
        {
            if (m_ScreenEditor != null)
            {
                return m_ScreenEditor.CanZoomIn();
            }
            return false;
        }

        public bool CanZoomOut()
        {
            if (m_ScreenEditor != null)
            {
                return m_ScreenEditor.CanZoomOut();
            }
            return false;
        }

        /// <summary>
        /// Shows or hides the user-defined object tool window. FindToolWindow is told to create the
        /// window only when showing, so hiding a window that was never created returns false. When
        /// showing, it also asks the project service for the user-defined controls node and hands
        /// it to the tool window's selection tracking; a failing Show or Hide HRESULT throws.
        /// </summary>
        public bool ShowUDOLib( bool bShow )
        {
            UserDefinedObjectToolWindow toolWindow = m_Package.FindToolWindow(typeof(UserDefinedObjectToolWindow), 0, bShow) as UserDefinedObjectToolWindow;
            if ((toolWindow == null) || (toolWindow.Frame == null))
            {
                return false;
            }
            IVsWindowFrame windowFrame = (IVsWindowFrame)toolWindow.Frame;
            if (bShow)
            {
                ErrorHandler.ThrowOnFailure(windowFrame.Show());

                // this puts the selection on the node but it also displays the props-tbx, annoying
                IPVcPrjOrgService prjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
                if (prjOrgService != null)
                {
                    IVsHierarchy hierarchy = null;
                    UInt32 itemId = 0;
                    prjOrgService.GetNodeHierarchy(PVcNodeHierarchy.UserDefinedControls, out hierarchy, out itemId);
                    toolWindow.TrackNodeSelection(hierarchy, itemId);
                }
            }
            else
            {
                ErrorHandler.ThrowOnFailure(windowFrame.Hide());
            }
            return true;
        }

        /// <summary>
        /// Creates the tool window if needed and reinitializes its control. It returns false only
        /// when no window or frame is obtained, and true even if the hosted window is not a
        /// UDOWindowControl.
        /// </summary>
        public bool RefreshUDOLib()
        {
            UserDefinedObjectToolWindow toolWindow = m_Package.FindToolWindow(typeof(UserDefinedObjectToolWindow), 0, true) as UserDefinedObjectToolWindow;
            if ((toolWindow == null) || (toolWindow.Frame == null))
            {
                return false;
            }
            UDOWindowControl control = toolWindow.Window as UDOWindowControl;
            if (control != null)
            {
                control.InitializeEditor();
            }
            return true;

        }

        /// <summary>
        /// Delegates to the current screen's AddUDOToLibrary and returns false when there is no
        /// editor.
        /// </summary>
        public bool AddUDOToLibrary()
        {
            if (m_ScreenEditor != null)
            {
                return m_ScreenEditor.CurrentScreen.AddUDOToLibrary();
            }
            return false;
        }

        public int GetSelectedPanelDeviceCount()
        {
            if (m_ScreenEditor != null)
            {
                return m_ScreenEditor.GetSelectedPanelDeviceCount();
            }
            return 0;
        }

        /// <summary>
        /// Create a panel device from a user defined object
        /// </summary>
        /// <param name="udoId"></param>
        /// <returns></returns>
        public bool CreateUDO(int udoId)
        {
            // Clears the selection before creating the object with both trailing arguments 0, then
            // focuses the window whatever CreateUDO returned.
            if (m_ScreenEditor != null)
            {
                bool m_bUDO = false;
                m_ScreenEditor.CurrentScreen.DeselectAllPanelDevices();
                m_bUDO = m_ScreenEditor.CurrentScreen.CreateUDO(udoId, 0, 0);
                SetFocus();
                return m_bUDO;
            }
            return false;
        }

        /// <summary>
        /// listScreenData is null on return when there is no editor; otherwise the editor fills it.
        /// </summary>
        public void GetScreenReportData(out List<ScreenReportData> listScreenData)
        {
            listScreenData = null;
            if (m_ScreenEditor != null)
            {
                m_ScreenEditor.GetScreenReportData(out listScreenData);
            }
        }

        //
        // flash the device
        public void FlashDevice( int deviceId )
        {
            m_ScreenEditor.CurrentScreen.Flash( deviceId );
        }

        #endregion

        #region IOleCommandTarget
        /// <summary>
        /// Runs commands from the standard command set against the editor. Each handled command
        /// returns S_OK, an unknown command in that set returns OLECMDERR_E_NOTSUPPORTED directly
        /// from the default case, and any other command group returns OLECMDERR_E_UNKNOWNGROUP. The
        /// option flags and the input and output variants are not read.
        /// </summary>
        int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            int hr = (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;

            // standard command set
            if( pguidCmdGroup == VSConstants.GUID_VSStandardCommandSet97 )
            {
                switch( nCmdID )
                {
                    case (uint)VSConstants.VSStd97CmdID.Copy:
                        m_ScreenEditor.DoCopy();
                        hr = VSConstants.S_OK;
                        break;
                    case (uint)VSConstants.VSStd97CmdID.Cut:
                        m_ScreenEditor.DoCut();
                        hr = VSConstants.S_OK;
                        break;
                    case (uint)VSConstants.VSStd97CmdID.Paste:
                        // Paste always passes false to DoPaste.
                        m_ScreenEditor.DoPaste( false );
                        hr = VSConstants.S_OK;
                        break;
                    case (uint)VSConstants.VSStd97CmdID.SelectAll:
                        m_ScreenEditor.DoSelectAll();
                        hr = VSConstants.S_OK;
                        break;
                    case (uint)VSConstants.VSStd97CmdID.Delete:
                        m_ScreenEditor.DoDelete();
                        hr = VSConstants.S_OK;
                        break;
                    case (uint)VSConstants.VSStd97CmdID.Undo:
                        m_ScreenEditor.DoUndo();
                        hr = VSConstants.S_OK;
                        break;
                    case (uint)VSConstants.VSStd97CmdID.Redo:
                        m_ScreenEditor.DoRedo();
                        hr = VSConstants.S_OK;
                        break;
                    // The multi-level undo and redo commands call the same DoUndo and DoRedo as
                    // plain Undo and Redo.
                    case (uint)VSConstants.VSStd97CmdID.MultiLevelUndo:
                        m_ScreenEditor.DoUndo();
                        hr = VSConstants.S_OK;
                        break;
                    case (uint)VSConstants.VSStd97CmdID.MultiLevelRedo:
                        m_ScreenEditor.DoRedo();
                        hr = VSConstants.S_OK;
                        break;
                    default:
                        return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
                }

            }
            else
            {
                hr = (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
            }

            return hr;
        }

        /// <summary>
        /// Fills in the status of the first entry in prgCmds only, whatever cCmds says; a null
        /// array gives E_INVALIDARG. Each handled command is marked supported and also becomes
        /// enabled when the matching editor check passes; pCmdText is left untouched.
        /// </summary>
        int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            int hr = (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;

            if (prgCmds == null)
            {
                return VSConstants.E_INVALIDARG;
            }

            // standard command set
            if( pguidCmdGroup == VSConstants.GUID_VSStandardCommandSet97 )
            {
                switch (prgCmds[0].cmdID)
                {
                    // Cut is enabled by the same CanCopy check as Copy, so the two turn on and off
                    // together.
                    case (uint)VSConstants.VSStd97CmdID.Cut:
                        prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;
                        if (m_ScreenEditor.CanCopy())
                        {
                            prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
                        }
                        hr = VSConstants.S_OK;
                        break;

                    case (uint)VSConstants.VSStd97CmdID.Copy:
                        prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;
                        if (m_ScreenEditor.CanCopy())
                        {
                            prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
                        }
                        hr = VSConstants.S_OK;
                        break;

                    case (uint)VSConstants.VSStd97CmdID.Paste:
                        prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;
                        if (m_ScreenEditor.CanPaste())
                        {
                            prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
                        }
                        hr = VSConstants.S_OK;
                        break;

                    case (uint)VSConstants.VSStd97CmdID.SelectAll:
                        // Select All is always supported and enabled; no editor check is made.
                        prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_ENABLED | (uint)OLECMDF.OLECMDF_SUPPORTED;
                        hr = VSConstants.S_OK;
                        break;

                    case (uint)VSConstants.VSStd97CmdID.Delete:
                        prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;
                        if (m_ScreenEditor.CanDelete())
                        {
                            prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
                        }
                        hr = VSConstants.S_OK;
                        break;

                    case (uint)VSConstants.VSStd97CmdID.Undo:
                        prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;
                        if (m_ScreenEditor.CanUndo())
                        {
                            prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
                        }
                        hr = VSConstants.S_OK;
                        break;

                    case (uint)VSConstants.VSStd97CmdID.Redo:
                        prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;
                        if (m_ScreenEditor.CanRedo())
                        {
                            prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
                        }
                        hr = VSConstants.S_OK;
                        break;

                    case (uint)VSConstants.VSStd97CmdID.MultiLevelUndo:
                        prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;
                        if (m_ScreenEditor.CanUndo())
                        {
                            prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
                        }
                        hr = VSConstants.S_OK;
                        break;

                    case (uint)VSConstants.VSStd97CmdID.MultiLevelRedo:
                        prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;
                        if (m_ScreenEditor.CanRedo())
                        {
                            prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
                        }
                        hr = VSConstants.S_OK;
                        break;

                   default:
                        hr = (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
                        break;
                }
            }
            else
            {
                hr = (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
            }

            return hr;
        }

        #endregion

        #region IVsTrackSelectionEx implementation

        /// <summary>
        /// Sets the property browser to the object represented by the specified hierarchy project item
        /// </summary>
        /// <param name="hierarchy">IVsHierarchy representing the object to display in the property browser</param>
        /// <param name="itemId">VSITEMID of the item in the hierarchy</param>
        public void TrackNodeSelection(IVsHierarchy hierarchy, uint itemId)
        {
            // Shows a hierarchy item in the property browser through IVsTrackSelectionEx; a null
            // hierarchy or a missing service does nothing. The service is requested directly
            // rather than through the cached TrackSelection property, and a service that does not
            // implement IVsTrackSelectionEx also gives null.
            if (hierarchy != null)
            {
                IVsTrackSelectionEx trackSel = GetService(typeof(ITrackSelection)) as IVsTrackSelectionEx;
                if (trackSel != null)
                {
                    IntPtr hierarchyPtr = IntPtr.Zero;
                    try
                    {
                        // GetComInterfaceForObject returns a pointer with a reference added; the
                        // finally block releases it whether or not OnSelectChangeEx succeeds, and
                        // SELCONTAINER_DONTCHANGE leaves the current selection container as it is.
                        hierarchyPtr = Marshal.GetComInterfaceForObject(hierarchy, typeof(IVsHierarchy));
                        trackSel.OnSelectChangeEx(hierarchyPtr, itemId, null, VSConstants.SELCONTAINER_DONTCHANGE);
                    }
                    finally
                    {
                        if (hierarchyPtr != IntPtr.Zero)
                        {
                            Marshal.Release(hierarchyPtr);
                        }
                    }
                }
            }
        }

        #endregion

        #region IVsWindowFrameNotify3

        /// <summary>
        /// Called when the window is closed (after OnClose).
        /// </summary>
        /// <param name="pgrfSaveOptions">[in, out] Indicates the document save options.</param>
        public int OnClose(ref uint pgrfSaveOptions)
        {
            // The save options are left unchanged.
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Called when the window frame docking state changes from tabbed to floating or vice versa.
        /// </summary>
        /// <param name="fDockable">[in] Indicates whether the frame is dockable or not: 1 = window frame is dockable; 0 = window frame is floating</param>
        /// <param name="x">[in] Indicates the new x-coordinate of the window frame rectangle (specified in screen coordinates).</param>
        /// <param name="y">[in] Indicates the new y-coordinate of the window frame rectangle.</param>
        /// <param name="w">[in] Indicates the new width of the window frame rectangle.</param>
        /// <param name="h">[in] Indicates the new height of the window frame rectangle.</param>
        public int OnDockableChange(int fDockable, int x, int y, int w, int h)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Called when the window is moved.
        /// </summary>
        /// <param name="x">[in] Indicates the new x-coordinate of the window frame rectangle (specified in screen coordinates).</param>
        /// <param name="y">[in] Indicates the new y-coordinate of the window frame rectangle.</param>
        /// <param name="w">[in] Indicates the new width of the window frame rectangle.</param>
        /// <param name="h">[in] Indicates the new height of the window frame rectangle.</param>
        public int OnMove(int x, int y, int w, int h)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Called when the window is shown or hidden.
        /// </summary>
        /// <param name="fShow">[in] fShow is one of the enumerated __FRAMESHOW values.</param>
        public int OnShow(int fShow)
        {
            // The shown or activated screen is the one the screen editor service commands.
            if (fShow == (int)__FRAMESHOW.FRAMESHOW_WinShown || fShow == (int)__FRAMESHOW.FRAMESHOW_TabActivated)
                m_Package.SetScreenEditorServiceProvider(this);
            // The layout toolbar is looked up once and cached. When it is not found, the method
            // returns S_OK and the lookup runs again on the next notification.
            try
            {
                if (_screenLayoutToolbar == null)
                    {
                        EnvDTE.DTE dte = (EnvDTE.DTE)Package.GetGlobalService(typeof(EnvDTE.DTE));
                    	_screenLayoutToolbar = FindCommandBar(GuidList.guidPVcScreenEditorPkgCmdSet, 1);
					}

				if (_screenLayoutToolbar == null)
				{
                	return VSConstants.S_OK;
                }
                // Shown, tab-activated, maximized and the extended mode make the toolbar visible;
                // every other notification, such as the tab being deactivated or the window being
                // hidden, hides it.
                switch (fShow)
                {
                    case (int)__FRAMESHOW.FRAMESHOW_WinShown:
                    case (int)__FRAMESHOW.FRAMESHOW_TabActivated:
                    case (int)__FRAMESHOW.FRAMESHOW_WinMaximized:
                    case FRAMESHOW_EXTENDED:
                        _screenLayoutToolbar.Visible = true;
                        break;

				    default:
                        _screenLayoutToolbar.Visible = false;
                        break;
                }
            }
            catch (Exception)
            {
                // eat this exception
                // if the command bar disappears while the window is open OnShow will attempt an operation on a NULL reference
                _screenLayoutToolbar = null;
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Called when the window is sized.
        /// </summary>
        /// <param name="x">[in] Indicates the new x-coordinate of the window frame rectangle (specified in screen coordinates).</param>
        /// <param name="y">[in] Indicates the new y-coordinate of the window frame rectangle.</param>
        /// <param name="w">[in] Indicates the new width of the window frame rectangle.</param>
        /// <param name="h">[in] Indicates the new height of the window frame rectangle.</param>
        public int OnSize(int x, int y, int w, int h)
        {
            return VSConstants.S_OK;
        }

        #endregion
        /// <summary>
        /// Gets the DTE object, treats it as an OLE service provider and queries
        /// IVsProfferCommands, using that interface's GUID as both the service and the interface
        /// id. Only an HRESULT of 0 leads to the command bar lookup; anything else returns null.
        /// The result is cast with as, so an object that is not a CommandBar also yields null.
        /// </summary>
        private CommandBar FindCommandBar(Guid guidCmdGroup, uint menuID)
        {
            EnvDTE.DTE dte = (EnvDTE.DTE)Package.GetGlobalService(typeof(EnvDTE.DTE));
            IOleServiceProvider sp = (IOleServiceProvider)dte;

            Guid guid = typeof(EnvDTE.IVsProfferCommands).GUID;
            object o = null;
            int hr = sp.QueryService(ref guid, ref guid, out o);

            if (hr == 0)
            {
                EnvDTE.IVsProfferCommands profferCmds = (EnvDTE.IVsProfferCommands)o;
                // menuID can be 0 for toolbars
                return profferCmds.FindCommandBar(IntPtr.Zero, ref guidCmdGroup, menuID) as CommandBar;
            }

            return null;
        }
    }
}
