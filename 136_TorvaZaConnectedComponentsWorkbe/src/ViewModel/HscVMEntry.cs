namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel
{
    using System.ComponentModel;

    /// <summary>
    /// - This is a helper class for HscViewModel. It will have - string for displaying in the
    /// combobox on the view and provides the corresponding viewmodel class for the HSC 
    /// </summary>
    public class HscVMEntry : INotifyPropertyChanged
    {
        /// <summary>
        /// Notifies on every set, even when the value does not change.
        /// </summary>
        private bool _isComboBoxItemEnabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="HscVMEntry"/> class.
        /// </summary>
        public HscVMEntry()
        {
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the display message as a string.
        /// </summary>
        public string DisplayMessage { get; set; }

        /// <summary>
        /// Gets or sets the viewmodel for corresponding comboBoxItem
        /// </summary>
        public object ViewModel { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the HSC comboBox item is enabled.
        /// </summary>
        public bool IsComboBoxItemEnabled
        {
            get
            {
                return _isComboBoxItemEnabled;
            }

            set
            {
                _isComboBoxItemEnabled = value;
                NotifyPropertyChanged("IsComboBoxItemEnabled");
            }
        }

        /// <summary>
        /// Raise property changed event based on property name.
        /// </summary>
        /// <param name="propertyName"> Property name </param>
        protected void NotifyPropertyChanged(string propertyName)
        {
            // Copying the handler first keeps a subscriber removed on another thread from leaving
            // a null delegate between the check and the call.
            PropertyChangedEventHandler temp = PropertyChanged;
            if (temp != null)
            {
                PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
                temp(this, e);
            }
        }

        /// <summary>
        /// Represents the current instance of class HscVMEntry.
        /// </summary>
        /// <returns>Current instance of class HscVMEntry.</returns>
        public override string ToString()
        {
            // The combo box shows this text when no item template is set.
            return DisplayMessage;
        }
    }
}
