/*
 * Lets the user pick a file, turn it into a node through one of the registered FileImportExport
 * importers, and copy its configuration into a DPI node, either for one port or for the whole
 * node. ImportData builds the list of usable importers and the dialog filter, then calls
 * BrowseForFile, which imports the file and asks GetImportCompatibility which of the two choices
 * to allow. SelectWindow can call BrowseForFile again through its change callback. The target port
 * and node, the importer list, the filter and the imported source node are kept in fields, so a
 * successful BrowseForFile has to come before ImportCurrentModule or ImportEntireNode runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.DataModel.UseFile;
using BRIROTO.GUI.Correlation.MelvizaCorrelation;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.Node;
using ElnoVan;
using System.Windows.Controls;
using System.Windows.Interop;
using MessageBoxLocalized = BRIROTO.GUI.Utilities.MessageBoxLocalized;

namespace BRIROTO.GUI.Correlation.DpiScreens
{
   /// <summary>
   /// Handle the importing of a DPI
   /// </summary>
   public class DpiImportFile
   {
      /// <summary>
      /// The port into which to import the data
      /// </summary>
      private DpiPort m_importTo;

      /// <summary>
      /// The Node into which to import the data
      /// </summary>
      private IDpiNode m_importToNode;

      /// <summary>
      /// The Node from which to import the data
      /// </summary>
      private IDpiNode m_importFrom;

      /// <summary>
      /// The name of the file we are to import from
      /// </summary>
      private string m_importFileName;

      /// <summary>
      /// The filter for GUI open file dialog
      /// </summary>
      private string m_openFileFilter;

      /// <summary>
      /// The list of initial creator types
      /// </summary>
      List<FileImportExport> m_importData;

      /// <summary>
      /// Determines if a file can be imported from/exported to a port
      /// </summary>
      /// <param name="importCompatibility">The way to import to the port</param>
      /// <param name="exportCompatibility">The way to export to the port</param>
      /// <param name="toTest">The port to test</param>
      public static void CanImportExport(DpiPort toTest, out NodeCompatibility importCompatibility,
         out NodeCompatibility exportCompatibility)
      {
         // Both results start at Incompatible and take each importer's result through |=, so they
         // end as the combined flags of every registered format; with no importers both stay
         // Incompatible.
         importCompatibility = NodeCompatibility.Incompatible;
         exportCompatibility = NodeCompatibility.Incompatible;

         // A fresh list of every registered importer is fetched on each call, and this static
         // method uses no instance fields.
         List<FileImportExport> loadInformation = InitialIdCreator.GetAllInitialIdCreators<FileImportExport>();
         foreach (FileImportExport import in loadInformation)
         {
            importCompatibility |= import.CanImportTo(toTest.DefaultModule);
            exportCompatibility |= import.CanExport(toTest.DefaultModule);
         }
      }

      /// <summary>
      /// Imports the data
      /// </summary>
      /// <param name="importTo">The port into which to import the data</param>
      /// <param name="host">The IUDCHost that we're MELVIZA-embedded</param>
      public void ImportData(DpiPort importTo, IUDCHost host)
      {
         // A port is required because the import always goes into an existing node's port, never
         // into a new node.
         if (importTo.IsNull()) { throw new ArgumentNullException("importTo", "this method isn't set up to import a new Node."); }

         m_importTo = importTo;
         m_importToNode = importTo.Node;
         // The port must belong to a DPI node, since both import paths go through IDpiNode port
         // management and configuration loading.
         if (m_importToNode.IsNull())
         {
            throw new ArgumentException("Can only import to DPI Nodes");
         }

         // Only used for the "import current" button label; ImportCurrentModule reads the number
         // again from m_importTo.
         int portNumber = m_importTo.Number;

         //Open the specific chooser
         m_importData = InitialIdCreator.GetAllInitialIdCreators<FileImportExport>();
         // The loop walks backwards so that RemoveAt does not shift entries that have not been
         // checked yet.
         for (int i = m_importData.Count - 1; i >= 0; i--)
         {
            if (m_importData[i].CanImportTo(importTo.DefaultModule) == NodeCompatibility.Incompatible)
            {
               m_importData.RemoveAt(i);
            }
         }

         // Each importer adds "Description|*ext|" to filters and "*ext;" to allExtensions; for
         // extensions .a and .b that gives "DescA|*.a|DescB|*.b|" and "*.a;*.b;".
         StringBuilder allExtensions = new StringBuilder();
         StringBuilder filters = new StringBuilder();
         foreach (FileImportExport import in m_importData)
         {
            filters.Append(import.ImportFileExtensionDescription).Append("|*")
               .Append(import.ImportFileExtension).Append('|');
            allExtensions.Append('*').Append(import.ImportFileExtension).Append(';');
         }
         // This check also guards the trimming below, since shortening an empty StringBuilder by
         // one would throw.
         if (m_importData.Count == 0)
         {
            MessageBox.Show(Win32WindowWrapper.CurrentProcessWindow, "No file format can import this data.");
            return;
         }
         // Drops the trailing separator from each list.
         filters.Length -= 1;
         allExtensions.Length -= 1;
         // The finished filter puts the combined entry first, e.g.
         // "All|*.a;*.b|DescA|*.a|DescB|*.b", so importer i sits at dialog filter index i + 2;
         // BrowseForFile relies on this offset.
         m_openFileFilter = Properties.Resources.AllSupportedTypes + "|" + allExtensions.ToString() +
            "|" + filters.ToString();

         // The first browse runs before the selection window appears, and a canceled or failed
         // import ends the whole operation after its result is passed to ShowIfError.
         var dataToStart = BrowseForFile(Win32WindowWrapperWpf.CurrentProcessWindow);
         if (!dataToStart.ResultInfo.IsSuccess)
         {
            TaskManager.ShowIfError(dataToStart.ResultInfo, Win32WindowWrapper.CurrentProcessWindow);
            return;
         }

         SelectWindow selections = new SelectWindow();
         // Setting the owner handle parents the WPF window to the process window, so the dialog
         // shown below stays over it.
         new WindowInteropHelper(selections).Owner = Win32WindowWrapperWpf.CurrentProcessWindow.Handle;
         // PathData carries the file name and the two button-enable flags from the first browse,
         // and ChangeButtonCallback lets the user pick another file, which updates the same fields
         // again.
         selections.Initialize(new SelectWindowData()
         {
            AppHost = host,
            Title = Properties.Resources.ImportTitle,
            ChangeButtonCallback = BrowseForFile,
            HelpTopic = "ImportConfirm",
            PathData = dataToStart.ResponseData,
            AdvancedOptions = null,
            InstructionText = Properties.Resources.ImportInstructions,
            CurrentModuleButtonData = new SelectWindowButtonData(Properties.Resources.uploadport.GetImageSource(),
               string.Format(Properties.Resources.ImportCurrent, portNumber)),
            EntireNodeButtonData = new SelectWindowButtonData(Properties.Resources.upload.GetImageSource(),
               Properties.Resources.ImportEntire),
         });
         selections.ShowDialog();

         // Any other choice, such as closing the window, imports nothing. The cast gives null when
         // the host does not implement IUDCHost2, and ImportEntireNode then skips its
         // connected-module check.
         if (selections.SelectChoice == SelectChoice.EntireNode)
         {
            ImportEntireNode(host as IUDCHost2);
         }
         else if (selections.SelectChoice == SelectChoice.CurrentModule)
         {
            ImportCurrentModule();
         }
      }

      /// <summary>
      /// Event to handle browsing for file.
      /// This event also updates model
      /// </summary>
      /// <param name="ownerWindow">The window that owns the file dialog</param>
      /// <returns>The path data for the chosen file, or the error</returns>
      private ResponseMessage<ChangePathData> BrowseForFile(System.Windows.Interop.IWin32Window ownerWindow)
      {
      
         // The dialog is disposed once the method returns, on every path.
         using (OpenFileDialog open = new OpenFileDialog())
         {
            open.Filter = m_openFileFilter;
            open.CheckFileExists = true;
            DialogResult dialogResult = open.ShowDialog(new Win32WindowWrapper(ownerWindow.Handle));
            if (dialogResult != DialogResult.OK)
            {
               return new ResponseMessage<ChangePathData>(ResultInfo.GetCanceledResult());
            }
            m_importFileName = open.FileName;

            // FilterIndex is 1-based; index 1 is the combined entry and gives -1, which is sent to
            // Disambiguate to pick an importer from the file name, while index 3 gives 1, the
            // second importer.
            int index = open.FilterIndex - 2;
            if (index < 0)
            {
               index = ImportAsWindow.Disambiguate(m_importFileName, m_importData);
            }
            // A negative index, meaning no importer was chosen, is reported as a cancel rather
            // than an error.
            if (index < 0)
            {
               return new ResponseMessage<ChangePathData>(ResultInfo.GetCanceledResult());
            }

            FileImportExport fileIE = m_importData[index];
            // The file is read and converted on every browse, so each time the user changes the
            // file it is imported again.
            ResponseMessage<INode> newNode = fileIE.Import(m_importFileName);
            if (!newNode.ResultInfo.IsSuccess)
            {
               return new ResponseMessage<ChangePathData>(newNode);
            }

            IDpiNode importFrom = newNode.ResponseData as IDpiNode;
            // A node that is not a DPI node cannot supply ports, so the user gets a mismatch error
            // naming both node descriptions.
            if (importFrom.IsNull())
            {
               string importToDescription = m_importTo.Node.Description;
               string importFromDescription = newNode.ResponseData.Description;
               string type3_ErrorSolution = Properties.Resources.DeviceDoesNotMatch_Message1;
               type3_ErrorSolution = string.Format(type3_ErrorSolution, importFromDescription, importToDescription);

               return new ResponseMessage<ChangePathData>(new ResultInfo(
                  new ResultInfoErrorText(Properties.Resources.DeviceDoesNotMatch_Header, type3_ErrorSolution)));
            }

            ResponseMessage<ChangePathData> compat = GetImportCompatibility(importFrom);
            if (!compat.ResultInfo.IsSuccess)
            {
               return compat;
            }

            // m_importFrom changes only when some import choice is allowed; by then
            // m_importFileName already holds the newly chosen file.
            this.m_importFrom = importFrom;

            return compat;
         }
      }

      /// <summary>
      /// Imports the file data into only the current module
      /// </summary>
      private void ImportCurrentModule()
      {
         int portNumber = m_importTo.Number;
         // The source port is looked up by the target's port number, so a module is only ever
         // copied into the same-numbered port.
         DpiPort fromModule = m_importFrom.GetPort(portNumber);
         // The displacement object describes swapping in the source module; when it cannot be
         // built, the error is shown and the node is left as it was.
         ResponseMessage<IDpiPortDisplace> displaceObject =
            m_importToNode.PortManagement.GetModuleReplacement(portNumber, fromModule);
         if (!displaceObject.ResultInfo.IsSuccess)
         {
            TaskManager.ShowIfError(displaceObject.ResultInfo, ElnoVan.Win32WindowWrapper.CurrentProcessWindow);
            return;
         }

         ResponseMessage<IDpiPortDisplace> peripheralMessage;

         // Peripherals are recomputed only when the target module's device info has the
         // DoesRevisionMatter bit. Extra changes need the user's OK, and canceling returns before
         // anything is changed. If the recomputation fails, the original displacement is used.
         if (EnumHelper.IsBitSetUInt64(m_importTo.DefaultModule.Data_GetValue<IDpiDeviceInfoClass>().
            ExtendedSupportBits.ConstantOptions, DpiProductExtendedSupportOptions.DoesRevisionMatter))
         {
            peripheralMessage = m_importToNode.PortManagement.GetCorrectedPeripheralsForPrimaryChange(
               displaceObject.ResponseData, null, true);

            if (peripheralMessage.ResultInfo.IsSuccess)
            {
               var result = System.Windows.Forms.DialogResult.Cancel;
               if (peripheralMessage.ResponseData.ExtraChangesNeeded)
               {
                  result = BRIROTO.GUI.Utilities.MessageBoxLocalized.Show(
                     Win32WindowWrapper.CurrentProcessWindow, peripheralMessage.ResponseData.ModificationMessage,
                     Properties.Resources.RevisionTitle,
                     System.Windows.Forms.MessageBoxButtons.OKCancel);
                  if (result != System.Windows.Forms.DialogResult.OK)
                  {
                     return;
                  }
               }
               displaceObject.ResponseData = peripheralMessage.ResponseData;
            }
         }

         // The displacement is applied here, and configuration is copied only after it succeeds.
         ResultInfo test = m_importToNode.PortManagement.DoDisplace(displaceObject.ResponseData);
         if (!test.IsSuccess)
         {
            TaskManager.ShowIfError(test, Win32WindowWrapper.CurrentProcessWindow);
            return;
         }

         // The port is read again after the displacement, so the Real and Virtual modules below
         // are the ones now in the node.
         this.m_importTo = m_importToNode.GetPort(portNumber);

         // Configuration passes through a saved store section, and the Real and Virtual sides are
         // each copied only when both source and target have that side.
         if (fromModule.Real.IsNotNull() && m_importTo.Real.IsNotNull())
         {
            BRIROTO.DataModel.Storage.MelvizaModuleStoreSection storeme = fromModule.Real.SaveConfigData(BRIROTO.DataModel.SaveConfigOptions.None);
            m_importTo.Real.LoadConfigData(storeme, LoadConfigOptions.ConfigData);
         }
         if (fromModule.Virtual.IsNotNull() && m_importTo.Virtual.IsNotNull())
         {
            BRIROTO.DataModel.Storage.MelvizaModuleStoreSection storeme = fromModule.Virtual.SaveConfigData(BRIROTO.DataModel.SaveConfigOptions.None);
            m_importTo.Virtual.LoadConfigData(storeme, LoadConfigOptions.ConfigData);
         }
      }

      /// <summary>
      /// Imports the file data into the entire node
      /// </summary>
      /// <param name="host">The UDC host to communicate in other method</param>
      private void ImportEntireNode(IUDCHost2 host)
      {
         //Show full node if necessary
         bool showState = false;
         // With no IUDCHost2, showState stays false and the connected-module check below is
         // skipped.
         if (host.IsNotNull())
         {
            //Reverse logic. If host's settings indicate that DeviceNodeSection shouldn't be shown.
            showState = !EnumHelper.IsBitSetUInt32(host.SupportBits,
               BRIROTO.GUI.IBaseUserControl.UDCHostSupportBits.NoAutomaticNodeChange);
         }

         // When the target has a connected module, at least one imported port must hold a module
         // compatible with it; otherwise an error dialog is shown and nothing is loaded.
         if (showState && m_importToNode.ConnectedModule.IsNotNull())
         {
            bool hasCompatibleCOM = false;
            foreach (DpiPort importPort in m_importFrom.Ports.Values)
            {
               if (m_importToNode.AreModulesCompatible(m_importToNode.ConnectedModule, importPort.DefaultModule))
               {
                  hasCompatibleCOM = true;
                  break;
               }
            }
            if (!hasCompatibleCOM)
            {
               string connectedDescription = m_importToNode.ConnectedModule.Data_GetValue<IDpiDeviceInfoClass>().DeviceDescription;
               string sol1 = string.Format(Properties.Resources.LoseConnectedComm_Sol1, connectedDescription);
               ResultInfo loseDevice = new ResultInfo(
                  new ResultInfoErrorText(
                  Properties.Resources.CannotUpload_Header,
                  string.Format(Properties.Resources.LoseConnectedComm_Message, connectedDescription),
                  null, new string[] {sol1}));

               ResultInfoForm showError = new ResultInfoForm(loseDevice); 
               showError.ShowDialog();

               return;
            }
         }

         // The whole source node is saved as configuration data and loaded with ConfigNodes as
         // well as ConfigData, and any load error is shown to the user.
         MelvizaNodeStoreSection importNode = m_importFrom.SaveConfigData(SaveConfigOptions.ConfigData);

         ResultInfo loadResultInfo = m_importTo.Node.LoadConfigData(importNode,
            LoadConfigOptions.ConfigData | LoadConfigOptions.ConfigNodes);
         TaskManager.ShowIfError(loadResultInfo, Win32WindowWrapper.CurrentProcessWindow);
      }

      /// <summary>
      /// Gets the import compatibility
      /// </summary>
      /// <param name="importFrom">What we're importing from</param>
      /// <returns>The compatibilities</returns>
      private ResponseMessage<ChangePathData> GetImportCompatibility(IDpiNode importFrom)
      {
         ChangePathData data = new ChangePathData();
         data.PathText = m_importFileName;
         // The entire-node button depends only on whether the two nodes are compatible.
         data.EntireNodeButtonEnable = importFrom.AreNodesCompatible(m_importTo.Node);

         int portNumber = m_importTo.Number;
         DpiPort fromModule = importFrom.GetPort(portNumber);
         //If the module we're trying to import is null (can't find a matching port)
         //  then we than just leave set to false
         if (!fromModule.IsNull())
         {
            data.CurrentModuleButtonEnable = importFrom.AreModulesCompatible(m_importTo.DefaultModule,
               fromModule.DefaultModule, CompatabilityOptions.CheckBirthdate);
         }

         // When neither choice is possible this returns an error instead of the data, so
         // BrowseForFile does not keep the source node.
         if (!data.CurrentModuleButtonEnable && !data.EntireNodeButtonEnable)
         {
            string importToDescription = m_importTo.Node.Description;
            string importFromDescription = importFrom.Description;

            string eachFormat;
            // A second message format is used when the imported node has no description.
            if (string.IsNullOrEmpty(importFromDescription))
            {
               eachFormat = Properties.Resources.DeviceDoesNotMatch_Message2;
            }
            else
            {
               eachFormat = Properties.Resources.DeviceDoesNotMatch_Message1;
            }
            string error1_Solution = string.Format(eachFormat,
               importFromDescription, importToDescription);

            return new ResponseMessage<ChangePathData>(new ResultInfo(
               new ResultInfoErrorText(
                  Properties.Resources.DeviceDoesNotMatch_Header, error1_Solution)));
         }
         // A successful result holds the path data with a UTC timestamp.
         return new ResponseMessage<ChangePathData>(data, DateTime.UtcNow);
      }
   }
}
