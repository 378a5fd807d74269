using System.IO;
using System.Windows.Forms;
using BRIROTO.ActionButton;
using BRIROTO.ActionButton.Wizards;
using BRIROTO.DataModel;
using BRIROTO.GUI.Correlation.DsiScreens;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.DSI.MultiDrive_Modbus;
using BRIROTO.GUI.IBaseUserControl;
using ElnoVan;

namespace BRIROTO.GUI.DsiWizards
{
	/// <summary>
	/// Toolbar button that offers setup wizards only for supported drives that are not safety
	/// drives.
	/// </summary>
	public class DsiWizardsActionButton : WizardsActionButton, ICatalogObject
	{
		internal const string IDsiWizardsActionButton = "3EBC4524-E227-42EA-9704-773DB338CC95";
		#region SupportControl: Member Variables
		Module module;
		#endregion SupportControl: Member Variables

		// constructors
		public DsiWizardsActionButton() : base()
		{
		}

		#region SupportControl: Overrides
		#region SupportControl: Optional Overrides of base class methods
		public override ModulePort CurrentModulePort
		{
			get
			{
				return base.CurrentModulePort;
			}
			set
			{
				base.CurrentModulePort = value;

				if (m_wizardBrowser.IsNull()) {
					Supported = false;  // SupportControl: If not supported, don't do anything
					return;
				}

				// Determine if the current module is supported
				if (value.Module is Module) {
					module = (value.Module as Module);

                    if (module.Data_ContainsKey<IDsiParameters>()) {
                        IDsiDeviceInfo node = module.Data_GetValue<IDsiDeviceInfo>();
                        bool isSafetyDrive = node.SupportBits.LastRead.Value_Data.IsBitSetUInt16(DsiSupportBits.Supports_300V_Drive);
                        if (isSafetyDrive) {
                            Supported = false; // only use for non safety drives
                            return;
                        }
                    } else {
                        Supported = false;
                        return;
                    }
				} else {
					Supported = false;
					return;
				}

                // Only a supported Module reaches this point, and it is what is passed to HasWizards.
                try
                {
                    Supported = (m_wizardBrowser as IWizardBrowser2).IsNotNull() && ((IWizardBrowser2) m_wizardBrowser).HasWizards(module, UdcHostAppType.BeltTension, UDCHost);
                }
                catch (FileNotFoundException fileNotFound)
                {
                    // If somehow the dll went missing between running HasWizards and trying to get a list of wizards
                    Supported = false;
                    fileNotFound.ToString(); // Avoids compiler warning about unused variable
                }
			}
		}
		#endregion SupportControl: Optional Overrides of base class methods

		protected override void LaunchWizardBrowser()
		{
			UDCHost.SetHelpContext("Wizards");

			// Launch wizard browser		
			if ((m_wizardBrowser as IWizardBrowser2).IsNotNull()) {

				// This flag is true for a connected drive when the host supports the online
				// emulator; it selects the copy-and-approve path below.
				bool loadedNodeIsOnline = module.Node.Connection.IsConnected && UDCHost.SupportBits.IsBitSetUInt32(UDCHostSupportBits.SupportsOnlineEmulator);
				bool loadedNodeIsOffline = module.Node.Connection.IsWhollyOffline() && UDCHost.SupportBits.HasBit(UDCHostSupportBits.SupportsOfflineEmulator) && ((IDsiNode)(object)module.Node).IsMultiDrive;

				Module moduleToModify = module;
				// The wizard edits a child cache copy, so nothing reaches the base data until the
				// differences are approved or none are found.
				if (loadedNodeIsOnline) {
					module.Node.CreateChildCache();
					moduleToModify = module.ChildCache;
				}

				((IWizardBrowser2) m_wizardBrowser).LaunchWizardBrowser(Win32Window, moduleToModify, UdcHostAppType.BeltTension, UDCHost);

				// Offline multi-drive setups reload their required values from the primary module
				// after the wizard runs, when it holds Modbus data.
				if (loadedNodeIsOffline && moduleToModify.Node.PrimaryModule.Data_TryGetValue<IDsiCommModbus>(out var modbusObj)) {
					modbusObj.LoadRequiredMultidriveValues();
				}

				if (loadedNodeIsOnline) {
					// Differences are taken between the base node and its child cache after the
					// wizard has made its edits.
					UploadSummaryInfo summaryInfo = UploadSummaryInfo.DetermineDiffs((IDsiNode)(object)module.Node, (IDsiNode)(object)module.Node.ChildCache);
					if (summaryInfo.ContainsNetworkAddressDiffs || summaryInfo.ContainsIoDiffs || summaryInfo.ContainsPortDiffs) {
						UploadSummaryWindow window = new UploadSummaryWindow();
						window.Init(summaryInfo, UDCHost);
						// ShowDialog returns a nullable bool; only an explicit true pushes the
						// copy, so cancelling or closing the window discards the wizard's changes.
						bool? pushToOnline = window.ShowDialog();
						if (pushToOnline == true) {
							module.Node.ChildCache.PushAllDataToBaseCache(LoadConfigOptions.Hardware);
						}
					}
					else // no warnings, push all data 
					{
                        module.Node.ChildCache.PushAllDataToBaseCache(LoadConfigOptions.Hardware);
					}
					// The child cache is separated whether or not the data was pushed, so a
					// declined change set is dropped here.
					module.Node.SeparateChildCache(true);
				}
			}
			else {
				m_wizardBrowser.LaunchWizardBrowser(Win32Window, module, UdcHostAppType.BeltTension);
			}
		}
		#endregion SupportControl: Overrides

		public ICatalogObject CloneWithoutData()
		{
			return new DsiWizardsActionButton();
		}
	}
}
