/*
 * Loads and saves the PC-side process display settings as XML. The data is a ProcessDisplays
 * element with one ProcDisp per instance, each holding its parameter instance, scale factor and
 * custom text. LoadData starts from an empty list and reads only the ProcessDisplays child.
 * LoadProcDisplays requires the three values in the order ParInst, SclFctr, CustomText and throws
 * when one is out of place or a number is not hex. SaveData writes the same layout but leaves out
 * the whole ProcessDisplays element when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.ProcessDisplay
{
    /// <summary>
    /// Contains the Process Display data that is specific to the PC
    /// Is used by modules and drivers.
    /// </summary>
    internal class ProcessDisplayConfigData : MelvizaModuleDataStore
    {
        private const string XmlProcessDisplays = "ProcessDisplays";
        private const string XmlProcDisp = "ProcDisp";
        private const string XmlParInst = "ParInst";
        private const string XmlSclFctr = "SclFctr";
        private const string XmlCustomText = "CustomText";

        private const string Xml = "";

        public List<DpiProcessDisplayInstanceConfigData> ProcessDisplays;


        public override void LoadData(XmlReaderEx reader)
        {
            // The list is replaced on every load, so instances from an earlier load do not remain;
            // without a ProcessDisplays element it stays empty.
            ProcessDisplays = new List<DpiProcessDisplayInstanceConfigData>();
            foreach (string s in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                    case XmlProcessDisplays:
                        LoadProcDisplays(reader);
                        break;
                }
            }
        }

        private void LoadProcDisplays(XmlReaderEx reader)
        {
            ushort iParInst;
            short iScaleFactor;
            string sCustomText;
            foreach (string s in reader.ChildNodes)
            {
                if (reader.Name == XmlProcDisp)
                {
                    // ReadToDescendant positions the reader on ParInst. After each
                    // ReadElementContentAsString the reader sits on the next sibling, which is why
                    // SclFctr and CustomText are checked by name rather than searched for.
                    if (!reader.ReadToDescendant(XmlParInst)
                        || !Math2.TryParseHex(reader.ReadElementContentAsString(), out iParInst))
                    {
                        throw new Exception("Parameter Instance not usable for Process Display from DB");
                    }

                    if (!(reader.Name == XmlSclFctr)
                        || !Math2.TryParseHex(reader.ReadElementContentAsString(), out iScaleFactor))
                    {
                        throw new Exception("Scale Factor not usable for Process Display from DB");
                    }

                    if (!(reader.Name == XmlCustomText))
                    {
                        throw new Exception("Custom Text not usable for Process Display from DB");
                    }
                    // An empty CustomText element yields an empty string.
                    sCustomText = reader.ReadElementContentAsString();

                    ProcessDisplays.Add(new DpiProcessDisplayInstanceConfigData()
                    {
                        ParameterInstanceNumber = iParInst,
                        ScalingFactorValue = iScaleFactor,
                        CustomTextString = sCustomText
                    });
                }
            }
        }

        public override void SaveData(XmlWriter writer)
        {
            // Skipping the element for an empty list means the saved XML has no ProcessDisplays
            // node. LoadData then leaves the list empty, so the round trip still matches.
            if (ProcessDisplays.Count > 0)
            {
                writer.WriteStartElement(XmlProcessDisplays);
                foreach (var item in ProcessDisplays)
                {
                    writer.WriteStartElement(XmlProcDisp);
                    // Numbers are written in hex to match the TryParseHex calls in
                    // LoadProcDisplays.
                    writer.WriteElementString(XmlParInst, Math2.ToHexString(item.ParameterInstanceNumber));
                    writer.WriteElementString(XmlSclFctr, Math2.ToHexString(item.ScalingFactorValue));
                    // The custom text passes through BlankOutInvalidXmlChars before writing,
                    // whereas the database-side store writes its default text unchanged.
                    writer.WriteElementString(XmlCustomText, item.CustomTextString.BlankOutInvalidXmlChars());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

        }
    }
}
