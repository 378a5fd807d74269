/*
 * Reads the driver list embedded in the assembly, makes one DriverPropDesc per child element of
 * the XML root, and keeps only drivers whose key is recognised, sorting them into a serial list
 * and an Ethernet list. Process fills all three lists, and AllDrivers is built last from the other
 * two, so it holds the serial drivers followed by the Ethernet drivers. No list is ever cleared,
 * so each further Process call appends another copy of every driver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Reflection;


namespace JALROTIX.PVcSettingsPackage.Communication.CommXmlParser
{
    public class DriverInfoExtractor
    {
        List<DriverPropDesc> _driversSerial = new List<DriverPropDesc>();       
        List<DriverPropDesc> _driversEthernet = new List<DriverPropDesc>();
        List<DriverPropDesc> _allDrivers = new List<DriverPropDesc>();

        public List<DriverPropDesc> DriversSerial
        {
            get
            {
                return _driversSerial;
            }
        }

        public List<DriverPropDesc> DriversEthernet
        {
            get
            {
                return _driversEthernet;
            }
        }

        public List<DriverPropDesc> AllDrivers
        {
            get
            {
                return _allDrivers;
            }
        }

        //To extract the Driver's information
        public void Process()
        {
            XmlDocument driverDoc = new XmlDocument();
            // With no resolver, Load does not fetch any external DTD or entity that the resource
            // refers to.
            driverDoc.XmlResolver = null;
            Stream fromStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("JALROTIX.PVcSettingsPackage.Communication.MetaData.drivers.xml");

            if (fromStream != null)
            {
                driverDoc.Load(fromStream);
                // Load has already read the whole stream into the document, so it can be closed
                // here.
                fromStream.Close();
            }

            XmlElement driverRoot = driverDoc.DocumentElement;  //"PanelViewCommDrvrSet" Root Element
            XmlNodeList driverNodeList = driverRoot.ChildNodes; //"PanelViewCommDrvr" elements
            // Each child node is passed on unchanged, and CreateDriverPropertiesDesc casts it to
            // XmlElement, so the root's children are expected to be elements only.
            foreach (XmlNode node in driverNodeList)
            {
                CreateDriverPropertiesDesc(node);
            }

            // This runs only after every element has been sorted, so AllDrivers keeps the XML
            // order within each group, with all serial drivers ahead of the Ethernet ones.
            foreach (DriverPropDesc driver in DriversSerial)
            {
                _allDrivers.Add(driver);
            }

            foreach (DriverPropDesc driver in DriversEthernet)
            {
                _allDrivers.Add(driver);
            }

        }

        /// <summary>
        /// To create Drivers based on Serial or Ethernet connections only.
        /// </summary>
        /// <param name="node"></param>
        void CreateDriverPropertiesDesc(XmlNode node)
        {
            XmlElement element = (XmlElement)node;

            // Any attribute missing from the element leaves the matching property null.
            DriverPropDesc driverDesc = new DriverPropDesc();

            if (element.HasAttribute("connection"))
            {
                driverDesc.Connection = element.GetAttribute("connection");
            }

            if (element.HasAttribute("dll"))
            {
                driverDesc.Dll = element.GetAttribute("dll");
            }

            if (element.HasAttribute("key"))
            {
                driverDesc.Key = element.GetAttribute("key");
            }

            if (element.HasAttribute("text"))
            {
                driverDesc.Text = element.GetAttribute("text");
            }

            if (element.HasAttribute("value"))
            {
                driverDesc.Value = element.GetAttribute("value");
            }

            // A null part joins as empty text; for example connection="Serial" and text="Allen
            // Bradley Micro800" give "Serial | Allen Bradley Micro800", and a missing connection
            // gives " | Allen Bradley Micro800".
            driverDesc.Description = driverDesc.Connection + " | " + driverDesc.Text;

            // The key is used below with no null check, so each element that reaches the filters
            // must carry a key attribute.
            string key = driverDesc.Key;
            // A missing or empty connection counts as serial. Equals is case-sensitive, so
            // "serial" matches neither branch and that driver is dropped.
            if (string.IsNullOrEmpty(driverDesc.Connection) || driverDesc.Connection.Equals("Serial"))
            {
                //modbus" dll="pvcmodbus.dll" text="Modicon Modbus"
                //modbus_ascii" dll="pvcmodbus.dll" text="Modicon ModBus/ASCII"
                //modbus_unsolicited" dll="pvcmodbus.dll" text="ModBus/RTU Unsolicited"
                //df1full" dll="df1full.dll" text="Allen Bradley DF1 Full Duplex"
                //allenbradley_dh485" dll="pvcdf1half.dll" text="Allen Bradley DH485/DF1Half Duplex"
                //allenbradley_micro800_serial" dll="pvcdf1Micro800.dll" text="Allen Bradley Micro800" connection="Serial
                if (key.Contains("df1") || key.Contains("allenbradley_dh485") || key.Equals("modbus") || key.Contains("modbus_ascii") || key.Contains("modbus_unsolicited") || key.Contains("allenbradley_micro800_serial"))
                {
                    // Keys that match no test are not added to either list. "modbus" must match
                    // exactly, so "modbus_ethernet" fails it, while the other tests are substring
                    // checks.
                    DriversSerial.Add(driverDesc);
                }
            }
            else if (driverDesc.Connection.Equals("Ethernet"))
            {
                
                //allenbradley_micro800_ethernet
                //allenbradley_ethernet
                //controllogix_ethernet
                //modbus_ethernet
                if (key.Contains("allenbradley_ethernet") || key.Contains("controllogix_ethernet") || key.Contains("modbus_ethernet") || key.Contains("allenbradley_micro800_ethernet"))
                {
                    // The Ethernet list needs both connection "Ethernet" and a key containing one
                    // of the four names; any other key is dropped.
                    DriversEthernet.Add(driverDesc);
                }
            }
        }
    }
}
