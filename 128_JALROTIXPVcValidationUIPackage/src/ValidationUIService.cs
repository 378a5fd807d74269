using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using JALROTIX.CommonLibrary.Runtime;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using JALROTIX.PVcValidationUIPackage.Interfaces;
using JALROTIX.CommonLibrary.Runtime.TagManager;
using JALROTIX.PVcValidationUIPackage.Interfaces.Events;
using JALROTIX.PVcValidationLibrary.Enumerations;
using JALROTIX.PVcValidationLibrary.TypeConverters;
using JALROTIX.PVcBridgePackage.Interfaces.PVcTagManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcApplicationManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcSettingsPackage;
using JALROTIX.PVcValidationLibrary;

namespace JALROTIX.PVcValidationUIPackage 
{
    /// <summary>
    /// Service behind SValidationUIService: drives the tool window, passes on the runtime
    /// validation events, and adds communication and tag checks to the runtime results.
    /// </summary>
    public class ValidationUIService : IValidationUIService, SValidationUIService
    {
        private PVcValidationUIPackagePackage m_Package;
        private PVcValidationUIPackageEventPublisher m_PVcValidationUIPackageEventPublisher;

        public ValidationUIService(PVcValidationUIPackagePackage package)
        {
            m_Package = package;
            m_PVcValidationUIPackageEventPublisher = new PVcValidationUIPackageEventPublisher();

            // Subscribes only if the bridge service is present when this object is built; if it is
            // missing, runtime validation events are never passed on.
            IPVcEventPublisher pvcBridgeEventPublisher = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcEventPublisher;

            if (pvcBridgeEventPublisher != null)
            {
                EventHandler<EventArgs> runtimeValidationStartedHandler = this.OnRuntimeValidationStarted;
                pvcBridgeEventPublisher.SubscribePVcApplicationManagerEvent<EventArgs>(PVcApplicationManagerEventType.RuntimeValidationStarted, runtimeValidationStartedHandler);

                EventHandler<EventArgs> runtimeValidationCompleteHandler = this.OnRuntimeValidationComplete;
                pvcBridgeEventPublisher.SubscribePVcApplicationManagerEvent<EventArgs>(PVcApplicationManagerEventType.RuntimeValidationComplete, runtimeValidationCompleteHandler);
            }
        }
        
        #region IValidationService Members
        /// <summary>
        /// Creates the window if needed and throws NotSupportedException when no window or frame
        /// comes back; a failing Show also throws.
        /// </summary>
        void IValidationUIService.OpenValidationResults()
        {
            // Get the instance number 0 of this tool window.  This window is single instance so this instance is the only one.  
			// The last flag is set to true so that if the tool window does not exists it will be created.
			ValidationToolWindow window = this.m_Package.FindToolWindow(typeof(ValidationToolWindow), 0, true) as ValidationToolWindow;
			if ((null == window) || (null == window.Frame))
			{
				throw new NotSupportedException(Resources.CanNotCreateWindow);
			}
			
			IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
			Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(windowFrame.Show());

            // The validation tool window is torn off from the application tool window when the validation process runs
            // because the validation control in the validation tool window implements an independent validation process.
            // In order to be easily be located next to the application tool window, the validation tool window is opened as
            // a tabbed tool window.  The validation control continues to display independent of the application tool window.
            IPVcPrjOrgService projectOrganizerService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (projectOrganizerService != null)
            {
                // The application project node is not selected when the validation tool window is opened, so the properties 
                // tool window continues to display the last properties for the selected file until the validation window is closed.  
                // This code sets the validation tool window as the selected tool window in the visual studio shell after the 
                // validation tool window has been diplayed to cause the properties tool window to display the application 
                // properties instead of staying associated with the last selected file in the project.
                IVsHierarchy hierarchy;
                uint itemId;
                projectOrganizerService.GetNodeHierarchy(PVcNodeHierarchy.SLN_HIERARCHY, out hierarchy, out itemId);
                window.TrackNodeSelection(hierarchy, itemId);
            }
        }

        void IValidationUIService.CloseValidationResults()
        {
            // Get the instance number 0 of this tool window.  This window is single instance so this instance is the only one.  
            // Only close the validation results window if it is open.  Do not create a new instance of the tool window if it is closed.
            ToolWindowPane window = this.m_Package.FindToolWindow(typeof(ValidationToolWindow), 0, false);
            if (window != null)
            {
                IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
                Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(windowFrame.Hide());
            }
        }

