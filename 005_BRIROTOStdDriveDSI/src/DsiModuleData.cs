using System.Xml;
using BRIROTO.DataModel;
using BRIROTO.DataModel.AddIns;
using BRIROTO.DataModel.Storage;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// Generic implementation of Standard Drive ModuleData Objects using DSI.
    /// </summary>
    public abstract class DsiModuleData : ModuleData, IDsiModuleData
    {
        /// <summary> 
        /// Constructor.
        /// </summary>
        /// <param name="dataGuid">GUID assigned to distinguish the implementation.</param>
        public DsiModuleData(System.Guid dataGuid) : base(dataGuid)
        { }
        /// <summary>
        /// Version identifier for data objects derived from DsiModuleData.
        /// Needs to be modified by changes in saving format.
        /// </summary>
        public static readonly System.Version Version1 = new System.Version(1, 0);
        /// <summary>
        /// Version 1.0 for the PF 520 Communication Objects/Assemblies views which were based off
        /// the PF 525. The PF 520 needs new ScopeEditors that this Version specifies.
        /// </summary>
        public static readonly System.Version Version2_PF520 = new System.Version(2, 0);
        /// <summary>
        /// Current version number.
        /// </summary>
        protected override System.Version ObjectVersion { get { return Version1; } }
        /// <summary>
        /// Generic DSI Data Object implementations. Calls the generic Initialize then
        /// InitializeDsi for more DSI specific initializing.
        /// </summary>
        /// <param name="loadObject">Object storing stored object data for initialization. Can be null.</param>
        /// <param name="loadNode">XML object storing stored object data for initialization. Is null if loadObject is not null.</param>
        /// <param name="progressTask">Task for initializing</param>
        /// <param name="canInitializeFrom">Permissions granted that ModuleData can use.</param>
        /// <param name="didInitializeFrom">Permissions actually used by ModuleData.</param>
        /// <returns></returns>
        protected sealed override ResultInfo Initialize(MelvizaModuleDataStore loadObject, XmlNode loadNode,
            ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
        {
            // DeviceInfo is set before the derived initialization runs, so InitializeDsi and Port
            // can rely on it. The method is sealed so derived classes cannot skip this step.
            this.DeviceInfo = Owner.Data_GetValue<IDsiDeviceInfo>();
            return InitializeDsi(loadObject, loadNode, progressTask, canInitializeFrom, out didInitializeFrom);
        }
        /// <summary>
        /// Initialization for implementations.
        /// </summary>
        /// <param name="loadObject">Object storing stored object data for initialization. Can be null.</param>
        /// <param name="loadNode">XML object storing stored object data for initialization. Is null if loadObject is not null.</param>
        /// <param name="progressTask">Task for initializing</param>
        /// <param name="canInitializeFrom">Permissions granted that ModuleData can use.</param>
        /// <param name="didInitializeFrom">Permissions actually used by ModuleData.</param>
        /// <returns></returns>
        protected abstract ResultInfo InitializeDsi(MelvizaModuleDataStore loadObject, XmlNode loadNode,
            ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom);
        /// <summary>
        /// Gets device information for the device this is attached to.
        /// </summary>
        public IDsiDeviceInfo DeviceInfo { get; private set; }
        /// <summary>
        /// Port from device information for the device this is attached to.
        /// </summary>
        public byte Port { [System.Diagnostics.DebuggerStepThrough] get { return DeviceInfo.Port; } }
        /// <summary>
        /// Gets the DSI Node for the device this is attached to.
        /// </summary>
        public IDsiNode Node { [System.Diagnostics.DebuggerStepThrough] get { return base.Node as IDsiNode; } }
    }
}
