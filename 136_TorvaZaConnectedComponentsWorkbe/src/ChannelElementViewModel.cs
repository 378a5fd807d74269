/*
 * Holds an index, a slot ID and a caption, set once by the constructor; the private setters let
 * outside code only read them.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    public class ChannelElementViewModel : CCWViewModelBase
    {
        public ChannelElementViewModel(ushort index, ushort slotId, string caption)
        {
            this.ItemIndex = index;
            this.SlotId = slotId;
            this.ItemCaption = caption;
        }

        public ushort ItemIndex
        {
            get;
            private set;
        }

        public ushort SlotId
        {
            get;
            private set;
        }

        public string ItemCaption
        {
            get;
            private set;
        }

        /// <summary>
        /// Controls that render an item through ToString show its caption.
        /// </summary>
        public override string ToString()
        {
            return this.ItemCaption;
        }
    }
}
