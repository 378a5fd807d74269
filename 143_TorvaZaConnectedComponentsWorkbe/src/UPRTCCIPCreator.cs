/*
 * Handles plug-in modules whose physical ID PPICDConstants marks as a real-time clock. Adding one
 * creates nothing. Removing one looks up the RealTimeClock with the RTC file GUID in the
 * DeviceInfo singleton and clears it, and does nothing if no such clock exists.
 */
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    class UPRTCCIPCreator : IUPCIPCreator
    {
        public bool VerifyCondition(IUPModule iUP)
        {
            return PPICDConstants.IsUPRealTimeClock((ushort)iUP.PhysicalID);
        }

        public void AddCIPObject(IUPModule iUP, int slot)
        {
            
        }

        public void RemoveCIPObject(IUPModule iUP, int slot)
        {
            if (VerifyCondition(iUP))
            {
                RemoveRTC();
            }
        }

        protected virtual void RemoveRTC()
        {
            RealTimeClock rtc = GetDeviceInfo().FindObject<RealTimeClock>(i => i.GetGuid() == SuperTDBConstants.GUID_RTCFile);

            if (rtc != null)
            {
                rtc.Clear();
            }
        }

        private IDeviceInfo GetDeviceInfo()
        {
            return DeviceInfo.Instance;
        }
    }
}
