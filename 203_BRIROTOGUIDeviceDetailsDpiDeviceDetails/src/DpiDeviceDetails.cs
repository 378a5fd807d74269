using System;

using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using ElnoVan;

namespace BRIROTO.GUI.DeviceDetails.DpiDeviceDetails
{
    /// <summary>
    /// The Details tab of the DPI properties: the rows of DeviceDetails, then the serial number,
    /// date of manufacture and user text, read from the DPI device information of the port's
    /// real (else virtual) module.
    /// </summary>
    public class DpiDeviceDetails : DeviceDetails<IDpiDeviceInfoClass>
    {
        protected override string DescriptionOf(IDpiDeviceInfoClass info) { return info.DeviceDescription; }

        protected override string FamilyOf(IDpiDeviceInfoClass info) { return info.FamilyText; }

        protected override string ConfigOf(IDpiDeviceInfoClass info) { return info.ConfigText; }

        protected override BRIROTO.DataModel.Module GetModule()
        {
            DpiPort port = CurrentModulePort.IsNotNull() ? CurrentModulePort.Module as DpiPort : null;
            if (port == null)
            {
                return null;
            }
            return port.Real ?? port.Virtual;
        }

        protected override void AddDeviceRows(IDpiDeviceInfoClass info)
        {
            if (info.SerialNumber.IsNotNull() && info.SerialNumber.IsSupported)
            {
                AddRow("SerialNumber", Read(info.SerialNumber, v => v.ToString("X8")));
            }
            if (info.DateOfManufacture.IsNotNull() && info.DateOfManufacture.IsSupported)
            {
                AddRow("DateOfManufacture", Read(info.DateOfManufacture, v => v.ToShortDateString()));
            }
            if (info.UserText.IsNotNull())
            {
                AddRow("UserText", Read(info.UserText, v => v));
            }
        }

        /// <summary>
        /// The value as last read, read once from the device when it has not been read yet.
        /// </summary>
        private static string Read<TData>(IReadableValue<TData> value, Func<TData, string> format)
        {
            KindredData<TData> data = value.LastRead;
            if (data.IsNull() || data.UtcTimeStamp == DateTime.MinValue)
            {
                ResponseMessage<KindredData<TData>> response = value.SynchronousRead(MessagePriority.Normal);
                if (response.ResultInfo.IsSuccess)
                {
                    data = response.ResponseData;
                }
            }
            return data.IsNotNull() && data.Value_Data != null ? format(data.Value_Data) : string.Empty;
        }
    }
}
