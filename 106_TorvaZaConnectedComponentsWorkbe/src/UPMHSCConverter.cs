using System;
using System.Linq;
using System.Collections.Generic;
using SELDALOR.Micro800.Motion;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using SELDALOR.CCWShellUtilities;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
	/// <summary>
	/// Convert UPM HSC Feature
	/// </summary>
	public class UPMHSCConverter : FeatureConverterBase
	{
		#region variables

		// Physical slot index begins from 1
		private const Int32 PhysicalSlotIndexBase = 1;

		// By default, the feedback axis is unpaired
		private const Boolean PairedFlagDefaultValue = false;

		// By default, the feedback axis is unpaired, so paired axis id value is 0
		private const UInt16 PairedPTODefaultValue = 0;

		// Index of the slot being converted
		private Int32 currentSlotIndex;

		// Source controller configuration
		private ControllerConfiguration sourceControllerConfig;
		#endregion

		/// <summary>
		/// Override the feature convert logic
		/// </summary>
		/// <param name="destConfig">Destination controller configuration</param>
		/// <param name="feature">The feature to convert</param>
		/// <param name="slotIndex">Index of the slot</param>
		/// <param name="srcConfig">Source controller configuration</param>
		/// <returns>List of convert messages</returns>
		public override List<OutputMessage> Convert(ControllerFeature feature, Int32 slotIndex, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig)
		{
			// Convert can run once per slot on the same instance, so messages from the previous
			// call are dropped before new ones are collected.
			this.outputMsgs.Clear();

			// Every lookup below reads these fields, so they must be set before any helper runs.
			this.currentSlotIndex = slotIndex;
			this.sourceControllerConfig = srcConfig;

			// IO configuration need do conversion first
			ConvertIOConfig();

			// BugFix 1179448
			ConstructDestHSCMotionObj(ref destConfig);
			// The feedback axis step comes after the HSC step and the IO step, and only this step
			// adds messages to the result.
			outputMsgs.AddRange(ConstructDestFBMotionObj(ref destConfig));

			return outputMsgs;
		}

		/// <summary>
		/// Get the UPM HSC info in the current being configured controller
		/// </summary>
		/// <param name="controllerConfig">The being configured controller</param>
		/// <returns>The HSC info</returns>
		private MotionHSCInfo GetSpecificSlotHSCInfo(ControllerConfiguration controllerConfig)
		{
			// Get hsc motion CIP object
			MotionHSCApplicationCIP uPMotionCipObj = GetSpecificMotionHSCObj(controllerConfig);
			if (uPMotionCipObj == null)
			{
				// Never enter this case
				return null;
			}

			// Get the specific slot HSC info
			Int32 physicalSlotIndex = this.currentSlotIndex + PhysicalSlotIndexBase;
			// SlotID is physical and 1-based while currentSlotIndex is 0-based, so slot index 0
			// matches SlotID 1. Null means this slot has no HSC entry.
			MotionHSCInfo hscInfo = uPMotionCipObj.ConfiguredMotionHSC.FirstOrDefault(configuredHSC => configuredHSC.SlotID == physicalSlotIndex);

			return hscInfo;
		}

		/// <summary>
		/// Get MotionHSCApplicationCIP object
		/// </summary>
		/// <param name="controllerConfig">Controller Configuration</param>
		/// <returns>MotionHSCApplicationCIP object</returns>
		private MotionHSCApplicationCIP GetSpecificMotionHSCObj(ControllerConfiguration controllerConfig)
		{
			return controllerConfig.CIPObjects.FirstOrDefault(obj => obj.GetGuid() == SuperTDBConstants.GUID_MotionHSCApplicationCIP) as MotionHSCApplicationCIP;
		}

		/// <summary>
		/// Get the UPM Feedback axis info in the being configured source controller config
		/// </summary>
		/// <param name="controllerConfig">The being configured source controller</param>
		/// <returns>The FBAxis info</returns>
		private FBAxis GetSpecificSlotFBAxis(ControllerConfiguration controllerConfig)
		{
			// Get feedback motion CIP object
			CIPFBMotion fbMotion = GetSpecificFeedbackMotionObj(controllerConfig);
			if (fbMotion == null)
			{
				// Never fall into this case.
				return null;
			}

			// Get the specific slot FBAxis info
			Int32 physicalSlotIndex = this.currentSlotIndex + PhysicalSlotIndexBase;
			// Null here means the slot has no configured feedback axis, and the caller then leaves
			// the destination unchanged.
			FBAxis fbAxis = fbMotion.ConfiguredFBAxis.FirstOrDefault(configuredHSC => configuredHSC.SlotID == physicalSlotIndex);

			return fbAxis;
		}

		/// <summary>
		/// Get CIPFBMotion object
		/// </summary>
		/// <param name="controllerConfig">Controller Configuration</param>
		/// <returns>CIPFBMotion object</returns>
		private CIPFBMotion GetSpecificFeedbackMotionObj(ControllerConfiguration controllerConfig)
		{
			return controllerConfig.CIPObjects.FirstOrDefault(obj => obj.GetGuid() == SuperTDBConstants.GUID_CIPFBMotion) as CIPFBMotion;
		}

		/// <summary>
		/// Construct dest HSC Motion object
		/// </summary>
		/// <param name="destConfig">Destination controller configuration</param>
		private void ConstructDestHSCMotionObj(ref ControllerConfiguration destConfig)
		{
			// Get the source HSC motion obj for specified slot
			MotionHSCInfo srcHSCInfo = GetSpecificSlotHSCInfo(this.sourceControllerConfig);
			// BugFix 1179448
			// When the oringal uPM HSC feature configured in Idenficiation Mode(no info for the oringal feature
			// stored in project XML file)
			if (srcHSCInfo == null)
			{
				// Must take the Identification Mode as default behavior. BugFix 1179448
				ForceIdentificationMode();
				// No HSC entry in the source, so the source mode can't be copied and the working
				// configuration is set to CIP Identification instead.
				return;
			}

			// Get the destination HSC motion object
			MotionHSCApplicationCIP destHscMotionCipObj = GetSpecificMotionHSCObj(destConfig);
			if (destHscMotionCipObj == null)
			{
				// With the same device type, it always has the same CIP objects. Therefore, it should
				// not fall into here.
				return;
			}

			// Get the destination HSC motion info
			MotionHSCInfo destHSCInfo = GetSpecificSlotHSCInfo(destConfig);
			// The destination starts with the source mode, and the Micro820 checks below may
			// override it before the axis is added.
			eMotionHscMode destHSCMode = srcHSCInfo.MotionHSCApplicationMode;
			if (destHSCInfo == null)
			{
				// Micro820 device does not support Python Identification mode.  Must switch to CIP Identification
				// BugFix 1149588
				if (IsMicro820Controller())
				{
					destHSCMode = eMotionHscMode.Identification_CIP;
				}

				// The destination has no HSC axis for this slot yet, so one is added directly and
				// nothing needs removing.
				destHscMotionCipObj.AddHscAxis(this.currentSlotIndex, destHSCMode);

				// Python Identification mode needs delete the IOConfig when switching between CIP and Python mode.
				DeleteIOConfigForIdentificationMode(destHSCMode);
				return;
			}

			// Backup Fix Bug 1074136
			// No need to remove the HSC object when the two controllers support the same slot to ensure the
			// motion tags are same and keep the value switching the controllers
			if ((destHSCInfo.MotionHSCAxisID == srcHSCInfo.MotionHSCAxisID) &&
			    (destHSCInfo.MotionHSCApplicationMode == srcHSCInfo.MotionHSCApplicationMode))
			{
				// Python Identification mode needs delete the IOConfig when switching between CIP and Python mode.
				DeleteIOConfigForIdentificationMode(destHSCMode);
				// Same axis ID and mode, so the existing destination object is kept. This keeps
				// the motion tags and their values unchanged.
				return;
			}

			// Remove the destination HSC CIP object, add a new HSC CIP object into the destination controller.
			destHscMotionCipObj.RemoveHscAxis(this.currentSlotIndex);

			// Micro820 device does not support Python Identification mode.  Must switch to CIP Identification
			// BugFix 1149588
			if (IsMicro820Controller())
			{
				destHSCMode = eMotionHscMode.Identification_CIP;
			}

			// Remove comes before add so the slot never holds two HSC axes.
			destHscMotionCipObj.AddHscAxis(this.currentSlotIndex, destHSCMode);

			// Python Identification mode needs delete the IOConfig when switching between CIP and Python mode.
			DeleteIOConfigForIdentificationMode(destHSCMode);
		}

		/// <summary>
		/// Delete IOConfig for Identification Mode
		/// </summary>
		/// <param name="currentHSCMode">HSC mode</param>
		/// <remarks>
		/// The graphics related things are actually handled by HSC Config Presenter. However, the presenter
		/// is working for new device, coverter is working for ctrl change case.
		/// </remarks>
		private void DeleteIOConfigForIdentificationMode(eMotionHscMode currentHSCMode)
		{
			// Only CIP Identification removes the IO module of the slot. Other modes leave the IO
			// configuration alone.
			if (currentHSCMode == eMotionHscMode.Identification_CIP)
			{
				// This is the working destination configuration, not the source that
				// ConvertIOConfig reads from.
				IOConfig ioConfig = ControllerChangeHelper.GetWorkingConfigObject(SuperTDBConstants.GUID_IOConfig) as IOConfig;
				// BugFix 1151969
				if (ioConfig == null)
				{
					return;
				}

				// Delete a relative IOConfig object due to entering Identification mode .
				ioConfig.DeleteUPModule(this.currentSlotIndex);

			}
		}

		/// <summary>
		/// The catalog ID comes from the controller being changed to, not the source configuration.
		/// </summary>
		private Boolean IsMicro820Controller()
		{
			String deviceCatlogId = ControllerChangeHelper.GetControllerCatalogID();
			return SuperTDB.IsMicro820Controller(deviceCatlogId);
		}

		/// <summary>
		/// Construct dest FeedbackMotion CIPObject
		/// </summary>
		/// <param name="destConfig">Destination Controller Config</param>
		/// <returns>Output message list</returns>
		private List<OutputMessage> ConstructDestFBMotionObj(ref ControllerConfiguration destConfig)
		{
			List<OutputMessage> outputMessages = new List<OutputMessage>();

			// get Feedback axis configuration information for the specified slot
			FBAxis srcFBAxis = GetSpecificSlotFBAxis(this.sourceControllerConfig);
			if (srcFBAxis == null)
			{
				// Never enter this case
				return outputMessages;
			}

			// get destination CIPFBMotion object
			CIPFBMotion destFBMotion = GetSpecificFeedbackMotionObj(destConfig);
			if (destFBMotion == null)
			{
				// Enter this case, when the original uPM module does not support Motion. For example: from
				// 2080LC50-24QWB to 2080LC50-24QWBR.
				return outputMessages;
			}

			// DO this before deleting the old one. To write out the warning message more elegant
			outputMessages.AddRange(InitializePairedValue(srcFBAxis));

			// This runs after InitializePairedValue, so the pairing fields on srcFBAxis are
			// already final when it is copied.
			FBAxis destFBAxis = GetSpecificSlotFBAxis(destConfig);
			if (destFBAxis == null)
			{
				// The source axis object itself is added to the destination, so any pairing reset
				// done above carries over with it.
				destFBMotion.AddFBAxis(srcFBAxis);
				MotionConfigPresenter.Instance.CreateFeedbackAxisVariable(srcFBAxis);

				return outputMessages;
			}

			// The old axis and its variable are deleted before the source ones are created. This
			// avoids two axes on one slot, or a variable left behind.
			destFBMotion.RemoveFBAxis(destFBAxis);
			MotionConfigPresenter.Instance.DeleteFeedbackAxisVariable(destFBAxis);

			destFBMotion.AddFBAxis(srcFBAxis);
			MotionConfigPresenter.Instance.CreateFeedbackAxisVariable(srcFBAxis);

			return outputMessages;
		}

		/// <summary>
		/// When the feedback axis is paired, need validation during the conversion from the source controller
		/// to the target controller
		/// 1. Whether the target controller supports Micro800 Motion or not
		/// 2. Whether the PTO axis of the source controller paired feedback axis exists in the target controller
		/// </summary>
		/// <param name="originalFBAxisInfo">Original Feedback Axis Info</param>
		/// <returns>Output message list</returns>
		private List<OutputMessage> InitializePairedValue(FBAxis originalFBAxisInfo)
		{
			List<OutputMessage> outputMessages = new List<OutputMessage>();

			// When the original feedback axis is not paired, return
			if (originalFBAxisInfo.PairingFlag == false)
			{
				return outputMessages;
			}

			// Get the Micro800 Motion CIPObject of target controller configuration
			CIPMotion destCIPMotion = ControllerChangeHelper.GetWorkingConfigObject(SuperTDBConstants.GUID_CIPMotion) as CIPMotion;
			if (destCIPMotion == null)
			{
				// With no motion object on the target, the pairing can't be kept, so it is cleared
				// and a warning is returned.
				return HandleTargetNotSupportMotion(originalFBAxisInfo);
			}

			// When the target controller does not have PTO axis matches the original paired PTO axis
			if (IsPairedPTOAxisExist(destCIPMotion, originalFBAxisInfo) == false)
			{
				// The paired PTO has no match on the target. The pairing is cleared so the axis
				// doesn't point at an axis that isn't there.
				return ResetPairedFlag(originalFBAxisInfo);
			}

			return outputMessages;
		}

		/// <summary>
		/// Handle the case when the target controller does not support Micro800 Motion
		/// </summary>
		/// <param name="originalFBAxisInfo">The original FeedbackAxis info</param>
		/// <returns>OutputMessage list</returns>
		private List<OutputMessage> HandleTargetNotSupportMotion(FBAxis originalFBAxisInfo)
		{
			// Reset to unpaired flag
			List<OutputMessage> outputMessages = new List<OutputMessage>();
			// This changes the source axis object in place. The object is later added to the
			// destination, so the destination gets unpaired values.
			originalFBAxisInfo.PairingFlag = PairedFlagDefaultValue;
			originalFBAxisInfo.PairedPtoID = PairedPTODefaultValue;

			OutputMessage noCIPMotionMsg = new OutputMessage(String.Format(PresentationAndUIRes.ControllerChangeTargetNotSupportMotionCaption, ControllerChangeHelper.GetControllerCatalogID(), originalFBAxisInfo.Name), MessageType.Warning);
			outputMessages.Add(noCIPMotionMsg);
			return outputMessages;
		}

		/// <summary>
		/// Handle the case when the paired PTO axis does not exist in the target controller
		/// </summary>
		/// <param name="originalFBAxisInfo">The original FeedbackAxis info</param>
		/// <returns>OutputMessage list</returns>
		private List<OutputMessage> ResetPairedFlag(FBAxis originalFBAxisInfo)
		{
			// Reset to unpaired flag
			List<OutputMessage> outputMessages = new List<OutputMessage>();
			originalFBAxisInfo.PairingFlag = PairedFlagDefaultValue;
			originalFBAxisInfo.PairedPtoID = PairedPTODefaultValue;

			// This resets the same fields as HandleTargetNotSupportMotion, but the warning text
			// differs.
			OutputMessage noCIPMotionMsg = new OutputMessage(String.Format(PresentationAndUIRes.ControllerChangeAxisNumberSmallCaption, originalFBAxisInfo.Name), MessageType.Warning);
			outputMessages.Add(noCIPMotionMsg);
			return outputMessages;
		}

		/// <summary>
		/// Validate whether the target controller supports the source paired feedback axis or not
		/// </summary>
		/// <param name="targetCIPMotion">The Micro800 Motion CIPObject of target controller configuration</param>
		/// <param name="originalFBAxisInfo">The original FeedbackAxis info</param>
		/// <returns>Supported or not</returns>
		private Boolean IsPairedPTOAxisExist(CIPMotion targetCIPMotion, FBAxis originalFBAxisInfo)
		{
			CIPMotion srcCIPMotion = this.sourceControllerConfig.CIPObjects.FirstOrDefault
				(obj => obj.GetGuid() == SuperTDBConstants.GUID_CIPMotion) as CIPMotion;
			if (srcCIPMotion == null)
			{
				// Without source motion data the old PTO can't be looked up, so the pairing is
				// treated as not carried over.
				return false;
			}

			// Whether existing the destination PTO axis LogicalAxisId equals the original PTO axis LogicalAxisId .
			UInt16? destPTOLogicalAxisId = GetDestLogicalAxisId(srcCIPMotion, targetCIPMotion, originalFBAxisInfo.PairedPtoID);
			if (destPTOLogicalAxisId == null)
			{
				return false;
			}

			// Backup Fix Bug 1119684
			// The old Controller BOOT.XML stored the PTO name. The pairing id can be looked up
			// from more accurate info.
			originalFBAxisInfo.PairedPtoID = destPTOLogicalAxisId.Value;

			return true;
		}

		/// <summary>
		/// Get destination logical axis id
		/// </summary>
		/// <param name="srcCIPMotion">Source controller configuration</param>
		/// <param name="destCIPMotion">Destination controller configuration</param>
		/// <param name="srcLogicalAxisID">source logical axis id</param>
		/// <returns>destination logical axis id</returns>
		private UInt16? GetDestLogicalAxisId(CIPMotion srcCIPMotion, CIPMotion destCIPMotion, UInt16 srcLogicalAxisID)
		{
			// To get source paired logical axis id
			CIPMotion.Axis srcPTOAxisItem = srcCIPMotion.ConfiguredAxis.FirstOrDefault(srcMotionItem=>srcMotionItem.LogicalAxisId == srcLogicalAxisID);
			// PairedPtoID points at no configured source axis, so there is nothing to match by
			// name.
			if (srcPTOAxisItem == null)
			{
				return null;
			}

			foreach (CIPMotion.Axis destMotionItem in destCIPMotion.ConfiguredAxis)
			{
				// Names are compared ignoring case. The PTO IDs must also be equal, unless the
				// target axis is unassigned. The first match wins.
				if (string.Equals(srcPTOAxisItem.Name, destMotionItem.Name, StringComparison.OrdinalIgnoreCase) &&
				   (srcPTOAxisItem.Pto.MotionPtoId == destMotionItem.Pto.MotionPtoId || destMotionItem.IsAxisUnAssigned))
				{
					return destMotionItem.LogicalAxisId;
				}
			}

			return null;
		}

		/// <summary>
		/// Python FS-II HSC has to be set to Identification mode before setting the I/O channel pins to HSC channel pins. It is only required if I/O channel is being set as HSC channel.
		/// </summary>
		private void ForceIdentificationMode()
		{
			// Get hsc motion CIP object
			MotionHSCApplicationCIP uPMotionCipObj = ControllerChangeHelper.GetWorkingConfigObject(SuperTDBConstants.GUID_MotionHSCApplicationCIP) as MotionHSCApplicationCIP;
			if (uPMotionCipObj == null)
			{
				return;
			}

			// Lookup is by physical slot ID, the same as in GetSpecificSlotHSCInfo, but on the
			// working configuration.
			Int32 physicalSlotIndex = this.currentSlotIndex + PhysicalSlotIndexBase;
			MotionHSCInfo hscInfo = uPMotionCipObj.ConfiguredMotionHSC.FirstOrDefault(configuredHSC => configuredHSC.SlotID == physicalSlotIndex);
			if (hscInfo == null)
			{
				return;
			}

			// The existing entry is changed in place rather than removed and added again.
			hscInfo.MotionHSCApplicationMode = eMotionHscMode.Identification_CIP;

			DeleteIOConfigForIdentificationMode(eMotionHscMode.Identification_CIP);
		}

		/// <summary>
		/// Convert IO configuration of UPMHSC
		/// </summary>
		private void ConvertIOConfig()
		{
			// A missing source IOConfig is not checked here, so ioConfig is assumed present for a
			// slot that has this feature.
			IOConfig ioConfig = this.sourceControllerConfig.GetConfigObject(SuperTDBConstants.GUID_IOConfig) as IOConfig;
			IOObjectUP srcUPModule = ioConfig.FindModule(IOObjectStructureElement.eIOType.UPModule, this.currentSlotIndex) as IOObjectUP;
			if (srcUPModule == null)
			{
				// Never enter this case
				return;
			}

			// need set IOConfig for UnPlugged module
			IOConfig destIOConfig = ControllerChangeHelper.GetWorkingConfigObject(SuperTDBConstants.GUID_IOConfig) as IOConfig;
			if (destIOConfig == null)
			{
				return;
			}

			// This runs before the HSC step, because DeleteIOConfigForIdentificationMode may then
			// delete the same module again.
			destIOConfig.AddUPModule(srcUPModule);
		}
	}
}
