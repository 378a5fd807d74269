/*
 * Moves module store sections to and from UsbAppFileData: LoadModules returns them through an out
 * list, and SaveModules builds file data from such a list.
 */
using System.Collections.Generic;
using BRIROTO.DataModel.Storage;

namespace BRIROTO.StdDrive.DSI._520UsbApp
{
    public interface INodeStore52xUsbApp
    {
        void LoadModules(UsbAppFileData data,
                         out IList<MelvizaModuleStoreSection> modules);


        UsbAppFileData SaveModules(IList<MelvizaModuleStoreSection> modules);
    } // end interface INodeStore52xUsbApp

} // end namespace BRIROTO.StdDrive.DSI._520UsbApp
