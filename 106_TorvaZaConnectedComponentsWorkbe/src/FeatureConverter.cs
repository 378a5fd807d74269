/*
 * Declares the contracts for controller-change conversion: one supplies a controller's
 * configuration objects, resource name and TDB info. The other converts a feature from a source
 * configuration into a destination configuration.
 */
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using System;
using System.Collections.Generic;

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    public interface IConfigurationProvider
    {
        List<InfoModelBase.ICIPConfigObject> GetConfigObjects();
        string GetResourceName();
        ControllerTDBInfo GetControllerTDBInfo();
    }

    public interface IFeatureConverter
    {
        List<OutputMessage> Convert(ControllerFeature feature, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig);
        List<OutputMessage> Convert(ControllerFeature srcFeature, ControllerFeature destFeature, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig);
        /// <summary>
        /// Each overload returns messages to log; destConfig is by reference, so it may be
        /// replaced.
        /// </summary>
        List<OutputMessage> Convert(ControllerFeature feature, int slotIndex, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig);
    }
}
