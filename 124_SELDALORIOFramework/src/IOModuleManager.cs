/*
 * Mediates between a project-side module keeper, the module catalog and the module editor UI for
 * I/O modules. A shared instance is built by the static constructor and later bound to a keeper
 * through CreateIOModuleManager or AttachToModuleKeeper; until then the controller-family check
 * fails, so catalog lookups that apply the usability checks return nothing. Module lookups go to
 * the catalog manager by identity (UP module ID, vendor, product type, product code, revision) and
 * must pass the CCW version, controller firmware version and controller family checks before they
 * are handed out. Keeper events such as project open, build, download, upload, online state and
 * controller state are forwarded to the single active editor control, while catalog and editor
 * events are re-raised to this manager's own subscribers. Configuration page managers are built
 * either from a XAML profile path or by loading a class from an assembly that the catalog names.
 */
namespace SELDALOR.IOFramework
{
    using SELDALOR.CatalogService;
    using SELDALOR.DataAccessor;
    using SELDALOR.IOFramework.Globalization;
    using log4net;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Both constructors are private, so outside code reaches this type only through Instance or
    /// CreateIOModuleManager, which hand out the one object built by the static constructor.
    /// </summary>
    internal class IOModuleManager : IIOModuleManager, IDisposable
    {
        /// <summary>
        /// These four names match the named capture groups in DeviceKeyRegex, one per field of a
        /// device key.
        /// </summary>
        private const string DevKey_Vendor = "VendorID";
        private const string DevKey_ProdType = "ProdType";
        private const string DevKey_ProdCode = "ProdCode";
        private const string DevKey_MajRev = "MajRev";
        /// <summary>
        /// Passed as the flags argument to IVsUIShell.FindToolWindow in IsModuleSelectedAllowed.
        /// </summary>
        private const uint FindToolWindowFindFirst = 0x00800000;
        /// <summary>
        /// Static log4net logger named after this class; failures in version checks and config page
        /// manager creation are reported through it.
        /// </summary>
        private static readonly ILog logger_ = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Catalog source for module lookups, profile data and config page assemblies; assigned in
        /// the constructors from the overridable GetModuleCatalogMgr.
        /// </summary>
        private IModuleCatalogManager moduleCatalogManager;
        /// <summary>
        /// Null until a keeper is attached, and many members test it first: online state, slot
        /// contents, controller name and firmware version all come from it.
        /// </summary>
        private IModuleKeeper moduleKeeper;
        /// <summary>
        /// Backing field for ActiveModuleEditor; holds at most one editor at a time and is cleared
        /// directly when that editor reports it has closed.
        /// </summary>
        private ModuleEditorControl activeModuleEditor_;
        /// <summary>
        /// Matches a word-bounded run of exactly 14 hex digits in either case and splits it into
        /// groups of 4, 4, 4 and 2 digits named by the DevKey_ constants.
        /// </summary>
        private static Regex DeviceKeyRegex = new Regex(@"\b(?<VendorID>[0-9a-fA-F]{4})(?<ProdType>[0-9a-fA-F]{4})(?<ProdCode>[0-9a-fA-F]{4})(?<MajRev>[0-9a-fA-F]{2})\b");
        /// <summary>
        /// Set to true by Dispose(bool) on its first call.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Backing delegates for the four custom events below; the add and remove accessors replace
        /// them with compare-and-swap loops instead of locks.
        /// </summary>
        private EventHandler<ModuleConfigChangedEventArgs> moduleConfigChanged;
        private EventHandler<ModuleSelectedEventArgs> moduleSelected;
        private EventHandler<ModuleDragAndDropEventArgs> moduleBeginDrag;
        private EventHandler<ModuleDragAndDropEventArgs> moduleEndDrag;

        /// <summary>
        /// Runs once before the first use of the type, so Instance is never null when read; the
        /// instance starts with no keeper attached.
        /// </summary>
        static IOModuleManager()
        {
            Instance = new IOModuleManager();
        }

        /// <summary>
        /// Binds the keeper to the shared instance and returns it. Because AttachToModuleKeeper
        /// ignores a different keeper once one is attached, a later call with another keeper still
        /// returns the instance, but the first keeper stays bound.
        /// </summary>
        internal static IIOModuleManager CreateIOModuleManager(IModuleKeeper keeper)
        {
            Instance.AttachToModuleKeeper(keeper);
            return Instance; 
        }

        /// <summary>
        /// The shared manager; the private setter is used only by the static constructor.
        /// </summary>
        public static IIOModuleManager Instance { get; private set; }

        /// <summary>
        /// Reads bits 5 to 7 of the ID: 1 gives INPUT, 2 gives OUTPUT, and any other value gives
        /// RESERVED. For example, 0x43 shifted right by 5 is 2, so it is OUTPUT; 0x03 gives 0 and
        /// is RESERVED, which is also what a virtual module ID maps to.
        /// </summary>
        public static Categories GetCategoryFromModuleID(byte moduleID)
        {
            Categories category = Categories.RESERVED;
            switch ((moduleID >> 5) & 0x07)
            {
                case 0x01:
                    category = Categories.INPUT;
                    break;
                case 0x02:
                    category = Categories.OUTPUT;
                    break;
            }
            return category;
        }

        /// <summary>
        /// Keeps the low five bits, so the result is always in the range 0 to 31; for example, 0x43
        /// &amp; 0x1F gives slot 3.
        /// </summary>
        public static int GetSlotFromModuleID(byte moduleID)
        {
            int slot = 0;

            slot = moduleID & 0x1F;

            return slot;
               
        }

        /// <summary>
        /// Inverse of the two decoders above: the type sets bits 5 to 7 and the slot fills bits 0
        /// to 4. For example, InputModule in slot 3 gives 0x20 | 3 = 0x23. A negative slot is
        /// clamped to 0, a slot above 31 keeps only its low five bits (35 becomes 3), and a type
        /// not listed in the switch leaves the high bits at zero.
        /// </summary>
        public static byte GetModuleID(ModuleType moduleType, int slot)
        {
            byte moduleID = 0;

            if (slot < 0)
            {
                slot = 0;
            }

            switch (moduleType)
            {
                case ModuleType.VirtualModule:
                    moduleID = 0x00;
                    break;
                case ModuleType.InputModule:
                    moduleID = 0x20;
                    break;
                case ModuleType.OutputModule:
                    moduleID = 0x40;
                    break;
            }

            moduleID |= (byte)(slot & 0x1F);

            return moduleID;
        }

        /// <summary>
        /// Assigning a different editor first calls ForceToClose on the current one, which keeps a
        /// single editor alive.
        /// </summary>
        private ModuleEditorControl ActiveModuleEditor
        {
            get { return activeModuleEditor_; }
            set 
            {
                // Re-assigning the same editor skips the close, so reusing the active editor in
                // GetModuleEditorControl does not shut it down.
                if (activeModuleEditor_ != value)
                {
                    if (activeModuleEditor_ != null)
                    {
                        activeModuleEditor_.ForceToClose();
                    }

                    activeModuleEditor_ = value;
                }
            }
        }

        /// <summary>
        /// Used only by the static constructor; the keeper is attached later through
        /// AttachToModuleKeeper.
        /// </summary>
        private IOModuleManager()
        {
            moduleKeeper = null;
            moduleCatalogManager = GetModuleCatalogMgr();
        }

        /// <summary>
        /// Attaches the keeper before the catalog manager is set, so the keeper subscriptions exist
        /// before any catalog lookup can happen.
        /// </summary>
        private IOModuleManager(IModuleKeeper keeper)
        {
            AttachToModuleKeeper(keeper);
            moduleCatalogManager = GetModuleCatalogMgr();
        }

