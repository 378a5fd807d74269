using System;
using System.Collections.Generic;

namespace SELDALOR.Micro800.Security
{
    /// <summary>
    /// The algorithm families a tool may negotiate with a controller.
    /// </summary>
    public enum Micro800AuthenticationFactoryVersion
    {
        MD5
    }

    /// <summary>
    /// The cryptographic capabilities as the controller's exchange key service names them: a tool
    /// sends the mask of those it has, the controller answers with the one it chose.
    /// </summary>
    public enum Micro800CryptographicCapability : ushort
    {
        NoChoice = 0x0000,
        MD5 = 0x0001
    }

    /// <summary>
    /// Gives the factory of one algorithm family.
    /// </summary>
    public static class Micro800AuthenticationFactoryFactory
    {
        public static Micro800AuthenticationFactory GetAuthenticationFactory(Micro800AuthenticationFactoryVersion version)
        {
            switch (version)
            {
                case Micro800AuthenticationFactoryVersion.MD5:
                    return new Micro800AuthenticationFactory(new[] { Micro800CryptographicCapability.MD5 });
                default:
                    throw new ArgumentOutOfRangeException("version");
            }
        }
    }

    /// <summary>
    /// The capabilities of one algorithm family and the key generator of each.
    /// </summary>
    public sealed class Micro800AuthenticationFactory
    {
        internal Micro800AuthenticationFactory(IList<Micro800CryptographicCapability> capabilityList)
        {
            CapabilityList = capabilityList;
        }

        public IList<Micro800CryptographicCapability> CapabilityList { get; private set; }

        /// <summary>
        /// The key generator of a capability this factory offers; another capability is refused.
        /// </summary>
        public Micro800Authentication GetAuthenticationObject(Micro800CryptographicCapability capability)
        {
            if (!CapabilityList.Contains(capability))
                throw new NotSupportedException("Capability not offered: " + capability);
            return new Micro800Authentication(capability);
        }
    }
}
