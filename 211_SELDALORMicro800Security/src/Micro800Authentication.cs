using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace SELDALOR.Micro800.Security
{
    /// <summary>
    /// The keys of the controller's keyed access, with the framework's MD5: a pass key is the
    /// digest of the target ID and the password, a challenge key the digest of the controller's
    /// exchange key and a pass key; a new pass key travels masked by the digest of the old one.
    /// </summary>
    public sealed class Micro800Authentication
    {
        internal Micro800Authentication(Micro800CryptographicCapability capability)
        {
            Capability = capability;
        }

        public Micro800CryptographicCapability Capability { get; private set; }

        /// <summary>Bytes of every key: the digest length.</summary>
        public int KeySize
        {
            get { return 16; }
        }

        /// <summary>The pass key of a controller with no password.</summary>
        public byte[] DefaultPassKey
        {
            get { return new byte[KeySize]; }
        }

        /// <summary>
        /// The controller's identity as the pass key's salt; disposing it clears the bytes.
        /// </summary>
        public TargetID GetTargetID(string targetID)
        {
            return new TargetID(Encoding.Unicode.GetBytes(targetID ?? string.Empty));
        }

        public byte[] GetPassKey(SecureString password, TargetID targetID)
        {
            byte[] passwordBytes = new byte[(password == null ? 0 : password.Length) * 2];
            if (password != null && password.Length > 0)
            {
                IntPtr unmanaged = Marshal.SecureStringToGlobalAllocUnicode(password);
                try
                {
                    Marshal.Copy(unmanaged, passwordBytes, 0, passwordBytes.Length);
                }
                finally
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(unmanaged);
                }
            }
            try
            {
                return Digest(targetID.Bytes, passwordBytes);
            }
            finally
            {
                Array.Clear(passwordBytes, 0, passwordBytes.Length);
            }
        }

        public byte[] GetChallengeKey(byte[] passKey, byte[] exchangeKey)
        {
            return Digest(exchangeKey, passKey);
        }

        /// <summary>
        /// Masks a key with the digest of a key both sides know; applied again with the same
        /// known key it gives the first key back.
        /// </summary>
        public byte[] EncryptSafeToTransmitKey(byte[] key, byte[] knownKey)
        {
            byte[] mask = Digest(knownKey);
            byte[] result = new byte[KeySize];
            for (int i = 0; i < result.Length; i++)
                result[i] = (byte)(key[i] ^ mask[i]);
            return result;
        }

        private static byte[] Digest(params byte[][] parts)
        {
            using (MD5 md5 = MD5.Create())
            {
                foreach (byte[] part in parts)
                    md5.TransformBlock(part, 0, part.Length, null, 0);
                md5.TransformFinalBlock(new byte[0], 0, 0);
                return md5.Hash;
            }
        }
    }

    /// <summary>
    /// A controller's target ID as bytes, cleared when disposed.
    /// </summary>
    public sealed class TargetID : IDisposable
    {
        internal TargetID(byte[] bytes)
        {
            Bytes = bytes;
        }

        internal byte[] Bytes { get; private set; }

        public void Dispose()
        {
            Array.Clear(Bytes, 0, Bytes.Length);
        }
    }
}
