/*
 * Describes which module identities a ModuleIdentity XML element accepts. The brand is fixed by
 * the caller, and there are ranges for family, customization and configuration codes and for the
 * version. The constructor starts every range as Any and narrows it from the child elements it
 * recognizes. IsInRange then requires the brand and all four ranges to match.
 */
using System;
using System.Xml;

using ElnoVan;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.Node
{
    internal class ModuleIdRange
    {
        public ValueRange<uint> FamilyCode
        {
            get;
            private set;
        }

        public ValueRange<uint> CustomCode
        {
            get;
            private set;
        }

        public ValueRange<uint> ConfigCode
        {
            get;
            private set;
        }

        public ValueRange<Version> Version
        {
            get;
            private set;
        }

        private RaStdDrvBrandCode m_brand;

        /// <summary>
        /// Unrecognized child elements are ignored, and a repeated element replaces the earlier
        /// one. Absent elements leave their range as Any, so an empty ModuleIdentity accepts every
        /// ID of the brand.
        /// </summary>
        public ModuleIdRange(XmlNode moduleIdentity, RaStdDrvBrandCode brand)
        {
            m_brand = brand;
            FamilyCode = new ValueRange<uint>(RangeType.Any);
            CustomCode = new ValueRange<uint>(RangeType.Any);
            ConfigCode = new ValueRange<uint>(RangeType.Any);
            Version = new ValueRange<Version>(RangeType.Any);

            ValueRange<uint> uintValue;
            ValueRange<Version> versionValue;
            foreach (XmlNode oneNode in moduleIdentity.ChildNodes)
            {
                switch (oneNode.Name)
                {
                    case "FamilyCode":
                        if (ValueRange<uint>.GetValueRange(oneNode, DpiNodeXml.TryParseUInt, out uintValue))
                        {
                            FamilyCode = uintValue;
                        }
                        else
                        {
                            if (DpiNodeXml.logger.IsWarnEnabled)
                            {
                                DpiNodeXml.logger.Warn("Unable to parse Family Code");
                            }
                            // An unparsable element becomes None, which matches nothing, so one
                            // malformed code makes this range reject every ID instead of being
                            // ignored.
                            FamilyCode = new ValueRange<uint>(RangeType.None);
                        }
                        break;

                    case "CustomCode":
                        if (ValueRange<uint>.GetValueRange(oneNode, DpiNodeXml.TryParseUInt, out uintValue))
                        {
                            CustomCode = uintValue;
                        }
                        else
                        {
                            if (DpiNodeXml.logger.IsWarnEnabled)
                            {
                                DpiNodeXml.logger.Warn("Unable to parse Customization Code");
                            }
                            CustomCode = new ValueRange<uint>(RangeType.None);
                        }
                        break;

                    case "ConfigCode":
                        if (ValueRange<uint>.GetValueRange(oneNode, DpiNodeXml.TryParseUInt, out uintValue))
                        {
                            ConfigCode = uintValue;
                        }
                        else
                        {
                            if (DpiNodeXml.logger.IsWarnEnabled)
                            {
                                DpiNodeXml.logger.Warn("Unable to parse Configuration Code");
                            }
                            ConfigCode = new ValueRange<uint>(RangeType.None);
                        }
                        break;

                    case "Version":
                        // Versions are parsed with Math2.TryParseVersion and compared through
                        // Version's own ordering.
                        if (ValueRange<Version>.GetValueRange(oneNode, Math2.TryParseVersion, out versionValue))
                        {
                            Version = versionValue;
                        }
                        else
                        {
                            if (DpiNodeXml.logger.IsWarnEnabled)
                            {
                                DpiNodeXml.logger.Warn("Unable to parse Version");
                            }
                            Version = new ValueRange<Version>(RangeType.None);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// All five tests must hold. Example: with FamilyCode given as MinMax 10 to 20 and the
        /// other elements absent, an ID of this brand with family code 15 matches. Family code 21
        /// does not, and neither does any ID of another brand.
        /// </summary>
        public bool IsInRange(DpiId id)
        {

            return ((id.BrandCode == m_brand) &&
                    (FamilyCode.IsInRange(id.FamilyCode)) &&
                    (CustomCode.IsInRange(id.CustomCode)) &&
                    (ConfigCode.IsInRange(id.ConfigCode)) &&
                    (Version.IsInRange(id.Version)));
        }
    }
}
