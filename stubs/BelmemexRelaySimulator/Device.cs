// Stand-in for the BELMEMEX relay (a CR30 at firmware 8.1) and the device data layer that the
// editor's host would register: the relay's configuration objects, its metadata, the device profiles
// made from the metadata of the relays it knows, and its online session. The relay keeps whatever is downloaded to it and answers uploads from that.
using System;
using System.Collections.Generic;
using System.Linq;
using TORLELIX.ModelInterface;
using TORLELIX.ModelInterface.Common;
using TORLELIX.ModelInterface.Comms;
using TORLELIX.Utility;

namespace BelmemexRelaySimulator
{
    /// <summary>
    /// The configuration objects of a CR30 project or relay.
    /// </summary>
    public class DeviceConfiguration : IDeviceConfiguration
    {
        private readonly Dictionary<string, CipFile> objects_ = new Dictionary<string, CipFile>();

        public DeviceConfiguration()
        {
            Add(new CipFile(CIPDefConsts.CIP_IOConfigFileA, SafetyFileKind.IO_CFG, 1, new string[0]));
            Add(new CipFile(CIPDefConsts.CIP_APPConfigPart1FileA, SafetyFileKind.APP_CFG_PART1, 1, new string[0]));
            Add(new CipFile(CIPDefConsts.CIP_APPConfigPart2FileA, SafetyFileKind.APP_CFG_PART2, 1, new string[0]));
            Add(new CipFile(CIPDefConsts.CIP_MiscFile, SafetyFileKind.DIG_COMM_CFG, 0, new string[0]));
            List<string> aliasNames = new List<string> { FBAliasesFileFullNames.Revision };
            aliasNames.AddRange(Enumerable.Range(0, 24).Select(i => string.Format(FBAliasesFileFullNames.SMFAliasFormat, i)));
            aliasNames.AddRange(Enumerable.Range(0, 16).Select(i => string.Format(FBAliasesFileFullNames.SOFAliasFormat, i)));
            Add(new CipFile(CIPDefConsts.CIP_FunctionBlockAliasFile, SafetyFileKind.DIG_COMM_CFG, 0, aliasNames));
            Add(new CipFile(CIPDefConsts.CIP_SerialPortObj, SafetyFileKind.DIG_COMM_CFG, 0, new string[0]));
        }

        /// <summary>
        /// The relay the project is downloaded to, once connected.
        /// </summary>
        public SimulatedRelay Relay { get; set; }

        public event EventHandler ConfigurationChanged;

        private void Add(CipFile file)
        {
            objects_[file.Key] = file;
        }

        public List<IConfigObject> DeviceConfig
        {
            get { return objects_.Values.Cast<IConfigObject>().ToList(); }
        }

        public List<IConfigObject> SafetyConfig
        {
            get
            {
                return new[] { CIPDefConsts.CIP_IOConfigFileA, CIPDefConsts.CIP_APPConfigPart1FileA, CIPDefConsts.CIP_APPConfigPart2FileA }
                    .Select(k => (IConfigObject)objects_[k]).ToList();
            }
        }

        public IConfigObject GetCIPObj(string key)
        {
            CipFile file;
            return objects_.TryGetValue(key, out file) ? file : null;
        }

        public bool DownloadSafetyConfig()
        {
            if (Relay == null)
            {
                return false;
            }
            foreach (IConfigObject file in SafetyConfig)
            {
                Relay.Store((CipFile)file);
            }
            return true;
        }

        public void OnConfigurationChanged(object sender, EventArgs e)
        {
            EventHandler handler = ConfigurationChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }

    public class DeviceMetaData : IDeviceMetaData
    {
        public string CatalogId { get { return "440C-CR30-22BBB"; } }

        public MajorMinorRevision BelmemexFWRevision { get { return new MajorMinorRevision(8, 1); } }

        public string FunctionBlockDefinitionFileName { get { return "CR30_FunctionDef_V8"; } }

