/*
 * Imports configuration from a file into a DSI module or its whole node. ImportData checks that
 * the target is on a DSI node, collects the formats able to import into it, builds the open-file
 * filter and calls BrowseForFile, which reads the chosen file into a node and checks
 * compatibility. A selection window then offers importing the current module or the entire node,
 * and it reuses BrowseForFile as its change callback. Fields set by ImportData and BrowseForFile
 * carry the target, formats, file and imported node to ImportCurrentModule and ImportEntireNode,
 * so ImportData must run first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.BasicObjectsConnection;
using BRIROTO.DataModel.StandardIdentifiations;
using BRIROTO.DataModel.Storage;
using BRIROTO.DataModel.UseFile;
using BRIROTO.GUI.Correlation.MelvizaCorrelation;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.DSI.MultiDrive_Modbus;
using ElnoVan;

namespace BRIROTO.GUI.Correlation.DsiScreens
{
    public class DsiImportFile
    {
        /// <summary>
        /// The target module and its DSI node. m_importTo is replaced after a single-module import
        /// displaces the module.
        /// </summary>
        Module m_importTo;
        IDsiNode m_importToNode;

        /// <summary>
        /// The node read from the chosen file. It is set only once BrowseForFile finds it
        /// compatible, so a failed later browse keeps the earlier node.
        /// </summary>
        IDsiNode m_importFrom;
        string m_importFileName;

        /// <summary>
        /// A list of the file fileters.
        /// </summary>
        string m_openFileFilter;

        /// <summary>
        /// All the things that can be imported to it.
        /// </summary>
        List<FileImportExport> m_importData;

        /// <summary>
        /// Determines if a module can be imported, or exported from a file.
        /// </summary>
        /// <param name="toTest"></param>
        public static void CanImportExport(Module toTest, out NodeCompatibility importCompatibility, out NodeCompatibility exportCompatibility)
        {
            // Both results start as IncompatibleNode and are combined by bitwise OR with each
            // format's answer. With no formats they stay IncompatibleNode.
            importCompatibility = NodeCompatibility.IncompatibleNode;
            exportCompatibility = NodeCompatibility.IncompatibleNode;

            List<FileImportExport> ri = InitialIdCreator.GetAllInitialIdCreators<FileImportExport>();
            foreach (FileImportExport impExp in ri)
            {
                importCompatibility |= impExp.CanImportTo(toTest);
                exportCompatibility |= impExp.CanExport(toTest);
            }
        }

        public void ImportData(Module importTo, IUDCHost host)
        {
            if (importTo.IsNull())
            {
                throw new ArgumentNullException("importTo", "this method isn't set up to import a new Node.");
            }

            m_importTo = importTo;
            m_importToNode = m_importTo.Node as IDsiNode;
            if (m_importToNode.IsNull())
            {
                throw new ArgumentException("Can only import to DSI Nodes");
            }

            // The port number of the target module, shown on the current-module button.
            int importToPort = m_importToNode.GetPort(m_importTo);

            m_importData = InitialIdCreator.GetAllInitialIdCreators<FileImportExport>();
            // Sorted before filtering so that the filter entries and m_importData share one order,
            // which BrowseForFile relies on when it maps FilterIndex back to a format.
            m_importData.Sort(CompareFileImportExportByDescription);
            // Walks backwards so that RemoveAt does not shift entries that are still to be
            // checked.
            for (int i = m_importData.Count - 1; i >= 0; i--)
            {
                if (m_importData[i].CanImportTo(importTo) == NodeCompatibility.IncompatibleNode)
                {
                    m_importData.RemoveAt(i);
                    continue;
                }
            }

            StringBuilder allTypes = new StringBuilder();
            StringBuilder individualTypes = new StringBuilder();
            // Example: formats "A files" with extension ".a" and "B files" with ".b" give
            // individualTypes "A files|*.a|B files|*.b|" and allTypes "*.a;*.b;". The final filter
            // is the all-supported text, then "|*.a;*.b|", then "A files|*.a|B files|*.b".
            foreach (FileImportExport fileImportExport in m_importData)
            {
                individualTypes.Append(fileImportExport.ImportFileExtensionDescription).Append("|*").Append(fileImportExport.ImportFileExtension).Append('|');
                allTypes.Append('*').Append(fileImportExport.ImportFileExtension).Append(';');
            }
            // This is checked before the trim below, because shortening an empty builder by one
            // would throw.
            if (m_importData.Count == 0)
            {
                MessageBox.Show(Win32WindowWrapper.CurrentProcessWindow, "No file format can import this data.");
                return;
            }
            // Trims the trailing '|' and ';' separators.
            individualTypes.Length -= 1;
            allTypes.Length -= 1;

            StringBuilder sb = new StringBuilder();
            sb.Append(Properties.Resources.AllSupportedTypes);
            sb.Append('|');
            sb.Append(allTypes.ToString());
            sb.Append('|');
            sb.Append(individualTypes.ToString());
            m_openFileFilter = sb.ToString();

            // The first browse happens before the selection window opens, and a cancel or a failed
            // import ends the whole import.
            ResponseMessage<ChangePathData> commonPathData = BrowseForFile(Win32WindowWrapperWpf.CurrentProcessWindow);
            if (!commonPathData.ResultInfo.IsSuccess)
            {
                BRIROTO.GUI.Utilities.TaskManager.ShowIfError(commonPathData.ResultInfo, Win32WindowWrapper.CurrentProcessWindow);
                return;
            }

            SelectWindow window = new SelectWindow();
            // Makes the main process window the owner, so the WPF dialog stays over it.
            new System.Windows.Interop.WindowInteropHelper(window).Owner = Win32WindowWrapperWpf.CurrentProcessWindow.Handle;
            SelectWindowData swData = new SelectWindowData()
            {
                AppHost = host,
                Title = Properties.Resources.ImportTitle,
                ChangeButtonCallback = BrowseForFile,
                HelpTopic = "ImportConfirm",
                PathData = commonPathData.ResponseData,
                AdvancedOptions = null,
                InstructionText = Properties.Resources.ImportInstructions,
                CurrentModuleButtonData = new SelectWindowButtonData(
                    Properties.Resources.uploadport.GetImageSource(),
                    string.Format(Properties.Resources.ImportCurrent, importToPort)
                    ),
                EntireNodeButtonData = new SelectWindowButtonData(
                    Properties.Resources.upload.GetImageSource(),
                    Properties.Resources.ImportEntire
                    )
            };
            window.Initialize(swData);
            window.ShowDialog();
            // Change leads to the whole-node import and Current to the single-module import, and
            // any other outcome imports nothing. The host is passed as IUDCHost2, which is null if
            // the host does not implement it.
            if (window.SelectChoice == SelectChoice.Change)
            {
                ImportEntireNode(host as IUDCHost2);
            }
            else if (window.SelectChoice == SelectChoice.Current)
            {
                ImportCurrentModule();
            }
        }

        private static int CompareFileImportExportByDescription(FileImportExport x, FileImportExport y)
        {
            // Orders formats by description using the culture-sensitive string comparison.
            return string.Compare(x.ImportFileExtensionDescription, y.ImportFileExtensionDescription);
        }

        private ResponseMessage<ChangePathData> BrowseForFile(System.Windows.Interop.IWin32Window ownerWindow)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = m_openFileFilter;
                ofd.CheckFileExists = true;
                DialogResult dr = ofd.ShowDialog(new Win32WindowWrapper(ownerWindow.Handle));
                if (dr != DialogResult.OK)
                {
                    return new ResponseMessage<ChangePathData>(ResultInfo.GetCanceledResult());
                }
                
                m_importFileName = ofd.FileName;

                // FilterIndex counts from 1, and entry 1 is the all-supported-types filter, so
                // entry 2 maps to m_importData[0]; for example, FilterIndex 3 gives index 1.
                // Picking the combined entry gives -1, and Disambiguate is then asked to pick a
                // format for the file.
                int index = ofd.FilterIndex - 2;
                if (index < 0)
                {
                    index = ImportAsWindow.Disambiguate(m_importFileName, m_importData);
                }

                //cancel
                if (index < 0)
                {
                    return new ResponseMessage<ChangePathData>(ResultInfo.GetCanceledResult());
                }

                FileImportExport fileIem = m_importData[index];
                // Reads the whole file into a node, and a failed read is returned to the caller as
                // it is.
                ResponseMessage<INode> respMsg = fileIem.Import(m_importFileName);
                if (!respMsg.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<ChangePathData>(respMsg);
                }

                // A file that yields a node that is not a DSI node is rejected with a message
                // naming both node descriptions.
                IDsiNode importFrom = respMsg.ResponseData as IDsiNode;
                if (importFrom.IsNull())
                {
                    string myself = m_importTo.Node.Description;
                    string otherGuy = respMsg.ResponseData.Description;

                    string message = Properties.Resources.DeviceDoesNotMatch_Message1;
                    message = string.Format(message, otherGuy, myself);
                    ResultInfo retResults = new ResultInfo(new ResultInfoErrorText(Properties.Resources.DeviceDoesNotMatch_Header, message));
                    return new ResponseMessage<ChangePathData>(retResults);
                }

                // On success, ret2 carries the path and the enabled state of each import button
                // back to the selection window.
                ResponseMessage<ChangePathData> ret2 = GetImportCompatibility(importFrom);
                if (!ret2.ResultInfo.IsSuccess)
                {
                    return ret2;
                }

                m_importFrom = importFrom;

                return ret2;
            }
        }

        private void ImportCurrentModule()
        {
            // Finds the module in the imported node that corresponds to the target, asks the
            // target node for a replacement of its port with that module's ID, and carries it out.
            // Either failure is shown and stops the import.
            int ourPort = m_importToNode.GetPort(m_importTo);
            Module otherGuy = m_importFrom.GetCorrespondingModule(m_importTo);

            ResponseMessage<IDsiPortDisplaceInfo> respMsg = m_importToNode.ModuleManagement.GetModuleReplacement(ourPort, (DsiId)otherGuy.ModuleID);
            if (!respMsg.ResultInfo.IsSuccess)
            {
                TaskManager.ShowIfError(respMsg.ResultInfo, Win32WindowWrapper.CurrentProcessWindow);
                return;
            }

            ResultInfo ri = m_importToNode.ModuleManagement.DoDisplace(respMsg.ResponseData);
            if (!ri.IsSuccess)
            {
                TaskManager.ShowIfError(ri, Win32WindowWrapper.CurrentProcessWindow);
                return;
            }

            // Re-reads the module at the same port, since the displacement may have put a new
            // module object there, and the config is then loaded into that module.
            m_importTo = m_importToNode.GetPort(ourPort);

            // The source module's settings are saved and loaded into the target with the
            // LoadIfDevicesMatch option.
            MelvizaModuleStoreSection storeSection = otherGuy.SaveConfigData(SaveConfigOptions.None);

            m_importTo.LoadConfigData(storeSection, LoadConfigOptions.LoadIfDevicesMatch);
        }

        private void ImportEntireNode(IUDCHost2 host)
        {
            // With no IUDCHost2, all three flags stay false, so there is no connection check, no
            // comparison window and no multidrive preparation.
            bool performWarnings = false;
            bool showComparison = false;

            bool multiDriveProj = false;

            if  (host != null)
            {
                performWarnings = !host.SupportBits.IsBitSetUInt32(UDCHostSupportBits.Offline);
                showComparison = host.SupportBits.IsBitSetUInt32(UDCHostSupportBits.ImprovedUpload_ListView);
                multiDriveProj = host.SupportBits.HasBit(UDCHostSupportBits.MultiDrive ) && m_importFrom.IsMultiDrive;
            }

            // When online with a connected module, at least one imported module must be compatible
            // with it. Otherwise an error built from the connected device's description is shown
            // and nothing is loaded.
            if (performWarnings && m_importToNode.ConnectedModule.IsNotNull())
            {
                bool one2oneThere = false;
                foreach (Module mi in m_importFrom.Ports.Values)
                {
                    if (m_importToNode.AreModulesCompatible(m_importToNode.ConnectedModule, mi))
                    {
                        one2oneThere = true;
                        break;
                    }
                }

                if (!one2oneThere)
                {
                    string text = m_importToNode.ConnectedModule.Data_GetValue<IDsiDeviceInfo>().DeviceDescription;
                    ResultInfoForm info = new ResultInfoForm(new ResultInfo(new ResultInfoErrorText(Properties.Resources.CannotUpload_Header, string.Format(Properties.Resources.LoseConnectedComm_Message, text), null, new string[]
                        {
                            string.Format(Properties.Resources.LoseConnectedComm_Sol1, text)
                        })
                    ));
                    info.ShowDialog();
                    return;
                }
            }

            if (multiDriveProj)
            {
                // For a multidrive import, the primary module's Modbus comm data, if present,
                // loads the values a multidrive setup needs before the node is saved below.
                IDsiCommModbus bitRate;
                if (m_importFrom.PrimaryModule.Data_TryGetValue<IDsiCommModbus>(out bitRate))
                {
                    bitRate.LoadRequiredMultidriveValues();
                }
            }

            if (showComparison)
            {
                // The summary window appears only for network address, I/O or port differences;
                // with none of these the import goes straight to loading.
                UploadSummaryInfo comparison = UploadSummaryInfo.DetermineDiffs(m_importToNode, m_importFrom);
                if (comparison.ContainsNetworkAddressDiffs || comparison.ContainsIoDiffs || comparison.ContainsPortDiffs)
                {
                    UploadSummaryWindow usw = new UploadSummaryWindow();
                    usw.Init(comparison, host);
                    // ShowDialog returns bool?, and only true goes ahead; closing the window (null)
                    // cancels the import like false.
                    if (usw.ShowDialog() != true)
                    {
                        return;
                    }
                }
            }
            // Saves the imported node including system info and loads it into the target node, and
            // the result goes to ShowIfError.
            MelvizaNodeStoreSection nss = m_importFrom.SaveConfigData(SaveConfigOptions.SaveSystemInfo);
            ResultInfo aur = m_importTo.Node.LoadConfigData(nss, LoadConfigOptions.LoadSystemInfo | LoadConfigOptions.LoadIfDevicesMatch);
            TaskManager.ShowIfError(aur, Win32WindowWrapper.CurrentProcessWindow);
        }

        private ResponseMessage<ChangePathData> GetImportCompatibility(IDsiNode importFrom)
        {
            ChangePathData ret = new ChangePathData();
            ret.PathText = m_importFileName;
            // Entire-node import is offered when the nodes are compatible. Current-module import
            // is offered only when the imported node has a corresponding module that is compatible
            // with the target.
            ret.EntireNodeButtonEnable = importFrom.AreNodesCompatible(m_importTo.Node);

            Module otherCorrespondingModulePort = importFrom.GetCorrespondingModule(m_importTo);
            if (otherCorrespondingModulePort.IsNotNull())
            {
                ret.CurrentModuleButtonEnable = importFrom.AreModulesCompatible(m_importTo, otherCorrespondingModulePort);
            }

            // With the SaveReplaced option, a wholly offline target that has a connected module
            // also needs a matching port in the imported node for that module's port. A result of
            // -1 means none and turns off the entire-node import.
            if (m_importToNode.Options.HasBit( DsiNodeOptions.SaveReplaced))
            {
                if ((m_importToNode.Connection.IsWhollyOffline()) &&
                    m_importToNode.ConnectedModule.IsNotNull())
                {
                    int otherPort = m_importToNode.GetMatchingPortInOtherNode(importFrom, (byte)m_importToNode.GetPort(m_importToNode.ConnectedModule));
                    if (otherPort == -1)
                    {
                        ret.EntireNodeButtonEnable = false;
                    }
                }
            }

            // With both imports off, the file is refused, and the message variant depends on
            // whether the imported node has a description.
            if ((!ret.CurrentModuleButtonEnable) && (!ret.EntireNodeButtonEnable))
            {
                string myself = m_importTo.Node.Description;
                string otherGuy = importFrom.Description;
                string message;
                if (string.IsNullOrEmpty(otherGuy))
                {
                    message = Properties.Resources.DeviceDoesNotMatch_Message2;
                }
                else
                {
                    message = Properties.Resources.DeviceDoesNotMatch_Message1;
                }

                message = string.Format(message, otherGuy, myself);

                ResultInfo retResults = new ResultInfo(new ResultInfoErrorText(Properties.Resources.DeviceDoesNotMatch_Header, message));
                return new ResponseMessage<ChangePathData>(retResults);
            }

            // Success carries the path and button states, stamped with the current UTC time.
            return new ResponseMessage<ChangePathData>(ret, DateTime.UtcNow);
        }
    }
}
