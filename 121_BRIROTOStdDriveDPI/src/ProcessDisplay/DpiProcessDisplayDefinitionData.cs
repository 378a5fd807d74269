/*
 * Loads and saves the database-side process display defaults as XML. The data is a hex scale
 * factor limit plus one ProcDisp element per instance, holding the default parameter instance,
 * default scale factor and default custom text. LoadData resets both public fields, walks the
 * child elements, parses the recognized names and skips any others; LoadProcDisplays fills the
 * list from the ProcessDisplays element. SaveData writes the same element names in the same order,
 * so LoadData can read its output back.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using BRIROTO.DataModel.Storage;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.ProcessDisplay
{
    /// <summary>
    ///  Contains the Process Display data that is specific to the database
    /// Is used by modules and drivers.
    /// </summary>
    internal class DpiProcessDisplayDefinitionData : MelvizaModuleDataStore
    {
        private const string XmlScaleFactorLimits = "ScaleFactorLimits";
        private const string XmlProcessDisplays = "ProcessDisplays";
        private const string XmlProcDisp = "ProcDisp";
        private const string XmlDfltParInst = "DfltParInst";
        private const string XmlDfltSclFctr = "DfltSclFctr";
        private const string XmlDfltCustomText = "DfltCustomText";

        public short ScaleFactorLimits;
        public List<DpiProcessDisplayInstanceDefinitionData> ProcessDisplays;

        public override void LoadData(XmlReaderEx reader)
        {
            // Fields are reset first so that a reload keeps no limit or instances from an earlier
            // load.
            ScaleFactorLimits = 0;
            ProcessDisplays = new List<DpiProcessDisplayInstanceDefinitionData>();

            foreach (string s in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                    case XmlScaleFactorLimits:
                        // A value that does not parse as hex throws instead of leaving the limit
                        // at zero.
                        if (!Math2.TryParseHex(reader.ReadElementContentAsString(), out ScaleFactorLimits))
                        {
                            throw new Exception("Unable to get Scale Factor Limits for Proc Disp.");
                        }
                        break;

                    case XmlProcessDisplays:
                        LoadProcDisplays(reader);
                        break;
                }
            }

        }

        /// <summary>
        /// Each ProcDisp must hold DfltParInst, DfltSclFctr and DfltCustomText in that order.
        /// ReadElementContentAsString moves the reader past the element it read, so each later
        /// check tests the name of the next sibling. Children other than ProcDisp are skipped.
        /// </summary>
        private void LoadProcDisplays(XmlReaderEx reader)
        {
            ushort iParInst;
            short iScaleFactor;
            string sCustomText = "";
            foreach (string s in reader.ChildNodes)
            {
               if (reader.Name == XmlProcDisp)
                {
                    // ReadToDescendant both positions the reader and fails when DfltParInst is
                    // absent; either that or a non-hex value throws.
                    if (!reader.ReadToDescendant(XmlDfltParInst)
                        || !Math2.TryParseHex(reader.ReadElementContentAsString(), out iParInst))
                    {
                        throw new Exception("Parameter Instance not usable for Process Display from DB");
                    }

                    if (!(reader.Name == XmlDfltSclFctr)
                        || !Math2.TryParseHex(reader.ReadElementContentAsString(), out iScaleFactor))
                    {
                        throw new Exception("Scale Factor not usable for Process Display from DB");
                    }

                    if (!(reader.Name == XmlDfltCustomText))
                    {
                        throw new Exception("Custom Text not usable for Process Display from DB");
                    }
                    // The custom text is taken verbatim, and an empty element gives an empty
                    // string.
                    sCustomText = reader.ReadElementContentAsString();

                    ProcessDisplays.Add(new DpiProcessDisplayInstanceDefinitionData()
                    {
                        DefaultParameterInstanceNumber = iParInst,
                        DefaultScalingFactorValue =  iScaleFactor,
                        DefaultCustomTextString = sCustomText
                    });
                }
            }

        }

        /// <summary>
        /// ScaleFactorLimits is written before ProcessDisplays, and each instance keeps the element
        /// order that LoadProcDisplays requires. An empty list still produces an empty
        /// ProcessDisplays element.
        /// </summary>
        public override void SaveData(XmlWriter writer)
        {
            writer.WriteElementString(XmlScaleFactorLimits, Math2.ToHexString(ScaleFactorLimits));
            writer.WriteStartElement(XmlProcessDisplays);
            foreach (var item in ProcessDisplays)
            {
                writer.WriteStartElement(XmlProcDisp);
                // Numbers go through Math2.ToHexString to match the TryParseHex calls used on
                // load.
                writer.WriteElementString(XmlDfltParInst, Math2.ToHexString(item.DefaultParameterInstanceNumber));
                writer.WriteElementString(XmlDfltSclFctr, Math2.ToHexString(item.DefaultScalingFactorValue));
                writer.WriteElementString(XmlDfltCustomText, item.DefaultCustomTextString);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
  }
}