        public uint SMFMaxInstanceCount { get { return 24; } }

        public uint SOFMaxInstanceCount { get { return 16; } }

        public int SlotCount { get { return 2; } }

        public IList<ISlotMetaData> Slots
        {
            get { return new ISlotMetaData[] { new SlotMetaData(19), new SlotMetaData(35) }; }
        }

        public bool IsFeatureSupported(FeatureMatrix feature)
        {
            return true;
        }
    }

    /// <summary>
    /// The host's device profiles, made from the metadata of the relays it knows: each catalog id once, with the
    /// firmware revisions of its relays.
    /// </summary>
    public class DeviceProfileManager : IDeviceProfileManager
    {
        private readonly IDeviceMetaData[] devices_;

        public DeviceProfileManager(params IDeviceMetaData[] devices)
        {
            devices_ = devices;
        }

        public List<DeviceUniqueKey> GetSupportedDevices()
        {
            return devices_.Select(d => d.CatalogId).Distinct().Select(id => new DeviceUniqueKey(id, null)).ToList();
        }

        public IDeviceProfile GetDeviceProfile(string catalogId)
        {
            return new DeviceProfile { SupportedFirmwareRevisions = devices_.Where(d => d.CatalogId == catalogId).Select(d => d.BelmemexFWRevision).ToList() };
        }

        public List<string> GetDependencyKeys(string catalogId)
        {
            throw new NotSupportedException();
        }

        private class DeviceProfile : IDeviceProfile
        {
            public List<MajorMinorRevision> SupportedFirmwareRevisions { get; set; }
        }
    }

    public class SlotMetaData : ISlotMetaData
    {
        public SlotMetaData(int inputStartIndex)
        {
            InputStartIndex = inputStartIndex;
        }

        public int InputStartIndex { get; private set; }
    }

    public class DeviceDataManager : IDeviceDataManager
    {
        public DeviceDataManager(DeviceConfiguration configuration, IDeviceMetaData metaData)
        {
            ActiveDeviceConfiguration = configuration;
            ActiveDeviceMetaData = metaData;
        }

        public IDeviceConfiguration ActiveDeviceConfiguration { get; private set; }

        public IDeviceMetaData ActiveDeviceMetaData { get; private set; }
    }

    /// <summary>
    /// The relay: stored copies of the files downloaded to it, its system status and mode.
    /// After a safety download its reverted copies are ready to be read back.
    /// </summary>
    public class SimulatedRelay
    {
        private readonly Dictionary<string, CipFile> stored_ = new Dictionary<string, CipFile>();

        public SimulatedRelay()
        {
            SystemStatus = new CipFile(CIPDefConsts.CIP_SystemStatusFile, SafetyFileKind.DIG_COMM_CFG, 0,
                new[] { SystemStatusFullNames.DeviceMode, SystemStatusFullNames.SafetyConfigState, SystemStatusFullNames.AcknowledgementState });
            SetStatus(SystemStatusFullNames.DeviceMode, (int)SystemStatusValueConsts.DeviceModes.Config);
            SetStatus(SystemStatusFullNames.SafetyConfigState, (int)SystemStatusValueConsts.RevertStates.NOT_READY);
            SetStatus(SystemStatusFullNames.AcknowledgementState, (int)SystemStatusValueConsts.AckStates.READY);
        }

        /// <summary>
        /// Null when the relay has no password.
        /// </summary>
        public string Password { get; set; }

        public CipFile SystemStatus { get; private set; }

        private void SetStatus(string name, int value)
        {
            SystemStatus.GetCIPDataType(name).Value = value.ToString();
        }

        public void Store(CipFile file)
        {
            if (file.Key == CIPDefConsts.CIP_SystemStatusFile)
            {
                SystemStatus.CopyFrom(file);
                return;
            }
            stored_[file.Key] = file.Copy();
            if (file.FileKind != SafetyFileKind.DIG_COMM_CFG)
            {
                SetStatus(SystemStatusFullNames.SafetyConfigState, (int)SystemStatusValueConsts.RevertStates.READY);
            }
        }

