/*
 * Describes a host's port layout: the IsPf520_Single flag, the primary port number, whether ports
 * are ordered and whether a first peripheral is required. It also gives peripheral data sorted by
 * a byte key, and catalog data.
 */
using System;
using System.Runtime.InteropServices;
using ElnoVan;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI.HostInfo
{
    [Guid("EBB762EF-35D4-41B2-B11F-92401AF34D83")]
    public interface IDsiHostInfo : IDsiModuleData
    {

        bool IsPf520_Single
        {
            get;
        }

        byte PrimaryPort
        {
            get;
        }

        bool IsOrderedPorts
        {
            get;
        }

        bool RequiredFirstPeriph
        {
            get;
        }

        ReadOnlySortedList<byte, PeripheralData> PeripheralInfo
        {
            get;
        }

        CatalogData CatalogData
        {
            get;
        }
    } 
} 
