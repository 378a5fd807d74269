// Stand-in for the controller side of a Micro800 controller behind the FenleRo driver: its IXL
// configuration object (class 0x352) and the keyed access services on it (exchange key, challenge
// key, change key, end keyed access), answered from the controller's own pass key, keyed state and
// owner, and checked with the same Security classes the tool uses; and the IXL object (class
// 0x350) whose execute service runs IXL packets (dialogs, the resource mode and remote switch
// system variables) and whose attributes give the class revision, the keyed state and the owner.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using SELDALOR.Micro800.Security;

namespace FenleRo.Driver
{
    public class SimulatedMicro800
    {
        public const int IXLConfigClass = 0x352, IXLClass = 0x350;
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
