/*
 * Holds one port-type entry as an index, a port type and a caption, all set only in the
 * constructor, and returns the caption as its text form.
 */
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    public class PortTypeElementViewModel : CCWViewModelBase
    {
        public PortTypeElementViewModel(ushort index, DiagnosePortType portType, string caption)
        {
            ItemIndex = index;
            PortType = portType;
            ItemCaption = caption;
        }

        public ushort ItemIndex { get; private set; }

        public DiagnosePortType PortType { get; private set; }

        public string ItemCaption { get; private set; }

        /// <summary>
        /// Returns the caption as given to the constructor, so a null caption yields null here.
        /// </summary>
        public override string ToString()
        {
            return ItemCaption;
        }
    }
}
