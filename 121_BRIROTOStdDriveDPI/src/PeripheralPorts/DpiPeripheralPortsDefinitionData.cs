/*
 * Describes what a drive offers for its peripheral ports and converts that description to and from
 * XML. It covers selection values and instances for access level and user set, two port flag
 * words, three parameter lists, required virtual devices, and the compatible drivers for each port
 * instance. LoadData replaces the collections, then walks the child elements and dispatches by
 * name to parsers. These parsers read numbers with TryParseHex and throw on text they cannot
 * parse. SaveData writes the same element names with ToHexString and leaves out most empty or zero
 * values. LoadParamList and SaveParamList are internal static, so they need no instance.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using BRIROTO.DataModel.AddIns;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
    internal class DpiPeripheralPortsDefinitionData : MelvizaModuleDataStore
    {
        private const string XmlAccessLevelSelInstance = "AccessLevelSelInstance";
        private const string XmlAccessLevelSelections = "AccessLevelSelections";
        private const string XmlSelection = "Selection";
        private const string XmlAvailablePeripheralPorts = "AvailablePeriphPorts";
        private const string XmlAvailablePorts = "AvailablePorts";
        private const string XmlControlSourceSelectParameterList = "ControlSourceSelectParList";
        private const string XmlRequiredVirtualDevs = "RequiredVirtDevs";
        private const string XmlSmartParameterList = "SmartParamList";
        private const string XmlStatusParameterList = "StatusParamList";
        private const string XmlUserSetSelInstance = "UserSetSelInstance";
        private const string XmlUserSetSelections = "UserSetSelections";
        private const string XmlPeripheralPortItems = "PeriphPortItems";
        private const string XmlInstance = "Instance";
        private const string XmlPar = "Par";
        private const string XmlCompatibleDrivers = "CompatibleDrivers";
        private const string XmlDriverCode = "DriverCode";
        private const string XmlAdditionalSlots = "AdditionalSlots";
        private const string XmlQuantityLimit = "QuantityLimit";
        private const string XmlChoiceText = "ChoiceText";
        private const string XmlChoiceValue = "ChoiceValue";
        private const string XmlDriverInfo = "DriverInfo";
        private const string XmlPortItem = "PortItem";

        /// <summary>
        /// Written only when above 0. LoadData sets it only when its element is present, and
        /// otherwise leaves the current value in place.
        /// </summary>
        public uint AccessLevelSelectionInstance;
        /// <summary>
        /// Selection values read from ChoiceValue elements, kept in document order.
        /// </summary>
        public List<ushort> AccessLevelSelections;
        /// <summary>
        /// Flag word stored as a ushort. SaveData always writes it, even when it is None.
        /// </summary>
        public PortBitFlags AvailablePeripheralPorts;
        public PortBitFlags AvailablePorts;

        /// <summary>
        /// LoadData sets these to empty ParameterList objects, so they are not null after a load.
        /// SaveData skips any list that is null or empty.
        /// </summary>
        public ParameterList ControlSourceSelectParameterList;
        /// <summary>
        /// None unless its element is present. SaveData writes it only when it is not None.
        /// </summary>
        public RequiredVirtualDevices RequiredVirtualDevs;

        public ParameterList SmartParameterList;
        public ParameterList StatusParameterList;
        /// <summary>
        /// Follows the same rules as AccessLevelSelectionInstance: written only above 0, and left
        /// unchanged by a load that lacks its element.
        /// </summary>
        public uint UserSetSelectionInstance;
        public List<ushort> UserSetSelections;
        /// <summary>
        /// One entry per PortItem element, in document order, across every PeriphPortItems group.
        /// </summary>
        public List<DpiPeripheralPortItemDefinitionData> PeripheralPortItems;

        public override void LoadData(XmlReaderEx reader)
        {
            // Every collection and flag is reset before reading, so a repeated load does not
            // accumulate entries. The two selection instance numbers are not reset here.
            AccessLevelSelections = new List<ushort>();
            AvailablePeripheralPorts = PortBitFlags.None;
            AvailablePorts = PortBitFlags.None;

            ControlSourceSelectParameterList = new ParameterList();
            RequiredVirtualDevs = RequiredVirtualDevices.None;

            SmartParameterList = new ParameterList();
            StatusParameterList = new ParameterList();
            UserSetSelections = new List<ushort>();
            PeripheralPortItems = new List<DpiPeripheralPortItemDefinitionData>();

            foreach (var unused in reader.ChildNodes)
            {
                string strData;
                ushort uiData;
                uint uiData32;

                // Each ChildNodes step leaves the reader on a child element, and unknown names are
                // skipped. A repeated scalar element overwrites the earlier value, a repeated
                // selection or port-item group appends, and a repeated parameter list replaces the
                // earlier list.
                switch (reader.Name)
                {
                    case XmlAccessLevelSelInstance:
                        strData = reader.ReadElementContentAsString();

                        // Selection instances are parsed as a 32-bit uint, while the flag words
                        // and virtual devices below are parsed as 16-bit ushort.
                        if (!strData.TryParseHex(out uiData32))
                        {
                            throw new Exception("Unable to parse user set selection instance from DB: " + strData);
                        }
                        AccessLevelSelectionInstance = uiData32;
                        break;
                    case XmlAccessLevelSelections:
                        LoadSelections(reader, AccessLevelSelections);
                        break;
                    case XmlAvailablePeripheralPorts:
                        strData = reader.ReadElementContentAsString();
                        if (!strData.TryParseHex(out uiData))
                        {
                            throw new Exception("Unable to parse available peripheral ports from DB: " + strData);
                        }
                        // The parsed number is cast straight to the flag type, so each bit of the
                        // stored value becomes the matching flag.
                        AvailablePeripheralPorts = (PortBitFlags) uiData;
                        break;
                    case XmlAvailablePorts:
                        strData = reader.ReadElementContentAsString();
                        if (!strData.TryParseHex(out uiData))
                        {
                            throw new Exception("Unable to parse available ports from DB: " + strData);
                        }
                        AvailablePorts = (PortBitFlags) uiData;
                        break;
                    case XmlControlSourceSelectParameterList:
                        // The list parsed from the Par children replaces the empty default.
                        ControlSourceSelectParameterList = new ParameterList(LoadParamList(reader));
                        break;
                    case XmlRequiredVirtualDevs:
                        strData = reader.ReadElementContentAsString();
                        if (!strData.TryParseHex(out uiData))
                        {
                            throw new Exception("Unable to parse required Virt. Devs from DB: " + strData);
                        }
                        // Cast the same way as the port flags, and written back as a ushort in
                        // SaveData.
                        RequiredVirtualDevs = (RequiredVirtualDevices) uiData;
                        break;
                    case XmlSmartParameterList:
                        SmartParameterList = new ParameterList(LoadParamList(reader));
                        break;
                    case XmlStatusParameterList:
                        StatusParameterList = new ParameterList(LoadParamList(reader));
                        break;
                    case XmlUserSetSelInstance:
                        strData = reader.ReadElementContentAsString();

                        if (!strData.TryParseHex(out uiData32))
                        {
                            throw new Exception("Unable to parse user set selection instance from DB: " + strData);
                        }
                        UserSetSelectionInstance = uiData32;
                        break;
                    case XmlUserSetSelections:
                        LoadSelections(reader, UserSetSelections);
                        break;
                    case XmlPeripheralPortItems:
                        LoadPeripheralPortItems(reader);
                        break;
                }
            }
        }

        /// <summary>
        /// Only PortItem children become entries. LoadPortItem adds each entry to
        /// PeripheralPortItems itself rather than returning it.
        /// </summary>
        private void LoadPeripheralPortItems(XmlReaderEx reader)
        {
            foreach (var unused in reader.ChildNodes)
            {
                if (reader.Name == XmlPortItem)
                {
                    LoadPortItem(reader);
                }
            }
        }

        private void LoadPortItem(XmlReaderEx reader)
        {
            // CompatibleDrivers starts empty, so a PortItem without that element still has a list
            // SavePortItem can enumerate. Instance stays 0 if its element is missing.
            var item = new DpiPeripheralPortItemDefinitionData();
            item.CompatibleDrivers = new List<DriverInfo>();
            string strData;

            foreach (var unused in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                    case XmlInstance:
                        strData = reader.ReadElementContentAsString();
                        if (!strData.TryParseHex(out item.Instance))
                        {
                            throw new Exception("Instance for Peripheral Port cannot be parsed from DB" + strData);
                        }
                        break;
                    case XmlCompatibleDrivers:
                        // Inside CompatibleDrivers, only DriverInfo children are read, and each
                        // one adds one driver.
                        foreach (var unused2 in reader.ChildNodes)
                        {
                            if (reader.Name == XmlDriverInfo)
                            {
                                item.CompatibleDrivers.Add(LoadDriverInfo(reader));
                            }
                        }
                        break;
                }
            }
            // The item is added even when it had neither element, in which case it has Instance 0
            // and no drivers.
            PeripheralPortItems.Add(item);
        }

        /// <summary>
        /// Driver values come from attributes, not child elements, and a missing attribute leaves
        /// its value at 0. Additional slots uses sbyte, the signed range −128 to 127, while the
        /// other two values are unsigned.
        /// </summary>
        private DriverInfo LoadDriverInfo(XmlReaderEx reader)
        {
            ushort driverCode = 0;
            sbyte additionalSlots = 0;
            byte quantityLimit = 0;

            // Each Attributes step leaves the reader on one attribute, whose Name and Value are
            // read.
            foreach (var unused2 in reader.Attributes)
            {
                switch (reader.Name)
                {
                    case XmlDriverCode:
                        if (!reader.Value.TryParseHex(out driverCode))
                        {
                            throw new Exception("Unable to parse driver code from DB: " + reader.Value);
                        }
                        break;
                    case XmlAdditionalSlots:
                        if (!reader.Value.TryParseHex(out additionalSlots))
                        {
                            throw new Exception("Unable to parse Additional Slots from DB: " + reader.Value);
                        }
                        break;
                    case XmlQuantityLimit:
                        if (!reader.Value.TryParseHex(out quantityLimit))
                        {
                            throw new Exception("Unable to parse quantity limit from DB: " + reader.Value);
                        }
                        break;
                }
            }
            // The constructor takes additional slots first, then driver code, then quantity limit.
            // This differs from the attribute order SavePortItem writes, so keep the order when
            // editing.
            return new DriverInfo(additionalSlots, driverCode, quantityLimit);
        }


        /// <summary>
        /// Reads the Par children of the current element as ushort values in document order. Other
        /// children are skipped, an element with no Par yields an empty list, and unparsable text
        /// throws.
        /// </summary>
        internal static List<ushort> LoadParamList(XmlReaderEx reader)
        {
            var list = new List<ushort>();
            string strData;
            ushort data;

            foreach (var unused in reader.ChildNodes)
            {
                if (reader.Name == XmlPar)
                {
                    strData = reader.ReadElementContentAsString();
                    if (!strData.TryParseHex(out data))
                    {
                        throw new Exception("Unable to parse Parameter List item from DB: " + strData);
                    }
                    list.Add(data);
                }
            }
            return list;
        }

        /// <summary>
        /// Writes one Par element per entry in enumeration order but no wrapper. The caller opens
        /// and closes the wrapper, as SaveData does for each of the three lists.
        /// </summary>
        internal static void SaveParamList(XmlWriter writer, ParameterList list)
        {
            foreach (var item in list)
            {
                writer.WriteElementString(XmlPar, item.ToHexString());
            }
        }

        /// <summary>
        /// Only ChoiceValue children of each Selection are parsed and added. ChoiceText and any
        /// other children are ignored by this loader.
        /// </summary>
        private void LoadSelections(XmlReaderEx reader, List<ushort> selections)
        {
            string strData;
            ushort data;

            foreach (var unused in reader.ChildNodes)
            {
                if (reader.Name == XmlSelection)
                {
                    foreach (var unused2 in reader.ChildNodes)
                    {
                        switch (reader.Name)
                        {
                            case XmlChoiceValue:
                                strData = reader.ReadElementContentAsString();
                                if (!strData.TryParseHex(out data))
                                {
                                    throw new Exception("Unable to parse selection value from DB: " + strData);
                                }
                                selections.Add(data);
                                break;
                        }
                    }
                }
            }
        }

        public override void SaveData(XmlWriter writer)
        {
            // An instance of 0 is not written at all. A fresh store that loads the result keeps
            // its default of 0.
            if (AccessLevelSelectionInstance > 0)
            {
                writer.WriteElementString(XmlAccessLevelSelInstance, AccessLevelSelectionInstance.ToHexString());
            }
            if (AccessLevelSelections.Count > 0)
            {
                writer.WriteStartElement(XmlAccessLevelSelections);
                foreach (var a in AccessLevelSelections)
                {
                    SaveSelection(writer, a);
                }

                writer.WriteEndElement();
            }
            // The two flag words are always written, unlike their neighbours. The ushort cast
            // matches the ushort that LoadData parses.
            writer.WriteElementString(XmlAvailablePeripheralPorts, ((ushort)AvailablePeripheralPorts).ToHexString());
            writer.WriteElementString(XmlAvailablePorts, ((ushort)AvailablePorts).ToHexString());
            // The parameter lists are checked for null as well as for an empty Count, because they
            // are public fields that a caller may set to null.
            if (ControlSourceSelectParameterList != null)
            {
                if (ControlSourceSelectParameterList.Count > 0)
                {
                    writer.WriteStartElement(XmlControlSourceSelectParameterList);
                    SaveParamList(writer, ControlSourceSelectParameterList);
                    writer.WriteEndElement();
                }
            }
            // None is not written, and LoadData's default restores None when the element is
            // missing.
            if (RequiredVirtualDevs != RequiredVirtualDevices.None)
            {
                writer.WriteElementString(XmlRequiredVirtualDevs, ((ushort)RequiredVirtualDevs).ToHexString());
            }
            if (SmartParameterList != null)
            {
                if (SmartParameterList.Count > 0)
                {
                    writer.WriteStartElement(XmlSmartParameterList);
                    SaveParamList(writer, SmartParameterList);
                    writer.WriteEndElement();
                }
            }
            if (StatusParameterList != null)
            {
                if (StatusParameterList.Count > 0)
                {
                    writer.WriteStartElement(XmlStatusParameterList);
                    SaveParamList(writer, StatusParameterList);
                    writer.WriteEndElement();
                }
            }
            if (UserSetSelectionInstance > 0)
            {
                writer.WriteElementString(XmlUserSetSelInstance, UserSetSelectionInstance.ToHexString());
            }
            if (UserSetSelections.Count > 0)
            {
                writer.WriteStartElement(XmlUserSetSelections);
                foreach (var a in UserSetSelections)
                {
                    SaveSelection(writer, a);
                }

                writer.WriteEndElement();
            }
            // PeripheralPortItems and the two selection lists are read without a null check, so
            // they must be assigned before saving, as LoadData does.
            if (PeripheralPortItems.Count > 0)
            {
                writer.WriteStartElement(XmlPeripheralPortItems);
                foreach (var item in PeripheralPortItems)
                {
                    SavePortItem(writer, item);
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Always writes a CompatibleDrivers element, even when it is empty, so reloading gives an
        /// empty list. The item's CompatibleDrivers must be non-null. Each driver is written as
        /// attributes, the same form LoadDriverInfo reads.
        /// </summary>
        private void SavePortItem(XmlWriter writer, DpiPeripheralPortItemDefinitionData item)
        {
            writer.WriteStartElement(XmlPortItem);

            writer.WriteElementString(XmlInstance, item.Instance.ToHexString());
            writer.WriteStartElement(XmlCompatibleDrivers);
            foreach (var di in item.CompatibleDrivers)
            {
                writer.WriteStartElement(XmlDriverInfo);
                writer.WriteAttributeString(XmlDriverCode, di.DriverCode.ToHexString());
                writer.WriteAttributeString(XmlAdditionalSlots, di.AdditionalSlots.ToHexString());
                writer.WriteAttributeString(XmlQuantityLimit, di.QuantityLimit.ToHexString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement(); //end of compatible drivers
            writer.WriteEndElement(); //end of port item
        }

        /// <summary>
        /// Writes only ChoiceValue, which is the only child LoadSelections reads back.
        /// </summary>
        private void SaveSelection(XmlWriter writer, ushort item)
        {
            writer.WriteStartElement(XmlSelection);

            writer.WriteElementString(XmlChoiceValue, item.ToHexString());
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// One port instance together with the drivers listed as compatible with it.
    /// </summary>
    internal class DpiPeripheralPortItemDefinitionData
    {
        public ushort Instance;
        public List<DriverInfo> CompatibleDrivers;
    }
}
