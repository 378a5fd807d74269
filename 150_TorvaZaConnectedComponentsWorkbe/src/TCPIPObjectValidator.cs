/*
 * Checks a TCP/IP interface object field by field and logs every failure rather than stopping. The
 * fields covered are the startup mode and configuration-control word, the physical link path, the
 * IP addresses, the name lengths and the address-conflict record.
 */
using System;
using System.Linq;
using System.Collections.Specialized;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsValidators
{
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class TCPIPObjectValidator : CIPObjectValidator<TCPIPObject>
    {
        public TCPIPObjectValidator(string tag) : base(tag) { }

        /// <summary>
        /// This constructor ignores the configuration attributes and leaves the tag empty.
        /// </summary>
        public TCPIPObjectValidator(NameValueCollection attributes) : base(string.Empty) { }

        protected override void DoValidate(TCPIPObject objectToValidate, object currentTarget, string key, Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResults valResults)
        {
            // ConfControl, PhysicalLink, InterfaceConfiguration, HostName and ConflictDetected
            // must all be non-null. There is no null guard, so a missing one throws.
            ValidateEnumValue(valResults, currentTarget, "Startup", objectToValidate.ConfControl.StartupConfig, typeof(TCPIPObject.eStartupConfig));
            // The configuration control is converted to bytes, and its first four bytes are read
            // as one uint in the machine's byte order. That value must not exceed 0x12.
            uint configControlBytes = BitConverter.ToUInt32((byte[])objectToValidate.ConfControl, 0);
            ValidateRange(valResults, currentTarget, "ConfControl", configControlBytes, 0x12u, 0u);
            ValidateRange(valResults, currentTarget, "PathSize", objectToValidate.PhysicalLink.PathSize, 6, 0);
            // Path must hold exactly twice PathSize entries, so a PathSize of 3 requires a 6-entry
            // path. PathSize itself is capped at 6.
            ValidateRange(valResults, currentTarget, "Path", objectToValidate.PhysicalLink.Path.Count(), objectToValidate.PhysicalLink.PathSize * 2, objectToValidate.PhysicalLink.PathSize * 2);
            ValidateRange(valResults, currentTarget, "IPAddress", objectToValidate.InterfaceConfiguration.IPAddress, uint.MaxValue, 0u);
            ValidateRange(valResults, currentTarget, "NetworkMask", objectToValidate.InterfaceConfiguration.NetworkMask, uint.MaxValue, 0u);
            // The gateway and both name servers reject values above 0xDFFFFFFF, while the IP
            // address and network mask accept any uint.
            ValidateRange(valResults, currentTarget, "GatewayAddress", objectToValidate.InterfaceConfiguration.GatewayAddress, 0xDFFFFFFFu, 0u);
            ValidateRange(valResults, currentTarget, "NameServer", objectToValidate.InterfaceConfiguration.NameServer, 0xDFFFFFFFu, 0u);
            ValidateRange(valResults, currentTarget, "NameServer2", objectToValidate.InterfaceConfiguration.NameServer2, 0xDFFFFFFFu, 0u);
            // Domain names may be up to 48 characters and host names up to 64, and an empty string
            // passes either check.
            ValidateRange(valResults, currentTarget, "DomainName", objectToValidate.InterfaceConfiguration.DomainName.Length, 48L, 0L);
            ValidateRange(valResults, currentTarget, "HostName", objectToValidate.HostName.Length, 64L, 0L);
            ValidateEnumValue(valResults, currentTarget, "AcdActivity", objectToValidate.ConflictDetected.AcdActivity, typeof(TCPIPObject.eACDMode));
            // The conflict record's remote MAC must have exactly 6 entries and its ARP PDU exactly
            // 28.
            ValidateRange(valResults, currentTarget, "RemoteMAC", objectToValidate.ConflictDetected.RemoteMAC.Count(), 6L, 6L);
            ValidateRange(valResults, currentTarget, "ArpPdu", objectToValidate.ConflictDetected.ArpPdu.Count(), 28L, 28L);
        }
    }
}
