using System;
using System.Collections.Generic;
using System.Linq;
using BRIROTO.BasicObjects;

namespace BRIROTO.DataModel
{
    /// <summary>
    /// A struct of IComm Address
    /// </summary>
    public class NodeAddress
    {
        /// <summary>
        /// Ethernet IP Node Type Guid String
        /// </summary>
        public const string EthernetIPNodeTypeGuidString = "FE9570B8-2A40-4112-968D-CCA20DE7403F";

        /// <summary>
        /// DeviceNet Node Type GuidString
        /// </summary>
        public const string DeviceNetNodeTypeGuidString = "3C379343-E3D7-4C54-8E11-B533CD2AADA8";

        /// <summary>
        /// ControlNet Node Type GuidString
        /// </summary>
        public const string ControlNetNodeTypeGuidString = "8C7D7229-6C9A-45FC-9C9F-A08F195FF1EE";

        /// <summary>
        /// Ethernet IP Node Type Guid String
        /// </summary>
        public static readonly Guid EthernetIPNodeTypeGuid = new Guid(EthernetIPNodeTypeGuidString);

        /// <summary>
        /// DeviceNet Node Type GuidString
        /// </summary>
        public static readonly Guid DeviceNetNodeTypeGuid = new Guid(DeviceNetNodeTypeGuidString);

        /// <summary>
        /// ControlNet Node Type GuidString
        /// </summary>
        public static readonly Guid ControlNetNodeTypeGuid = new Guid(ControlNetNodeTypeGuidString);

        /// <summary>
        /// Gets the NodeType
        /// </summary>
        public Guid NodeType { get; private set; }

        /// <summary>
        /// Gets the Address
        /// </summary>
        public object Address { get; private set; }

        /// <summary>
        /// default constructor
        /// </summary>
        /// <param name="type">type of address</param>
        /// <param name="address">address object</param>
        public NodeAddress(Guid type, object address)
        {
            this.NodeType = type;
            this.Address = address;
        }

        /// <summary>
        /// Get the Next Available IPv4Address for given Network Settings.
        /// </summary>
        /// <param name="startAddress">start address node used to search</param>
        /// <param name="usedAddresses">used address list</param>
        /// <returns>return an available Address.</returns>
        public static IPv4Address GetNextAvailableIPAddress(IPv4Address startAddress,
            List<NodeAddress> usedAddresses)
        {
            // Only entries whose node type is the Ethernet/IP guid and whose address is an
            // IPv4Address are kept; entries of any other type, or with a null or non-IP address,
            // are dropped.
            List<IPv4Address> used = new List<IPv4Address>();

            foreach (NodeAddress nodeaddress in usedAddresses)
            {
                if (nodeaddress.NodeType == EthernetIPNodeTypeGuid && nodeaddress.Address as IPv4Address != null)
                {
                    used.Add((IPv4Address)(nodeaddress.Address));
                }
            }

            // Calls the private overload that takes a typed list; the public overload takes
            // NodeAddress entries.
            return GetNextAvailableIPAddress(startAddress, used);
        }

        /// <summary>
        /// Gets an avaliable addrss for given address list type.
        /// </summary>
        /// <param name="addresstype">address type look up</param>
        /// <param name="startAddress">start address used to search</param>
        /// <param name="min">minimum value of this address</param>
        /// <param name="max">maximum value of this address</param>
        /// <param name="usedAddresses">list of used </param>
        /// <returns>available single byte address.</returns>
        public static byte GetNextAvailableSingleByteAddress(Guid addresstype,
            byte startAddress, byte min, byte max, List<NodeAddress> usedAddresses)
        {
            List<byte> used = new List<byte>();

            foreach (NodeAddress nodeaddress in usedAddresses)
            {
                // Entries are matched only by node type. The unboxing cast on the next line throws
                // InvalidCastException if a matching address holds anything other than a boxed
                // byte, even an int.
                if (nodeaddress.NodeType == addresstype && nodeaddress.Address != null)
                {
                    used.Add((byte)(nodeaddress.Address));
                }
            }

            // The argument order differs from the public method here: start, used, min, max.
            return GetNextAvailableSingleByteAddress(startAddress, used, min, max);
        }
        #region Private Function Definition

        /// <summary>
        /// Return the next free IPv4Address class.
        /// </summary>
        /// <param name="current">current network settings node</param>
        /// <param name="used">used IPAddress list</param>
        /// <returns>return an available Address.</returns>
        private static IPv4Address GetNextAvailableIPAddress(IPv4Address current, List<IPv4Address> used)
        {
            IPv4Address next = current;

            // When every value of the last octet is used, the start address is returned even
            // though it is in use.
            if (used.Count >= byte.MaxValue + 1 && AllLastOctetsUsed(next, used))
            {
                // Stop if there are no more addresses available.
            }
            else
            {
                // Check to see if the current address is available
                // If the address is not available, then try the next address.
                if (used.Contains(next))
                {
                    // Only the last octet is stepped. Because next starts as current, whether this
                    // changes the caller's start address depends on whether IPv4Address is a class
                    // or a struct.
                    next.IPAddressByte3++;
                    // Each step adds one recursion level, so a long run of used addresses means
                    // deep recursion.
                    return GetNextAvailableIPAddress(next, used);
                }
            }

            return next;
        }

        /// <summary>
        /// Checks whether every last-octet value of the given address is in the used list.
        /// </summary>
        private static bool AllLastOctetsUsed(IPv4Address address, List<IPv4Address> used)
        {
            IPv4Address probe = address;
            bool allUsed = true;
            for (int i = 0; i <= byte.MaxValue; i++)
            {
                if (!used.Contains(probe))
                {
                    allUsed = false;
                }

                probe.IPAddressByte3++;
            }

            return allUsed;
        }

        /// <summary>
        /// Gets the next available single byte address.
        /// </summary>
        /// <param name="current">current value in search</param>
        /// <param name="used">used single byte address</param>
        /// <param name="min">minimum value of search range</param>
        /// <param name="max">maximum value of search range</param>
        /// <returns>availble byte address.</returns>
        private static byte GetNextAvailableSingleByteAddress(byte current,
            List<byte> used, byte min, byte max)
        {
            byte next = current;
            // This is the size of the inclusive range. For min 1 and max 63 it is 63. Callers need
            // min to be at most max.
            int availablerange = (max - min) + 1;

            // If the range is full, the start value is returned unchanged even though it is used.
            // Only distinct values inside the range are counted.
            if (used.Where(u => u >= min && u <= max).Distinct().Count() >= availablerange)
            {
                // Stop if there are no more addresses available.
            }
            else
            {
                // Check to see if the current address is available
                // If the address is not available, then try the next address.
                if (used.Contains(next))
                {
                    if (next < max)
                    {
                        ++next;
                    }
                    else
                    {
                        // Wraps from max back to min, so the search goes all the way round the
                        // range. For min 1 and max 63, a used 63 is followed by a check of 1.
                        next = min;
                    }

                    // The count check above guarantees a free value inside the range, so the
                    // recursion ends.
                    return GetNextAvailableSingleByteAddress(next, used, min, max);
                }
            }

            return next;
        }
        #endregion
    }
}
