using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using System;
using System.Collections.Generic;

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    // For UPM serial port converter override to handle the
    // vanilla port or Serial Port 2 object
    public class UPMSerialConverter : SerialPortConverter
    {
        public UPMSerialConverter() : base() { }

        #region IFeatureConverter Members

        public override List<OutputMessage> Convert(ControllerFeature feature, int slotIndex, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig)
        {
            // outputMsgs is shared by calls, so it is cleared first and the returned list is
            // overwritten by the next Convert.
            outputMsgs.Clear();

            //Append the hot-plug slot index to actual CommChannel ID
            //(only when vanilla port or serial port 2 options are selected, actual comm. channel is passed otherwise)
            ushort ChannelID = (ushort)(PPICDConstants.COMMSChannelID_UNIV_SLOT_MIN + slotIndex);
            InternalSerialPortConverter(feature, ChannelID, srcConfig, destConfig);
            return outputMsgs;
        }
        #endregion IFeatureConverter
    }
}
