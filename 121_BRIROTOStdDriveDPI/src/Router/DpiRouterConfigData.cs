/*
 * Serializable holders for a router's configuration: node address, mask and gateway as four-byte
 * groups, plus a BOOTP enable byte.
 */
using System;
using BRIROTO.Cip.Basic;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.Storage;
using ElnoVan;
using BRIROTO.GUI.Utilities.Editors;
using BRIROTO.GUI.Utilities.Controls;
using BRIROTO.GUI.Utilities;
using BRIROTO.GUI.Utilities.Browser.Configure;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Defaults;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.Parameters.Browser;
using BRIROTO.StdDrive.DPI.Parameters.Editors;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel.AddIns;
using BRIROTO.StdDrive.DPI.Storage;

namespace BRIROTO.StdDrive.DPI.Router
{
    [Serializable]
    internal class DpiRouterConfigData
    {
        public DpiNetworkNodeAddressDefinitionData NetworkNodeAddress;
        public DpiNetworkNodeAddressDefinitionData NetworkMask;
        public DpiNetworkNodeAddressDefinitionData GatewayAddress;
        /// <summary>
        /// Held as a raw byte rather than as the BootPSelection enum.
        /// </summary>
        public byte BOOTPEnable;
    }

    [Serializable]
    internal class DpiNetworkNodeAddressDefinitionData
    {
        /// <summary>
        /// DpiRouterDefinitionData.LoadAddress fills Address0 to Address3 in order from the first
        /// four entries of a parsed list.
        /// </summary>
        public byte Address0;
        public byte Address1;
        public byte Address2;
        public byte Address3;
    }
}
