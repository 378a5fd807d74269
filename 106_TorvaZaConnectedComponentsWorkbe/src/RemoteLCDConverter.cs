/*
 * Converts a controller feature by handing it, the source configuration and the destination
 * configuration unchanged to the base converter, which produces all output messages.
 */
using System.Collections.Generic;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    public class RemoteLCDConverter : FeatureConverterBase
    {
        public override List<OutputMessage> Convert(ControllerFeature feature, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig)
        {
            // The destination is forwarded by ref, so any reassignment the base conversion makes
            // reaches this method's caller.
            return base.Convert(feature, srcConfig, ref destConfig);
        }
    }
}
