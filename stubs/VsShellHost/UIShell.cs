// Stand-in for the Visual Studio shell's window services: its UI shell creates a tool window
// frame for each pane a package asks for (kept by its persistence slot, found again by
// FindToolWindow; shown the first time, it sites the pane and has it create its window), it keeps the editor factories that packages register and opens documents in
// them (document frames, enumerated as the shell does), and its task scheduler hands out the joinable task context that the SDK's
// tool window code runs on. Nothing is drawn; every other call answers S_OK with empty values.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Threading;
using OLE = Microsoft.VisualStudio.OLE.Interop;
using TextManager = Microsoft.VisualStudio.TextManager.Interop;

namespace VsShellHost
{
    public class UIShell : IVsUIShell, IVsTaskSchedulerService, IVsTaskSchedulerService2, IVsRegisterEditors, IVsUIShellOpenDocument
    {
        private readonly List<WindowFrame> m_Documents = new List<WindowFrame>();
        /// <summary>The editor factories that packages registered, by editor type.</summary>
        public readonly Dictionary<Guid, IVsEditorFactory> Editors = new Dictionary<Guid, IVsEditorFactory>();
        private readonly List<Guid> m_EditorCookies = new List<Guid>();
        private readonly Dictionary<Guid, WindowFrame> m_ToolWindows = new Dictionary<Guid, WindowFrame>();
        private readonly JoinableTaskContext m_Context = new JoinableTaskContext();

