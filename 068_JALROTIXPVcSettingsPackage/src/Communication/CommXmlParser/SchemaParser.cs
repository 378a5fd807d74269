/*
 * Builds, for one communication protocol, an in-memory description of its configurable channel and
 * device properties by reading an XML schema embedded in the assembly. Process is the public entry
 * point. It loads the protocol's schema resource and fills a display-text table from a separate
 * per-protocol text resource. It then walks the ModelInfo, CustomChannelProperties and
 * CustomDeviceProperties sections into EnumPropDef and CustPropDesc trees whose PropPath values
 * are semicolon-joined element paths. The text inside CHMIProperties is scanned for a
 * DevicePropPanels list, a NoSaveIfDisabled list and small JSON objects that set the boolean flag
 * properties. Results are read afterwards through the public properties and GetValidTypes, so
 * Process must run before any of them hold data.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Forms;
using System.Resources;
using System.Linq;
using Newtonsoft.Json.Linq;


namespace JALROTIX.PVcSettingsPackage.Communication.CommXmlParser
{
    public class SchemaParser
    {
        /// <summary>
        /// Chooses both the schema resource and the text resource; it is fixed at construction.
        /// </summary>
        private EnumCommProtocol _commProtocol;
        /// <summary>
        /// Backing field for IsChannelPropsNoConfig; Process sets it only when the noconfig
        /// attribute is present.
        /// </summary>
        private bool _channelPropsNoConfig;

        public bool HasTiming { get; set; }
        public bool HasAutoDem { get; set; }
        public bool EnableConnectTimeOutInFlags { get; set; }
        /// <summary>
        /// Static, so every SchemaParser shares one value: each Process call overwrites it for all
        /// instances with the interRequest flag of the protocol parsed last.
        /// </summary>
        public static bool EnableInterRequest { get; set; }
        public bool IsEencaps { get; set; }
        public bool IsUeencaps { get; set; }
        public bool HasManualRTS { get; set; }
        public bool EnableConnectTimeOutInEEFlags { get; set; }
        /// <summary>
        /// Static backing field shared by all instances; Process never sets it, so it changes only
        /// through the EnableConnectTimeOut setter.
        /// </summary>
        private static bool _enableConnectTimeOut;
        public static  bool EnableConnectTimeOut{
            get { return _enableConnectTimeOut; }
            set { _enableConnectTimeOut = value; }
        }


        /// <summary>
        /// Entries read from the ModelInfo section; Process replaces the whole list, and
        /// GetValidTypes returns it.
        /// </summary>
        private List<EnumPropDef> _controllerTypes = new List<EnumPropDef>();
        /// <summary>
        /// Top-level device properties; Process appends to this list and to the channel list below
        /// without clearing them, so a second Process call duplicates every entry.
        /// </summary>
        private List<CustPropDesc> _custDevProps = new List<CustPropDesc>();
        private List<CustPropDesc> _custChnlProps = new List<CustPropDesc>();

        //key: xml element name, value: text displayed on the table of generated branch
        private Dictionary<string, string> _stringTable = new Dictionary<string, string>();

        //a list to put the value of _stringTable keys
        private List<string> _keys = new List<string>();

        //ugly hack. storing all of the tokens from "NoSaveIfDisabled"
        public List<string> TokensNoSaveIfDisabled = new List<string>();

        /// <summary>
        /// Only stores the protocol; no resource is read until Process is called.
        /// </summary>
        public SchemaParser(EnumCommProtocol commProtocol)
        {
            _commProtocol = commProtocol;
        }

        public bool IsChannelPropsNoConfig
        {
            get { return _channelPropsNoConfig; }
            set { _channelPropsNoConfig = value; }
        }


        public void Process()
        {

            XmlDocument xmlDoc = new XmlDocument();

            Stream xmlResStrm;
            // Each supported protocol maps to its own embedded schema. Any other value leaves the
            // stream null, so the document stays empty and DocumentElement is null. Every section
            // lookup then returns null, and all lists and flags stay empty or false.
            switch (_commProtocol)
            {
                case EnumCommProtocol.AB_DH485:
                    xmlResStrm = Assembly.GetExecutingAssembly().GetManifestResourceStream("JALROTIX.PVcSettingsPackage.Communication.MetaData.allenbradley_dh485.xml");
                    break;
                case EnumCommProtocol.AB_ETHERNET:
                    xmlResStrm = Assembly.GetExecutingAssembly().GetManifestResourceStream("JALROTIX.PVcSettingsPackage.Communication.MetaData.allenbradley_ethernet.xml");
                    break;
                case EnumCommProtocol.CONTROLLOGIX_ETHERNET:
                    xmlResStrm = Assembly.GetExecutingAssembly().GetManifestResourceStream("JALROTIX.PVcSettingsPackage.Communication.MetaData.controllogix_ethernet.xml");
                    break;
                case EnumCommProtocol.DF1:
                    xmlResStrm = Assembly.GetExecutingAssembly().GetManifestResourceStream("JALROTIX.PVcSettingsPackage.Communication.MetaData.df1.xml");
                    break;
                case EnumCommProtocol.MODBUS:
                    xmlResStrm = Assembly.GetExecutingAssembly().GetManifestResourceStream("JALROTIX.PVcSettingsPackage.Communication.MetaData.modbus.xml");
                    break;
                case EnumCommProtocol.MODBUS_ASCII:
                    xmlResStrm = Assembly.GetExecutingAssembly().GetManifestResourceStream("JALROTIX.PVcSettingsPackage.Communication.MetaData.modbus_ascii.xml");
                    break;
                case EnumCommProtocol.MODBUS_ETHERNET:
                    xmlResStrm = Assembly.GetExecutingAssembly().GetManifestResourceStream("JALROTIX.PVcSettingsPackage.Communication.MetaData.modbus_ethernet.xml");
                    break;
                case EnumCommProtocol.MODBUS_UNSOLICITED:
                    xmlResStrm = Assembly.GetExecutingAssembly().GetManifestResourceStream("JALROTIX.PVcSettingsPackage.Communication.MetaData.modbus_unsolicited.xml");
                    break;
                case EnumCommProtocol.AB_MICRO800_ETHERNET:
                    xmlResStrm = Assembly.GetExecutingAssembly().GetManifestResourceStream("JALROTIX.PVcSettingsPackage.Communication.MetaData.allenbradley_micro800_ethernet.xml");
                    break;
                case EnumCommProtocol.AB_MICRO800_SERIAL:
                    xmlResStrm = Assembly.GetExecutingAssembly().GetManifestResourceStream("JALROTIX.PVcSettingsPackage.Communication.MetaData.allenbradley_micro800_serial.xml");
                    break;
                default:
                    xmlResStrm = null;
                    break;
            }

            if (xmlResStrm != null)
            {
                xmlDoc.Load(xmlResStrm);
                xmlResStrm.Close();
            }

            XmlElement docEle = xmlDoc.DocumentElement;
            // The string table must be filled before any section is parsed, because CreatePropDesc
            // and the enumeration helpers look up display text in it while building each entry.
            LoadStringTable(_commProtocol);

            //Extract xml element with the name "ModelInfo"
            XmlElement modelEle = GetElementByName(docEle, "ModelInfo");
            _controllerTypes = ExtractModelTypes(modelEle);


            //Extract xml element with the name "CustomChannelProperties"
            XmlElement custChnlEle = GetElementByName(docEle, "CustomChannelProperties");
            string superPath;
            if (custChnlEle != null)
            {
                // The match is by substring on the attribute text, so "true" and "True" turn it on
                // while "TRUE" or "1" leave it false; without the attribute the earlier value is
                // kept.
                if (custChnlEle.HasAttribute("noconfig"))
                {
                    this.IsChannelPropsNoConfig = (custChnlEle.GetAttribute("noconfig").Contains("true") ||
                                                   custChnlEle.GetAttribute("noconfig").Contains("True"));
                }

                // Paths start from this fixed prefix. GetCustProps then appends the wrapper
                // element names, starting with CustomChannelProperties itself, and finally each
                // property's own name.
                superPath = "Project;ChannelList;Channel";
                GetCustProps(custChnlEle, _custChnlProps, superPath);
            }

            //Extract xml element with the name "CustomDeviceProperties"
            XmlElement custDevEle = GetElementByName(docEle, "CustomDeviceProperties");
            if (custDevEle != null)
            {
                superPath = "Project;ChannelList;Channel;DeviceList;Device";

                GetCustProps(custDevEle, _custDevProps, superPath);
            }

            //Extract xml element with the name "CHMIProperties"
            XmlElement rulesEle = GetElementByName(docEle, "CHMIProperties");
            // Only device properties are matched against DevicePropPanels; channel properties
            // never get the popup panel style here.
            SetDisplayOptions(rulesEle, _custDevProps);

            //Extract "NoSaveIfDisabled" tokens
            GetTokensOfNoSaveIfDisabled(rulesEle);

            // Flag names are passed with their surrounding quotes so that a search for Flags
            // cannot land inside "EEFlags"; the EEFlags object is consulted only for
            // connectTimeout.
            HasTiming = GetBoolValueByFlagNameAndCHMIPropertyName(rulesEle, "\"Flags\"", "stdTimeout");
            HasAutoDem = GetBoolValueByFlagNameAndCHMIPropertyName(rulesEle, "\"Flags\"", "autoDem");
            EnableConnectTimeOutInFlags = GetBoolValueByFlagNameAndCHMIPropertyName(rulesEle, "\"Flags\"", "connectTimeout");
            EnableInterRequest = GetBoolValueByFlagNameAndCHMIPropertyName(rulesEle, "\"Flags\"", "interRequest");
            IsEencaps = GetBoolValueByFlagNameAndCHMIPropertyName(rulesEle, "\"Flags\"", "eencaps");
            IsUeencaps = GetBoolValueByFlagNameAndCHMIPropertyName(rulesEle, "\"Flags\"", "ueencaps");
            HasManualRTS = GetBoolValueByFlagNameAndCHMIPropertyName(rulesEle, "\"Flags\"", "manualRTS");
            EnableConnectTimeOutInEEFlags = GetBoolValueByFlagNameAndCHMIPropertyName(rulesEle, "\"EEFlags\"", "connectTimeout");
        }

        /// <summary>
        /// Reads the JSON object that follows flagName in the CHMIProperties text and checks
        /// propName in it. Example: with "Flags": {"stdTimeout":"1","autoDem":"0"}, stdTimeout
        /// gives true and autoDem false; a missing section, object or key also gives false.
        /// </summary>
        private bool GetBoolValueByFlagNameAndCHMIPropertyName(XmlElement rulesEle, String flagName, string propName)
        {
            bool retVal = false;
            string str = GetStringOfCHMIFlagsOrCHMIEEFlags(rulesEle, flagName);
            if (!String.IsNullOrEmpty(str))
            {
                // The extracted text must be valid JSON; JObject.Parse throws otherwise, and the
                // exception leaves Process.
                JObject jObj = JObject.Parse(str);
                JToken jToken = jObj[propName];
                if (jToken != null)
                {
                    // Written as JSON text the value keeps the quotes around a string, so only
                    // the string "1" sets the flag. A bare number 1, "true" or "yes" all give false.
                    string value = jToken.ToString(Newtonsoft.Json.Formatting.None);
                    retVal = value.Equals("\"1\"");
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns the text from the first '{' after the first occurrence of propName up to the
        /// first '}' after that, braces included. It returns an empty string when the element is
        /// null or propName never appears. Only the element's first child is read, and it is used
        /// as a text node.
        /// </summary>
        private string GetStringOfCHMIFlagsOrCHMIEEFlags(XmlElement rulesEle, string propName)
        {
            if (rulesEle != null)
            {
                XmlText xmlData = rulesEle.FirstChild as XmlText;
                string oneString = xmlData.InnerText;

                //looking for the token after current position
                int index = oneString.IndexOf(propName);        //1.CHMIFlags or 2.CHMIEEFlags-
                if (index == -1)
                {
                    return String.Empty;
                }

                // Because the first closing brace ends the object, only a flat object comes back
                // whole; a nested object would be cut at its inner brace before JSON parsing.
                int start = oneString.IndexOf('{', index + 1);
                int end = oneString.IndexOf('}', start + 1);


                string oneToken = oneString.Substring(start, end - start + 1);

                return oneToken;
            }
            return String.Empty;
        }

        /// <summary>
        /// Replaces TokensNoSaveIfDisabled with the quoted strings of the bracketed list that
        /// follows the first "NoSaveIfDisabled" in the CHMIProperties text. Without that word the
        /// list keeps its current contents. As with the flag objects, the first ']' ends the list,
        /// so it cannot hold nested brackets.
        /// </summary>
        private void GetTokensOfNoSaveIfDisabled(XmlElement rulesEle)
        {
            if (rulesEle != null)
            {
                XmlText xmlData = rulesEle.FirstChild as XmlText;
                string oneString = xmlData.InnerText;

                //looking for the token after current position
                int index = oneString.IndexOf("NoSaveIfDisabled");
                if (index == -1)
                {
                    return;
                }

                int start = oneString.IndexOf('[', index + 1);
                int end = oneString.IndexOf(']', start + 1);


                string oneToken = oneString.Substring(start, end - start + 1);
                this.TokensNoSaveIfDisabled = GetTokens(oneToken);

            }
        }

        /// <summary>
        /// Returns the live list, so callers that change it change the parser's state.
        /// </summary>
        public List<CustPropDesc> CustDevProperties
        {
            get { return _custDevProps; }
        }

        public List<CustPropDesc> CustChannelProperties
        {
            get { return _custChnlProps; }
        }

        /// <summary>
        /// Turns each device property whose whole name ends a DevicePropPanels entry into a popup
        /// panel holding a sequence. Matching is by suffix, so an entry ending in Rack1 also marks
        /// a property named just Rack1. Only the top-level list is searched, never SubProperties.
        /// </summary>
        private void SetDisplayOptions(XmlElement rulesEle, List<CustPropDesc> custProps)
        {
            if (rulesEle != null)
            {
                XmlText xmlData = rulesEle.FirstChild as XmlText;
                string oneString = xmlData.InnerText;

                //looking for the token after current position
                int index = oneString.IndexOf("DevicePropPanels");
                if (index == -1)
                {
                    return;
                }

                int start = oneString.IndexOf('[', index + 1);
                int end = oneString.IndexOf(']', start + 1);


                string oneToken = oneString.Substring(start, end - start + 1);
                List<string> tokenList = GetTokens(oneToken);

                // Every entry is tested against every property, so one entry can mark several
                // properties and marking one twice changes nothing.
                foreach (string tkn in tokenList)
                {
                    foreach (CustPropDesc cpd in custProps)
                    {
                        //The tokens may be specified as "SLCRack1" or as "DF1Rules;Devices;SLCRack1"
                        if (tkn.EndsWith(cpd.Name))
                        {
                            cpd.DispStyle = EnumDisplayStyle.POPUP_PANEL;
                            cpd.ValueType = EnumValueType.SEQUENCE;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects the characters between each pair of double quotes and ignores everything
        /// outside them. Example: ["A", "B;C"] gives A and B;C. There is no escape handling, and an
        /// unclosed last quote drops its partial token.
        /// </summary>
        private List<string> GetTokens(string input)
        {
            List<string> tokens = new List<string>();
            bool bQuoted = false;
            StringBuilder sb = new StringBuilder();
            foreach (char ch in input)
            {
                if (ch == '"')
                {
                    if (!bQuoted) bQuoted = true; else { bQuoted = false; tokens.Add(sb.ToString()); sb.Length = 0; }
                }
                else if (bQuoted) sb.Append(ch);
            }
            return tokens;
        }

        /// <summary>
        /// Converts the raw attribute text to the CLR type for string, boolean and unsigned-int
        /// value types, e.g. "502" with XS_UNSIGNEDINT becomes the uint 502. Any other type, and
        /// null or empty text, are returned unchanged. Text that does not parse for the chosen type
        /// makes Convert.ChangeType throw.
        /// </summary>
        private object GetObjectValueOfString(string value, EnumValueType valueType)
        {
            object retVal = value;

            if (!string.IsNullOrEmpty(value))
            {
                Type type = null;

                if (!valueType.Equals(EnumValueType.NONE))
                {

                    if (valueType == EnumValueType.XS_STRING)
                    {
                        type = typeof(System.String);
                    }
                    else if (valueType == EnumValueType.XS_BOOLEAN)
                    {
                        type = typeof(System.Boolean);
                    }
                    else if (valueType == EnumValueType.XS_UNSIGNEDINT)
                    {
                        type = typeof(System.UInt32);
                    }
                }

                if (type != null)
                {
                    retVal = Convert.ChangeType(value, type);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Follows the first-child chain down to the first xs-sequence element, appending the name
        /// of every element it passes, the starting one included, to superPath. Example:
        /// CustomDeviceProperties whose first child Wrapper holds an xs-sequence adds
        /// ";CustomDeviceProperties;Wrapper". It returns null when a childless element ends the
        /// chain first.
        /// </summary>
        private XmlElement GetTheFirstXSSequenceElement(XmlElement custDevPropEle, ref string superPath)
        {
            if (custDevPropEle.Name == "xs-sequence")
            {
                return custDevPropEle;
            }
            else
            {
                if (custDevPropEle.HasChildNodes)
                {
                    superPath = superPath + ";" + custDevPropEle.Name;
                    return GetTheFirstXSSequenceElement((XmlElement)custDevPropEle.FirstChild, ref superPath);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Turns each child of the section's first xs-sequence into a CustPropDesc added to
        /// custProps, choosing by the property's first child. An enumeration fills EnumList, an
        /// xs-choice makes a choice entry, and anything else is read as a container whose children
        /// become SubProperties. A childless element gives a plain entry.
        /// GetCustPropDescForXSChioce calls this recursively for every alternative.
        /// </summary>
        private void GetCustProps(XmlElement custDevPropEle, List<CustPropDesc> custProps, string superPath)
        {
            if (custDevPropEle.HasChildNodes)
            {
                // superPath is lengthened here with the wrapper names, and every property created
                // below uses the lengthened path.
                XmlElement rootEle = GetTheFirstXSSequenceElement(custDevPropEle, ref superPath);
                XmlNodeList propNodeList = rootEle.ChildNodes;

                foreach (XmlNode ele in propNodeList)
                {
                    XmlElement propEle = ele as XmlElement;

                    if (propEle.HasChildNodes)
                    {
                        // Only the first child decides the shape; any later children of the
                        // property element are not read.
                        if (propEle.FirstChild.Name == "enumeration")
                        {
                            //xs:simpleType => xs:restriction => enumeration/@type!=none
                            CustPropDesc custChnlProp = CreatePropDesc(propEle, superPath);
                            // CreatePropDesc runs first so that ValueType is already set from the
                            // type attribute when the enumeration values are converted with it.
                            GetCustPropDescForEnumeration(custChnlProp, propEle.FirstChild);

                            custProps.Add(custChnlProp);
                        }
                        else
                        {
                            //xs:CompleType => xs:choice || xs:sequence => xs:element
                            //Some custom properties are declared in terms of datatypes, as above, and some 
                            //are declared as xs:choice, containing further xs:sequence. We will create a
                            //CustPropDesc for each, and a subordinate CustPropDesc for each property within
                            //an xs:sequence
                            CustPropDesc prop = CreatePropDesc(propEle, superPath);
                            custProps.Add(prop);

                            // Sub-properties hang under the container's own path, e.g. children of
                            // Settings get paths ending in Settings;ChildName.
                            string newSuperPath = prop.PropPath;
                            XmlNode propChildXmlNode = propEle.FirstChild;

                            if (propChildXmlNode.Name == "xs-choice")
                            {
                                GetCustPropDescForXSChioce(prop, propChildXmlNode);
                            }
                            else
                            {
                                //This properties isn't an xs:choice. Extract the properties in the xs:sequence.
                                XmlNodeList subPropNodes = propChildXmlNode.ChildNodes;

                                foreach (XmlNode node in subPropNodes)
                                {
                                    XmlElement subPropEle = node as XmlElement;
                                    CustPropDesc subProp = CreatePropDesc(subPropEle, newSuperPath);

                                    if (subPropEle.HasChildNodes)
                                    {
                                        XmlNode typeNode = subPropEle.FirstChild;

                                        if (typeNode.Name == "enumeration")
                                        {
                                            GetCustPropDescForEnumeration(subProp, typeNode);
                                        }
                                        else if (typeNode.Name == "xs-sequence")
                                        {
                                            GetCustPropDescForXSSequence(subProp, typeNode);
                                        }
                                        else if (typeNode.Name == "xs-choice")
                                        {
                                            GetCustPropDescForXSChioce(subProp, typeNode);
                                        }
                                        else
                                        {
                                            Trace.WriteLine("!!! unhandled property definition: " + subPropEle.Name);
                                        }
                                    }

                                    // Each sub-property is added whatever its shape, including
                                    // childless ones and ones whose type only produced a trace
                                    // message.
                                    prop.SubProperties.Add(subProp);
                                }
                            }
                        }
                    }
                    else
                    {
                        CustPropDesc prop = CreatePropDesc(propEle, superPath);
                        custProps.Add(prop);
                    }
                }
            }
        }

        /// <summary>
        /// Marks the property as a sequence shown in a popup grid and adds one flat CustPropDesc
        /// per sequence child, without looking deeper into those children. CreatePropDesc leaves
        /// SLCModule out of that property's own path, so the name is added back here: with PropPath
        /// A;B the children get A;B;SLCModule;Child, while for other properties they get
        /// PropPath;Child.
        /// </summary>
        private void GetCustPropDescForXSSequence(CustPropDesc prop, XmlNode typeNode)
        {
            //Handle a non-Slc childless Module 
            string superPath = prop.Name == "SLCModule" ? prop.PropPath + ";" + prop.Name : prop.PropPath;


            prop.ValueType = EnumValueType.SEQUENCE;
            prop.DispStyle = EnumDisplayStyle.POPUP_GRID;


            List<CustPropDesc> subPropDescList = prop.SubProperties;

            XmlNodeList subPropNodes = typeNode.ChildNodes;
            //Get elements of the xs-sequence
            foreach (XmlNode child in subPropNodes)
            {
                XmlElement subPropNode = child as XmlElement;
                CustPropDesc newCustPropDesc = CreatePropDesc(subPropNode, superPath);
                subPropDescList.Add(newCustPropDesc);
            }
        }

        /// <summary>
        /// Adds one EnumPropDef per enumeration child. The element name is the internal name, and
        /// the value attribute is converted with the owning property's ValueType. Display text
        /// comes from the string table when a key is found, otherwise it is the element name.
        /// </summary>
        private void GetCustPropDescForEnumeration(CustPropDesc prop, XmlNode typeNode)
        {

            List<EnumPropDef> enumList = prop.EnumList;

            XmlNodeList enumNodes = typeNode.ChildNodes;

            foreach (XmlNode child in enumNodes)
            {
                XmlElement enumEle = child as XmlElement;
                EnumPropDef enumPropDef = new EnumPropDef();

                enumPropDef.InternalName = enumEle.Name;
                object value = GetObjectValueOfString(enumEle.GetAttribute("value"), prop.ValueType);

                enumPropDef.Value = value;

                XmlNode parentNode = GetParentNode(child);
                string displayName = child.Name;
                bool hasKey = IsKeyExist(child.Name) || IsKeyExist(parentNode.Name + ";" + child.Name);
                if (hasKey)
                {
                    displayName = parentNode == null ? _stringTable[child.Name] : _stringTable[parentNode.Name + ";" + child.Name];
                }
                enumPropDef.DisplayName = displayName;
                enumList.Add(enumPropDef);
            }
        }

        /// <summary>
        /// Skips a single xs-sequence level so that lookup keys use the same parent that
        /// ExtractString used when it filled the table; only one level is skipped.
        /// </summary>
        private XmlNode GetParentNode(XmlNode enumNode)
        {

            XmlNode retVal = enumNode.ParentNode;

            // handle the parent is xs-sequence ((IDD_SLC5_powup_config_t)SLC.xml
            if (retVal != null && retVal.Name == "xs-sequence")
            {
                retVal = retVal.ParentNode;
            }

            return retVal;
        }

        /// <summary>
        /// Makes the property a protocol choice. Every alternative becomes an EnumPropDef, and the
        /// alternative's own properties are parsed recursively into prop.SubProperties.
        /// </summary>
        private void GetCustPropDescForXSChioce(CustPropDesc prop, XmlNode typeNode)
        {
            string superPath = prop.PropPath;
            List<EnumPropDef> enumList = prop.EnumList;

            prop.DispStyle = EnumDisplayStyle.PROTOCOL_CHOICE;
            List<CustPropDesc> protocolTypeList = prop.SubProperties;

            XmlNodeList protocolTypeNodes = typeNode.ChildNodes;
            foreach (XmlNode protocolTypeNode in protocolTypeNodes)
            {
                XmlElement protocolTypeEle = protocolTypeNode as XmlElement;
                EnumPropDef enumPropDef = new EnumPropDef();
                enumPropDef.InternalName = protocolTypeEle.Name;
                // Value and InternalName are both the element name, the same string later stored
                // in Tag on that alternative's properties, so a selected value can be matched to
                // its properties.
                enumPropDef.Value = protocolTypeEle.Name;

                XmlNode parentNode = GetParentNode(protocolTypeNode);
                string displayName = protocolTypeNode.Name;
                bool hasKey = IsKeyExist(protocolTypeNode.Name) || IsKeyExist(parentNode.Name + ";" + protocolTypeNode.Name);
                if (hasKey)
                {
                    displayName = parentNode == null ? _stringTable[protocolTypeNode.Name] : _stringTable[parentNode.Name + ";" + protocolTypeNode.Name];
                }

                enumPropDef.DisplayName = displayName;
                enumList.Add(enumPropDef);

                // Counting before and after the recursive call isolates the entries this
                // alternative added, so only they get its name as Tag. Example: with 3 entries
                // present and 2 added, indices 4 and 3 are tagged.
                int firstOld = protocolTypeList.Count;

                // GetCustProps extends its own copy of superPath with the alternative's name, so
                // these properties get paths under PropPath;AlternativeName. An alternative
                // without children adds only its enum entry.
                GetCustProps(protocolTypeEle, protocolTypeList, superPath);

                int newLength = protocolTypeList.Count;

                //The properties we just extracted are specific to the selected protocol. Mark them
                //as such by setting the value of Tag
                for (int i = newLength - 1; i >= firstOld; --i)
                {
                    protocolTypeList[i].Tag = protocolTypeEle.Name;
                }
            }
        }




        /// <summary>
        /// Builds a CustPropDesc from the element's attributes. The type comes from type, else
        /// base, else an empty string handed to EnumValueTypeConverter. The minimum comes from
        /// xs-minLength, else xs-minInclusive, and the maximum from xs-maxLength, else
        /// xs-maxInclusive. Missing values stay empty strings.
        /// </summary>
        private CustPropDesc CreatePropDesc(XmlElement propEle, string superPath)
        {
            string name = propEle.Name;
            string dataType = "";

            if (propEle.HasAttribute("type"))
            {
                dataType = propEle.GetAttribute("type");
            }
            else if (propEle.HasAttribute("base"))
            {
                dataType = propEle.GetAttribute("base");
            }

            EnumValueTypeConverter converter = new EnumValueTypeConverter();
            EnumValueType dataTypeEnum = (EnumValueType)converter.ConvertFrom(dataType);

            string defaultValue = string.Empty;
            if (propEle.HasAttribute("default"))
            {
                defaultValue = propEle.GetAttribute("default");
            }

            string minValue = string.Empty;
            if (propEle.HasAttribute("xs-minLength"))
            {
                minValue = propEle.GetAttribute("xs-minLength");
            }
            else if (propEle.HasAttribute("xs-minInclusive"))
            {
                minValue = propEle.GetAttribute("xs-minInclusive");
            }

            string maxValue = string.Empty;
            if (propEle.HasAttribute("xs-maxLength"))
            {
                maxValue = propEle.GetAttribute("xs-maxLength");
            }
            else if (propEle.HasAttribute("xs-maxInclusive"))
            {
                maxValue = propEle.GetAttribute("xs-maxInclusive");
            }


            CustPropDesc retVal = new CustPropDesc(name, dataTypeEnum);  // name="Port"  dataType="XS_UNISIGNEDINT"

            // get text from string catalog
            XmlNode xmlNode = propEle;
            XmlNode parentNode = GetParentNode(xmlNode);

            string displayedText = xmlNode.Name;
            // Example: for element Baud inside an xs-sequence under Settings, GetParentNode gives
            // Settings, so the text is read under Settings;Baud, the key ExtractString built from
            // the text resource.
            bool hasKey = IsKeyExist(xmlNode.Name) || IsKeyExist(parentNode.Name + ";" + xmlNode.Name);
            if (hasKey)
            {
                displayedText = parentNode == null ? _stringTable[xmlNode.Name] : _stringTable[parentNode.Name + ";" + xmlNode.Name];
            }
            retVal.DispName = displayedText;
            retVal.DefaultValue = defaultValue;
            // The default is also the starting Value, so a new property begins at its default, or
            // at an empty string when there is none.
            retVal.Value = defaultValue;
            // SLCModule is the one name not appended, so its path equals its parent's;
            // GetCustPropDescForXSSequence adds the name back for its children.
            retVal.PropPath = name == "SLCModule" ? superPath : superPath + ";" + name;
            retVal.MaxValue = maxValue;
            retVal.MinValue = minValue;

            return retVal;
        }



        protected List<EnumPropDef> ExtractModelTypes(XmlElement modelEle)
        {
            // Given vmp_ExtendedParam_t path, extract the type of the root xs:element (vmp_ExtendedParam_t in this case),
            // and all of the enumerations defined in terms of the base type of that root element.

            // Current rules on XML: Cannot have xs-string for a type and then a anon enumeration. So, we need to
            // figure out what is expected (default format), cannot accept a mismatch

            string derivationString = "xs-string";  // BASE attr for enumerations never seems to be set in the XML. Hard code the base to xs-string
            List<EnumPropDef> list = new List<EnumPropDef>();
            XmlNode modelNode = modelEle;

            // A null ModelInfo gives an empty list. Otherwise the first-child chain is followed to
            // the first enumeration element, and the last base attribute seen on the way decides
            // how every value is converted. A deeper base overrides a shallower one, and with no
            // base at all the values are read as xs-string.
            if (modelNode != null)
            {
                //Navigate the tree until we find an un-named enumeration
                while (!modelNode.Name.Equals("enumeration") && modelNode != null)
                {
                    XmlElement modelEleTmp = (XmlElement)modelNode;
                    if (modelEleTmp.HasAttribute("base"))
                    {
                        derivationString = modelEleTmp.GetAttribute("base");
                    }
                    modelNode = modelNode.FirstChild;
                }

                EnumValueTypeConverter converter = new EnumValueTypeConverter();
                // The conversion type is fixed once for the whole list rather than per entry.
                EnumValueType mainDataType = (EnumValueType)converter.ConvertFrom(derivationString);

                // Extract enumeration definitions
                XmlNodeList list1 = modelNode.ChildNodes;
                foreach (XmlNode child1 in list1)
                {
                    XmlElement ele1 = child1 as XmlElement;
                    EnumPropDef enumPropDef = new EnumPropDef();

                    enumPropDef.InternalName = ele1.Name;   // 1756-L61
                    string value = ele1.GetAttribute("value");
                    object valueStr = value;

                    if (!derivationString.Equals(EnumValueType.NONE))
                    {
                        valueStr = GetObjectValueOfString(value, mainDataType);
                    }
                    enumPropDef.Value = valueStr;

                    XmlNode parentNode = GetParentNode(child1);
                    string displayName = child1.Name;
                    bool hasKey = IsKeyExist(child1.Name) || IsKeyExist(parentNode.Name + ";" + child1.Name);
                    if (hasKey)
                    {
                        displayName = parentNode == null ? _stringTable[child1.Name] : _stringTable[parentNode.Name + ";" + child1.Name];
                    }
                    enumPropDef.DisplayName = displayName;
                    list.Add(enumPropDef);
                }
            }

            return list;
        }




        /// <summary>
        /// Looks only at the direct children of docEle and returns the first whose name equals
        /// target exactly. It returns null when docEle is null or nothing matches, and deeper
        /// elements of the same name are not found.
        /// </summary>
        protected XmlElement GetElementByName(XmlElement docEle, string target)
        {
            if (docEle != null)
            {
                XmlNodeList customProperties = docEle.ChildNodes;
                int count = customProperties.Count;
                for (int i = 0; i < count; i++)
                {
                    XmlElement nameValue = (XmlElement)customProperties[i];

                    string name = nameValue.Name;

                    if (name == target)
                    {
                        return nameValue;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Parses the per-protocol text resource and hands its root to ExtractString. For a
        /// protocol outside the list no XML is loaded, the root is null and the table stays as it
        /// was. Entries are only ever added, so a second call keeps the first call's texts.
        /// </summary>
        protected void LoadStringTable(EnumCommProtocol commProtocol)
        {
            //string path to load the language xml to get all the prop/enum display
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement DocEle;

            switch (commProtocol)
            {
                case EnumCommProtocol.AB_DH485:
                    xmlDoc.LoadXml(TextDataRes.allenbradley_dh485);
                    break;
                case EnumCommProtocol.AB_ETHERNET:
                    xmlDoc.LoadXml(TextDataRes.allenbradley_ethernet);
                    break;
                case EnumCommProtocol.CONTROLLOGIX_ETHERNET:
                    xmlDoc.LoadXml(TextDataRes.controllogix_ethernet);
                    break;
                case EnumCommProtocol.DF1:
                    xmlDoc.LoadXml(TextDataRes.df1);
                    break;
                case EnumCommProtocol.MODBUS:
                    xmlDoc.LoadXml(TextDataRes.modbus);
                    break;
                case EnumCommProtocol.MODBUS_ASCII:
                    xmlDoc.LoadXml(TextDataRes.modbus_ascii);
                    break;
                case EnumCommProtocol.MODBUS_ETHERNET:
                    xmlDoc.LoadXml(TextDataRes.modbus_ethernet);
                    break;
                case EnumCommProtocol.MODBUS_UNSOLICITED:
                    xmlDoc.LoadXml(TextDataRes.modbus_unsolicited);
                    break;
                case EnumCommProtocol.AB_MICRO800_SERIAL:
                    xmlDoc.LoadXml(TextDataRes.allenbradley_micro800_serial);
                    break;
                case EnumCommProtocol.AB_MICRO800_ETHERNET:
                    xmlDoc.LoadXml(TextDataRes.allenbradley_micro800_ethernet);
                    break;
            }

            DocEle = xmlDoc.DocumentElement;

            ExtractString(DocEle);
        }

        /// <summary>
        /// Extract all xml elements with the attribute "text"
        /// </summary>
        /// <param name="element">The input xml root element</param>
        protected void ExtractString(XmlElement element)
        {
            if (element != null)
            {
                //Store the name of the element and the value of the attribute text as strings
                if (element.HasAttribute("text"))
                {
                    // Keys are parent;name with one xs-sequence level skipped, and the text gets
                    // its first letter upper-cased. Example: element Port with text "port number"
                    // inside an xs-sequence under Settings is stored as Settings;Port with the
                    // text "Port number".
                    string displayName = element.Name;
                    string displayedTxt = element.GetAttribute("text");
                    displayedTxt = UppercaseFirst(displayedTxt);

                    //Give the element a more unique name (keep the names of the two parents)
                    XmlNode parentNode = element.ParentNode;

                    if (parentNode != null)
                    {
                        if (parentNode.Name == "xs-sequence")
                        {
                            parentNode = parentNode.ParentNode;
                        }
                        // An SLCModule takes its display text from its parent's text attribute
                        // instead of its own; a parent without one gives an empty string.
                        if (displayName == "SLCModule")
                        {
                            XmlElement parentEle = parentNode as XmlElement;
                            displayedTxt = parentEle.GetAttribute("text");
                        }

                        displayName = parentNode.Name + ";" + displayName;
                    }

                    //String table contains no duplications can't have two xs:complexTyped 
                    //both of which have an xs:element with the same name
                    bool hasKey = IsKeyExist(displayName);
                    // The first text for a key wins and later duplicates are ignored, which also
                    // keeps Dictionary.Add from throwing.
                    if (!hasKey)
                    {
                        _stringTable.Add(displayName, displayedTxt);
                        _keys.Add(displayName);
                    }
                }
                // Recursion is depth-first over element children only; text, comment and other
                // non-element nodes are skipped.
                XmlNodeList children = element.ChildNodes;
                foreach (XmlNode chldNode in children)
                {
                    XmlElement chldEle = chldNode as XmlElement;
                    if (chldEle != null)
                    {
                        ExtractString((XmlElement)chldNode);
                    }
                }
            }
        }

        /// <summary>
        /// Upper-cases only the first character, using the current culture; null or empty input
        /// gives an empty string.
        /// </summary>
        private static string UppercaseFirst(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }
            return char.ToUpper(s[0]) + s.Substring(1);
        }

        /// <summary>
        /// Linear scan of _keys, which holds the same keys as _stringTable in insertion order; the
        /// comparison is exact and case-sensitive.
        /// </summary>
        private bool IsKeyExist(string key)
        {
            bool retVal = false;
            foreach (string aKey in _keys)
            {
                if (aKey.Equals(key))
                {
                    retVal = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns the live list built from ModelInfo by Process; it is empty before Process runs
        /// or when ModelInfo has no entries.
        /// </summary>
        public List<EnumPropDef> GetValidTypes()
        {
            return _controllerTypes;
        }
    }
}
