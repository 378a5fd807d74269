/*
 * Base for DPI module data that ties each module to its device's info and language classes. The
 * sealed Initialize fetches both from the owner and stops with the first failed init result,
 * checking info before language. Otherwise it delegates to the subclass's InitializeDpi. Port,
 * IsRealDevice and IsVirtualDevice forward to DeviceInfo, so they work only after Initialize has
 * assigned it. CanWrite first consults the node's last write-enabled result and defers to the base
 * check only when that result succeeded.
 */
using System;
using System.Diagnostics;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Alarms;
using BRIROTO.StdDrive.DPI.Device;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.DeviceLanguage;
using BRIROTO.StdDrive.DPI.DragAndDrop;
using ElnoVan;
using ElnoVan.EDS;
using BRIROTO.StdDrive.DPI.DataMap;
using BRIROTO.StdDrive.DPI.Faults;
using BRIROTO.StdDrive.DPI.Monitor;
using BRIROTO.StdDrive.DPI.IndirectAddressing;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.Discreta;
using BRIROTO.StdDrive.DPI.Sources;
using BRIROTO.StdDrive.DPI.ASIM;
using BRIROTO.StdDrive.DPI.Sources.VirtualSources;
using BRIROTO.StdDrive.DPI.ASIM.DataInfo;
using BRIROTO.StdDrive.DPI.Identity;
using BRIROTO.StdDrive.DPI.Identity.DeviceName;
using BRIROTO.StdDrive.DPI.Identity.DeviceDescription;
using System.Xml;
using BRIROTO.DataModel.Storage;
using ElnoVan.Serialization;

namespace BRIROTO.StdDrive.DPI
{
    /// <summary>
    /// Abstract class for all dpi module data
    /// </summary>
    public abstract class DpiModuleData : ModuleData, IDpiModuleData
    {
        #region CONSTANTS
        public static readonly Version VersionDdbV1 = new Version(0, 1);
        public static readonly Version VersionDdbV2 = new Version(0, 2);
        public static readonly Version VersionDdbV3 = new Version(0, 3);
        public static readonly Version VersionDdbV4 = new Version(0, 4);
        public static readonly Version VersionDdbV5 = new Version(0, 5);
        public static readonly Version VersionDdbV6 = new Version(0, 6);
        public static readonly Version VersionDdbV7 = new Version(0, 7);
        public static readonly Version VersionDdbV8 = new Version(0, 8);
        public static readonly Version VersionDdbV9 = new Version(0, 9);
        public static readonly Version VersionDdbV10 = new Version(0, 10);

        /// <summary>
        /// The version reported by ObjectVersion below.
        /// </summary>
        public static readonly Version Version1 = new Version(1, 0);
        #endregion

        #region PROPERTIES
        // overridden
        protected override Version ObjectVersion { get { return Version1; } }
        public override CanWorkResult CanWrite()
        {
            // Uses the last read value of the node's write-enabled state; no new read is made
            // here.
            ResultInfo result = this.Node.WriteEnabled.LastRead.Value_Data.WriteResult;
            CanWorkResult cwr;
            // This subtype is checked before IsSuccess and assigned as the result directly,
            // whatever its success state.
            if( result is OnlyClearFaultsResult )
            {
                cwr = (OnlyClearFaultsResult)result;
            }
            else
            {
                if( !result.IsSuccess )
                {
                    // Any other failure becomes a CanWorkResult built from its error message.
                    cwr = new CanWorkResult(result.ErrorMessage);
                }
                else
                {
                    cwr = base.CanWrite();
                }
            }
            return cwr;
        }
        /// <summary>
        /// Sealed, so no subclass can skip the device-info and language checks before its own
        /// InitializeDpi runs.
        /// </summary>
        protected sealed override ResultInfo Initialize(MelvizaModuleDataStore loadObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
        {
            DeviceInfo = base.Owner.Data_GetValue<IDpiDeviceInfoClass>();
            DeviceLanguage = base.Owner.Data_GetValue<IDpiDeviceLanguageClass>();
            if( !DeviceInfo.InitResult.IsSuccess )
            {
                didInitializeFrom = InitializeFrom.None;
                return DeviceInfo.InitResult;
            }
            if( !DeviceLanguage.InitResult.IsSuccess )
            {
                didInitializeFrom = InitializeFrom.None;
                return DeviceLanguage.InitResult;
            }
            // The subclass sets didInitializeFrom itself. The two early exits above set it to
            // None.
            return InitializeDpi(loadObject, loadNode, progressTask, canInitializeFrom, out didInitializeFrom);
        }
        #endregion

        #region IDpiModuleData
        public IDpiDeviceInfoClass DeviceInfo { get; private set; }
        public IDpiDeviceLanguageClass DeviceLanguage { get; private set; }
        /// <summary>
        /// Identifier of the port and node. This address will remain constant even if the device is removed -And- the same port and node address are populated by another
        /// </summary>
        public DpiPort Port { [DebuggerStepThrough] get { return DeviceInfo.Port; } }
        /// <summary>
        /// This is a node tied to a remote device (There can be multible drives associated with the same node)
        /// </summary>
        public BRIROTO.StdDrive.DPI.Node.IDpiNode Node { [DebuggerStepThrough] get { return base.Node as BRIROTO.StdDrive.DPI.Node.IDpiNode; } }
        /// <summary>
        /// Forwards to DeviceInfo, so it is valid only once Initialize has set that property.
        /// </summary>
        public Boolean IsRealDevice { [DebuggerStepThrough] get { return DeviceInfo.IsRealDevice; } }
        public Boolean IsVirtualDevice { [DebuggerStepThrough] get { return DeviceInfo.IsVirtualDevice; } }
        #endregion

        #region INTERNALS
        /// <summary>
        /// Subclass initialization, called only when device info and language initialized
        /// successfully.
        /// </summary>
        protected abstract ResultInfo InitializeDpi(MelvizaModuleDataStore loadObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom);

        /// <summary>
        /// The GUID identifies the module's data kind. DpiAlarms passes its interface GUID here.
        /// </summary>
        public DpiModuleData(Guid dataGuid) : base(dataGuid) { }
        #endregion overrides
    }
}
