using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using log4net;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// A set of <see cref="ModuleIdRange"/>s for a Module.
    /// </summary>
    internal class ModuleIdRangeSet
    {
        /// <summary>
        /// Ranges included in set.
        /// </summary>
        public List<ModuleIdRange> Ranges { get; private set; }

        /// <summary>
        /// Creates a new set of <see cref="ModuleIdRange"/>s from an XML node.
        /// </summary>
        /// <param name="moduleIdentitySet">XML node with set information.</param>
        /// <param name="brand">Brand code for set.</param>
        public static ModuleIdRangeSet GetRangeSet(XmlNode moduleIdentitySet, RaStdDrvBrandCode brand)
        {
            // Ranges is always a list, never null, so a set with no ModuleIdentity children
            // matches nothing rather than throwing.
            ModuleIdRangeSet set = new ModuleIdRangeSet();
            set.Ranges = new List<ModuleIdRange>();

            foreach (XmlNode innerNode in moduleIdentitySet.ChildNodes)
            {
                // Other children are skipped silently; every ModuleIdentity child applies the same
                // brand passed in.
                if (innerNode.Name != "ModuleIdentity") continue;
                set.Ranges.Add(new ModuleIdRange(innerNode, brand));
            }

            return set;
        }

        /// <summary>
        /// Check if an ID matches the range set.
        /// </summary>
        /// <param name="id">Drive ID to check.</param>
        /// <returns>True iff drive is included in set.</returns>
        /// <remarks>Drive ID is treated as a set "ID", and Unique "Version"
        /// is ignored.</remarks>
        public bool IsIdInRange(DsiId id)
        {
            foreach (ModuleIdRange range in Ranges)
            {
                // The set is a union: one matching range is enough, and the order of the ranges
                // does not change the result.
                if (range.IsInRange(id)) return true;
            }

            return false;
        }

        /// <summary>
        /// Checks only the family code, not the brand, so a family from another brand can match
        /// here but not in IsIdInRange.
        /// </summary>
        public bool IsFamilyInRange(byte family)
        {
            foreach (ModuleIdRange range in Ranges)
            {
                if (range.IsFamilyInRange(family))
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// A range of allowed values (or just one) suitable for comparing with a byte in a very 
    /// convenient way.
    /// </summary>
    internal class ValueRange
    {
        /// <summary>
        /// Minimum value in range.
        /// </summary>
        public byte Min { get; private set; }

        /// <summary>
        /// Maximum value in range.
        /// </summary>
        public byte Max { get; private set; }

        /// <summary>
        /// Creates a value range from XML data.
        /// </summary>
        /// <param name="node">Node to parse for value range.</param>
        public ValueRange(XmlNode node)
        {
            Min = Max = 0;
            // An empty element such as <FamilyCode/> is rejected instead of being read as zero.
            if (false == node.HasChildNodes) throw new ArgumentException("Unable to parse ValueRange: No child nodes in provided node");

            byte val;
            // Only the first child is checked: plain text gives a single value (for example 5
            // gives Min = Max = 5), anything else must hold a MinMax element.
            if (node.ChildNodes[0] is XmlText)
            {
                if (!Math2.TryParseInteger(node.InnerText, out val)) throw new ArgumentException("Unable to parse ValueRange: value text is invalid");
                Min = val;
                Max = val;
                return;
            }

            var minMax = DsiXmlLimiting.GetChildNode(node, "MinMax");
            // Reached when the first child is an element or comment but no MinMax child exists.
            if (minMax.IsNull()) throw new ArgumentException("Unable to parse ValueRange: no value, nor min-max");

            // Min and Max must both be present; a missing attribute throws a null reference, not
            // this ArgumentException.
            if (!Math2.TryParseInteger(minMax.Attributes["Min"].Value, out val)) throw new ArgumentException("Unable to parse ValueRange: min string is invalid");
            Min = val;
            if (!Math2.TryParseInteger(minMax.Attributes["Max"].Value, out val)) throw new ArgumentException("Unable to parse ValueRange: max string is invalid");
            Max = val;
        }

        /// <summary>
        /// Returns true iff the provided value is contained in the range.
        /// </summary>
        /// <param name="value">Value to check.</param>
        /// <returns>True iff the provided value is contained in the range.</returns>
        public bool IsInRange(byte value)
        {
            // Both ends are inclusive. If Min is greater than Max, no value matches, since order
            // is not checked at parse time.
            return (value >= Min && value <= Max);
        }

        /// <summary>
        /// Collates the provided available values list into a list containing those values
        /// included within the limits set by this ValueRange.
        /// </summary>
        /// <param name="availableValues">Set of available values.</param>
        /// <returns>List of values from the available list that are contained within the
        /// limits.</returns>
        public List<byte> GetLegalValues(IList<byte> availableValues)
        {
            List<byte> list = new List<byte>();

            foreach (byte value in availableValues)
            {
                // Keeps the input order and any duplicates of the available values.
                if (IsInRange(value)) list.Add(value);
            }

            return list;
        }
    }

    /// <summary>
    /// Ranges compatible with the ModuleIdentity definitions in modules such as {DSI}/MemoryMap and {DSI}/AdvancedFunctions
    /// </summary>
    internal class ModuleIdRange
    {
        /// <summary>
        /// Brand of ID permitted.
        /// </summary>
        private RaStdDrvBrandCode m_brand;

        /// <summary>
        /// Familiy code range.
        /// </summary>
        public ValueRange FamilyCode { get; private set; }

        /// <summary>
        /// Create identity range from read information.
        /// </summary>
        /// <param name="moduleIdentity">ModuleIdentity XML tag as read.</param>
        /// <param name="brand">Brand of ID permitted.</param>
        public ModuleIdRange(XmlNode moduleIdentity, RaStdDrvBrandCode brand)
        {
            m_brand = brand;

            // Only FamilyCode is read. If it is missing, FamilyCode stays null and both range
            // checks throw. If it appears twice, the last one wins.
            foreach (XmlNode innerNode in moduleIdentity.ChildNodes)
            {
                switch (innerNode.Name)
                {
                    case "FamilyCode":
                        FamilyCode = new ValueRange(innerNode);
                        break;
                }
            }
        }

        /// <summary>
        /// Check if an ID matches the provided one.
        /// </summary>
        /// <param name="id">Drive ID to check.</param>
        /// <returns>True iff drive is contained in range.</returns>
        /// <remarks>Drive ID is treated as a single "ID", and Unique "Version" is ignored.</remarks>
        public bool IsInRange(DsiId id)
        {
            // The cast requires the ID to be a RaStdDriveId, otherwise it throws. The family code
            // is cut to a byte before the compare.
            return id.BrandCode == m_brand && FamilyCode.IsInRange((byte)id.FamilyCode);
        }

        /// <summary>
        /// Check if a specific family code is compatibility matches the provided one.
        /// </summary>
        /// <param name="family">Drive family code to check.</param>
        /// <returns>True iff drive is contained in range.</returns>
        public bool IsFamilyInRange(byte family)
        {
            return FamilyCode.IsInRange(family);
        }

        private static ILog logger = LogManager.GetLogger(typeof(ModuleIdRange));
    }

}