        /// <summary>
        /// Gives S_OK with a null enumerator, while the shell enumerates its tool window frames.
        /// </summary>
        public int GetToolWindowEnum(out IEnumWindowFrames ppenum) { ppenum = default; return 0; }
        public int GetDocumentWindowEnum(out IEnumWindowFrames ppenum) { ppenum = new FrameEnum(m_Documents); return 0; }
        /// <summary>
        /// grfFTW is ignored: an unknown slot gives a null frame with S_OK, even with
        /// FTW_fForceCreate, with which the shell creates the window.
        /// </summary>
        public int FindToolWindow(uint grfFTW, ref Guid rguidPersistenceSlot, out IVsWindowFrame ppWindowFrame) { WindowFrame frame; m_ToolWindows.TryGetValue(rguidPersistenceSlot, out frame); ppWindowFrame = frame; return 0; }
        public int CreateToolWindow(uint grfCTW, uint dwToolWindowId, object punkTool, ref Guid rclsidTool, ref Guid rguidPersistenceSlot, ref Guid rguidAutoActivate, OLE.IServiceProvider psp, string pszCaption, int[] pfDefaultPosition, out IVsWindowFrame ppWindowFrame) { ppWindowFrame = m_ToolWindows[rguidPersistenceSlot] = new WindowFrame { Pane = punkTool, Site = psp ?? ShellHost.Instance }; return 0; }
        public int CreateDocumentWindow(uint grfCDW, string pszMkDocument, IVsUIHierarchy pUIH, uint itemid, IntPtr punkDocView, IntPtr punkDocData, ref Guid rguidEditorType, string pszPhysicalView, ref Guid rguidCmdUI, OLE.IServiceProvider psp, string pszOwnerCaption, string pszEditorCaption, int[] pfDefaultPosition, out IVsWindowFrame ppWindowFrame) { ppWindowFrame = default; return 0; }
        public int SetErrorInfo(int hr, string pszDescription, uint dwReserved, string pszHelpKeyword, string pszSource) { return 0; }
        public int ReportErrorInfo(int hr) { return 0; }
        public int GetDialogOwnerHwnd(out IntPtr phwnd) { phwnd = default; return 0; }
        public int EnableModeless(int fEnable) { return 0; }
        public int SaveDocDataToFile(VSSAVEFLAGS grfSave, object pPersistFile, string pszUntitledPath, out string pbstrDocumentNew, out int pfCanceled) { pbstrDocumentNew = default; pfCanceled = default; return 0; }
        public int SetupToolbar(IntPtr hwnd, IVsToolWindowToolbar ptwt, out IVsToolWindowToolbarHost pptwth) { pptwth = default; return 0; }
        public int SetForegroundWindow() { return 0; }
        public int TranslateAcceleratorAsACmd(OLE.MSG[] pMsg) { return 0; }
        public int UpdateCommandUI(int fImmediateUpdate) { return 0; }
        public int UpdateDocDataIsDirtyFeedback(uint docCookie, int fDirty) { return 0; }
        public int RefreshPropertyBrowser(int dispid) { return 0; }
        public int SetWaitCursor() { return 0; }
        public int PostExecCommand(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, ref object pvaIn) { return 0; }
        public int ShowContextMenu(uint dwCompRole, ref Guid rclsidActive, int nMenuId, POINTS[] pos, OLE.IOleCommandTarget pCmdTrgtActive) { return 0; }
        /// <summary>
        /// Shows no box and gives result 0, which is no button's id, so a test for IDOK or IDYES
        /// fails.
        /// </summary>
        public int ShowMessageBox(uint dwCompRole, ref Guid rclsidComp, string pszTitle, string pszText, string pszHelpFile, uint dwHelpContextID, OLEMSGBUTTON msgbtn, OLEMSGDEFBUTTON msgdefbtn, OLEMSGICON msgicon, int fSysAlert, out int pnResult) { pnResult = default; return 0; }
        public int SetMRUComboText(ref Guid pguidCmdGroup, uint dwCmdID, string lpszText, int fAddToList) { return 0; }
        public int SetToolbarVisibleInFullScreen(Guid[] pguidCmdGroup, uint dwToolbarId, int fVisibleInFullScreen) { return 0; }
        public int FindToolWindowEx(uint grfFTW, ref Guid rguidPersistenceSlot, uint dwToolWinId, out IVsWindowFrame ppWindowFrame) { ppWindowFrame = default; return 0; }
        public int GetAppName(out string pbstrAppName) { pbstrAppName = default; return 0; }
        public int GetVSSysColor(VSSYSCOLOR dwSysColIndex, out uint pdwRGBval) { pdwRGBval = default; return 0; }
        public int SetMRUComboTextW(Guid[] pguidCmdGroup, uint dwCmdID, string pwszText, int fAddToList) { return 0; }
        public int PostSetFocusMenuCommand(ref Guid pguidCmdGroup, uint nCmdID) { return 0; }
        public int GetCurrentBFNavigationItem(out IVsWindowFrame ppWindowFrame, out string pbstrData, out object ppunk) { ppWindowFrame = default; pbstrData = default; ppunk = default; return 0; }
        public int AddNewBFNavigationItem(IVsWindowFrame pWindowFrame, string bstrData, object punk, int fReplaceCurrent) { return 0; }
        public int OnModeChange(DBGMODE dbgmodeNew) { return 0; }
        public int GetErrorInfo(out string pbstrErrText) { pbstrErrText = default; return 0; }
        public int GetOpenFileNameViaDlg(VSOPENFILENAMEW[] pOpenFileName) { return 0; }
        public int GetSaveFileNameViaDlg(VSSAVEFILENAMEW[] pSaveFileName) { return 0; }
        public int GetDirectoryViaBrowseDlg(VSBROWSEINFOW[] pBrowse) { return 0; }
        public int CenterDialogOnWindow(IntPtr hwndDialog, IntPtr hwndParent) { return 0; }
        public int GetPreviousBFNavigationItem(out IVsWindowFrame ppWindowFrame, out string pbstrData, out object ppunk) { ppWindowFrame = default; pbstrData = default; ppunk = default; return 0; }
        public int GetNextBFNavigationItem(out IVsWindowFrame ppWindowFrame, out string pbstrData, out object ppunk) { ppWindowFrame = default; pbstrData = default; ppunk = default; return 0; }
        public int GetURLViaDlg(string pszDlgTitle, string pszStaticLabel, string pszHelpTopic, out string pbstrURL) { pbstrURL = default; return 0; }
        public int RemoveAdjacentBFNavigationItem(RemoveBFDirection rdDir) { return 0; }
        public int RemoveCurrentNavigationDupes(RemoveBFDirection rdDir) { return 0; }
        /// <summary>
        /// These give null and never run the task body, while the shell returns a task it
        /// schedules.
        /// </summary>
        public IVsTask CreateTask(uint context, IVsTaskBody pTaskBody) { return default; }
        public IVsTask CreateTaskEx(uint context, uint options, IVsTaskBody pTaskBody, object pAsyncState) { return default; }
        public IVsTask ContinueWhenAllCompleted(uint context, uint dwTasks, IVsTask[] pDependentTasks, IVsTaskBody pTaskBody) { return default; }
        public IVsTask ContinueWhenAllCompletedEx(uint context, uint dwTasks, IVsTask[] pDependentTasks, uint options, IVsTaskBody pTaskBody, object pAsyncState) { return default; }
        public IVsTaskCompletionSource CreateTaskCompletionSource() { return default; }
        public IVsTaskCompletionSource CreateTaskCompletionSourceEx(uint options, object AsyncState) { return default; }
        public int IsDocumentOpen(IVsUIHierarchy pHierCaller, uint itemidCaller, string pszMkDocument, ref Guid rguidLogicalView, uint grfIDO, out IVsUIHierarchy ppHierOpen, uint[] pitemidOpen, out IVsWindowFrame ppWindowFrame, out int pfOpen) { ppHierOpen = default; ppWindowFrame = default; pfOpen = default; return 0; }
        public int IsDocumentInAProject(string pszMkDocument, out IVsUIHierarchy ppUIH, out uint pitemid, out OLE.IServiceProvider ppSP, out int pDocInProj) { ppUIH = default; pitemid = default; ppSP = default; pDocInProj = default; return 0; }
        public int OpenDocumentViaProject(string pszMkDocument, ref Guid rguidLogicalView, out OLE.IServiceProvider ppSP, out IVsUIHierarchy ppHier, out uint pitemid, out IVsWindowFrame ppWindowFrame) { ppSP = default; ppHier = default; pitemid = default; ppWindowFrame = default; return 0; }
        public int OpenStandardEditor(uint grfOpenStandard, string pszMkDocument, ref Guid rguidLogicalView, string pszOwnerCaption, IVsUIHierarchy pHier, uint itemid, IntPtr punkDocDataExisting, OLE.IServiceProvider psp, out IVsWindowFrame ppWindowFrame) { ppWindowFrame = default; return 0; }
        public int OpenStandardPreviewer(uint ospOpenDocPreviewer, string pszURL, VSPREVIEWRESOLUTION resolution, uint dwReserved) { return 0; }
        public int GetStandardEditorFactory(uint dwReserved, ref Guid pguidEditorType, string pszMkDocument, ref Guid rguidLogicalView, out string pbstrPhysicalView, out IVsEditorFactory ppEF) { pbstrPhysicalView = default; ppEF = default; return 0; }
        public int MapLogicalView(ref Guid rguidEditorType, ref Guid rguidLogicalView, out string pbstrPhysicalView) { pbstrPhysicalView = default; return 0; }
        public int OpenSpecificEditor(uint grfOpenSpecific, string pszMkDocument, ref Guid rguidEditorType, string pszPhysicalView, ref Guid rguidLogicalView, string pszOwnerCaption, IVsUIHierarchy pHier, uint itemid, IntPtr punkDocDataExisting, OLE.IServiceProvider pSPHierContext, out IVsWindowFrame ppWindowFrame) { ppWindowFrame = default; return 0; }
        public int InitializeEditorInstance(uint grfIEI, IntPtr punkDocView, IntPtr punkDocData, string pszMkDocument, ref Guid rguidEditorType, string pszPhysicalView, ref Guid rguidLogicalView, string pszOwnerCaption, string pszEditorCaption, IVsUIHierarchy pHier, uint itemid, IntPtr punkDocDataExisting, OLE.IServiceProvider pSPHierContext, ref Guid rguidCmdUI, out IVsWindowFrame ppWindowFrame) { ppWindowFrame = default; return 0; }
        public int IsSpecificDocumentViewOpen(IVsUIHierarchy pHierCaller, uint itemidCaller, string pszMkDocument, ref Guid rguidEditorType, string pszPhysicalView, uint grfIDO, out IVsUIHierarchy ppHierOpen, out uint pitemidOpen, out IVsWindowFrame ppWindowFrame, out int pfOpen) { ppHierOpen = default; pitemidOpen = default; ppWindowFrame = default; pfOpen = default; return 0; }
        /// <summary>
        /// Opens the document outside any project: ppSP, ppHier and pitemid stay empty, while the
        /// shell gives the project holding it.
        /// </summary>
        public int OpenDocumentViaProjectWithSpecific(string pszMkDocument, uint grfEditorFlags, ref Guid rguidEditorType, string pszPhysicalView, ref Guid rguidLogicalView, out OLE.IServiceProvider ppSP, out IVsUIHierarchy ppHier, out uint pitemid, out IVsWindowFrame ppWindowFrame)
        {
            // As the shell opens a document in a given editor: the registered factory makes the
            // view and data, the data loads the document, and a frame shows the view.
            ppSP = null;
            ppHier = null;
            pitemid = 0;
            ppWindowFrame = null;
            IVsEditorFactory factory;
            if (!Editors.TryGetValue(rguidEditorType, out factory))
                return unchecked((int)0x80004005); // E_FAIL
            IntPtr view, data;
            string caption;
            Guid cmdUI;
            int flags;
            int hr = factory.CreateEditorInstance(2 /* CEF_OPENFILE */, pszMkDocument, pszPhysicalView, null, 0, IntPtr.Zero, out view, out data, out caption, out cmdUI, out flags);
            if (hr != 0)
                return hr;
            var frame = new WindowFrame { Pane = Marshal.GetObjectForIUnknown(view), DocData = Marshal.GetObjectForIUnknown(data) };
            Marshal.Release(view);
            Marshal.Release(data);
            var persist = frame.DocData as IVsPersistDocData;
            if (persist != null && (hr = persist.LoadDocData(pszMkDocument)) != 0)
                return hr;
            m_Documents.Add(frame);
            ppWindowFrame = frame;
            return 0;
        }
        public int OpenCopyOfStandardEditor(IVsWindowFrame pWindowFrame, ref Guid rguidLogicalView, out IVsWindowFrame ppNewWindowFrame) { ppNewWindowFrame = default; return 0; }
        public int GetFirstDefaultPreviewer(out string pbstrDefBrowserPath, out int pfIsInternalBrowser, out int pfIsSystemBrowser) { pbstrDefBrowserPath = default; pfIsInternalBrowser = default; pfIsSystemBrowser = default; return 0; }
        public int SearchProjectsForRelativePath(uint grfRPS, string pszRelPath, string[] pbstrAbsPath) { return 0; }
        public int AddStandardPreviewer(string pszExePath, string pszDisplayName, int fUseDDE, string pszDDEService, string pszDDETopicOpenURL, string pszDDEItemOpenURL, string pszDDETopicActivate, string pszDDEItemActivate, uint aspAddPreviewerFlags) { return 0; }