        /// <summary>
        /// Overridable hook that supplies the catalog manager; by default it returns the
        /// ModuleCatalogManager singleton.
        /// </summary>
        protected virtual IModuleCatalogManager GetModuleCatalogMgr()
        {
            return ModuleCatalogManager.Instance;
        }

        /// <summary>
        /// Returns true only when the Visual Studio shell service is available, the tool window
        /// with the GUID below is found, IsOnScreen succeeds and it reports a nonzero on-screen
        /// flag; every other outcome gives false.
        /// </summary>
        protected bool IsModuleSelectedAllowed()
        {
            IVsUIShell shell = (IVsUIShell)Package.GetGlobalService(typeof(SVsUIShell));

            if (shell != null)
            {
                // Identity of the tool window whose visibility decides the result; FindToolWindow
                // takes it by ref.
                Guid catalogID = new Guid("78188AE3-316D-4a6b-8AD1-D985B7B8D0ED");

                IVsWindowFrame window = null;

                shell.FindToolWindow(FindToolWindowFindFirst, ref catalogID, out window);

                if (window != null)
                {
                    int isOnScreen = 0;
                    int ret = window.IsOnScreen(out isOnScreen);

                    // The on-screen flag is used only when the call returns S_OK; a failed call
                    // falls through to false.
                    if (ret == VSConstants.S_OK)
                    {
                        return !(isOnScreen == 0);                      
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Routes the catalog view's selection and drag events to this manager so that they are
        /// re-raised to its own subscribers. A null catalog is ignored.
        /// </summary>
        public void BindToDeviceCatalog(CCWModuleCatalog catalog)
        {
            if (catalog != null)
            {
                // Detaching first means that binding the same catalog more than once leaves each
                // handler subscribed a single time instead of firing it repeatedly.
                catalog.ModuleSeleted -= new EventHandler<ModuleSelectedEventArgs>(CatalogView_ModuleSelected);
                catalog.ModuleBeginDrag -= new EventHandler<ModuleDragAndDropEventArgs>(CatalogView_ModuleBeginDrag);
                catalog.ModuleEndDrag -= new EventHandler<ModuleDragAndDropEventArgs>(CatalogView_ModuleEndDrag);

                catalog.ModuleSeleted += new EventHandler<ModuleSelectedEventArgs>(CatalogView_ModuleSelected);
                catalog.ModuleBeginDrag += new EventHandler<ModuleDragAndDropEventArgs>(CatalogView_ModuleBeginDrag);
                catalog.ModuleEndDrag += new EventHandler<ModuleDragAndDropEventArgs>(CatalogView_ModuleEndDrag);
            }
        }
        /// <summary>
        /// Asks the keeper for the identity and config data accessor of the module in the given
        /// slot and fills the ref arguments. Returns false without a keeper, in which case the
        /// caller's initial values are left as they were.
        /// </summary>
        private bool GetModuleInfoFromCCW(byte moduleID, ref ushort? upModuleID, ref ushort vendorID, ref ushort prodType, ref ushort prodCode, ref ushort revision, ref IConfigDataAccessor dataAccessor)
        {
            // Get Module ID info from module itself

            if (moduleKeeper == null)
            {
                return false;
            }

            return moduleKeeper.GetModuleInfoFromCCW(moduleID, ref upModuleID, ref vendorID, ref prodType, ref prodCode, ref revision, ref dataAccessor);
        }

        /// <summary>
        /// Resolves the module physically in a slot: returns null with no keeper or for an empty
        /// slot. Otherwise it reads the slot's identity from the keeper, looks it up in the catalog
        /// along with the slot's data accessor and applies the usability checks. The ID is stamped
        /// onto the module only when it passes.
        /// </summary>
        private IIOModule GetIOModule(byte moduleID)
        {
            if (moduleKeeper == null)
            {
                return null;
            }

            // ignore empty slot or invalid module ID
            if (moduleKeeper.IsEmptySlot(moduleID))
            {
                return null;
            }

            ushort? upModuleID = null;
            ushort vendorID = 0;
            ushort prodType = 0;
            ushort prodCode = 0; 
            ushort revision = 0;
            IConfigDataAccessor dataAccessor = null;
            if (GetModuleInfoFromCCW(moduleID, ref upModuleID, ref vendorID, ref prodType, ref prodCode, ref revision, ref dataAccessor))
            {
                // Unlike the identity-only overloads further down, this lookup passes the slot's
                // data accessor to the catalog manager.
                IIOModule module = moduleCatalogManager.GetIOModule(upModuleID, vendorID, prodType, prodCode, revision, dataAccessor);
                // A module that does not implement IIOModuleEx becomes null here, which
                // CheckModuleUsability rejects, so only IIOModuleEx modules come back from this
                // method.
                IIOModuleEx module_ex = module as IIOModuleEx;
                if (CheckModuleUsability(module_ex))
                {
                    // Records which slot ID the returned module instance was resolved for.
                    module_ex.UpdateModuleID(moduleID);
                    return module;
                }
            }
            return null;
        }

        private void IModuleKeeper_ModuleDeleted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The three catalog view handlers re-raise the catalog's events with this manager as the
        /// sender.
        /// </summary>
        private void CatalogView_ModuleSelected(object sender, ModuleSelectedEventArgs e)
        {
            OnModuleSelected(e);
        }

        private void CatalogView_ModuleBeginDrag(object sender, ModuleDragAndDropEventArgs e)
        {
            OnModuleBeginDrag(e);
        }

        private void CatalogView_ModuleEndDrag(object sender, ModuleDragAndDropEventArgs e)
        {
            OnModuleEndDrag(e);
        }

        /// <summary>
        /// Clears the field directly instead of going through ActiveModuleEditor, so the setter
        /// does not call ForceToClose on the editor that has just closed.
        /// </summary>
        private void ModuleEditor_EditorClosed(object sender, EventArgs e)
        {
            activeModuleEditor_ = null;
        }

        /// <summary>
        /// A revision change inside the editor is reported to subscribers as a ModuleSeleted event
        /// carrying the editor's arguments.
        /// </summary>
        private void ModuleEditor_ModuleRevisionChanged(object sender, ModuleSelectedEventArgs e)
        {
            OnModuleSelected(e);
        }
    
        /// <summary>
        /// Re-raises the editor's configuration change as IOModuleConfigChanged, with this manager
        /// as the sender.
        /// </summary>
        private void ModuleEditor_ModuleConfigChanged(object sender, ModuleConfigChangedEventArgs e)
        {
            // Reads the handler list into a local before the null test, so the delegate that is
            // invoked is the same one that was tested.
            EventHandler<ModuleConfigChangedEventArgs> handler = Interlocked.Exchange(ref moduleConfigChanged, moduleConfigChanged);

            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Each ModuleKeeper_ handler forwards the keeper's event to the matching On method, which
        /// passes it on to the active editor if there is one.
        /// </summary>
        private void ModuleKeeper_AfterDownload(object sender, EventArgs e)
        {
            OnAfterDownload(e);
        }

        private void ModuleKeeper_AfterUpload(object sender, EventArgs e)
        {
            OnAfterUpload(e);
        }

        private void ModuleKeeper_BeforeDownload(object sender, EventArgs e)
        {
            OnBeforeDownload(e);
        }
        
        private void ModuleKeeper_BeforeUpload(object sender, EventArgs e)
        {
            OnBeforeUpload(e);
        }


        private void ModuleKeeper_ControllerStateChanged(object sender, ControllerStateChangedEventArgs e)
        {
            OnControllerStateChanged(e);
        }


        private void ModuleKeeper_OnlineStateChanged(object sender, OnlineStateChangeEventArgs e)
        {
            OnIsOnlineChanged(e);
        }

        private void ModuleKeeper_ProjectClosed(object sender, EventArgs e)
        {
            OnProjectClosed(e);
        }

        private void ModuleKeeper_ProjectExported(object sender, EventArgs e)
        {
            OnProjectExported(e);
        }

        private void ModuleKeeper_ProjectImported(object sender, EventArgs e)
        {
            OnProjectImproted(e);
        }

        private void ModuleKeeper_ProjectOpen(object sender, EventArgs e)
        {
            OnProjectOpen(e);
        }

        private void ModuleKeeper_ConfigDataRefreshed(object sender, EventArgs e)
        {
            OnConfigDataRefreshed(e);
        }

        private void ModuleKeeper_CIPObjectDataChanged(object sender, EventArgs e)
        {
            OnCIPObjectDataChanged(e);
        }

        private void ModuleKeeper_StartBuild(object sender, EventArgs e)
        {
            OnStartBuild(e);
        }

        /// <summary>
        /// Standard Dispose entry point: the work goes through Dispose(bool), and finalization is
        /// suppressed afterwards.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool isDisposing)
        {
            if (!disposed)
            {
                disposed = true;
            }
        }

        /// <summary>
        /// Returns the active editor only when it exists and its control has not been disposed;
        /// otherwise it returns null.
        /// </summary>
        private UserControl GetAcitveModuleEditor()
        {
            UserControl ucControl = activeModuleEditor_;
            if (ucControl != null && !ucControl.IsDisposed)
            {
                return ucControl;
            }

            return null;
        }

        /// <summary>
        /// True when the catalog holds a module with this identity that also passes the CCW,
        /// firmware and controller-family checks.
        /// </summary>
        public   bool IsModuleSupported(ushort? upModuleID,
                                        ushort  vendorID,
                                        ushort  prodType,
                                        ushort  prodCode,
                                        ushort  revision)
        {
            IIOModule module = GetIOModule(upModuleID, vendorID, prodType, prodCode, revision);

            return module != null;
        }

        /// <summary>
        /// Same test as the overload above, but it also reports why the module was rejected; the
        /// message stays empty when the module is supported.
        /// </summary>
        public   bool IsModuleSupported(ushort?  upModuleID,
                                        ushort   vendorID,
                                        ushort   prodType,
                                        ushort   prodCode,
                                        ushort   revision,
                                        out string errorMsg)
        {
            IIOModule module = GetIOModule(upModuleID, vendorID, prodType, prodCode, revision, out errorMsg);

            return module != null;
        }

        /// <summary>
        /// Builds the config page manager for the module in a slot; the result is null when the
        /// slot holds no usable module.
        /// </summary>
        protected IModuleConfigPageMgr GetModuleProfileInstance(byte moduleID)
        {
            IIOModule module = GetIOModule(moduleID);
                       
            return CreateModuleProfileInstance(module);
        }

        /// <summary>
        /// Returns null for a null module, when the CCW or firmware version check fails, when no
        /// keeper is attached, or when the page manager cannot be built; only the last of these
        /// cases is logged.
        /// </summary>
        public IConfigPage FindConfigPage(IIOModule module, Guid pageID)
        {
            if (module == null)
            {
                return null;
            }

            if (!DoVersionCheck(module))
            {
                return null;
            }

            IConfigPage page = null;

            // The manager is built before the keeper test, so without a keeper it is created and
            // then discarded.
            IModuleConfigPageMgr mgr = CreateModuleProfileInstance(module);

            if (moduleKeeper == null)
                return null;

            if (mgr != null)
            {
                // The page is chosen with the controller's catalog name and firmware version as
                // context, in addition to the page ID.
                page = mgr.GetConfigPage(pageID, moduleKeeper.GetControllerCatalogName(), moduleKeeper.GetControllerFWOSVersion());
            }
            else
            {
                logger_.ErrorFormat("IOModuleManager.FindConfigPage: Failed to create IModuleConfigPageMgr object");
            }

            return page;
        }

        /// <summary>
        /// This forwarder and the ones below share one shape: each fetches the live editor and
        /// passes the event to it, and does nothing when no editor is open or the editor's control
        /// is disposed.
        /// </summary>
        private void OnProjectOpen(EventArgs e)
        {
            UserControl ucControl = GetAcitveModuleEditor();
            if (ucControl != null && ucControl.IsDisposed == false)
            {
                activeModuleEditor_.OnProjectOpen(e);
            }
        }
        private void OnProjectClosed(EventArgs e)
        {
            UserControl ucControl = GetAcitveModuleEditor();
            if (ucControl != null && ucControl.IsDisposed == false)
            {
                activeModuleEditor_.OnProjectClosed(e);
            }
        }

        private void OnProjectImproted(EventArgs e)
        {
            UserControl ucControl = GetAcitveModuleEditor();
            if (ucControl != null && ucControl.IsDisposed == false)
            {
                activeModuleEditor_.OnProjectImproted(e);
            }
        }

        private void OnProjectExported(EventArgs e)
        {
            UserControl ucControl = GetAcitveModuleEditor();
            if (ucControl != null && ucControl.IsDisposed == false)
            {
                activeModuleEditor_.OnProjectExported(e);
            }

        }
        private void OnBeforeDownload(EventArgs e)
        {
            UserControl ucControl = GetAcitveModuleEditor();
            if (ucControl != null && ucControl.IsDisposed == false)
            {
                activeModuleEditor_.OnBeforeDownload(e);
            }
        }

        private void OnAfterDownload(EventArgs e)
        {
            UserControl ucControl = GetAcitveModuleEditor();
            if (ucControl != null && ucControl.IsDisposed == false)
            {
                activeModuleEditor_.OnAfterDownload(e);
            }
        }

        private void OnBeforeUpload(EventArgs e)
        {
            UserControl ucControl = GetAcitveModuleEditor();
            if (ucControl != null && ucControl.IsDisposed == false)
            {
                activeModuleEditor_.OnBeforeUpload(e);
            }
        }

        private void OnAfterUpload(EventArgs e)
        {
            UserControl ucControl = GetAcitveModuleEditor();
            if (ucControl != null && ucControl.IsDisposed == false)
            {
                activeModuleEditor_.OnAfterUpload(e);
            }
        }

        private void OnConfigDataRefreshed(EventArgs e)
        {
            UserControl ucControl = GetAcitveModuleEditor();
            if (ucControl != null && ucControl.IsDisposed == false)
            {
                activeModuleEditor_.OnConfigDataRefreshed(e);
            }
        }

        private void OnCIPObjectDataChanged(EventArgs e)
        {
            UserControl ucControl = GetAcitveModuleEditor();
            if (ucControl != null && ucControl.IsDisposed == false)
            {
                activeModuleEditor_.OnCIPObjectDataChanged(e);
            }
        }

        private void OnStartBuild(EventArgs e)
        {
            UserControl ucControl = GetAcitveModuleEditor();
            if (ucControl != null && ucControl.IsDisposed == false)
            {
                activeModuleEditor_.OnStartBuild(e);
            }
        }

        private void OnIsOnlineChanged(OnlineStateChangeEventArgs e)
        {
            UserControl ucControl = GetAcitveModuleEditor();
            if (ucControl != null && ucControl.IsDisposed == false)
            {
                activeModuleEditor_.OnIsOnlineChanged(e);
            }
        }

        private void OnControllerStateChanged(ControllerStateChangedEventArgs e)
        {
            UserControl ucControl = GetAcitveModuleEditor();
            if (ucControl != null && ucControl.IsDisposed == false)
            {
                activeModuleEditor_.OnControllerStateChanged(e);
            }
        }

        #region Configuration Event
        /// <summary>
        /// Custom accessors for IOModuleConfigChanged that update the backing delegate without a
        /// lock; the three events below follow the same pattern.
        /// </summary>
        public event EventHandler<ModuleConfigChangedEventArgs> IOModuleConfigChanged
        {
            add
            {
                EventHandler<ModuleConfigChangedEventArgs> args = moduleConfigChanged;
                EventHandler<ModuleConfigChangedEventArgs> args2;

                do
                {
                    args2 = args;
                    EventHandler<ModuleConfigChangedEventArgs> args3 = (EventHandler<ModuleConfigChangedEventArgs>)Delegate.Combine(args2, value);
                    // The swap succeeds only if the field still holds args2. If another thread
                    // changed it in the meantime, the returned value differs, and the loop retries
                    // by combining with that newer list, so no concurrent subscription is lost.
                    args = Interlocked.CompareExchange(ref moduleConfigChanged, args3, args2);
                }
                while (args != args2);
            }
            remove
            {
                EventHandler<ModuleConfigChangedEventArgs> args = moduleConfigChanged;
                EventHandler<ModuleConfigChangedEventArgs> args2;

                do
                {
                    args2 = args;
                    // Delegate.Remove takes out the last matching occurrence of the handler; if
                    // the handler is not in the list, the list is returned unchanged and the swap
                    // is still attempted.
                    EventHandler<ModuleConfigChangedEventArgs> args3 = (EventHandler<ModuleConfigChangedEventArgs>)Delegate.Remove(args2, value);
                    args = Interlocked.CompareExchange(ref moduleConfigChanged, args3, args2);
                }
                while (args != args2);
            }
        }

        /// <summary>
        /// Raises IOModuleConfigChanged with this manager as the sender, using the same
        /// snapshot-then-invoke step as the editor handler.
        /// </summary>
        private void OnIOModuleConfigChanged(ModuleConfigChangedEventArgs e)
        {
            EventHandler<ModuleConfigChangedEventArgs> handler = Interlocked.Exchange(ref moduleConfigChanged, moduleConfigChanged);

            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        #region IDevice Configuration Selected Event

        /// <summary>
        /// Event name spelled as it stands in the interface; it is raised for catalog selections
        /// and for editor revision changes.
        /// </summary>
        public event EventHandler<ModuleSelectedEventArgs> ModuleSeleted
        {
            add
            {
                EventHandler<ModuleSelectedEventArgs> args = moduleSelected;
                EventHandler<ModuleSelectedEventArgs> args2;

                do
                {
                    args2 = args;
                    EventHandler<ModuleSelectedEventArgs> args3 = (EventHandler<ModuleSelectedEventArgs>)Delegate.Combine(args2, value);
                    args = Interlocked.CompareExchange(ref moduleSelected, args3, args2);
                }
                while (args != args2);
            }
            remove
            {
                EventHandler<ModuleSelectedEventArgs> args = moduleSelected;
                EventHandler<ModuleSelectedEventArgs> args2;

                do
                {
                    args2 = args;
                    EventHandler<ModuleSelectedEventArgs> args3 = (EventHandler<ModuleSelectedEventArgs>)Delegate.Remove(args2, value);
                    args = Interlocked.CompareExchange(ref moduleSelected, args3, args2);
                }
                while (args != args2);
            }
        }

        /// <summary>
        /// Raises ModuleSeleted to the current subscribers, with this manager as the sender.
        /// </summary>
        private void OnModuleSelected(ModuleSelectedEventArgs e)
        {
            EventHandler<ModuleSelectedEventArgs> handler = Interlocked.Exchange<EventHandler<ModuleSelectedEventArgs>>(ref moduleSelected, moduleSelected);

            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion

        #region Drag And Drop
        /// <summary>
        /// Raised when the catalog view starts dragging a module; the add and remove accessors use
        /// the same compare-and-swap loop as IOModuleConfigChanged.
        /// </summary>
        public event EventHandler<ModuleDragAndDropEventArgs> ModuleBeginDrag
        {
            add
            {
                EventHandler<ModuleDragAndDropEventArgs> args = moduleBeginDrag;
                EventHandler<ModuleDragAndDropEventArgs> args2;

                do
                {
                    args2 = args;
                    EventHandler<ModuleDragAndDropEventArgs> args3 = (EventHandler<ModuleDragAndDropEventArgs>)Delegate.Combine(args2, value);
                    args = Interlocked.CompareExchange(ref moduleBeginDrag, args3, args2);
                }
                while (args != args2);
            }
            remove
            {
                EventHandler<ModuleDragAndDropEventArgs> args = moduleBeginDrag;
                EventHandler<ModuleDragAndDropEventArgs> args2;

                do
                {
                    args2 = args;
                    EventHandler<ModuleDragAndDropEventArgs> args3 = (EventHandler<ModuleDragAndDropEventArgs>)Delegate.Remove(args2, value);
                    args = Interlocked.CompareExchange(ref moduleBeginDrag, args3, args2);
                }
                while (args != args2);
            }
        }

        /// <summary>
        /// Raises ModuleBeginDrag to the current subscribers, with this manager as the sender.
        /// </summary>
        private void OnModuleBeginDrag(ModuleDragAndDropEventArgs e)
        {
            EventHandler<ModuleDragAndDropEventArgs> handler = Interlocked.Exchange(ref moduleBeginDrag, moduleBeginDrag);

            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion

        #region Drag And Drop

        /// <summary>
        /// Raised when the catalog view ends a module drag; the accessors mirror those of
        /// ModuleBeginDrag.
        /// </summary>
        public event EventHandler<ModuleDragAndDropEventArgs> ModuleEndDrag
        {
            add
            {
                EventHandler<ModuleDragAndDropEventArgs> args = moduleEndDrag;
                EventHandler<ModuleDragAndDropEventArgs> args2;

                do
                {
                    args2 = args;
                    EventHandler<ModuleDragAndDropEventArgs> args3 = (EventHandler<ModuleDragAndDropEventArgs>)Delegate.Combine(args2, value);
                    args = Interlocked.CompareExchange(ref moduleEndDrag, args3, args2);
                }
                while (args != args2);
            }
            remove
            {
                EventHandler<ModuleDragAndDropEventArgs> args = moduleEndDrag;
                EventHandler<ModuleDragAndDropEventArgs> args2;

                do
                {
                    args2 = args;
                    EventHandler<ModuleDragAndDropEventArgs> args3 = (EventHandler<ModuleDragAndDropEventArgs>)Delegate.Remove(args2, value);
                    args = Interlocked.CompareExchange(ref moduleEndDrag, args3, args2);
                }
                while (args != args2);
            }
        }

        /// <summary>
        /// Raises ModuleEndDrag to the current subscribers, with this manager as the sender.
        /// </summary>
        private void OnModuleEndDrag(ModuleDragAndDropEventArgs e)
        {
            EventHandler<ModuleDragAndDropEventArgs> handler = Interlocked.Exchange(ref moduleEndDrag, moduleEndDrag);

            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        /// <summary>
        /// Reports false when no keeper is attached; otherwise it reports the keeper's online
        /// state.
        /// </summary>
        public bool IsOnline
        {
            get
            {
                return (moduleKeeper != null && moduleKeeper.IsOnline);
            }
        }

        /// <summary>
        /// Resolves the module in the slot, which may be null, and passes it on to the private
        /// overload.
        /// </summary>
        public bool EditIOModule(byte moduleID)
        {
            IIOModule module = GetIOModule(moduleID);

            return EditIOModule(module);
        }

        private bool EditIOModule(IIOModule module)
        {
            return true;
        }

        /// <summary>
        /// Resolves the slot's module and opens an editor for it; the result is null when the slot
        /// has no usable module.
        /// </summary>
        public UserControl GetModuleEditorControl(byte moduleID, Guid pageIdentifier)
        {
            IIOModule module = GetIOModule(moduleID);

            return GetModuleEditorControl(module, pageIdentifier);
        }

        /// <summary>
        /// Reuses the active editor when it already edits the same module type and only switches it
        /// to the new module and page. Otherwise it creates a new editor, which replaces and closes
        /// the previous one.
        /// </summary>
        private UserControl GetModuleEditorControl(IIOModule module, Guid pageIdentifier)
        {
            if (module == null)
            {
                return null;
            }

            if (ActiveModuleEditor != null)
            {
                // This is a direct cast, so the editor's editing module must implement
                // IIOModuleEx; a null result skips the reuse path.
                IIOModuleEx moduleInEditor = (IIOModuleEx)ActiveModuleEditor.GetEditingModuleType();
                
                // ModuleTypeEquals decides reuse, so a module in another slot of the same type is
                // shown in the existing editor instead of a new one.
                if (moduleInEditor != null && moduleInEditor.ModuleTypeEquals(module))
                {
                    ActiveModuleEditor.ShowEditor(module, pageIdentifier);

                    return ActiveModuleEditor;
                }
            }   

            // Create a module editor
            IModuleEditorContainer editor = null;
            // The editor receives this manager and the requested page; the three subscriptions
            // feed its config changes, its close notice and its revision changes back into this
            // manager.
            editor = new ModuleEditorControl(module, this, pageIdentifier);
            editor.ModuleConfigChanged += new EventHandler<ModuleConfigChangedEventArgs>(ModuleEditor_ModuleConfigChanged);
            editor.EditorClosed += new EventHandler(ModuleEditor_EditorClosed);
            editor.ModuleRevisionChanged += new EventHandler<ModuleSelectedEventArgs>(ModuleEditor_ModuleRevisionChanged);
            
            // Setting the property, not the field, makes sure the previously active editor is
            // force-closed before the new one takes its place.
            ActiveModuleEditor = editor as ModuleEditorControl;
            return ActiveModuleEditor;
        }
    
        /// <summary>
        /// XAMLIOModule instances get a XAML-based page manager, and any other module type gets one
        /// loaded from an assembly. A null module gives null.
        /// </summary>
        public IModuleConfigPageMgr CreateModuleProfileInstance(IIOModule module)
        {
            if (module == null)
            {
                return null;
            }

            XAMLIOModule xamlModule = module as XAMLIOModule;
            if (xamlModule != null)
            {
                return CreateXMLBasedModuleProfileInstance(module);
            }
            else
            {
                return CreateDllBasedModuleProfileInstance(module);
            }
        }


        /// <summary>
        /// The catalog supplies the profile file path for this exact identity and revision; the
        /// manager is given that path, this manager and the module.
        /// </summary>
        private IModuleConfigPageMgr CreateXMLBasedModuleProfileInstance(IIOModule module)
        {
            string profilePath = moduleCatalogManager.GetModuleProfilePath(module.UpModuleID, module.VendorID,
                                                                           module.ProductType, module.ProductCode,
                                                                           module.ModuleRevision);

            IModuleConfigPageMgr configPage = new XAMLPageMgr(profilePath, this, module);

            return configPage;
        }

        /// <summary>
        /// Loads the assembly path and class name that the catalog lists for this identity, then
        /// creates that class through reflection. Any failure is logged and leaves the result null.
        /// </summary>
        private IModuleConfigPageMgr CreateDllBasedModuleProfileInstance(IIOModule module)
        {      
            IModuleConfigPageMgr configPage = null;
            string profileAssembly = moduleCatalogManager.GetAssemblyValue(module.UpModuleID, module.VendorID, module.ProductType, module.ProductCode, module.ModuleRevision);
            string profileClass = moduleCatalogManager.GetClassValue(module.UpModuleID, module.VendorID, module.ProductType, module.ProductCode, module.ModuleRevision);

            // The result keeps a {0} placeholder, which each ErrorFormat call below fills with the
            // failure detail.
            string formatMessage = string.Format("{0}{1}", "IOModuleManager.CreateModuleProfileInstance: ", "Failed to create instance of IModuleConfigPageMgr, \\r\\n{0}");

            // The profile class needs a public constructor that accepts this manager and the
            // module, in that order, or CreateInstance fails.
            object[] parameters = new object[2]
            {
                this,
                module
            };

            Assembly assembly = null;
            try
            {
                // Any load failure, whatever its exception type, is caught by the bare catch,
                // logged and turned into a null result.
                assembly = System.Reflection.Assembly.LoadFrom(profileAssembly);
            }
            catch
            {
                logger_.ErrorFormat(formatMessage, "Failed to load assembly" + profileAssembly);
                return configPage;
            }

            System.Type t;
            if (assembly != null)
            {
                try
                {
                    // GetType returns null for a class name that is not found in the assembly,
                    // which leaves configPage null without a log entry.
                    t = assembly.GetType(profileClass);

                    if (t != null)
                    {
                        // The result is cast to IModuleConfigPageMgr, so the profile class must
                        // implement that interface.
                        configPage = (IModuleConfigPageMgr)Activator.CreateInstance(t, parameters);
                    }
                }
                catch (ArgumentNullException e)
                {
                    // Each catch clause in this chain logs the exception message with the shared
                    // format and leaves configPage null; exception types not listed here propagate
                    // to the caller.
                    logger_.ErrorFormat(formatMessage, e.Message);
                }
                catch (ArgumentException e)
                {
                    logger_.ErrorFormat(formatMessage, e.Message);
                }
                catch (NotSupportedException e)
                {
                    logger_.ErrorFormat(formatMessage, e.Message);
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    logger_.ErrorFormat(formatMessage, e.Message);
                }
                catch (MethodAccessException e)
                {
                    logger_.ErrorFormat(formatMessage, e.Message);
                }
                catch (MemberAccessException e)
                {
                    logger_.ErrorFormat(formatMessage, e.Message);
                }
                catch (InvalidComObjectException e)
                {
                    logger_.ErrorFormat(formatMessage, e.Message);
                }
                catch (COMException e)
                {
                    logger_.ErrorFormat(formatMessage, e.Message);
                }
                catch (TypeLoadException e)
                {
                    logger_.ErrorFormat(formatMessage, e.Message);
                }
            }

            // Null when loading, type lookup or construction failed.
            return configPage;
        }

        /// <summary>
        /// Returns the catalog's framework modules that carry every flag in moduleCategory, pass
        /// the usability checks and list the given zero-based slot in their SupportedSlots mask.
        /// </summary>
        public IList<IIOModule> QueryFrameworkModules(Categories moduleCategory, int slot)
        {
            // Get all supported modules
            IList<IIOModule> modules = moduleCatalogManager.GetIOFrameworkModules();

            // Slot 3 gives the mask 0x0008. SupportedSlots is a 16-bit mask, so slot 16 gives
            // 0x10000, which truncates to zero, and then no module matches.
            ushort slotValue = (ushort)(1 << slot);

            // The category test needs all requested flags, not just any of them, so a combined
            // category only matches modules that carry each flag in it.
            return (from x in modules
                    where ((x.Category & moduleCategory) == moduleCategory) &&
                            CheckModuleUsability(x) &&
                            (x.SupportedSlots & slotValue) != 0
                    select x).ToList();
        }

        /// <summary>
        /// Returns an empty string instead of null when no catalog manager is set.
        /// </summary>
        public string GetCatalogNameFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode)
        {
            if (moduleCatalogManager != null)
            {
                return moduleCatalogManager.GetModuleCatalog(upModuleID, vendorID, prodType, prodCode);
            }

            return string.Empty;
        }

        /// <summary>
        /// Uses the calling thread's UI culture unless a culture is passed; the lookup is done by
        /// LCID.
        /// </summary>
        public string GetModuleDescriptionFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, CultureInfo cultureInfo)
        {
            if (moduleCatalogManager != null)
            {
                // Default language when cultureInfo is null.
                int lcid = Thread.CurrentThread.CurrentUICulture.LCID;
                if (cultureInfo != null)
                {
                    lcid = cultureInfo.LCID;
                }

                return moduleCatalogManager.GetModuleDescription(upModuleID, vendorID, prodType, prodCode, lcid);
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns null when no catalog manager is set; otherwise the catalog's image for this
        /// identity and revision.
        /// </summary>
        public Image GetModuleImageFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision)
        {
            if (moduleCatalogManager != null)
            {
                return moduleCatalogManager.GetModuleImage(upModuleID, vendorID, prodType, prodCode, revision);
            }

            return null;
        }

        /// <summary>
        /// Subscribes this manager to the keeper's thirteen lifecycle events. If no keeper is
        /// attached yet, it attaches the given one. If the same keeper is passed again, it
        /// resubscribes without duplicating handlers. If a different keeper is already attached, it
        /// returns without changing anything.
        /// </summary>
        public void AttachToModuleKeeper(IModuleKeeper mKeeper)
        {
            // Passing null while a keeper is attached also returns here, so this method cannot
            // detach a keeper.
            if (moduleKeeper != null && moduleKeeper != mKeeper)
            {
                return;
            }

            // At this point the old keeper is either null or the same object as mKeeper; removing
            // the handlers first stops a repeated attach from doubling every subscription.
            if (moduleKeeper != null)
            {
                moduleKeeper.AfterDownload -= ModuleKeeper_AfterDownload;
                moduleKeeper.AfterUpload -= ModuleKeeper_AfterUpload;
                moduleKeeper.BeforeDownload -= ModuleKeeper_BeforeDownload;
                moduleKeeper.BeforeUpload -= ModuleKeeper_BeforeUpload;
                moduleKeeper.ControllerStateChanged -= ModuleKeeper_ControllerStateChanged;
                moduleKeeper.OnlineStateChanged -= ModuleKeeper_OnlineStateChanged;
                moduleKeeper.ProjectClosed -= ModuleKeeper_ProjectClosed;
                moduleKeeper.ProjectExported -= ModuleKeeper_ProjectExported;
                moduleKeeper.ProjectImproted -= ModuleKeeper_ProjectImported;
                moduleKeeper.ProjectOpen -= ModuleKeeper_ProjectOpen;
                moduleKeeper.ConfigDataRefreshed -= ModuleKeeper_ConfigDataRefreshed;
                moduleKeeper.CIPObjectDataChanged -= ModuleKeeper_CIPObjectDataChanged;
                moduleKeeper.StartBuild -= ModuleKeeper_StartBuild;
            }

            // Can be null only when no keeper was attached before, in which case nothing is
            // subscribed.
            moduleKeeper = mKeeper;

            if (moduleKeeper != null)
            {
                moduleKeeper.AfterDownload += ModuleKeeper_AfterDownload;
                moduleKeeper.AfterUpload += ModuleKeeper_AfterUpload;
                moduleKeeper.BeforeDownload += ModuleKeeper_BeforeDownload;
                moduleKeeper.BeforeUpload += ModuleKeeper_BeforeUpload;
                moduleKeeper.ControllerStateChanged += ModuleKeeper_ControllerStateChanged;
                moduleKeeper.OnlineStateChanged += ModuleKeeper_OnlineStateChanged;
                moduleKeeper.ProjectClosed += ModuleKeeper_ProjectClosed;
                moduleKeeper.ProjectExported += ModuleKeeper_ProjectExported;
                moduleKeeper.ProjectImproted += ModuleKeeper_ProjectImported;
                moduleKeeper.ProjectOpen += ModuleKeeper_ProjectOpen;
                moduleKeeper.ConfigDataRefreshed += ModuleKeeper_ConfigDataRefreshed;
                moduleKeeper.CIPObjectDataChanged += ModuleKeeper_CIPObjectDataChanged;
                moduleKeeper.StartBuild += ModuleKeeper_StartBuild;
            }
        }

        /// <summary>
        /// Reads the version of the assembly that defines the runtime type of this object, which
        /// for a subclass may be a different assembly than this one.
        /// </summary>
        public Version GetIOFrameworkVersionInfo()
        {
            return this.GetType().Assembly.GetName().Version;
        }

        #region IIOModuleManager Members

        /// <summary>
        /// Unlike GetCatalogNameFromModuleProfile, this performs no null check on the catalog
        /// manager.
        /// </summary>
        public string GetModuleCatalogFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode)
        {
           return moduleCatalogManager.GetModuleCatalog(upModuleID, vendorID, prodType, prodCode); 
        }

        /// <summary>
        /// Takes the LCID directly instead of deriving it from a culture.
        /// </summary>
        public string GetModuleDescriptionFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, Int32 lcid)
        {
            return moduleCatalogManager.GetModuleDescription(upModuleID, vendorID, prodType, prodCode, lcid);
        }

        /// <summary>
        /// The profile accessors from here to GetModuleDefaultRevisionFromModuleProfile pass the
        /// identity straight to the catalog manager, with no usability check, so they answer for
        /// modules that GetIOModule would reject.
        /// </summary>
        public byte GetNumOfInputsFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision)
        {
            return moduleCatalogManager.GetNumOfInputs(upModuleID, vendorID, prodType, prodCode, revision);
        }

        public byte GetNumOfInputGrpsFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision)
        {
            return moduleCatalogManager.GetNumOfInputGrps(upModuleID, vendorID, prodType, prodCode, revision);
        }

        public byte GetNumOfOutputsFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision)
        {
            return moduleCatalogManager.GetNumOfOutputs(upModuleID, vendorID, prodType, prodCode, revision);
        }

        public byte GetNumOfOutputGrpsFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision)
        {
            return moduleCatalogManager.GetNumOfOutputGrps(upModuleID, vendorID, prodType, prodCode, revision);
        }

        public byte GetNumOfStatusFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision)
        {
            return moduleCatalogManager.GetNumOfStatus(upModuleID, vendorID, prodType, prodCode, revision);
        }

        public byte GetStatusOffsetFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision)
        {
            return moduleCatalogManager.GetStatusOffset(upModuleID, vendorID, prodType, prodCode, revision);
        }

