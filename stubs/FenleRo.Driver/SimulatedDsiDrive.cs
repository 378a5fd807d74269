// Stand-in for a DSI drive behind the FenleRo driver (a device, not rebuilt): it answers the PCCC
// requests the drive model sends - host identification, typed reads of its N file (the status and feedback
// in N41 from its state), and DPI requests carried in PCCC (CMD 0x0F, FNC 0xA2) - from its own identity,
// parameter table, fault queue, diagnostic items and application program.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FenleRo.Driver
{
    public class SimulatedDsiParameter
    {
        public string Name;
        public string Units;
        public ushort Value, Minimum, Maximum, Default;
        public bool ReadOnly;
    }

    public class SimulatedDsiDrive : SimulatedPcccDrive
    {
        // DPI error codes the drive refuses a request with (the extended status of a DPI reply): the
        // codes a DSI drive model takes for a plain refusal that leaves the connection usable.
        const byte InvalidCommand = 0x1E, InvalidLength = 0x21, NoSuchEntry = 0x22, RefusedByHost = 0x27;
        const byte ServiceNotValid = InvalidCommand, ClassNotSupported = InvalidCommand, InstanceNotSupported = NoSuchEntry,
            AttributeNotSupported = InvalidCommand, DataValueOutOfRange = RefusedByHost, NotEnoughData = InvalidLength, AccessDenied = RefusedByHost;

        /// <summary>Processor type 153, revision 2.</summary>
        public SimulatedDsiDrive() : base(153, 2) { }

        public ushort BrandCode = 1;
        public byte FamilyCode = 0x12, ConfigCode = 0x03, VersionMajor = 1, VersionMinor = 5;
        public string FamilyText = "Simulated DSI", ConfigText = "240V 1.5A";
        /// <summary>The status text (identity attribute 6): faulted while the newest fault is active, else stopped.</summary>
        public string StatusText => Faulted ? "Faulted" : "Stopped";
        public byte Language;
        /// <summary>The support options: the diagnostic object (bit 18); the extended ones (read when bit 23 is set).</summary>
        public ulong SupportOptions = 0x40000, ExtendedSupportOptions;
        /// <summary>The build of the application program the drive runs.</summary>
        public ushort ProgramBuild = 7;
        public readonly SortedDictionary<ushort, SimulatedDsiParameter> Parameters = new SortedDictionary<ushort, SimulatedDsiParameter>
        {
            { 1, new SimulatedDsiParameter { Name = "Output Freq", Units = "Hz", Value = 0, Maximum = 5000, ReadOnly = true } },
            { 2, new SimulatedDsiParameter { Name = "Accel Time 1", Units = "Secs", Value = 100, Minimum = 0, Maximum = 6000, Default = 100 } },
            { 3, new SimulatedDsiParameter { Name = "Decel Time 1", Units = "Secs", Value = 100, Minimum = 0, Maximum = 6000, Default = 100 } },
        };
        /// <summary>The fault queue, newest first (code and text); the buffer holds FaultBufferSize entries.</summary>
        public readonly List<KeyValuePair<ushort, string>> FaultQueue = new List<KeyValuePair<ushort, string>>
        {
            new KeyValuePair<ushort, string>(3, "Power Loss"), new KeyValuePair<ushort, string>(2, "Auxiliary In"),
        };
        public ushort FaultBufferSize = 4;
        /// <summary>Whether the newest fault is still active (cleared by clear faults or a reset).</summary>
        public bool Faulted = true;

        // The status and feedback the drive gives in N41: N41:0 the status word (faulted while the newest fault is
        // active, else ready), N41:2 the feedback (the output frequency, P1).
        protected override ushort NValue(string address)
        {
            if (address == "N41:0") return (ushort)(Faulted ? 0x0080 : 0x0001);
            if (address == "N41:2") return Parameters[1].Value;
            return base.NValue(address);
        }

        // A DPI request: the path (2-byte segments, the last with bit 0x80), service, class, instance and
        // attribute (16 bits each), then the service data. The reply is its length, the status, a reserved
        // byte and the data; an error reply carries the DPI error code after them.
        protected override byte[] HandleDpi(byte[] request)
        {
            int i = 0;
            while (i + 1 < request.Length && (request[i] & 0x80) == 0) i += 2;
            i += 2;
            if (request.Length < i + 7) return Error(NotEnoughData);
            byte service = request[i];
            ushort classId = BitConverter.ToUInt16(request, i + 1);
            ushort instance = BitConverter.ToUInt16(request, i + 3);
            ushort attribute = BitConverter.ToUInt16(request, i + 5);
            byte[] data = request.Skip(i + 7).ToArray();
            switch (classId)
            {
                case 0x01: return Identity(service, attribute);
                case 0x03: return Parameter(service, instance, attribute, data);
                case 0x13: return Fault(service, instance, attribute, data);
                case 0x21: return Diagnostic(service, instance, attribute);
                case 0x32: return ApplicationProgram(service, instance, attribute);
                default: return Error(ClassNotSupported);
            }
        }

        byte[] Identity(byte service, ushort attribute)
        {
            if (service != 0x01 && service != 0x0E) return Error(ServiceNotValid);
            switch (attribute)
            {
                case 0x00: return Reply(FamilyCode);
                case 0x01: return Reply(Encoding.ASCII.GetBytes(FamilyText.PadRight(16)));
                case 0x02: return Reply(Language);
                case 0x06: return Reply(Encoding.ASCII.GetBytes(StatusText.PadRight(12)));
                case 0x07: return Reply(ConfigCode);
                case 0x08: return Reply(Encoding.ASCII.GetBytes(ConfigText.PadRight(16)));
                case 0x09: return Reply(BitConverter.GetBytes(BrandCode));
                // the checksum of the parameter values
                case 0x0B: return Reply(BitConverter.GetBytes((ushort)Parameters.Values.Sum(p => p.Value)));
                case 0x0E: return Reply(BitConverter.GetBytes(SupportOptions));
                case 0x1D: return Reply(BitConverter.GetBytes(ExtendedSupportOptions));
                case 0x0F: return Reply(Language);
                case 0x11: return Reply(VersionMajor, VersionMinor);
                default: return Error(AttributeNotSupported);
            }
        }

        byte[] Parameter(byte service, ushort number, ushort attribute, byte[] data)
        {
            if (number == 0)
            {
                return attribute == 0x00 && service == 0x0E ? Reply(BitConverter.GetBytes((ushort)Parameters.Count)) : Error(AttributeNotSupported);
            }
            SimulatedDsiParameter parameter;
            if (!Parameters.TryGetValue(number, out parameter)) return Error(InstanceNotSupported);
            if (attribute == 0x06 && service == 0x0E) return Reply(Definition(parameter));
            if (attribute != 0x09) return Error(AttributeNotSupported);
            if (service == 0x0E) return Reply(BitConverter.GetBytes(parameter.Value));
            if (service != 0x10) return Error(ServiceNotValid);
            if (data.Length < 2) return Error(NotEnoughData);
            if (parameter.ReadOnly) return Error(AccessDenied);
            ushort value = BitConverter.ToUInt16(data, 0);
            if (value < parameter.Minimum || value > parameter.Maximum) return Error(DataValueOutOfRange);
            parameter.Value = value;
            return Reply();
        }

        // The fault object: instance 0 gives the buffer size (attribute 2) and takes a command (attribute 3:
        // 1 clears the active fault, 2 empties the queue, 3 resets); instance n gives the n-th queue entry
        // (attribute 0: code, 2 reserved bytes, 16 characters of text, 12 reserved bytes), code 0 when empty.
        byte[] Fault(byte service, ushort instance, ushort attribute, byte[] data)
        {
            if (instance == 0 && attribute == 0x02 && service == 0x0E) return Reply(BitConverter.GetBytes(FaultBufferSize));
            if (instance == 0 && attribute == 0x03 && service == 0x10)
            {
                if (data.Length < 1) return Error(NotEnoughData);
                if (data[0] == 2) FaultQueue.Clear();
                else if (data[0] == 1 || data[0] == 3) Faulted = false;
                else return Error(DataValueOutOfRange);
                return Reply();
            }
            if (instance == 0 || instance > FaultBufferSize) return Error(InstanceNotSupported);
            if (attribute != 0x00 || service != 0x0E) return Error(AttributeNotSupported);
            var entry = instance <= FaultQueue.Count ? FaultQueue[instance - 1] : new KeyValuePair<ushort, string>(0, "");
            var record = new List<byte>(BitConverter.GetBytes(entry.Key)) { 0, 0 };
            record.AddRange(Encoding.ASCII.GetBytes(entry.Value.PadRight(16).Substring(0, 16)));
            record.AddRange(new byte[12]);
            return Reply(record.ToArray());
        }

        // The application program object (class 0x32, as 005's DpiClass numbers it), instance 1: its build (4).
        byte[] ApplicationProgram(byte service, ushort instance, ushort attribute)
        {
            if (service != 0x01 && service != 0x0E) return Error(ServiceNotValid);
            if (instance != 1) return Error(InstanceNotSupported);
            switch (attribute)
            {
                case 0x04: return Reply(BitConverter.GetBytes(ProgramBuild));
                default: return Error(AttributeNotSupported);
            }
        }

        /// <summary>The diagnostic items, each a name, units and its value worked out from the drive's state.</summary>
        public readonly List<KeyValuePair<string, Func<SimulatedDsiDrive, ushort>>> DiagnosticItems = new List<KeyValuePair<string, Func<SimulatedDsiDrive, ushort>>>
        {
            new KeyValuePair<string, Func<SimulatedDsiDrive, ushort>>("Fault Count", d => (ushort)d.FaultQueue.Count),
            new KeyValuePair<string, Func<SimulatedDsiDrive, ushort>>("Last Fault Code", d => d.FaultQueue.Count > 0 ? d.FaultQueue[0].Key : (ushort)0),
            new KeyValuePair<string, Func<SimulatedDsiDrive, ushort>>("Drive Faulted", d => (ushort)(d.Faulted ? 1 : 0)),
        };

        // The diagnostic object (bulk reads): instance 0 gives the item count (attribute 2); instance n its
        // value (attribute 1) or its record (attribute 0: descriptor, value, minimum, maximum and default
        // (32 bits each), 4 reserved bytes, units (4), multiplier, divisor, base and offset, 4 reserved
        // bytes, name (16)). The items are read-only 16-bit values.
        byte[] Diagnostic(byte service, ushort instance, ushort attribute)
        {
            if (service != 0x55) return Error(ServiceNotValid);
            if (instance == 0) return attribute == 0x02 ? Reply(BitConverter.GetBytes((ushort)DiagnosticItems.Count)) : Error(AttributeNotSupported);
            if (instance > DiagnosticItems.Count) return Error(InstanceNotSupported);
            var item = DiagnosticItems[instance - 1];
            ushort value = item.Value(this);
            if (attribute == 0x01) return Reply(BitConverter.GetBytes(value));
            if (attribute != 0x00) return Error(AttributeNotSupported);
            var record = new List<byte>();
            foreach (uint field in new uint[] { 0x0003, value, 0, ushort.MaxValue, 0 })
                record.AddRange(BitConverter.GetBytes(field));
            record.AddRange(new byte[4]);
            record.AddRange(Encoding.ASCII.GetBytes("    "));
            foreach (ushort scale in new ushort[] { 1, 1, 1, 0 })
                record.AddRange(BitConverter.GetBytes(scale));
            record.AddRange(new byte[4]);
            record.AddRange(Encoding.ASCII.GetBytes(item.Key.PadRight(16).Substring(0, 16)));
            return Reply(record.ToArray());
        }

        // The definition of a parameter (68 bytes): descriptor, minimum, maximum and default (32 bits each),
        // name (16 characters), units (4), the numbers of the parameters that give the limits and scaling
        // (none), formula, help instance, the value, and multiplier, divisor, base and offset.
        static byte[] Definition(SimulatedDsiParameter parameter)
        {
            // a 16-bit value (type code 3) with its limits and default; the writable ones are marked so
            const uint Int16Type = 0x0003, Writable = 0x0100;
            var data = new List<byte>();
            data.AddRange(BitConverter.GetBytes(Int16Type | (parameter.ReadOnly ? 0u : Writable)));
            foreach (uint value in new uint[] { parameter.Minimum, parameter.Maximum, parameter.Default })
                data.AddRange(BitConverter.GetBytes(value));
            data.AddRange(Encoding.ASCII.GetBytes(parameter.Name.PadRight(16).Substring(0, 16)));
            data.AddRange(Encoding.ASCII.GetBytes(parameter.Units.PadRight(4).Substring(0, 4)));
            data.AddRange(new byte[20]);
            data.AddRange(BitConverter.GetBytes((uint)parameter.Value));
            foreach (ushort scale in new ushort[] { 1, 1, 1, 0 })
                data.AddRange(BitConverter.GetBytes(scale));
            return data.ToArray();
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
