/*
 * Decides whether the diagnostics action is offered for a module, re-evaluating each time
 * CurrentModulePort is assigned. It is offered only when the node's connection is connected and
 * online, and the module holds IDsiDiagnostics with at least one parameter. In that case the
 * button records DsiDiagnosticList as the control to open. The device's NotSupported support bit
 * can then still switch the button off.
 */
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DSI;
using ElnoVan;

namespace BRIROTO.GUI.DiagnosticList.DsiDiagnosticList
{
    public class DsiDiagnosticsActionButton : BRIROTO.ActionButton.DiagnosticListActionButton, ICatalogObject
    {
        internal const string IDsiDiagnosticsActionButton = "C0E96DB6-B58E-48A4-AA15-C8B8445CA695";

        public override BRIROTO.GUI.IBaseUserControl.ModulePort CurrentModulePort
        {
            get
            {
                return base.CurrentModulePort;
            }
            set
            {
                // The base port is set first. If the module is not a Module, Supported is left as
                // it was.
                base.CurrentModulePort = value;
                if (value.Module is Module)
                {                    
                    Module mod = value.Module as Module;
                    if (!mod.Owner.Node.Connection.IsConnected || !mod.Owner.Node.Connection.IsOnline)
                    {
                        this.Supported = false;
                    }
                    else if (mod.Data_ContainsKey<IDsiDiagnostics>())
                    {
                        IDsiDiagnostics manufactDataSettings = mod.Data_GetValue<IDsiDiagnostics>();
                        if (manufactDataSettings is IDsiDiagnostics)
                        {
                            if (manufactDataSettings.Parameters.Count > 0)
                            {
                                Supported = true;
                                m_typeofUserControl = typeof(DsiDiagnosticList);
                            }
                            else
                            {
                                Supported = false;
                            }
                        }
                        else
                        {
                            Supported = false;
                        }

                        IDsiDeviceInfo devInfo = mod.Data_GetValue<IDsiDeviceInfo>();
                        // The bit is tested on the last value read, so a device flagging
                        // NotSupported overrides a positive result, although the recorded control
                        // type stays set.
                        bool notSupported = EnumHelper.IsBitSetUInt16(devInfo.SupportBits.LastRead.Value_Data, DsiSupportBits.NotSupported);
                        if (notSupported)
                        {
                            this.Supported = false;
                        }
                    }
                    else
                    {
                        Supported = false;
                    }
                }
            }
        }
        #region ICatalogObject Members
        /// <summary>
        /// The clone is a fresh button with no module port assigned.
        /// </summary>
        public ICatalogObject CloneWithoutData()
        {
            return new DsiDiagnosticsActionButton();
        }
        #endregion
    }
}
