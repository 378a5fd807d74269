/*
 * Callback-only read and write of one parameter value, addressed by port number, virtual-port flag
 * and instance; the read also takes the parameter descriptor.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.BasicParameters
{
    public interface IDpiBasicParameterTranslator
    {
        void ReadValue(byte portNumber, bool virtualPort, ushort instance, object userToken, DpiParameterDescriptor descriptor, MessagePriority priority, Response<DpiParameterData> callback);
        void WriteValue(byte portNumber, bool virtualPort, ushort instance, DpiParameterData value, object userToken, MessagePriority priority, Response<DpiParameterData> callback);
    }
}
