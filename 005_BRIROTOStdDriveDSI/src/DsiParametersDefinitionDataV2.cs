/*
 * Holds parameter definitions keyed by parameter number and moves them between XML and the older
 * V1 data object. LoadData walks a Parameters element of ParamX children and parses hex attributes
 * into DsiParameterItemDefinitionDataV2 entries. SaveData writes the same layout but leaves out
 * attributes whose values equal the defaults ReadParameter assumes, so omitted values come back
 * unchanged on reload. The IStoredDataNativeV1 pair copies entries field by field to and from
 * DsiParametersDefinitionData. Each load replaces ParameterData with a new dictionary, discarding
 * earlier contents.
 */
using System;
using System.Collections.Generic;
using BRIROTO.DataModel.Storage;
using log4net;
using System.Xml;
using BRIROTO.DataModel;
using BRIROTO.DataModel.V1Files;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI {
	class DsiParametersDefinitionDataV2: MelvizaModuleDataStore, IStoredDataNativeV1  {
		/// <summary>
		/// Keyed by parameter number; if the XML repeats a number, only the last ParamX read is
		/// kept.
		/// </summary>
		public Dictionary<UInt16,DsiParameterItemDefinitionDataV2> ParameterData;

        #region Xml Strings
        const String XmlParameters = "Parameters";
        const String XmlParamX = "ParamX";
        const String XmlNum = "Num";
        const String XmlMinMaxDflt = "MinMaxDflt";
        const String XmlUnits = "Units";
        const String XmlScale = "Scale";
        const String XmlReadOnly = "ReadOnly";
        const String XmlReadOnlyIfRunning = "ReadOnlyIfRun";
        const String XmlHidden = "Hidden";
        const String XmlParameterType = "ParType";
        const String XmlRamOnly = "RamOnly";
        const String XmlNotDatalinkIn = "NotDatalinkIn";

        /// <summary>
        /// Four spaces; used both as the units when the attribute is missing and as the value
        /// SaveData leaves out.
        /// </summary>
        const String DefaultUnits = "    ";
        #endregion



        /// <summary>
        /// Starts from an empty dictionary, then checks reader.Name at each step of ChildNodes and
        /// reads only the steps named Parameters; other children are ignored.
        /// </summary>
        public override void LoadData(XmlReaderEx reader)
        {
            ParameterData = new Dictionary<ushort, DsiParameterItemDefinitionDataV2>();
            foreach (String str in reader.ChildNodes)
            {
                if (reader.Name == XmlParameters)
                {
                    ReadParameters(reader);
                }
            }
        }

        /// <summary>
        /// Same pattern one level down: only ParamX children are parsed.
        /// </summary>
        void ReadParameters(XmlReaderEx reader)
        {
            foreach (String str in reader.ChildNodes)
            {
                if (reader.Name == XmlParamX)
                {
                    ReadParameter(reader);
                }
            }
        }

        /// <summary>
        /// Parses one ParamX element. Num, ParType and MinMaxDflt are required, and a missing or
        /// malformed value throws; the remaining attributes are optional and keep the defaults
        /// below. Each value is found with MoveToAttribute, so attribute order in the XML does not
        /// matter.
        /// </summary>
        void ReadParameter(XmlReaderEx reader)
        {
            UInt16 number=0;
            UInt16 min = 0;
            UInt16 max = 0;
            UInt16 dflt = 0;
            String units = DefaultUnits;
            DsiParameterType type = DsiParameterType.UnsignedShort;
            bool readOnly = false;
            bool readOnlyIfRunning = false;
            bool hidden = false;
            bool ramOnly = false;
            // The scale defaults 1, 1, 1, 0 are the values SaveData treats as no scaling and
            // omits.
            ushort scaleBase = 1;
            ushort scaleMul = 1;
            ushort scaleDiv = 1;
            short scaleOffset = 0;
            List<int> values;
            UInt32 tmpUint32;
            bool notDatalinkIn = false;

            if (!reader.MoveToAttribute(XmlNum))
            {
                throw new Exception("No Number defined for parameter in DB file");
            }
            if (!Math2.TryParseHex(reader.Value, out number))
            {
                throw new Exception("Parameter number in DB file isn't a ushort: " + reader.Value);
            }

            if (!reader.MoveToAttribute(XmlParameterType))
            {
                throw new Exception("No Parameter Type defined for parameter in DB file");
            }
            if (!Math2.TryParseHex(reader.Value, out tmpUint32))
            {
                throw new Exception("Parameter type in DB file isn't a uint: " + reader.Value);
            }
            type = (DsiParameterType)tmpUint32;

            if (!reader.MoveToAttribute(XmlMinMaxDflt))
            {
                throw new Exception("No Min/Max/Dflt defined for parameter in DB file");
            }
            if (!Math2.TryParseHexList(reader.Value, out values))
            {
                throw new Exception("Unable to parse Parameter Min/Max/Dflt from DB: " + reader.Value);
            }
            // MinMaxDflt must list exactly three hex values, in the order minimum, maximum,
            // default.
            if (values.Count != 3)
            {
                throw new Exception("Incorrect # of Parameter Min/Max/Default in DB: " + values.Count);
            }
            min = (UInt16)values[0];
            max = (UInt16)values[1];
            dflt = (UInt16)values[2];

            if (reader.MoveToAttribute(XmlUnits))
            {
                units = reader.Value;
            }
            // Flags are set only by the exact text TRUE; any other value, including lower case,
            // leaves them false.
            if (reader.MoveToAttribute(XmlReadOnly) && reader.Value == "TRUE")
            {
                readOnly = true;
            }
            if (reader.MoveToAttribute(XmlReadOnlyIfRunning) && reader.Value == "TRUE")
            {
                readOnlyIfRunning = true;
            }
            if (reader.MoveToAttribute(XmlHidden) && reader.Value == "TRUE")
            {
                hidden = true;
            }
            if (reader.MoveToAttribute(XmlRamOnly) && reader.Value == "TRUE")
            {
                ramOnly = true;
            }
            if (reader.MoveToAttribute(XmlScale))
            {
                if (!Math2.TryParseHexList(reader.Value, out values))
                {
                    throw new Exception("Unable to parse Parameter Scale from DB: " + reader.Value);
                }
                // Scale needs four values in the order base, multiplier, divisor, offset.
                if (values.Count != 4)
                {
                    throw new Exception("Incorrect # of Parameter Scale in DB: " + values.Count);
                }
                scaleBase = (UInt16)values[0];
                scaleMul = (UInt16)values[1];
                scaleDiv = (UInt16)values[2];
                scaleOffset = (Int16)values[3];
            }
            if (reader.MoveToAttribute(XmlNotDatalinkIn) && reader.Value == "TRUE")
            {
                notDatalinkIn = true;
            }

            DsiParameterItemDefinitionDataV2 data = new DsiParameterItemDefinitionDataV2()
                {
                    Default = dflt,
                    Minimum = min,
                    Maximum = max,
                    Units = units
                };
            // DsiParameterDescriptor takes the multiplier before the base, the reverse of the XML
            // order.
            data.Descriptor = new DsiParameterDescriptor(readOnly, readOnlyIfRunning, hidden, 
                type, ramOnly, scaleMul, scaleBase, scaleDiv, scaleOffset, notDatalinkIn);
            // Uses indexer assignment, so a duplicate number replaces the earlier entry instead of
            // throwing.
            ParameterData[number] = data;
        }

        /// <summary>
        /// Writes nothing at all when the dictionary is empty, which a later LoadData reads back as
        /// an empty dictionary. Each entry always gets Num, MinMaxDflt and ParType; the other
        /// attributes appear only when they differ from what ReadParameter assumes when they are
        /// absent.
        /// </summary>
        public override void SaveData(System.Xml.XmlWriter writer)
        {
            if (ParameterData.Count > 0)
            {
                writer.WriteStartElement(XmlParameters);

                foreach (KeyValuePair<UInt16, DsiParameterItemDefinitionDataV2> kvp in ParameterData)
                {
                    writer.WriteStartElement(XmlParamX);
                    writer.WriteAttributeString(XmlNum, Math2.ToHexString(kvp.Key));
                    writer.WriteAttributeString(XmlMinMaxDflt, Math2.ToHexList(new uint[]{kvp.Value.Minimum, kvp.Value.Maximum, kvp.Value.Default}));
                    writer.WriteAttributeString(XmlParameterType, Math2.ToHexString((uint)kvp.Value.Descriptor.ParameterType));
                    if (kvp.Value.Units != DefaultUnits)
                    {
                        writer.WriteAttributeString(XmlUnits, kvp.Value.Units);
                    }
                    if (kvp.Value.Descriptor.ReadOnly)
                    {
                        writer.WriteAttributeString(XmlReadOnly, "TRUE");
                    }
                    if (kvp.Value.Descriptor.ReadOnlyIfRunning)
                    {
                        writer.WriteAttributeString(XmlReadOnlyIfRunning, "TRUE");
                    }
                    if (kvp.Value.Descriptor.Hidden)
                    {
                        writer.WriteAttributeString(XmlHidden, "TRUE");
                    }
                    if (kvp.Value.Descriptor.RamOnly)
                    {
                        writer.WriteAttributeString(XmlRamOnly, "TRUE");
                    }
                    // Scale is written only when any of the four values differs from 1, 1, 1, 0,
                    // in the same order ReadParameter expects.
                    if (kvp.Value.Descriptor.ScaleBase != 1 ||
                        kvp.Value.Descriptor.ScaleMultiplier != 1 ||
                        kvp.Value.Descriptor.ScaleDivisor != 1 ||
                        kvp.Value.Descriptor.ScaleOffset != 0)
                    {
                        writer.WriteAttributeString(XmlScale, Math2.ToHexList(new List<int>()
                            {
                                kvp.Value.Descriptor.ScaleBase, 
                                kvp.Value.Descriptor.ScaleMultiplier,
                                kvp.Value.Descriptor.ScaleDivisor,
                                kvp.Value.Descriptor.ScaleOffset
                            }));
                    }
                    if (kvp.Value.Descriptor.NotDatalinkIn)
                    {
                        writer.WriteAttributeString(XmlNotDatalinkIn, "TRUE");
                    }

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }

        #region IStoredDataNativeV1 Members

        /// <summary>
        /// Converts from V1. v1data must be a DsiParametersDefinitionData, or the cast throws
        /// InvalidCastException; each entry's five fields are transferred under the same key.
        /// </summary>
        public void LoadData(object v1data, Version savedVersion)
        {
            DsiParametersDefinitionData data = (DsiParametersDefinitionData)v1data;
            ParameterData = new Dictionary<ushort, DsiParameterItemDefinitionDataV2>();
            foreach (KeyValuePair<UInt16, DsiParameterItemDefinitionData> kvp in data.ParameterData)
            {
                ParameterData[kvp.Key] = new DsiParameterItemDefinitionDataV2()
                    {
                        Default = kvp.Value.Default,
                        Descriptor = kvp.Value.Descriptor,
                        Maximum = kvp.Value.Maximum,
                        Minimum = kvp.Value.Minimum,
                        Units = kvp.Value.Units
                    };
            }
        }

        /// <summary>
        /// Reverse conversion; the reported version is the lower of SavedVersion and
        /// DsiDeviceInfo.Version1, so it never exceeds Version1.
        /// </summary>
        public void SaveData(out object v1data, out Version savedVersion)
        {
            DsiParametersDefinitionData data = new DsiParametersDefinitionData()
            {
                ParameterData = new Dictionary<ushort, DsiParameterItemDefinitionData>()
            };
            foreach (KeyValuePair<UInt16, DsiParameterItemDefinitionDataV2> kvp in ParameterData)
            {
                data.ParameterData[kvp.Key] = new DsiParameterItemDefinitionData()
                    {
                        Default = kvp.Value.Default,
                        Maximum = kvp.Value.Maximum,
                        Minimum = kvp.Value.Minimum,
                        Units = kvp.Value.Units,
                        Descriptor = kvp.Value.Descriptor
                    };
            }
            v1data = data;
            savedVersion = Math2.Min(SavedVersion, DsiDeviceInfo.Version1);
        }
        #endregion
    }
}
