/*
 * An upload toolbar button for DSI devices. StartUploadWithResult runs a modal upload for the
 * selected module's port, using the summary upload when the host supports the improved list view
 * and the standard upload otherwise. It shows any error and returns the result, while StartUpload
 * calls it and drops the result. UpdateEnabled requires a module with DSI device info and disables
 * the button on multidrive hosts. On a connected node it allows the button only when no port's
 * device reports the no-transmit-address support bit.
 */
using System.ComponentModel;
using System.Windows.Forms;
using BRIROTO.ActionButton;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.BasicObjectsConnection;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DSI;
using ElnoVan;

namespace BRIROTO.GUI.Correlation.DsiScreens
{
    public class DsiUploadActionButton : UploadActionButton, ICatalogObject
    {
        internal new const string IDsiUploadActionButton = "2CBF607F-68E6-4F5A-9A8F-494F1C72ED2C";

        public override void StartUpload()
        {
            StartUploadWithResult();
        }

        public ResultInfo StartUploadWithResult()
        {
            if (CurrentModulePort.Node is IDsiNode)
            {
                ModalProcessModuleInfo pmInfo = new ModalProcessModuleInfo()
                {
                    ModulePort = ((IDsiNode)CurrentModulePort.Node).GetPort(CurrentModulePort.Module as Module),
                    Node = CurrentModulePort.Node,
                    NodeName = CurrentModulePort.Node.Description,
                    UserToken = null
                };


                ResultInfo ri;
                if (UDCHost.SupportBits.IsBitSetUInt32(UDCHostSupportBits.ImprovedUpload_ListView))
                {
                    ri = ModalProcess.SummaryUpload(pmInfo, Win32Window, UDCHost);
                }
                else
                {
                    ri = ModalProcess.StandardUpload(pmInfo, Win32Window, UDCHost);
                }
                TaskManager.ShowIfError(ri, Win32Window);
                return ri;
            }

            // A node that is not a DSI node uploads nothing and gets a canceled result, with no
            // error shown.
            return ResultInfo.GetCanceledResult();
        }

        protected override void UpdateEnabled()
        {
            IDsiNode node = CurrentModulePort.Node as IDsiNode;
            IDsiDeviceInfo di;
            Module mod = CurrentModulePort.Module as Module;
            if (mod.IsNotNull())
            {
                // Missing device info, or no module at all, keeps Supported true but disables the
                // button with a "not supported" tooltip.
                Supported = mod.Data_TryGetValue<IDsiDeviceInfo>(out di);
                if (!Supported)
                {
                    Supported = true;
                    Enabled = false;
                    ToolTipText = uploadTitle + " - " + notSupportedText;
                    return;
                }
            }
            else
            {
                Supported = true;
                Enabled = false;
                ToolTipText = uploadTitle + " - " + notSupportedText;
                return;
            }

            if (!Supported)
            {
                return;
            }

            // A multidrive host always disables upload. Otherwise, a node on the shared
            // unconnected instance enables it.
            if (CurrentModulePort.UdcHost.SupportBits.IsBitSetUInt32(UDCHostSupportBits.MultiDrive))
            {
                Enabled = false;
            }
            else
            {
                if (object.ReferenceEquals(CurrentModulePort.Node.Connection, Connection_Unconnected.Instance))
                {
                    Enabled = true;
                }
                else
                {
                    // For a connected DSI node, enabled is cleared, so the result is
                    // txAddressSupported. For example, with two ports where one device's last-read
                    // support bits include Func_NoTransmitAddress, the AND turns false and upload
                    // is disabled. A node that is not a DSI node leaves enabled true.
                    bool enabled = true;

                    bool txAddressSupported = true;
                    if (node.IsNotNull())
                    {
                        foreach (Module ps in node.Ports.Values)
                        {
                            if (ps.Data_TryGetValue<IDsiDeviceInfo>(out di))
                            {
                                // Only ports with device info count, and the last-read value is
                                // cast to 16 bits before the bit test.
                                txAddressSupported &= (!((ushort)di.SupportBits.LastRead.Value_Data).IsBitSetUInt16((ushort)DsiSupportBits.Func_NoTransmitAddress));
                            }
                        }
                        enabled = false;
                    }

                    Enabled = ((enabled) ? true : txAddressSupported);
                }
            }
        }

        public ICatalogObject CloneWithoutData()
        {
            return new DsiUploadActionButton();
        }
    }
}
