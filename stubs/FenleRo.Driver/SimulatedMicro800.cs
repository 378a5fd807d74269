// Stand-in for the controller side of a Micro800 controller behind the FenleRo driver: its IXL
// configuration object (class 0x352) and the keyed access services on it (exchange key, challenge
// key, change key, end keyed access), answered from the controller's own pass key, keyed state and
// owner, and checked with the same Security classes the tool uses; and the IXL object (class
// 0x350) whose execute service runs IXL packets (dialogs, the resource mode and remote switch
// system variables, the configuration password check) and whose attributes give the class
// revision, the keyed state and the owner; its port object (one Ethernet entry port) and its
// status file (the mode and the soft mode change, over the file object's transfer services).
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using SELDALOR.Micro800.Security;

namespace FenleRo.Driver
{
    public class SimulatedMicro800
    {
        public const int IXLConfigClass = 0x352, IXLClass = 0x350, PortClass = 0xF4, FileClass = 0x37;
        // The controller's status file (file object instance 0x141, 32 bytes).
        private const int StatusFile = 0x141, StatusFileSize = 32, MaxPacketSize = 64;
        private const ushort ResourceModeVariable = 0x0124, RemoteSwitchVariable = 0x0180;
        private const byte PrivilegeViolation = 0x0F, NotEnoughData = 0x13, InvalidParameter = 0x20;
        // Extended errors of a privilege violation: locked by another user, exchange key expired,
        // challenge key mismatch.
        private const ushort LockedByUser = 0, ExchangeKeyExpired = 3, ChallengeKeyMismatch = 4;

        private readonly Micro800Authentication keys_ =
            Micro800AuthenticationFactoryFactory.GetAuthenticationFactory(Micro800AuthenticationFactoryVersion.MD5)
                .GetAuthenticationObject(Micro800CryptographicCapability.MD5);
        private byte[] passKey_;
        private byte[] exchangeKey_;
        // The resource's configuration password (none until one is set).
        private byte[] configPassword_ = new byte[0];

        public SimulatedMicro800()
        {
            passKey_ = keys_.DefaultPassKey;
            OwnerID = string.Empty;
        }

        /// <summary>Keyed state: 0 idle unprotected, 1 active unprotected, 2 idle protected, 3 active verified.</summary>
        public ushort KeyedState { get; private set; }

        public string OwnerID { get; private set; }

        /// <summary>Resource mode: 0 configure (program), 3 run.</summary>
        public byte ResourceMode { get; private set; }

        /// <summary>Remote switch position: 0 not in remote, 1 in remote.</summary>
        public byte RemoteSwitch { get; set; }

        public bool HasPassword
        {
            get { return !passKey_.SequenceEqual(keys_.DefaultPassKey); }
        }

        public byte HandleCip(int classId, byte service, int? instance, int? attribute, byte[] data, out ushort[] extendedStatus, out byte[] reply)
        {
            extendedStatus = new ushort[0];
            reply = new byte[0];
            if (classId == FileClass)
                return instance == StatusFile ? HandleStatusFile(service, data, out reply) : (byte)0x16;
            if (classId == PortClass)
                return service == 0x0E ? GetPortAttribute(instance ?? 0, attribute, out reply) : (byte)0x08;
            if (classId == IXLClass && instance == 0 && service == 0x0E)
            {
                if (attribute != 1)
                    return 0x14; // attribute not supported
                reply = BitConverter.GetBytes((ushort)2); // class revision 2: keyed access supported
                return 0x00;
            }
            if (instance.HasValue && instance != 1)
                return 0x16; // object does not exist
            if (classId == IXLClass)
            {
                switch (service)
                {
                    case 0x4B: return ExecuteIxl(data, out reply);
                    case 0x01: // format version 1, keyed state, owner
                        reply = BitConverter.GetBytes((ushort)1).Concat(BitConverter.GetBytes(KeyedState)).Concat(OwnerBytes()).ToArray();
                        return 0x00;
                    case 0x0E:
                        if (attribute == 1)
                            reply = BitConverter.GetBytes(KeyedState);
                        else if (attribute == 2)
                            reply = OwnerBytes();
                        else
                            return 0x14;
                        return 0x00;
                    default: return 0x08;
                }
            }
            try
            {
                switch (service)
                {
                    case 0x4C: return GetExchangeKey(data, out reply);
                    case 0x4D: return ChallengeKey(data, out extendedStatus);
                    case 0x4E: return ChangeKey(data, out extendedStatus);
                    case 0x4F:
                        EndKeyedAccess();
                        return 0x00;
                    default: return 0x08; // service not supported
                }
            }
            catch (ArgumentException)
            {
                return NotEnoughData;
            }
        }

