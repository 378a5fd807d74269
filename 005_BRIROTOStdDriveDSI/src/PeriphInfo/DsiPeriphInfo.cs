/*
 * Reads a peripheral's driver code and category from the "Info" child of its XML load node and
 * exposes them through IDsiPeriphInfo, so PortInfo can copy them when the init result succeeds.
 */
using System;
using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using System.Xml;
using BRIROTO.StdDrive.DSI.HostInfo;

namespace BRIROTO.StdDrive.DSI.PeriphInfo
{
    /// <summary>
    /// Standard module type
    /// </summary>
    class DsiPeriphInfo : DsiModuleData, IDsiPeriphInfo
    {
        #region Constants
        /// <summary>
        /// Passed to the base constructor as this data type's identifier.
        /// </summary>
        internal const string IDsiPeriphInfoGuid = "3C32DE19-F617-4264-8364-7D1D6E0C9846";
        #endregion // Constants

        #region Constructors
        /// <summary>
        /// Constructs a DsiObject
        /// </summary>
        public DsiPeriphInfo()
            : base(new Guid(DsiPeriphInfo.IDsiPeriphInfoGuid))
        {
        }
        #endregion // Constructors

        #region IDsiPeriphInfo Members
        public DsiDriverCode DriverCode { get; private set; }

        public string Category { get; private set; }

        #endregion // IDsiPeriphInfo Members

        #region DsiModuleData Members
        protected override ResultInfo InitializeDsi(MelvizaModuleDataStore loadObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
        {
            // Reported as FromInit whatever canInitializeFrom allows.
            didInitializeFrom = InitializeFrom.FromInit;

            foreach (XmlNode node in loadNode.ChildNodes)
            {
                // With several "Info" children the last one wins; with none, both properties keep
                // their defaults.
                if (node.Name == "Info")
                {
                    // uint.Parse throws on a non-numeric value, and a missing attribute makes the
                    // indexer return null before Value is read.
                    this.DriverCode = (DsiDriverCode)uint.Parse(node.Attributes["DriverCode"].Value);
                    this.Category = node.Attributes["Category"].Value;
                }
            }

            return ResultInfo.GetSuccessResult();
        }

        protected override CacheableObject CloneWithoutData()
        {
            // The clone starts with default DriverCode and Category until it is initialized again.
            return new DsiPeriphInfo();
        }
        #endregion // DsiModuleData Members
    }
}
