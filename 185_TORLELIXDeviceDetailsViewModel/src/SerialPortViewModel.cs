namespace TORLELIX.DeviceDetailsViewModel
{
    using System;
    using System.ComponentModel;
    using TORLELIX.ModelInterface;
    using TORLELIX.ModelInterface.Common;
    using TORLELIX.ModelInterface.View;

    /// <summary>
    /// View model of the serial port page: the communication driver of one instance of the
    /// device's serial port object.
    /// </summary>
    public class SerialPortViewModel : IViewModel, INotifyPropertyChanged
    {
        private readonly ICIPObject serialPort_;
        private ICIPAttribute comDriver_;
        private ushort instance_;

        public SerialPortViewModel(IDeviceConfiguration configuration, IDeviceMetaData metaData, ushort instance)
        {
            MetaData = metaData;
            if (configuration != null)
            {
                serialPort_ = configuration.GetCIPObj(CIPDefConsts.CIP_SerialPortObj) as ICIPObject;
            }

            Instance = instance;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IDeviceMetaData MetaData { get; private set; }

        /// <summary>
        /// The serial port instance shown; changing it reads that instance's attributes.
        /// </summary>
        public ushort Instance
        {
            get { return instance_; }
            set
            {
                instance_ = value;
                Attach(serialPort_ == null ? null : serialPort_.GetInstanceAttribute(SerialPortConstants.ComDriverId, value));
                OnPropertyChanged("Instance");
                OnPropertyChanged("ComDriver");
            }
        }

        public Array Drivers
        {
            get { return Enum.GetValues(typeof(SerialPortValueConstants.eDriver)); }
        }

        public bool IsAvailable
        {
            get { return comDriver_ != null; }
        }

        public SerialPortValueConstants.eDriver ComDriver
        {
            get
            {
                return comDriver_ == null
                    ? SerialPortValueConstants.eDriver.Disabled
                    : (SerialPortValueConstants.eDriver)comDriver_.DataType.RealValue;
            }
            set
            {
                if (comDriver_ != null && value != ComDriver)
                {
                    comDriver_.DataType.Value = ((int)value).ToString();
                }
            }
        }

        public void Clear()
        {
            Attach(null);
        }

        private void Attach(ICIPAttribute attribute)
        {
            if (comDriver_ != null)
            {
                comDriver_.ValueChanged -= ComDriver_ValueChanged;
            }

            comDriver_ = attribute;
            if (comDriver_ != null)
            {
                comDriver_.ValueChanged += ComDriver_ValueChanged;
            }

            OnPropertyChanged("IsAvailable");
        }

        private void ComDriver_ValueChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("ComDriver");
        }

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