        public CipFile Read(string key)
        {
            if (key == CIPDefConsts.CIP_SystemStatusFile)
            {
                return SystemStatus.Copy();
            }
            CipFile file;
            return stored_.TryGetValue(key, out file) ? file.Copy() : null;
        }
    }

    /// <summary>
    /// The online session to a relay found at Path among the relays on the simulated network.
    /// </summary>
    public class OnlineSession : IOnlineSession
    {
        private readonly IDictionary<string, SimulatedRelay> network_;
        private readonly DeviceConfiguration project_;
        private SimulatedRelay relay_;
        private bool authenticated_;

        public OnlineSession(IDictionary<string, SimulatedRelay> network, DeviceConfiguration project, string path)
        {
            network_ = network;
            project_ = project;
            Path = path;
        }

        public string Path { get; set; }

        public bool IsOnline { get { return relay_ != null; } }

        public bool IsConnected { get { return relay_ != null; } }

        public bool IsConnAuthenticated { get { return relay_ != null && (relay_.Password == null || authenticated_); } }

        public bool IsPasswordSupportted { get { return relay_ != null && relay_.Password != null; } }

        public bool IsUserQuotaExceeded { get { return false; } }

        public event EventHandler<StateChangedEventArgs> DeviceStateChanged;

        public event EventHandler<DiagnosticDataChangedEventArgs> DiagnosticDataChanged;

        public event EventHandler<OnlineChangeEventArgs> IsOnlineChanged;

        public bool SelectOnlinePath()
        {
            return Path != null && network_.ContainsKey(Path);
        }

        public bool ConnectToDevice()
        {
            SimulatedRelay relay;
            if (Path == null || !network_.TryGetValue(Path, out relay))
            {
                return false;
            }
            relay_ = relay;
            project_.Relay = relay;
            RaiseOnlineChanged();
            return true;
        }

        public void GoOffline()
        {
            relay_ = null;
            authenticated_ = false;
            project_.Relay = null;
            RaiseOnlineChanged();
        }

        public bool VerifyPassword(string password, ref string errorMessage)
        {
            if (relay_ == null)
            {
                errorMessage = "Not connected.";
                return false;
            }
            authenticated_ = relay_.Password == null || relay_.Password == password;
            errorMessage = authenticated_ ? string.Empty : "Wrong password.";
            return authenticated_;
        }

        public bool IsDeviceInMode(SystemStatusValueConsts.DeviceModes mode)
        {
            return relay_ != null &&
                (int)relay_.SystemStatus.GetCIPDataType(SystemStatusFullNames.DeviceMode).RealValue == (int)mode;
        }

        public bool UploadConfiguration(List<IConfigObject> configuration)
        {
            if (relay_ == null)
            {
                return false;
            }
            foreach (CipFile file in configuration.OfType<CipFile>())
            {
                CipFile stored = relay_.Read(file.Key);
                if (stored != null)
                {
                    file.CopyFrom(stored);
                }
            }
            return true;
        }

        public IConfigObject UploadCIPObject(string key)
        {
            return relay_ == null ? null : relay_.Read(key);
        }

        public IConfigObject UploadRevertedCIPObject(string key)
        {
            return UploadCIPObject(key);
        }

        public bool DownloadCIPObject(IConfigObject configObject)
        {
            CipFile file = configObject as CipFile;
            if (relay_ == null || file == null)
            {
                return false;
            }
            relay_.Store(file);
            return true;
        }

        private void RaiseOnlineChanged()
        {
            EventHandler<OnlineChangeEventArgs> handler = IsOnlineChanged;
            if (handler != null)
            {
                handler(this, new OnlineChangeEventArgs(IsOnline));
            }
        }
    }
}
