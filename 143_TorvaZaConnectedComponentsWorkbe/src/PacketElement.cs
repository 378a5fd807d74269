using System.Diagnostics.CodeAnalysis;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using DataAccessorInterface = TorvaZa.ConnectedComponentsWorkbench.DataAccessorInterface;
using SELDALOR.Logger;
using System;

using System.Xml.Linq;


namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// Packet element. Base class for elements that are converted to and from device packets.
    /// </summary>
    [Serializable]
    public class PacketElement : IPacketElement
    {
        /// <summary>
        /// Replaced by the constructor argument, so after construction this is whatever table the
        /// caller passed in, and it may be shared with the owning object.
        /// </summary>
        protected FixupTable fixup_ = new FixupTable();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fixup"></param>
        public PacketElement(FixupTable fixup)
        {
            this.fixup_ = fixup;
        }


        /// <summary>
        /// Convert the data in to Packet
        /// </summary>
        /// <param name="writer"></param>
        [SuppressMessage("Microsoft.Security", "CA2119:Seal methods that satisfy private interfaces", Justification = "Legacy code. Too many dependencies on this to fix.")]
        public virtual void ToPacket(OptimusWriter writer)
        {
            // Subclasses that are written to a packet must override this, because the base
            // implementation throws.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Convert the packet data to the element
        /// </summary>
        /// <param name="reader"></param>
        [SuppressMessage("Microsoft.Security", "CA2119:Seal methods that satisfy private interfaces", Justification = "Legacy code. Too many dependencies on this to fix.")]
        public virtual void FromPacket(OptimusReader reader)
        {
            // Subclasses that are read from a packet must override this, because the base
            // implementation throws.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Initialize the element obj based on XElement
        /// </summary>
        /// <param name="xel"></param>
        public virtual void Initialize(XElement xel)
        {
        }

        /// <summary>
        /// Word offset of this element in the packet. The base reports 0, and
        /// ExpansionIOConfigElement overrides it with its data element offset.
        /// </summary>
        public virtual ushort AddressOffset
        {
            get {return 0; }
        }
    }
}
