// Stand-in for the FenleRo communication driver: the drivers, networks and devices it reaches.
// Here they are simulated in-process; each device answers CIP and PCCC requests from its own
// objects, computed from the request.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FenleRo.Driver
{
    /// <summary>
    /// A simulated device with the CIP Identity object (class 1, instance 1).
    /// </summary>
    public class SimulatedDevice
    {
        public string Address;
        public ushort VendorId = 1234;
        public ushort DeviceType = 0x02;
        public ushort ProductCode = 42;
        public byte MajorRevision = 1;
        public byte MinorRevision = 2;
        public ushort Status = 0;
        public uint SerialNumber = 0x12345678;
        public string ProductName = "Simulated Drive";
        /// <summary>The DSI drive this device is (an address entry ending in ":DSI"), else null.</summary>
        public SimulatedDsiDrive DsiDrive;
        /// <summary>The DPI drive this device is (an address entry ending in ":DPI"), else null.</summary>
        public SimulatedDpiDrive DpiDrive;
        /// <summary>The Micro800 controller this device is (an address entry ending in ":M800"), else null.</summary>
        public SimulatedMicro800 Controller;

        public SimulatedDevice(string address)
        {
            Address = address;
            SerialNumber ^= (uint)address.GetHashCode();
        }

        private byte[] GetIdentityAttribute(int attribute)
        {
            switch (attribute)
            {
                case 1: return BitConverter.GetBytes(VendorId);
                case 2: return BitConverter.GetBytes(DeviceType);
                case 3: return BitConverter.GetBytes(ProductCode);
                case 4: return new[] { MajorRevision, MinorRevision };
                case 5: return BitConverter.GetBytes(Status);
                case 6: return BitConverter.GetBytes(SerialNumber);
                case 7:
                    var name = Encoding.ASCII.GetBytes(ProductName);
                    return new[] { (byte)name.Length }.Concat(name).ToArray();
                default: return null;
            }
        }

        /// <summary>
        /// Answers a CIP request: the general status, the extended status words and the reply data.
        /// </summary>
        public byte HandleCip(byte service, byte[] ioi, byte[] data, out ushort[] extendedStatus, out byte[] reply)
        {
            extendedStatus = new ushort[0];
            reply = new byte[0];
            int? classId, instance, attribute;
            if (!ParseIoi(ioi, out classId, out instance, out attribute))
                return 0x04; // path segment error
            if (Controller != null && (classId == SimulatedMicro800.IXLConfigClass || classId == SimulatedMicro800.IXLClass || classId == SimulatedMicro800.PortClass || classId == SimulatedMicro800.FileClass))
                return Controller.HandleCip(classId.Value, service, instance, attribute, data, out extendedStatus, out reply);
            if (classId != 1)
                return 0x05; // path destination unknown
            if (instance.HasValue && instance != 1)
                return 0x16; // object does not exist
            switch (service)
            {
                case 0x01: // Get_Attributes_All
                    var all = new List<byte>();
                    for (int i = 1; i <= 7; i++)
                        all.AddRange(GetIdentityAttribute(i));
                    reply = all.ToArray();
                    return 0x00;
                case 0x0E: // Get_Attribute_Single
                    if (!attribute.HasValue)
                        return 0x04;
                    var value = GetIdentityAttribute(attribute.Value);
                    if (value == null)
                        return 0x14; // attribute not supported
                    reply = value;
                    return 0x00;
                case 0x10: // Set_Attribute_Single
                    if (attribute.HasValue && GetIdentityAttribute(attribute.Value) == null)
                        return 0x14;
                    return 0x0E; // attribute not settable
                default:
                    return 0x08; // service not supported
            }
        }

        /// <summary>
        /// Reads the logical segments of a CIP path (8 and 16 bit, padded or not).
        /// </summary>
        private static bool ParseIoi(byte[] ioi, out int? classId, out int? instance, out int? attribute)
        {
            classId = instance = attribute = null;
            int i = 0;
            while (ioi != null && i < ioi.Length)
            {
                byte segment = ioi[i];
                int value;
                if ((segment & 0x03) == 0)
                {
                    if (i + 1 >= ioi.Length) return false;
                    value = ioi[i + 1];
                    i += 2;
                }
                else if ((segment & 0x03) == 1)
                {
                    // 16 bit, padded with one byte after the segment type
                    if (i + 3 >= ioi.Length) return false;
                    value = ioi[i + 2] | (ioi[i + 3] << 8);
                    i += 4;
                }
                else
                {
                    return false;
                }
                switch (segment & 0xFC)
                {
                    case 0x20: classId = value; break;
                    case 0x24: instance = value; break;
                    case 0x30: attribute = value; break;
                    default: return false;
                }
            }
            return classId.HasValue;
        }

        /// <summary>
        /// Answers a PCCC command: the STS byte, the EXT STS byte and the reply data after the
        /// header (CMD|0x40, STS, TNS).
        /// </summary>
        public byte HandlePccc(byte cmd, byte[] data, out byte extendedStatus, out byte[] reply)
        {
            extendedStatus = 0;
            reply = new byte[0];
            data = data ?? new byte[0];
            if (DsiDrive != null && DsiDrive.TryHandlePccc(cmd, data, out reply))
                return 0x00;
            if (DpiDrive != null && DpiDrive.TryHandlePccc(cmd, data, out reply))
                return 0x00;
            reply = new byte[0];
            if (cmd == 0x06 && data.Length > 0 && data[0] == 0x03)
            {
                // Identify host and some status: type, revision and the product name.
                var name = Encoding.ASCII.GetBytes(ProductName);
                reply = new byte[] { (byte)DeviceType, MajorRevision, MinorRevision }.Concat(name).ToArray();
                return 0x00;
            }
            if (cmd == 0x0B && data.Length >= 4)
            {
                // A CIP request carried in PCCC: 2 reserved bytes, service, path size in words, path, data.
                int pathBytes = data[3] * 2;
                if (data.Length < 4 + pathBytes)
                    return 0x10;
                byte[] ioi = data.Skip(4).Take(pathBytes).ToArray();
                byte[] serviceData = data.Skip(4 + pathBytes).ToArray();
                ushort[] ext;
                byte[] cipReply;
                byte status = HandleCip(data[2], ioi, serviceData, out ext, out cipReply);
                var wrapped = new List<byte> { 0x00, 0x00, (byte)(data[2] | 0x80), 0x00, status, (byte)ext.Length };
                wrapped.AddRange(status == 0 ? cipReply : ext.SelectMany(BitConverter.GetBytes));
                reply = wrapped.ToArray();
                return 0x00;
            }
            return 0x10; // illegal command or format
        }
    }

    /// <summary>
    /// The drivers configured in the simulated driver, each with the devices on its network.
    /// FENLERO_SIM_DEVICES (driver\address;...) replaces the default of one EtherNet/IP driver with
    /// a device at 127.0.0.1; an address ending in ":DSI" is a DSI drive, one ending in ":M800" a
    /// Micro800 controller, one ending in ":DPI" a DPI drive.
    /// </summary>
    public static class SimulatedNetwork
    {
        public static readonly Guid EthernetIpBus = new Guid("{00C4A3A7-3F2A-11D1-8A2D-00A0C9294F5A}");
        private static readonly Dictionary<string, Dictionary<string, SimulatedDevice>> s_drivers = Load();

        private static Dictionary<string, Dictionary<string, SimulatedDevice>> Load()
        {
            var drivers = new Dictionary<string, Dictionary<string, SimulatedDevice>>(StringComparer.OrdinalIgnoreCase);
            string setting = Environment.GetEnvironmentVariable("FENLERO_SIM_DEVICES");
            if (string.IsNullOrEmpty(setting))
                setting = @"AB_ETH-1\127.0.0.1";
            foreach (string entry in setting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = entry.Split('\\');
                if (parts.Length != 2)
                    continue;
                Dictionary<string, SimulatedDevice> devices;
                if (!drivers.TryGetValue(parts[0], out devices))
                    drivers[parts[0]] = devices = new Dictionary<string, SimulatedDevice>(StringComparer.OrdinalIgnoreCase);
                bool dsi = parts[1].EndsWith(":DSI", StringComparison.OrdinalIgnoreCase);
                string address = dsi ? parts[1].Substring(0, parts[1].Length - 4) : parts[1];
                bool micro800 = parts[1].EndsWith(":M800", StringComparison.OrdinalIgnoreCase);
                if (micro800)
                    address = parts[1].Substring(0, parts[1].Length - 5);
                bool dpi = parts[1].EndsWith(":DPI", StringComparison.OrdinalIgnoreCase);
                if (dpi)
                    address = parts[1].Substring(0, parts[1].Length - 4);
                devices[address] = new SimulatedDevice(address) { DsiDrive = dsi ? new SimulatedDsiDrive() : null, Controller = micro800 ? new SimulatedMicro800() : null };
                if (dpi)
                    devices[address].DpiDrive = new SimulatedDpiDrive();
                if (micro800)
                {
                    // A Micro850 controller (2080-LC50-24QWB, revision 8.1): a programmable logic controller.
                    devices[address].VendorId = 1;
                    devices[address].DeviceType = 0x0E;
                    devices[address].ProductCode = 136;
                    devices[address].MajorRevision = 8;
                    devices[address].MinorRevision = 1;
                    devices[address].ProductName = "2080-LC50-24QWB";
                }
            }
            return drivers;
        }

        public static IEnumerable<string> DriverNames
        {
            get { return s_drivers.Keys.ToArray(); }
        }

        public static IEnumerable<SimulatedDevice> GetDevices(string driverName)
        {
            Dictionary<string, SimulatedDevice> devices;
            return s_drivers.TryGetValue(driverName, out devices) ? devices.Values.ToArray() : new SimulatedDevice[0];
        }

        public static bool TryGetDevice(string path, out SimulatedDevice device)
        {
            device = null;
            string[] parts = (path ?? string.Empty).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            Dictionary<string, SimulatedDevice> devices;
            return parts.Length >= 2 && s_drivers.TryGetValue(parts[0], out devices) && devices.TryGetValue(parts[1], out device);
        }

        public static bool HasDriver(string driverName)
        {
            return s_drivers.ContainsKey(driverName);
        }

        public static int DriverIndex(string driverName)
        {
            return Array.IndexOf(s_drivers.Keys.ToArray(), driverName);
        }
    }
}
