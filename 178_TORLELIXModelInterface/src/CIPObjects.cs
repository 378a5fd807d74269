using System;

namespace TORLELIX.ModelInterface.Common
{
    /// <summary>
    /// An attribute of a CIP object instance; ValueChanged fires when its value is written.
    /// </summary>
    public interface ICIPAttribute
    {
        ICIPDataType DataType { get; }

        event EventHandler ValueChanged;
    }

    /// <summary>
    /// A CIP object of the device with its instance attributes.
    /// </summary>
    public interface ICIPObject : IConfigObject
    {
        /// <summary>
        /// The attribute of the given instance (1 when not named), or null.
        /// </summary>
        ICIPAttribute GetInstanceAttribute(uint attributeId, ushort instance = 1);
    }

    /// <summary>
    /// Attribute ids of the serial port object.
    /// </summary>
    public static class SerialPortConstants
    {
        public const uint ComDriverId = 1;
    }

    public static class SerialPortValueConstants
    {
        /// <summary>
        /// The communication driver a port runs.
        /// </summary>
        public enum eDriver
        {
            Disabled = 0,
            SLEMultidrop = 1,
            Ethernet = 2
        }
    }
}

namespace TORLELIX.ModelInterface.View
{
    /// <summary>
    /// A view model of a device details page.
    /// </summary>
    public interface IViewModel
    {
        /// <summary>
        /// Releases the events the view model registered.
        /// </summary>
        void Clear();
    }
}
