/*
 * Read-only list item that pairs an index and an Ethernet protocol type with a display caption.
 * The values are fixed at construction, and ToString returns the caption so controls that render
 * items through ToString show that text.
 */
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{   
    public class ProtocolElementViewModel : CCWViewModelBase
    {
        public ProtocolElementViewModel(ushort index, EthernetProtocolType ethernetProtocolType, string caption )
        {
            this.ItemIndex = index;
            this.EthernetProtocolType = ethernetProtocolType;
            this.ProtocolCaption = caption;
            
        }
        public ushort ItemIndex { get; private set; }
 
        public EthernetProtocolType EthernetProtocolType { get; private set; }

        public string ProtocolCaption { get; private set; }

        public override string ToString()
        {
           return ProtocolCaption;
        }

    }
}
