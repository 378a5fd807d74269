// Stand-in part shared by the simulated DPI and DSI drives behind the FenleRo driver (devices, not
// rebuilt): the PCCC commands both answer alike - host identification, typed reads of the N file -
// and the hand-over of DPI requests carried in PCCC (CMD 0x0F, FNC 0xA2) to the drive.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FenleRo.Driver
{
    public abstract class SimulatedPcccDrive
    {
        public byte ProcessorType;
        public byte Revision;
        /// <summary>The N file registers a typed read gets; N42:8 holds the bits of the ports present.</summary>
        public readonly Dictionary<string, ushort> NFile = new Dictionary<string, ushort> { { "N42:7", 0 }, { "N42:8", 0 } };

        protected SimulatedPcccDrive(byte processorType, byte revision)
        {
            ProcessorType = processorType;
            Revision = revision;
        }

        /// <summary>
        /// Answers one PCCC command the drive knows; false for the others.
        /// </summary>
        public bool TryHandlePccc(byte cmd, byte[] data, out byte[] reply)
        {
            reply = null;
            if (cmd == 0x06 && data.Length > 0 && data[0] == 0x03)
            {
                // Identify host: 0x00 0xEE, the revision and the processor type.
                reply = new byte[] { 0x00, 0xEE, Revision, ProcessorType };
                return true;
            }
            if (cmd == 0x0F && data.Length > 7 && data[0] == 0x68)
            {
                reply = TypedReadN(data);
                return true;
            }
            if (cmd == 0x0F && data.Length > 2 && data[0] == 0x0F && data[2] == 0xA2)
            {
                reply = HandleDpi(data.Skip(3).ToArray());
                return true;
            }
            return false;
        }

        // Typed read of N registers: 0x68, 2 bytes, count, 2 bytes, '$', the ASCII address, 0. The reply
        // holds the file and element numbers (two words) before the values.
        byte[] TypedReadN(byte[] data)
        {
            int count = data[3];
            int end = Array.IndexOf(data, (byte)0, 7);
            string address = Encoding.ASCII.GetString(data, 7, (end < 0 ? data.Length : end) - 7);
            string[] parts = address.TrimStart('N').Split(':');
            ushort file = ushort.Parse(parts[0]), element = ushort.Parse(parts[1]);
            var reply = new List<byte>();
            reply.AddRange(BitConverter.GetBytes(file));
            reply.AddRange(BitConverter.GetBytes(element));
            for (int i = 0; i < count; i++)
                reply.AddRange(BitConverter.GetBytes(NValue("N" + file + ":" + (element + i))));
            return reply.ToArray();
        }

        /// <summary>The value of an N register: as the N file holds it, 0 where it holds none.</summary>
        protected virtual ushort NValue(string address)
        {
            ushort value;
            NFile.TryGetValue(address, out value);
            return value;
        }

        /// <summary>Answers a DPI request carried in PCCC (the bytes after CMD, FNC and the 0xA2).</summary>
        protected abstract byte[] HandleDpi(byte[] request);
    }
}
