/*
 * Compares a project node with another node and shows a window summarising the differences before
 * an upload, with a choice over IO and network address settings. UploadSummaryInfo.DetermineDiffs
 * builds the data: a text summary of added, removed or replaced ports, an IO compare control
 * chosen by whether the project node is multi-drive, and a network address compare. Both compares
 * use the comm module found by GetCorrespondingComm. Init must run before the window is shown,
 * since it stores that data, hosts the compare controls and collapses sections with no
 * differences. On OK, each cleared checkbox copies the project node's connected-module settings
 * into the other node's comm module, then the dialog closes with a true result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using BRIROTO.GUI.Correlation.DsiScreens.Properties;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.DSI.CommIo;
using BRIROTO.StdDrive.DSI.Router;
using BRIROTO.DataModel;
using BRIROTO.GUI.Compare.DsiScreens;
using BRIROTO.GUI.Correlation;
using ElnoVan;

namespace BRIROTO.GUI.Correlation.DsiScreens
{
   /// <summary>
   /// Interaction logic for UploadSummaryWindow.xaml
   /// </summary>
   public partial class UploadSummaryWindow : Window
   {
      #region Constructors

      public UploadSummaryWindow()
      {
         InitializeComponent();
      }

      #endregion

      #region Public Methods

      /// <summary>
      /// Stores the summary and the help host; the OK handler and help command depend on these.
      /// </summary>
      public void Init(UploadSummaryInfo info, IBaseUserControl.IUDCHost udcHost)
      {
         m_info = info;
         m_host = udcHost;

         // Set the description text
         if (m_info.ContainsIoDiffs || m_info.ContainsNetworkAddressDiffs)
         {
            tbSummaryText.Text = Properties.Resources.ModDefinitionChanges + Environment.NewLine +
               Environment.NewLine + Properties.Resources.OkDescription_ChkBoxes + Environment.NewLine +
               Environment.NewLine + Properties.Resources.CancelDescription;
         }
         else
         {
            tbSummaryText.Text = Properties.Resources.ModDefinitionChanges + Environment.NewLine +
               Environment.NewLine + Properties.Resources.OkDescription_NoChkBoxes + Environment.NewLine +
               Environment.NewLine + Properties.Resources.CancelDescription;
         }

         // Collapse non-needed sections
         // Port changes section
         if (m_info.ContainsPortDiffs)
         {
            tbDeviceChanges.Text = m_info.PortDiffSummary;
         }
         else
         {
            expDeviceChanges.Visibility = Visibility.Collapsed;
         }

         // IO section
         if (m_info.ContainsIoDiffs)
         {
            // Multi-drive nodes get a fixed, checked, disabled box, so the OK handler never copies
            // IO settings for them.
            if (info.ProjectNode.IsMultiDrive)
            {
               tbIoDiffSummary.Text = Properties.Resources.ContainsIoDiffs_Summary;
               useIoConfigCheckBox.IsEnabled = false;
               useIoConfigCheckBox.IsChecked = true;
            }
            else
            {
               // Single-drive nodes get extra text saying whether the box can be used, based on
               // IsNewIoValid.
               tbIoDiffSummary.Text = string.Format("{0} {1}", Properties.Resources.ContainsIoDiffs_Summary, (m_info.IsNewIoValid ? Properties.Resources.ContainsIoDiffs_CheckboxOkSummary : Properties.Resources.ContainsIoDiffs_CheckboxDisabledSummary));
            }

            m_info.IoCompareCont.ChangeSourceTargetHeaders(Properties.Resources.Project1, Properties.Resources.ConnectedDevice);
            // ContainsIoDiffs is true only when a compare was created, so IoCompareCont is set
            // here; it must also be a Windows Forms control to be hosted.
            wfhIO.Child = (System.Windows.Forms.Control)m_info.IoCompareCont;

            // The grid is hidden when the only differences are in mode, as the mode row below
            // still shows those.
            if (m_info.IoCompareCont.ContainsDifferences == false)
            {
               wfhIO.Visibility = Visibility.Collapsed;
            }

            // Mode values are shown when either side has one; Hidden keeps the row's layout space,
            // unlike Collapsed.
            if (m_info.IoCompareModeSource != string.Empty || m_info.IoCompareModeTarget != string.Empty)
            {
               ProjectModeActual.Content = m_info.IoCompareModeSource;
               ConnectedNodeModeActual.Content = m_info.IoCompareModeTarget;
               Grid_Mode.Visibility = Visibility.Visible;
            }
            else
            {
               Grid_Mode.Visibility = Visibility.Hidden;
            }

            // Invalid new IO forces the box cleared and disabled, so OK always copies the
            // connected module's IO settings into the other node.
            if (m_info.IsNewIoValid == false)
            {
               useIoConfigCheckBox.IsChecked = false;
               useIoConfigCheckBox.IsEnabled = false;
               useIoConfigCheckBox.Content = string.Format("{0} ({1})", Properties.Resources.IoSettingsChk_Header, Properties.Resources.Invalid);
            }
         }
         else
         {
            // Clearing the box does not trigger a copy on OK, because that also requires
            // ContainsIoDiffs.
            expIoDiffs.Visibility = Visibility.Collapsed;
            useIoConfigCheckBox.IsChecked = false;
            useIoConfigCheckBox.Visibility = Visibility.Collapsed;
         }

         // Network Address section
         if (m_info.ContainsNetworkAddressDiffs)
         {
            // Only reached when TryCreate succeeded, so NetAddressCompare is set.
            m_info.NetAddressCompare.ChangeSourceTargetHeaders(Properties.Resources.Project1, Properties.Resources.ConnectedDevice);
            wfhComms.Child = m_info.NetAddressCompare;
         }
         else
         {
            expCommDiffs.Visibility = Visibility.Collapsed;
            useNetworkAddressCheckBox.IsChecked = false;
            useNetworkAddressCheckBox.Visibility = Visibility.Collapsed;
         }
      }

      #endregion

      #region Event Handlers

      private void okButton_Click(object sender, RoutedEventArgs e)
      {
         // Do IO
         if (useIoConfigCheckBox.IsChecked == false && m_info.ContainsIoDiffs == true)
         {
            Module projectComm = m_info.OtherNode.GetPort(m_info.OtherCommModulePort);
            Module onlineComm = m_info.ProjectNode.ConnectedModule;
            IHsDsiCommIoClass newCommIo = projectComm.Data_GetValue<IHsDsiCommIoClass>();
            IHsDsiCommIoClass oldCommIo = onlineComm.Data_GetValue<IHsDsiCommIoClass>();
            newCommIo.LoadConfigData(oldCommIo.SaveConfigData());

            IDsiDpiExtensions newExtension;
            IDsiDpiExtensions oldExtension;
            // Command/status select data is copied only when both modules expose the extension and
            // both parameters exist; otherwise only the comm IO data moves.
            if (projectComm.Data_TryGetValue<IDsiDpiExtensions>(out newExtension) && 
               onlineComm.Data_TryGetValue<IDsiDpiExtensions>(out oldExtension) &&
               null != newExtension.CmdStatSelectParameter && null != oldExtension.CmdStatSelectParameter)
            {
               newExtension.LoadCmdStatSelectData(
                  oldExtension.CmdStatSelectParameter);
            }
         }

         // Do NetAddr
         if (useNetworkAddressCheckBox.IsChecked == false && m_info.ContainsNetworkAddressDiffs == true)
         {
            // Same direction as the IO copy: router settings flow from the project node's
            // connected module into the other node's comm module.
            IDsiRouter projectRouter = m_info.OtherNode.GetPort(m_info.OtherCommModulePort).Data_GetValue<IDsiRouter>();
            IDsiRouter onlineRouter = m_info.ProjectNode.ConnectedModule.Data_GetValue<IDsiRouter>();
            projectRouter.LoadConfigData(onlineRouter.SaveConfigData());
         }

         // Do the MELVIZA upload
         DialogResult = true;
         Close();
      }

      private void cancelButton_Click(object sender, RoutedEventArgs e)
      {
         DialogResult = false;
         Close();
      }

      private void Help_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         try
         {
            // m_host is null until Init supplies one; any exception while showing help is ignored
            // so the window stays usable.
            if (m_host.IsNotNull())
            {
               m_host.DisplayHelpTopic("UploadSummary");
            }
         }
         catch
         {
            // Do nothing
         }
      }

      #endregion

      #region Members

      UploadSummaryInfo m_info;
      IBaseUserControl.IUDCHost m_host = null;

      #endregion

   }

   /// <summary>
   /// Holds the comparison results; properties are private-set, so only the constructor and
   /// DetermineDiffs fill them.
   /// </summary>
   public class UploadSummaryInfo
   {
      #region Constructors

      /// <summary>
      /// Starts with no differences, empty text, no compare objects and port -1, meaning no comm
      /// module was found.
      /// </summary>
      public UploadSummaryInfo(
         IDsiNode projectNode,
         IDsiNode otherNode)
      {
         ProjectNode = projectNode;
         OtherNode = otherNode;
         ContainsPortDiffs = false;
         PortDiffSummary = string.Empty;
         ContainsIoDiffs = false;
         IoCompareCont = null;
         IoCompareModeSource = string.Empty;
         IoCompareModeTarget = string.Empty;
         ContainsNetworkAddressDiffs = false;
         NetAddressCompare = null;
         OtherCommModulePort = -1;

      }

      #endregion

      #region Public Static Methods

      /// <summary>
      /// Port changes are found first, then IO, then network address, with the last two sharing one
      /// corresponding comm module. Example: project ports {1,2} and other ports {2,3} give port 1
      /// Remove, port 2 None or Replace, and port 3 Add.
      /// </summary>
      public static UploadSummaryInfo DetermineDiffs(IDsiNode projectNode,
         IDsiNode otherNode)
      {
         UploadSummaryInfo result = new UploadSummaryInfo(projectNode, otherNode);

         // Determine port diffs
         IList<byte> unmatchedOtherPorts = new List<byte>(otherNode.Ports.Keys);
         // Keyed by port number, so the summary lists ports in ascending order.
         SortedList<byte, PortDiff> portChanges = new SortedList<byte, PortDiff>();
         foreach (byte projectPort in projectNode.Ports.Keys)
         {
            if (unmatchedOtherPorts.Contains(projectPort))
            {
               DsiId projectModuleId = (projectNode.Ports[projectPort].ModuleID as DsiId);
               DsiId otherModuleId = (otherNode.Ports[projectPort].ModuleID as DsiId);
               PortChangeType changeType = PortChangeType.None;
               StringBuilder stringBuilder = new StringBuilder();
               if (projectModuleId != otherModuleId)
               {
                  // Replace is recorded only when brand, family, custom or config code, or version
                  // differ; otherwise the port stays None and is left out of the summary.
                  if (projectModuleId.BrandCode != otherModuleId.BrandCode ||
                     projectModuleId.FamilyCode != otherModuleId.FamilyCode ||
                     projectModuleId.CustomCode != otherModuleId.CustomCode ||
                     projectModuleId.ConfigCode != otherModuleId.ConfigCode ||
                     projectModuleId.Version != otherModuleId.Version)
                  {
                     IDsiDeviceInfo otherDeviceInfo = otherNode.Ports[projectPort].Data_GetValue<IDsiDeviceInfo>();
                     IDsiDeviceInfo projectDeviceInfo = projectNode.Ports[projectPort].Data_GetValue<IDsiDeviceInfo>();
                     changeType = PortChangeType.Replace;
                     stringBuilder.AppendLine(string.Format(Resources.DeviceReplace,
                        projectDeviceInfo.DeviceDescription,
                        projectModuleId.Version.ToString(),
                        otherDeviceInfo.DeviceDescription,
                        otherModuleId.Version.ToString()));
                  }
               }
               portChanges.Add(projectPort, new PortDiff(changeType, stringBuilder.ToString()));
               unmatchedOtherPorts.Remove(projectPort);
            }
            else
            {
               IDsiDeviceInfo deviceInfo = projectNode.Ports[projectPort].Data_GetValue<IDsiDeviceInfo>();
               portChanges.Add(projectPort, new PortDiff(PortChangeType.Remove, string.Format(Resources.DeviceRemove, deviceInfo.DeviceDescription)));
            }
         }

         // Ports never matched by a project port are reported as additions.
         foreach (byte otherPort in unmatchedOtherPorts)
         {
            IDsiDeviceInfo deviceInfo = otherNode.Ports[otherPort].Data_GetValue<IDsiDeviceInfo>();
            portChanges.Add(otherPort, new PortDiff(PortChangeType.Add, string.Format(Resources.DeviceAdd, deviceInfo.DeviceDescription)));
         }

         StringBuilder portChangeStringBuilder = new StringBuilder();
         bool addedPortHeader = false;
         // Only changed ports are written, each as a "Port N:" header with its indented text, and
         // a blank line is inserted before every entry after the first.
         foreach (KeyValuePair<byte, PortDiff> change in portChanges)
         {
            if (change.Value.ChangeType != PortChangeType.None)
            {
               result.ContainsPortDiffs = true;
               if (addedPortHeader == true)
               {
                  portChangeStringBuilder.AppendLine();
               }
               portChangeStringBuilder.AppendLine(string.Format("{0} {1}:", Resources.Port, change.Key.ToString()));
               portChangeStringBuilder.AppendLine(string.Format("    {0}", change.Value.InfoString));
               addedPortHeader = true;
            }
         }
         result.PortDiffSummary = portChangeStringBuilder.ToString();

         // Determine IO diffs
         Module correspondingComm = GetCorrespondingComm(projectNode, otherNode);
         bool determinedDiffs = false;
         // Multi-drive nodes compare the whole node and treat new IO as always valid; the comm
         // port is looked up through the other node.
         if (projectNode.IsMultiDrive)
         {
            DsiMultDriveIOCompare multiDriveIo = null;
            if (DsiMultDriveIOCompare.TryCreateCompare(projectNode, otherNode, false, true, ref multiDriveIo))
            {
               // Mode differences alone also count as IO differences.
               determinedDiffs = multiDriveIo.ContainsDifferences || multiDriveIo.ContainsModeDifferences;
            }

            result.IoCompareCont = multiDriveIo;
            result.IsNewIoValid = true;
            if (correspondingComm.IsNotNull())
            {
               result.OtherCommModulePort = otherNode.GetPort(correspondingComm);
            }
         }
         else
         {
            // Single-drive nodes compare the connected module with the corresponding comm module.
            // If no compare is created, no IO differences are reported.
            DsiIOCompare io = null;
            if (DsiIOCompare.TryCreateIOCompare(projectNode.ConnectedModule, correspondingComm, false, true, ref io))
            {
               determinedDiffs = io.ContainsDifferences || io.ContainsModeDifferences;
            }

            result.IoCompareCont = io;

            bool valid = true;
            if (correspondingComm.IsNotNull())
            {
               // Stays -1 when no corresponding comm module exists, and IsNewIoValid then stays
               // true.
               result.OtherCommModulePort = correspondingComm.Index;
               IHsDsiCommIoClass otherCommIo;
               if (correspondingComm.Data_TryGetValue<IHsDsiCommIoClass>(out otherCommIo))
               {
                  // See if any values aren't in the new list of accepted values
                  foreach (IHsDsiDatalinkValue datalink in otherCommIo.ToDriveHostDatalinks)
                  {
                     if (!datalink.GetLegalValues().Contains(datalink.LastRead))
                     {
                        valid = false;
                        break;
                     }
                  }
                  foreach (IHsDsiDatalinkValue datalink in otherCommIo.ToNetworkHostDatalinks)
                  {
                     if (!datalink.GetLegalValues().Contains(datalink.LastRead))
                     {
                        valid = false;
                        break;
                     }
                  }
               }
            }

            result.IsNewIoValid = valid;


            IDsiDpiExtensions projectIoModeParam;
            IDsiDpiExtensions modulIoModeParam;
            // Mode text is filled only when both primary modules have a command/status select
            // parameter; otherwise both strings stay empty and the window hides the mode row.
            if (correspondingComm.IsNotNull() &&
                projectNode.PrimaryModule.Data_TryGetValue<IDsiDpiExtensions>(out projectIoModeParam) &&
                correspondingComm.Node.PrimaryModule.Data_TryGetValue<IDsiDpiExtensions>(out modulIoModeParam)&&
                null != projectIoModeParam.CmdStatSelectParameter && null != modulIoModeParam.CmdStatSelectParameter)
            {
                 result.IoCompareModeSource = projectIoModeParam.CmdStatSelectParameter.ScaledValue.LastRead.Value_String;
                 result.IoCompareModeTarget = modulIoModeParam.CmdStatSelectParameter.ScaledValue.LastRead.Value_String;
            }            
         }

         result.ContainsIoDiffs = determinedDiffs;


         // Determine network address diffs
         determinedDiffs = false;
         DsiNetworkAddressCompare networkAddress = null;
         // The corresponding comm may be null here; differences are reported only if TryCreate
         // succeeds and finds some.
         if (DsiNetworkAddressCompare.TryCreate(projectNode.ConnectedModule, correspondingComm, false, out networkAddress))
         {
            if (networkAddress.ContainsDifferences)
            {
               determinedDiffs = true;
            }
         }

         result.ContainsNetworkAddressDiffs = determinedDiffs;
         result.NetAddressCompare = networkAddress;

         // Return
         return result;
      }

      /// <summary>
      /// Returns null when the project has no connected module or it has no router. Otherwise it
      /// prefers the other node's module at the same port, if it is compatible and on the same
      /// network. Failing that, it takes the first such module in the other node's port order.
      /// </summary>
      public static Module GetCorrespondingComm(IDsiNode projectNode, IDsiNode otherNode)
      {
         // Use the same index if possible
         Module result = null;
         bool moduleFound = false;

         if (projectNode.ConnectedModule.IsNull())
         {
            return result;
         }

         IDsiRouter projectRouter;
         if (projectNode.ConnectedModule.Data_TryGetValue<IDsiRouter>(out projectRouter) == false)
         {
            return result;
         }

         int projectPort = projectNode.GetPort(projectNode.ConnectedModule);
         if (otherNode.Ports.ContainsKey((byte)projectPort))
         {
            Module otherModule = otherNode.Ports[(byte)projectPort];
            IDsiRouter otherRouter;
            if (projectNode.AreModulesCompatible(otherModule, projectNode.ConnectedModule) && 
               otherModule.Data_TryGetValue<IDsiRouter>(out otherRouter) && otherRouter.Network == projectRouter.Network)
            {
               result = otherModule;
               moduleFound = true;
            }
         }

         // If the index isn't possible, we'll need to just find the first match
         if (moduleFound == false)
         {
            foreach (KeyValuePair<byte, Module> otherModulePair in otherNode.Ports)
            {
               IDsiRouter otherRouter;
               if (projectNode.AreModulesCompatible(otherModulePair.Value, projectNode.ConnectedModule) &&
                  otherModulePair.Value.Data_TryGetValue<IDsiRouter>(out otherRouter) && otherRouter.Network == projectRouter.Network)
               {
                  result = otherModulePair.Value;
                  moduleFound = true;
                  break;
               }
            }            
         }

         return result;
      }

      #endregion

      #region Properties

      public IDsiNode ProjectNode { get; private set; }
      public IDsiNode OtherNode { get; private set; }

      public bool ContainsPortDiffs { get; private set; }
      public string PortDiffSummary { get; private set; }

      public bool ContainsIoDiffs { get; private set; }
      public IDsiIoCompare IoCompareCont { get; private set; }
      public string IoCompareModeSource { get; private set; }
      public string IoCompareModeTarget { get; private set; }

      public bool ContainsNetworkAddressDiffs { get; private set; }

      public bool IsNewIoValid { get; private set; }

      public DsiNetworkAddressCompare NetAddressCompare { get; private set; }

      /// <summary>
      /// -1 means no corresponding comm module; the OK handler reads this to find the module to
      /// overwrite.
      /// </summary>
      public int OtherCommModulePort { get; private set; }

      #endregion
   }

   /// <summary>
   /// None marks a matched port whose module identity did not change.
   /// </summary>
   enum PortChangeType
   {
      None,
      Add,
      Replace,
      Remove
   }

   /// <summary>
   /// One port's change kind plus the ready-to-show text describing it.
   /// </summary>
   class PortDiff
   {
      #region Constructors

      public PortDiff(PortChangeType changeType, string infoString)
      {
         ChangeType = changeType;
         InfoString = infoString;
      }

      #endregion

      #region Properties

      public PortChangeType ChangeType { get; set; }
      public string InfoString { get; set; }

      #endregion
   }
}