        public byte GetNumOfControlsFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision)
        {
            return moduleCatalogManager.GetNumOfControls(upModuleID, vendorID, prodType, prodCode, revision);
        }

        public byte GetControlOffsetFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision)
        {
            return moduleCatalogManager.GetControlOffset(upModuleID, vendorID, prodType, prodCode, revision);
        }

        public byte GetNumOfDefConfigDataFromModuleDict(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision)
        {
            return moduleCatalogManager.GetNumOfConfigData(upModuleID, vendorID, prodType, prodCode, revision);
        }

        public byte GetNumOfUnusedInputsFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision)
        {
            return moduleCatalogManager.GetNumOfUnusedInputs(upModuleID, vendorID, prodType, prodCode, revision);
        }

        public byte GetNumOfUnusedOutputsFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision)
        {
            return moduleCatalogManager.GetNumOfUnusedOutputs(upModuleID, vendorID, prodType, prodCode, revision);
        }

        public List<ushort> GetCIPClassFromModuleDict(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision)
        {
            return moduleCatalogManager.GetCIPClass(upModuleID, vendorID, prodType, prodCode, revision);
        }

        public string GetUDFBLibraryFromModuleDict(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision)
        {
            return moduleCatalogManager.GetUDFBLibrary(upModuleID, vendorID, prodType, prodCode, revision);
        }

        public byte[] GetModuleConfigDataFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision)
        {
            return moduleCatalogManager.GetModuleConfigData(upModuleID, vendorID, prodType, prodCode, revision);
        }

        public Categories GetModuleCategoryFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode)
        {
            return moduleCatalogManager.GetModuleCategory(upModuleID, vendorID, prodType, prodCode);
        }

        public ushort GetModuleDefaultRevisionFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode)
        {
            return moduleCatalogManager.GetModuleDefaultRevision(upModuleID, vendorID, prodType, prodCode);
        }

        /// <summary>
        /// Never returns null: a null page set from the catalog becomes an empty SortedList, keyed
        /// by int.
        /// </summary>
        public System.Collections.Generic.SortedList<int, ModulePageInfo> GetModulePageList(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision, int lcid)
        {
            SortedList<int, ModulePageInfo> moduleList = moduleCatalogManager.GetConfigPageInfoSet(upModuleID, vendorID, prodType, prodCode, revision, lcid);

            if (moduleList != null)
            {
                return moduleList;
            }

            return new System.Collections.Generic.SortedList<int, ModulePageInfo>();
        }

        /// <summary>
        /// Both checks always run, so both can log. The module passes only if the CCW check and the
        /// firmware check both pass.
        /// </summary>
        public bool DoVersionCheck(IIOModule module)
        {
            bool ccwVersionCheck = DoCCWVersionCheck(module);
            bool fwVersionCheck = DoFWVersionCheck(module);

            return ccwVersionCheck == true ? fwVersionCheck : false;
        }

        /// <summary>
        /// Compares only Major and Minor, so Build and Revision are ignored. With a required
        /// version of 2.3, product 3.0 passes, 2.1 fails and 2.3.5 passes. A null module or a
        /// missing version on either side gives false.
        /// </summary>
        public bool DoCCWVersionCheck(IIOModule module)
        {
            if (module == null)
            {
                return false;
            }

            Version minCCWRequiredVer = module.MinCCWVersion;
            Version productCCWVer = GetCCWVersion();

            // Either version being absent counts as a failure and is logged with the module's
            // catalog name.
            if (productCCWVer == null || minCCWRequiredVer == null)
            {
                logger_.ErrorFormat("IOModuleManager.DoCCWVersionCheck: null parameter for {0}, MinCCWVer", module.CatalogName);
                return false;
            }

            // Major must be equal or larger than required major version
            if (productCCWVer.Major < minCCWRequiredVer.Major)
            {
                return false;
            }

            // Minor must be equal or larger than required minor version when major are the same
            if (productCCWVer.Major == minCCWRequiredVer.Major && productCCWVer.Minor < minCCWRequiredVer.Minor)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Prefers the keeper's CCW version. Without a keeper it reads the version of
        /// SELDALOR.Vsx.dll from the folder that holds this assembly.
        /// </summary>
        private Version GetCCWVersion()
        {
            if (moduleKeeper != null)
            {
                return moduleKeeper.GetCCWVersionInfo();
            }

            // The path is built from this object's assembly location, so the DLL must sit next to
            // it.
            string workDir = Path.GetDirectoryName(this.GetType().Assembly.Location);
            string assemblyName = Path.Combine(workDir, "SELDALOR.Vsx.dll");
            
            // Exceptions from LoadFile, such as a missing file, are not caught here and reach the
            // caller of the version check.
            Assembly asm = System.Reflection.Assembly.LoadFile(assemblyName);
            if (asm != null)
            {
                return asm.GetName().Version;
            }

            return null;

        }
        
        /// <summary>
        /// Without a keeper there is no controller to compare against, and the check passes; with a
        /// keeper it applies the same Major/Minor rule as the CCW check, using the controller
        /// firmware version.
        /// </summary>
        private bool DoFWVersionCheck(IIOModule module)
        {
            if (module == null)
            {
                return false;
            }

            Version minFWOSRequiredVer = module.MinFWOSVersion;

            // A non-null module with no keeper returns true, even if its minimum firmware version
            // is null.
            if (moduleKeeper != null)
            {
                Version controllerFWOSVer  = moduleKeeper.GetControllerFWOSVersion();

                if (controllerFWOSVer == null || minFWOSRequiredVer == null)
                {
                    logger_.ErrorFormat("IOModuleManager.DoFWVersionCheck: null parameter for {0}, MinFWOSVer", module.CatalogName);
                    return false;
                }

                // Major must be equal or larger than required major version
                if (controllerFWOSVer.Major < minFWOSRequiredVer.Major)
                {
                    return false;
                }

                // Minor must be equal or larger than required minor version when major are the same
                if (controllerFWOSVer.Major == minFWOSRequiredVer.Major && controllerFWOSVer.Minor < minFWOSRequiredVer.Minor)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Passes only when a keeper is attached, the controller catalog name is not blank, and the
        /// module implements IIOModuleEx and accepts that controller name. Because of this, no
        /// module is usable until a keeper is attached.
        /// </summary>
        private bool CheckControllerFamily(IIOModule module)
        {
            bool fSupported = false;

            if (moduleKeeper != null)
            {
                System.String controllerFamily = moduleKeeper.GetControllerCatalogName();

                IIOModuleEx module_ex = module as IIOModuleEx;

                if (!String.IsNullOrWhiteSpace(controllerFamily) && module_ex != null)
                {
                    fSupported = module_ex.IsSupportedController(controllerFamily);
                }
            }

            return fSupported;
        }

        /// <summary>
        /// Applies the checks in a fixed order: null, CCW version, firmware version, controller
        /// family. The first failure sets the message, with not found for null and not supported
        /// for the rest. On success the message stays empty.
        /// </summary>
        private bool CheckModuleUsability(IIOModule module, out string errorMsg)
        {
            errorMsg = string.Empty;
            if (module == null)
            {
                errorMsg = Resource.ModuleManagerModuleNotfoundMessage;
                return false;
            }

            if (!DoCCWVersionCheck(module))
            {
                errorMsg = Resource.ModuleManagerModuleNotSupportMessage;
                return false;
            }

            if (!DoFWVersionCheck(module))
            {
                errorMsg = Resource.ModuleManagerModuleNotSupportMessage;
                return false;
            }

            if (!CheckControllerFamily(module))
            {
                errorMsg = Resource.ModuleManagerModuleNotSupportMessage;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same checks, with the message discarded.
        /// </summary>
        private bool CheckModuleUsability(IIOModule module)
        {
            string errorMsg = string.Empty;

            return CheckModuleUsability(module, out errorMsg);
        }

        /// <summary>
        /// Same test as the overload below, with the message discarded.
        /// </summary>
        public bool IsSupportedSlot(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision, ushort slot)
        {
            string errorMsg = string.Empty;
            return IsSupportedSlot(upModuleID, vendorID, prodType, prodCode, revision, slot, out errorMsg);
        }

        /// <summary>
        /// Passes only when the identity resolves to a usable IIOModuleEx, the number already
        /// placed is below the module's maximum, and the module accepts the slot. Each failure
        /// fills errMsg from a resource format.
        /// </summary>
        public bool IsSupportedSlot(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision, ushort slot, out string errMsg)
        {
            errMsg = string.Empty;
            // A usable module that is not IIOModuleEx also yields false here, with errMsg still
            // empty.
            IIOModuleEx module = GetIOModule(upModuleID, vendorID, prodType, prodCode, revision, out errMsg) as IIOModuleEx;

            if (module == null)
            {
                return false;
            }

            // The count limit is checked before the slot, so a module at its limit reports the
            // count error even for a slot it could not use anyway.
            if (!CheckMaxNumInSlots(module))
            {
                errMsg = string.Format(Resource.ModuleManagerExceedMaxCountModuleMessage, module.MaxNumInSlots, module.CatalogName);
                return false;
            }

            if (!module.IsSupportedSlot(slot))
            {
                // The slot is shown one-based in the message, so slot 0 is reported as 1.
                errMsg = string.Format(Resource.ModuleManagerSlotNotSupportModuleMessage, module.CatalogName, slot + 1);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fails when the count is already at or above the maximum: with MaxNumInSlots 2, a count
        /// of 1 passes and 2 fails.
        /// </summary>
        private bool CheckMaxNumInSlots(IIOModuleEx module)
        {
            // The keeper is not null here, because the module has already passed
            // CheckControllerFamily, which fails without a keeper. The count is for modules with
            // the same identity, revision and module type.
            ushort currntNumInSlots = moduleKeeper.GetModuleCount(module.UpModuleID, module.VendorID, module.ProductType, module.ProductCode, module.ModuleRevision,
                (ModuleType)module.ModuleType);

            if (currntNumInSlots >= module.MaxNumInSlots)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Passes the identity to the catalog with no usability check.
        /// </summary>
        public ushort GetUPModuleUISupportValue(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision)
        {
            return moduleCatalogManager.GetUPModuleUISupportValue(upModuleID, vendorID, prodType, prodCode, revision);
        }

        /// <summary>
        /// Same lookup as the overload below, with the message discarded.
        /// </summary>
        public IIOModule GetIOModule(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision)
        {
            string errorMsg = string.Empty;
            return GetIOModule(upModuleID, vendorID, prodType, prodCode, revision, out errorMsg);
        }

        /// <summary>
        /// Looks the identity up in the catalog with no data accessor, then returns the module only
        /// if it passes the usability checks; on failure errorMsg explains the reason.
        /// </summary>
        public IIOModule GetIOModule(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision, out string errorMsg)
        {
            errorMsg = string.Empty;
            // The null argument means no slot data accessor is given, unlike the slot-based
            // lookup.
            IIOModule module = moduleCatalogManager.GetIOModule(upModuleID, vendorID, prodType, prodCode, revision, null);

            if (!CheckModuleUsability(module, out errorMsg))
            {
                return null;
            }

            return module;
        }

        /// <summary>
        /// The physical ID goes in as the UP module ID, the vendor stays the vendor, and product
        /// type and code are both zero.
        /// </summary>
        public IIOModule GetIOModule(ushort vendorID, ushort physicalID, ushort revision)
        {
            return GetIOModule (physicalID, vendorID, 0, 0, revision);
        }

        /// <summary>
        /// The usable catalog module with this identity that fits the zero-based slot, as
        /// QueryFrameworkModules counts slots: the default revision first, then the newest. Null
        /// when none fits.
        /// </summary>
        public IIOModule GetSuitableIOModule(ushort vendorID, ushort prodType, ushort prodCode, ushort slot)
        {
            ushort slotValue = (ushort)(1 << slot);
            // Candidates are matched only on vendor, product type and product code, so catalog
            // entries that differ only in UpModuleID or revision all compete in the ordering.
            return moduleCatalogManager.GetIOFrameworkModules()
                .Where(x => x.VendorID == vendorID && x.ProductType == prodType && x.ProductCode == prodCode &&
                            CheckModuleUsability(x) && (x.SupportedSlots & slotValue) != 0)
                .OrderByDescending(x => x.IsDefaultRevision)
                .ThenByDescending(x => x.ModuleRevision)
                .FirstOrDefault();
        }

        /// <summary>
        /// Same argument mapping as the three-argument overload, and it also returns the rejection
        /// message.
        /// </summary>
        public IIOModule GetIOModule(ushort vendorID, ushort physicalID, ushort revision, out string errorMsg)
        {
            return GetIOModule(physicalID, vendorID, 0, 0, revision, out errorMsg);
        }

        /// <summary>
        /// Returns the catalog name without the usability checks, so it also names modules that
        /// GetIOModule would reject; null when the catalog has no match.
        /// </summary>
        public string GetIOModuleName(ushort? upModuleID, ushort vendorID, ushort revision)
        {
            IIOModule module = moduleCatalogManager.GetIOModule(upModuleID, vendorID, 0, 0, revision, null);
            if (module == null)
            {
                return null;
            }

            return module.CatalogName;
        }

        public void OnConfiguraionChanged(ModuleType moduleType)
        {
        }

        /// <summary>
        /// Returns true with an empty list when the module is not usable or its page manager does
        /// not implement IPageMgrValidation; otherwise the result depends on the errors that the
        /// validator reports for the bytes.
        /// </summary>
        public bool ValidateModuleConfigData(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision, byte[] configurationData, out List<string> errorList)
        {
            errorList = new List<string>(0);

            IModuleConfigPageMgr module = GetConfigPageMgr(upModuleID, vendorID, prodType, prodCode, revision);
            if (module != null)
            {
            
                IPageMgrValidation validator = module as IPageMgrValidation;
                if (validator != null)
                {
                    errorList = validator.ValidateConfigData(configurationData);
                }
            }

            // An empty error list means valid.
            return errorList.Count == 0;
        }

        /// <summary>
        /// Same flow as the byte overload, except that validation goes through
        /// IModuleConfigDataValidation and is given the slot ID instead of raw data.
        /// </summary>
        public bool ValidateModuleConfigData(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision, ushort slotID, out List<string> errorList)
        {
            errorList = new List<string>(0);
            IModuleConfigPageMgr module = GetConfigPageMgr(upModuleID, vendorID, prodType, prodCode, revision);
            if (module != null)
            {
                IModuleConfigDataValidation validator = module as IModuleConfigDataValidation;
                if (validator != null)
                {
                    errorList = validator.Validate(slotID);
                }
            }
            return errorList.Count == 0;
        }

        /// <summary>
        /// Null when the identity does not resolve to a usable module or when its page manager
        /// cannot be built.
        /// </summary>
        private IModuleConfigPageMgr GetConfigPageMgr(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision)
        {
            IModuleConfigPageMgr mgr = null;
            IIOModule module = GetIOModule(upModuleID, vendorID, prodType, prodCode, revision);
            if (module != null)
            {
                mgr = CreateModuleProfileInstance(module);
            }

            return mgr;
        }
        #endregion
    }

}
