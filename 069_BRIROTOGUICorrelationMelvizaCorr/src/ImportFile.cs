/*
 * Imports a file's settings into a module or into that module's whole node. ImportData first keeps
 * only the registered formats that can import into the module, then offers them in an open dialog
 * headed by an "all supported" entry. It reads the chosen file into a separate node and checks
 * that node against the target. A selection window then lets the user copy either the matching
 * module or the entire node. The helper methods read state from fields that ImportData sets, so
 * they only work after ImportData has filled them in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.DataModel.UseFile;
using ElnoVan;
using Module = BRIROTO.DataModel.Module;

namespace BRIROTO.GUI.Correlation.MelvizaCorrelation
{
    public class ImportFile
    {
        /// <summary>
        /// The format chosen for the current import.
        /// </summary>
        private FileImportExport m_importInfo;

        /// <summary>
        /// Target module; its Node is the target for whole-node imports.
        /// </summary>
        private Module m_importTo;

        /// <summary>
        /// Node read from the file, holding the settings to copy.
        /// </summary>
        private INode m_importFrom;

        /// <summary>
        /// Path chosen in the open dialog; GetImportCompatibility shows it as the path text.
        /// </summary>
        private string m_importFileName;

        public void ImportData(Module importTo, IUDCHost host)
        {
            if (importTo.IsNull())
            {
                throw new ArgumentNullException("importTo", "this method isn't set up to import a new Node.");
            }

            m_importTo = importTo;

            List<FileImportExport> importData = InitialIdCreator.GetAllInitialIdCreators<FileImportExport>();
            // Walks backwards so RemoveAt never skips a remaining item.
            for (int i = importData.Count - 1; i >= 0; i--)
            {
                if (importData[i].CanImportTo(importTo) == NodeCompatibility.Incompatible)
                {
                    importData.RemoveAt(i);
                }
            }
            // Builds two filters at once: one "Desc|*ext" pair per format, and a combined pattern
            // list such as "*.a;*.b" that matches any supported extension.
            StringBuilder allSupportedTypes = new StringBuilder();
            StringBuilder fileFormat = new StringBuilder();
            foreach (FileImportExport item in importData)
            {
                fileFormat.Append(item.ImportFileExtensionDescription);
                fileFormat.Append("|*");
                fileFormat.Append(item.ImportFileExtension);
                fileFormat.Append('|');
                allSupportedTypes.Append('*');
                allSupportedTypes.Append(item.ImportFileExtension);
                allSupportedTypes.Append(';');
            }
            // This check must come before the trims below, because shortening an empty builder
            // would set Length to -1 and throw.
            if (importData.Count == 0)
            {
                MessageBox.Show(Win32WindowWrapper.CurrentProcessWindow, "No file format can import this data.");
                return;
            }
            fileFormat.Length--;
            allSupportedTypes.Length--;
            // Puts the combined entry first, so the dialog's filter indexes are shifted by one
            // against importData.
            StringBuilder filterText = new StringBuilder();
            filterText.Append(Properties.Resources.AllSupportedTypes);
            filterText.Append('|');
            filterText.Append(allSupportedTypes.ToString());
            filterText.Append('|');
            filterText.Append(fileFormat.ToString());


            using (OpenFileDialog openFile = new OpenFileDialog())
            {
                openFile.Filter = filterText.ToString();
                openFile.CheckFileExists = true;
                DialogResult response = openFile.ShowDialog(Win32WindowWrapper.CurrentProcessWindow);
                if (response != DialogResult.OK)
                {
                    return;
                }
                m_importFileName = openFile.FileName;
                // FilterIndex is 1-based and entry 1 is the combined filter. Entry 3 gives
                // importData[1], and entry 1 gives -1.
                int fileFormatIndex = openFile.FilterIndex - 2;
                if (fileFormatIndex < 0)
                {
                    // Under the combined filter the format is unknown, so it is picked from the
                    // file's extension, asking the user when several formats match; -1 means the
                    // user cancelled.
                    fileFormatIndex = ImportAsWindow.Disambiguate(m_importFileName, importData);
                }
                if (fileFormatIndex < 0)
                {
                    return;
                }

                m_importInfo = importData[fileFormatIndex];
                // Reads the file into a node before anything in the target changes, so a failed
                // read leaves the target untouched.
                ResponseMessage<INode> responce = m_importInfo.Import(m_importFileName);
                if (!responce.ResultInfo.IsSuccess)
                {
                    TaskManager.ShowIfError(responce.ResultInfo, Win32WindowWrapper.CurrentProcessWindow);
                    return;
                }
                m_importFrom = responce.ResponseData;
                // Stops before the selection window opens when the file's node cannot be used with
                // the target, showing the mismatch message instead.
                ResponseMessage<ChangePathData> importTest = GetImportCompatibility();
                if (!importTest.ResultInfo.IsSuccess)
                {
                    TaskManager.ShowIfError(importTest.ResultInfo, Win32WindowWrapper.CurrentProcessWindow);
                    return;
                }

                // The module's name is used in the current-module button text.
                ModuleInfo moduleInfo = m_importTo.Node.GetModuleInfo(m_importTo);
                SelectWindow selectCopyDataWindow = new SelectWindow();
                // Giving the dialog the main window's handle as owner keeps it tied to that
                // window.
                System.Windows.Interop.WindowInteropHelper windowLocation = new System.Windows.Interop.WindowInteropHelper(selectCopyDataWindow);
                windowLocation.Owner = Win32WindowWrapperWpf.CurrentProcessWindow.Handle;
                selectCopyDataWindow.Initialize(new SelectWindowData
                                                {
                                                    AppHost = host,
                                                    Title = Properties.Resources.ImportTitle,
                                                    ChangeButtonCallback = null,
                                                    HelpTopic = "ImportConfirm",
                                                    PathData = importTest.ResponseData,
                                                    AdvancedOptions = null,
                                                    InstructionText = Properties.Resources.ImportInstructions,
                                                    CurrentModuleButtonData =
                                                        new SelectWindowButtonData(
                                                        ElnoVan.ImageExtensions.GetImageSource(Properties.Resources.uploadport),
                                                        string.Format(Properties.Resources.ImportCurrent, moduleInfo.Name)),
                                                    EntireNodeButtonData =
                                                        new SelectWindowButtonData(
                                                        ElnoVan.ImageExtensions.GetImageSource(Properties.Resources.upload),
                                                        Properties.Resources.ImportEntire),
                                                });
                selectCopyDataWindow.ShowDialog();
                // If the window closes with neither choice, nothing is imported.
                if (selectCopyDataWindow.SelectChoice == SelectChoice.EntireNode)
                {
                    ImportEntireNode();
                }
                else if (selectCopyDataWindow.SelectChoice == SelectChoice.CurrentModule)
                {
                    ImportCurrentModule();
                }
            }
        }

        /// <summary>
        /// Copies one module by saving the matching module from the file's node and loading it into
        /// the target with KeepIdSpecificInformation.
        /// </summary>
        private void ImportCurrentModule()
        {
            Module otherModule = m_importFrom.GetCorrespondingModule(m_importTo);
            DataModel.Storage.MelvizaModuleStoreSection savedModule = otherModule.SaveConfigData(SaveConfigOptions.Default);
            m_importTo.LoadConfigData(savedModule, LoadConfigOptions.KeepIdSpecificInformation);
        }

        /// <summary>
        /// Replaces the whole target node's configuration with the file's node, id-specific
        /// information included; a load failure is shown to the user.
        /// </summary>
        private void ImportEntireNode()
        {
            DataModel.Storage.MelvizaNodeStoreSection savedOtherNode = m_importFrom.SaveConfigData(SaveConfigOptions.IdSpecificInformation);
            ResultInfo importTest = m_importTo.Node.LoadConfigData(savedOtherNode, LoadConfigOptions.UseIdSpecific_And_SwapId_Names);
            TaskManager.ShowIfError(importTest, Win32WindowWrapper.CurrentProcessWindow);
        }

        /// <summary>
        /// Builds the data for the selection window, or an error result if the two nodes do not
        /// match.
        /// </summary>
        private ResponseMessage<ChangePathData> GetImportCompatibility()
        {
            ChangePathData returnValue = new ChangePathData();
            returnValue.PathText = m_importFileName;

            // An incompatible node returns the mismatch error at once, so the current-module check
            // below runs only for compatible nodes.
            returnValue.EntireNodeButtonEnable = m_importFrom.AreNodesCompatible(m_importTo.Node);
            if (!returnValue.EntireNodeButtonEnable)
            {
                string nodeName = m_importTo.Node.Description;
                string otherNodeName = m_importFrom.Description;
                string replaceType;
                // Uses Message2 when the file's node has no description and Message1 otherwise;
                // both are formatted with the file's node name and then the target node name.
                if (String.IsNullOrEmpty(otherNodeName))
                {
                    replaceType = Properties.Resources.DeviceDoesNotMatch_Message2;
                }
                else
                {
                    replaceType = Properties.Resources.DeviceDoesNotMatch_Message1;
                }
                replaceType = String.Format(replaceType, otherNodeName, nodeName);
                return new ResponseMessage<ChangePathData>(new ResultInfo(new ResultInfoErrorText(Properties.Resources.DeviceDoesNotMatch_Header, replaceType)));
            }

            // The current-module button is set only when the file's node has a module matching the
            // target.
            Module otherModule = m_importFrom.GetCorrespondingModule(m_importTo);
            if (!otherModule.IsNull())
            {
                returnValue.CurrentModuleButtonEnable = m_importFrom.AreModulesCompatible(m_importTo, otherModule);
            }
            if (!returnValue.CurrentModuleButtonEnable && !returnValue.EntireNodeButtonEnable)
            {
                string nodeName = m_importTo.Node.Description;
                string otherNodeName = m_importFrom.Description;
                string replaceType;
                if (String.IsNullOrEmpty(otherNodeName))
                {
                    replaceType = Properties.Resources.DeviceDoesNotMatch_Message2;
                }
                else
                {
                    replaceType = Properties.Resources.DeviceDoesNotMatch_Message1;
                }
                replaceType = String.Format(replaceType, otherNodeName, nodeName);
                return new ResponseMessage<ChangePathData>(new ResultInfo(new ResultInfoErrorText(Properties.Resources.DeviceDoesNotMatch_Header, replaceType)));
            }

            // A success result carries the button states and path, stamped with the current UTC
            // time.
            return new ResponseMessage<ChangePathData>(returnValue, DateTime.UtcNow);
        }
    }
}
