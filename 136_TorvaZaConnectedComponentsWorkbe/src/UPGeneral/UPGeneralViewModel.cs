/*
 * Builds the bindable state for one universal-port plug-in slot: vendor, description, module type,
 * the list of selectable revisions, IO variable lists, and whether the DeviceNet diagnose button
 * and revision-compatibility message show. Configured data comes from a UniversalPortConfig found
 * in device info, cached lazily under a lock on this instance and cleared by UpdateDataObjects.
 * Physical data comes from a UPAutoConfig that is uploaded afresh on every access and is null when
 * offline. Revisions are 16-bit values whose high byte is the major number, and most comparisons
 * use that byte alone. Setting SelectedRevision sends a change request, notifies device info and
 * raises dependent property notifications; online and debug-mode changes re-raise the diagnose and
 * message properties.
 */
using SELDALOR.IOFramework.GenericProfileBasedModule;
using SELDALOR.IOFramework;
using SELDALOR.IOFramework.Variable;
using SELDALOR.IOFramework.Variable.ViewModel;
using SELDALOR.UI.Framework;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.UPGeneral
{
    public class UPGeneralViewModel : DiagnoseViewModelBase
    {
        #region const members

        /// <summary>
        /// Minimum major revision (high byte) for the diagnose button, e.g. 0x0201 has major 2 and
        /// passes, while 0x0105 has major 1 and hides it.
        /// </summary>
        private const UInt16 REVISION_THRESHOLD = 2;

        #endregion

        #region private members

        /// <summary>
        /// Keyed by the localized plug-in category captions; filled once in the constructor.
        /// </summary>
        private Dictionary<string, List<InfoModelBase.IUPModule>> upModules = new Dictionary<string, List<InfoModelBase.IUPModule>>();
        /// <summary>
        /// Configured port object, null until UniversalPortConfigObject first reads it and reset to
        /// null by UpdateDataObjects.
        /// </summary>
        private UniversalPortConfig _universalPortConfig;
        /// <summary>
        /// Holds the most recent upload result; overwritten on each read of UPAutoConfigObject.
        /// </summary>
        private UPAutoConfig _upAutoconfig;
        #endregion

        #region Constructor
        /// <summary>
        /// slot is zero-based and indexes the Modules arrays; DisplayModuleSlot adds one for
        /// display.
        /// </summary>
        public UPGeneralViewModel(int slot)
        {
            ModuleSlot = slot;

            SetEnableDirtyMonitor(true);

            List<InfoModelBase.IUPModule> commsModules, analogModules, digitalModules, specialtyModules;
            // The out parameters come back in the order analog, comms, digital, specialty, so the
            // dictionary adds below match them by variable name, not by position.
            UPConfigPresenterExtensions.GroupModulesFromTdb(slot, out analogModules, out commsModules, out digitalModules, out specialtyModules);

            // Dictionary.Add throws on a duplicate key, so the four category captions must be
            // distinct strings.
            upModules.Add(SELDALOR.Micro800.Globalization.PresentationAndUIRes.PresentationAndUIAnalogPulgin, analogModules);
            upModules.Add(SELDALOR.Micro800.Globalization.PresentationAndUIRes.PresentationAndUIDigitalPulgin, digitalModules);
            upModules.Add(SELDALOR.Micro800.Globalization.PresentationAndUIRes.PresentationAndUICommunicationPulgin, commsModules);
            upModules.Add(SELDALOR.Micro800.Globalization.PresentationAndUIRes.PresentationAndUISpecialtyPulgin, specialtyModules);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Lookup happens inside the lock so concurrent readers share one instance; a null result
        /// is not cached, so the lookup is retried on the next read.
        /// </summary>
        protected virtual UniversalPortConfig UniversalPortConfigObject
        {
            get
            {
                lock (this)
                {
                    if (_universalPortConfig == null)
                    {
                        _universalPortConfig = GetUniversalPortConfigObject();
                    }

                    return _universalPortConfig;
                }
            }
        }

        /// <summary>
        /// Not cached: every read performs a new upload, so code reading this twice, as
        /// IsSameModule does, uploads twice.
        /// </summary>
        protected virtual UPAutoConfig UPAutoConfigObject
        {
            get
            {
                lock (this)
                {
                    _upAutoconfig = GetOnlineUPAutoConfigObject();
                    return _upAutoconfig;
                }
            }
        }

        public int ModuleSlot { get; private set; }

        public int DisplayModuleSlot { get { return ModuleSlot + 1; } }

        RelayCommand showDiagnoseAction = null;
        /// <summary>
        /// Created on first read and reused; the command parameter is ignored.
        /// </summary>
        public RelayCommand ShowDiagnoseAction
        {
            get
            {
                return showDiagnoseAction ?? (showDiagnoseAction = new RelayCommand((param) =>
                                                                           {
                                                                               ShowDiagnoseControl();
                                                                           }));
            }
        }

        /// <summary>
        /// Resolution order: the two known vendor IDs map to fixed captions, otherwise the generic
        /// IO module registered for vendor, physical ID and module revision supplies the name, and
        /// any missing piece falls through to the unknown caption.
        /// </summary>
        public string VendorName
        {
            get
            {
                if (UniversalPortConfigObject != null && UniversalPortConfigObject.Modules != null)
                {
                    var module = UniversalPortConfigObject.Modules[ModuleSlot];
                    if (module != null)
                    {
                        UInt16 vendorId = module.VendorID;

                        if (vendorId == PPICDConstants.VendorID_RA)
                        {
                            return SELDALOR.Micro800.Globalization.PresentationAndUIRes.AllenBradleyCaption;
                        }

                        if (vendorId == PPICDConstants.VendorID_Spectrum)
                        {
                            return SELDALOR.Micro800.Globalization.PresentationAndUIRes.SpectrumControlCaption;
                        }

                        if (module.UPModule != null)
                        {
                            int phyId = module.UPModule.PhysicalID;
                            int moduleRevision = module.UPModule.ModuleRev;
                            string platfrom;

                            // The as-cast yields null for a module that is not a GenericIOModule,
                            // which also ends at the unknown caption.
                            var genericModule = SELDALOR.IOFramework.IOModuleManager.Instance.GetIOModule(vendorId, (UInt16)phyId, (UInt16)moduleRevision, out platfrom) as GenericIOModule;
                            if (genericModule != null)
                            {
                                return genericModule.VendorName;
                            }
                        }
                    }
                }

                return SELDALOR.Micro800.Globalization.PresentationAndUIRes.PresentationAndUIUnknownValue;
            }
        }

        public string Description
        {
            get
            {
                // Unlike VendorName, this assumes the config object and the slot entry exist; only
                // an empty UPModule is handled, giving an empty string.
                InfoModelBase.IUPModule upModule = UniversalPortConfigObject.Modules[ModuleSlot].UPModule;

                if (upModule == null)
                {
                    return string.Empty;
                }

                return upModule.Description;
            }
        }

        /// <summary>
        /// Rebuilt on every read from up to three sources tried in turn, each used only if the
        /// earlier ones produced nothing.
        /// </summary>
        public IList<UPRevisonDisplayObject> Revisions
        {
            get
            {
                var revisons = new List<UPRevisonDisplayObject>();

                foreach (var element in GetUPElementsFromTDB())
                {
                    UInt16 vendorId = (UInt16)element.GetAttributeValue(MetaDataXMLConstants.VendorID, "0");
                    UInt16 physicalId = (UInt16)element.GetAttributeValue(MetaDataXMLConstants.ModuleID, "0");
                    UInt16 moduleRev = (UInt16)element.GetAttributeValue(MetaDataXMLConstants.ModuleRev, "0");

                    // A TDB element contributes its module revision only when the firmware OS
                    // accepts that vendor, physical ID and revision combination.
                    if (IsValidUpModuleForFwosFromTDB(vendorId, physicalId, moduleRev))
                    {
                        revisons.Add(new UPRevisonDisplayObject(moduleRev));
                    }
                }

                // Any plugin written in 8.0 will have to go here
                if (revisons.Count == 0)
                {
                    InfoModelBase.IUPModule module = UniversalPortConfigObject.Modules[ModuleSlot].UPModule;
                    // Note the argument order here is physical ID first, then vendor ID; a null
                    // result adds nothing.
                    var uPIOModules = IOModuleManager.Instance.GetUPIOModules((UInt16)module.PhysicalID, (UInt16)module.VendorID);

                    if (uPIOModules != null)
                    {
                        foreach (var iu in uPIOModules)
                        {
                            revisons.Add(new UPRevisonDisplayObject(iu.ModuleRevision));
                        }
                    }
                }

                // No record, comes from hard code, module value read from hardware
                // For Micro800 firmware should be 8.0 and lower version
                // For such case, original revision is from hardware
                if (revisons.Count == 0)
                {
                    InfoModelBase.IUPModule module = UniversalPortConfigObject.Modules[ModuleSlot].UPModule;

                    if (module != null)
                    {
                        revisons.Add(new UPRevisonDisplayObject((UInt16)module.ModuleRev));
                    }
                }

                // Sorting uses UPRevisonDisplayObject.CompareTo, which orders descending, e.g.
                // 0x0101, 0x0301, 0x0201 becomes 0x0301, 0x0201, 0x0101.
                revisons.Sort();
                return revisons;
            }
        }

        public UInt16 SelectedRevision
        {
            get
            {
                // Read straight from the configured slot entry, not from the Revisions list.
                return GetRevision();
            }
            set
            {
                // Assigning the current value does nothing, so no change request or notification
                // is raised.
                if (value != GetRevision())
                {
                    // The change request runs before the notifications so bindings re-read after
                    // it; IsDiagnoseButtonVisible depends on the selected major revision.
                    ChangeRevsion(value);
                    OnPropertyChanged("SelectedRevision");

                    NotifyPropertyChanged("IsDiagnoseButtonVisible");
                    NotifyPropertyChanged("VendorName");
                    NotifyPropertyChanged("ModuleType");
                }
            }
        }

        public UInt16 PhysicalRevision
        {
            get
            {
                // Requires an online controller with a successful upload, since UPAutoConfigObject
                // is null otherwise.
                return GetPhsicalRevision();
            }
        }

        public bool IsRevisionsComboxVisible
        {
            get
            {
                // With zero revisions neither the combo box nor the single revision label is
                // visible.
                return Revisions.Count > 1;
            }
        }

        public bool IsDiagnoseButtonVisible
        {
            get
            {
                // All three must hold, e.g. a DeviceNet module with revisions 0x0201 and 0x0101
                // and 0x0201 selected shows the button, but with 0x0101 selected it is hidden.
                return IsDeviceNetModule && IsRevisionsComboxVisible && (GetMajorRevision(SelectedRevision) >= REVISION_THRESHOLD);
            }
        }

        public bool IsRevisionLabelVisible
        {
            get
            {
                return (Revisions.Count == 1);
            }
        }

        public bool IsDiagnoseButtonEnabled
        {
            get
            {
                // Beyond visibility this needs the controller online and debugging, and a
                // comparison result of 0, which also occurs when the physical and configured
                // modules differ.
                return IsDiagnoseButtonVisible && IsOnline && ConnectedControllerInstance.Debugging && (ComparePhysicalAndConfiguredRevision() == 0);
            }
        }

        public bool IsCompatibleMessageLabelVisible
        {
            get
            {
                return IsOnline && !string.IsNullOrEmpty(CompatibleOrNotMessage);
            }
        }

        public bool IsIODataVisible
        {
            get
            {
                // Physical ID 48 from the RA vendor hides IO data outright, before any variable
                // list is built.
                if (GetPhysicalID() == 48 && GetVenderID() == PPICDConstants.VendorID_RA)
                {
                    return false;
                }

                // Each read rebuilds InputData and, if that is empty, OutputData.
                return (InputData != null && InputData.Any()) || (OutputData != null && OutputData.Any());
            }
        }

        public bool IsDeviceNetModule
        {
            get
            {
                // True only for physical ID 34 under the RA vendor ID.
                return (GetPhysicalID() == 34 && GetVenderID() == PPICDConstants.VendorID_RA);
            }
        }

        public string CompatibleOrNotMessage
        {
            get
            {
                return GetDNETRevisionCompatibleOrNotMessage();
            }
        }

        public string ModuleType
        {
            get
            {
                return GetModuleType();
            }
        }

        public string RevisionLabelCaption
        {
            get
            {
                return GetRevisionLabelCaption();
            }
        }
        #endregion

        private string GetRevisionLabelCaption()
        {
            // The access-key variant of the caption is used only when the combo box can take
            // focus.
            if (IsRevisionsComboxVisible)
            {
                return SELDALOR.Micro800.Globalization.PresentationAndUIRes.RevisionCaptionWithColonAndAccessKey;
            }
            else
            {
                return SELDALOR.Micro800.Globalization.PresentationAndUIRes.RevisionCaptionWithColon;
            }
        }

        private string GetModuleType()
        {
            // The type comes from the product type of the first IO module registered for this
            // physical and vendor ID, or the unknown caption when the slot is empty or none are
            // registered.
            InfoModelBase.IUPModule module = UniversalPortConfigObject.Modules[ModuleSlot].UPModule;

            if (module != null)
            {
                var uPIOModules = IOModuleManager.Instance.GetUPIOModules((UInt16)module.PhysicalID, (UInt16)module.VendorID);
                if (uPIOModules.Any())
                {
                    return GetGenericModuleType(UPModuleExtensions.GetUPModuleProductType(uPIOModules[0].ProductType));
                }
            }

            return SELDALOR.Micro800.Globalization.PresentationAndUIRes.PresentationAndUIUnknownValue;
        }

        /// <summary>
        /// Unknown product type maps to the specialty caption, not to the unknown caption; any
        /// unmapped value yields an empty string.
        /// </summary>
        private string GetGenericModuleType(InfoModelBase.UPModuleProductType type)
        {
            switch (type)
            {
                case InfoModelBase.UPModuleProductType.Unknown:
                    return SELDALOR.Micro800.Globalization.PresentationAndUIRes.PresentationAndUISpecialtyPulgin;
                case InfoModelBase.UPModuleProductType.Analog:
                    return SELDALOR.Micro800.Globalization.PresentationAndUIRes.PresentationAndUIAnalogPulgin;
                case InfoModelBase.UPModuleProductType.Digital:
                    return SELDALOR.Micro800.Globalization.PresentationAndUIRes.PresentationAndUIDigitalPulgin;
                case InfoModelBase.UPModuleProductType.Communications:
                    return SELDALOR.Micro800.Globalization.PresentationAndUIRes.PresentationAndUICommunicationPulgin;
                default:
                    return string.Empty;
            }
        }

        private UniversalPortConfig GetUniversalPortConfigObject()
        {
            // May return null, in which case UniversalPortConfigObject tries again on its next
            // read.
            return (DeviceInfoInstance.FindObject<UniversalPortConfig>(SuperTDBConstants.GUID_UPConfig));
        }

        private UPAutoConfig GetOnlineUPAutoConfigObject()
        {
            // A new object each call, returned only when online and AdHocUploadCIPObject reports
            // success, otherwise null.
            UPAutoConfig device = new UPAutoConfig();
            if (IsOnline)
            {
                if (DeviceInfo.AdHocUploadCIPObject(device))
                {
                    return device;
                }
            }
            return null;
        }

        private string GetDNETRevisionCompatibleOrNotMessage()
        {
            try
            {
                // 1 means the physical major is higher than the configured one, -1 lower, and 0
                // yields an empty message that hides the label.
                int flag = ComparePhysicalAndConfiguredRevision();
                if (flag == 1)
                {
                    // The configured revision is shown as its major number only, the physical one
                    // as major.0minor.
                    return string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.DNETRevisionBackwardCompatible, GetMajorRevision(SelectedRevision), GetFormatDisplayRevision(PhysicalRevision));

                }
                else if (flag == -1)
                {
                    return string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.DNETRevisionNotCompatible, GetMajorRevision(SelectedRevision), GetFormatDisplayRevision(PhysicalRevision));
                }
            }
            catch (Exception e)
            {
                Logger.WarnFormat("Failed to get compatible or not message", e);
            }
            return string.Empty;
        }

        /// <summary>
        /// Matches vendor and physical ID only, ignoring revision; false when offline, when the
        /// upload fails, or when either slot entry holds no UPModule.
        /// </summary>
        public virtual bool IsSameModule()
        {
            InfoModelBase.IUPModule configuredModule = UniversalPortConfigObject.Modules[ModuleSlot].UPModule;
            if (UPAutoConfigObject != null)
            {
                InfoModelBase.IUPModule physicalModule = UPAutoConfigObject.Modules[ModuleSlot].UPModule;
                if (configuredModule != null && physicalModule != null)
                {
                    return configuredModule.VendorID == physicalModule.VendorID && configuredModule.PhysicalID == physicalModule.PhysicalID;
                }
            }

            return false;
        }

        public int ComparePhysicalAndConfiguredRevision()
        {
            // Returns 0 when the modules differ or there is at most one revision, so no message
            // appears and the enable check is not blocked.
            if (!IsSameModule() || Revisions.Count <= 1)
            {
                return 0;
            }

            // Only major bytes are compared, e.g. physical 0x0302 against configured 0x0201 gives
            // 3 > 2 and returns 1.
            UInt16 physical = GetMajorRevision(PhysicalRevision);
            UInt16 configured = GetMajorRevision(SelectedRevision);

            if (physical == configured)
            {
                return 0;
            }
            else if (physical > configured)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }

        private UInt16 GetMajorRevision(int revision)
        {
            // High byte of the 16-bit revision, e.g. 0x0205 gives 2.
            return (UInt16)(revision >> 8);
        }

        private string GetFormatDisplayRevision(int revision)
        {
            UInt16 high = GetMajorRevision(revision);
            UInt16 low = (UInt16)(revision & 0xFF);

            // A literal 0 is placed before the low byte, e.g. 0x0205 formats as "2.05".
            return string.Format("{0}.0{1}", high, low);
        }

        /// <summary>
        /// Virtual so a derived class can replace the TDB firmware check.
        /// </summary>
        protected virtual bool IsValidUpModuleForFwosFromTDB(UInt16 venderId, UInt16 physicalId, UInt16 revsion)
        {
            return SuperTDB.Instance.IsValidUPModuleForFWOS(venderId, physicalId, revsion);
        }

        /// <summary>
        /// Elements are looked up by the configured slot's vendor and physical ID.
        /// </summary>
        protected virtual IEnumerable<XElement> GetUPElementsFromTDB()
        {
            return SuperTDB.Instance.GetUPElements(GetVenderID(), GetPhysicalID());
        }

        private UInt16 GetPhysicalID()
        {
            // Taken from the slot entry's ModuleID, not from UPModule.PhysicalID as VendorName
            // uses.
            return UniversalPortConfigObject.Modules[ModuleSlot].ModuleID;
        }

        private UInt16 GetVenderID()
        {
            return UniversalPortConfigObject.Modules[ModuleSlot].VendorID;
        }

        private UInt16 GetRevision()
        {
            return UniversalPortConfigObject.Modules[ModuleSlot].Revision;
        }

        private UInt16 GetPhsicalRevision()
        {
            // Same online precondition as PhysicalRevision.
            return UPAutoConfigObject.Modules[ModuleSlot].Revision;
        }

        private void ChangeRevsion(UInt16 revsion)
        {
            IUPRevisionChanger changer = GetUPRevisionChanger();

            // The current configured revision becomes the source and the requested value the
            // target.
            UPChangeRevisionRequest request = new UPChangeRevisionRequest
            {
                VenderID = GetVenderID(),
                PhysicalID = GetPhysicalID(),
                Slot = ModuleSlot,
                SourceRevision = GetRevision(),
                TargetRevsion = revsion
            };

            changer.ChangeRevision(request);
            // Device info is notified only after the changer has run.
            ConfigurationRefreshed();
        }

        private void ConfigurationRefreshed()
        {
            // Nothing is notified when DeviceInfo.Instance is not a DeviceInfo.
            var devcieInfo = DeviceInfo.Instance as DeviceInfo;
            if (devcieInfo != null)
                devcieInfo.NotifyConfigurationChanged();
        }
        protected virtual IUPRevisionChanger GetUPRevisionChanger()
        {
            return UPConfigPresenter.Instance.UPRevisionChanger;
        }

        public void UpdateDataObjects()
        {
            // When DeviceInfoInstance is null the cache is left as is; the physical object needs
            // no reset because it is never cached.
            if (DeviceInfoInstance != null)
            {
                lock (this)
                {
                    _universalPortConfig = null;
                }
            }
        }

        protected override void ControllerIsOnlineChanged(object sender, EventArgs e)
        {
            base.ControllerIsOnlineChanged(sender, e);

            // These four properties all depend on IsOnline.
            NotifyPropertyChanged("IsCompatibleMessageLabelVisible");
            NotifyPropertyChanged("IsDiagnoseButtonVisible");
            NotifyPropertyChanged("IsDiagnoseButtonEnabled");
            NotifyPropertyChanged("CompatibleOrNotMessage");
        }

        protected override void OnDebugModeChanged(object sender, EventArgs e)
        {
            base.OnDebugModeChanged(sender, e);

            // IsDiagnoseButtonEnabled depends on the controller's Debugging flag, so the same set
            // is re-raised here.
            NotifyPropertyChanged("IsCompatibleMessageLabelVisible");
            NotifyPropertyChanged("IsDiagnoseButtonVisible");
            NotifyPropertyChanged("IsDiagnoseButtonEnabled");
            NotifyPropertyChanged("CompatibleOrNotMessage");
        }

        public override void ShowDiagnoseControl()
        {
            // The diagnose selection state is set first, then the base call shows the control.
            CommonDiagnoseFunction.DiagnoseSelectedPortType = InfoModelBase.DiagnosePortType.DNET;

            //Always the DNET is parent port
            CommonDiagnoseFunction.DiagnoseSelectedSlot = PPICDConstants.COMMSChannelID_INVALID;

            CommonDiagnoseFunction.DeviceNetDiagnoseSourceType = InfoModelBase.DNETDiagnoseSourceType.DeviceListSourceType;
            // The zero-based slot is passed, not DisplayModuleSlot.
            CommonDiagnoseFunction.DeviceNetDiagnoseSelectedSlot = (UInt16)ModuleSlot;

            base.ShowDiagnoseControl();
        }

        // The caller will guarantee the UP Device is not None, so it will not add extra check
        public List<VariableViewModel> InputData
        {
            get
            {
                // The as-cast gives null when the slot's module is not an IUPIOModule; the
                // one-based DisplayModuleSlot is passed, and each read builds a new list.
                return VariableHelper.GetPluginVariableData(UniversalPortConfigObject.Modules[ModuleSlot].UPModule as InfoModelBase.IUPIOModule, UPDeviceTypeConstants.eInputOutput.Input, DisplayModuleSlot);
            }
        }

        public List<VariableViewModel> OutputData
        {
            get
            {
                return VariableHelper.GetPluginVariableData(UniversalPortConfigObject.Modules[ModuleSlot].UPModule as InfoModelBase.IUPIOModule, UPDeviceTypeConstants.eInputOutput.Output, DisplayModuleSlot);
            }
        }
    }
}
