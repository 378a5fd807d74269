/*
 * Abstract host-IO module data that reads its setup from an XML node during InitializeDpi. It
 * resolves the speed-reference, logic-result and drive-status parameters through the owner's
 * parameter class. It reads the datalink and reference sizes and the port-to-reference table.
 * Building the datalink lists is left to subclasses through ParseDatalinks, and the results are
 * exposed as read-only collections. A device in boot mode skips all of this, leaving every
 * property unset.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using BRIROTO.DataModel;
using BRIROTO.DataModel.AddIns;
using BRIROTO.DataModel.Storage;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;
using BRIROTO.DeviceLogix;
using System.Collections.ObjectModel;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    internal abstract class DpiHostIoClass : DpiModuleData, IDpiHostIoClass
    {
        #region Module Framework
        /// <summary>
        /// Every host-IO subtype registers under the same fixed identifier, IDpiHostIoGuid.
        /// </summary>
        public DpiHostIoClass() : base(new Guid(IDpiHostIoGuid))
        {
        }
        #endregion
        
        #region User Control Related Methods
        /// <summary>
        /// The parameter class is fetched before the child loop because every Parse helper looks
        /// parameters up in it. Parse helpers throw on bad numbers or missing parameters instead of
        /// returning a failure result.
        /// </summary>
        protected override ResultInfo InitializeDpi(MelvizaModuleDataStore loadObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
        {
            // Boot mode returns success with InitializeFrom.None, so the datalink collections,
            // PortToReference and Parameters all stay null.
            if(DeviceInfo.SupportBits.LastRead.Value_Data.IsBitSetUInt64(DpiProductSupportOptions.DeviceInBootMode))    //Are we a device in boot mode?
            {   //We can't do anything with the data or comm class until we fully connect.
                didInitializeFrom = InitializeFrom.None;
                return ResultInfo.GetSuccessResult();
            }

            Parameters = Owner.Data_GetValue<IDpiParameterClass>();

            // Pre-made empty lists keep the collections non-null when no Datalinks element exists;
            // IsTorrozaDatalinksSupported then stays false.
            IList<IDpiTorrozaDatalinkValue> toDrive = new List<IDpiTorrozaDatalinkValue>();
            IList<IDpiTorrozaDatalinkValue> toNetwork = new List<IDpiTorrozaDatalinkValue>();
            // Defaults used when the DatalinkSize or ReferenceFeedbackSize element is absent.
            TorrozaDatalinkSize = DpiTorrozaIoSize._16_Bit;
            TorrozaReferenceFeedbackSize = DpiTorrozaIoSize._16_Bit;

            foreach(XmlNode child in loadNode.ChildNodes)
            {
                switch(child.Name)
                {
                    case "SpeedReference":
                        ParseSpeedRefXml(child);
                        break;

                    case "Datalinks":
                        // A second Datalinks element would replace the lists from the first.
                        ParseDatalinks(child, out toDrive, out toNetwork);
                        IsTorrozaDatalinksSupported = true;
                        break;

                    case "DatalinkSize":
                        // Enum.Parse accepts a member name or number. Any other text throws
                        // ArgumentException and aborts initialization.
                        TorrozaDatalinkSize = (DpiTorrozaIoSize)Enum.Parse(typeof(DpiTorrozaIoSize), child.InnerText);
                        break;

                    case "ReferenceFeedbackSize":
                        TorrozaReferenceFeedbackSize = (DpiTorrozaIoSize)Enum.Parse(typeof(DpiTorrozaIoSize), child.InnerText);
                        break;

                    case "LogicResult":
                        ParseLogicResult(child);
                        break;

                    case "DriveStatus":
                        ParseDriveStatus(child);
                        break;
                }
            }

            ToDriveTorrozaDatalinks = new System.Collections.ObjectModel.ReadOnlyCollection<IDpiTorrozaDatalinkValue>(toDrive);
            ToNetworkTorrozaDatalinks = new ReadOnlyCollection<IDpiTorrozaDatalinkValue>(toNetwork);

            // Guarantees a non-null, empty table when no SpeedReference element was present.
            if(PortToReference.IsNull())
            {
                PortToReference = new ReadOnlySortedList<byte,int>(new SortedList<byte,int>());
            }

            didInitializeFrom = InitializeFrom.XmlVersionCheck;
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// ushort.Parse throws on non-numeric text, a missing parameter throws with its number, and
        /// the cast throws if the parameter is not a bit parameter.
        /// </summary>
        private void ParseLogicResult(XmlNode node)
        {
            ushort parNum = ushort.Parse(node.InnerText);
            IDpiParameterInstance par;
            if (Parameters.Parameters.TryGetValue(parNum, out par) == false)
            {
                throw new Exception("Parameter for logic result doesn't exist! - " + parNum.ToString());
            }
            DriveLogicResult = (IDpiParameterInstanceBit)par;
        }

        /// <summary>
        /// Same rules as ParseLogicResult, applied to the drive status parameter.
        /// </summary>
        private void ParseDriveStatus(XmlNode node)
        {
            ushort parNum = ushort.Parse(node.InnerText);
            IDpiParameterInstance par;
            if (Parameters.Parameters.TryGetValue(parNum, out par) == false)
            {
                throw new Exception("Parameter for DriveStatus doesn't exist! - " + parNum.ToString());
            }
            DriveStatus = (IDpiParameterInstanceBit)par;
        }

        /// <summary>
        /// The Parameter attribute picks the reference parameter. Each child adds one Port→Value
        /// pair, so children Port="1" Value="3" and Port="2" Value="7" give {1:3, 2:7}. A repeated
        /// port makes SortedList.Add throw ArgumentException.
        /// </summary>
        private void ParseSpeedRefXml(XmlNode node)
        {
            ushort parNum = ushort.Parse(node.Attributes["Parameter"].Value);
            IDpiParameterInstance par;
            if(Parameters.Parameters.TryGetValue(parNum, out par) == false)
            {
                throw new Exception("Parameter for speed reference doesn't exist! - " + parNum.ToString());
            }

            SpeedReference = par;

            SortedList<byte, int> tempRef = new SortedList<byte, int>();
            foreach(XmlNode refNode in node.ChildNodes)
            {
                byte port = byte.Parse(refNode.Attributes["Port"].Value);
                int value = int.Parse(refNode.Attributes["Value"].Value);
                tempRef.Add(port, value);
            }
            PortToReference = new ReadOnlySortedList<byte, int>(tempRef);
        }

        /// <summary>
        /// Implementations must assign both lists. They become ToDriveTorrozaDatalinks and
        /// ToNetworkTorrozaDatalinks, which the comm-IO tag builders index by position.
        /// </summary>
        protected abstract void ParseDatalinks(XmlNode node, out IList<IDpiTorrozaDatalinkValue> toDrive, out IList<IDpiTorrozaDatalinkValue> toNetwork);
        #endregion

        #region Properties
        public IDpiParameterInstance SpeedReference
        {
            get;
            private set;
        }

        /// <summary>
        /// Sorted by port number; always non-null after a non-boot-mode initialization.
        /// </summary>
        public ReadOnlySortedList<byte, int> PortToReference
        {
            get;
            private set;
        }

        /// <summary>
        /// True once a Datalinks element has been parsed, whatever the subtype put into the lists.
        /// </summary>
        public bool IsTorrozaDatalinksSupported
        {
            get;
            private set;
        }

        public DpiTorrozaIoSize TorrozaReferenceFeedbackSize
        {
            get;
            private set;
        }

        public DpiTorrozaIoSize TorrozaDatalinkSize
        {
            get;
            private set;
        }

        public IDpiParameterInstanceBit DriveLogicResult
        {
            get;
            private set;
        }

        public IDpiParameterInstanceBit DriveStatus
        {
            get;
            private set;
        }

        public ReadOnlyCollection<IDpiTorrozaDatalinkValue> ToDriveTorrozaDatalinks
        {
            get;
            private set;
        }

        public ReadOnlyCollection<IDpiTorrozaDatalinkValue> ToNetworkTorrozaDatalinks
        {
            get;
            private set;
        }

        public IDpiParameterClass Parameters
        {
            get;
            private set;
        }

        public abstract DpiHostType HostType
        {
            get;
        }
        #endregion

        #region Private vars
        internal const string IDpiHostIoGuid = "804D0F68-D57D-4E45-B95B-F0571B6D79F2";
        #endregion
    }
}