        /// <summary>
        /// Runs an IXL request packet (resource id, queue code at byte 2, system variable address at
        /// bytes 14-15, a written value at byte 21); the reply starts with the queue code with 0x80
        /// set, or 0xC0 when refused, and holds a read value at byte 19. While a password is set
        /// only the verified owner changes the mode.
        /// </summary>
        private byte ExecuteIxl(byte[] packet, out byte[] reply)
        {
            byte queue = Need(packet, 3)[2];
            reply = new byte[20];
            reply[0] = (byte)(queue | 0x80);
            switch (queue)
            {
                case 0x07: // start dialog
                case 0x08: // stop dialog
                    break;
                case 0x06: // message processing, request at byte 10: check (0x79) or change (0x7A) the configuration password
                    byte[] given = Need(packet, 12).Skip(11).Take(packet.Length - 12).ToArray();
                    bool known = given.Take(configPassword_.Length).SequenceEqual(configPassword_);
                    if (packet[10] == 0x7A && known)
                        configPassword_ = given.Skip(configPassword_.Length).ToArray();
                    else if (packet[10] != 0x79 || !known || given.Length != configPassword_.Length)
                        reply[0] = (byte)(queue | 0xC0);
                    break;
                case 0x01: // read a system variable
                    ushort read = (ushort)(Need(packet, 16)[14] << 8 | packet[15]);
                    if (read == ResourceModeVariable)
                        reply[19] = ResourceMode;
                    else if (read == RemoteSwitchVariable)
                        reply[19] = RemoteSwitch;
                    else
                        reply[0] = (byte)(queue | 0xC0);
                    break;
                case 0x02: // write a system variable
                    ushort written = (ushort)(Need(packet, 22)[14] << 8 | packet[15]);
                    if (written == ResourceModeVariable && (!HasPassword || KeyedState == 3))
                        ResourceMode = packet[21];
                    else
                        reply[0] = (byte)(queue | 0xC0);
                    break;
                default:
                    reply[0] = (byte)(queue | 0xC0);
                    break;
            }
            return 0x00;
        }

        /// <summary>
        /// The port object: one port, the Ethernet port (number 1, type TCP/IP), which is the
        /// entry port and links to the TCP/IP object (class 0xF5) instance 1.
        /// </summary>
        private static byte GetPortAttribute(int instance, int? attribute, out byte[] reply)
        {
            reply = new byte[0];
            if (instance == 1 && attribute == 3)
                reply = new byte[] { 2, 0, 0x20, 0xF5, 0x24, 0x01 };
            else if (instance == 0 && attribute == 9) // (type, number) of instances 0 and 1
                reply = new ushort[] { 0, 0, 4, 1 }.SelectMany(BitConverter.GetBytes).ToArray();
            else if (instance == 0 && (attribute == 1 || attribute == 2 || attribute == 3 || attribute == 8))
                reply = BitConverter.GetBytes((ushort)1); // revision, max instance, number of instances, entry port
            else
                return instance > 1 ? (byte)0x16 : (byte)0x14;
            return 0x00;
        }

        /// <summary>
        /// The status file through the file object's services: initiate upload (0x4B) and upload
        /// transfer (0x4F) give the status in one packet; initiate download (0x4C) and download
        /// transfer (0x50) take one, whose soft mode change (byte 31: 1 program, 2 run) changes the
        /// resource mode under the same rule as the IXL write.
        /// </summary>
        private byte HandleStatusFile(byte service, byte[] data, out byte[] reply)
        {
            reply = new byte[0];
            switch (service)
            {
                case 0x4B:
                    reply = BitConverter.GetBytes((uint)StatusFileSize).Concat(new[] { (byte)MaxPacketSize }).ToArray();
                    return 0x00;
                case 0x4F:
                    byte[] status = new byte[StatusFileSize];
                    status[7] = 8; // firmware revision 8.1, big-endian words
                    status[9] = 1;
                    status[28] = (byte)(ResourceMode == 3 ? 3 : 1); // internal mode: remote run or remote program
                    status[29] = 2; // mode switch: remote
                    status[30] = (byte)(HasPassword ? 1 : 0);
                    reply = new[] { Need(data, 1)[0], (byte)0x04 }.Concat(status).Concat(BitConverter.GetBytes(FileChecksum(status))).ToArray();
                    return 0x00;
                case 0x4C:
                    reply = BitConverter.GetBytes((uint)StatusFileSize).Concat(new byte[] { 0, 0, MaxPacketSize }).ToArray();
                    return 0x00;
                case 0x50:
                    byte[] file = Need(data, StatusFileSize + 4).Skip(2).Take(StatusFileSize).ToArray();
                    if (data[1] != 0x04 || BitConverter.ToUInt16(data, StatusFileSize + 2) != FileChecksum(file))
                        return InvalidParameter;
                    if (file[31] != 0 && HasPassword && KeyedState != 3)
                        return PrivilegeViolation;
                    if (file[31] == 1 || file[31] == 2)
                        ResourceMode = (byte)(file[31] == 2 ? 3 : 0);
                    reply = new[] { data[0] };
                    return 0x00;
                default:
                    return 0x08;
            }
        }

