namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.EmbeddedIO
{
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

    /// <summary>
    /// this is the view model class for presentation of one digital input element
    /// used when presenting an 810 device
    /// </summary>
    public class DigitalIOInput810 : IOInputBase
    {
        /// <summary>
        /// Model of the input debounce configuration
        /// </summary>
        private InputDebounceConfigurationElement Model = null;

        /// <summary>
        /// Initializes a new instance of the DigitalIOInput810 class.
        /// </summary>
        /// <param name="parent"> Parent view model base for Digital Input, Analog Input and Digital Input</param>
        /// <param name="model"> Model of Input debounce </param>
        public DigitalIOInput810(EmbeddedIOViewModel parent, InputDebounceConfigurationElement model)
            : base(parent)
        {
            // The model is not null-checked; Filter reads and writes it directly.
            this.Model = model;
        }

        /// <summary>
        /// Gets or sets group number
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// Gets or sets the debounce Filter value of the digital input
        /// </summary>
        public byte Filter
        {
            get
            {
                return this.Model.InputDebounce;
            }

            set
            {
                // Writes and notifies only on a real change, so binding updates with the same
                // value do not mark the configuration dirty.
                if (value != this.Model.InputDebounce)
                {
                    this.Model.InputDebounce = value;
                    this.NotifyPropertyChanged("Filter");
                }
            }
        }
    }
}
