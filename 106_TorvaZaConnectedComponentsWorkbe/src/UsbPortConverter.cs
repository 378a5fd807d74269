/*
 * Copies the USB port driver's State, Status, Suspend, BusSpeed and Mode from the source object to
 * the working object, both found under the feature's first CIP GUID. If either object is missing,
 * nothing is copied. The returned message list is always empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    public class UsbPortConverter : FeatureConverterBase 
    {
        public UsbPortConverter()
        {
        }

        public override List<OutputMessage> Convert(ControllerFeature feature, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig)
        {
            outputMsgs.Clear();

            // First throws InvalidOperationException if the feature lists no CIP GUIDs.
            Guid uniqueGuid = feature.CIPGuids.First();

            USBComDriverObject srcUsbo = srcConfig.GetConfigObject(uniqueGuid) as USBComDriverObject;
            USBComDriverObject destUsbo = ControllerChangeHelper.GetWorkingConfigObject(uniqueGuid) as USBComDriverObject;

            if (srcUsbo != null && destUsbo != null)
            {
                // Only these five properties are carried over; anything else on the working driver
                // object stays as the new controller defines it.
                destUsbo.State = srcUsbo.State;
                destUsbo.Status = srcUsbo.Status;
                destUsbo.Suspend = srcUsbo.Suspend;
                destUsbo.BusSpeed = srcUsbo.BusSpeed;
                destUsbo.Mode = srcUsbo.Mode;

            }

            return outputMsgs;
        }
    }
}