        /// <summary>
        /// Creates the window if it is missing so results can be shown; returns false when there is
        /// no window or frame, or when the hosted control is not a ValidationControl.
        /// </summary>
        bool IValidationUIService.SetValidationResults(List<ValidationMsg> valResultList)
        {
            bool result = false;

			// Get the instance number 0 of this tool window.  This window is single instance so this instance is the only one.  
			// The last flag is set to true so that if the tool window does not exists it will be created.
			ValidationToolWindow window = this.m_Package.FindToolWindow(typeof(ValidationToolWindow), 0, true) as ValidationToolWindow;
			if ((null == window) || (null == window.Frame))
			{
				return false;
			}
			
			ValidationControl control = window.Window as ValidationControl;
			if (control != null)
			{
				result = control.SetValidationResults(valResultList);
			}
						
			return result;
        }

        void IValidationUIService.ClearValidationResults()
        {
			// Get the instance number 0 of this tool window.  This window is single instance so this instance is the only one.  
			ValidationToolWindow window = this.m_Package.FindToolWindow(typeof(ValidationToolWindow), 0, false) as ValidationToolWindow;
			if ((null == window) || (null == window.Frame))
			{
				throw new NotSupportedException(Resources.CanNotCreateWindow);
			}
			
			ValidationControl control = window.Window as ValidationControl;
			if (control != null)
			{
				control.ClearResults();
			}
        }

		/// <summary>
		/// A handler is only added when T is EventArgs; any other handler type, or any other event
		/// type, is silently ignored.
		/// </summary>
		void IValidationUIService.SubscribePVcValidationEvent<T>(PVcValidationUIPackageEventType eventType, EventHandler<T> handler)
		{
			switch (eventType)
			{
				case PVcValidationUIPackageEventType.ValidationStarted:
					{
						EventHandler<EventArgs> validationStartedEventHandler = handler as EventHandler<EventArgs>;
						if (validationStartedEventHandler != null)
						{
							this.m_PVcValidationUIPackageEventPublisher.ValidationStartedEvent += validationStartedEventHandler;
						}
					}
					break;

				case PVcValidationUIPackageEventType.ValidationComplete:
					{
						EventHandler<EventArgs> validationCompleteEventHandler = handler as EventHandler<EventArgs>;
						if (validationCompleteEventHandler != null)
						{
							this.m_PVcValidationUIPackageEventPublisher.ValidationCompleteEvent += validationCompleteEventHandler;
						}
					}
					break;

				default:
					break;
			}
		}

        /// <summary>
        /// Uses the same EventArgs-only rule as subscribing, so only handlers added there can be
        /// removed.
        /// </summary>
        void IValidationUIService.UnsubscribePVcValidationEvent<T>(PVcValidationUIPackageEventType eventType, EventHandler<T> handler)
        {
			switch (eventType)
			{
				case PVcValidationUIPackageEventType.ValidationStarted:
					{
						EventHandler<EventArgs> validationStartedEventHandler = handler as EventHandler<EventArgs>;
						if (validationStartedEventHandler != null)
						{
							this.m_PVcValidationUIPackageEventPublisher.ValidationStartedEvent -= validationStartedEventHandler;
						}
					}
					break;

				case PVcValidationUIPackageEventType.ValidationComplete:
					{
						EventHandler<EventArgs> validationCompleteEventHandler = handler as EventHandler<EventArgs>;
						if (validationCompleteEventHandler != null)
						{
							this.m_PVcValidationUIPackageEventPublisher.ValidationCompleteEvent -= validationCompleteEventHandler;
						}
					}
					break;

				default:
					break;
			}
        }

        /// <summary>
        /// The results window is opened first, so it is shown even when a service is missing and
        /// false is returned.
        /// </summary>
        bool IValidationUIService.Validate()
        {
            bool rVal = false;

            IValidationUIService validateUiSvc = this;
            validateUiSvc.OpenValidationResults();

            ISettingsService settingsSvc = Package.GetGlobalService(typeof(SSettingsService)) as ISettingsService;
            if (settingsSvc == null)
            {
                return false;
            }

            // Unsaved communication settings are pushed to the runtime before validation so the
            // runtime checks the current settings.
            if (settingsSvc.IsCommsModified() == true)
            {
                settingsSvc.SaveCommsToRuntime();   
            }

            IPVcApplicationManager bridgeAppService = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcApplicationManager;
            if (bridgeAppService == null)
            {
                return false;
            }

            // The outcome arrives later through RuntimeValidationComplete, which adds the
            // communication and tag messages.
            rVal = bridgeAppService.ValidateRTE();
            return rVal;
        }

		#endregion

		#region Call backs

		private void OnRuntimeValidationStarted(object sender, EventArgs args)
		{
			this.m_PVcValidationUIPackageEventPublisher.FireValidationStartedEvent();
		}

