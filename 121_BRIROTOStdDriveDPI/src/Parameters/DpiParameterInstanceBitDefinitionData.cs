/*
 * Adds a bit-enumeration mask to a parameter definition; DpiParameterDefinitionData builds this
 * class when a ParamX element carries ParType "Bit". It hooks the base load and save steps. The
 * mask is reset before the base load, read as a child element only after the base handler declines
 * the name, and written after the base children.
 */
using System;
using System.Xml;
using BRIROTO.DataModel.Storage;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Parameters
{
    internal class DpiParameterInstanceBitDefinitionData : DpiParameterInstanceDefinitionData
    {
        public const string XmlBitType = @"Bit";
        private const string XmlBitEnumMask = @"BitEnumMask";
        public uint BitEnumMask;

        public override string ItemType
        {
            get { return XmlBitType; }
        }

        internal protected override void LoadData(XmlReaderEx reader, Version version)
        {
            // Cleared before base.LoadData because the base only resets its own fields; with no
            // BitEnumMask element the mask stays 0.
            BitEnumMask = 0;
            base.LoadData(reader, version);
        }

        protected override void HandleChildRead(XmlReaderEx reader, string name, out bool handled)
        {
            base.HandleChildRead(reader, name, out handled);
            // Base names take priority, so a child named like a base element never reaches the
            // mask case.
            if (handled) return;

            switch (name)
            {
                case XmlBitEnumMask:
                    ReadBitEnumMask(reader);
                    handled = true;
                    break;
            }
        }

        private void ReadBitEnumMask(XmlReaderEx reader)
        {
            string bitEnumMaskStr = reader.ReadElementContentAsString();
            if (!Math2.TryParseHex(bitEnumMaskStr, out BitEnumMask))
            {
                throw new Exception(@"Unable to parse Bit Enum mask: " + bitEnumMaskStr);
            }
        }

        internal protected override void SaveChildData(XmlWriter writer)
        {
            base.SaveChildData(writer);

            // A zero mask is not written, which matches the zero default on load.
            if (BitEnumMask != 0)
            {
                writer.WriteElementString(XmlBitEnumMask, Math2.ToHexString(BitEnumMask));
            }
        }
    }
}