        // Two's complement of the byte sum, low 16 bits.
        private static ushort FileChecksum(byte[] file)
        {
            return (ushort)(0x10000 - (file.Sum(b => b) & 0xFFFF));
        }

        private byte GetExchangeKey(byte[] data, out byte[] reply)
        {
            reply = new byte[0];
            ushort mask = BitConverter.ToUInt16(Need(data, 2), 0);
            if ((mask & (ushort)keys_.Capability) == 0)
                return InvalidParameter;
            exchangeKey_ = new byte[keys_.KeySize];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(exchangeKey_);
            reply = BitConverter.GetBytes((ushort)keys_.Capability).Concat(new[] { (byte)keys_.KeySize }).Concat(exchangeKey_).ToArray();
            return 0x00;
        }

        // Level of service (2), key size (1), challenge key, then the owner ID: length (2) and UTF-16 text.
        private byte ChallengeKey(byte[] data, out ushort[] extendedStatus)
        {
            int size = Need(data, 3)[2];
            byte status = CheckChallenge(data, size, out extendedStatus);
            if (status != 0)
                return status;
            int ownerLength = BitConverter.ToUInt16(Need(data, 5 + size), 3 + size);
            string owner = Encoding.Unicode.GetString(Need(data, 5 + size + ownerLength * 2), 5 + size, ownerLength * 2);
            if ((KeyedState == 1 || KeyedState == 3) && OwnerID != owner)
            {
                extendedStatus = new[] { LockedByUser };
                return PrivilegeViolation;
            }
            OwnerID = owner;
            KeyedState = (ushort)(HasPassword ? 3 : 1);
            return 0x00;
        }

        // Level of service (2), key size (1), challenge key, the new pass key masked by the current one.
        private byte ChangeKey(byte[] data, out ushort[] extendedStatus)
        {
            int size = Need(data, 3)[2];
            byte status = CheckChallenge(data, size, out extendedStatus);
            if (status != 0)
                return status;
            byte[] masked = Need(data, 3 + 2 * size).Skip(3 + size).Take(size).ToArray();
            passKey_ = keys_.EncryptSafeToTransmitKey(masked, passKey_);
            KeyedState = (ushort)(HasPassword ? 3 : 1);
            return 0x00;
        }

        /// <summary>
        /// The challenge must be the digest of the exchange key given last and the controller's
        /// pass key; an exchange key serves one challenge.
        /// </summary>
        private byte CheckChallenge(byte[] data, int size, out ushort[] extendedStatus)
        {
            extendedStatus = new ushort[0];
            byte[] challenge = Need(data, 3 + size).Skip(3).Take(size).ToArray();
            byte[] exchangeKey = exchangeKey_;
            exchangeKey_ = null;
            if (exchangeKey == null)
            {
                extendedStatus = new[] { ExchangeKeyExpired };
                return PrivilegeViolation;
            }
            if (size != keys_.KeySize || !keys_.GetChallengeKey(passKey_, exchangeKey).SequenceEqual(challenge))
            {
                extendedStatus = new[] { ChallengeKeyMismatch };
                return PrivilegeViolation;
            }
            return 0x00;
        }

        private void EndKeyedAccess()
        {
            exchangeKey_ = null;
            OwnerID = string.Empty;
            KeyedState = (ushort)(HasPassword ? 2 : 0);
        }

        // A string as its length in characters (2 bytes) and its UTF-16 text.
        private byte[] OwnerBytes()
        {
            return BitConverter.GetBytes((ushort)OwnerID.Length).Concat(Encoding.Unicode.GetBytes(OwnerID)).ToArray();
        }

        private static byte[] Need(byte[] data, int length)
        {
            if (data == null || data.Length < length)
                throw new ArgumentException("request too short");
            return data;
        }
    }
}
