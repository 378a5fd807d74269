/*
 * Groups two drive settings, speed reference and start source, each an IDsiPortSelect that names
 * this interface as its owner.
 */
using System;
using System.Runtime.InteropServices;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI.DriveInfo
{
    [Guid("B27480F9-B0E4-4FBC-99D2-1F48FD939E2E")]
    public interface IDsiDriveInfo : IDsiModuleData
    {

        IDsiPortSelect SpeedReference
        {
            get;
        }

        IDsiPortSelect StartSource
        {
            get;
        }
    } 
} 
