/*
 * Gives other components a single entry point into the Visual Studio shell and into the automation
 * project model of the loaded solution. The shell helpers cover output panes, the error list, the
 * status bar, tool windows, menu commands and opening documents. They fetch each IDE service on
 * demand through Package.GetGlobalService or DTE. The project helpers walk one chain:
 * GetServiceProvider wraps the DTE held by the bridge manager, GetCCWProjects filters the
 * solution's projects by a library type stored in that bridge manager, and GetConfigurations,
 * GetResources and GetResource each take the first item. Most name-based variable queries resolve
 * the name with GetAnyAcfVariable against that resource, then report through a ZalveLia_RESULT
 * code plus out parameters. Apart from the singleton, the only changing state is a lazily built
 * motion helper and a static record of the last compile state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using EnvDTE;
using EnvDTE80;
using ZalveLia.Acf;
using ZalveLia.Acf.Control;
using ZalveLia.Acf.Control.Iec61131;
using ZalveLia.Acf.Core.Authoring;
using ZalveLia.Acf.Core.Rights;
using ZalveLia.Acf.ProjectType.Concrete;
using ZalveLia.Acf.Vsx;
using ZalveLia.CCW.RMD.Vsx;
using ZalveLia.Customization.CCW;
using ZalveLia.DataUploadDownload;
using ZalveLia.ZalveLia5.Control;
using ZalveLia.ZalveLia5.Control.Iec61131;
using ZalveLia.ZalveLia5.DeviceManagement;
using ZalveLia.ZalveLia5.Workbench.LCDDisplay.Aam;
using ZalveLia.Workbench.Aam.Dictionary;
using ZalveLia.Workbench.Internal.LogicalValues;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using SELDALOR.EventListener;
using SELDALOR.Logger;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace SELDALOR.CCWShellUtilities
{
    /// <summary>
    /// Implements ICCWShellUtilities as a singleton. The constructor is private, so the instance
    /// built by the static constructor is the only one. That instance registers itself with the
    /// singleton's provider registry as soon as the type is first touched.
    /// </summary>
    public class CCWShellUtilities : ICCWShellUtilities
    {
        /// <summary>
        /// Node type GUID that EnumHierarchyItems compares against a tree node's type to recognise
        /// a dictionary node when OpenVariableEditor asks for one.
        /// </summary>
        private readonly Guid GUID_Dictionary = new Guid("{650a448d-5910-4bd4-b461-7695e0d5ea73}");

        /// <summary>
        /// Module GUID passed to the global feature matrix in EnableDataValueUploadDownload to get
        /// the local matrix that holds the upload/download permission.
        /// </summary>
        private static readonly Guid LocalModuleGuid = new Guid("D7C41D92-03D1-4FFF-9F4F-F6FE1C6639EE");
        /// <summary>
        /// Column names passed as-is to SetToolWindowColumnVisibility when ShowVariableWindow hides
        /// a column of the LCD or communication access window.
        /// </summary>
        private static readonly string LCDVariableColumnName = "LCDDisplay";
        private static readonly string CommAccessColumnName = "CommunicationAccess";
        /// <summary>
        /// F1 help keywords set on the two variable windows before they are shown.
        /// </summary>
        private static readonly string LCDVariablesHelpTopic = "LCDVariables";
        private static readonly string CommunicationAccessHelpTopic = "CCW_CommunicationAccess";

        /// <summary>
        /// Grid type mask passed to ShowSelectionDialog by two of the SelectVariableFromDictionary
        /// overloads; the third overload passes GlobalVariableDisplay instead.
        /// </summary>
        private const WbVisibleGridType AllVisibleGridTypes = (WbVisibleGridType)15;

        /// <summary>
        /// One static logger for the class, keyed by the declaring type found through reflection.
        /// </summary>
        private static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Value that IsCompilationUpToDate returned on its previous call. It is static and
        /// compared with the fresh value, so a debug line is written only when the state flips.
        /// </summary>
        private static bool wasCompilationUpToDate = false;

        /// <summary>
        /// Created on first access to MotionUtils and reused afterwards; null until then.
        /// </summary>
        private MotionZalveLiaUtils m_MotionUtils;

        /// <summary>
        /// Registration happens inside the constructor, so the provider registry holds the instance
        /// from the moment Instance is assigned.
        /// </summary>
        private CCWShellUtilities()
        {
            //register yourself as SingleProvider Service...
            TorvaZa.ConnectedComponentsWorkbench.CCWSingletons.CCWSingleton.Instance.AddServiceProvider(TorvaZa.ConnectedComponentsWorkbench.CCWSingletons.CCWSingleton.Provider_CCWShellUtilities, this);
        }


        /// <summary>
        /// The runtime runs a static constructor once per AppDomain before the type is first used,
        /// so Instance is created and registered exactly once.
        /// </summary>
        static CCWShellUtilities()
        {
            Instance = new CCWShellUtilities();
        }

        public static CCWShellUtilities Instance { get; private set; }

        /// <summary>
        /// Both parameters are ignored. The method opens the first program node found in the
        /// solution hierarchy, or shows a warning box when there is none.
        /// </summary>
        public void OpenProgramsEditor(string pouName, bool debug)
        {
            OpenSolutionItem(eType.Pou);
        }

        /// <summary>
        /// Both parameters are ignored. The method opens the first dictionary node found in the
        /// solution hierarchy, or shows a warning box when there is none.
        /// </summary>
        public void OpenVariableEditor(string pouName, bool debug)
        {
            OpenSolutionItem(eType.Dictionary);

        }

        /// <summary>
        /// Chooses which tree node kind EnumHierarchyItems collects: Pou matches nodes whose type
        /// is NodeTypeProgram, and Dictionary matches nodes whose type GUID equals GUID_Dictionary.
        /// </summary>
        enum eType
        {
            Pou = 0,
            Dictionary = 1
        }
        /// <summary>
        /// Walks the solution hierarchy from its root with EnumHierarchyItems, which stops at the
        /// first matching node, then opens that node's dotted path through OpenEditorPaneDocument.
        /// When nothing matches, the caption and message of the warning box are chosen by the
        /// requested kind.
        /// </summary>
        private void OpenSolutionItem(eType pouOrDictionary)
        {
            List<string> listOfSolutionItem = new List<string>();
            // Gets the solution through the service provider built from the bridge manager's DTE.
            // If the solution service is missing, the method quietly does nothing.
            IVsSolution solution = (IVsSolution)GetServiceProvider().GetService(typeof(SVsSolution));

            if (solution == null) return;
            // The solution object also implements IVsHierarchy, and its root item is where the
            // walk starts.
            IVsHierarchy hierarchyItem = solution as IVsHierarchy;

            if (hierarchyItem != null)
            {
                // Starts at VSITEMID_ROOT with recursion level 0, marks this as the solution
                // hierarchy and asks for visible nodes only. The empty parent name starts the
                // backslash count at zero, so only nodes with at least two named ancestors are
                // tested.
                EnumHierarchyItems(hierarchyItem, unchecked(VSConstants.VSITEMID_ROOT), 0, true, true, listOfSolutionItem, "", pouOrDictionary);

                // The walk returns as soon as it records a match, so the list holds at most one
                // path and index 0 is that match.
                if (listOfSolutionItem.Count > 0)
                    OpenEditorPaneDocument(listOfSolutionItem[0]);
                else
                {
                    // Both the caption and the message come from localized resources and depend
                    // only on which kind was requested.
                    string caption = pouOrDictionary == eType.Dictionary ? GeneralUtilitesRes.GeneralUtilitesOpenDictionaryCaption : GeneralUtilitesRes.GeneralUtilitesOpenProgramsCaption;
                    string message = pouOrDictionary == eType.Dictionary ? GeneralUtilitesRes.GeneralUtilitesNoDictionaryAvailableMessage : GeneralUtilitesRes.GeneralUtilitesNoProgramAvailableMessage;
                    MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }


        /// <summary>
        /// First brings the error list to the front through IVsErrorList. Only if that succeeds
        /// does it adjust the filters through the automation object. Each flag can only switch a
        /// filter on: passing false leaves the current setting as it was.
        /// </summary>
        public void BringUpErrorListWindow(bool ShowErrors, bool ShowWarnings)
        {
            IVsErrorList errList = Package.GetGlobalService(typeof(SVsErrorList)) as IVsErrorList;

            // If EList is null, or if the window can't be brought to the front, don't bther doing anything else
            if (null == errList || ErrorHandler.Failed(errList.BringToFront()))
                return;

            // The filter properties are changed on the automation ErrorList, reached through
            // DTE2.ToolWindows.
            DTE2 dte = (DTE2)Package.GetGlobalService(typeof(SDTE));

            if (dte != null)
            {
                // COM failures while reading or writing the filters are logged at debug level and
                // swallowed, so the window stays in front with its old filters.
                try
                {
                    ErrorList l = dte.ToolWindows.ErrorList;

                    if (l != null)
                    {
                        // Assigned only when true, so false never hides warnings or errors that
                        // are already shown.
                        if (ShowWarnings)
                            l.ShowWarnings = ShowWarnings;

                        if (ShowErrors)
                            l.ShowErrors = ShowErrors;

                    }
                }
                catch(COMException ex) {
                    logger_.Debug("Cannot get/modify DTE2 or ErrorList settings");
                    logger_.Debug(ex);
                }
            }
        }
        /// <summary>
        /// Finds a tool window by a fixed GUID and shows it. Nothing happens when the shell service
        /// or the frame is missing, but a failing Show throws through ThrowOnFailure.
        /// </summary>
        public void BringUpMicro800ToolWindow()
        {
            IVsUIShell vsShell = Package.GetGlobalService(typeof(SVsUIShell)) as IVsUIShell;

            if (vsShell != null)
            {
                Guid deviceToolbarGuid = new Guid("78188AE3-316D-4a6b-8AD1-D985B7B8D0ED");
                IVsWindowFrame windowFrame = null;
                // The same find flag is used by GetToolWindow; windowFrame stays null when the
                // shell hands back no frame.
                vsShell.FindToolWindow(0x00800000u, ref deviceToolbarGuid, out windowFrame);

                if (windowFrame != null)
                {
                    ErrorHandler.ThrowOnFailure(windowFrame.Show());
                }
            }
        }

        /// <summary>
        /// Looks up an automation output pane by title through DTE2, after making the Output window
        /// visible. A failed lookup surfaces as ArgumentException, which is turned into either a
        /// new pane or null depending on createNew.
        /// </summary>
        internal EnvDTE.OutputWindowPane GetOutputPane(string title, bool createNew)
        {
            // The DTE service is requested by its own type; a host object that is not DTE2 makes
            // the method return null before any window is touched.
            DTE theDTE = (DTE)Package.GetGlobalService(typeof(DTE));
            DTE2 dte80 = theDTE as DTE2;

            if (dte80 == null)
                return null;

            //ensure the outut window is shown
            dte80.ToolWindows.OutputWindow.Parent.Activate();

            // Pane titles are the keys here: WriteToOutputWindow, RemoveOutputPane and
            // ClearOutputPane all go through this lookup with the same title string.
            OutputWindowPanes OWPS = dte80.ToolWindows.OutputWindow.OutputWindowPanes;

            try
            {
                return OWPS.Item(title);
            }
            catch (ArgumentException)
            {
                // Only WriteToOutputWindow passes true; the remove and clear paths pass false so
                // that they never create a pane just to discard it.
                if (createNew)
                    return OWPS.Add(title);
                else
                    return null;
            }
        }

        /// <summary>
        /// Returns the shell output pane with the given GUID. If GetPane fails, the pane is created
        /// with the given title (initially visible and cleared with the solution, both flags 1) and
        /// fetched again. Returns null when both the lookup and the creation fail.
        /// </summary>
        internal static IVsOutputWindowPane GetOutputPane(Guid guid, string paneTitle)
        {
            // The output window service owns panes by GUID, so repeated calls with the same GUID
            // reach the same pane.
            IVsOutputWindow outWindow = Package.GetGlobalService(typeof(SVsOutputWindow)) as IVsOutputWindow;
            IVsOutputWindowPane owd = null;

            // Attempt to get the pane
            if (ErrorHandler.Failed(outWindow.GetPane(ref guid, out owd)))
            {
                // If we got here, then the pane doesn't exist
                if (ErrorHandler.Succeeded(outWindow.CreatePane(ref guid, paneTitle, 1, 1)))
                {
                    // Pane was created successfully - now try to retrieve it
                    outWindow.GetPane(ref guid, out owd);
                }
            }

            // The title only matters when the pane has to be created, which is why the build pane
            // path can pass a null title.
            return owd;
        }

        /// <summary>
        /// Reuses or creates the General pane through the GUID overload, then activates it so it
        /// becomes the pane shown in the Output window.
        /// </summary>
        public void ActivateGeneralOutputPane()
        {
            IVsOutputWindowPane owd = GetOutputPane(VSConstants.GUID_OutWindowGeneralPane, GeneralUtilitesRes.OutWindowGeneralPaneTitle);
            if (owd != null)
            {
                // This activates the pane
                owd.Activate();
            }
        }

        /// <summary>
        /// Creates the pane when no pane has this title, brings it forward, clears it if asked, and
        /// appends the text unchanged. OutputString adds no line break, so the caller's text must
        /// carry its own.
        /// </summary>
        public void WriteToOutputWindow(string title, string localizedStringToOutput, bool clearWindow)
        {
            EnvDTE.OutputWindowPane owp = this.GetOutputPane(title, true);

            // Write to output window
            if (owp != null)
            {
                owp.Activate(); // bring it to the front, if it is hidden

                if (clearWindow)
                    owp.Clear();

                owp.OutputString(localizedStringToOutput);
            }

        }

        /// <summary>
        /// Makes the Output tool window visible without choosing a pane. COM errors from DTE are
        /// logged at debug level and swallowed.
        /// </summary>
        public void BringUpOutputWindow()
        {
            DTE2 dte = (DTE2)Package.GetGlobalService(typeof(SDTE));

            if (dte != null)
            {
                try
                {
                    OutputWindow theOutputWindow = dte.ToolWindows.OutputWindow;

                    if (theOutputWindow != null)
                    {
                        // Activating the Window that hosts the output window is what brings the
                        // tool window up.
                        theOutputWindow.Parent.Activate();
                    }
                }
                catch (COMException ex)
                {
                    logger_.Debug("Cannot get DTE2 for output window!");
                    logger_.Debug(ex);
                }
            }
        }

        /// <summary>
        /// Writes through the static GUID-based helper to the General pane, creating it with the
        /// localized title if needed.
        /// </summary>
        public void WriteToOutputWindowGeneralPane(string localizedStringToOutput, bool clearWindow)
        {
            CCWShellUtilities.OutputToWindowPane(VSConstants.GUID_OutWindowGeneralPane, GeneralUtilitesRes.OutWindowGeneralPaneTitle, localizedStringToOutput, clearWindow);
        }

        /// <summary>
        /// Addresses the build pane by its GUID and passes a null title.
        /// </summary>
        public void WriteToOutputWindowBuildPane(string localizedStringToOutput, bool clearWindow)
        {
            CCWShellUtilities.OutputToWindowPane(VSConstants.GUID_BuildOutputWindowPane, null, localizedStringToOutput, clearWindow);
        }

        /// <summary>
        /// Finds or creates the pane, clears it when asked, then activates it and writes the text.
        /// Passing null text with clearWindow true only clears the pane, without activating it.
        /// </summary>
        internal static void OutputToWindowPane(Guid guid, string paneTitle, string localizedStringToOutput, bool clearWindow)
        {
            IVsOutputWindowPane owd = GetOutputPane(guid, paneTitle);

            if (owd == null)
                return;

            // Write to output window
            if (clearWindow)
                owd.Clear();

            // The null check comes after the clear, so a null string still empties the pane.
            if (localizedStringToOutput == null) // return here if there is nothing to output
                return;

            owd.Activate(); // bring it to the front, if it is hidden
            owd.OutputString(localizedStringToOutput);
        }

        /// <summary>
        /// Reads the configuration tree node and the device window's selection tracker from the
        /// bridge manager. It then hands the tracker a selection container holding only that node's
        /// property object. If either value is missing or of another type, nothing happens. The
        /// three Execute command methods below call this before raising their commands.
        /// </summary>
        public void SelectMicro800DeviceInTreeview()
        {
            object oTree = CCWSingleton.Instance.GetCCWBridgeManager().GetValue(CCWBridgeManagerConstants.ConfigNode);
            AcfTreeNode tn = oTree as AcfTreeNode;
            ITrackSelection ts = CCWSingleton.Instance.GetCCWBridgeManager().GetValue(CCWBridgeManagerConstants.DeviceWindowTrackSelection) as ITrackSelection;

            if (tn != null && ts != null)
            {
                uint ID = tn.ItemId;
                var h = tn.Hierarchy;

                // Now mimic a selection (originating with Solution Explorer) to get the Micro800 Device tree to select its root node
                Microsoft.VisualStudio.Shell.SelectionContainer selectionContainer = new Microsoft.VisualStudio.Shell.SelectionContainer();
                // The same one-item list serves as both the selected and the selectable objects,
                // so the container offers exactly one choice.
                ArrayList objects = new ArrayList();
                objects.Add(tn.GetPropertyObject());
                selectionContainer.SelectedObjects = objects;
                selectionContainer.SelectableObjects = objects;
                ts.OnSelectChange(selectionContainer);
            }

        }

        /// <summary>
        /// Writes to the shell status bar service directly, whereas the public WriteToStatusBar
        /// goes through OutputUtility.
        /// </summary>
        internal void OutputToStatusBar(string StatusMessage)
        {
            IVsStatusbar statusBar = (IVsStatusbar)Package.GetGlobalService(typeof(SVsStatusbar)); // Call the IVsStatusBar object to display the message.
            statusBar.SetText(StatusMessage); // Writes to the output (text) window on the left side (bottom) of the status bar.
        }

        public void WriteToStatusBar(string StatusMessage)
        {
            OutputUtility.WriteToStatusBar(StatusMessage);
        }

        /// <summary>
        /// Looks the pane up by title without creating it, then deletes it through the shell
        /// service using the GUID of the automation pane. Any exception from DeletePane is logged
        /// at debug level and ignored.
        /// </summary>
        public void RemoveOutputPane(string title)
        {
            EnvDTE.OutputWindowPane owp = this.GetOutputPane(title, false);

            if (owp == null)
                return;

            IVsOutputWindow outWindow = Package.GetGlobalService(typeof(SVsOutputWindow)) as IVsOutputWindow;
            if (outWindow == null)
                return;

            // The automation pane gives its identity as a string, while the shell call needs the
            // Guid form.
            Guid paneGuid = new Guid(owp.Guid);
            try
            {
                outWindow.DeletePane(ref paneGuid);
            }
            catch (Exception e)
            {
                logger_.Debug(e);
            }
        }
        /// <summary>
        /// Pumps pending window messages, reads a text range from the buffer of the view taken from
        /// the output window service, and writes it to LogFilePath.
        /// </summary>
        internal void LogOutputText(string LogFilePath)
        {
            int lineCount = 0;
            int lineLength = 0;
            string text = string.Empty;

            IVsTextView IDEOutputView = Package.GetGlobalService(typeof(SVsOutputWindow)) as IVsTextView;

            //Application.DoEvents() before accessing the buffer gives the output window a chance to finish processing and button panes will
            //be in correct state when we look at them.
            Application.DoEvents();

            IVsTextLines buffer;
            IDEOutputView.GetBuffer(out buffer);
            buffer.GetLineCount(out lineCount);
            buffer.GetLengthOfLine(lineCount, out lineLength);
            buffer.GetLineText(0, 0, lineCount - 1, lineLength, out text);

            // File.WriteAllText creates the file or overwrites an existing one, writing UTF-8 by
            // default.
            File.WriteAllText(LogFilePath, text);
        }

        /// <summary>
        /// Hands all arguments unchanged to OutputUtility.GenerateOutput.
        /// </summary>
        public void GenerateOutput(string OutputPaneTitle, List<OutputMessage> Messages, bool ClearOutputPane, string LogFilePath, bool errorListShown)
        {
            OutputUtility.GenerateOutput(OutputPaneTitle, Messages, ClearOutputPane, LogFilePath, errorListShown);
        }

        /// <summary>
        /// Clears a pane found by title. Unlike WriteToOutputWindow it never creates a pane, so an
        /// unknown title does nothing.
        /// </summary>
        public void ClearOutputPane(string title)
        {
            EnvDTE.OutputWindowPane owp = this.GetOutputPane(title, false);

            if (owp == null)
                return;

            owp.Clear();
        }

        /// <summary>
        /// Counts the error-list items whose level is vsBuildErrorLevelMedium. DTE collections are
        /// 1-based, so the loop runs from 1 to Count inclusive. Returns 0 when DTE or the error
        /// list is unavailable.
        /// </summary>
        public int GetBuildWarningNumber()
        {
            DTE2 dte = Package.GetGlobalService(typeof(SDTE)) as DTE2;

            if (dte == null)
            {
                return 0;
            }

            ErrorList l = dte.ToolWindows.ErrorList;
            if (l == null)
            {
                return 0;
            }
            int nWarn = 0;
            for (int i = 1; i <= l.ErrorItems.Count; i++)
            {
                if (l.ErrorItems.Item(i).ErrorLevel == vsBuildErrorLevel.vsBuildErrorLevelMedium)
                {
                    nWarn++;
                }
            }
            return nWarn;
        }

        /// <summary>
        /// Counts the error-list items at vsBuildErrorLevelHigh and returns 0 when DTE, the list or
        /// its items are missing. Before counting, it makes sure the error list frame exists
        /// without leaving it visible. It also switches the error filter on for the loop and puts
        /// the previous setting back afterwards.
        /// </summary>
        public int GetBuildErrorNumber()
        {
            DTE2 dte = Package.GetGlobalService(typeof(SDTE)) as DTE2;

            if (dte == null)
            {
                return 0;
            }

            ErrorList l = dte.ToolWindows.ErrorList;
            // An empty list returns before the window frame or the filter is touched.
            if (l == null || l.ErrorItems.Count==0)
            {
                return 0;
            }


            IVsUIShell dock = (IVsUIShell)Package.GetGlobalService(typeof(SVsUIShell));
            // The error list frame is looked up by its window-kind GUID string from EnvDTE80.
            Guid g = new Guid(EnvDTE80.WindowKinds.vsWindowKindErrorList);
            IVsWindowFrame frame;
            dock.FindToolWindow(0x00080000u, ref g, out frame);
            if (frame != null)
            {
                int isOnScreen;
                frame.IsOnScreen(out isOnScreen);
                // For a frame that is off screen, the window is shown without being activated and
                // then hidden again, so it ends off screen as it began.
                if (0 == isOnScreen)
                {
                    frame.ShowNoActivate();
                    frame.Hide();
                }
            }

            int nError = 0;
            // Saves the user's filter, forces errors to be listed during the count and restores
            // the filter before returning.
            bool showError = l.ShowErrors;
            l.ShowErrors = true;
            for (int i = 1; i <= l.ErrorItems.Count; i++)
            {
                if (l.ErrorItems.Item(i).ErrorLevel == vsBuildErrorLevel.vsBuildErrorLevelHigh)
                {
                    nError++;
                }
            }
            l.ShowErrors = showError;
            return nError;
        }

        /// <summary>
        /// Raises a shell command by its group GUID string and numeric ID through
        /// DTE.Commands.Raise, passing the in and out arguments by reference. A COMException is
        /// logged at debug level and not rethrown, so callers get no signal that the command did
        /// not run.
        /// </summary>
        public void ExecuteShellMenuCommand(string strCommandGuid, int command, ref object customIn, ref object customOut)
        {
            DTE dte = (DTE)Package.GetGlobalService(typeof(DTE));
            if (dte != null)
            {
                try
                {
                    dte.Commands.Raise(strCommandGuid, command, ref customIn, ref customOut);
                }
                catch (COMException ex)
                {
                    logger_.Debug("The following menu error occurs when the menu command is disabled");
                    logger_.Debug(ex);
                }
            }
        }

        /// <summary>
        /// Selects the device tree node, then raises command ID 24577 of the command group below
        /// with null arguments.
        /// </summary>
        public void ExecuteDownload()
        {
            SelectMicro800DeviceInTreeview();

            object pDummy = null;
            object paDummy = null;

            string cmdGuid = "{827abd9b-acbc-4d4f-935f-8caf96eb6b9c}";

            ExecuteShellMenuCommand(cmdGuid, 24577, ref pDummy, ref paDummy);
        }

        /// <summary>
        /// Starts from Error200 and changes to OK only when the project exposes a custom command
        /// writer and writing custom command 27 for the first resource returns without throwing.
        /// Any exception is logged without its details, and the error code is returned.
        /// </summary>
        public ZalveLia_RESULT ResetDownloadMode()
        {
            ZalveLia_RESULT rtnCode = ZalveLia_RESULT.ZalveLia_RESULT_Status_Error200;

            try
            {
                IIsa5Library project = GetCamProject() as IIsa5Library;
                if (project != null)
                {
                    // The command writer is obtained as a service from the library object itself,
                    // cast to System.IServiceProvider.
                    IIsa5CustomCommandWriter cmdWriter = ((System.IServiceProvider)project).GetService(typeof(IIsa5CustomCommandWriter)) as IIsa5CustomCommandWriter;
                    if(cmdWriter != null)
                    {
                        cmdWriter.WriteCustomCommand(27, (IAcfSymbolicElement)GetResource());
                        rtnCode = ZalveLia_RESULT.ZalveLia_RESULT_OK;
                    }
                }
            }
            catch (Exception)
            {
                logger_.Error("ResetDownloadMode failed");
            }
            return rtnCode;
        }

        /// <summary>
        /// Raises the standard BuildSln command. The "B" format writes the GUID in braces, the same
        /// form as the literal GUID strings the other Execute methods pass.
        /// </summary>
        public void ExecuteBuild()
        {
            object pDummy = null;
            object paDummy = null;

            string cmdGuid = VSConstants.GUID_VSStandardCommandSet97.ToString("B");

            ExecuteShellMenuCommand(cmdGuid, (int)VSConstants.VSStd97CmdID.BuildSln, ref pDummy, ref paDummy);
        }

        /// <summary>
        /// Selects the device tree node, then raises command ID 24578 of the same command group
        /// used by ExecuteDownload.
        /// </summary>
        public void ExecuteUpload()
        {
            SelectMicro800DeviceInTreeview();

            object pDummy = null;
            object paDummy = null;

            string cmdGuid = "{827abd9b-acbc-4d4f-935f-8caf96eb6b9c}";

            ExecuteShellMenuCommand(cmdGuid, 24578, ref pDummy, ref paDummy);
        }

        /// <summary>
        /// Selects the device tree node, then raises command ID 24582 of the same command group
        /// used by ExecuteDownload.
        /// </summary>
        public void ExecuteDebug()
        {
            SelectMicro800DeviceInTreeview();

            object pDummy = null;
            object paDummy = null;

            string cmdGuid = "{827abd9b-acbc-4d4f-935f-8caf96eb6b9c}";

            ExecuteShellMenuCommand(cmdGuid, 24582, ref pDummy, ref paDummy);
        }

        /// <summary>
        /// Does not clean anything itself: it asks the project's IRmdManager to mark the library as
        /// needing a rebuild. waitCleanToFinish is not used. Nothing happens when the project or
        /// the manager is missing.
        /// </summary>
        public void CleanMicro800Project(bool waitCleanToFinish = false)
        {
            IIsa5Library isa5Library = GetCamProject() as IIsa5Library;
            if (isa5Library != null)
            {
                IRmdManager rmdMgr = ((System.IServiceProvider)isa5Library).GetService(typeof(IRmdManager)) as IRmdManager;
                if (rmdMgr != null)
                {
                    rmdMgr.SetNeedToRebuild(isa5Library);
                }
            }
        }

        /// <summary>
        /// Builds only the controller project, in the active solution configuration. The project
        /// file name is the folder returned by GetMicro800ProjectPath with ".acfproj" appended. If
        /// a build or clean is already running, a warning is logged and the method returns. Other
        /// failures are logged and rethrown. waitBuildToFinish is passed on as BuildProject's wait
        /// flag.
        /// </summary>
        public void BuildMicro800Project(bool waitBuildToFinish = false)
        {
            DTE dte = Package.GetGlobalService(typeof(DTE)) as DTE;
            DTE2 dte2 = dte as DTE2;

            if (dte2 != null)
            {
                // For example, a library moniker X\Ctrl\lib.file gives the folder X\Ctrl and the
                // file name X\Ctrl.acfproj. A null folder concatenates to just ".acfproj".
                string camProjectFile = GetMicro800ProjectPath() + ".acfproj";

                SolutionBuild2 solutionBuilder = dte2.Solution.SolutionBuild as SolutionBuild2;
                if (solutionBuilder == null)
                    return;

                try
                {
                    // Checked inside the try block, so a COM failure while reading BuildState is
                    // also logged and rethrown.
                    if (solutionBuilder.BuildState == vsBuildState.vsBuildStateInProgress)
                    {
                        logger_.Warn("Build or Clean already in progress.");
                        return;
                    }

                    solutionBuilder.BuildProject(solutionBuilder.ActiveConfiguration.Name, camProjectFile, waitBuildToFinish);
                }
                catch (Exception e)
                {
                    logger_.Warn("Failed to build Micro800 project:" + e.Message);
                    throw;
                }
            }
        }

        /// <summary>
        /// Raises command 0x103 of the command group below with null arguments; failures are logged
        /// and swallowed by ExecuteShellMenuCommand.
        /// </summary>
        public void ExecuteSave()
        {
            string cmdGuid = "{cece3a33-3e73-4318-91b2-9460db172291}";
            uint typesaveall = 0x103;
            object customIn = null;
            object customOut = null;

            ExecuteShellMenuCommand(cmdGuid, (int)typesaveall, ref customIn, ref customOut);
        }

        /// <summary>
        /// Asks the shell to refresh the enabled and visible state of commands. The bool becomes
        /// the integer flag: 1 for an immediate update, 0 otherwise. A missing shell service is
        /// ignored.
        /// </summary>
        public void UpdateCommandUI(bool fImmediateUpdate = false)
        {
            IVsUIShell uiShell = Package.GetGlobalService(typeof(IVsUIShell)) as IVsUIShell;
            if (uiShell != null)
            {
                uiShell.UpdateCommandUI(fImmediateUpdate ? 1 : 0);
            }
        }
        /// <summary>
        /// Maps the selected project to a device context by name, comparing it case-insensitively
        /// against four pairs of strings. Each pair holds a project name and a library type name.
        /// For example, a project named "controller" gives Micro800Device, and any unlisted name
        /// gives Invalid.
        /// </summary>
        public DeviceContext GetCurrentDeviceContext()
        {
            // CAM Project is not loaded - so we do not know what device context we are in yet.
            IAcfCamProject project = AcfUtil.GetSelectedCamProject();
            if (project == null)
                return DeviceContext.Invalid;

            IAcfProject acfProject = AcfUtil.GetCurrentSelectedProject();
            // When no IAcfProject is selected, the CAM project's full runtime type name is
            // compared instead, which is what the second string of each pair can match.
            string projectName = (acfProject != null) ? acfProject.Name : project.GetType().ToString();

            if (projectName.Equals("Controller", StringComparison.OrdinalIgnoreCase) ||
                projectName.Equals("SELDALOR.Vsx.Micro800CamLibrary", StringComparison.OrdinalIgnoreCase))
                return DeviceContext.Micro800Device;
            else if (projectName.Equals("PVc Project", StringComparison.OrdinalIgnoreCase) ||
                projectName.Equals("SELDALOR.PVC.vsx.PvcLibrary", StringComparison.OrdinalIgnoreCase))
                return DeviceContext.PVPlusDevice;
            else if (projectName.Equals("UDCProject", StringComparison.OrdinalIgnoreCase) ||
                projectName.Equals("SELDALOR.DeviceManager.MelvizaCamLibrary", StringComparison.OrdinalIgnoreCase))
                return DeviceContext.UDCDevice;
            else if (projectName.Equals("440C_CR30", StringComparison.OrdinalIgnoreCase) ||
                projectName.Equals("TORLELIX.Vsx.BELMEMEXLibrary", StringComparison.OrdinalIgnoreCase))
                return DeviceContext.BELMEMEXDevice;

            return DeviceContext.Invalid;
        }

        /// <summary>
        /// Returns true when the automation project that matches the first CCW project's CAM
        /// project is dirty, or when any open document is unsaved. Other projects' CAM documents
        /// are not checked here, whereas IsSolutionDirty checks them.
        /// </summary>
        public bool IsProjectDirty()
        {
            IAcfCamProject cam = GetCamProject();

            // Dirty CAM project?
            if (cam != null)
            {
                // If GetAcfSolution yields something other than the concrete AcfSolution, only the
                // open-document check runs.
                AcfSolution solution = GetAcfSolution() as AcfSolution;
                if (solution != null)
                {
                    EnvDTE.Project prj = solution.FindProject(cam);
                    if (prj != null && prj.IsDirty)
                    {
                        return true;
                    }
                }
            }
            // Any Edit Windows docs dirty ?
            if (IsAnyEditWindowDocumentDirty())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks, in this order, the solution's dirty property, unsaved open documents and every
        /// project's CAM document, and returns at the first true result.
        /// </summary>
        public bool IsSolutionDirty()
        {
            // Is Micro800 Device Tree Dirty ?
            if (IsSolutionTreeNodeDirty())
            {
                return true;
            }
            // Are Edit Windows doc Dirty ?
            if (IsAnyEditWindowDocumentDirty())
            {
                return true;
            }
            // Are any CAM Project Dirty ?
            if (IsAnyCamProjectDirty())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Scans every project of the global solution service; projects without a CAM project or
        /// without a CAM document are skipped.
        /// </summary>
        private static bool IsAnyCamProjectDirty()
        {
            IAcfSolution acfSolution = (IAcfSolution)Package.GetGlobalService(typeof(IAcfSolution));
            foreach (IAcfProject prj in acfSolution.Projects)
            {
                if (prj.CamProject != null && prj.CamProject.Document != null && prj.CamProject.Document.IsDirty)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// DTE's Documents collection is 1-based, so index i + 1 covers items 1 to Count. A
        /// document counts as dirty when Saved is false.
        /// </summary>
        private static bool IsAnyEditWindowDocumentDirty()
        {
            DTE dte = (DTE)Package.GetGlobalService(typeof(DTE));
            if (dte != null && dte.Documents != null)
            {
                int nDoc = dte.Documents.Count;
                for (int i = 0; i < nDoc; i++)
                {
                    Document doc = dte.Documents.Item(i + 1);
                    if (doc != null && !doc.Saved)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static bool IsSolutionTreeNodeDirty()
        {
            IVsSolution solution = Package.GetGlobalService(typeof(IVsSolution)) as IVsSolution;

            object dirtyFlag;
            // Reads solution property -8004; the returned object is unboxed directly, so it must
            // be a boxed bool.
            solution.GetProperty(-8004, out dirtyFlag);
            return (bool)dirtyFlag;
        }

        /// <summary>
        /// Returns the Info of the first IIsa5Configuration as a target. Returns null when there is
        /// no such configuration or when its Info is not an IIsa5Target.
        /// </summary>
        public ZalveLia.ZalveLia5.DeviceManagement.IIsa5Target GetTarget()
        {
            ZalveLia.Acf.Control.Iec61131.IAcfConfiguration deviceConfig = GetDevice();
            ZalveLia.ZalveLia5.Control.Iec61131.IIsa5Configuration isa5Config = deviceConfig as ZalveLia.ZalveLia5.Control.Iec61131.IIsa5Configuration;
            if (isa5Config == null)
            {
                return null;
            }
            return isa5Config.Info as ZalveLia.ZalveLia5.DeviceManagement.IIsa5Target;
        }

        private ZalveLia.Acf.Control.Iec61131.IAcfConfiguration GetDevice()
        {
            ZalveLia.Acf.Control.Iec61131.IAcfConfiguration deviceConfig = null;
            // GetConfigurations has already limited the configurations to those whose document
            // type matches the library type; the Where below adds the IIsa5Configuration filter.
            IEnumerable<ZalveLia.Acf.Control.Iec61131.IAcfConfiguration> configs = GetConfigurations(this.GetServiceProvider());
            if (configs != null)
            {
                // The first configuration that is an ZalveLia5 configuration is returned. The
                // result is null when there is none or no projects exist.
                deviceConfig = configs.Where(el => (el is ZalveLia.ZalveLia5.Control.Iec61131.IIsa5Configuration)).FirstOrDefault();
            }
            return deviceConfig;
        }

        /// <summary>
        /// Turns a variable's dotted FullName into the name shown to users. It drops the first
        /// three segments. For a variable owned by a POU, or held in a variable owned by a POU, it
        /// also drops the next segment and appends "@" plus the POU name. Example: FullName
        /// A.B.C.Pou1.Speed under POU Pou1 gives the result "Pou1.Speed", then "Speed@Pou1".
        /// A.B.C.Gvar under a resource gives "Gvar". A null variable or one with a missing
        /// reference gives an empty string.
        /// </summary>
        private string GetVariableNameForDisplay(ZalveLia.Acf.Control.IAcfVariable acfVar)
        {

            string fullVarName = string.Empty;
            if (acfVar != null && acfVar.Status != AcfElementStatus.MissingReferenceError)
            {
                string[] separators = { "." };
                string acfName = acfVar.FullName;
                string[] names = acfName.Split(separators, StringSplitOptions.None);
                // names[3] is the first segment kept, so FullName needs at least four
                // dot-separated parts.
                string result = names[3];
                for (int j = 4; j < names.Count(); j++)
                {
                    result += '.';
                    result += names[j];
                }

                // A structure or array member keeps the whole remainder. For example,
                // A.B.C.Pou1.S.x, whose parent S belongs to Pou1, becomes "S.x@Pou1".
                if (acfVar.Parent is ZalveLia.Acf.Control.IAcfVariable)
                {
                    ZalveLia.Acf.Control.IAcfVariable parent = acfVar.Parent as ZalveLia.Acf.Control.IAcfVariable;
                    fullVarName = result;
                    if (parent.Parent is ZalveLia.Acf.Control.IAcfPou)
                    {
                        fullVarName = result.Substring(result.IndexOf('.') + 1, result.Length - result.IndexOf('.') - 1) + "@" + (parent.Parent as ZalveLia.Acf.Control.IAcfPou).Name;
                    }
                }
                else if (acfVar.Parent is ZalveLia.Acf.Control.IAcfPou)
                {
                    fullVarName = result.Substring(result.IndexOf('.') + 1, result.Length - result.IndexOf('.') - 1) + "@" + (acfVar.Parent as ZalveLia.Acf.Control.IAcfPou).Name;
                }
                else
                {
                    fullVarName = result;
                }
            }

            return fullVarName;
        }

        /// <summary>
        /// Climbs through array parents. An element of an array recurses to the array variable. A
        /// member of any other variable gives an empty string. A top-level variable gives its
        /// owner's name through GetParentName.
        /// </summary>
        private string GetVariableParentName(ZalveLia.Acf.Control.IAcfVariable acfVariable)
        {
            if (acfVariable == null)
            {
                return string.Empty;
            }

            //Is this variable is element of structure
            ZalveLia.Acf.Control.IAcfVariable parent = acfVariable.Parent as ZalveLia.Acf.Control.IAcfVariable;
            if (parent != null)
            {
                if (parent.DataType.StandardDataType == ZalveLia.Acf.Control.AcfStandardDataType.Array)
                {
                    return GetVariableParentName(parent);
                }
                else
                {
                    return string.Empty;
                }
            }

            return GetParentName(acfVariable);
        }

        /// <summary>
        /// Returns the name of the variable's direct parent when that parent is a named part.
        /// Returns an empty string for null, for a missing-reference variable, or for an unnamed
        /// parent.
        /// </summary>
        private string GetParentName(ZalveLia.Acf.Control.IAcfVariable acfVar)
        {
            string parentName = string.Empty;
            if (acfVar != null && acfVar.Status != AcfElementStatus.MissingReferenceError)
            {
                IAcfNamedPart namedPart = acfVar.Parent as IAcfNamedPart;
                if (namedPart != null)
                {
                    parentName = namedPart.Name;
                }
            }
            return parentName;
        }

        public ZalveLia.Acf.Control.IAcfVariable GetAnyAcfVariable(ZalveLia.Acf.Control.IAcfResource acfResource, string variableName)
        {
            string localContext = null;

            if (variableName.Contains('@'))
            {
                // IndexOf finds the first "@", so any later "@" stays part of the context string.
                localContext = variableName.Substring(variableName.IndexOf('@') + 1);
                variableName = variableName.Remove(variableName.IndexOf('@'));
            }

            if (string.IsNullOrEmpty(localContext))
            {
                return GetGlobalAcfVariable(acfResource, variableName);
            }
            else
            {
                return GetLocalAcfVariable(acfResource, variableName, localContext);
            }
        }

        /// <summary>
        /// A plain name is matched case-insensitively against the resource's variables. For a name
        /// with brackets or a dot, the text before the first "[" or "." picks the base variable.
        /// The full text must then equal the base plus a field name of its type, or
        /// base.field.subfield for dotted names. On a match the base variable itself is returned,
        /// not the element. Example: "Arr[2]" returns Arr when a field of Arr's type is named
        /// "[2]".
        /// </summary>
        private ZalveLia.Acf.Control.IAcfVariable GetGlobalAcfVariable(ZalveLia.Acf.Control.IAcfResource acfResource, string variable)
        {
            ZalveLia.Acf.Control.IAcfVariable acfVariable = null;
            string arrayName = null;
            bool simpleArray = false;
            bool hasSubArray = false;

            // Both bracket characters must be present for the name to count as an array element.
            if (variable.Contains("[") && variable.Contains("]"))
            {
                arrayName = variable.Substring(0, variable.IndexOf("["));
                simpleArray = true;
            }
            // Assigned after the bracket case, so when a name holds both "[" and ".", the prefix
            // before the first "." becomes the base name.
            if (variable.Contains("."))
            {
                arrayName = variable.Substring(0, variable.IndexOf("."));
                string[] split = variable.Split(new Char[] { '.' });
                hasSubArray = true;
            }

            IEnumerable<ZalveLia.Acf.Control.IAcfVariable> variables = acfResource.GetCollectionsItems<ZalveLia.Acf.Control.IAcfVariable>();
            if (variables.Count() > 0)
            {
                // The plain-name path returns the first case-insensitive match, or null when no
                // variable has this name.
                if (!simpleArray && !hasSubArray)
                {
                    IEnumerable<ZalveLia.Acf.Control.IAcfVariable> V = variables.Where(g => string.Equals(g.Name, variable, StringComparison.OrdinalIgnoreCase));
                    if (V.Count() > 0)
                    {
                        acfVariable = V.First();
                    }
                }
                else
                {
                    IEnumerable<ZalveLia.Acf.Control.IAcfVariable> A = variables.Where(g => string.Equals(g.Name, arrayName, StringComparison.OrdinalIgnoreCase));
                    if (A.Count() > 0)
                    {
                        ZalveLia.Acf.Control.IAcfVariable var = A.First();
                        // Array elements and structure members are searched among the fields of
                        // the base variable's data type.
                        foreach (var field in (var.DataType as ZalveLia.Acf.Control.IAcfFieldCollectionProvider).Fields)
                        {
                            string subVaribale = arrayName + field.Name;

                            // With a dot the candidate becomes base.field. The fields of that
                            // field's type are also tried, giving base.field.subfield.
                            if (hasSubArray) //Handle multi-dimentional array variables
                            {
                                subVaribale = arrayName + '.' + field.Name;
                                var subField = field;
                                ZalveLia.Acf.Control.IAcfFieldCollectionProvider subFieldCollectionProvider = subField.DataType as ZalveLia.Acf.Control.IAcfFieldCollectionProvider;

                                if (subFieldCollectionProvider != null)
                                {
                                    if (subFieldCollectionProvider.Fields != null)
                                    {
                                        foreach (var subSubField in subFieldCollectionProvider.Fields)
                                        {
                                            var subSubFieldName = subVaribale + '.' + subSubField.Name;
                                            // The three-part comparison is ordinal, so it is
                                            // case-sensitive, while the two-part comparison below
                                            // ignores case.
                                            if (string.Equals(subSubFieldName, variable, StringComparison.Ordinal))
                                            {
                                                return var;
                                            }
                                        }
                                    }
                                }
                            }
                            if (string.Equals(subVaribale, variable, StringComparison.OrdinalIgnoreCase))
                            {
                                return var;
                            }
                        }
                    }
                }
            }
            return acfVariable;
        }

        /// <summary>
        /// Uses the same matching as GetGlobalAcfVariable, but searches the variables of the first
        /// POU whose name equals parentName ignoring case. With no such POU the result is null.
        /// Here the three-part comparison also ignores case, and each field's type is expected to
        /// provide fields when the name is dotted.
        /// </summary>
        private ZalveLia.Acf.Control.IAcfVariable GetLocalAcfVariable(ZalveLia.Acf.Control.IAcfResource acfResource, string variable, string parentName)
        {
            ZalveLia.Acf.Control.IAcfVariable acfVariable = null;
            string arrayName = null;
            bool simpleArray = false;
            bool hasSubArray = false;

            if (variable.Contains("[") && variable.Contains("]"))
            {
                arrayName = variable.Substring(0, variable.IndexOf("["));
                simpleArray = true;
            }
            if (variable.Contains("."))
            {
                arrayName = variable.Substring(0, variable.IndexOf("."));
                hasSubArray = true;
            }

            IEnumerable<ZalveLia.Acf.Control.IAcfPou> pous = acfResource.GetCollectionsItems<ZalveLia.Acf.Control.IAcfPou>();
            IEnumerable<ZalveLia.Acf.Control.IAcfPou> P = pous.Where(g => string.Equals(g.Name, parentName, StringComparison.OrdinalIgnoreCase));
            if (P.Count() > 0)
            {
                if (!simpleArray && !hasSubArray)
                {
                    var pou = P.First();
                    IEnumerable<ZalveLia.Acf.Control.IAcfVariable> variables = pou.GetCollectionsItems<ZalveLia.Acf.Control.IAcfVariable>();
                    IEnumerable<ZalveLia.Acf.Control.IAcfVariable> V = variables.Where(g => string.Equals(g.Name, variable, StringComparison.OrdinalIgnoreCase));
                    if (V.Count() > 0)
                    {
                        acfVariable = V.First();
                    }
                }
                else
                {
                    var pou = P.First();
                    IEnumerable<ZalveLia.Acf.Control.IAcfVariable> variables = pou.GetCollectionsItems<ZalveLia.Acf.Control.IAcfVariable>();
                    IEnumerable<ZalveLia.Acf.Control.IAcfVariable> A = variables.Where(g => string.Equals(g.Name, arrayName, StringComparison.OrdinalIgnoreCase));
                    if (A.Count() > 0)
                    {
                        var var = A.First();
                        foreach (var field in (var.DataType as ZalveLia.Acf.Control.IAcfFieldCollectionProvider).Fields)
                        {
                            string subVaribale = arrayName + field.Name;

                            if (hasSubArray) //Handle multi-dimentional array variables
                            {
                                subVaribale = arrayName + '.' + field.Name;
                                var subField = field;
                                foreach (var subSubField in (subField.DataType as ZalveLia.Acf.Control.IAcfFieldCollectionProvider).Fields)
                                {
                                    var subSubFieldName = subVaribale + '.' + subSubField.Name;
                                    if (string.Equals(subSubFieldName, variable, StringComparison.OrdinalIgnoreCase))
                                    {
                                        return var;
                                    }
                                }
                            }
                            if (string.Equals(subVaribale, variable, StringComparison.OrdinalIgnoreCase))
                            {
                                return var;
                            }
                        }
                    }
                }
            }
            return acfVariable;
        }

        /// <summary>
        /// Returns the number of dimensions in the variable's array type. Returns 0, with an error
        /// log, when the type has no dimension collection or the collection is null. Callers treat
        /// 0 as "not an array". For example, a type with two dimension entries gives 2.
        /// </summary>
        private int GetVariableArrayDimension(ZalveLia.Acf.Control.IAcfVariable iAcfVariable)
        {

            ZalveLia.Acf.Control.IAcfArrayDimensionCollectonProvider arrayDimensionColletonProvider = iAcfVariable.DataType as ZalveLia.Acf.Control.IAcfArrayDimensionCollectonProvider;
            if (arrayDimensionColletonProvider != null)
            {
                var arrayDimensions = arrayDimensionColletonProvider.ArrayDimensions;
                if (arrayDimensions != null)
                {
                    return arrayDimensions.Count;
                }
                else
                {
                    logger_.Error("GetVariableArrayDimension failed because variable is not an array!");
                }
            }
            else
            {
                logger_.Error("GetVariableArrayDimension unable to get dimension collection!");
            }
            return 0;
        }

        /// <summary>
        /// Returns the element data type for arrays whose type is an IIsa5ArrayType, and null for
        /// non-arrays or array types of another implementation.
        /// </summary>
        private ZalveLia.Acf.Control.IAcfDataType GetSubElementTypeForArray(ZalveLia.Acf.Control.IAcfVariable acfVariable)
        {
            ZalveLia.Acf.Control.IAcfDataType subElementDataType = null;
            if (acfVariable.DataType.StandardDataType == ZalveLia.Acf.Control.AcfStandardDataType.Array)
            {
                var v = acfVariable.DataType as ZalveLia.ZalveLia5.Control.IIsa5ArrayType;
                if (v != null)
                {
                    subElementDataType = v.ElementDataType;
                }
            }

            return subElementDataType;
        }

        /// <summary>
        /// Parses a type name into the enum, ignoring case, so "dint" maps to DINT. Enum.Parse also
        /// accepts numeric strings, so "5" yields the value 5. Unknown names, and null
        /// (ArgumentNullException is an ArgumentException), are logged at debug level and return
        /// the enum's zero value.
        /// </summary>
        private ZalveLia.Acf.Control.AcfStandardDataType GetAcfStandardDataType(string dataTypeName)
        {
            ZalveLia.Acf.Control.AcfStandardDataType dt = 0; //By default returns UserDefined, to indicate this is not ACF standard data type
            try
            {
                dt = (ZalveLia.Acf.Control.AcfStandardDataType)Enum.Parse(typeof(ZalveLia.Acf.Control.AcfStandardDataType), dataTypeName, true);
            }
            catch (ArgumentException e)
            {
                logger_.DebugFormat("Failed to parse {0} to AcfStandardDataType: {1}", dataTypeName, e.Message);
            }
            return dt;
        }

        /// <summary>
        /// True when the name is non-empty and GetAcfStandardDataType returns UserDefined. A name
        /// that fails to parse yields the enum's zero value, so it counts as user-defined only if
        /// UserDefined is that zero value. "INT" never counts.
        /// </summary>
        private bool IsVariableDataTypeUserDefined(string dataTypeName)
        {
            if ((!string.IsNullOrEmpty(dataTypeName)) && (GetAcfStandardDataType(dataTypeName) == ZalveLia.Acf.Control.AcfStandardDataType.UserDefined))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false when there is no bridge manager, or when any of the Modbus, datalog or
        /// recipe statuses stored there is set to something other than Good; a status that is not
        /// set counts as good. Otherwise the answer comes from the resource's own
        /// IsCompilationUpToDate. The static field is updated only so that changes are logged.
        /// </summary>
        public bool IsCompilationUpToDate()
        {
            ICCWBridgeManager ccw = CCWSingleton.Instance.GetCCWBridgeManager();

            //Check other compile status first
            if (ccw == null) return false;

            object otherCompileStatus = ccw.GetValue(CCWBridgeManagerConstants.ModbusCompileStatus);
            // This is an unboxing cast, so any stored status must be a boxed CompileStatus.
            if ((otherCompileStatus != null) && ((CompileStatus)otherCompileStatus != CompileStatus.Good))
            {
                return false;
            }

            otherCompileStatus = ccw.GetValue(CCWBridgeManagerConstants.DatalogCompileStatus);
            if ((otherCompileStatus != null) && ((CompileStatus)otherCompileStatus != CompileStatus.Good))
            {
                return false;
            }

            otherCompileStatus = ccw.GetValue(CCWBridgeManagerConstants.RecipeCompileStatus);
            if ((otherCompileStatus != null) && ((CompileStatus)otherCompileStatus != CompileStatus.Good))
            {
                return false;
            }

            //Get the compile state directly from the resource
            ZalveLia.ZalveLia5.Control.Iec61131.Isa5Resource resource = GetResource() as ZalveLia.ZalveLia5.Control.Iec61131.Isa5Resource;
            if (resource == null)
            {
                logger_.Debug("No ISA5Resource in project during IsCompilationUpToDate()");
                // When there is no ZalveLia5 resource, the project is reported as up to date.
                return true;
            }

            // Asks the concrete Isa5Resource, not an interface, so a resource of any other class
            // took the early true return above.
            bool isUpToDate = resource.IsCompilationUpToDate();


            if (wasCompilationUpToDate != isUpToDate)
            {
                logger_.DebugFormat("IsCompilationUpToDate - state has changed to {0}", isUpToDate.ToString());
                wasCompilationUpToDate = isUpToDate;
            }

            // The field now equals isUpToDate, so this returns the fresh result.
            return wasCompilationUpToDate;
        }


        /// <summary>
        /// Wraps the DTE2 stored as ApplicationObject in the bridge manager in a new
        /// Shell.ServiceProvider on every call. Returns null when the bridge manager or the DTE is
        /// unavailable. Some callers dispose the returned provider in a using block, while others
        /// keep it.
        /// </summary>
        public Microsoft.VisualStudio.Shell.ServiceProvider GetServiceProvider()
        {
            CCWBridgeManager bm = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWBridgeManager) as CCWBridgeManager;
            if (bm != null)
            {
                DTE2 dte = bm.GetValue(CCWBridgeManagerConstants.ApplicationObject) as DTE2;
                if (dte != null)
                {
                    Microsoft.VisualStudio.Shell.ServiceProvider sp = new Microsoft.VisualStudio.Shell.ServiceProvider((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)dte);
                    return sp;
                }
            }
            return null;
        }


        /// <summary>
        /// Returns the folder that holds the first CCW project's library moniker, not a file path.
        /// Returns null when there is no project or its CAM project is not an IIsa5Library.
        /// </summary>
        public string GetMicro800ProjectPath()
        {
            IAcfProject f = GetCCWProjects().FirstOrDefault();
            if (f != null)
            {
                ZalveLia.ZalveLia5.Control.Iec61131.IIsa5Library isa5 = f.CamProject as ZalveLia.ZalveLia5.Control.Iec61131.IIsa5Library;
                if (isa5 != null)
                {
                    FileInfo info = new FileInfo(isa5.Moniker);
                    return info.DirectoryName;
                }
            }
            return null;
        }

        /// <summary>
        /// The provider goes on to GetConfigurations and then GetCCWProjects, which both return
        /// null for a null provider, so a null sp ends in the empty sequence here.
        /// </summary>
        public IEnumerable<IAcfResource> GetResources(Microsoft.VisualStudio.Shell.ServiceProvider sp)
        {
            IEnumerable<IAcfConfiguration> configurations = GetConfigurations(sp);
            // Only the first configuration is used. The result is empty when no controller project
            // or configuration exists.
            IAcfConfiguration conf = configurations != null ? configurations.FirstOrDefault() : null;
            if (conf != null)
            {
                return conf.GetCollectionsItems<IAcfResource>();
            }
            return Enumerable.Empty<IAcfResource>();
        }

        /// <summary>
        /// Takes the first resource of the first configuration of the first CCW project, using a
        /// freshly created service provider. Returns null when any link in that chain is missing.
        /// </summary>
        public IAcfResource GetResource()
        {

            IEnumerable<IAcfResource> resources = GetResources(GetServiceProvider());
            if (resources != null)
            {
                return resources.FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Returns the configurations of the first CCW project whose document type is compatible
        /// with the library type held by the bridge manager. Returns null when no project or CAM
        /// project exists. The filter is deferred, so it runs again each time the sequence is
        /// enumerated.
        /// </summary>
        public IEnumerable<IAcfConfiguration> GetConfigurations(Microsoft.VisualStudio.Shell.ServiceProvider sp)
        {
            Type libType = TorvaZa.ConnectedComponentsWorkbench.CCWSingletons.CCWBridgeManager.Instance.GetValue(CCWBridgeManagerConstants.Micro800CamLibraryType) as Type;
            IEnumerable<IAcfProject> projects = GetCCWProjects(sp);
            if (projects != null)
            {
                IAcfCamProject camProject = (projects.Any()) ? projects.FirstOrDefault().CamProject : null;
                if (camProject != null)
                {
                    IEnumerable<IAcfConfiguration> configurations = camProject.GetCollectionsItems<IAcfConfiguration>();
                    // IsAssignableFrom keeps a configuration when the library type equals the
                    // document's type or derives from it.
                    return configurations.Where(config => config.Document.GetType().IsAssignableFrom(libType));
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when no service provider can be built; otherwise returns the filtered
        /// projects from the overload.
        /// </summary>
        public IEnumerable<IAcfProject> GetCCWProjects()
        {
            var sp = GetServiceProvider();
            if (sp == null) return null;

            return GetCCWProjects(sp);
        }

        /// <summary>
        /// Keeps the projects whose CAM project's runtime type is compatible with the library type
        /// stored in the bridge manager. A null provider gives null, while a missing solution
        /// service gives an empty sequence. The Where is deferred and reads CamProject of every
        /// project each time it is enumerated.
        /// </summary>
        public IEnumerable<IAcfProject> GetCCWProjects(Microsoft.VisualStudio.Shell.ServiceProvider sp)
        {
            if (sp == null) return null;

            //Get all CAM projects by type: Micro800CamLibrary
            Type libType = TorvaZa.ConnectedComponentsWorkbench.CCWSingletons.CCWBridgeManager.Instance.GetValue(CCWBridgeManagerConstants.Micro800CamLibraryType) as Type;
            IAcfSolution acfSolution = (IAcfSolution)sp.GetService(typeof(IAcfSolution));
            if (acfSolution == null) return Enumerable.Empty<IAcfProject>();
            IEnumerable<IAcfProject> projects = (acfSolution.Projects.Where(prj => prj.CamProject.GetType().IsAssignableFrom(libType)));
            return projects;
        }

        /// <summary>
        /// Returns the CAM project of the first CCW project, or null when there is no provider or
        /// no such project.
        /// </summary>
        public IAcfCamProject GetCamProject()
        {
            IEnumerable<IAcfProject> projects = GetCCWProjects(GetServiceProvider());
            if (projects != null)
            {
                IAcfProject project = projects.FirstOrDefault();

                if (project == null)
                    return null;

                return project.CamProject;
            }

            return null;
        }

        /// <summary>
        /// Returns the solution service from a freshly built provider, or null when no provider is
        /// available.
        /// </summary>
        public IAcfSolution GetAcfSolution()
        {
            var sp = GetServiceProvider();
            if (sp == null) return null;

            return sp.GetService(typeof(IAcfSolution)) as IAcfSolution;
        }

        /// <summary>
        /// Removes the configuration from its parent's Configurations collection. Returns Error100
        /// for a null argument, OK after removal, and Error200 when the parent is not a
        /// configuration collection provider. Exceptions from Remove are logged and rethrown.
        /// </summary>
        public ZalveLia_RESULT RemoveConfiguration(IAcfConfiguration deviceConfig)
        {
            if (deviceConfig == null)
            {
                return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error100;
            }

            try
            {
                IAcfConfigurationCollectionProvider acfCollectionProvider = deviceConfig.Parent as IAcfConfigurationCollectionProvider;

                if (acfCollectionProvider != null)
                {
                    acfCollectionProvider.Configurations.Remove(deviceConfig);
                    return ZalveLia_RESULT.ZalveLia_RESULT_OK;
                }
            }
            catch (Exception e)
            {
                logger_.Error(e);
                throw;
            }

            return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error200;
        }

        /// <summary>
        /// Returns the variables of the first IIsa5Resource that have a channel and pass
        /// filterFunc, or null when there is no such resource. The Where is deferred, so filterFunc
        /// runs when the caller enumerates, not inside this method. The provider created for the
        /// lookup is disposed in the finally block before the method returns.
        /// </summary>
        public IEnumerable<IAcfVariable> GetAllChannelVariables(Func<IAcfVariable, bool> filterFunc)
        {
            Microsoft.VisualStudio.Shell.ServiceProvider sp = GetServiceProvider();
            try
            {
                IIsa5Resource resource = GetResources(sp).FirstOrDefault() as IIsa5Resource;
                if (resource != null)
                {
                    IEnumerable<IAcfVariable> acfVariables = resource.Variables.Where((v) => v.Channel != null && filterFunc(v));
                    return acfVariables;
                }
            }
            finally
            {
                if (sp != null)
                    sp.Dispose();
            }

            return null;
        }

        /// <summary>
        /// Passes the resource's variable collection straight through; an empty resource gives
        /// whatever its collection holds.
        /// </summary>
        public IEnumerable<IAcfVariable> GetVariables(IAcfResource resource)
        {
            var g = resource.GetCollectionsItems<IAcfVariable>();
            return g;
        }

        /// <summary>
        /// Returns the variables of the first IIsa5Resource, or null when there is none. The using
        /// block disposes the provider created for the lookup.
        /// </summary>
        public IEnumerable<IAcfVariable> GetGlobalVariables()
        {
            //Global variables are stored in resource element
            using (Microsoft.VisualStudio.Shell.ServiceProvider sp = GetServiceProvider())
            {
                IIsa5Resource resource = GetResources(sp).FirstOrDefault() as IIsa5Resource;
                if (resource != null)
                {
                    return GetVariables(resource);
                }
            }

            return null;
        }

        public IEnumerable<VariableInfo> GetGlobalVariableInfo()
        {
            // Each global variable is expected to be an ZalveLia5 variable proxy, since its Alias
            // and UserAddress are read through the casts.
            return GetGlobalVariables().Select(v => new VariableInfo(v.Name, (v as Isa5VariableProxy).Alias, v.Comment, (v as IIsa5Variable).UserAddress));
        }

        /// <summary>
        /// For each source entry, copies comment, alias and user address onto the first global
        /// variable whose name matches exactly (case-sensitive); unknown names are skipped. With
        /// removeLcdSupport set, the two LCD flags are also cleared. No variable is added or
        /// removed.
        /// </summary>
        public void UpdateGlobalVariables(IEnumerable<VariableInfo> srcVariables, bool removeLcdSupport)
        {
            IEnumerable<IAcfVariable> variables = GetGlobalVariables();
            foreach (VariableInfo variable in srcVariables)
            {
                // Runs once per source entry over the global variables, so duplicate source names
                // write to the same variable and the last entry wins.
                IAcfVariable v = variables.FirstOrDefault((v2) => v2.Name == variable.Name);
                if (v == null)
                    continue;

                v.Comment = variable.Comment;
                (v as IIsa5Variable).Alias = variable.Alias;
                (v as IIsa5Variable).UserAddress = variable.UserAddress;

                if (removeLcdSupport)
                {
                    (v as IIsa5Variable).SetUserAddressFlag(UserAddressFlag.ShowInLCDAlarms, false);
                    (v as IIsa5Variable).SetUserAddressFlag(UserAddressFlag.ShowInLCDCommsStatus, false);
                }
            }
        }

        /// <summary>
        /// Finds the variable's data type in the project's type list by exact name, then the index
        /// of fieldName among that type's fields. It writes val as the string value at the same
        /// index in the variable's initial complex value. Example: fields [Lo, Hi] with fieldName
        /// "Hi" give index 1, so element 1 of the initial values receives val. Returns false when
        /// the field is absent or the type has no field collection.
        /// </summary>
        public bool SetComplexVariableValue(IAcfVariable var, string fieldName, string val)
        {
            IIsa5Library project = GetCamProject() as IIsa5Library;
            IAcfDataTypeCollectionProvider dataTypeProvider = project;

            IAcfDataType dt = dataTypeProvider.DataTypes.FirstOrDefault((dtype) => dtype.Name == var.DataType.Name);

            IAcfFieldCollectionProvider fieldColProvider = dt as IAcfFieldCollectionProvider;
            int fieldNumber = -1;

            // get the struct expecting structureVariable to be val of <Variable> node
            if (fieldColProvider != null)
            {
                for (int i = 0; i < fieldColProvider.Fields.Count; i++)
                {
                    // Case-sensitive comparison; the first match wins, and -1 marks "not found".
                    if (fieldColProvider.Fields[i].Name == fieldName)
                    {
                        fieldNumber = i;
                        break;
                    }
                }

                if (fieldNumber != -1)
                {
                    // The field index is used directly as the value index, so the initial values
                    // must be in the same order as the fields.
                    IAcfComplexValue destination = (IAcfComplexValue)var.InitialValue;
                    IAcfElementaryValue elemValueDest = (IAcfElementaryValue)((IAcfValueCollectionProvider)destination).Values[fieldNumber];
                    elemValueDest.StringValue = val;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // assuming that an array initialization requires a member of an array - how else do you set the value of
                // an array in a VarInit??
                return false;
            }

        }

        /// <summary>
        /// Creates a variable in the first resource with the type named typeName (exact,
        /// case-sensitive match) and the given name, adds it to the resource's Variables and
        /// returns it. Returns null when there is no resource. An unmatched type name leaves dt
        /// null, and that null is assigned.
        /// </summary>
        public IAcfVariable CreateResourceVariable(string typeName, string name)
        {
            IIsa5Library project = GetCamProject() as IIsa5Library;
            IAcfDataTypeCollectionProvider dataTypeProvider = project;
            IAcfDataType dt = dataTypeProvider.DataTypes.FirstOrDefault((dtype) => dtype.Name == typeName);

            IAcfVariableCollectionProvider varProvider = null;
            IAcfResource resource = GetResource();
            if (resource != null)
            {
                varProvider = resource as IAcfVariableCollectionProvider;
            }

            if (varProvider != null)
            {
                IAcfVariable v = varProvider.CreateVariable();
                v.DataType = dt;
                v.Name = name;
                varProvider.Variables.Add(v);
                return v;
            }

            return null;
        }

        /// <summary>
        /// Returns the hierarchy behind the configuration tree node held by the bridge manager, or
        /// null when that node is missing or is not an AcfTreeNode.
        /// </summary>
        public IVsHierarchy GetControllerConfigHierarchy()
        {
            object oTree = CCWSingleton.Instance.GetCCWBridgeManager().GetValue(CCWBridgeManagerConstants.ConfigNode);
            AcfTreeNode tn = oTree as AcfTreeNode;
            IVsHierarchy hierarchy = null;

            if (tn != null)
            {
                // Get the Hierarchy from the config node
                hierarchy = tn.Hierarchy as IVsHierarchy;
            }
            return hierarchy;
        }

        /// <summary>
        /// Collects the BOOL channel variables whose I/O device is named "digitIn_Base" (inputs) or
        /// "digitOut_Base" (outputs). It parses the number after the last "." of each channel name
        /// and returns both sets sorted ascending. Example: channels X.I.3 and X.I.0 give inputs
        /// {0, 3}. A tail that is not a ushort throws; the exception is logged, both arrays are set
        /// to null and the exception is rethrown.
        /// </summary>
        public ZalveLia_RESULT GetEmbeddedIOPorts(out ushort[] allInputChannels, out ushort[] allOutputChannels)
        {
            try
            {
                IEnumerable<IAcfVariable> inputs = GetAllChannelVariables(delegate(IAcfVariable c)
                {
                    bool isChannelValid = false;

                    // Type and direction are checked first, and the device name only for channels
                    // that pass, so each filter needs a channel that is an IIsa5IOSymbol with a
                    // device.
                    isChannelValid = c.DataType.StandardDataType == AcfStandardDataType.BOOL && c.Channel.Location == AcfDirectVariableLocation.Input;
                    if (isChannelValid)
                    {
                        isChannelValid = false;
                        ZalveLia.ZalveLia5.Control.IIsa5IOSymbol dv = c.Channel as ZalveLia.ZalveLia5.Control.IIsa5IOSymbol;
                        if (dv != null)
                        {
                            ZalveLia.ZalveLia5.Control.IIsa5IODevice ioDevice = dv.IODevice;
                            if (ioDevice != null)
                            {
                                isChannelValid = ioDevice.Name == "digitIn_Base";
                            }
                        }
                    }

                    return isChannelValid;
                });

                IEnumerable<IAcfVariable> outputs = GetAllChannelVariables(delegate(IAcfVariable c)
                {
                    bool isChannelValid = false;

                    isChannelValid = c.DataType.StandardDataType == AcfStandardDataType.BOOL && c.Channel.Location == AcfDirectVariableLocation.Output;
                    if (isChannelValid)
                    {
                        isChannelValid = false;
                        ZalveLia.ZalveLia5.Control.IIsa5IOSymbol dv = c.Channel as ZalveLia.ZalveLia5.Control.IIsa5IOSymbol;
                        if (dv != null)
                        {
                            ZalveLia.ZalveLia5.Control.IIsa5IODevice ioDevice = dv.IODevice;
                            if (ioDevice != null)
                            {
                                isChannelValid = ioDevice.Name == "digitOut_Base";
                            }
                        }
                    }

                    return isChannelValid;
                });
                // ToArray makes the deferred filters run here, inside the try block. Outputs are
                // parsed before inputs.
                allOutputChannels = outputs.Select((var) => ushort.Parse(var.Channel.Name.Substring(var.Channel.Name.LastIndexOf('.') + 1))).OrderBy(v => v).ToArray();
                allInputChannels = inputs.Select((var) => ushort.Parse(var.Channel.Name.Substring(var.Channel.Name.LastIndexOf('.') + 1))).OrderBy(v => v).ToArray();
            }
            catch (Exception e)
            {
                allInputChannels = null;
                allOutputChannels = null;
                logger_.Error(e);
                throw;
            }

            return ZalveLia_RESULT.ZalveLia_RESULT_OK;
        }

        /// <summary>
        /// Sets dimension from the array that owns the variable when it is an element, or from its
        /// own array type; when both apply, the own type is applied last and wins. A scalar leaves
        /// 0. Because GetAnyAcfVariable returns the base array for names like "Arr[2]", such names
        /// report the array's dimension count. Returns Error200 when there is no resource or the
        /// name does not resolve. Exceptions are logged and rethrown.
        /// </summary>
        public ZalveLia_RESULT GetVariableDimension(string varName, out int dimension)
        {
            IAcfVariable var = null;
            dimension = 0;
            try
            {
                IIsa5Resource resource = GetResource() as IIsa5Resource;
                if (resource != null)
                {
                    var = GetAnyAcfVariable(resource, varName);

                    if (var != null)
                    {
                        IAcfVariable parentVar = var.Parent as IAcfVariable;

                        if (parentVar != null && parentVar.DataType.StandardDataType == AcfStandardDataType.Array)
                        {
                            dimension = GetVariableArrayDimension(parentVar);
                        }

                        if (var.DataType.StandardDataType == ZalveLia.Acf.Control.AcfStandardDataType.Array)
                        {
                            ZalveLia.ZalveLia5.Control.IIsa5ArrayType a = var.DataType as ZalveLia.ZalveLia5.Control.IIsa5ArrayType;
                            if (a != null)
                            {
                                dimension = GetVariableArrayDimension(var);
                            }
                        }

                    }
                    else
                    {
                        logger_.Info("GetVariableElementArrayDimension cannot get IAcfVariable");
                        return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error200;
                    }
                }
                else
                {
                    logger_.Info("GetVariableElementArrayDimension cannot get IIsa5Resource");
                    return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error200;
                }
            }
            catch (Exception e)
            {
                logger_.Error(e);
                throw;
            }
            return ZalveLia_RESULT.ZalveLia_RESULT_OK;
        }

        /// <summary>
        /// Sets the flag when the name resolves, contains a dot, and contains the resolved
        /// variable's name. For "S.x", the base S is resolved and both checks pass. The lookup
        /// ignores case, but the Contains test on var.Name is an ordinal comparison.
        /// </summary>
        public ZalveLia_RESULT VariableIsElementOfStructure(string varName, out bool isElementOfStructure)
        {
            IAcfVariable var = null;
            isElementOfStructure = false;

            try
            {
                IIsa5Resource resource = GetResource() as IIsa5Resource;
                if (resource != null)
                {
                    var = GetAnyAcfVariable(resource, varName);

                    if (var != null)
                    {
                        if (varName.Contains('.') && varName.Contains(var.Name))
                        {
                            isElementOfStructure = true;
                        }
                    }
                    else
                    {
                        logger_.Info("VariableIsComplex cannot get IAcfVariable");
                        return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error200;
                    }
                }
                else
                {
                    logger_.Info("VariableIsComplex cannot get IIsa5Resource");
                    return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error200;
                }
            }
            catch (Exception e)
            {
                logger_.Error(e);
                throw;
            }

            return ZalveLia_RESULT.ZalveLia_RESULT_OK;

        }

        /// <summary>
        /// Any dotted name counts as complex without a lookup. Otherwise the name must resolve to
        /// an IIsa5ArrayType array. With brackets it is complex when the element type is
        /// user-defined, for example "Arr[1]" of a structure type. Without brackets it is complex
        /// when the array has at least one dimension. Scalars stay false. Unresolved names or a
        /// missing resource give Error200.
        /// </summary>
        public ZalveLia_RESULT VariableIsComplex(string varName, out bool isComplex)
        {
            IAcfVariable var = null;
            isComplex = false;

            try
            {
                if (varName.Contains('.'))
                { // Both structure and structure array elements are complex variables
                    isComplex = true;
                    return ZalveLia_RESULT.ZalveLia_RESULT_OK;
                }

                IIsa5Resource resource = GetResource() as IIsa5Resource;
                if (resource != null)
                {
                    var = GetAnyAcfVariable(resource, varName);

                    if (var != null)
                    {
                        if (var.DataType.StandardDataType == ZalveLia.Acf.Control.AcfStandardDataType.Array)
                        {
                            ZalveLia.ZalveLia5.Control.IIsa5ArrayType a = var.DataType as ZalveLia.ZalveLia5.Control.IIsa5ArrayType;
                            if (a != null)
                            {
                                // detect SOMEVAR[1] to retrieve the struct or someVAR[1][1]
                                if (varName.Contains('[') && varName.Contains(']'))
                                {
                                    // The type was already confirmed to be an IIsa5ArrayType, so
                                    // this returns its element type.
                                    ZalveLia.Acf.Control.IAcfDataType dataType = GetSubElementTypeForArray(var);
                                    if (IsVariableDataTypeUserDefined(dataType.Name))
                                    {
                                        isComplex = true;
                                    }
                                }
                                else if (GetVariableArrayDimension(var) > 0)
                                {
                                    isComplex = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        logger_.Info("VariableIsComplex cannot get IAcfVariable");
                        return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error200;
                    }
                }
                else
                {
                    logger_.Info("VariableIsComplex cannot get IIsa5Resource");
                    return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error200;
                }
            }
            catch (Exception e)
            {
                logger_.Error(e);
                throw;
            }

            return ZalveLia_RESULT.ZalveLia_RESULT_OK;
        }

        /// <summary>
        /// Defaults to ReadOnly. When the name resolves, the variable's AccessRights is converted
        /// by numeric value, so both enums must use the same numbering. Unresolved names or a
        /// missing resource give Error200.
        /// </summary>
        public ZalveLia_RESULT GetVariableAccessRights(string varName, out ZalveLia_VariableReadWriteAccess accessRights)
        {
            IAcfVariable var = null;
            accessRights = ZalveLia_VariableReadWriteAccess.ReadOnly;

            try
            {
                IIsa5Resource resource = GetResource() as IIsa5Resource;
                if (resource != null)
                {
                    var = GetAnyAcfVariable(resource, varName);

                    if (var != null)
                    {
                        accessRights = (ZalveLia_VariableReadWriteAccess)var.AccessRights;
                    }
                    else
                    {
                        logger_.Info("VariableAccessRights cannot get IAcfVariable");
                        return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error200;
                    }
                }
                else
                {
                    logger_.Info("VariableAccessRights cannot get IIsa5Resource");
                    return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error200;
                }
            }
            catch (Exception e)
            {
                logger_.Error(e);
                throw;
            }

            return ZalveLia_RESULT.ZalveLia_RESULT_OK;
        }

        /// <summary>
        /// This overload judges a data type name directly, not a variable.
        /// </summary>
        public bool VariableDatatypeIsUserDefined(string acfDataTypeName)
        {
            return IsVariableDataTypeUserDefined(acfDataTypeName);
        }

        /// <summary>
        /// Checks the resolved variable's own type name first. If that is not user-defined and the
        /// variable sits inside an array with at least one dimension, the array's type name decides
        /// instead. Unresolved names or a missing resource give Error200, and exceptions are logged
        /// and rethrown.
        /// </summary>
        public ZalveLia_RESULT VariableDatatypeIsUserDefined(string varName, out bool isUserDefined)
        {
            IAcfVariable var = null;
            isUserDefined = false;
            try
            {
                IIsa5Resource resource = GetResource() as IIsa5Resource;
                if (resource != null)
                {
                    var = GetAnyAcfVariable(resource, varName);
                    if (var != null)
                    {
                        isUserDefined = IsVariableDataTypeUserDefined(var.DataType.Name);

                        if (isUserDefined) return ZalveLia_RESULT.ZalveLia_RESULT_OK;

                        IAcfVariable parentVar = var.Parent as IAcfVariable;

                        if (parentVar != null && parentVar.DataType.StandardDataType == AcfStandardDataType.Array)
                        {
                            int arrayDimension = GetVariableArrayDimension(parentVar);
                            if (arrayDimension > 0)
                            {
                                isUserDefined = IsVariableDataTypeUserDefined(parentVar.DataType.Name);
                            }
                        }
                    }
                    else
                    {
                        logger_.Info("VariableDatatypeIsUserDefined cannot get IAcfVariable");
                        return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error200;
                    }
                }
                else
                {
                    logger_.Info("VariableDatatypeIsUserDefined cannot get IIsa5Resource");
                    return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error200;
                }
            }
            catch (Exception e)
            {
                logger_.Error(e);
                throw;
            }

            return ZalveLia_RESULT.ZalveLia_RESULT_OK;

        }

        /// <summary>
        /// Shows the variable selector over the first resource with every grid type enabled.
        /// Returns the chosen variable's display name and its standard type name, for example
        /// "Speed@Main" and "INT". Error200 when the selector service or resource is missing, when
        /// the dialog yields no access or one without a data type, or when the access carries no
        /// variable.
        /// </summary>
        public ZalveLia_RESULT SelectVariableFromDictionary(out string varName, out string acfVarType)
        {
            varName = null;
            acfVarType = null;

            try
            {
                // The selector service comes from the bridge manager's own provider, not from
                // GetServiceProvider.
                var sp = CCWSingleton.Instance.GetCCWBridgeManager().ServiceProvider;
                IWbVariableSelectorManager variableManager = sp.GetService(typeof(IWbVariableSelectorManager)) as IWbVariableSelectorManager;

                IAcfResource resource = GetResource();

                if (variableManager != null && resource != null)
                {
                    var varAccess = variableManager.ShowSelectionDialog(resource, null, true, AllVisibleGridTypes) as IAcfVariableAccess; //Show All
                    if (varAccess == null || varAccess.DataType == null)
                    {
                        logger_.Error("SelectVariableFromDictionary failed with null IAcfVariableAccess!");
                        return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error200;
                    }

                    IAcfVariable varSel = varAccess.Variable;
                    if (varSel != null)
                    {
                        varName = GetVariableNameForDisplay(varSel);
                        acfVarType = varSel.DataType.StandardDataType.ToString();
                    }
                    else
                    {
                        logger_.Info("SelectVariableFromDictionary IAcfVariable is null");
                        return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error200;
                    }
                }
                else
                {
                    logger_.Info("SelectVariableFromDictionary cannot get IIsa5Resource or IWbVariableSelectorManager");
                    return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error200;
                }
            }
            catch (Exception e)
            {
                logger_.Error(e);
                throw;
            }
            return ZalveLia_RESULT.ZalveLia_RESULT_OK;
        }

        /// <summary>
        /// Uses the same dialog. For an array variable, it reports the element's standard type, the
        /// dimension count, and complex when there is at least one dimension. For a member of an
        /// array, the owning array's dimension count is reported, and the user-defined flag then
        /// follows the array's type name. A member of any other variable is marked complex. A
        /// missing service or resource skips the dialog and returns OK with the default outs.
        /// </summary>
        public ZalveLia_RESULT SelectVariableFromDictionary(out string varName, out int acfStandardDatatypeEnum, out int arrayDimension, out bool isUserDefinedType, out bool isComplex)
        {
            varName = null;
            // -1 marks "no variable chosen", since every enum value cast to int is 0 or more only
            // if the enum has no negative members.
            acfStandardDatatypeEnum = -1;
            arrayDimension = 0;
            isUserDefinedType = false;
            isComplex = false;

            try
            {
                var sp = CCWSingleton.Instance.GetCCWBridgeManager().ServiceProvider;
                IWbVariableSelectorManager variableManager = sp.GetService(typeof(IWbVariableSelectorManager)) as IWbVariableSelectorManager;

                IAcfResource resource = GetResource();

                if (variableManager != null && resource != null)
                {
                    var varAccess = variableManager.ShowSelectionDialog(resource, null, true, AllVisibleGridTypes) as IAcfVariableAccess; //Show All
                    if (varAccess == null || varAccess.DataType == null)
                    {
                        logger_.Error("SelectVariableFromDictionary failed with null IAcfVariableAccess!");
                        return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error200;
                    }
                    IAcfVariable varSel = varAccess.Variable;

                    // Computed before the null check so that a dialog result without a variable
                    // leaves the flag false.
                    isUserDefinedType = varSel != null && IsVariableDataTypeUserDefined(varSel.DataType.Name);

                    if (varSel != null)
                    {
                        varName = GetVariableNameForDisplay(varSel);

                        acfStandardDatatypeEnum = (int)varSel.DataType.StandardDataType;
                        if (varSel.DataType.StandardDataType == AcfStandardDataType.Array)
                        {
                            var v = varSel.DataType as ZalveLia.ZalveLia5.Control.IIsa5ArrayType;
                            if (v != null)
                            {
                                acfStandardDatatypeEnum = (int)v.ElementDataType.StandardDataType;
                                arrayDimension = GetVariableArrayDimension(varSel);
                                if (arrayDimension > 0)
                                {
                                    isComplex = true;
                                }
                            }
                        }

                        IAcfVariable parentVar = varSel.Parent as IAcfVariable;
                        if (parentVar != null)
                        {
                            if (parentVar.DataType.StandardDataType == AcfStandardDataType.Array)
                            {
                                arrayDimension = GetVariableArrayDimension(parentVar);
                                if (arrayDimension > 0)
                                {
                                    isUserDefinedType = IsVariableDataTypeUserDefined(parentVar.DataType.Name);
                                }
                            }
                            else
                            {
                                isComplex = true;
                            }
                        }
                    }
                    else
                    {
                        logger_.Error("SelectVariableFromDictionary failed with null IAcfVariable!");
                        return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error200;
                    }
                }
            }
            catch (Exception e)
            {
                logger_.Error(e);
                throw;
            }
            return ZalveLia_RESULT.ZalveLia_RESULT_OK;
        }

        /// <summary>
        /// Public integer form of GetAcfStandardDataType, with the same parsing and fallback. For
        /// example, "real" returns the numeric value of REAL, and an unknown name returns 0.
        /// </summary>
        public int GetAcfStandardDataTypeEnum(string dataTypeName)
        {
            ZalveLia.Acf.Control.AcfStandardDataType value = 0; //By default returns UserDefined, to indicate this is not ACF standard data type
            try
            {
                value = (ZalveLia.Acf.Control.AcfStandardDataType)Enum.Parse(typeof(ZalveLia.Acf.Control.AcfStandardDataType), dataTypeName, true);
            }
            catch (ArgumentException e)
            {
                logger_.DebugFormat("Failed to parse {0} to AcfStandardDataType: {1}", dataTypeName, e.Message);
            }

            return (int)value;
        }

        /// <summary>
        /// Returns the numeric standard type of the resolved variable, using the element type for
        /// IIsa5ArrayType arrays. Returns 0 when the name does not resolve, when an array type has
        /// another implementation (logged), or when there is no resource (logged). Exceptions are
        /// logged and rethrown.
        /// </summary>
        public int GetVariableStandardDatatypeEnum(string name)
        {
            try
            {
                int standardDatatypeEnum = 0;
                IIsa5Resource resource = GetResource() as IIsa5Resource;
                if (resource != null)
                {
                    var v = GetAnyAcfVariable(resource, name);
                    if (v != null)
                    {
                        if (v.DataType.StandardDataType == AcfStandardDataType.Array)
                        {
                            ZalveLia.ZalveLia5.Control.IIsa5ArrayType a = v.DataType as ZalveLia.ZalveLia5.Control.IIsa5ArrayType;
                            if (a != null)
                            {
                                standardDatatypeEnum = (int)a.ElementDataType.StandardDataType;
                            }
                            else
                            {
                                logger_.Info("GetVariableDatatypeEnum cannot get IIsa5ArrayType");
                            }
                        }
                        else
                        {
                            standardDatatypeEnum = (int)v.DataType.StandardDataType;
                        }
                    }

                    return standardDatatypeEnum;
                }
            }
            catch (Exception e)
            {
                logger_.Error(e);
                throw;
            }

            logger_.Info("GetVariableDatatypeEnum cannot get IIsa5Resource");
            return 0;
        }

        /// <summary>
        /// True when GetAnyAcfVariable resolves the name in the first resource. False, with an info
        /// log, when there is no resource. Exceptions are logged and rethrown.
        /// </summary>
        public bool VariableExistsInResource(string name)
        {
            try
            {
                IIsa5Resource resource = GetResource() as IIsa5Resource;
                if (resource != null)
                {
                    var var = GetAnyAcfVariable(resource, name);
                    return ((var == null) ? false : true);
                }
            }
            catch (Exception e)
            {
                logger_.Error(e);
                throw;
            }

            logger_.Info("VariableExistsInResource cannot get IIsa5Resource");
            return false;
        }

        /// <summary>
        /// Returns its verdict through errorStr, which stays null when the name and type pass.
        /// First the type must exist in the project (case-insensitive). Then the name must not
        /// equal any data type name of the target. Finally a temporary variable is built and run
        /// through its validator against the resource. Only a missing variable provider returns
        /// Error200; validation failures return OK with a message.
        /// </summary>
        public ZalveLia_RESULT ValidateVariableCreation(string varName, string varDataType, out string errorStr)
        {
            try
            {
                errorStr = null;
                IAcfDataType acfDataType = CheckValidDataType(varDataType);
                if (acfDataType == null)
                {
                    logger_.Error("ValidateVariableCreation has invalid datatype " + varDataType);
                    errorStr = "Invalid DataType!";
                    return ZalveLia_RESULT.ZalveLia_RESULT_OK;
                }
                // The IIsa5Target from GetTarget is used directly as a data type provider; it is
                // null when there is no IIsa5Configuration.
                IAcfDataTypeCollectionProvider dataTypeProvider = GetTarget();

                // Both sides are upper-cased with the invariant culture, so "Int" clashes with a
                // type named INT.
                IAcfDataType dt = dataTypeProvider.DataTypes.FirstOrDefault((dtype) => dtype.Name.ToUpperInvariant() == varName.ToUpperInvariant());
                if (dt != null)
                {
                    logger_.Error("ValidateVariableCreation has invalid name " + varName);
                    errorStr = "Variable name cannot be a DataType!";
                    return ZalveLia_RESULT.ZalveLia_RESULT_OK;
                }

                IAcfVariableCollectionProvider varProvider = GetResource() as IAcfVariableCollectionProvider;
                if (varProvider != null)
                {
                    // The variable is created only to be validated and is never added to
                    // Variables.
                    IAcfVariable v = varProvider.CreateVariable();
                    v.DataType = acfDataType;
                    v.Name = varName;

                    ICollection<IAcfValidationResult> rtn = v.Validator.Validate(v, GetResource());

                    if (rtn.Count > 0)
                    {
                        string errMsg = string.Empty;
                        // Messages are joined back to back with no separator: "A." and "B." give
                        // "A.B.".
                        foreach (IAcfValidationResult validResult in rtn)
                        {
                            errMsg += validResult.Message;
                        }

                        errorStr = errMsg;
                        return ZalveLia_RESULT.ZalveLia_RESULT_OK;
                    }
                }
                else
                {
                    logger_.Error("ValidateVariableCreation has no variable resource!");
                    errorStr = "No variable resource!";
                    return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error200;
                }
            }
            catch (Exception e)
            {
                logger_.Error(e);
                throw;
            }

            return ZalveLia_RESULT.ZalveLia_RESULT_OK;
        }

        /// <summary>
        /// Finds a project data type whose name equals varDataType when both are upper-cased with
        /// the invariant culture, so "dint" finds DINT. Returns null when none matches.
        /// </summary>
        public IAcfDataType CheckValidDataType(string varDataType)
        {
            IAcfDataTypeCollectionProvider dataTypeProvider = GetCamProject() as IAcfDataTypeCollectionProvider;
            IAcfDataType dt = dataTypeProvider.DataTypes.FirstOrDefault((dtype) => dtype.Name.ToUpperInvariant() == varDataType.ToUpperInvariant());
            return dt;
        }

        /// <summary>
        /// Sets the code optimization flag on the first IIsa5Resource, or logs an error when there
        /// is none; the using block disposes the provider.
        /// </summary>
        public void SetCodeOptimizationEnabled(bool optimize)
        {
            using (Microsoft.VisualStudio.Shell.ServiceProvider sp = GetServiceProvider())
            {
                IIsa5Resource res = GetResources(sp).FirstOrDefault() as IIsa5Resource;
                if (res != null)
                {
                    res.CodeOptimizationEnabled = optimize;
                }
                else
                {
                    logger_.Error("Failed to get IIsa5Resource in SetCodeOptimizationEnabled");
                }
            }
        }

        /// <summary>
        /// Sets the optimized TIC code support flag on the first IIsa5Resource, or logs an error
        /// when there is none; the using block disposes the provider.
        /// </summary>
        public void SetTargetSupportsOptimizedTicCode(bool optimize)
        {
            using (Microsoft.VisualStudio.Shell.ServiceProvider sp = GetServiceProvider())
            {
                IIsa5Resource res = GetResources(sp).FirstOrDefault() as IIsa5Resource;
                if (res != null)
                {
                    res.TargetSupportsOptimizedTicCode = optimize;
                }
                else
                {
                    logger_.Error("Failed to get IIsa5Resource in SetCodeOptimizationEnabled");
                }
            }
        }


        /// <summary>
        /// Initializes the data value manager with the first IIsa5Resource and runs an upload or a
        /// download. Returns Error100 without a resource, Error200 when the manager is missing or
        /// the operation returns false, and OK otherwise.
        /// </summary>
        public ZalveLia_RESULT ExecuteLogicalValueUploadDownload(bool isUpload)
        {
            ZalveLia.ZalveLia5.Control.Iec61131.IIsa5Resource res = GetResource() as ZalveLia.ZalveLia5.Control.Iec61131.IIsa5Resource;
            bool rc = false;

            if (res != null)
            {
                DataValueManager valueMgr = GetServiceProvider().GetService(typeof(SDataValueManager)) as DataValueManager;
                if (valueMgr != null)
                {
                    // Initialize is called on every run, so the manager always works on the
                    // resource current at the time of the call.
                    valueMgr.Initialize(res);
                    if (isUpload)
                        rc = valueMgr.ExecuteDataUpload();
                    else
                        rc = valueMgr.ExecuteDataDownload();
                }
            }
            else
            {
                return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error100;
            }

            if (!rc)
            {
                return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error200;
            }
            else
            {
                return ZalveLia_RESULT.ZalveLia_RESULT_OK;
            }
        }


        /// <summary>
        /// Takes a snapshot of every variable access held by the logical value manager, as full
        /// name plus logical value, in a List&lt;LogicalValueAccess&gt; returned as object.
        /// RestoreLogicalValue expects exactly that list type back. Returns null when the manager
        /// is unavailable.
        /// </summary>
        public object SaveLogicalValue()
        {
            LogicalValueManager lvm = GetServiceProvider().GetService(typeof(SLogicalValues)) as LogicalValueManager;

            if (lvm == null)
            {
                return null;
            }
            string scope = GetResource().FullName;
            List<LogicalValueAccess> rt = new List<LogicalValueAccess>();
            LogicalValueAccess lv;

            foreach (var val in lvm.GetAllVariableAccess())
            {
                lv = new LogicalValueAccess();
                lv.FullName = val.Variable.FullName;
                lv.LogicalValue = val.LogicalValue;
                rt.Add(lv);
            }

            return rt;
        }

        /// <summary>
        /// Writes each saved value back by full name. When the scopes differ, every occurrence of
        /// oldscope in the name is first replaced with newscope, so "Old.Res.V" with "Old" and
        /// "New" becomes "New.Res.V", and "Old.Old1" becomes "New.New1". The third argument of
        /// SetLogicalValue is true for every entry. Returns false only when the input or the
        /// manager is missing.
        /// </summary>
        public bool RestoreLogicalValue(object logicalValueInfo, string oldscope, string newscope)
        {
            LogicalValueManager lvm = GetServiceProvider().GetService(typeof(SLogicalValues)) as LogicalValueManager;

            if (logicalValueInfo == null || lvm == null)
            {
                return false;
            }
            List<LogicalValueAccess> infoVal = logicalValueInfo as List<LogicalValueAccess>;
            string lvFullNAme;

            foreach (var val in infoVal)
            {
                lvFullNAme = val.FullName;
                if (oldscope != newscope)
                    lvFullNAme = val.FullName.Replace(oldscope, newscope);

                lvm.SetLogicalValue(lvFullNAme, val.LogicalValue, true);
            }
            return true;
        }


        /// <summary>
        /// Gets a local feature matrix for LocalModuleGuid from the global matrix, then sets the
        /// permission of the package's upload/download feature to Enabled or Disabled. The
        /// permission is reached through two nested New calls on the local matrix. Missing matrices
        /// are skipped silently; exceptions are logged and rethrown.
        /// </summary>
        public void EnableDataValueUploadDownload(bool enabled)
        {
            try
            {
                DTE2 dte = Package.GetGlobalService(typeof(SDTE)) as DTE2;
                // Builds its own provider from the global DTE rather than through
                // GetServiceProvider; it is not disposed here.
                Microsoft.VisualStudio.Shell.ServiceProvider sp = new Microsoft.VisualStudio.Shell.ServiceProvider((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)dte);

                IAcfFeatureMatrix matrix = sp.GetService(typeof(SAcfFeatureMatrix)) as IAcfFeatureMatrix;
                if (matrix != null)
                {
                    IAcfGlobalFeatureMatrix global = matrix.GetGlobalFeatureMatrix();
                    if (global != null)
                    {
                        IAcfLocalFeatureMatrix local = global.GetLocalFeatureMatrix(global.New(LocalModuleGuid));

                        if (local != null)
                        {
                            Guid vsxPkgGuid = CCWFeatureDefinition.GuidCCWVsxPkg; //our package service GUID
                            IAcfFeaturePermission fp = local.New(local.New(vsxPkgGuid, "Support for Data Value Upload/Download"));
                            fp.FeaturePermissionAccess = enabled ? AcfFeaturePermissionAccess.Enabled : AcfFeaturePermissionAccess.Disabled;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger_.Error(e);
                throw;
            }

        }

        /// <summary>
        /// Creates the helper bound to Instance on first access and returns the cached one after
        /// that.
        /// </summary>
        public IMotionZalveLiaUtil MotionUtils
        {
            get
            {
                if (m_MotionUtils == null)
                {
                    m_MotionUtils = new MotionZalveLiaUtils(SELDALOR.CCWShellUtilities.CCWShellUtilities.Instance);
                }
                return m_MotionUtils;
            }
        }

        /// <summary>
        /// Unlike MotionUtils, returns a new helper on every access.
        /// </summary>
        public ISymbolTableUtils SymbolTableUtils
        {
            get
            {
                return new SymbolTableUtils(this);
            }
        }

        /// <summary>
        /// Shows the LCD display window with its help keyword; the two flags decide which columns
        /// get hidden.
        /// </summary>
        public void ShowLCDDisplayToolWindow(bool bShowCommunicationAccessColumn, bool bShowLCDColumn)
        {
            var toolWindowType = ToolWindowKind.LCDDisplay;
            var helpId = LCDVariablesHelpTopic;
            ShowVariableWindow(toolWindowType, helpId, bShowCommunicationAccessColumn, bShowLCDColumn);
        }

        /// <summary>
        /// Shows the communication access window with its help keyword; the two flags decide which
        /// columns get hidden.
        /// </summary>
        public void ShowCommunicationAccessWindow(bool bShowCommunicationAccessColumn, bool bShowLCDColumn)
        {
            var toolWindowType = ToolWindowKind.CommunicationAccess;
            var helpId = CommunicationAccessHelpTopic;
            ShowVariableWindow(toolWindowType, helpId, bShowCommunicationAccessColumn, bShowLCDColumn);
        }

        /// <summary>
        /// Sets the help keyword before showing the window, then hides the columns whose flag is
        /// false. Passing true does nothing, so a column hidden earlier is not made visible again
        /// here. A missing service is ignored.
        /// </summary>
        private void ShowVariableWindow(ToolWindowKind windowType, string helpTopic, bool bShowCommunicationAccessColumn, bool bShowLCDColumn)
        {
            var lcdSvc = Package.GetGlobalService(typeof(ZalveLia.ZalveLia5.Workbench.LCDDisplay.Aam.IWbLCDDisplayToolWindowService)) as ZalveLia.ZalveLia5.Workbench.LCDDisplay.Aam.IWbLCDDisplayToolWindowService;
            if (lcdSvc != null)
            {
                lcdSvc.SetF1Keyword(windowType, helpTopic);
                lcdSvc.ShowToolWindow(windowType);
                if (!bShowCommunicationAccessColumn)
                    lcdSvc.SetToolWindowColumnVisibility(windowType, false, CommAccessColumnName);
                if (!bShowLCDColumn)
                    lcdSvc.SetToolWindowColumnVisibility(windowType, false, LCDVariableColumnName);
            }
        }

        /// <summary>
        /// Retrieve the Engine version embedded into this assembly
        /// </summary>
        /// <returns>Engine version string (4 digits)</returns>
        public Version GetCAMEngineVersion()
        {
            // Reads the first CAMEngineVersionAttribute declared on the assembly that contains
            // this code, not inherited ones. Returns null when there is none.
            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(CAMEngineVersionAttribute), false);
            if ((attributes != null) && (attributes.Length >= 1))
            {
                CAMEngineVersionAttribute assemblyCompileTimeInfo = attributes[0] as CAMEngineVersionAttribute;
                return assemblyCompileTimeInfo.EngineVersion;
            }
            return null;
        }

        /// <summary>
        /// Get the CAM format version of the specific project
        /// </summary>
        /// <param name="projectPath">Cam project path</param>
        /// <returns>4 digit version number. If project is not existed or there is not CAM related format(e.g. PVS), null returns.</returns>
        public Version GetCAMProjectVersion(string projectPath)
        {
            if ((string.IsNullOrEmpty(projectPath)) || (!File.Exists(projectPath)))
            {
                return null;
            }
            else
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Ignore;
                settings.XmlResolver = null;

                XDocument xdoc;
                using (XmlReader reader = XmlReader.Create(projectPath, settings))
                {
                    xdoc = XDocument.Load(reader);
                }
                // Descendants needs a namespace-qualified name; using the root's namespace matches
                // elements in the document's default namespace.
                XNamespace ns = xdoc.Root.Name.Namespace;

                var element = xdoc.Descendants(ns + "CAMProjectVersion").FirstOrDefault();
                if ((element != null) && (!string.IsNullOrEmpty(element.Value)))
                {
                    return new Version(element.Value);
                }
            }
            return null;
        }

        /// <summary>
        /// True only when the name resolves to a variable whose direct parent is a resource and
        /// whose Kind is Global. Any exception is logged at info level and gives false instead of
        /// being rethrown.
        /// </summary>
        public bool IsVariableGlobal(string VariableName)
        {
            try
            {
                IIsa5Resource resource = GetResource() as IIsa5Resource;
                if (resource != null)
                {
                    IAcfVariable var = GetAnyAcfVariable(resource, VariableName);
                    if (var != null && var.Parent != null && var.Parent is ZalveLia.Acf.Control.IAcfResource)
                        return var.Kind == ZalveLia.Acf.Control.AcfVariableKind.Global;
                }

                return false;
            }
            catch(Exception e)
            {
                logger_.Info(e.Message);
                return false;
            }
        }

        /// <summary>
        /// For an array variable, appends the name of its type's first field to the given name, so
        /// "Arr" with a first field "[0]" gives "Arr[0]". Scalars return the name unchanged.
        /// Unresolved names, a missing resource or any exception give an empty string.
        /// </summary>
        public string GenerateVariableName(string VariableName)
        {
            string acfVarName = string.Empty;
            
            try
            {
                IIsa5Resource resource = GetResource() as IIsa5Resource;
                if (resource != null)
                {
                    var var = GetAnyAcfVariable(resource, VariableName);

                    if (var != null)
                    {
                        if (var.DataType.StandardDataType == ZalveLia.Acf.Control.AcfStandardDataType.Array)
                        {
                            IAcfCollection<ZalveLia.Acf.Control.IAcfField> Vfield = (var.DataType as ZalveLia.Acf.Control.IAcfFieldCollectionProvider).Fields;
                            ZalveLia.Acf.Control.IAcfField field = Vfield.First();
                            acfVarName = VariableName + field.Name;
                        }
                        else
                        {
                            acfVarName = VariableName;
                        }
                    }
                }

            }
            catch (Exception e)
            {
               logger_.Error(e);
            }

            return acfVarName;
        }

        /// <summary>
        /// Resolves the name and fills the outs through the private overload. Returns OK even when
        /// there is no resource or the name does not resolve, leaving the default outs; Error200
        /// only when an exception is caught. The display name produced by the private overload goes
        /// into the local varName and is not returned.
        /// </summary>
        public ZalveLia_RESULT GetVariableDetails(string varName, out string acfVarType, out ushort totalSize, out bool isBasicType, out int dimension)
        {
            acfVarType = string.Empty;
            totalSize = 0; 
            isBasicType = false;
            dimension = 0;

            try
            {
                ZalveLia.ZalveLia5.Control.Iec61131.IIsa5Resource resource = GetResource() as ZalveLia.ZalveLia5.Control.Iec61131.IIsa5Resource;
                if (resource != null)
                {
                    var var = GetAnyAcfVariable(resource, varName);                    
                    if (var != null)
                    {                        
                        GetVariableDetails(var, out varName, out acfVarType, out totalSize, out isBasicType, out dimension);
                    }
                    return ZalveLia_RESULT.ZalveLia_RESULT_OK;
                }
            }
            catch (Exception e)
            {
                logger_.Error(e);
                return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error200;
            }
            
            logger_.Info("GetVariableDetails cannot get IIsa5Resource");
            return ZalveLia_RESULT.ZalveLia_RESULT_OK;
        }

        /// <summary>
        /// Returns the element count of each dimension as Upper - Lower + 1, so bounds 1..10 and
        /// 0..3 give [10, 4]. A non-array variable gives an empty list with OK. A missing resource,
        /// an unresolved name, a missing-reference variable, or an array type of another
        /// implementation gives Error200.
        /// </summary>
        public ZalveLia_RESULT GetArrayLimitPerDimension(string varName, out List<long> totalLimit)
        {
            IAcfVariable var = null;
            totalLimit = new List<long>();

            try
            {
                IIsa5Resource resource = GetResource() as IIsa5Resource;
                if (resource != null)
                {
                    var = GetAnyAcfVariable(resource, varName);

                    if (var != null && var.Status != AcfElementStatus.MissingReferenceError)
                    {
                        if (var.DataType.StandardDataType == ZalveLia.Acf.Control.AcfStandardDataType.Array)
                        {
                            ZalveLia.ZalveLia5.Control.IIsa5ArrayType a = var.DataType as ZalveLia.ZalveLia5.Control.IIsa5ArrayType;
                            if (a != null)
                            {
                                int dimensionCount = a.ArrayDimensions.Count();

                                for (int i = 0; i < dimensionCount; i++)
                                {
                                    // Both bounds are inclusive, hence the +1; bounds 0..0 give a
                                    // count of 1.
                                    totalLimit.Add(a.ArrayDimensions[i].Upper - a.ArrayDimensions[i].Lower + 1);
                                }
                            }
                            else
                            {
                                logger_.Info("Failed to conert IAcfVariable to ZalveLia.ZalveLia5.Control.IIsa5ArrayType");
                                return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error200;
                            }
                        }
                    }
                    else
                    {
                        logger_.Info("GetVariableElementArrayDimension cannot get IAcfVariable");
                        return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error200;
                    }
                }
                else
                {
                    logger_.Info("GetVariableElementArrayDimension cannot get IIsa5Resource");
                    return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error200;
                }
            }
            catch (Exception e)
            {
                logger_.Error(e);
                throw;
            }

            return ZalveLia_RESULT.ZalveLia_RESULT_OK;
        }

        /// <summary>
        /// Shows the selector limited to the global variable grid and reports the chosen variable
        /// through the private GetVariableDetails. A result without a variable leaves the default
        /// outs, logs at info level and still returns OK.
        /// </summary>
        public ZalveLia_RESULT SelectVariableFromDictionary(out string varName, out string acfVarType, out ushort totalSize, out bool isBasicType, out int dimension)
        {
            varName = null;
            acfVarType = string.Empty;
            totalSize = 0;
            isBasicType = false;
            dimension = 0;

            try
            {
                var sp = CCWSingleton.Instance.GetCCWBridgeManager().ServiceProvider;
                IWbVariableSelectorManager variableManager = sp.GetService(typeof(IWbVariableSelectorManager)) as IWbVariableSelectorManager;

                IAcfResource resource = GetResource();

                if (variableManager != null && resource != null)
                {
                    var varAccess = variableManager.ShowSelectionDialog(resource, null, true, WbVisibleGridType.GlobalVariableDisplay) as IAcfVariableAccess;
                    if (varAccess == null || varAccess.DataType == null)
                    {
                        logger_.Error("SelectVariableFromDictionary failed with null IAcfVariableAccess!");
                        return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error200;
                    }

                    IAcfVariable var = varAccess.Variable;

                    GetVariableDetails(var, out varName, out acfVarType, out totalSize, out isBasicType, out dimension);
                }
                else
                {
                    logger_.Info("SelectVariableFromDictionary cannot get IIsa5Resource or IWbVariableSelectorManager");
                    return ZalveLia_RESULT.ZalveLia_RESULT_Status_Error200;
                }
            }
            catch (Exception e)
            {
                logger_.Error(e);
                throw;
            }

            return ZalveLia_RESULT.ZalveLia_RESULT_OK;
        }

        /// <summary>
        /// Fills the display name, type name, basic-type flag, dimension count and byte size of a
        /// variable. For IIsa5ArrayType arrays with fields, the reported type is the array type's
        /// own standard type when the type has a non-empty name, otherwise the element's. Scalars
        /// report their own type and get their dimension from GetVariableDimension. totalSize is
        /// GetDataTypeSize cast to ushort, so a size of -1 becomes 65535.
        /// </summary>
        void GetVariableDetails(IAcfVariable var, out string varName, out string acfVarType, out ushort totalSize, out bool isBasicType, out int dimension)
        {
            varName = null;
            acfVarType = string.Empty;
            totalSize = 0;
            isBasicType = false;
            dimension = 0;

            if (var != null)
            {
                varName = GetVariableNameForDisplay(var);

                if (var.DataType.StandardDataType == ZalveLia.Acf.Control.AcfStandardDataType.Array)
                {
                    ZalveLia.ZalveLia5.Control.IIsa5ArrayType arrayDataType = var.DataType as ZalveLia.ZalveLia5.Control.IIsa5ArrayType;
                    if (arrayDataType != null)
                    {
                        if (arrayDataType.Fields != null)
                        {
                            if (var.DataType != null && !(var.DataType.Name.Equals(string.Empty)))
                            {
                                isBasicType = IsBasicDataType(var.DataType.StandardDataType);
                                acfVarType = var.DataType.StandardDataType.ToString();
                            }
                            else
                            {
                                isBasicType = IsBasicDataType(arrayDataType.ElementDataType.StandardDataType);
                                acfVarType = arrayDataType.ElementDataType.StandardDataType.ToString();
                            }
                            dimension = GetVariableArrayDimension(var);
                        }
                    }
                }
                else
                {
                    isBasicType = IsBasicDataType(var.DataType.StandardDataType);
                    acfVarType = var.DataType.StandardDataType.ToString();

                    // Looks the variable up again by its display form, for example "x@Pou",
                    // through GetAnyAcfVariable; the returned status is ignored.
                    GetVariableDimension(varName, out dimension);
                }

                totalSize = (ushort)GetDataTypeSize(var.DataType);
            }
            else
            {
                logger_.Info("SelectVariableFromDictionary IAcfVariable is null");
            }
        }

        /// <summary>
        /// Counts the listed fixed-size elementary types as basic; String, Array, user-defined and
        /// every other value give false. The list covers exactly the types that
        /// GetBasicDataTypeSize assigns a size.
        /// </summary>
        public bool IsBasicDataType(ZalveLia.Acf.Control.AcfStandardDataType dataType)
        {
            switch (dataType)
            {
                case ZalveLia.Acf.Control.AcfStandardDataType.BOOL:
                case ZalveLia.Acf.Control.AcfStandardDataType.BYTE:
                case ZalveLia.Acf.Control.AcfStandardDataType.WORD:
                case ZalveLia.Acf.Control.AcfStandardDataType.DWORD:
                case ZalveLia.Acf.Control.AcfStandardDataType.LWORD:

                case ZalveLia.Acf.Control.AcfStandardDataType.SINT:
                case ZalveLia.Acf.Control.AcfStandardDataType.USINT:

                case ZalveLia.Acf.Control.AcfStandardDataType.INT:
                case ZalveLia.Acf.Control.AcfStandardDataType.UINT:

                case ZalveLia.Acf.Control.AcfStandardDataType.DINT:
                case ZalveLia.Acf.Control.AcfStandardDataType.TIME:
                case ZalveLia.Acf.Control.AcfStandardDataType.DATE:
                case ZalveLia.Acf.Control.AcfStandardDataType.UDINT:
                case ZalveLia.Acf.Control.AcfStandardDataType.REAL:

                case ZalveLia.Acf.Control.AcfStandardDataType.LINT:
                case ZalveLia.Acf.Control.AcfStandardDataType.ULINT:
                case ZalveLia.Acf.Control.AcfStandardDataType.LREAL:

                    return true;

                default:
                    return false;

            }
        }

        /// <summary>
        /// String uses the type's MemoryLength. An IIsa5ArrayType array with fields is element size
        /// times field count, so 10 INT fields give 2 x 10 = 20. Other arrays give -1, and
        /// everything else goes to GetBasicDataTypeSize. An element without a size makes the
        /// product negative, for example -1 x 10 = -10.
        /// </summary>
        public int GetDataTypeSize(ZalveLia.Acf.Control.IAcfDataType dataType)
        {
            switch (dataType.StandardDataType)
            {
                case ZalveLia.Acf.Control.AcfStandardDataType.String:
                    return dataType.MemoryLength;
                
                case ZalveLia.Acf.Control.AcfStandardDataType.Array:

                    ZalveLia.ZalveLia5.Control.IIsa5ArrayType arrayDataType = dataType as ZalveLia.ZalveLia5.Control.IIsa5ArrayType;
                    if (arrayDataType != null)
                    {
                        if (arrayDataType.Fields != null)
                        {                          
                            return GetDataTypeSize(arrayDataType.ElementDataType) * arrayDataType.Fields.Count;
                        }
                    }
                    return -1;
                
                default:
                    return GetBasicDataTypeSize(dataType.StandardDataType);
                    
            }
        }

        /// <summary>
        /// Byte size for each listed standard type: 1, 2, 4 or 8; any type not listed gives -1.
        /// </summary>
        public int GetBasicDataTypeSize(ZalveLia.Acf.Control.AcfStandardDataType dataType)
        {
            switch (dataType)
            {
                case ZalveLia.Acf.Control.AcfStandardDataType.BOOL:
                case ZalveLia.Acf.Control.AcfStandardDataType.BYTE:

                case ZalveLia.Acf.Control.AcfStandardDataType.SINT:
                case ZalveLia.Acf.Control.AcfStandardDataType.USINT:

                    return 1;

                case ZalveLia.Acf.Control.AcfStandardDataType.WORD:
                case ZalveLia.Acf.Control.AcfStandardDataType.INT:
                case ZalveLia.Acf.Control.AcfStandardDataType.UINT:

                    return 2;

                case ZalveLia.Acf.Control.AcfStandardDataType.DWORD:
                case ZalveLia.Acf.Control.AcfStandardDataType.DINT:
                case ZalveLia.Acf.Control.AcfStandardDataType.TIME:
                case ZalveLia.Acf.Control.AcfStandardDataType.DATE:
                case ZalveLia.Acf.Control.AcfStandardDataType.UDINT:
                case ZalveLia.Acf.Control.AcfStandardDataType.REAL:

                    return 4;

                case ZalveLia.Acf.Control.AcfStandardDataType.LWORD:
                case ZalveLia.Acf.Control.AcfStandardDataType.LINT:
                case ZalveLia.Acf.Control.AcfStandardDataType.ULINT:
                case ZalveLia.Acf.Control.AcfStandardDataType.LREAL:

                    return 8;

                default:
                    return -1;
            }
        }

        /// <summary>
        /// Registers the object with the event listener singleton. False for a null owner or a
        /// missing listener; otherwise the listener's own result is returned.
        /// </summary>
        public bool RegisterToEventListener(INotifyPropertyChanged owner)
        {
            if (owner == null)
                return false;

            IEventListener eventListener = SELDALOR.EventListener.EventListener.Instance;

            if (eventListener == null)
                return false;

            return eventListener.Register(owner);
        }

        /// <summary>
        /// Mirrors RegisterToEventListener: false for a null owner or missing listener, otherwise
        /// the listener's Unregister result.
        /// </summary>
        public bool UnregisterFromEventListener(INotifyPropertyChanged owner)
        {
            if (owner == null)
                return false;

            IEventListener eventListener = SELDALOR.EventListener.EventListener.Instance;

            if (eventListener == null)
                return false;

            return eventListener.Unregister(owner);
        }
        /// <summary>
        /// Looks up an existing tool window frame by GUID, with the same find flag as
        /// BringUpMicro800ToolWindow. Any HRESULT other than S_OK (0) gives null, including success
        /// codes such as S_FALSE.
        /// </summary>
        public Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame GetToolWindow(System.Guid toolWindowGuid)
        {
            IVsUIShell vsShell = Package.GetGlobalService(typeof(SVsUIShell)) as IVsUIShell;

            if (vsShell == null) return null;

            IVsWindowFrame windowFrame = null;
            int hr = vsShell.FindToolWindow(0x00800000u, ref toolWindowGuid, out windowFrame);

            if (hr != 0) return null;

            return windowFrame;
        }

        #region Find Solution and its node item (EX, POU or Dictionary node)

        /// <summary>
        /// Walks the hierarchy depth-first, records the dotted path of the first qualifying node in
        /// listOfSolutionItem, then unwinds. When an item hosts a nested hierarchy, the walk enters
        /// it in the item's place, keeping the same level and parent name. Otherwise the item's
        /// name plus a backslash is added to parentName before its children are visited. The
        /// backslash count therefore equals the number of named ancestors. Nodes are tested only at
        /// two or more, so "Solution\Project\" qualifies but "Solution\" does not.
        /// </summary>
        void EnumHierarchyItems(IVsHierarchy hierarchy, uint itemid, int recursionLevel, bool hierIsSolution, bool visibleNodesOnly, List<string> listOfSolutionItem, string parentName, eType pouOrDictionary)
        {

            int hr;
            IntPtr nestedHierarchyObj;
            uint nestedItemId;
            Guid hierGuid = typeof(IVsHierarchy).GUID;
            // Asks whether this item hosts a nested hierarchy, such as a project node under the
            // solution.
            hr = hierarchy.GetNestedHierarchy(itemid, ref hierGuid, out nestedHierarchyObj, out nestedItemId);

            if ((hr == VSConstants.S_OK) && (IntPtr.Zero != nestedHierarchyObj))
            {
                IVsHierarchy nestedHierarchy = Marshal.GetObjectForIUnknown(nestedHierarchyObj) as IVsHierarchy;
                // GetNestedHierarchy returns a COM pointer that the caller must release. The
                // runtime wrapper from GetObjectForIUnknown holds its own reference, so the raw
                // pointer is released immediately.
                Marshal.Release(nestedHierarchyObj);
                if (nestedHierarchy != null)
                {
                    EnumHierarchyItems(nestedHierarchy, nestedItemId, recursionLevel, false, visibleNodesOnly, listOfSolutionItem, parentName, pouOrDictionary);
                }
            }
            else
            {
                object otemp;

                // The item's name is read before the test but added to parentName only afterwards,
                // so each node is judged by the names of its ancestors.
                hr = hierarchy.GetProperty(itemid, (int)__VSHPROPID.VSHPROPID_Name, out otemp);

                int nbackSlash = 0;
                foreach (char element in parentName)
                {
                    if (element == '\\')
                        nbackSlash++;
                }

                if (nbackSlash >= 2)
                {
                    object oVal = null;
                    // Property 32769 is expected to hold the tree node. Any other value fails the
                    // cast, and the node is then only walked, not tested.
                    hierarchy.GetProperty(itemid, 32769, out oVal);
                    IAcfTreeNode treeNode = oVal as IAcfTreeNode;

                    bool isCorrectNodeTypeToOpen = false;
                    if (treeNode != null)
                    {
                        // A node qualifies when a program is requested and it is a program node,
                        // or when a dictionary is requested and its node type GUID equals GUID_Dictionary.
                        isCorrectNodeTypeToOpen = (pouOrDictionary == eType.Dictionary && treeNode.NodeType.Guid.Equals(GUID_Dictionary)) ||
                            (pouOrDictionary == eType.Pou && treeNode.NodeType is NodeTypeProgram);

                        if (isCorrectNodeTypeToOpen)
                        {
                            // The tree path uses backslashes; replacing them with dots gives the
                            // moniker form that OpenEditorPaneDocument receives, for example
                            // "A\B\Main" becomes "A.B.Main".
                            listOfSolutionItem.Add((treeNode.Path.Replace(@"\", @".")));
                            return;
                        }
                    }
                }

                recursionLevel++;
                parentName += (string)otemp;
                parentName += '\\';

                // Visible-order properties are used when visibleNodesOnly is set or for the
                // solution's direct children; otherwise all children are walked. OpenSolutionItem
                // passes true. A failing HRESULT throws through ThrowOnFailure.
                hr = hierarchy.GetProperty(itemid, visibleNodesOnly || (hierIsSolution && recursionLevel == 1) ? (int)__VSHPROPID.VSHPROPID_FirstVisibleChild : (int)__VSHPROPID.VSHPROPID_FirstChild, out otemp);
                ErrorHandler.ThrowOnFailure(hr);

                if (hr == VSConstants.S_OK)
                {
                    uint childId = GetItemId(otemp);
                    while (childId != VSConstants.VSITEMID_NIL)
                    {
                        EnumHierarchyItems(hierarchy, childId, recursionLevel, false, visibleNodesOnly, listOfSolutionItem, parentName, pouOrDictionary);
                        // Stops scanning siblings as soon as a match has been recorded anywhere
                        // deeper in the walk.
                        if (listOfSolutionItem.Count > 0)
                            return;

                        // A failing next-sibling lookup throws through ThrowOnFailure; a non-S_OK
                        // success code just ends the loop.
                        hr = hierarchy.GetProperty(childId, visibleNodesOnly || (hierIsSolution && recursionLevel == 1) ? (int)__VSHPROPID.VSHPROPID_NextVisibleSibling : (int)__VSHPROPID.VSHPROPID_NextSibling, out otemp);
                        if (hr == VSConstants.S_OK)
                        {
                            childId = GetItemId(otemp);
                        }
                        else
                        {
                            ErrorHandler.ThrowOnFailure(hr);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts the boxed item ID returned by GetProperty to uint from any of several integer
        /// types. An int -1 becomes 0xFFFFFFFF, which equals VSITEMID_NIL and ends the sibling
        /// loop. Null or any other type also gives VSITEMID_NIL.
        /// </summary>
        uint GetItemId(object pvar)
        {
            if (pvar == null) return VSConstants.VSITEMID_NIL;
            if (pvar is int) return (uint)(int)pvar;
            if (pvar is uint) return (uint)pvar;
            if (pvar is short) return (uint)(short)pvar;
            if (pvar is ushort) return (ushort)pvar;
            if (pvar is long) return (uint)(long)pvar;
            return VSConstants.VSITEMID_NIL;
        }
        /// <summary>
        /// Opens a document moniker in its primary view. If the running document table already
        /// holds it, OpenDocumentViaProject is used only to get its frame. Otherwise a project must
        /// own the moniker; the document is opened through the project and the table is searched
        /// again. The frame is shown only when both a document pointer and a frame exist. The
        /// pointer from the table lookup is released in the finally block.
        /// </summary>
        public void OpenEditorPaneDocument(string uri)
        {
            IVsUIShellOpenDocument ishelloppenDoc = Package.GetGlobalService(typeof(SVsUIShellOpenDocument)) as IVsUIShellOpenDocument;
            IAcfSolution acfSolution = Package.GetGlobalService(typeof(IAcfSolution)) as IAcfSolution;

            if (uri != null && acfSolution != null && ishelloppenDoc != null)
            {
                IntPtr docData = IntPtr.Zero;

                // Step 1 browse the RDT to see if the window is already opened.
                docData = ZalveLia.Acf.VsxBase.Utility.Utilities.BrowseVsRdtForDocument(uri);

                try
                {
                    IVsWindowFrame vsWindowFrame = null;
                    Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider;
                    IVsUIHierarchy uiHierarchy;
                    uint itemID;

                    Guid logicalViewDefaultEditor = VSConstants.LOGVIEWID_Primary;

                    if (docData == IntPtr.Zero)
                    {
                        // Step 2 if window not opened we have to open the file.
                        int found;
                        // A failing membership query is logged and ends the method; only found ==
                        // 1 is then treated as owned by a project.
                        if (ErrorHandler.Failed(ishelloppenDoc.IsDocumentInAProject(uri, out uiHierarchy, out itemID, out serviceProvider, out found)))
                        {
                            logger_.Error("IsDocumentInAProject fails, page:" + uri);
                            return;
                        }

                        if (found == 1)
                        {
                            if (ErrorHandler.Failed(ishelloppenDoc.OpenDocumentViaProject(uri, ref logicalViewDefaultEditor, out serviceProvider, out uiHierarchy, out itemID, out vsWindowFrame)))
                            {
                                return;
                            }

                            // Searched again after opening, so docData is non-zero for the show
                            // step below and is released in the finally block.
                            docData = ZalveLia.Acf.VsxBase.Utility.Utilities.BrowseVsRdtForDocument(uri);
                        }
                        else
                        {
                            logger_.Error("Cannot Goto page:\"" + uri + "\", this page is not in current project.");
                        }
                    }
                    else
                    {
                        // The document is already open, so this call serves only to fetch its
                        // frame.
                        ishelloppenDoc.OpenDocumentViaProject(uri, ref logicalViewDefaultEditor, out serviceProvider, out uiHierarchy, out itemID, out vsWindowFrame);
                    }

                    // Step 3 really open the file if opening and lock are successful.
                    if (docData != IntPtr.Zero && vsWindowFrame != null)
                    {
                        vsWindowFrame.Show();
                    }
                }
                finally
                {
                    if (docData != System.IntPtr.Zero)
                    {
                        Marshal.Release(docData);
                    }
                }
            }
        }
        #endregion
    }
}
