/*
 * Gathers the device catalog providers listed in the registry behind one IDeviceCatalog2 and
 * drag-event object. The constructor reads each provider's class, assembly and priority, creates
 * an instance, and stores it in a sorted list keyed by scaled priority, so every later loop visits
 * providers in ascending key order. Requests to create from a catalog item, a comm connection or
 * an object check the debugger and make sure a solution is open, creating a numbered one if
 * needed. They then forward to the first provider whose CamType matches or which accepts the
 * input. Clipboard calls go to the first accepting provider, while drag and select events go to
 * every provider that implements IDeviceCatalogDragEvents. newSolutionPath records the folder
 * MakeNewSolution created, so a failed comm-response creation can remove it.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using System.Reflection;
using System.ComponentModel.Design;
using System.Windows.Forms;

using EnvDTE;
using System.Collections.Generic;
using SELDALOR.CatalogService;
using BRIROTO.Comm;
using ZalveLia.Acf.VsxBase.Utility;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using SELDALOR.Logger;
using ElnoVan;
using System.IO;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using Environment = System.Environment;

namespace SELDALOR.CatalogPackage
{
    public class CcwCatalogManager : IDeviceCatalog2, IDeviceCatalogDragEvents
    {
        /// <summary>
        /// Keys are the registry Priority times ten, plus a small offset when two entries collide,
        /// and SortedList keeps them ascending. Because every first-match loop walks this list in
        /// order, a provider with a lower Priority wins over later ones.
        /// </summary>
        private SortedList<uint, IDeviceCatalog> m_catalogProviders;
        /// <summary>
        /// Wraps the Values of the list built in the constructor, so callers see the providers in
        /// priority order but cannot add or remove any.
        /// </summary>
        private ReadOnlyCollection<IDeviceCatalog> m_ro_catalogProviders;
        /// <summary>
        /// Holds the handlers added through CatalogUpdated and is raised from
        /// clientCatalog_CatalogUpdated whenever any IDeviceCatalog2 provider reports a change.
        /// </summary>
        private WeakEvent<EventArgs> m_catalogUpdated = new WeakEvent<EventArgs>();
        private ThreadInvoker m_mainInvoker = ThreadInvoker.Current;
        /// <summary>
        /// Full path of the folder made by the last successful MakeNewSolution, or null. It is
        /// reset at the start of MakeNewSolution and CreateFromCommResponse, and DoCleanUp reads
        /// it.
        /// </summary>
        string newSolutionPath;

	private static CCWLogger logger = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// CreateCatalogTypes must run first because it assigns m_catalogProviders, and the
        /// read-only wrapper is built over that list's Values.
        /// </summary>
        public CcwCatalogManager()
        {
            CreateCatalogTypes();
            m_ro_catalogProviders = new ReadOnlyCollection<IDeviceCatalog>(m_catalogProviders.Values);
        }

        public ReadOnlyCollection<IDeviceCatalog> CatalogProviders
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_ro_catalogProviders; }
        }

        /// <summary>
        /// Concatenates the items of each provider in priority order. A provider that throws is
        /// logged and skipped, so the others still contribute, and a null or empty list adds
        /// nothing.
        /// </summary>
        public List<IDeviceCatalogItem> GetCatalogItems()
        {
            List<IDeviceCatalogItem> fullCatalogItemsList = new List<IDeviceCatalogItem>();
            bool hasCatalogItems = false;
            if (m_catalogProviders != null && m_catalogProviders.Count > 0)
            {
                foreach (KeyValuePair<uint, IDeviceCatalog> kvPair in m_catalogProviders)
                {
                    IDeviceCatalog clientCatalog = kvPair.Value;
                    try
                    {
                        List<IDeviceCatalogItem> catalogItemsList = clientCatalog.GetCatalogItems();
                        if (catalogItemsList != null && catalogItemsList.Count > 0)
                        {
                            fullCatalogItemsList.AddRange(catalogItemsList);
                            hasCatalogItems = true;
                        }
                        else
                            continue;
                    }
                    catch (Exception ex)
                    {
                        logger.ErrorFormat("CcwCatalogManager.GetCatalogItems: Unexpected exception thrown in catalog implementation {0}", ex);
                    }
                }
            }

            // Set only when at least one item was added. For example, three providers that each
            // return an empty list leave it false, and the error box is shown. The empty list is
            // still returned rather than null.
            if (!hasCatalogItems)
            {
                MessageBox.Show(Resources.ErrLoadServices, Resources.ErrCatalog,
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);

            }
            return fullCatalogItemsList;
        }

        /// <summary>
        /// Returns silently when the user declines to stop the debugger. Otherwise it shows
        /// progress on the status bar and forwards the item to the first provider whose CamType
        /// equals the item's CamType.
        /// </summary>
        public void CreateFromCatalogItem(IDeviceCatalogItem catalogItem)
        {
            if (IsDebuggerRunning())
            {
                return;
            }
            IVsStatusbar statusBar = Package.GetGlobalService(typeof(SVsStatusbar)) as IVsStatusbar;
            // A boxed short zero passed by ref to IVsStatusbar.Animation. The same object starts
            // the animation here with 1 and stops it with 0 in the finally block.
            object icon = (short)0;
            try
            {
                if (statusBar != null)
                {
                    statusBar.Animation(1, ref icon);
                    statusBar.SetText(Resources.LoadingCatalog);
                }
                if (m_catalogProviders != null)
                {
                    DTE dte = (DTE)Package.GetGlobalService(typeof(DTE));
                    if (dte != null)
                    {
                        // With no open solution, module items stop here without creating anything.
                        // Every other item needs a new solution, and if creation fails
                        // MakeNewSolution has already shown its own error.
                        if (!dte.Solution.IsOpen)
                        {
                            // The item type is matched by its full type name string, not by Type
                            // identity.
                            if (catalogItem.CamType.ToString() == "SELDALOR.IOFramework.CCWModuleCatalog")
                                return; // for modules if no solution is open we should not make a new project and do nothing
                            if (!MakeNewSolution())
                                return;
                                
                        }

                        foreach (KeyValuePair<uint, IDeviceCatalog> kvPair in m_catalogProviders)
                        {
                            IDeviceCatalog clientCatalog = kvPair.Value;
                            if (clientCatalog.CamType == catalogItem.CamType)
                            {
                                clientCatalog.CreateFromCatalogItem(catalogItem);
                                return;
                            }
                        }
                    }
                    else
                    {
                        logger.Error("dte is null, Failure to create new project in CcwCatalogManager.CreateFromCatalog");
                        MessageBox.Show(Resources.ErrCatalogProjectCreationFail, Resources.ErrCatalog,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
                // Reached when the provider list is null or no provider's CamType matched the
                // item.
                MessageBox.Show(Resources.ErrMatchingDeviceNotFound, Resources.ErrCatalog,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                VsOutput.PrintToDebugOutputWindow(ex.Message, true);
                logger.ErrorFormat("Exception caught by CcwCatalogManager.CreateFromCatalogItem:", ex);
                MessageBox.Show(Resources.ErrCatalogProjectCreationFail, Resources.ErrCatalog,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Runs on every exit from the try, including the early returns after the module
                // check and after forwarding, so the status bar always returns to the ready text.
                if (statusBar != null)
                {
                    statusBar.Animation(0, ref icon);
                    statusBar.SetText(Resources.CatalogReady);
                }
            }

        }

        /// <summary>
        /// Always false for the manager itself. The per-provider check happens inside
        /// CreateFromCommResponse.
        /// </summary>
        public bool CanCreateFromCommResponse(CommConnection commResponseData)
        {
            return false;
        }

        /// <summary>
        /// Once past the debugger check, the connection is disposed here on every path except one:
        /// when a provider's CreateFromCommResponse returns without throwing, the connection is
        /// left for that provider.
        /// </summary>
        public void CreateFromCommResponse(CommConnection commResponseData)
        {
            bool isNew = false;
            newSolutionPath = null;
            if (IsDebuggerRunning())
            {
                return;
            }
            if (m_catalogProviders != null)
            {
                bool foundCatalog = false;
                foreach (KeyValuePair<uint, IDeviceCatalog> kvPair in m_catalogProviders)
                {
                    IDeviceCatalog clientCatalog = kvPair.Value;
                    // Reset on each pass so a false or throwing check leaves no value from an
                    // earlier provider.
                    foundCatalog = false;
                    logger.Debug("Searching for catalog provider that supports creating from a comm response.");
                    try
                    {
                        // The first provider in priority order that answers true handles the
                        // connection. A provider whose check throws is logged and passed over.
                        foundCatalog = clientCatalog.CanCreateFromCommResponse(commResponseData);
                    }
                    catch (Exception ex)
                    {
                        logger.ErrorFormat("CcwCatalogManager.CreateFromCommResponse: Unexpected exception thrown from CanCreateFromCommResponse in catalog implementation {0}", clientCatalog.GetType().ToString(), ex);
                        continue;
                    }

					// After the matching provider is handled the method returns, whatever the
					// outcome, so no later provider is tried.
					if ( foundCatalog ) {
                        logger.Debug("Calling CreateFromCommResponse");
                        bool notDisposed = false;
                        try {
                            DTE dte = (DTE) Package.GetGlobalService(typeof (DTE));
                            if (dte != null) {
                                if (!dte.Solution.IsOpen) {
                                    if (!MakeNewSolution())
                                        return;
                                    // Marks that this call created the solution, so only a
                                    // solution created here is removed by DoCleanUp on failure.
                                    isNew = true;
                                }
                                clientCatalog.CreateFromCommResponse(commResponseData);
                                // Set only after the provider's call returned normally, which
                                // keeps the finally block from disposing a connection the provider
                                // now holds.
                                notDisposed = true;
                            }
                            else {
                                logger.Error(
                                    "dte is null, Failure to create new project in CcwCatalogManager.CreateFromCommResponse:");
                                MessageBox.Show(Resources.ErrDeviceSelectedProjectFail, Resources.ErrCatalog,
                                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                        catch (NullReferenceException ex) {
                            if (ex.Message != null)
                                logger.Error(ex.Message);
                            if (isNew)
                                DoCleanUp();
                            MessageBox.Show(String.Format(Resources.ErrFailToConnect, commResponseData.ConnectionPath),
                                            Resources.ErrConnection, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        catch (Exception ex) {
                            VsOutput.PrintToDebugOutputWindow(ex.Message, true);
                            logger.ErrorFormat("Exception caught by CcwCatalogManager.CreateFromCommResponse:", ex);
                            MessageBox.Show(Resources.ErrCatalogProjectCreationFail, Resources.ErrCatalog,
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        finally {
                            if (!notDisposed) {
                                commResponseData.Dispose();
                            }
                        }
                        return;
                    }
                }
                // No provider accepted the connection, so a connection failure is reported. The
                // connection is disposed just below.
                MessageBox.Show(String.Format(Resources.ErrFailToConnect, commResponseData.ConnectionPath),
                                            Resources.ErrConnection, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
                logger.InfoFormat("No Items in Calaog list");
            commResponseData.Dispose();
        }

        /// <summary>
        /// True means the caller should abort. That happens only when the debugger is not in design
        /// mode and the user answers No. Answering Yes tries to terminate and stop debugging and
        /// returns false even if stopping threw. With no DTE, or in design mode, it returns false
        /// without asking.
        /// </summary>
        private bool IsDebuggerRunning()
        {
            DTE dte = (DTE)Package.GetGlobalService(typeof(DTE));
            if (dte != null && dte.Debugger.CurrentMode != dbgDebugMode.dbgDesignMode)
            {
                DialogResult result = MessageBox.Show(Resources.StopDebugPrompt, Resources.ConnectedComponentsWorkbench,
                                 MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                if (result == DialogResult.No)
                    return true;
                try
                {
                    dte.Debugger.TerminateAll();
                    // Stop(true) asks DTE to wait until design mode is reached before returning.
                    dte.Debugger.Stop(true);

                }
                catch (Exception ex)
                {
                    logger.ErrorFormat("Exception while stopping the debugger.", ex);

                }
            }
            return false;
        }

        /// <summary>
        /// Unlike the other create methods, this ensures a solution before the debugger prompt, so
        /// a new solution can exist even if the user then declines. The object goes to the first
        /// provider whose CamType equals type exactly.
        /// </summary>
        public void CreateFromObject(object o, Type type)
        {
            try
            {
                DTE dte = (DTE)Package.GetGlobalService(typeof(DTE));
                if (dte != null && !dte.Solution.IsOpen)
                {
                    if (!MakeNewSolution())
                        return;

                }

                if (IsDebuggerRunning())
                {
                    return;
                }
                foreach (KeyValuePair<uint, IDeviceCatalog> kvPair in m_catalogProviders)
                {
                    IDeviceCatalog clientCatalog = kvPair.Value;
                    if (clientCatalog.CamType == type)
                    {
                        clientCatalog.CreateFromObject(o, type);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                VsOutput.PrintToDebugOutputWindow(ex.Message, true);
                logger.ErrorFormat("Exception caught by CcwCatalogManager.CreateFromObject:", ex);
            }
            // Reached only when no provider matched or an exception was caught. Successful
            // forwarding, a declined prompt and a failed solution creation all return earlier.
            MessageBox.Show(Resources.ErrCreateNewProjectObject, Resources.ErrCatalog,
                MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Always null. Type matching is done against each provider's own CamType.
        /// </summary>
        public Type CamType
        {
            get { return null; }
        }

        /// <summary>
        /// The accessors store handlers only in m_catalogUpdated, and providers are never touched
        /// directly by subscribers.
        /// </summary>
        public event EventHandler<EventArgs> CatalogUpdated
        {
            add { m_catalogUpdated.Add(value); }
            remove { m_catalogUpdated.Remove(value); }
        }
        

        /// <summary>
        /// Returns true as soon as any provider accepts the data. Providers that implement only
        /// IDeviceCatalog are skipped, throwing providers are logged and skipped, and an empty
        /// provider list gives false.
        /// </summary>
        public bool CanUseClipboardData(IDataObject clipboardData)
        {   
            //go through all the catalog providers that support the IDeviceCatalog2 interface and see 
            //if one of them supports the passed in clipboardData
            foreach (KeyValuePair<uint, IDeviceCatalog> kvPair in m_catalogProviders)
            {
                logger.Debug("Searching for catalog provider that supports the passed data");

                IDeviceCatalog2 clientCatalog = kvPair.Value as IDeviceCatalog2;

                if (clientCatalog != null)
                {
                    //at least one client handler supports this paste operation
                    bool foundCatalog = false;

                    try
                    {
                        foundCatalog = clientCatalog.CanUseClipboardData(clipboardData);
                    }
                    catch (Exception ex)
                    {

                        logger.ErrorFormat("CcwCatalogManager.CanUseClipboardData: Unexpected exception thrown from CanUseClipboardData in catalog implementation {0}", clientCatalog.GetType().ToString(), ex);
                        continue;

                    }

                    if (foundCatalog)
                    {
                        return true;
                    }
                }
            }


            return false;

        }

        /// <summary>
        /// Asks each IDeviceCatalog2 provider again, in the same order as CanUseClipboardData, and
        /// hands the data to the first one that accepts. If none accepts, nothing happens.
        /// Exceptions from the provider's SetClipboardData are not caught here.
        /// </summary>
        public void SetClipboardData(IDataObject clipboardData)
        {
            //go through all the catalog providers that support the IDeviceCatalog2 interface and see 
            //which one can handle the passed in clipboardData
            foreach (KeyValuePair<uint, IDeviceCatalog> kvPair in m_catalogProviders)
            {
                IDeviceCatalog2 clientCatalog = kvPair.Value as IDeviceCatalog2;

                if (clientCatalog != null)
                {
                    bool foundCatalog = false;
                    try
                    {
                        foundCatalog = clientCatalog.CanUseClipboardData(clipboardData);
                    }
                    catch (Exception ex)
                    {

                        logger.ErrorFormat("CcwCatalogManager.SetClipboardData: Unexpected exception thrown from CanUseClipboardData in catalog implementation {0}", clientCatalog.GetType().ToString(), ex);
                        continue;
                    }

                    if (foundCatalog)
                    {
                        logger.Debug("Calling SetClipboardData");
                        //call the catalog providers SetClipboardData function
                        clientCatalog.SetClipboardData(clipboardData);
                        return;
                    }

                }
            }
        }

        /// <summary>
        /// Broadcasts to every provider implementing IDeviceCatalogDragEvents rather than stopping
        /// at the first. One provider throwing is logged and the rest still receive the event.
        /// </summary>
        public void BeginDragEventRaised(ItemDragEventArgs e)
        {
            foreach (KeyValuePair<uint, IDeviceCatalog> kvPair in m_catalogProviders)
            {
                IDeviceCatalogDragEvents dragEventCatalog = kvPair.Value as IDeviceCatalogDragEvents;

                try
                {
                    if (dragEventCatalog != null)
                    {
                        //call the catalog providers BeginDragEventRaised function
                        dragEventCatalog.BeginDragEventRaised(e);
                    }
                }
                catch (Exception ex)
                {
                    logger.ErrorFormat("CcwCatalogManager.BeginDragEventRaised: Unexpected exception thrown from catalog implementation {0}.  Please handle your own exceptions.", dragEventCatalog.GetType().ToString(), ex);
                    continue;
                }
            }
        }

        /// <summary>
        /// Same broadcast pattern as BeginDragEventRaised, for the end of a drag.
        /// </summary>
        public void EndDragEventRaised(ItemDragEventArgs e)
        {
            foreach (KeyValuePair<uint, IDeviceCatalog> kvPair in m_catalogProviders)
            {
                IDeviceCatalogDragEvents dragEventCatalog = kvPair.Value as IDeviceCatalogDragEvents;

                try
                {

                    if (dragEventCatalog != null)
                    {
                        //call the catalog providers EndDragEventRaised function
                        dragEventCatalog.EndDragEventRaised(e);
                    }
                }
                catch (Exception ex)
                {

                    logger.ErrorFormat("CcwCatalogManager.EndDragEventRaised: Unexpected exception thrown from catalog implementation {0}.  Please handle your own exceptions.", dragEventCatalog.GetType().ToString(), ex);
                    continue;
                }
            }
        }

        /// <summary>
        /// Same broadcast pattern, for a tree item selection. It reaches providers through the same
        /// IDeviceCatalogDragEvents interface.
        /// </summary>
        public void ItemAfterSelectEventRaised(TreeViewEventArgs e)
        {
            foreach (KeyValuePair<uint, IDeviceCatalog> kvPair in m_catalogProviders)
            {
                IDeviceCatalogDragEvents dragEventCatalog = kvPair.Value as IDeviceCatalogDragEvents;

                try
                {

                    if (dragEventCatalog != null)
                    {
                        //call the catalog providers ItemAfterSelect function
                        dragEventCatalog.ItemAfterSelectEventRaised(e);
                    }
                }
                catch (Exception ex)
                {

                    logger.ErrorFormat("CcwCatalogManager.ItemAfterSelectEventRaised: Unexpected exception thrown from catalog implementation {0}.  Please handle your own exceptions.", dragEventCatalog.GetType().ToString(), ex);
                    continue;
                }
            }
        }


        /// <summary>
        /// Opens the configuration root and the catalog subkey read-only. Both keys are disposed
        /// once the providers have been created.
        /// </summary>
        private void CreateCatalogTypes()
        {

            using(RegistryKey rootKey = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_Configuration))
            using(RegistryKey nodeTypeKey = rootKey.OpenSubKey(CcwCatalogServiceAttribute.RegKeyName, false))
            {
                CreateCatalogTypes(nodeTypeKey);
            }

        }

        /// <summary>
        /// Each subkey describes one provider through its Class, Assembly and Priority values. An
        /// entry that fails at any step, such as a missing value, a load failure, an unknown type
        /// or a failed cast, is logged and skipped, so one bad entry does not stop the rest.
        /// </summary>
        private void CreateCatalogTypes(RegistryKey nodeTypeKey)
        {
            Assembly assembly = null;
            IDeviceCatalog typeInstance = null;
            Type t = null;
            string[] clientCatalogTypeKeys = nodeTypeKey.GetSubKeyNames();
            SortedList<uint, IDeviceCatalog> clientCatalogs = new SortedList<uint, IDeviceCatalog>();

            foreach (string key in clientCatalogTypeKeys)
            {
                using (RegistryKey subKey = nodeTypeKey.OpenSubKey(key))
                {
                    try {
                        string classPath = subKey.GetValue("Class").ToString();
                        string assemblyName = subKey.GetValue("Assembly").ToString();

                        ushort orderKey = 0;
                        // A missing or non-numeric Priority, or one outside the ushort range,
                        // leaves orderKey at 0.
                        ushort.TryParse(Convert.ToString(subKey.GetValue("Priority")), out orderKey);
                        uint Priority = orderKey;
                        // Scaling by ten leaves room for ties. If two entries both have Priority
                        // 3, the first one met gets key 30 and the loop below moves the second to
                        // 31. The largest ushort, 65535, becomes 655350, which fits in a uint.
                        Priority *= 10;

                        //load assembly
                        assembly = Assembly.Load(assemblyName);
                        t = assembly.GetType(classPath);

                        // Needs a type with a public parameterless constructor that implements
                        // IDeviceCatalog. A null t or a failed cast throws and is caught below.
                        typeInstance = (IDeviceCatalog) Activator.CreateInstance(t);

                        if (typeInstance != null)
                        {
                            while (clientCatalogs.ContainsKey(Priority))
                                Priority++;
                            clientCatalogs.Add(Priority, typeInstance);
                        }


                    } catch (Exception e) {
                    logger.DebugFormat("Unexpected Exception while loading catalog types", e);
                 }
                }
            }

            // Assigned only after every subkey is processed. The list is empty if no entry
            // succeeded.
            m_catalogProviders = clientCatalogs;
            foreach (KeyValuePair<uint, IDeviceCatalog> kvPair in m_catalogProviders)
            {
                //We have to have the same implementation for this and IDeviceCatalog2 that forwards
                //the events on.  Because the subscriber to IDeviceCatalog events has no idea that the 
                //object they are actually talking to may not be of this type
                if (kvPair.Value is IDeviceCatalog2)
                {
                    // Subscribing here lets an update from any IDeviceCatalog2 provider reach the
                    // manager's own subscribers.
                    IDeviceCatalog2 clientCatalog = kvPair.Value as IDeviceCatalog2;
                    clientCatalog.CatalogUpdated += new EventHandler<EventArgs>(clientCatalog_CatalogUpdated);
                }
            }
        }

        void clientCatalog_CatalogUpdated(object sender, EventArgs e)
        {
            // The sender is replaced by this manager and the args by a new instance, so
            // subscribers cannot tell which provider fired.
            m_catalogUpdated.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// The base folder is the user's DefaultNewProjectLocation or, when that is empty, a CCW
        /// folder under My Documents. It probes Project1, Project2 and so on for the first name
        /// with no folder, creates that folder, and builds a solution of the same name in it. For
        /// example, if Project1 and Project2 exist, Project3 is used.
        /// </summary>
        private bool MakeNewSolution()
        {
            newSolutionPath = null;
            logger.Debug("Making new solution");
            bool success = false;
            string projectPath;
            using (RegistryKey rootKey = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings))
            {
                string defaultLocation = (string)rootKey.GetValue("DefaultNewProjectLocation");

                if (string.IsNullOrEmpty(defaultLocation))
                    defaultLocation = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\CCW";
                projectPath = defaultLocation;
            }
            int index = 1;

            string fullName;
            string solutionName;
            while (true)
            {
                solutionName = "Project" + index.ToString();
                fullName = Path.Combine(projectPath, solutionName);
                if (!Directory.Exists(fullName))
                {
                    Directory.CreateDirectory(fullName);
                    break;
                }
                index++;
            }
            int hr = SolutionItemsUtil.CreateSolution(fullName, solutionName, 0);
            // CreateSolution reports an HRESULT. Anything other than S_OK is logged, the error box
            // is shown, and newSolutionPath stays null.
            if (hr != VSConstants.S_OK)
                logger.Error("Failed to create new solution.  Error = " + hr);
            else
                success = true;

            if (!success)
              MessageBox.Show(Resources.ErrCreateNewProject, Resources.ErrCatalog,
                  MessageBoxButtons.OK, MessageBoxIcon.Error);
            else
                newSolutionPath = fullName;


            return success;
        }

        /// <summary>
        /// Does nothing unless a recorded folder still exists. Any open solution is closed without
        /// saving before the folder is deleted.
        /// </summary>
        private void DoCleanUp()
        {
            if (newSolutionPath != null && Directory.Exists(newSolutionPath))
            {
                DTE dte = (DTE)Package.GetGlobalService(typeof(DTE));
                if (dte != null && dte.Solution.IsOpen)
                {
                    dte.Solution.Close(false);
                }
                Directory.Delete(newSolutionPath);

            }
        }

    }

}