        public int RegisterEditor(ref Guid rguidEditor, IVsEditorFactory pVsPF, out uint pdwCookie)
        {
            Editors[rguidEditor] = pVsPF;
            m_EditorCookies.Add(rguidEditor);
            pdwCookie = (uint)m_EditorCookies.Count;
            return 0;
        }

        public int UnregisterEditor(uint dwCookie)
        {
            Editors.Remove(m_EditorCookies[(int)dwCookie - 1]);
            return 0;
        }

        public object GetAsyncTaskContext() { return m_Context; }
        public object GetTaskScheduler(uint context) { return default; }
    }

    /// <summary>The frame of a tool window: holds its pane and whether it is shown.</summary>
    public class WindowFrame : IVsWindowFrame, IVsWindowFrame2
    {
        public object Pane;
        public object DocData;
        /// <summary>The service provider a tool window's pane is sited with when its window is first created (then null).</summary>
        public OLE.IServiceProvider Site;

        public int Show()
        {
            // As the shell does, a tool window's pane is sited and its window created when the
            // frame is first shown (the pane's OnCreate runs there).
            var pane = Pane as IVsWindowPane;
            if (Site != null && pane != null)
            {
                IntPtr hwnd;
                pane.SetSite(Site);
                Site = null;
                try
                {
                    pane.CreatePaneWindow(IntPtr.Zero, 0, 0, 0, 0, out hwnd);
                }
                catch (EntryPointNotFoundException)
                {
                    // After OnCreate the SDK parents a WinForms pane's control into the frame
                    // through user32 (SetWindowLongPtr), which Mono lacks; no frame is drawn here.
                }
            }
            // The shell tells a view that implements the frame notifications that it is shown.
            var notify = Pane as IVsWindowFrameNotify;
            if (notify != null)
                notify.OnShow((int)__FRAMESHOW.FRAMESHOW_WinShown);
            var notify3 = Pane as IVsWindowFrameNotify3;
            if (notify3 != null)
                notify3.OnShow((int)__FRAMESHOW.FRAMESHOW_WinShown);
            return 0;
        }
        public int Hide() { return 0; }
        /// <summary>
        /// Always S_OK, which the shell gives only for a visible frame, even before Show or after
        /// Hide.
        /// </summary>
        public int IsVisible() { return 0; }
        public int ShowNoActivate() { return 0; }
        public int CloseFrame(uint grfSaveOptions) { return 0; }
        public int SetFramePos(VSSETFRAMEPOS dwSFP, ref Guid rguidRelativeTo, int x, int y, int cx, int cy) { return 0; }
        public int GetFramePos(VSSETFRAMEPOS[] pdwSFP, out Guid pguidRelativeTo, out int px, out int py, out int pcx, out int pcy) { pguidRelativeTo = default; px = default; py = default; pcx = default; pcy = default; return 0; }
        /// <summary>
        /// Only the view and data are answered; any other property gives null with S_OK, not the
        /// shell's value.
        /// </summary>
        public int GetProperty(int propid, out object pvar) { pvar = propid == (int)__VSFPROPID.VSFPROPID_DocView ? Pane : propid == (int)__VSFPROPID.VSFPROPID_DocData ? DocData : null; return 0; }
        public int SetProperty(int propid, object var) { return 0; }
        public int GetGuidProperty(int propid, out Guid pguid) { pguid = default; return 0; }
        public int SetGuidProperty(int propid, ref Guid rguid) { return 0; }
        public int QueryViewInterface(ref Guid riid, out IntPtr ppv) { ppv = default; return 0; }
        /// <summary>
        /// The sink is never called, unlike in the shell, which tells it of shows and closes; the
        /// cookie is always 1.
        /// </summary>
        public int Advise(IVsWindowFrameNotify pNotify, out uint pdwCookie) { pdwCookie = 1; return 0; }
        public int Unadvise(uint dwCookie) { return 0; }
        public int ActivateOwnerDockedWindow() { return 0; }
        public int IsOnScreen(out int pfOnScreen) { pfOnScreen = default; return 0; }
    }

    /// <summary>Enumerates the open document frames.</summary>
    public class FrameEnum : IEnumWindowFrames
    {
        private readonly List<WindowFrame> m_Frames;
        private int m_Next;

        public FrameEnum(List<WindowFrame> frames) { m_Frames = frames; }

        public int Next(uint celt, IVsWindowFrame[] rgelt, out uint pceltFetched)
        {
            pceltFetched = 0;
            while (pceltFetched < celt && m_Next < m_Frames.Count)
                rgelt[pceltFetched++] = m_Frames[m_Next++];
            return pceltFetched == celt ? 0 : 1;
        }

        public int Skip(uint celt) { m_Next += (int)celt; return 0; }
        public int Reset() { m_Next = 0; return 0; }
        public int Clone(out IEnumWindowFrames ppenum) { ppenum = new FrameEnum(m_Frames) { m_Next = m_Next }; return 0; }
    }
}
