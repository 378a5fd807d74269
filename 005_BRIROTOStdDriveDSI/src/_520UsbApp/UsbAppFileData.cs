/*
 * Plain data holders with no behavior: UsbAppFileData groups a Drive and a Peripheral
 * UsbAppFileModule, and each module keeps its DsiId, parameter values, custom groups and
 * DeviceLogix byte data.
 */
using System.Collections.Generic;
namespace BRIROTO.StdDrive.DSI._520UsbApp
{
    public class UsbAppFileData
    {
        public const byte PeripheralPort = 2;
        
        public UsbAppFileModule Drive { get; set; }
        public UsbAppFileModule Peripheral { get; set; }
    }
    
    public class UsbAppFileModule
    {
        public DsiId ID { get; set; }
        /// <summary>
        /// SortedList keeps entries ordered by key, so enumeration yields them in ascending key
        /// order, and adding a duplicate key throws.
        /// </summary>
        public SortedList<ushort,ushort> ParameterData { get; private set; }
        public SortedList<byte, UsbAppFileCustomGroup> CustomGroups { get; private set; }
        public List<byte> DeviceLogixBlob { get; private set; }
        /// <summary>
        /// Each inner list is a separate byte sequence, kept in insertion order.
        /// </summary>
        public List<List<byte>> DeviceLogixMessages { get; private set; }
        
        public UsbAppFileModule()
        {
            ParameterData = new SortedList<ushort, ushort>();
            CustomGroups = new SortedList<byte, UsbAppFileCustomGroup>();
            DeviceLogixBlob = new List<byte>();
            DeviceLogixMessages = new List<List<byte>>();
        }
    }

    public class UsbAppFileCustomGroup
    {
        public string Name { get; set; }
        public List<ushort> Elements { get; private set; }
        
        public UsbAppFileCustomGroup()
        {
            Name = string.Empty;
            Elements = new List<ushort>();
        }
    }
}
