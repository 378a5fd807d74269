namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using InfoModelBase;
    using SELDALOR.UI.Framework;

    /// <summary>
    /// Brief tag description for UPMChannelsPresenters
    /// </summary>
    public abstract class UPMChannelsPresenter : UPModulePresenter
    {
        public const string IsInputEnabledPropID = "IsInputEnabled";

        /// <summary>
        /// Constructor for UPM channels presenters base class
        /// </summary>
        public UPMChannelsPresenter(int slot)
            : base(slot)
        {
            // Channel properties are defined only when IO data exists; otherwise ChannelProperties
            // stays null, so callers must check for null.
            if (this.IsDataAvailable)
            {
                this.ChannelProperties = new List<IndexedPropDescriptor>();
                this.DefineChannelProperties(this.ChannelProperties);
                foreach (var prop in this.ChannelProperties)
                {
                    this.SupportedProperties.Add(prop);
                }
            }
        }

        /// <summary>
        /// Define channel properties for a channel module
        /// </summary>
        /// <param name="properties">list of properties to define</param>
        protected abstract void DefineChannelProperties(IList<IndexedPropDescriptor> properties);

        public int NumChannels
        {
            get
            {
                // Only IO modules have channels; any other module type reports zero, e.g. 4 inputs
                // plus 2 outputs gives 6.
                if (this.UPModule is IUPIOModule)
                {
                    var ioModule = (IUPIOModule)this.UPModule;
                    return ioModule.NumInputConfigChan + ioModule.NumOutputConfigChan;
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets a list of channel properties for this presenter
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IList<IndexedPropDescriptor> ChannelProperties { get; private set; }

        protected bool IsDataAvailable
        {
            get
            {
                return this.IOObjectUP != null
                       && this.IOObjectUP.DataElement != null
                       && this.IOObjectUP.DataElement.Data != null
                       && this.IOObjectUP.DataElement.Data.Length > 0;
            }
        }
    }
}
