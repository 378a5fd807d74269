/*
 * Copies the clock settings from a source configuration into the working controller objects. The
 * status file's FreeRunClock and the real-time clock's DateTime are each copied only when both the
 * source and the working object exist with the expected type. No messages are ever added, so the
 * list it returns is always empty.
 */
using System;
using System.Collections.Generic;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    public class DateTimeConverter : FeatureConverterBase
    {
        #region IFeatureConverter Members

        public override List<OutputMessage> Convert(ControllerFeature feature, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig)
        {
            // outputMsgs is the inherited list that is returned; clearing it first keeps messages
            // from an earlier call out of this result.
            outputMsgs.Clear();

            SystemStatus srcStatus = srcConfig.GetConfigObject(SuperTDBConstants.GUID_StatusFile) as SystemStatus;
            // The target is the working object from ControllerChangeHelper, not destConfig, which
            // this method leaves untouched.
            SystemStatus destStatus = ControllerChangeHelper.GetWorkingConfigObject(SuperTDBConstants.GUID_StatusFile) as SystemStatus;

            if (srcStatus != null && destStatus != null)
            {
                destStatus.FreeRunClock = srcStatus.FreeRunClock;
            }

            RealTimeClock srcWallClock = srcConfig.GetConfigObject(SuperTDBConstants.GUID_RTCFile) as RealTimeClock;
            RealTimeClock destWallClock = ControllerChangeHelper.GetWorkingConfigObject(SuperTDBConstants.GUID_RTCFile) as RealTimeClock;

            if (srcWallClock != null && destWallClock != null)
            {
                destWallClock.DateTime = srcWallClock.DateTime;
            }

            return outputMsgs;
        }

        #endregion
    }
}
