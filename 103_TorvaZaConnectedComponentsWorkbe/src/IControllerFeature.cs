using System;
using System.Collections.Generic;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    /// <summary>
    /// Interface for accessing a Controller Feature item.
    /// A descendant is to represent such an item.
    /// Since some features have limiting CIP object comparison operators,
    /// each descendant decides the correct comparison operator and calls the CIP object
    /// comparison delegate in the ControllerSupport.
    /// </summary>
    internal interface IControllerFeature
    {
        /// <summary>
        /// Gets a unique identifier for this Controller feature.
        /// Typically this is (but does not have to be) the name of the
        /// class registered with the ControllerFactory. The Id must be
        /// unique for each controller feature.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets the converter id. The controller features SimpleConverter, CIPConverter and FeatureUpgrader
        /// classes are used by FeatureConvertorBase. This property allows features to
        /// extend their associate builder classes with either common implementation code (base converter)
        /// and specific conversion code (inherited converters). These inherited converters are
        /// identical named as the ControllerFeatures they work with. This allows the
        /// design to call the proper converter based on the values of this converter id.
        /// </summary>
        string FeatureConverterId { get; }

        /// <summary>
        /// Gets the configurability of this controller feature of a target controller
        /// </summary>
        bool IsConfigurable { get; }

        /// <summary>
        /// Gets the collection of unique CIP Guids that are supported by the controller feature.
        /// </summary>
        IEnumerable<Guid> CIPGuids { get; }

        /// <summary>
        /// Gets the collection of supported targets for this controller feature.
        /// </summary>
        IEnumerable<string> TargetsSupported { get; }
    }
}