		/// <summary>
		/// Adds communication and tag checks to the runtime messages and shows them;
		/// ValidationComplete fires on every exit, including the early return when reading
		/// external tags fails.
		/// </summary>
		private void OnRuntimeValidationComplete(object sender, EventArgs args)
		{
			try
			{
				// This retrieves the validation messages from the runtime.
                IPVcApplicationManager bridgeAppService = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcApplicationManager;
				if (bridgeAppService != null)
				{
					List<ValidationMsg> valMsgList = null;
					bool retVal = bridgeAppService.GetValidationMessages(out valMsgList);
					if (retVal == true)
					{
                        IPVcTagManager bridgeTagManagerService = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcTagManager;
						if (bridgeTagManagerService != null)
						{
                            ISettingsService settingsService = Package.GetGlobalService(typeof(SSettingsService)) as ISettingsService;
                            if (settingsService != null)
                            {
                                // I also need to check comm channels
                                int val2 = 0;
                                string controllerName = string.Empty;
                                settingsService.GetCurrentProtocol(out controllerName);
                                ProtocolEnumConverter protocolEnumConverter = new ProtocolEnumConverter();
                                EnumProtocol protocol;
                                try
                                {
                                    // If the current protocol name cannot be converted, the
                                    // results are not shown and only the complete event is fired.
                                    protocol = (EnumProtocol)(protocolEnumConverter.ConvertFrom(controllerName));
                                }
                                catch (ArgumentException)
                                {
                                    m_PVcValidationUIPackageEventPublisher.FireValidationCompleteEvent();
                                    return;
                                }

                                // Controller address checks apply only to these four protocols;
                                // each controller with an empty address adds message 9001 under
                                // CommunicationSettings.
                                if(protocol == EnumProtocol.SLCABDH || protocol == EnumProtocol.SLCABDHIP || protocol == EnumProtocol.SLCDF1 || protocol == EnumProtocol.ModbusTCPIP)
                                {
                                    List<string> controllerList = null;
                                    // The loop assumes the settings service fills controllerList;
                                    // a null list would throw here and be caught below.
                                    settingsService.GetCurrentControllerList(out controllerList);       //Get currentController list. For SLC, there are 4 controller, ABDH,ABDH_IP,DF1, Modbus.
                                    foreach (string controllerItem in controllerList)
                                    {
                                        string controllerAddress = string.Empty;
                                        settingsService.GetControllerAddress(controllerItem, out controllerAddress);    //For each currentController, get controller address
                                        if (controllerAddress == "")
                                        {
                                            ValidationMsg valMsg = new ValidationMsg();
                                            valMsg.Args = "";
                                            valMsg.MsgId = 9001;     //controller address is empty. Error 9001
                                            valMsg.MsgType = 1;
                                            valMsg.LocationID = "CommunicationSettings";
                                            valMsgList.Add(valMsg);
                                        }
                                    }
                                }
                                
                                List<ExternalTag> tagList;
                                retVal = bridgeTagManagerService.GetExternalTags(out tagList);
                                if (retVal == false)
                                {
                                    // Without external tags, the messages found so far are shown
                                    // and ValidationComplete is fired before returning.
                                    IValidationUIService uiService = this;
                                    uiService.SetValidationResults(valMsgList);
                                    m_PVcValidationUIPackageEventPublisher.FireValidationCompleteEvent();
                                    return;
                                }

                                string controllerType = string.Empty;
                                string controllerAssignment = string.Empty;
				                ControllerEnumConverter controllerEnumConverter;
				                EnumController controller;
                                object advancedSettings;
                                ValidationMsg valMsg2;

				                // Tags with an empty address are skipped; a tag without a
				                // controller is checked against the default controller.
				                foreach (ExternalTag tag in tagList)
				                {
					                if (tag.Address != string.Empty)
					                {
						                controllerType = string.Empty;
						                controllerAssignment = tag.Controller;
						                if (String.IsNullOrEmpty(controllerAssignment))
						                {
							                settingsService.GetDefaultControllerName(out controllerAssignment);
						                }
						                settingsService.GetControllerTypeFromName(controllerAssignment, out controllerType);
						
						                if (String.IsNullOrEmpty(controllerType))
						                {
							                // 3015 is recorded when the controller type cannot be
							                // resolved from the name.
							                val2 = 3015;
						                }
						                else
						                {
							                controllerEnumConverter = new ControllerEnumConverter();
							                try
							                {
								                controller = (EnumController)(controllerEnumConverter.ConvertFrom(controllerType));
							                }
							                catch (ArgumentException)
							                {
								                // break stops checking all remaining tags, not just
								                // this one; the messages found so far are still
								                // shown.
								                break;
							                }
							                advancedSettings = GetAdvancedRules(controllerAssignment, protocol, controller);

							                val2 = ValidationLibrary.ValidateAddress(tag.Address, protocol, controller, (EnumPVcDataType)tag.DataType, advancedSettings);
							                // An Unknown result also ends the loop over all
							                // remaining tags.
							                if (val2 == (int)ValidationError.Unknown)
							                {
								                break;
							                }
						                }

						                if (val2 != (int)ValidationError.NoError)
						                {
							                valMsg2 = new ValidationMsg();
							                // Args holds "name,address", for example "Tank1,N7:0".
							                valMsg2.Args = tag.Name + "," + tag.Address;
							                valMsg2.MsgId = val2;
							                valMsg2.MsgType = 1;
                                            valMsg2.LocationID = "Tags";

							                valMsgList.Add(valMsg2);
						                }
					                }
				                }
				
				                IValidationUIService validationUiService = this;
				                retVal = validationUiService.SetValidationResults(valMsgList);
                            }
                        }

					}
				}
                m_PVcValidationUIPackageEventPublisher.FireValidationCompleteEvent();
			}
			catch(Exception e)
			{
				m_PVcValidationUIPackageEventPublisher.FireValidationCompleteEvent();
			}
		}

