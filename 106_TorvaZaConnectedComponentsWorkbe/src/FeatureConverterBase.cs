#region

using System.Collections.Generic;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

#endregion

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    #region IFeatureConverter

    /// <summary>
    /// This class defines a pluggable converter interface. All the clients which
    /// inherits from IFeatureConverter are expected to implement this interface.
    /// </summary>
    public interface IFeatureConverter
    {
        /// <summary>
        /// This method converts the src cip information to the dest compatible according to the mapping rules.
        /// For example, copies digital I/O status from micro810 to micro830.
        /// </summary>
        /// <returns>The string that error and warning conversion messages.</returns>
        List<OutputMessage> Convert(ControllerFeature feature, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig);

        /// <summary>
        /// This method converts the src cip information of an upgrading feature to the dest feature.
        /// </summary>
        /// <returns>The string that error and warning conversion messages.</returns>
        List<OutputMessage> Convert(ControllerFeature feature, ControllerFeature destFeature, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig);
    }
    #endregion

    /// <summary>
    /// Base implementation which various converters derive from.
    /// To implement a converter, derive from FeatureConverterBase
    /// and override the Convert method.
    /// </summary>
    public abstract class FeatureConverterBase : IFeatureConverter
    {
        /// <summary>
        /// Shared across calls on the same converter instance; subclasses must clear it before
        /// reuse.
        /// </summary>
        protected readonly List<OutputMessage> outputMsgs = new List<OutputMessage>();

        #region IFeatureConverter Members

        /// <summary>
        /// Default converts nothing and returns the shared, possibly non-empty list.
        /// </summary>
        public virtual List<OutputMessage> Convert(ControllerFeature feature, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig)
        {
            return outputMsgs;
        }

        /// <summary>
        /// Default for upgrading features returns a fresh empty list instead of the shared one.
        /// </summary>
        public virtual List<OutputMessage> Convert(ControllerFeature feature, ControllerFeature destFeature, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig)
        {
            return new List<OutputMessage>();
        }

        #endregion
    }
}
