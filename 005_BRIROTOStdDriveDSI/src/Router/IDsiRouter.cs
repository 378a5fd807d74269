/*
 * Holds a router's network addressing: the configured and actual IPv4 address, subnet and gateway,
 * the BootP and DHCP choice, and a single-byte address with its bounds. Config data can be saved
 * and loaded. Unlike the other module interfaces here, it builds on IComparableModuleData rather
 * than IDsiModuleData.
 */
using System;
using System.Runtime.InteropServices;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.Storage;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace BRIROTO.StdDrive.DSI.Router
{
    [Guid("BE96FD39-B32B-4543-B526-53DB1174F974")]
    public interface IDsiRouter : IComparableModuleData
    {

        IPv4Address IPAddress
        {
            get;
            set;
        }

        IPv4Address ActualIPAddress
        {
            get;
            set;
        }

        IPv4Address SubnetAddress
        {
            get;
            set;
        }

        IPv4Address GatewayAddress
        {
            get;
            set;
        }

        bool BootP
        {
            get;
            set;
        }

        bool DHCPSupported
        {
            get;
        }

        DHCPSelection DHCP
        {
            get;
            set;
        }

        /// <summary>
        /// SingleByteAddress is settable while ActualByteAddress is read-only; MinimumAddress and
        /// MaximumAddress are bytes, so both bounds lie within 0 to 255.
        /// </summary>
        byte SingleByteAddress
        {
            get;
            set;
        }

        byte ActualByteAddress
        {
            get;
        }

        byte MinimumAddress
        {
            get;
        }

        byte MaximumAddress
        {
            get;
        }

        NetworkType Network
        {
            get;
        }

        void ForceUpdate();

        /// <summary>
        /// Seven events cover IP, subnet, gateway, single byte, actual byte, BootP and DHCP; no
        /// event is declared for ActualIPAddress.
        /// </summary>
        event PropertyChangedEventHandler OnIPChanged;
        event PropertyChangedEventHandler OnSubnetChanged;
        event PropertyChangedEventHandler OnGatewayChanged;
        event PropertyChangedEventHandler OnSingleByteChanged;
        event PropertyChangedEventHandler OnActualByteChanged;
        event PropertyChangedEventHandler OnBootPChanged;
        event PropertyChangedEventHandler OnDHCPChanged;

        MelvizaModuleDataStore SaveConfigData();

        void LoadConfigData(MelvizaModuleDataStore loadObject,
                            LoadConfigOptions options = LoadConfigOptions.None);


        /// <summary>
        /// Each validity check pairs with an error string below, for the IP address, actual IP
        /// address, subnet and gateway.
        /// </summary>
        bool IsIPAddressValid();

        bool IsActualIPAddressValid();

        bool IsSubnetValid();

        bool IsGatewayValid();

        string IPAddressError { get; }
        string ActualIPAddressError { get; }
        string SubnetError { get; }
        string GatewayError { get; }

        ReadOnlyCollection<ushort> AddressParameters
        {
            get;
        }

    } // end interface IDsiRouter
}