        /// <summary>
        /// Builds the rule argument for ValidateAddress; its shape depends on protocol, then
        /// controller. Returns an empty string when settings are unavailable, and null when nothing
        /// matches.
        /// </summary>
        private Object GetAdvancedRules(string controllerName, EnumProtocol eProtocol, EnumController eController)
        {
            Object returnVal = null;

            ISettingsService settingsService = Package.GetGlobalService(typeof(SSettingsService)) as ISettingsService;
            if (settingsService == null)
            {
                return "";
            }

            if (eProtocol == EnumProtocol.ModbusSerial || eProtocol == EnumProtocol.ModbusSerialADV)
            {
                bool bRemoteRack = true;
                bool bUnicastReadMultipleRegs = true;
                settingsService.GetModbusSerialAddressingRules(controllerName, out bRemoteRack, out bUnicastReadMultipleRegs);
                // Flags map true to "0" and false to "1"; remote rack true with multi-register
                // reads false gives "0,1".
                returnVal = (bRemoteRack == true) ? "0," : "1,";
                returnVal += (bUnicastReadMultipleRegs == true) ? "0" : "1";
                return returnVal;
            }

            if (eProtocol == EnumProtocol.ModbusUnsolicited)
            {
                bool bBitAccess = true;
                int nDefaultOffset = 65536;
                settingsService.GetModbusUnsolicitedAddressingRules(controllerName, out nDefaultOffset, out bBitAccess);
                // Yields "flag,0,offset"; for example bit access on with an offset of 65536 gives
                // "0,0,65536".
                returnVal = (bBitAccess == true) ? "0,0," : "1,0,";
                returnVal += nDefaultOffset.ToString();
                return returnVal;
            }

            if (eProtocol == EnumProtocol.ModbusTCPIP)
            {
                bool bRemoteRack = true;
                bool bUnicastReadMultipleRegisters = true;
                string strControllerAddress = string.Empty;
                settingsService.GetModbusEthernetAddressingRules(controllerName, out bRemoteRack, out bUnicastReadMultipleRegisters, out strControllerAddress);
                returnVal = (bRemoteRack == true) ? "0," : "1,";
                returnVal += (bUnicastReadMultipleRegisters == true) ? "0," : "1,";
                returnVal += strControllerAddress;
                return returnVal;
            }

            // Controller rules are reached only when none of the Modbus protocol rules above
            // matched.
            switch (eController)
            {
                case EnumController.WAGO750:
                case EnumController.WAGO767:
                case EnumController.CTM240:
                case EnumController.CPM230:
                    string strControllerAddress = string.Empty;
                    settingsService.GetControllerAddress(controllerName, out strControllerAddress);
                    returnVal = strControllerAddress;
                    return returnVal;
            }

            if (eController == EnumController.PPCR || eController == EnumController.ECOM_CDP || eController == EnumController.FCMII)
            {
                string strControllerAddress = string.Empty;
                settingsService.GetControllerAddress(controllerName, out strControllerAddress);
                returnVal = strControllerAddress;
                return returnVal;
            }

            // Matches any controller enum name that contains "SLC" and returns an
            // SLCControllerSettings object instead of a string.
            if (((eController).ToString()).Contains("SLC"))
            {
                string sControllerAddress = string.Empty;
                settingsService.GetControllerAddress(controllerName, out sControllerAddress);
                List<SLCSlotConfigData> listOfData = null;
                settingsService.GetSLCSlotConfigData(controllerName, out listOfData);

                SLCControllerSettings sltData = new SLCControllerSettings();
                sltData.listSLCConfigData = listOfData;
                sltData.controllerAddress = sControllerAddress;
                returnVal = sltData;
                return returnVal;
            }


            return returnVal;
        }
		#endregion
	}
}
