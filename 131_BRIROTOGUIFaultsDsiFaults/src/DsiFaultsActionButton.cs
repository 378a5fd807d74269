/*
 * Decides, whenever the button's module port changes, whether the fault button applies to that
 * port and how it is labelled. The setter checks three things: the port's module carries DSI fault
 * data, its node connection is online and connected, and the device's support bits do not flag
 * missing fault commands. Drive modules get the Faults text and icon, and other modules get
 * Events. CloneWithoutData yields a fresh button with no port assigned.
 */
using System.Resources;
using System.Windows.Forms;
using BRIROTO.ActionButton;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Faults.DsiFaults.Properties;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.StdDrive.DSI;
using ElnoVan;

namespace BRIROTO.GUI.Faults.DsiFaults
{
    public class DsiFaultsActionButton : FaultActionButton, ICatalogObject
    {
        #region Data
        internal const string IDsiFaultsActionButton = "C055DFC7-3F82-436F-8276-AA35B6FFC718";
        #endregion

        #region Properties

        public override ModulePort CurrentModulePort
        {
            get
            {
                return base.CurrentModulePort;
            }
            set
            {
                base.CurrentModulePort = value;



                // If the port's module is not a Module, Supported keeps whatever value it had
                // before.
                if (value.Module is Module)
                {
                    Module module = value.Module as Module;



                    if (module.Data_ContainsKey<IDsiFaults>())
                    {
                        IDsiFaults faults = module.Data_GetValue<IDsiFaults>();

                        // The control type, text, image and tooltip are only assigned here, so an
                        // offline module leaves them at their previous values.
                        if ((module.Node.Connection.IsOnline) && (module.Node.Connection.IsConnected))
                        {
                            Supported = true;

                            m_typeofUserControl = typeof(DsiFaults);

                            bool isDrive = ((IDsiNode)module.Node).IsDrive(module.ModuleID);

                            if (isDrive)
                            {
                                Text = Resources.Faults;
                                // SortText is read in a fixed culture (LCID 1033, en-US), so the
                                // sort key stays the same whatever the UI language is.
                                SortText = Resources.ResourceManager.GetString("Faults", System.Globalization.CultureInfo.GetCultureInfo(1033));
                                Image = Resources.Fault;
                                ToolTipText = Resources.FaultsQueueStr;
                            }
                            else
                            {
                                Text = Resources.Events;
                                SortText = Resources.ResourceManager.GetString("Events", System.Globalization.CultureInfo.GetCultureInfo(1033));
                                Image = Resources.Event;
                                ToolTipText = Resources.EventsQueueStr;
                            }
                        }
                        else
                            Supported = false;

                        IDsiDeviceInfo devInfo = module.Data_GetValue<IDsiDeviceInfo>();

                        // This check runs after the connection test, so a set DsiNoFaultCommands
                        // bit in the last read support bits turns Supported off even for an
                        // online, connected module.
                        bool noFaultsSupport = EnumHelper.IsBitSetUInt16(devInfo.SupportBits.LastRead.Value_Data, DsiSupportBits.DsiNoFaultCommands);

                        if (noFaultsSupport)
                            Supported = false;
                    }
                    else
                    {
                        Supported = false;
                    }
                }
            }
        }

        #endregion

        #region ICatalogObject Members

        /// <summary>
        /// The new button has no port yet, so its support flag and labels are only filled in once
        /// CurrentModulePort is assigned.
        /// </summary>
        public ICatalogObject CloneWithoutData()
        {
            return new DsiFaultsActionButton();
        }

        #endregion
    }
}
