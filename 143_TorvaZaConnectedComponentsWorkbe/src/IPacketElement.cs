/*
 * Contract for types that write themselves to an OptimusWriter and read themselves back from an
 * OptimusReader.
 */
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    interface IPacketElement
    {
        void ToPacket(OptimusWriter writer);

        void FromPacket(OptimusReader reader);
    }
}
