/*
 * Reads the embedded servermain XML schema and turns selected sections into CustPropDesc
 * descriptors. Each descriptor carries a display name, value type, default, range and a
 * semicolon-separated path. Process drives the work: it loads the resource, fills a display-name
 * table from a separate text resource, then finds named sections and hands them to GetCustProps or
 * ParsingNode. Those two walk down to xs-sequence elements, building nested sub-properties,
 * enumeration items and choice alternatives. Display names are looked up in the shared
 * _stringTable and _keys while each descriptor is created, so the table must be loaded first.
 * Last, the CHMIProperties text is scanned for the NoSaveIfDisabled token list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using System.Diagnostics;

namespace JALROTIX.PVcSettingsPackage.Communication.CommXmlParser
{
    /// <summary>
    /// Process is the single entry point. The public lists are only appended to, so calling Process
    /// twice on one instance gives each section's descriptors twice.
    /// </summary>
    public class ServermainParser
    {
        /// <summary>
        /// Each list receives the top-level descriptors of its section. Nested descriptors live in
        /// the SubProperties of their parent descriptor, not in these lists.
        /// </summary>
        public List<CustPropDesc> EthernetProps = new List<CustPropDesc>();
        public List<CustPropDesc> SerialProps = new List<CustPropDesc>();
        public List<CustPropDesc> EthernetEncapsulationProps = new List<CustPropDesc>();
        /// <summary>
        /// Holds the descriptor built from the UnsolicitedEthernetEncapsulation element itself,
        /// with its sequence children as sub-properties. It stays null when that section is absent.
        /// </summary>
        public CustPropDesc UnsolicitedEthernetEncapsulationProps;

        /// <summary>
        /// Set from the noconfig attribute of a NetworkAdapter child inside that section's first
        /// xs-sequence. Only the exact strings "true" and "True" count.
        /// </summary>
        public bool IsUnsolocitedEENoConfig = false;

        /// <summary>
        /// Set from the Ethernet element's noconfig attribute. Unlike IsUnsolocitedEENoConfig, any
        /// value merely containing "true" or "True" counts.
        /// </summary>
        public bool IsEthernetNoConfig
        {
            get { return _ethernetNoConfig; }
            set { _ethernetNoConfig = value; }
        }

        public List<CustPropDesc> DiagnosticsProps = new List<CustPropDesc>();
        /// <summary>
        /// When the Device section exists, this ends with the hand-made CHMIDeviceDesc entry added
        /// by Process.
        /// </summary>
        public List<CustPropDesc> DeviceProps = new List<CustPropDesc>();
        //for Write Optimizations
        public CustPropDesc WriteOptimizationsProps;
        /// <summary>
        /// Filled with the quoted names from the "NoSaveIfDisabled [ ... ]" rule text. The whole
        /// list is replaced in one assignment, and it stays empty when the keyword is not found.
        /// </summary>
        public List<string> TokensNoSaveIfDisabled = new List<string>();

        private bool _ethernetNoConfig;
        /// <summary>
        /// Display names keyed either by a bare element name or by "Parent;Element". Parent is the
        /// logical parent, with any xs-sequence wrapper skipped. Only the first value seen for a
        /// key is kept.
        /// </summary>
        private Dictionary<String, String> _stringTable = new Dictionary<String, String>();
        /// <summary>
        /// Mirrors the keys of _stringTable in insertion order, since both are added together.
        /// IsKeyExist scans this list rather than the dictionary.
        /// </summary>
        private List<string> _keys = new List<string>();


        /// <summary>
        /// The order matters: LoadStringTable must run before any descriptor is built, because
        /// CreatePropDesc and ParsingNode read display names from the table as they go.
        /// </summary>
        public void Process()
        {
            XmlDocument confXmldoc = new XmlDocument();
            // The stream is closed right after loading because XmlDocument builds its own
            // in-memory tree and needs the stream no longer.
            Stream srvrMainStrm = Assembly.GetExecutingAssembly().GetManifestResourceStream("JALROTIX.PVcSettingsPackage.Communication.MetaData.servermain.xml");
            if (srvrMainStrm != null)
            {
                confXmldoc.Load(srvrMainStrm);
                srvrMainStrm.Close();
            }

            XmlElement confDocEle = confXmldoc.DocumentElement;

            LoadStringTable();

            ExtractorListsOfChoices(confDocEle);

            //parse WriteOptimizationsProps
            XmlElement writeOptimizationsEle = null;
            // GetElementByName searches the whole document depth-first for an element with this
            // name, so the section may sit at any depth.
            GetElementByName(confDocEle, "WriteOptimizations", ref writeOptimizationsEle);

            if (writeOptimizationsEle != null)
            {
                // Paths are element names joined by ';'. A leaf under this base gets a path such
                // as "Project;ChannelList;Channel;<element name>".
                string superPath = "Project;ChannelList;Channel";
                XmlNode inputNode = writeOptimizationsEle;
                List<CustPropDesc> customPropDescList = new List<CustPropDesc>();//intermidate container
                // ParsingNode gets the section element itself rather than its sequence, so the
                // whole section becomes one descriptor with its children in SubProperties. Only
                // that first descriptor is kept.
                ParsingNode(customPropDescList, superPath, inputNode);

                if (customPropDescList.Count > 0)
                    WriteOptimizationsProps = customPropDescList[0];
            }

            //parse DiagnosticsProps
            XmlElement diagnosticsEle = null;
            GetElementByName(confDocEle, "Diagnostics", ref diagnosticsEle);
            if (diagnosticsEle != null)
            {
                string superPath = "Project;ChannelList;Channel";
                // GetCustProps adds the name of each element it passes on the way to the first
                // xs-sequence, including the section element, so every path here contains
                // "Diagnostics".
                GetCustProps(diagnosticsEle, DiagnosticsProps, superPath);
            }

            //parse DeviceProps
            XmlElement deviceEle = null;
            GetElementByName(confDocEle, "Device", ref deviceEle);
            if (deviceEle != null)
            {
                // Device properties sit one level deeper than channel properties, under
                // DeviceList.
                string superPath = "Project;ChannelList;Channel;DeviceList";
                GetCustProps(deviceEle, DeviceProps, superPath);

                #region add a non-standard CustPropDesc (DBI)--Description

                // Added by hand after parsing, so it is always the last DeviceProps entry. It has
                // an empty default, and its path ends in ";Device;CHMIDeviceDesc;value".
                string DBIPropName = "CHMIDeviceDesc";
                CustPropDesc propDesc = new CustPropDesc(DBIPropName, EnumValueType.XS_STRING);
                propDesc.DispName = PVcSettingsPackage.PVcSettingsPkgStrRes.Description;//not from "startring-table.xsd.xml" (hard-coded) for overriding hardcoded one
                propDesc.DefaultValue = "";
                propDesc.Value = "";
                propDesc.PropPath = superPath + ";Device;" + DBIPropName + ";value";
                DeviceProps.Add(propDesc);

                #endregion
            }


            //parse TokensNoSaveIfDisabled

            XmlElement rulesEle = null;
            // The token list is read from the leading text node of the CHMIProperties element
            // found by the same depth-first search.
            GetElementByName(confDocEle, "CHMIProperties", ref rulesEle);
            GetTokensOfNoSaveIfDisabled(rulesEle);
        }

        /// <summary>
        /// Fills the Ethernet, Serial and EthernetEncapsulation lists through GetCustProps, and the
        /// unsolicited descriptor through ParsingNode, all under the channel base path. Each
        /// section is optional and is skipped when not found.
        /// </summary>
        private void ExtractorListsOfChoices(XmlElement confDocEle)
        {
            string superPath = "Project;ChannelList;Channel";

            XmlElement networkEle = null;
            GetElementByName(confDocEle, "Ethernet", ref networkEle);

            if (networkEle != null)
            {
                if (networkEle.HasAttribute("noconfig"))
                {
                    // Contains is used here, so a value such as "true" or "True", or any longer
                    // text holding either, gives true. Any other value sets false.
                    IsEthernetNoConfig = networkEle.GetAttribute("noconfig").Contains("true") ||
                             networkEle.GetAttribute("noconfig").Contains("True");
                }

                GetCustProps(networkEle, EthernetProps, superPath);
            }

            XmlElement serialEle = null;
            GetElementByName(confDocEle, "Serial", ref serialEle);

            if (serialEle != null)
                GetCustProps(serialEle, SerialProps, superPath);

            XmlElement netAdapterEle = null;
            GetElementByName(confDocEle, "EthernetEncapsulation", ref netAdapterEle);

            if (netAdapterEle != null)
                GetCustProps(netAdapterEle, EthernetEncapsulationProps, superPath);

            //parse UnsolicitedEthernetEncapsulationProps

            XmlElement unsolicitedEEEle = null;
            GetElementByName(confDocEle, "UnsolicitedEthernetEncapsulation", ref unsolicitedEEEle);

            if (unsolicitedEEEle != null)
            {
                //for ParsingNode()
                XmlNode inputNode = unsolicitedEEEle;
                List<CustPropDesc> customPropDescList = new List<CustPropDesc>();//intermidate container
                // Parsed like WriteOptimizations: the element becomes one descriptor, and its
                // first child's children become its sub-properties.
                ParsingNode(customPropDescList, superPath, inputNode);

                if (customPropDescList.Count > 0)
                    UnsolicitedEthernetEncapsulationProps = customPropDescList[0];

                //for "noconfig" attribute of NetworkAdapter element
                /*
                <CustomDeviceProperties base="ethernetEncapsulationType">
                    <xs-sequence>
                    <!-- noconfig="true" -->
                        <Name default="NONE" drv64-api="getChannelConfig(n)->setuo.CustomSettings.Runtime.Identification.__deviceTCPIPName&quot;"/>
                        <NetworkAdapter default=""/>
                    </xs-sequence>
                </CustomDeviceProperties>
                 */
                string curPath = superPath;
                //the 1st element child (<xs-sequence>) of ethernetEncapsulationType ==> 
                XmlElement sequenceEle = GetTheFirstXSSequenceElement(unsolicitedEEEle, ref curPath);
                //find NetworkAdapter in <xs-sequence>
                foreach (XmlNode childNode in sequenceEle.ChildNodes)
                {
                    // Only NetworkAdapter children of the first xs-sequence, reached by following
                    // first children, are checked. If several carry noconfig, the last one
                    // decides.
                    if (childNode.Name == "NetworkAdapter")
                    {
                        XmlElement netAdapterEle1 = (XmlElement)childNode;
                        if (netAdapterEle1.HasAttribute("noconfig"))
                        {
                            string strNoConfig = netAdapterEle1.GetAttribute("noconfig");
                            // An exact comparison here, so "TRUE" or " true" gives false.
                            IsUnsolocitedEENoConfig = strNoConfig == "true" || strNoConfig == "True";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts an enumeration item's value attribute to the CLR type of its property:
        /// XS_STRING to String, XS_BOOLEAN to Boolean, XS_UNSIGNEDINT to UInt32. Any other type,
        /// NONE, or a null or empty input returns the input unchanged as a string.
        /// </summary>
        private object GetObjectValueOfString(string value, EnumValueType valueType)
        {
            object objValue = value;
            if (!string.IsNullOrEmpty(value))
            {
                Type type = null;
                if (!valueType.Equals(EnumValueType.NONE))
                {
                    if (valueType == EnumValueType.XS_STRING)
                    {
                        type = typeof(String);
                    }
                    else if(valueType == EnumValueType.XS_BOOLEAN)
                    {
                        type = typeof(Boolean);
                    }
                    else if (valueType == EnumValueType.XS_UNSIGNEDINT)
                    {
                        type = typeof(UInt32);
                    }
                }
                if (type != null)
                {
                    // Convert.ChangeType parses the text, so a Boolean accepts "true" or "False"
                    // in any letter case. Text the type cannot hold throws: "yes" as a Boolean, or
                    // "-1" as UInt32.
                    objValue = Convert.ChangeType(value, type);
                }
            }
            return objValue;
        }

        /// <summary>
        /// GetTokens
        /// </summary>
        /// <param name="rulesEle"></param>
        private void GetTokensOfNoSaveIfDisabled(XmlElement rulesEle)
        {
            //---------------------------------------------------------start notation----------------
            //custom : we need hardcoding here
            //When we are using parser object created by users, 
            //we have to make sure this xml element contains a #text node
            //Also this #text should have the same format as servermain.xsd.xml (comma,bracket and quotation mark)
            /*
            <xs-appinf>
                <custom:rule> text="NoSaveIfDisabled [ "EthernetNic","Ethernet Encapsulation","DependsOnChannel","hangUpIfRxIdle","hangUpIfTxIdle","CDRetries", ]" </custom:rule>
                <drv64:help src="@setu.@channelMgr.@channelWrite"/>
            </xs-appinf>
             */
            //---------------------------------------------------------end notation------------------

            XmlText rulesText = rulesEle.FirstChild as XmlText;

            string text = rulesText.InnerText; // phrase 1: NoSaveIfDisabled [ "EthernetNic","Ethernet Encapsulation","DependsOnChannel","hangUpIfRxIdle","hangUpIfTxIdle","CDRetries", ]
            // The search for '[' starts after the keyword, so brackets earlier in the text are
            // ignored. The first '[' after it and the first ']' after that bound the list.
            int index1 = text.IndexOf("NoSaveIfDisabled");
            if (index1 == -1) // not found
                return;

            int index2 = text.IndexOf('[', index1 + 1/*not includes index1 char*/);
            int index3 = text.IndexOf(']', index2 + 1);

            // Substring keeps both brackets. For example, `NoSaveIfDisabled [ "A","B", ]` yields
            // `[ "A","B", ]`, which GetTokens turns into A and B.
            string tokens = text.Substring(index2, index3 - index2 + 1);
            TokensNoSaveIfDisabled = GetTokens(tokens);
        }

        /// <summary>
        /// Returns the text between each pair of double quotes, in order. Commas, spaces and
        /// brackets outside quotes are dropped, and quotes cannot be escaped because each one
        /// simply toggles. An empty pair "" gives an empty token, and text after an unmatched final
        /// quote is discarded.
        /// </summary>
        private List<string> GetTokens(string input)
        {
            List<string> tokens = new List<string>();
            bool insideQuote = false;
            StringBuilder sb = new StringBuilder();
            foreach (char c in input)
            {
                if (c == '"')
                {
                    if (!insideQuote)
                    {
                        insideQuote = true;//quote begin
                    }
                    else
                    {
                        insideQuote = false;//quote end

                        //!!!!! add to the list 
                        tokens.Add(sb.ToString());
                        // Clearing the builder makes the next quoted run start empty instead of
                        // being appended to this token.
                        sb.Length = 0;
                    }
                    continue;
                }
                if (insideQuote)
                    sb.Append(c);
            }
            return tokens;
        }

        /// <summary>
        /// Convert a xml element into CustPropDesc object
        /// </summary>
        /// <param name="propEle">input xml element</param>
        /// <param name="superPath">path of the parent property</param>
        /// <returns>the created CustPropDesc</returns>
        private CustPropDesc CreatePropDesc(XmlElement propEle, string superPath)
        {
            // The descriptor gets its name from the element and its type from the "type"
            // attribute, or else "base". Min and max come from the length or inclusive-bound
            // attributes. Value starts equal to the default.
            string curElmName = propEle.Name;
            string theType = "";
            if (propEle.HasAttribute("type"))
            {
                theType = propEle.GetAttribute("type");
            }
            else if (propEle.HasAttribute("base"))
            {
                theType = propEle.GetAttribute("base");
            }

            EnumValueTypeConverter convert = new EnumValueTypeConverter();
            // When neither attribute is present, the converter receives an empty string.
            EnumValueType type = (EnumValueType)convert.ConvertFrom(theType);

            string defaultValue = string.Empty;
            if (propEle.HasAttribute("default"))
            {
                defaultValue = propEle.GetAttribute("default");
            }

            // Length bounds take precedence over inclusive bounds. Both are kept as strings, and
            // each is empty when its attribute is missing.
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

            CustPropDesc propDesc = new CustPropDesc(curElmName,type);

            XmlNode curNode = propEle;
            XmlNode parentNode = GetParentNode(curNode);

            // handling #4 via global store 
            string theDispName = curNode.Name;// In case of root decide
            // If either the bare name or the "Parent;Element" key is known, the value is read with
            // the bare name when there is no parent and with "Parent;Element" otherwise. With no
            // key, the element name itself is shown.
            bool downSearch1 = IsKeyExist(curNode.Name);
            bool downSearch2 = downSearch1 || IsKeyExist(parentNode.Name + ";" + curNode.Name);

            if (downSearch1 || downSearch2)
            {
                if (parentNode == null)
                {
                    theDispName = _stringTable[curNode.Name];
                }
                else
                {
                    theDispName = _stringTable[parentNode.Name + ";" + curNode.Name];
                }
            }

            propDesc.DispName = theDispName;

            propDesc.DefaultValue = defaultValue;
            propDesc.Value = defaultValue;
            // Changed for SLCModule
            propDesc.PropPath = (curElmName == "ModelInfo") ?
                (superPath + ";" + curElmName + ";" + "Model") :
                (superPath + ";" + curElmName);
            propDesc.MaxValue = maxValue;
            propDesc.MinValue = minValue;

            return propDesc;
        }

        /// <summary>
        /// To get parent node from XML. By the date 1st August, the system needs to get node from the sequence of datatype.
        /// In the future. It could be generic function to get node signal time or a list of node.
        /// </summary>
        /// <param name="enumNode"></param>
        private XmlNode GetParentNode(XmlNode enumNode)
        {
            // Skips one xs-sequence wrapper, so a child of X/xs-sequence reports X as its parent.
            // ExtractString builds its "Parent;Element" keys the same way, so lookups match the
            // keys stored.
            XmlNode parentNode = enumNode.ParentNode;
            if (parentNode != null && parentNode.Name == "xs-sequence")//this would mean the parent node is a sequence
            {
                parentNode = parentNode.ParentNode;
            }
            return parentNode;
        }

        /// <summary>
        /// Recursively searches for an element with the given target name.
        /// </summary>
        /// <returns>The element, or null if not found.</returns>
        protected XmlElement GetElementByName(XmlElement docEle, string target, ref XmlElement result)
        {
            // Depth-first walk in document order that sets result when a name matches. Once result
            // is set, no further subtrees are entered, but remaining siblings at each open level
            // still have their names compared, so a later sibling with the target name replaces
            // the match.
            XmlNodeList children = docEle.ChildNodes;
            int count = children.Count;

            for (int i = 0; i < count; i++)
            {
                XmlElement curEle = (XmlElement)children[i];
                string name = curEle.Name;

                if (name == target) result = curEle;

                if (result == null)
                    GetElementByName(curEle, target, ref result);
            }

            // Returns the same reference held in result; callers in this class read the ref
            // argument.
            return result;
        }

        /// <summary>
        /// Load the StringTable from text file
        /// </summary>
        protected void LoadStringTable()
        {
            // Display names come from a separate text resource parsed as XML, not from
            // servermain.xml. Every element in it with a "text" attribute adds an entry.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(JALROTIX.PVcSettingsPackage.TextDataRes.servermain);//use text file
            XmlElement root = xmlDoc.DocumentElement;
            ExtractString(root);
        }

        /// <summary>
        /// Extract the string value to the array.
        /// </summary>
        protected void ExtractString(XmlElement element)
        {
            // Preorder recursive walk of the resource. When an element has a parent, its key
            // becomes "Parent;Name", with an xs-sequence parent replaced by that node's own
            // parent.
            if (element.HasAttribute("text"))
            {
                string name = element.Name;
                string value = element.GetAttribute("text");
                // Only the first character changes, so "baud rate" becomes "Baud rate".
                value = UppercaseFirst(value); //make the first letter capital

                XmlNode parentNode = element.ParentNode;

                if (parentNode != null)
                {
                    if (parentNode.Name == "xs-sequence")
                    {
                        // skip the node of "xs-sequence"
                        parentNode = parentNode.ParentNode;
                    }

                    // handling for SLCModule " model"
                    if (name == "SLCModule")
                    {
                        // SLCModule takes the parent element's text instead of its own, so it is
                        // shown with the parent's label.
                        XmlElement parentElement = (XmlElement)parentNode;
                        value = parentElement.GetAttribute("text");
                    }

                    // The root element's parent is the XmlDocument, whose Name is "#document", so
                    // a root-level entry is keyed "#document;<root name>".
                    name = parentNode.Name + ";" + name;
                }

                // An existing key keeps its first value, and later duplicates are ignored.
                bool isKeyexist = IsKeyExist(name);

                if (!isKeyexist)
                {
                    _stringTable.Add(name, value);
                    _keys.Add(name);
                }
            }

            // Recursion continues into child elements whether or not this element had a "text"
            // attribute.
            XmlNodeList children = element.ChildNodes;
            foreach (XmlNode child in children)
            {
                if (child is XmlElement)
                {
                    ExtractString((XmlElement)child);
                }
            }
        }

        /// <summary>
        /// Make the first letter of the string capital.
        /// </summary>
        private static string UppercaseFirst(string s)
        {
            // Check for empty string.
            if (string.IsNullOrEmpty(s))
            {
                // Null and empty input both give an empty string; otherwise the first character is
                // uppercased using the current culture.
                return string.Empty;
            }
            // Return char and concat substring.
            return char.ToUpper(s[0]) + s.Substring(1);
        }

        /// <summary>
        /// Check if the key is existed in the store
        /// </summary>
        private bool IsKeyExist(string key)
        {
            // Case-sensitive linear scan over _keys, which holds exactly the dictionary's keys, so
            // the answer equals a lookup in _stringTable.
            bool bExisted = false;
            foreach (string existedValue in _keys)
            {
                if (existedValue.Equals(key))
                {
                    bExisted = true;
                }
            }
            return bExisted;
        }

        /// <summary>
        /// explore the properties
        /// </summary>
        private void GetCustProps(XmlElement custDevPropEle, List<CustPropDesc> custProps, string superPath)
        {
            // An element without children adds nothing. Otherwise it follows first children down
            // to the first xs-sequence, and superPath comes back extended with every element name
            // passed. Each child of that sequence is then parsed with the extended path. The
            // caller's own string is unaffected.
            if (custDevPropEle.HasChildNodes)
            {
                XmlElement sequenceEle = GetTheFirstXSSequenceElement(custDevPropEle, ref superPath);

                XmlNodeList childNodes = sequenceEle.ChildNodes;
                foreach (XmlNode childNode in childNodes)
                {
                    ParsingNode(custProps, superPath, childNode);
                }
            }
        }

        /// <summary>
        /// In this function, it converts custom device properties into XML element list and build the
        /// CustPropDesc based on the information. A functionalist approach has been utilised in this
        /// fuction. Their are four types have been covered in this function. One is standard element,
        /// another is an enumeration type element and the next one is sequence element and last is single element.
        /// </summary>
        /// <param name="custProps">The target out custom properties</param>
        /// <param name="superPath">Super path for the custom device properties</param>
        /// <param name="node">the input node</param>
        private void ParsingNode(List<CustPropDesc> custProps, string superPath, XmlNode node)
        {
            // These names are dropped before any descriptor is made, including the
            // CustomDeviceProperties wrapper when it reaches here as a node.
            if (node.Name.Equals("CustomDeviceProperties")            //no need for first CustomDeviceProperties   
                || node.Name.Equals("Enabled")                        // for not suitable property 
                || node.Name.Equals("Simulated")                      // for not suitable property 
                || node.Name.Equals("ManualRTSRaiseMS")               // for not suitable property 
                || node.Name.Equals("ManualRTSDropMS")                // for not suitable property 
                || node.Name.Equals("ManualRTSDelayMS")               // for not suitable property 
                )
            {//the names from <custom:drv64:unsupported property-list="Enabled;Simulated;ManualRTSRaiseMS;ManualRTSDropMS;ManualRTSDelayMS">
                return;
            }
            // Three shapes are handled. An element whose first child is an enumeration becomes one
            // descriptor with enum items. Any other element with children becomes a descriptor
            // whose first child's children are its sub-properties. A childless element becomes a
            // plain leaf descriptor.
            XmlElement propEle = node as XmlElement;

            if (propEle.HasChildNodes)
            {
                if (propEle.FirstChild.Name == "enumeration")
                {
                    CustPropDesc propDesc = CreatePropDesc(propEle, superPath);

                    List<EnumPropDef> enumList = propDesc.EnumList;

                    XmlNodeList enumNodeChildren = propEle.FirstChild.ChildNodes;
                    foreach (XmlNode enumNodeChild in enumNodeChildren)
                    {
                        XmlElement enumItemNode = enumNodeChild as XmlElement;

                        EnumPropDef enumPropDef = new EnumPropDef();

                        string type = enumNodeChild.Name;
                        enumPropDef.InternalName = type;
                        // Item values are converted to the property's own value type, so an
                        // unsigned-int property holds UInt32 item values.
                        object value = GetObjectValueOfString(enumItemNode.GetAttribute("value"), propDesc.ValueType);
                        enumPropDef.Value = value;

                        XmlNode parentNode = GetParentNode(enumNodeChild);

                        string theToShowName = enumNodeChild.Name;

                        // The logical parent of each item is the enumeration element, so keys take
                        // the form "enumeration;<item name>" unless the bare item name is known.
                        bool isExistedKey = IsKeyExist(enumNodeChild.Name) || IsKeyExist(parentNode.Name + ";" + enumNodeChild.Name);

                        if (isExistedKey)
                        {
                            if (parentNode == null)
                            {
                                theToShowName = _stringTable[enumNodeChild.Name];
                            }
                            else
                            {
                                theToShowName = _stringTable[parentNode.Name + ";" + enumNodeChild.Name];
                            }
                        }

                        enumPropDef.DisplayName = theToShowName;

                        enumList.Add(enumPropDef);
                    }

                    // FlowControl drops the last item in schema order, so reordering items in the
                    // schema changes which one disappears.
                    if (propDesc.Name == "FlowControl")
                    {
                        // the last flow control item is not supported
                        enumList.RemoveAt(enumList.Count - 1);
                    }

                    // ID keeps its descriptor, but every enumeration item is removed, leaving an
                    // empty EnumList.
                    if (propDesc.Name == "ID")
                    {
                        int enumCount = enumList.Count;
                        for (int i = enumCount - 1; i >= 0; i--)
                        {
                            enumList.RemoveAt(i);
                        }
                    }

                    custProps.Add(propDesc);

                    return;
                }
                else
                {
                    CustPropDesc propDesc = CreatePropDesc(propEle, superPath);

                    // Timing and AutoDemotion are forced to the SEQUENCE type with a popup panel,
                    // overriding the type taken from their attributes.
                    if (propDesc.Name.Equals("Timing") || propDesc.Name.Equals("AutoDemotion"))
                    {
                        propDesc.DispStyle = EnumDisplayStyle.POPUP_PANEL;
                        propDesc.ValueType = EnumValueType.SEQUENCE;
                    }

                    // The parent is added to custProps before its children are built. Children go
                    // only into its SubProperties, so custProps holds just the top-level element.
                    custProps.Add(propDesc);

                    // Child paths are built under the parent's path, for example "<parent
                    // path>;<child name>".
                    string curPath = propDesc.PropPath;

                    // Only the children of the first child are visited, so an element whose first
                    // child is a wrapper exposes that wrapper's children.
                    XmlNodeList grandChildren = propEle.FirstChild.ChildNodes;
                    foreach (XmlNode grandChild1 in grandChildren)
                    {
                        XmlElement grandChild = grandChild1 as XmlElement;

                        CustPropDesc childDesc = CreatePropDesc(grandChild, curPath);

                        
                        if (grandChild.HasChildNodes)
                        {
                            XmlNode grandChildInner = grandChild.FirstChild;

                            // Built the same way as top-level enumeration items, but without the
                            // FlowControl and ID pruning.
                            if (grandChildInner.Name == "enumeration")
                            {
                                List<EnumPropDef> subEnumList = childDesc.EnumList;

                                XmlNodeList subEnumChildren = grandChildInner.ChildNodes;
                                foreach (XmlNode subEnumChild in subEnumChildren)
                                {
                                    XmlElement subEnumtyChild = subEnumChild as XmlElement;
                                    EnumPropDef subEnumPropDef = new EnumPropDef();

                                    string type = subEnumChild.Name;
                                    subEnumPropDef.InternalName = type;
                                    object value = GetObjectValueOfString(subEnumtyChild.GetAttribute("value"), childDesc.ValueType);
                                    subEnumPropDef.Value = value;

                                    XmlNode parentNode = GetParentNode(subEnumChild);
                                    string theToShowName = subEnumChild.Name;

                                    bool isExistedKey = IsKeyExist(subEnumChild.Name) || IsKeyExist(parentNode.Name + ";" + subEnumChild.Name);

                                    if (isExistedKey)
                                    {
                                        if (parentNode == null)
                                        {
                                            theToShowName = _stringTable[subEnumChild.Name];
                                        }
                                        else
                                        {
                                            theToShowName = _stringTable[parentNode.Name + ";" + subEnumChild.Name];
                                        }
                                    }
                                    subEnumPropDef.DisplayName = theToShowName;

                                    subEnumList.Add(subEnumPropDef);
                                }

                            }
                            else if (grandChildInner.Name == "xs-sequence")
                            {
                                // SLCModule repeats its name in the path of its children, giving
                                // "<path>;SLCModule;SLCModule;<child>"; other children keep their
                                // own path.
                                string localPath = childDesc.Name == "SLCModule" ? childDesc.PropPath + ";" + childDesc.Name : childDesc.PropPath ;// Changed for SLCModule
                                

                                // A child holding a sequence becomes a SEQUENCE shown as a popup
                                // grid. Its sequence children become flat sub-properties, with no
                                // further descent.
                                childDesc.ValueType = EnumValueType.SEQUENCE;
                                childDesc.DispStyle = EnumDisplayStyle.POPUP_GRID;

                                List<CustPropDesc> subSequencePropList = childDesc.SubProperties;

                                XmlNodeList subSequenceChindren = grandChildInner.ChildNodes;

                                foreach (XmlNode subSequenceChild in subSequenceChindren)
                                {
                                    XmlElement subSequenceChildElement = subSequenceChild as XmlElement;

                                    CustPropDesc subSequencePropDesc = CreatePropDesc(subSequenceChildElement, localPath);
                                    
                                    subSequencePropList.Add(subSequencePropDesc);
                                }

                            }
                            else if (grandChildInner.Name == "xs-choice")
                            {
                                string localPath = childDesc.PropPath;

                                List<EnumPropDef> subChoiceEnumList = childDesc.EnumList;

                                childDesc.DispStyle = EnumDisplayStyle.PROTOCOL_CHOICE;//note#01 : the remaining items are:
                                //"ethernet","ethernetEncapsulation","slc500Protocol","mistikProtocol"

                                List<CustPropDesc> subChoicePropList = childDesc.SubProperties;

                                XmlNodeList subChoiceChindren = grandChildInner.ChildNodes;
                                foreach (XmlNode subChoiceChild in subChoiceChindren)
                                {
                                    XmlElement subChoiceChildElement = subChoiceChild as XmlElement;

                                    EnumPropDef subChoiceEnumPropDef = new EnumPropDef();

                                    string type = subChoiceChildElement.Name;
                                    subChoiceEnumPropDef.InternalName = type;
                                    // For a choice, the internal name and the value are both the
                                    // alternative's element name.
                                    subChoiceEnumPropDef.Value = type;

                                    XmlNode parentNode = GetParentNode(subChoiceChild);
                                    string theToShowName = subChoiceChild.Name;

                                    bool isExistedKey = IsKeyExist(subChoiceChild.Name) || IsKeyExist(parentNode.Name + ";" + subChoiceChild.Name);

                                    if (isExistedKey)
                                    {
                                        if (parentNode == null)
                                        {
                                            theToShowName = _stringTable[subChoiceChild.Name];
                                        }
                                        else
                                        {
                                            theToShowName = _stringTable[parentNode.Name + ";" + subChoiceChild.Name];
                                        }
                                    }
                                    subChoiceEnumPropDef.DisplayName = theToShowName;

                                    subChoiceEnumList.Add(subChoiceEnumPropDef);

                                    // Each alternative gets its own path segment and its own
                                    // GetCustProps pass. All alternatives' properties land in the
                                    // same SubProperties list, told apart only by their paths.
                                    localPath = childDesc.PropPath + ";" + subChoiceChildElement.Name;

                                    GetCustProps(subChoiceChildElement, subChoicePropList, localPath);
                                }

                            }
                            else
                            {
                                // Any other inner element is only traced. The child descriptor is
                                // still added below, without sub-items.
                                Trace.WriteLine("!!! unhandled property definition: " + grandChild.Name);
                            }
                        }
                        
                        // Every grandchild is attached, whichever branch ran above.
                        propDesc.SubProperties.Add(childDesc);
                    }
                }
            }
            else
            {
                // A leaf element gives one descriptor under the caller's path.
                CustPropDesc propDesc = CreatePropDesc(propEle, superPath);

                custProps.Add(propDesc);

            }
        }

        /// <summary>
        /// To get the first sequence element in Custom device properties
        /// </summary>
        /// <returns></returns>
        private XmlElement GetTheFirstXSSequenceElement(XmlElement custDevPropEle, ref string superPath)
        {
            // Follows only first children. The xs-sequence itself is returned without its name
            // being added to the path, while each element passed before it appends its name.
            if (custDevPropEle.Name == "xs-sequence")
            {
                return custDevPropEle;
            }

            if (custDevPropEle.HasChildNodes)
            {
                superPath = superPath + ";" + custDevPropEle.Name;
                return GetTheFirstXSSequenceElement((XmlElement)custDevPropEle.FirstChild, ref superPath);
            }
            else
            {
                // When a chain ends in a childless element, null is returned, and the path still
                // holds the names walked so far.
                return null;
            }
        }
    }
}
