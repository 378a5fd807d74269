/*
 * Holds static host information parsed from an XML node: the primary port, a catalog entry,
 * per-port peripheral data and three presence flags. InitializeDsi walks the node's children and
 * dispatches each by name to a small parser that fills the properties. The peripheral table is
 * exposed read-only through PeripheralInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DSI.Cip;
using BRIROTO.StdDrive.DSI.HostInfo;

using ElnoVan;


namespace BRIROTO.StdDrive.DSI
{
    class DsiHostInfo : DsiModuleData, IDsiHostInfo
    {
        /// <summary>
        /// Parsed into the Guid that is passed to the base constructor.
        /// </summary>
        internal const String IDsiHostInfoGuid = "EBB762EF-35D4-41B2-B11F-92401AF34D83";
        public DsiHostInfo()
            : base(new Guid(DsiHostInfo.IDsiHostInfoGuid))
        {
            // The view is built once over m_periphInfo, which ParsePeripheral fills later; the
            // property is not reassigned afterwards.
            PeripheralInfo = new ReadOnlySortedList<byte, PeripheralData>(m_periphInfo);
        }

        /// <summary>
        /// Keyed and ordered by port number.
        /// </summary>
        private SortedList<byte, PeripheralData> m_periphInfo = new SortedList<byte,PeripheralData>();

        ////////////////////////////////////////////////////////////////////////////////
        //
        //Public
        //
        ////////////////////////////////////////////////////////////////////////////////
        #region Public

        #region Static02 Info

        public Boolean IsPf520_Single { get; private set; }

        public byte PrimaryPort { get; private set; }

        public Boolean IsOrderedPorts { get; private set; }

        public ReadOnlySortedList<byte, PeripheralData> PeripheralInfo { get; private set; }

        public CatalogData  CatalogData { get; private set; }

        public Boolean RequiredFirstPeriph { get; private set; }
        #endregion

        #endregion


        ////////////////////////////////////////////////////////////////////////////////
        //
        //Protected
        //
        ////////////////////////////////////////////////////////////////////////////////
        #region Protected

        #region DsiModuleData Overrides

        #region Read LoadObject

        protected override ResultInfo InitializeDsi(MelvizaModuleDataStore loadObject, XmlNode loadNode, ProgressTask progressTask, BRIROTO.DataModel.InitializeFrom canInitializeFrom, out BRIROTO.DataModel.InitializeFrom didInitializeFrom)
        {
            // Reported as Comm on every call, whatever canInitializeFrom allows.
            didInitializeFrom = DataModel.InitializeFrom.Comm;

            // The flag cases turn on by the element's presence alone, ignoring its content, and
            // are never set back to false here; element names not listed are ignored.
            foreach (XmlNode child in loadNode.ChildNodes)
            {
                switch (child.Name)
                {
                    case "PrimaryPort":
                        ParsePrimaryPort(child);
                        break;
                    case "Catalog":
                        ParseCatalog(child);
                        break;
                    case "IsPortsOrdered":
                        this.IsOrderedPorts = true;
                        break;
                    case "IsPf520":
                        this.IsPf520_Single = true;
                        break;
                    case "Peripheral":
                        ParsePeripheral(child);
                        break;
                    case "RequiredFirstPeriph":
                        this.RequiredFirstPeriph = true;
                        break;
                }
            }

            return ResultInfo.GetSuccessResult();
        }

        private void ParsePeripheral(XmlNode item)
        {
            List<UInt32> codesInt;
            // DriverCodes holds a decimal list. A missing attribute raises NullReferenceException,
            // because the attribute indexer returns null, and a list that does not parse throws.
            if (!Math2.TryParseDecList(item.Attributes["DriverCodes"].Value, out codesInt))
            {
                throw new Exception("Unable to parse driver codes from XML");
            }

            // Port must fit in a byte, so "300" fails with OverflowException, and LoadRatio must
            // parse as UInt32.
            PeripheralData pd = new PeripheralData(byte.Parse(item.Attributes["Port"].Value),
                                                    UInt32.Parse(item.Attributes["LoadRatio"].Value),
                                                    codesInt.Cast<DsiDriverCode>()
                                                   );

            // A second Peripheral with the same port makes SortedList.Add throw.
            m_periphInfo.Add(pd.Port, pd);
        }

        private void ParseCatalog(XmlNode item)
        {
            Boolean isMultidrive = false;
            var isMultiDriveAttr = item.Attributes["IsMultiDrive"];
            // IsMultiDrive is optional; only the text "True", in any letter case, sets the flag,
            // and anything else leaves it false.
            if (isMultiDriveAttr.IsNotNull() && String.Equals(isMultiDriveAttr.Value, "True", StringComparison.OrdinalIgnoreCase))
                isMultidrive = true;

            // The Name and Icon attributes are required here.
            this.CatalogData = new CatalogData(item.Attributes["Name"].Value, item.Attributes["Icon"].Value, isMultidrive);
        }

        private void ParsePrimaryPort(XmlNode item)
        {
            this.PrimaryPort = byte.Parse(item.Attributes["Port"].Value);
        }
        #endregion

        protected override DataModel.CacheableObject CloneWithoutData()
        {
            // The clone starts empty; none of the parsed host data is copied.
            DsiHostInfo cloneMe = new DsiHostInfo();
            return cloneMe;
        }

        #endregion

        #endregion
    }
}
