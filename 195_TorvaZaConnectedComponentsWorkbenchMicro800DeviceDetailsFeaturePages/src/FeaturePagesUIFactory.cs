using System;
using System.Windows.Forms;
using SELDALOR.UI.Framework;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsFeaturePages
{
    /// <summary>
    /// Creates the feature page that the device editor shows for a node of the configuration tree: the page lists
    /// the properties of the node's presenter (the serial port's presenter for a serial port node); a node without a
    /// presenter gets an empty page.
    /// </summary>
    public class FeaturePagesUIFactory
    {
        /// <summary>
        /// For a page that asks the editor to show another node: its category and, for a module, its slot (the plain
        /// pages here ask for none).
        /// </summary>
        public static event Action<Guid, ushort?> evtInvokeSpecificView;

        /// <summary>Creates the page of the node that the tag names.</summary>
        public virtual UserControl CreateEditor(DeviceInfoTreeTag tag)
        {
            return new FeaturePage(GetPresenter(tag));
        }

        private static PresenterBase GetPresenter(DeviceInfoTreeTag tag)
        {
            if (tag.Category == SuperTDBConstants.CAT_Serial)
            {
                DeviceInfoTreeTagComms comms = tag as DeviceInfoTreeTagComms;
                return SerialPortPresenter.GetInstance(comms != null ? comms.Instance : PPICDConstants.COMMSChannelID_EMBD_SERIAL_1);
            }
            return null;
        }
    }
}
