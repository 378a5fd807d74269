/*
 * Wraps one inner IIOModuleManager behind the same interface, so that callers get a fallback value
 * instead of an exception. Each interface method forwards its arguments to the inner manager
 * inside a try block and hands any exception to Utilities.ProcessException. One shared decorator
 * is built by the static constructor and exposed through Instance, and AttachModuleManager plugs
 * the real manager into it. Until a manager is attached, every query returns its fallback (null,
 * 0, false or an empty string) without calling anything. Once a manager is attached, its four
 * module events are subscribed here and re-raised with the decorator as sender.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using SELDALOR.IOFramework;
using SELDALOR.CatalogService;
using System.Reflection;
using SELDALOR.Logger;
using System.Windows.Threading;
using SELDALOR.MSP.Exception;
using System.Globalization;
using SELDALOR.MSP.ModuleProfileLoader;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// IO Module Manager Exception Decorator
    /// </summary>
    internal class IOModuleManagerExceptionDecorator: IIOModuleManager
    {
        #region Private Fields

        // Reference of real ModuleManipulator
        IIOModuleManager moduleManager;

        #endregion

        #region Public Properties

        /// <summary>
        /// The single shared decorator. The setter is private and only the static constructor
        /// assigns it, so the reference never changes after the type is initialized. It holds no
        /// inner manager until AttachModuleManager runs.
        /// </summary>
        public static IIOModuleManager Instance { get; private set; }

        /// <summary>
        /// Runs once, before the type is first used, so Instance is already non-null when any
        /// caller reads it.
        /// </summary>
        static IOModuleManagerExceptionDecorator()
        {
            // The private constructor leaves the inner manager null, so the new instance starts
            // out answering every query with its fallback value.
            IIOModuleManager ieDecorator = new IOModuleManagerExceptionDecorator();
            Instance =  ieDecorator;
        }

        /// <summary>
        /// Sets the inner manager on the shared instance and returns that same instance, so the
        /// caller can hold the decorator in place of the raw manager. Because there is only one
        /// decorator, a second call replaces the inner manager for every holder of Instance.
        /// Passing null makes all later queries fall back to their defaults.
        /// </summary>
        internal static IIOModuleManager AttachModuleManager(IIOModuleManager moduleMgr)
        {
            // The cast cannot produce null, because the static constructor is the only code that
            // assigns Instance and it always stores a decorator.
            IOModuleManagerExceptionDecorator ieDecorator = Instance as IOModuleManagerExceptionDecorator;
            // Assigning through the property rather than the field is what hooks the inner
            // manager's events to this decorator.
            ieDecorator.ModuleManager = moduleMgr;
            // Returns the static reference rather than the local, but both point to the same
            // object.
            return IOModuleManagerExceptionDecorator.Instance;
        }

        /// <summary>
        /// The wrapped manager. Reading it returns the field as it is, while writing it also
        /// subscribes this decorator's handlers to the events of the assigned manager.
        /// </summary>
        public IIOModuleManager ModuleManager
        {
            get
            {
                return moduleManager;
            }
            set
            {
                // Stored first. InitEvents then does nothing more when the value is null, so
                // assigning null simply clears the reference.
                moduleManager = value;
                // Subscription happens on every assignment of a non-null manager, not just the
                // first one.
                InitEvents(value);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Private, so the instance created by the static constructor is the only one that can
        /// exist.
        /// </summary>
        private IOModuleManagerExceptionDecorator()
        {
            // A null inner manager is the state that makes every forwarding method skip its call
            // and return its fallback.
            moduleManager = null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Connects the inner manager's four events to the private forwarding handlers below.
        /// Subscribers to the decorator's public events therefore hear whatever the inner manager
        /// raises, without holding a reference to it.
        /// </summary>
        private void InitEvents(IIOModuleManager moduleManager)
        {
            // A null manager has no events to hook, and returning early here is what lets the
            // setter accept null.
            if (moduleManager == null)
            {
                return;
            }
            moduleManager.IOModuleConfigChanged += OnIOModuleConfigChanged;
            moduleManager.ModuleSeleted += OnModuleSelected;
            moduleManager.ModuleBeginDrag += OnModuleBeginDrag;
            moduleManager.ModuleEndDrag += OnModuleEndDrag;
        }
        #endregion

        #region IIOModuleManager Members
        /// <summary>
        /// I/O Module Configuration changed has occurred
        /// </summary>
        public event EventHandler<ModuleConfigChangedEventArgs> IOModuleConfigChanged;

        /// <summary>
        /// Re-raises a configuration change from the inner manager, with this decorator as sender.
        /// The original sender is dropped and the event args are passed on unchanged.
        /// </summary>
        private void OnIOModuleConfigChanged(object sender, ModuleConfigChangedEventArgs e)
        {
            // Copying the delegate into a local before the null check means a subscriber removed
            // between the check and the call cannot cause a null invocation.
            EventHandler<ModuleConfigChangedEventArgs> eventHandler = IOModuleConfigChanged;
            if (eventHandler != null)
            {
                // The call is not wrapped in try/catch, so an exception thrown by a subscriber
                // travels back to the inner manager code that raised the event.
                eventHandler(this, e);
            }
        }

        /// <summary>
        /// I/O Module Selected has occurred
        /// </summary>
        public event EventHandler<ModuleSelectedEventArgs> ModuleSeleted;

        /// <summary>
        /// Forwards the inner manager's selection event to this decorator's subscribers, replacing
        /// the sender with the decorator and passing the args unchanged.
        /// </summary>
        private void OnModuleSelected(object sender, ModuleSelectedEventArgs e)
        {
            // Same local-copy pattern as the configuration handler, for the same reason.
            EventHandler<ModuleSelectedEventArgs> eventHandler = ModuleSeleted;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        /// <summary>
        /// Raised when the inner manager reports the start of a module drag. Callers holding
        /// Instance can subscribe to it without seeing the inner manager.
        /// </summary>
        public event EventHandler<ModuleDragAndDropEventArgs> ModuleBeginDrag;

        /// <summary>
        /// Forwards a drag start, using the same local-copy and null-check steps as the other
        /// handlers.
        /// </summary>
        private void OnModuleBeginDrag(object sender, ModuleDragAndDropEventArgs e)
        {
            EventHandler<ModuleDragAndDropEventArgs> eventHandler = ModuleBeginDrag;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        /// <summary>
        /// The counterpart of ModuleBeginDrag for the end of a drag. Both events carry the same
        /// args type, so one subscriber method can handle both.
        /// </summary>
        public event EventHandler<ModuleDragAndDropEventArgs> ModuleEndDrag;

        /// <summary>
        /// Forwards a drag end. As with the other handlers, subscriber exceptions are not caught
        /// here.
        /// </summary>
        private void OnModuleEndDrag(object sender, ModuleDragAndDropEventArgs e)
        {
            EventHandler<ModuleDragAndDropEventArgs> eventHandler = ModuleEndDrag;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }


        /// <summary>
        /// Call this method when the frame work configuration changed.
        /// </summary>
        /// <param name="targetType"></param>
        public void OnConfiguraionChanged(ModuleType targetType)
        {
            // The null test and the forwarded call share one try block. If the inner manager
            // throws, the exception goes to Utilities.ProcessException and this method returns
            // normally.
            try
            {
                if (moduleManager != null)
                {
                    moduleManager.OnConfiguraionChanged(targetType);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }
        }

        /// <summary>
        /// Returns IO framework version number
        /// </summary>
        /// <returns></returns>
        public Version GetIOFrameworkVersionInfo()
        {
            // Forwards the version query. With no manager, or when the inner call throws, control
            // falls through to the null return, so callers must handle a null Version.
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetIOFrameworkVersionInfo();
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            // Shared fallback for both the no-manager path and the exception path. Callers cannot
            // tell the two apart.
            return null;
        }

        /// <summary>
        /// Attachs the given module keeper to IO Module manager itself
        /// </summary>
        /// <param name="moduleKeeper">module keeper</param>
        public void AttachToModuleKeeper(IModuleKeeper moduleKeeper)
        {
            // Forwards the module keeper unchanged. When no manager is attached, the keeper is
            // silently not attached anywhere.
            try
            {
                if (moduleManager != null)
                {
                    moduleManager.AttachToModuleKeeper(moduleKeeper);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }
        }

        /// <summary>
        /// Creates module profile object for the given module with data
        /// extracted from module profile and module configuration and
        /// returns reference to it
        /// </summary>
        /// <param name="module"></param>
        /// <returns></returns>
        public IModuleConfigPageMgr CreateModuleProfileInstance(IIOModule module)
        {
            // Returns the inner manager's page manager for the module. A null result covers no
            // manager, a failure, and an inner null return alike.
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.CreateModuleProfileInstance(module);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return null;
        }

        /// <summary>
        /// returns user control with given pageindentifier for the given
        /// module id. This user control is used the module editor and
        /// displays the configuration user interface of the given module
        /// </summary>
        /// <param name="moduleID"></param>
        /// <param name="pageIdentifier"></param>
        /// <returns></returns>
        public UserControl GetModuleEditorControl(Byte moduleID, Guid pageIdentifier)
        {
            // The module is addressed by a byte ID plus a page Guid. Null comes back on fallback,
            // so a caller placing the control in a form must test it first.
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetModuleEditorControl(moduleID, pageIdentifier);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return null;
        }

        /// <summary>
        /// Finds the configuration page with the given page id inside
        /// the given module and returns its reference
        /// </summary>
        /// <param name="module"></param>
        /// <param name="pageID"></param>
        /// <returns></returns>
        public IConfigPage FindConfigPage(IIOModule module, Guid pageID)
        {
            // Looks up a page inside the given module through the inner manager. The null fallback
            // matches what the inner call could itself return when no page matches.
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.FindConfigPage(module, pageID);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return null;
        }


        /// <summary>
        /// Get whether the application is online or offline
        /// </summary>
        public bool IsOnline
        {
            // This property is not wrapped in try/catch, so an exception from the inner IsOnline
            // reaches the caller.
            get
            {
                // The && short-circuits, so the inner property is read only when a manager is
                // attached. With no manager the result is false.
                return (moduleManager != null && moduleManager.IsOnline);
            }
        }

        /// <summary>
        /// Creates and returns a i/o module object for the given
        /// vendor id, product type, product code and revision
        /// </summary>
        /// <param name="upModuleID"></param>
        /// <param name="vendorID"></param>
        /// <param name="prodType"></param>
        /// <param name="prodCode"></param>
        /// <param name="revision"></param>
        /// <returns></returns>
        public IIOModule GetIOModule(ushort? upModuleID,
                    ushort vendorID, ushort prodType, ushort prodCode, ushort revision)
        {
            // The upModuleID is nullable and is passed through as is, null included. The inner
            // manager decides what a null ID means.
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetIOModule(upModuleID, vendorID, prodType, prodCode, revision);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return null;
        }

        public IIOModule GetIOModule(ushort? upModuleID,
                    ushort vendorID, ushort prodType, ushort prodCode, ushort revision, out string errorMsg)
        {
            // The out parameter is set before the try, so C# definite assignment holds on paths
            // that never reach the inner call. With no manager, the caller gets an empty message
            // together with a null module.
            errorMsg = string.Empty;
            try
            {
                if (moduleManager != null)
                {
                    // The out argument refers to the caller's own variable. If the inner call
                    // throws after writing it, the caller still sees that written message next to
                    // the null result.
                    return moduleManager.GetIOModule(upModuleID, vendorID, prodType, prodCode, revision, out errorMsg);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return null;
        }

        /// <summary>
        /// Overload that identifies the module by vendor, physical ID and revision instead of
        /// product type and code. It uses the same null fallback.
        /// </summary>
        public IIOModule GetIOModule(ushort vendorID, ushort physicalID, ushort revision)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetIOModule(vendorID, physicalID, revision);
                }
            }
            catch (Exception ex)
            {
               Utilities.ProcessException(ex);
            }

            return null;
        }

        /// <summary>
        /// Asks the inner manager for a module that fits the given slot. A null result stands for
        /// both "none found" and "no manager or failure".
        /// </summary>
        public IIOModule GetSuitableIOModule(ushort vendorID, ushort prodType, ushort prodCode, ushort slot)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetSuitableIOModule(vendorID, prodType, prodCode, slot);
                }
            }
            catch (Exception ex)
            {
               Utilities.ProcessException(ex);
            }

            return null;
        }

        /// <summary>
        /// Same as the physical-ID overload, but it also passes back the inner error message,
        /// pre-set to empty for the fallback paths.
        /// </summary>
        public IIOModule GetIOModule(ushort vendorID, ushort physicalID, ushort revision, out string errorMsg)
        {
            errorMsg = string.Empty;
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetIOModule(vendorID, physicalID, revision, out errorMsg);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return null;
        }

        /// <summary>
        /// Falls back to null, unlike the catalog-name and description lookups below, which fall
        /// back to String.Empty. Callers of this method must test for null.
        /// </summary>
        public String GetIOModuleName(ushort? upModuleID, ushort vendorID, ushort revision)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetIOModuleName(upModuleID, vendorID, revision);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return null;
        }

        /// <summary>
        /// Returns a ushort from the inner manager. The fallback 0 is also a value the inner
        /// manager could return, so zero alone does not show whether the lookup failed.
        /// </summary>
        public ushort GetUPModuleUISupportValue(ushort? upModuleID, ushort vendorID,
                                     ushort prodType, ushort prodCode, ushort revision)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetUPModuleUISupportValue(upModuleID, vendorID, prodType, prodCode, revision);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }
            return 0;
        }

        /// <summary>
        /// Falls back to String.Empty, so callers can use the result in string operations without a
        /// null check.
        /// </summary>
        public String GetCatalogNameFromModuleProfile(ushort? upModuleID, ushort vendorID,
                                            ushort prodType, ushort prodCode)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetCatalogNameFromModuleProfile(upModuleID, vendorID, prodType, prodCode);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return String.Empty;
        }

        /// <summary>
        /// Takes the culture as a CultureInfo object. The overload further down takes a numeric
        /// lcid instead, and both fall back to String.Empty.
        /// </summary>
        public String GetModuleDescriptionFromModuleProfile(ushort? upModuleID, ushort vendorID,
                                                ushort prodType, ushort prodCode, CultureInfo cultureInfo)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetModuleDescriptionFromModuleProfile(upModuleID, vendorID, prodType, prodCode, cultureInfo);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return String.Empty;
        }

        /// <summary>
        /// Falls back to null, so a caller drawing the image must check it before use.
        /// </summary>
        public Image GetModuleImageFromModuleProfile(ushort? upModuleID, ushort vendorID,
                    ushort prodType, ushort prodCode, ushort revision)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetModuleImageFromModuleProfile(upModuleID, vendorID, prodType, prodCode, revision);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }
            return null;
        }

        /// <summary>
        /// This catalog lookup falls back to null, while GetCatalogNameFromModuleProfile falls back
        /// to String.Empty. The two have different null rules.
        /// </summary>
        public string GetModuleCatalogFromModuleProfile(ushort? upModuleID, ushort vendorID,
                                          ushort prodType, ushort prodCode)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetModuleCatalogFromModuleProfile(upModuleID, vendorID, prodType, prodCode);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return null;
        }

        /// <summary>
        /// Locale given as an integer lcid. Apart from that it behaves like the CultureInfo
        /// overload, including the String.Empty fallback.
        /// </summary>
        public string GetModuleDescriptionFromModuleProfile(ushort? upModuleID, ushort vendorID,
                                            ushort prodType, ushort prodCode, int lcid)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetModuleDescriptionFromModuleProfile(upModuleID, vendorID,
                                                                     prodType, prodCode, lcid);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return String.Empty;
        }

        /// <summary>
        /// Byte count from the module profile. The fallback 0 looks the same as a profile that
        /// really reports no inputs.
        /// </summary>
        public Byte GetNumOfInputsFromModuleProfile(ushort? upModuleID, ushort vendorID,
                                        ushort prodType, ushort prodCode, ushort revision)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetNumOfInputsFromModuleProfile(upModuleID, vendorID, prodType, prodCode, revision);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return 0;
        }

        /// <summary>
        /// Same pattern for input groups: an inner byte result, or 0 when there is no manager or
        /// the call fails.
        /// </summary>
        public Byte GetNumOfInputGrpsFromModuleProfile(ushort? upModuleID, ushort vendorID,
                                        ushort prodType, ushort prodCode, ushort revision)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetNumOfInputGrpsFromModuleProfile(upModuleID, vendorID, prodType, prodCode, revision);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return 0;
        }

        /// <summary>
        /// Same pattern for the output count, with a 0 fallback.
        /// </summary>
        public Byte GetNumOfOutputsFromModuleProfile(ushort? upModuleID, ushort vendorID,
                                        ushort prodType, ushort prodCode, ushort revision)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetNumOfOutputsFromModuleProfile(upModuleID, vendorID, prodType, prodCode, revision);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return 0;
        }

        /// <summary>
        /// Same pattern for output groups, with a 0 fallback.
        /// </summary>
        public Byte GetNumOfOutputGrpsFromModuleProfile(ushort? upModuleID, ushort vendorID,
                                        ushort prodType, ushort prodCode, ushort revision)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetNumOfOutputGrpsFromModuleProfile(upModuleID, vendorID, prodType, prodCode, revision);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return 0;
        }

        /// <summary>
        /// Same pattern for the status count, with a 0 fallback.
        /// </summary>
        public Byte GetNumOfStatusFromModuleProfile(ushort? upModuleID, ushort vendorID,
                                        ushort prodType, ushort prodCode, ushort revision)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetNumOfStatusFromModuleProfile(upModuleID, vendorID,
                                                             prodType, prodCode, revision);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return 0;
        }

        /// <summary>
        /// Returns an offset. The 0 fallback is also an offset the inner manager could report, so
        /// it cannot signal failure on its own.
        /// </summary>
        public Byte GetStatusOffsetFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType,
                                         ushort prodCode, ushort revision)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetStatusOffsetFromModuleProfile(upModuleID, vendorID, prodType, prodCode, revision);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return 0;
        }

        /// <summary>
        /// Same pattern for the control count, with a 0 fallback.
        /// </summary>
        public Byte GetNumOfControlsFromModuleProfile(ushort? upModuleID, ushort vendorID,
                                            ushort prodType, ushort prodCode, ushort revision)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetNumOfControlsFromModuleProfile(upModuleID, vendorID,
                                                                 prodType, prodCode, revision);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return 0;
        }

        /// <summary>
        /// Same pattern for the control offset. As with the status offset, a 0 result is ambiguous.
        /// </summary>
        public Byte GetControlOffsetFromModuleProfile(ushort? upModuleID, ushort vendorID,
                                            ushort prodType, ushort prodCode, ushort revision)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetControlOffsetFromModuleProfile(upModuleID, vendorID,
                                                                 prodType, prodCode, revision);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return 0;
        }

        /// <summary>
        /// Same pattern for unused inputs, with a 0 fallback.
        /// </summary>
        public Byte GetNumOfUnusedInputsFromModuleProfile(ushort? upModuleID, ushort vendorID,
                                            ushort prodType, ushort prodCode, ushort revision)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetNumOfUnusedInputsFromModuleProfile(upModuleID, vendorID, 
                                                                 prodType, prodCode, revision);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return 0;
        }

        /// <summary>
        /// Same pattern for unused outputs, with a 0 fallback.
        /// </summary>
        public Byte GetNumOfUnusedOutputsFromModuleProfile(ushort? upModuleID, ushort vendorID,
                                            ushort prodType, ushort prodCode, ushort revision)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetNumOfUnusedOutputsFromModuleProfile(upModuleID, vendorID, 
                                                                 prodType, prodCode, revision);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return 0;
        }

        /// <summary>
        /// Falls back to null rather than an empty array, so callers must test the result before
        /// reading its Length.
        /// </summary>
        public Byte[] GetModuleConfigDataFromModuleProfile(ushort? upModuleID, ushort vendorID,
                                           ushort prodType, ushort prodCode, ushort revision)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetModuleConfigDataFromModuleProfile(upModuleID, vendorID,
                                                                prodType, prodCode, revision);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return null;
        }

        /// <summary>
        /// The sorted list is keyed by int, and the lcid selects the language. The fallback is null
        /// rather than an empty list.
        /// </summary>
        public SortedList<int, ModulePageInfo> GetModulePageList(ushort? upModuleID, ushort vendorID,
                                                     ushort prodType, ushort prodCode, ushort revision, int lcid)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetModulePageList(upModuleID, vendorID, prodType, prodCode, revision, lcid);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return null;
        }

        public Categories GetModuleCategoryFromModuleProfile(ushort? upModuleID,
                                                             ushort vendorID, ushort prodType, ushort prodCode)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.GetModuleCategoryFromModuleProfile(upModuleID, vendorID,  prodType, prodCode);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            // Falls back to the literal 0 converted to Categories.
            return 0;
        }

        public UInt16 GetModuleDefaultRevisionFromModuleProfile
                                        (ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode)
        {
            try
            {
                if (moduleManager != null)
                {
                    // The inner manager's default revision is returned as is. With no manager, or
                    // on failure, the result is 0.
                    return moduleManager.GetModuleDefaultRevisionFromModuleProfile(upModuleID, vendorID, prodType, prodCode);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return 0;
        }

        /// <summary>
        /// Forwards the check. A false result means the check failed, no manager is attached, or
        /// the inner call threw.
        /// </summary>
        public bool DoVersionCheck(IIOModule module)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.DoVersionCheck(module);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return false;
        }

        public bool IsSupportedSlot(ushort? upModuleID, ushort vendorID,
                        ushort prodType, ushort prodCode, ushort revision, ushort slot)
        {
            // This local exists only to receive the inner out argument. Its message is discarded,
            // so callers that need the reason should use the overload with errMsg.
            String errMsg = String.Empty;
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.IsSupportedSlot(upModuleID, vendorID, prodType,
                                                         prodCode, revision, slot, out errMsg);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            // A false result covers an unsupported slot, a missing manager, and an exception
            // alike.
            return false;
        }

        public bool IsSupportedSlot(ushort? upModuleID, ushort vendorID,
                ushort prodType, ushort prodCode, ushort revision, ushort slot, out string errMsg)
        {
            // Pre-set so the out parameter is assigned on the no-manager and exception paths. A
            // false result with an empty message means the inner manager gave no reason.
            errMsg = string.Empty;
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.IsSupportedSlot(upModuleID, vendorID, prodType,
                                                         prodCode, revision, slot, out errMsg);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return false;
        }

        /// <summary>
        /// Overload without a message. It reports support only as true or false.
        /// </summary>
        public bool IsModuleSupported(ushort? upModuleID, ushort vendorID,
                        ushort prodType, ushort prodCode, ushort revision)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.IsModuleSupported(upModuleID, vendorID, prodType, prodCode,
                                                     revision);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return false;
        }

        /// <summary>
        /// Checks if the module is supported in the product
        /// </summary>
        /// <param name="upModuleID">UP Module Id</param>
        /// <param name="vendorID">Vendor Id</param>
        /// <param name="prodType">Product Type</param>
        /// <param name="prodCode">Product Code</param>
        /// <param name="revision">Revision</param>
        /// <param name="errorMsg">Error message</param>
        /// <returns>Returns true if the module is supported</returns>
        public bool IsModuleSupported(ushort? upModuleID, ushort vendorID,
                                ushort prodType, ushort prodCode, ushort revision, out string errorMsg)
        {
            // Pre-set to empty for the same definite-assignment reason as the other out overloads.
            errorMsg = string.Empty;
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.IsModuleSupported(upModuleID, vendorID, prodType, prodCode,
                                                    revision, out errorMsg);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return false;
        }

        /// <summary>
        /// Forwards the check. False on fallback, the same as DoVersionCheck.
        /// </summary>
        public bool DoCCWVersionCheck(IIOModule module)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.DoCCWVersionCheck(module);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return false;
        }

        public bool ValidateModuleConfigData(ushort? upModuleID, ushort vendorID,
                                             ushort prodType, ushort prodCode, ushort revision,
                                             Byte[] configurationData, out List<string> errorList)
        {
            // A new empty list is assigned first, so callers get a non-null list when no manager
            // is attached. The inner call receives the same out variable and may replace the list.
            errorList = new List<String>();
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.ValidateModuleConfigData(upModuleID, vendorID, prodType, prodCode,
                                                            revision, configurationData, out errorList);
                }
            }
            catch (Exception ex)
            {
                // After an inner exception, errorList holds whatever list the variable referred to
                // last. That is this empty list unless the inner method had already assigned one.
                Utilities.ProcessException(ex);
            }

            return false;
        }

        /// <summary>
        /// This overload validates against a slot ID rather than raw configuration bytes. It uses
        /// the same empty-list and false fallbacks.
        /// </summary>
        public bool ValidateModuleConfigData(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision,
                                             ushort slotID, out List<string> errorList)
        {
            errorList = new List<String>();
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.ValidateModuleConfigData(upModuleID, vendorID, prodType, prodCode,
                                                            revision, slotID, out errorList);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return false;
        }

        /// <summary>
        /// Forwards the category and slot query. The fallback is null rather than an empty list, so
        /// callers must check before iterating.
        /// </summary>
        public IList<IIOModule> QueryFrameworkModules(Categories moduleCategory, int slot)
        {
            try
            {
                if (moduleManager != null)
                {
                    return moduleManager.QueryFrameworkModules(moduleCategory, slot);
                }
            }
            catch (Exception ex)
            {
                Utilities.ProcessException(ex);
            }

            return null;
        }

        #endregion

        #region IDisposable Members
        /// <summary>
        /// Release its internal resoureces
        /// </summary>
        public void Dispose()
        {
            // Disposes the inner manager if one is attached. The reference and the event
            // subscriptions are kept, so later calls through Instance still reach the same inner
            // object.
            try
            {
                if (moduleManager != null)
                {
                    moduleManager.Dispose();
                }
            }
            catch (Exception ex)
            {
                // A throw from the inner Dispose is passed to Utilities.ProcessException instead
                // of being rethrown here.
                Utilities.ProcessException(ex);
            }
        }

        #endregion
    }
}
