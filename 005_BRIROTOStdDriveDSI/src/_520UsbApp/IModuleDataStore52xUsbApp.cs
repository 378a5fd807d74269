/*
 * Load reads a UsbAppFileModule into a Module; Save takes only the file module.
 */
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DSI._520UsbApp
{
    public interface IModuleDataStore52xUsbApp
    {
        void Load(UsbAppFileModule data, Module module);

        void Save(UsbAppFileModule data);
    }
}
