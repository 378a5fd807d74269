/*
 * Decides whether a DPI node passes port verification, showing the conflict dialog only when the
 * node reports conflicts. A null node fails. A node without port-verification data, or whose
 * verification is unsupported or shows no conflicts, passes. Otherwise the user's answer in the
 * dialog decides.
 */
using System.Windows.Forms;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.InfoControls.DpiInfoControls;
using BRIROTO.GUI.PortVerification.DpiPortVerification.Properties;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.StdDrive.DPI.PeripheralPorts;
using BRIROTO.StdDrive.DPI.PortVerification;
using ElnoVan;

namespace BRIROTO.GUI.PortVerification.DpiPortVerification
{
    public static class DpiPortVerificationGui
    {
        public static bool PassesPortVerification(IDpiNode dpiNode)
        {
            return (PassesPortVerification(dpiNode, false));
        }

        /// <summary>
        /// When doRead is true the conflict bits are re-read synchronously first; otherwise the
        /// last value read is used.
        /// </summary>
        public static bool PassesPortVerification(IDpiNode dpiNode, bool doRead)
        {
            if (dpiNode == null)
            {
                return (false);
            }
            if (dpiNode.PrimaryModule.Data_ContainsKey<IDpiPortVerification>())
            {
                IDpiPortVerification portVerification = dpiNode.PrimaryModule.Data_GetValue<IDpiPortVerification>();
                if (portVerification.IsNotNull() && portVerification.IsSupported)
                {
                    if (doRead)
                    {
                        portVerification.DeviceConflictBits.SynchronousRead(MessagePriority.Normal);
                    }
                    if (portVerification.DeviceConflictBits.LastRead.Value_Data.Conflicts != PortBitFlags.None)
                    {
                        using (DpiPortVerificationForm dpiConflictForm = new DpiPortVerificationForm())
                        {
                            dpiConflictForm.DpiNode = dpiNode;

                            // The dialog returns OK only after a successful accept write. Cancel,
                            // Escape or a failed write return false.
                            if (dpiConflictForm.ShowDialog(Win32WindowWrapper.CurrentProcessWindow) == DialogResult.Cancel)
                            {
                                return (false);
                            }
                        }
                    }
                }
            }

            return (true);
        }
    }
}
