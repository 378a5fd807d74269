// Stand-in for a DPI drive behind the FenleRo driver (a device, not rebuilt): it answers the PCCC
// requests the DPI drive model sends - host identification, the typed read of the ports present,
// and DPI requests carried in PCCC (CMD 0x0F, FNC 0xA2) - from its own identity, parameter table
// (limits and links), fault and alarm queues and network settings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FenleRo.Driver
{
    public class SimulatedDpiParameter
    {
        public string Name;
        public string Units;
        public int Value, Minimum, Maximum, Default;
        public bool ReadOnly;
        /// <summary>The parameter this one takes its value from (0: none).</summary>
        public ushort Link;
    }

    public class SimulatedDpiFault
    {
        public ushort Code;
        public string Text;
        public DateTime Time;
    }

    public class SimulatedDpiDrive : SimulatedPcccDrive
    {
        // DPI error codes of a refused request (the extended status of a DPI reply).
        const byte ServiceNotValid = 0x02, ClassNotSupported = 0x03, InstanceNotSupported = 0x04, AttributeNotSupported = 0x05,
            DataValueOutOfRange = 0x06, NotEnoughData = 0x08, ReadOnly = 0x30;

        /// <summary>Processor type AT10 (162): a DPI drive, revision 3.</summary>
        public SimulatedDpiDrive() : base(162, 3) { }

        public ushort BrandCode = 1, CustomCode;
        public byte ProductCode = 0x7E, ConfigCode = 0x01, VersionMajor = 2, VersionMinor = 3;
        public string ProductText = "Simulated DPI", ConfigText = "480V 4.2A";
        /// <summary>The status text (identity attribute 6): faulted while the newest fault is active, else stopped.</summary>
        public string StatusText => Faulted && Faults.Count > 0 ? "Faulted" : "Stopped";
        public uint SerialNumber = 0x0DEC0DE5;
        /// <summary>The display language code (1: English).</summary>
        public byte Language = 1;
        public string UserText = "Line 1 drive";
        public DateTime ManufactureDate = new DateTime(2020, 6, 1);
        /// <summary>The support bits of the host (device object attribute 0x0E): parameters take links (bit 40).</summary>
        public ulong SupportOptions = 1UL << 40;
        public readonly SortedDictionary<ushort, SimulatedDpiParameter> Parameters = new SortedDictionary<ushort, SimulatedDpiParameter>
        {
            { 1, new SimulatedDpiParameter { Name = "Output Freq", Units = "Hz", Maximum = 5000, ReadOnly = true } },
            { 2, new SimulatedDpiParameter { Name = "Accel Time 1", Units = "Secs", Value = 100, Maximum = 6000, Default = 100 } },
            { 3, new SimulatedDpiParameter { Name = "Decel Time 1", Units = "Secs", Value = 100, Maximum = 6000, Default = 100, Link = 2 } },
        };
        public readonly List<SimulatedDpiFault> Faults = new List<SimulatedDpiFault>();
        public readonly List<SimulatedDpiFault> Alarms = new List<SimulatedDpiFault>();
        public byte[] IpAddress = { 127, 0, 0, 1 }, SubnetMask = { 255, 0, 0, 0 }, Gateway = { 0, 0, 0, 0 };
        /// <summary>Whether the newest fault is still active (command 1 clears it).</summary>
        public bool Faulted = true;

        // A DPI request: the path (2-byte segments, the last with bit 0x80), service, class, instance and
        // attribute (16 bits each), then the service data.
        protected override byte[] HandleDpi(byte[] request)
        {
            int i = 0;
            while (i + 1 < request.Length && (request[i] & 0x80) == 0) i += 2;
            byte port = request[i + 1];
            i += 2;
            if (request.Length < i + 7) return Error(NotEnoughData);
            byte service = request[i];
            ushort classId = BitConverter.ToUInt16(request, i + 1);
            ushort instance = BitConverter.ToUInt16(request, i + 3);
            ushort attribute = BitConverter.ToUInt16(request, i + 5);
            byte[] data = request.Skip(i + 7).ToArray();
            byte[] reply = null;
            if (port == 0)
            {
                switch (classId)
                {
                    case 0x01: reply = Identity(service, instance, attribute, data); break;
                    case 0x02: reply = Ports(service, instance, attribute); break;
                    case 0x03: reply = Parameter(service, instance, attribute, data); break;
                    case 0x13: reply = Queue(Faults, 0x04, service, instance, attribute, data); break;
                    case 0x14: reply = Queue(Alarms, 0x00, service, instance, attribute, data); break;
                    case 0x2F: reply = Network(service, instance, attribute, data); break;
                }
            }
            return reply ?? Error(AttributeNotSupported);
        }

        byte[] Identity(byte service, ushort instance, ushort attribute, byte[] data)
        {
            if (instance == 1)
            {
                // the one component: its name, revision and serial number
                switch (attribute)
                {
                    case 0x03: return Reply(Fixed("Main Control", 32));
                    case 0x04: return Reply(VersionMajor, VersionMinor);
                    case 0x05: return Reply(0);
                    case 0x08: return Reply(BitConverter.GetBytes(SerialNumber));
                    default: return null;
                }
            }
            switch (attribute)
            {
                case 0x00: return Reply(ProductCode);
                case 0x07: return Reply(ConfigCode);
                case 0x09: return Reply(BitConverter.GetBytes(BrandCode));
                case 0x0E: return Reply(BitConverter.GetBytes(SupportOptions));
                case 0x11: return Reply(VersionMajor, VersionMinor);
                case 0x80: return Reply(BitConverter.GetBytes(CustomCode));
                case 0x01: return Reply(Fixed(ProductText, 16));
                case 0x0F: return Reply(Language);
                case 0x02:
                    if (service == 0x10 && data.Length == 1) Language = data[0];
                    return service == 0x10 ? Reply() : Reply(Language);
                case 0x03: return Reply((byte)'A');
                case 0x04: return Reply(1); // one component: the main firmware
                case 0x05: return Reply(Fixed(UserText, 16));
                case 0x0B: return Reply(BitConverter.GetBytes((ushort)Parameters.Values.Sum(p => p.Value)));
                case 0x0C: return Reply(BitConverter.GetBytes((ushort)1));
                case 0x10: return Reply(BitConverter.GetBytes((uint)(ManufactureDate - new DateTime(1984, 1, 1)).TotalDays));
                case 0x20: case 0x21: return Reply(0, 0); // no virtual ports
                case 0x23: return Reply(BitConverter.GetBytes((uint)Parameters.Values.Sum(p => p.Value * 31)));
                case 0x06: return Reply(Fixed(StatusText, 12));
                case 0x08: return Reply(Fixed(ConfigText, 16));
                case 0x12: return Reply(BitConverter.GetBytes(SerialNumber));
                case 0x22:
                    // key information: brand at 8, custom code at 10, product at 14, config at 15,
                    // version at 17 and 18
                    var key = new byte[35];
                    BitConverter.GetBytes(BrandCode).CopyTo(key, 8);
                    BitConverter.GetBytes(CustomCode).CopyTo(key, 10);
                    key[14] = ProductCode;
                    key[15] = ConfigCode;
                    key[17] = VersionMajor;
                    key[18] = VersionMinor;
                    return Reply(key);
                default: return null;
            }
        }

        // The parameter object (class 3): read 0x62 and write 0x63 services. Instance 0 gives the number of
        // parameters; an instance is one parameter: its definition (6), its definition with the value (7),
        // its value (9), its link (11) and its link with the default link (0x11). A value past the limits or on a read-only parameter is refused.
        byte[] Parameter(byte service, ushort number, ushort attribute, byte[] data)
        {
            if (number == 0)
                return attribute == 0 && service == 0x62 ? Reply(BitConverter.GetBytes(Parameters.Keys.Max())) : null;
            SimulatedDpiParameter parameter;
            if (!Parameters.TryGetValue(number, out parameter)) return Error(InstanceNotSupported);
            if (service == 0x62)
            {
                switch (attribute)
                {
                    case 0x06: return Reply(Definition(parameter));
                    case 0x07: return Reply(OnlineDefinition(parameter));
                    case 0x09: return Reply(BitConverter.GetBytes((short)ValueOf(parameter)));
                    case 0x0B: return Reply(BitConverter.GetBytes(parameter.Link).Concat(new byte[1]).ToArray());
                    case 0x11: return Reply(BitConverter.GetBytes(parameter.Link).Concat(new byte[4]).ToArray()); // link, default link 0
                    default: return null;
                }
            }
            if (service != 0x63) return Error(ServiceNotValid);
            if (attribute == 0x0B)
            {
                if (data.Length != 3) return Error(NotEnoughData);
                ushort link = BitConverter.ToUInt16(data, 0);
                if (parameter.ReadOnly || (link != 0 && !Parameters.ContainsKey(link))) return Error(DataValueOutOfRange);
                parameter.Link = link;
                return Reply();
            }
            if (attribute != 0x09) return null;
            if (data.Length != 2) return Error(NotEnoughData);
            if (parameter.ReadOnly || parameter.Link != 0) return Error(ReadOnly);
            short value = BitConverter.ToInt16(data, 0);
            if (value < parameter.Minimum || value > parameter.Maximum) return Error(DataValueOutOfRange);
            parameter.Value = value;
            return Reply();
        }

        /// <summary>The size of the fault and alarm queues.</summary>
        public ushort QueueSize = 8;

        // The fault (class 0x13) and alarm (class 0x14) queues. Instance 0: the queue size (2), the command
        // (3: 1 clears the active fault, 2 clears the queue), the trip instance (4, faults only: 1 while the
        // newest fault is active), an empty data list and the number of recorded entries. An instance is one
        // entry, newest first: its code, source port and device object, text (16), time stamp (8 bytes and a
        // descriptor, 12 in all).
        byte[] Queue(List<SimulatedDpiFault> queue, ushort tripAttribute, byte service, ushort instance, ushort attribute, byte[] data)
        {
            bool write = service == 0x10 || service == 0x63;
            if (instance == 0)
            {
                if (write && attribute == 3)
                {
                    if (data.Length < 1) return Error(NotEnoughData);
                    if (data[0] == 2) queue.Clear();
                    else if (data[0] != 1) return Error(DataValueOutOfRange);
                    else if (queue == Faults) Faulted = false;
                    return Reply();
                }
                if (write) return Error(ReadOnly);
                if (attribute == 2) return Reply(BitConverter.GetBytes(QueueSize));
                if (queue == Faults && attribute == tripAttribute) return Reply(BitConverter.GetBytes((ushort)(queue.Count > 0 && Faulted ? 1 : 0)));
                int dataListAttribute = tripAttribute == 0 ? 4 : 5;
                if (attribute == dataListAttribute) return Reply(0, 0);
                if (attribute == dataListAttribute + 1) return Reply(BitConverter.GetBytes((ushort)queue.Count));
                return null;
            }
            if (instance > QueueSize) return Error(InstanceNotSupported);
            if (attribute != 0 || write) return null;
            var entry = instance <= queue.Count ? queue[instance - 1] : new SimulatedDpiFault { Text = "" };
            var record = new List<byte>();
            record.AddRange(BitConverter.GetBytes(entry.Code));
            record.AddRange(new byte[] { 0, 0 });
            record.AddRange(Fixed(entry.Text, 16));
            // a real-time clock stamp as 121's DpiTime reads it: milliseconds (2 bytes), second, minute, hour, day,
            // month, years since 1972, descriptor
            DateTime t = entry.Time;
            record.AddRange(BitConverter.GetBytes((short)t.Millisecond));
            record.AddRange(new[] { (byte)t.Second, (byte)t.Minute, (byte)t.Hour, (byte)t.Day, (byte)t.Month, (byte)Math.Max(0, t.Year - 1972) });
            record.AddRange(new byte[] { (byte)(entry.Code == 0 ? 0 : 3), 0, 0, 0 });
            return Reply(record.ToArray());
        }

        // The peripheral port object (class 2, instance 0): the ports present (bit flags: the host only),
        // its parameter lists (none) and port masks.
        byte[] Ports(byte service, ushort instance, ushort attribute)
        {
            if (instance != 0 || (service != 0x0E && service != 0x62)) return null;
            switch (attribute)
            {
                case 0x03: case 0x12: return Reply(1, 0);
                // no smart, status or control source parameter lists (a count and a reserved byte)
                case 0x05: case 0x0A: case 0x0E: return Reply(0, 0, 0);
                // no user set or access level selection parameter; no required virtual devices
                case 0x06: case 0x0D: case 0x14: return Reply(0, 0);
                // write, logic and port masks: the host port's bit (3 bytes)
                case 0x0F: case 0x10: case 0x11: return Reply(1, 0, 0);
                default: return null;
            }
        }

        /// <summary>BOOTP (1) or the stored addresses (0); DHCP (1) or not (0).</summary>
        public byte BootP, Dhcp;

        // The network (router) object (class 0x2F, instance 0) of the drive's EtherNet/IP port: one
        // instance, its text, 4-byte addresses (descriptor: EtherNet/IP), its address, mask and gateway
        // (4 bytes, the last part first; writable), the address source and DHCP switches.
        byte[] Network(byte service, ushort instance, ushort attribute, byte[] data)
        {
            if (instance != 0) return Error(InstanceNotSupported);
            bool write = service == 0x04 || service == 0x10;
            byte[] address = attribute == 7 ? IpAddress : attribute == 10 ? SubnetMask : attribute == 11 ? Gateway : null;
            if (write)
            {
                if (address != null)
                {
                    if (data.Length != 4) return Error(NotEnoughData);
                    Array.Copy(data.Reverse().ToArray(), address, 4);
                    return Reply();
                }
                if (attribute != 12 && attribute != 13) return Error(ReadOnly);
                if (data.Length != 1 || data[0] > 1) return Error(DataValueOutOfRange);
                if (attribute == 12) BootP = data[0]; else Dhcp = data[0];
                return Reply();
            }
            if (address != null) return Reply(address.Reverse().ToArray());
            switch (attribute)
            {
                case 2: return Reply(1, 0);
                case 3: return Reply(Fixed("EtherNet/IP", 16));
                case 4: return Reply(4);
                case 5: return Reply(0, 0, 0, 0);
                case 6: return Reply(255, 255, 255, 255);
                case 8: return Reply(0);
                case 9: return Reply(BitConverter.GetBytes(0x03UL)); // EtherNet/IP, address writable
                case 12: return Reply(BootP);
                case 13: return Reply(Dhcp);
                case 14: return Reply(0);
                default: return null;
            }
        }

        /// <summary>A linked parameter takes the value of its source.</summary>
        public int ValueOf(SimulatedDpiParameter parameter)
        {
            SimulatedDpiParameter source;
            return parameter.Link != 0 && Parameters.TryGetValue(parameter.Link, out source) ? ValueOf(source) : parameter.Value;
        }

        // A signed 16-bit value (type code 3) with one decimal place; writable and linkable unless read-only.
        static uint Descriptor(SimulatedDpiParameter parameter)
        {
            const uint Int16Type = 0x0003, Signed = 0x0008, NotALinkSink = 0x0020, Writable = 0x0100, OneDecimal = 0x1000, Exists = 0x080000;
            return Int16Type | Signed | OneDecimal | Exists | (parameter.ReadOnly ? NotALinkSink : Writable);
        }

        // The offline definition (68 bytes): descriptor, minimum, maximum, default, name (16), units (4), the
        // parameters giving limits and scaling (none), formula, help instance, value, multiplier, divisor,
        // base and offset.
        byte[] Definition(SimulatedDpiParameter parameter)
        {
            var data = new List<byte>();
            data.AddRange(BitConverter.GetBytes(Descriptor(parameter)));
            foreach (int limit in new[] { parameter.Minimum, parameter.Maximum, parameter.Default })
                data.AddRange(BitConverter.GetBytes(limit));
            data.AddRange(Fixed(parameter.Name, 16));
            data.AddRange(Fixed(parameter.Units, 4));
            data.AddRange(new byte[20]);
            data.AddRange(BitConverter.GetBytes(ValueOf(parameter)));
            foreach (short scale in new short[] { 1, 1, 1, 0 })
                data.AddRange(BitConverter.GetBytes(scale));
            return data.ToArray();
        }

        // The online definition (56 bytes): descriptor, value, minimum, maximum, default, next and previous
        // parameter, units, multiplier, divisor, base, offset, link (and 2 reserved bytes), name.
        byte[] OnlineDefinition(SimulatedDpiParameter parameter)
        {
            var data = new List<byte>();
            data.AddRange(BitConverter.GetBytes(Descriptor(parameter)));
            foreach (int value in new[] { ValueOf(parameter), parameter.Minimum, parameter.Maximum, parameter.Default })
                data.AddRange(BitConverter.GetBytes(value));
            ushort number = Parameters.First(p => p.Value == parameter).Key;
            data.AddRange(BitConverter.GetBytes(Parameters.Keys.FirstOrDefault(k => k > number)));
            data.AddRange(BitConverter.GetBytes(Parameters.Keys.LastOrDefault(k => k < number)));
            data.AddRange(Fixed(parameter.Units, 4));
            foreach (short scale in new short[] { 1, 1, 1, 0 })
                data.AddRange(BitConverter.GetBytes(scale));
            data.AddRange(BitConverter.GetBytes(parameter.Link));
            data.AddRange(new byte[2]);
            data.AddRange(Fixed(parameter.Name, 16));
            return data.ToArray();
        }

        static byte[] Fixed(string text, int length)
        {
            return Encoding.ASCII.GetBytes(text.PadRight(length).Substring(0, length));
        }

        static byte[] Reply(params byte[] data)
        {
            return new[] { (byte)(data.Length + 2), (byte)0, (byte)0 }.Concat(data).ToArray();
        }

        static byte[] Error(byte code)
        {
            return new byte[] { 3, 1, 0, code };
        }
    }
}
