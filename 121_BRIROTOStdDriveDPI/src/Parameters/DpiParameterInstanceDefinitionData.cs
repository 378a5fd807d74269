/*
 * Holds one parameter's definition: descriptor flags, offline minimum, maximum and default,
 * instance numbers for min/max/default, scaling and help, a fixed scale, a formula number and a
 * default link. LoadData resets every field, then walks attributes and child elements through
 * HandleAttrRead and HandleChildRead. The descriptors and the min/max/default triple are
 * attributes; everything else is a child element. SaveAttrData and SaveChildData write the same
 * names back and omit child elements whose values equal the load defaults, so omitted and default
 * values read back alike. The bit subclass extends the virtual handlers by calling the base first.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using BRIROTO.StdDrive.DPI.BasicParameters;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Parameters
{
    internal class DpiParameterInstanceDefinitionData
    {
        private const string XmlDescriptor = @"Desc";
        private const string XmlExtendedDescriptor = @"ExtDesc";
        private const string XmlMinMaxDflt = @"MinMaxDflt";
        private const string XmlMmdInstance = @"MmdInst";
        private const string XmlScaleInstance = @"SclInst";
        private const string XmlFormulaNumber = @"FormulaNumber";
        private const string XmlHelpInstance = @"HelpInst";
        private const string XmlScale = @"Scale";
        private const string XmlDefaultLink = @"DfltLink";

        public DpiParameterDescriptor Descriptor;
        public DpiParameterExtendedDescriptor ExtendedDescriptor;
        /// <summary>
        /// The three Offline values come from one MinMaxDflt attribute and are always written back,
        /// even when all are zero.
        /// </summary>
        public uint OfflineMinimum;
        public uint OfflineMaximum;
        public uint OfflineDefault;
        public ushort MinimumInstance;
        public ushort MaximumInstance;
        public ushort DefaultInstance;
        /// <summary>
        /// Instance numbers default to 0, which SaveChildData treats as unset.
        /// </summary>
        public ushort MultiplierInstance;
        public ushort DivisorInstance;
        public ushort BaseInstance;
        public ushort OffsetInstance;
        public byte FormulaNumber;
        public ushort HelpInstance;
        /// <summary>
        /// Scale factors default to 1 and Offset to 0, an identity scaling; only a scale that
        /// differs from it is written.
        /// </summary>
        public ushort Multiplier;
        public ushort Divisor;
        public ushort Base;
        /// <summary>
        /// Offset is the only signed scale value, and it travels through the same int list as the
        /// other three.
        /// </summary>
        public Int16 Offset;
        public ushort DefaultLink;

        public virtual string ItemType
        {
            get { return null; }
        }

        internal protected virtual void LoadData(XmlReaderEx reader, Version version)
        {
            Descriptor = 0;
            ExtendedDescriptor = 0;
            OfflineMinimum = OfflineMaximum = OfflineDefault = 0;
            MinimumInstance = DefaultInstance = MaximumInstance = 0;
            MultiplierInstance = DivisorInstance = BaseInstance = OffsetInstance = 0;
            FormulaNumber = 0;
            HelpInstance = DefaultLink = 0;
            // These defaults must match the tests in SaveChildData: an element left out on save
            // because it held defaults reads back as exactly these values.
            Base = Divisor = Multiplier = 1;
            Offset = 0;

            bool handled;
            foreach (string attrNode in reader.Attributes)
            {
                HandleAttrRead(reader, reader.Name, out handled);
            }
            foreach (string childrenNode in reader.ChildNodes)
            {
                HandleChildRead(reader, reader.Name, out handled);
            }
        }

        protected virtual void HandleAttrRead(XmlReaderEx reader, string name, out bool handled)
        {
            // Same pattern as the child handler: handled starts true and only the default case
            // clears it, so an override can run the base first and take the rest.
            handled = true;
            switch (name)
            {
                case XmlDescriptor:
                    ReadDescriptor(reader);
                    break;
                case XmlExtendedDescriptor:
                    ReadExtendedDescriptor(reader);
                    break;
                case XmlMinMaxDflt:
                    ReadMinMaxDflt(reader);
                    break;
                default:
                    handled = false;
                    break;
            }
        }
        
        protected virtual void HandleChildRead(XmlReaderEx reader, string name, out bool handled)
        {
            handled = true;
            switch (name)
            {
                case XmlMmdInstance:
                    ReadMmdInstance(reader);
                    break;
                case XmlScale:
                    ReadScale(reader);
                    break;
                case XmlScaleInstance:
                    ReadScaleInstance(reader);
                    break;
                case XmlFormulaNumber:
                    ReadFormulaNumber(reader);
                    break;
                case XmlHelpInstance:
                    ReadHelpInstance(reader);
                    break;
                case XmlDefaultLink:
                    ReadDefaultLink(reader);
                    break;
                default:
                    handled = false;
                    break;
            }
        }

        private void ReadDefaultLink(XmlReaderEx reader)
        {
            string defLinkStr = reader.ReadElementContentAsString();
            // Like every child reader here it takes element text, not an attribute; non-hex text
            // aborts the load.
            if (!Math2.TryParseHex(defLinkStr, out DefaultLink))
            {
                throw new Exception("Unable to parse DB default link: " + defLinkStr);
            }
        }
        
        private void ReadHelpInstance(XmlReaderEx reader)
        {
            string helpInstanceStr = reader.ReadElementContentAsString();
            if (!Math2.TryParseHex(helpInstanceStr, out HelpInstance))
            {
                throw new Exception("Unable to parse DB help instance: " + helpInstanceStr);
            }
        }

        private void ReadFormulaNumber(XmlReaderEx reader)
        {
            string formNumGtr = reader.ReadElementContentAsString();
            if (!Math2.TryParseHex(formNumGtr, out FormulaNumber))
            {
                throw new Exception("Unable to parse DB formula number: " + formNumGtr);
            }
        }

        private void ReadScaleInstance(XmlReaderEx reader)
        {
            string scaleInstancesStr = reader.ReadElementContentAsString();
            List<ushort> scaleInstances;
            if (!Math2.TryParseHexList(scaleInstancesStr, out scaleInstances))
            {
                throw new Exception("Unable to parse Parameter scale instances from DB: " + scaleInstancesStr);
            }
            // Exactly four values are required, in the order base, multiplier, divisor, offset; a
            // list of three or five throws rather than filling only some fields.
            if (scaleInstances.Count != 4)
            {
                throw new Exception("Incorrect # of scale instance numbers in DB: " + scaleInstances.Count);
            }
            BaseInstance = scaleInstances[0];
            MultiplierInstance = scaleInstances[1];
            DivisorInstance = scaleInstances[2];
            OffsetInstance = scaleInstances[3];
        }

        private void ReadScale(XmlReaderEx reader)
        {
            string scalesStr = reader.ReadElementContentAsString();
            List<int> scales;
            // Parsed as int so the signed offset can be carried; the casts below then narrow each
            // value.
            if (!Math2.TryParseHexList(scalesStr, out scales))
            {
                throw new Exception("Unable to parse scales in DB: " + scalesStr);
            }
            if (scales.Count != 4)
            {
                throw new Exception("Incorrect # of scale numbers in DB: " + scales.Count);
            }
            // These are narrowing casts: in the default unchecked context an int of 65536 becomes
            // 0 for Base, and 65535 becomes -1 for Offset.
            Base = (ushort)scales[0];
            Multiplier = (ushort)scales[1];
            Divisor = (ushort)scales[2];
            Offset = (Int16)scales[3];
        }

        private void ReadMmdInstance(XmlReaderEx reader)
        {
            string minMaxDfltInstancesStr = reader.ReadElementContentAsString();
            List<ushort> minMaxDfltInstances;
            if (!Math2.TryParseHexList(minMaxDfltInstancesStr, out minMaxDfltInstances))
            {
                throw new Exception("Unable to parse Parameter Min/Max/Default instances from DB: " + minMaxDfltInstancesStr);
            }
            // The list order is minimum, maximum, default; any count other than three throws.
            if (minMaxDfltInstances.Count != 3)
            {
                throw new Exception("Incorrect # of Min/Max/Default Instances in DB: " + minMaxDfltInstances.Count);
            }
            MinimumInstance = minMaxDfltInstances[0];
            MaximumInstance = minMaxDfltInstances[1];
            DefaultInstance = minMaxDfltInstances[2];
        }

        private void ReadMinMaxDflt(XmlReaderEx reader)
        {
            List<uint> mmd;
            // Unlike the child readers this uses reader.Value, because MinMaxDflt is an attribute
            // of the ParamX element.
            if (!Math2.TryParseHexList(reader.Value, out mmd))
            {
                throw new Exception("Unable to parse Parameter Min/Max/Dflt from DB: " + reader.Value);
            }
            if (mmd.Count != 3)
            {
                throw new Exception("Incorrect # of Parameter Min/Max/Default in DB: " + mmd.Count);
            }
            OfflineMinimum = mmd[0];
            OfflineMaximum = mmd[1];
            OfflineDefault = mmd[2];
        }

        private void ReadDescriptor(XmlReaderEx reader)
        {
            uint descriptor;
            string descriptorStr = reader.Value;
            if (!Math2.TryParseHex(descriptorStr, out descriptor))
            {
                throw new Exception("Unable to parse Parameter descriptor as uint: " + descriptorStr);
            }
            Descriptor = (DpiParameterDescriptor)descriptor;
        }

        private void ReadExtendedDescriptor(XmlReaderEx reader)
        {
            uint extDescriptor;
            string extDescriptorStr = reader.Value;
            if (!Math2.TryParseHex(extDescriptorStr, out extDescriptor))
            {
                throw new Exception("Unable to parse Parameter extended descriptor as uint: " + extDescriptorStr);
            }
            ExtendedDescriptor = (DpiParameterExtendedDescriptor)extDescriptor;
        }

        internal protected virtual void SaveAttrData(XmlWriter writer)
        {
            // Desc and MinMaxDflt are written even when zero, while ExtDesc is written only when
            // nonzero; the zero defaults in LoadData make both forms read back the same.
            writer.WriteAttributeString(XmlDescriptor, Math2.ToHexString((uint)Descriptor));
            if (ExtendedDescriptor != 0)
            {
                writer.WriteAttributeString(XmlExtendedDescriptor, Math2.ToHexString((uint) ExtendedDescriptor));
            }
            writer.WriteAttributeString(XmlMinMaxDflt, Math2.ToHexList(new[]{OfflineMinimum, OfflineMaximum, OfflineDefault}));
        }

        internal protected virtual void SaveChildData(XmlWriter writer)
        {
            // Each group is written only if some member differs from its LoadData default, and
            // then whole: MinimumInstance 5 with the other two at 0 writes all three values, 5, 0,
            // 0.
            if (MinimumInstance != 0 || MaximumInstance != 0 || DefaultInstance != 0)
            {
                writer.WriteElementString(XmlMmdInstance, Math2.ToHexList(new List<ushort>{MinimumInstance, MaximumInstance, DefaultInstance}));
            }
            if (Base != 1 || Multiplier != 1 || Divisor != 1 || Offset != 0)
            {
                // Example: Base 1, Multiplier 10, Divisor 1, Offset 0 differs from identity, so
                // all four are written in the order Base, Multiplier, Divisor, Offset, which is
                // the order ReadScale expects.
                writer.WriteElementString(XmlScale, Math2.ToHexList(new List<int>{Base, Multiplier, Divisor, Offset}));
            }
            if (BaseInstance != 0 || MultiplierInstance != 0 || DivisorInstance != 0 || OffsetInstance != 0)
            {
                writer.WriteElementString(XmlScaleInstance, Math2.ToHexList(new List<ushort>{BaseInstance, MultiplierInstance, DivisorInstance, OffsetInstance}));
            }
            if (FormulaNumber != 0)
            {
                writer.WriteElementString(XmlFormulaNumber, Math2.ToHexString(FormulaNumber));
            }
            if (HelpInstance != 0)
            {
                writer.WriteElementString(XmlHelpInstance, Math2.ToHexString(HelpInstance));
            }
            if (DefaultLink != 0)
            {
                writer.WriteElementString(XmlDefaultLink, Math2.ToHexString(DefaultLink));
            }
        }
    }
}
