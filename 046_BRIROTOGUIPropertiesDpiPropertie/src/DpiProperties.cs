/*
 * Shows the properties of one DPI device port as a tabbed user control with a row of action
 * buttons above the tabs. Assigning CurrentModulePort drives everything: it stores the port, hooks
 * the node's PortsChanged event, and runs the Setup methods, which add or remove tabs and their
 * child controls depending on which data objects the port's default module carries. The button
 * handlers then work from the stored m_dpiPort, m_nvsWrite and m_configControl, and background
 * callbacks are sent back through m_mainInvoker. Printing is a PrintStage state machine spread
 * over several PrintPage calls, sharing m_printStage, m_printText and m_printPage between pages.
 * Pending edits from the setup and communications child controls are collected and resolved before
 * printing or closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Package;
using BRIROTO.GUI.Correlation;
using BRIROTO.GUI.Correlation.SelectDevice;
using BRIROTO.GUI.DeviceDetails.DpiDeviceDetails;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.InfoControls.DpiInfoControls;
using BRIROTO.GUI.Properties.DpiProperties.CommEditControls;
using BRIROTO.GUI.Properties.DpiProperties.ImportExport;
using BRIROTO.GUI.Properties.DpiProperties.Properties;
using BRIROTO.GUI.Time.DpiTime;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.Faults;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.Router;
using BRIROTO.StdDrive.DPI.Time;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.DataModel.UseComm;
using EthernetIPEditControl = BRIROTO.GUI.Properties.DpiProperties.CommEditControls.EthernetIPEditControl;
using SingleByteAddressEditControl = BRIROTO.GUI.Properties.DpiProperties.CommEditControls.SingleByteAddressEditControl;
using ElnoVan;
using Task = BRIROTO.GUI.Utilities.Task;

namespace BRIROTO.GUI.Properties.DpiProperties
{
    public partial class DpiProperties : UserControl, BRIROTO.GUI.IBaseUserControl.IBaseUserControl
    {
        /// <summary>
        /// Communications edit control currently shown on the communications tab, either the
        /// Ethernet or the single-byte address control, assigned only by
        /// SetupCommunicationsTabPage. It stays null until such a control has been created, and
        /// CheckPendingChanges and ClearPendingChanges test for that.
        /// </summary>
        private ICommConfig m_commConfigControl;
        public IUDCHost UDCHost { get; set; }
        public virtual string DisplayCaption { get; set; }
        /// <summary>
        /// Filled from resources each time CurrentModulePort is assigned, and used as the first
        /// part of the printed page title.
        /// </summary>
        public string DisplayTitle { get; private set; }

        /// <summary>
        /// Help key used before any tab is selected; the keys below are swapped in by
        /// TabControlDeviceProperties_Selected, one per tab except the DB info tab.
        /// </summary>
        private string _propertiesHelp = "DeviceProperties";

        private string _setupHelp = "PropertiesSetup";
        private string _detailsHelp = "PropertiesDetails";
        private string _communicationsHelp = "PropertiesCommunications";
        private string _copycatHelp = "PropertiesHIMCopyCat";
        private string _timeHelp = "PropertiesTime";
        private string _importExportHelp = "PropertiesImportExport";

        /// <summary>
        /// Cached right edge, in pixels, of the last tab header, used by FixButtonOverlap. Every
        /// tab add or remove sets it to null so that the next FixButtonOverlap call measures the
        /// tabs again instead of using a stale width.
        /// </summary>
        private int? m_tabRightMost;

        /// <summary>
        /// Print progress kept between PrintPage calls. The field starts at the enum's first
        /// member, Start, so the first job begins at the title; a finished job leaves it at End,
        /// which the next job resets.
        /// </summary>
        private DpiProperties.PrintStage m_printStage;
        /// <summary>
        /// Text still waiting to be drawn for the current print stage; a stage that runs out of
        /// page space keeps its remainder here for the next page.
        /// </summary>
        private string m_printText;
        private int m_printPage;

        /// <summary>
        /// InitializeComponent must run first because every later line touches controls it creates.
        /// </summary>
        public DpiProperties()
        {
            InitializeComponent();

            // Captures the invoker of the constructing thread; all later marshalling of event
            // handlers and callbacks goes through this one instance.
            m_mainInvoker = ThreadInvoker.Current;
            // Setting the property goes through the private setter, which only raises
            // OnHelpContextChanged when the value differs from the field's empty-string start
            // value.
            HelpContext = _propertiesHelp;

            // These calls replace the tooltips the designer loaded from the resx with strings from
            // the project resources.
            toolTip.SetToolTip(CreateDatabaseButton, Properties.Resources.Tooltip_CreateDatabase);
            toolTip.SetToolTip(ResetToDefaultsButton, Properties.Resources.Tooltip_SetDefaults);
            toolTip.SetToolTip(NVSButton, Properties.Resources.Tooltip_NVSOperations);

            // GetPreferredSize returns this stored size, so it is captured here at the designed
            // size and again at the end of the CurrentModulePort setter.
            m_preferredSize = Size;

            // Subscribed once for the control's lifetime, unlike the per-port events hooked in the
            // CurrentModulePort setter.
            image_PortLocked1.WriteMaskChanged += new EventHandler<EventArgs>(image_PortLocked1_WriteMaskChanged);

            // Together with the Start default of m_printStage this prepares the very first print
            // job; later jobs are reset inside PrintDocument2_PrintPage.
            m_printText = string.Empty;
            m_printPage = 1;
        }

        /// <summary>
        /// Does not touch the buttons directly; it queues UpdateEnableStates on the invoker
        /// captured at construction, so button states are changed through that invoker whatever
        /// thread raised the event.
        /// </summary>
        private void image_PortLocked1_WriteMaskChanged(object sender, EventArgs e)
        {
            m_mainInvoker.BeginThreadInvoke(new Action(UpdateEnableStates));
        }

        /// <summary>
        /// Assigning this property is what builds the control's content; the getter just returns
        /// the stored port.
        /// </summary>
        public virtual BRIROTO.GUI.IBaseUserControl.ModulePort CurrentModulePort
        {
            get
            {
                return m_currentModulePort;
            }
            set
            {
                DisplayTitle = Properties.Resources.DisplayTitle;
                // The previous port is kept so its node's PortsChanged subscription can be removed
                // below after the fields point at the new port.
                DpiPort oldDpiPort = m_dpiPort;
                m_currentModulePort = value;
                // The module is expected to be a DpiPort; m_dpiPort.Node is read further down and
                // in UpdateEnableStates without a null check on m_dpiPort.
                m_dpiPort = value.Module as DpiPort;

                GUIDeviceDetails.CurrentModulePort = value;

                // Runs before the tab setup so the button states reflect the new port's connection
                // and write permission; SetupNvsButton later recomputes the NVS button's enabled
                // state.
                UpdateEnableStates();

                // Unhooks the handler instance stored for the old node, so that assigning several
                // ports in turn leaves only the latest node raising DPIPortsChanged on this
                // control.
                if (m_portsChangedEventForCurrentDeviceRootNode != null && oldDpiPort != null && oldDpiPort.Node != null)
                {
                    oldDpiPort.Node.PortsChanged -= m_portsChangedEventForCurrentDeviceRootNode;
                    m_portsChangedEventForCurrentDeviceRootNode = null;
                }

                if (m_dpiPort.Node != null)
                {
                    // The delegate is kept in a field because removal needs the same handler that
                    // was added.
                    m_portsChangedEventForCurrentDeviceRootNode = new EventHandler<DpiPortsChanged>(DPIPortsChanged);
                    m_dpiPort.Node.PortsChanged += m_portsChangedEventForCurrentDeviceRootNode;
                    Module module = m_dpiPort.DefaultModule;

                    if (module != null)
                    {
                        IDpiParameterClass dpiParameters;
                        // NVS write command comes from the module's parameter data; when the
                        // module has none it is cleared, and ResetToDefaultsButton_Click then
                        // skips the write.
                        if (module.Data_TryGetValue<IDpiParameterClass>(out dpiParameters))
                        {
                            m_nvsWrite = dpiParameters.NvsCommandWrite;
                        }
                        else
                        {
                            m_nvsWrite = null;
                        }

                        // Each Setup method adds or removes its own tab from the module's data.
                        // SetupBootMode and the import/export check below run afterwards and can
                        // remove tabs that these calls just added.
                        SetupNvsButton(module);
                        SetupTimeTabPage(module);
                        SetupCommunicationsTabPage(module);
                        SetupDeviceConfigurationTabPage(module);
                        SetupCopyCatTabPage(module);
                        // The DB info tab is kept only when this application setting equals the
                        // exact string "true"; a missing key yields null and removes the tab, as
                        // does "True" since the comparison is case-sensitive.
                        string doit = System.Configuration.ConfigurationManager.AppSettings["EnableDriveDbInfoTab"];
                        if (doit == "true")
                        {
                            SetupDbInfoTabPage(m_dpiPort);
                        }
                        else
                        {
                            TabControlDeviceProperties.TabPages.Remove(TabPageDbInfo);
                        }
                    }
                }

                // Stores the current size as the preferred size after the tab contents have been
                // rebuilt.
                m_preferredSize = Size;

                // Removing before adding keeps exactly one PrintPage subscription even though this
                // setter can run many times; removing a handler that is not subscribed does
                // nothing.
                printDocument2.PrintPage -= new System.Drawing.Printing.PrintPageEventHandler(this.PrintDocument2_PrintPage);
                printDocument2.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.PrintDocument2_PrintPage);
                printDialog1.Document = printDocument2;

                // Needs m_dpiPort.DefaultModule, which it reads without a null check.
                SetupBootMode();

                // Initialize reports through its return value whether the import/export page
                // applies to this port and host; when it does not, the tab is dropped.
                if (!importExportCtrl.Initialize(m_dpiPort, m_currentModulePort.UdcHost))
                {
                    TabControlDeviceProperties.TabPages.Remove(TabPageImportExport);
                    m_tabRightMost = null;
                }

                // Lets the port-lock indicator follow the new device's node, which in turn drives
                // WriteMaskChanged.
                image_PortLocked1.DeviceRootNode = m_currentModulePort.Node;

                // Measures the current tab headers and sets the top padding so the tabs do not run
                // under the button panel.
                FixButtonOverlap();

                // Cleared again after the adjustment so the next OnResize or OnLoad measures the
                // tab headers afresh rather than trusting the width taken before the control was
                // laid out.
                m_tabRightMost = null;
            }
        }

        private string m_helpContext = string.Empty;
        /// <summary>
        /// Help key for the part of the control the user is looking at; hosts learn of changes
        /// through OnHelpContextChanged.
        /// </summary>
        public string HelpContext
        {
            get
            {
                return m_helpContext;
            }
            private set
            {
                // Assigning the current value again does nothing, so the event fires only on a
                // real change, for example when switching from the Setup tab to the Details tab.
                if (m_helpContext.IsNotNull() && m_helpContext.Equals(value))
                {
                    return;
                }
                m_helpContext = value;
                // Copied to a local so that a handler removed between the null check and the call
                // cannot cause a null invocation.
                EventHandler helpChange = OnHelpContextChanged;
                if (helpChange.IsNotNull())
                {
                    helpChange(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Raised by the HelpContext setter with empty EventArgs; subscribers read HelpContext for
        /// the new key.
        /// </summary>
        public event EventHandler OnHelpContextChanged;

        //*************************************************************
        // Improved multi-threaded way of handling Port changed event...
        //*************************************************************
        private void DPIPortsChanged(object sender, DpiPortsChanged e)
        {
            // Sender and arguments are forwarded unchanged to DPIPortsChangedMainGUIThread through
            // the invoker captured at construction, so the work runs through that invoker rather
            // than on the thread that raised the node event.
            m_mainInvoker.BeginThreadInvoke(new Action<object, DpiPortsChanged>(DPIPortsChangedMainGUIThread), sender, e);
        }

        private void DPIPortsChangedMainGUIThread(object sender, DpiPortsChanged e)
        {
        }


        /// <summary>
        /// Method to setup the tabs for the boot mode on capable GSE products
        /// </summary>
        private void SetupBootMode()
        {
            //get the device info
            IDpiDeviceInfoClass dpiDeviceInfo;
            // Without device info the tabs and the button panel are left exactly as the Setup
            // methods arranged them.
            if (!m_dpiPort.DefaultModule.Data_TryGetValue<IDpiDeviceInfoClass>(out dpiDeviceInfo))
            {
                return;
            }

            // Uses the last value read from the device's support bits, whereas SetupNvsButton
            // checks the constant options of its support bits.
            bool bootMode = dpiDeviceInfo.SupportBits.LastRead.Value_Data.IsBitSetUInt64(DpiProductSupportOptions.SafeBootSupported);

            // In boot mode the whole button row is hidden, so none of the create database, set
            // defaults, NVS or print actions are offered.
            ButtonPanel.Visible = !bootMode;
            if (bootMode)
            {
                // Only these four tabs are dropped; Details, CopyCat and DB info stay if earlier
                // setup left them in place.
                TabControlDeviceProperties.TabPages.Remove(TabPageSetup);
                TabControlDeviceProperties.TabPages.Remove(TabPageCommunications);
                TabControlDeviceProperties.TabPages.Remove(TabPageTime);
                TabControlDeviceProperties.TabPages.Remove(TabPageImportExport);
                m_tabRightMost = null;
            }
        }

        /// <summary>
        /// Sets up (and initialize) the CopyCat tab of the dialog
        /// </summary>
        /// <param name="module"></param>
        private void SetupCopyCatTabPage(Module module)
        {
            IDpiConfigClass config;

            // Short-circuit order matters: config is only read after TryGetValue succeeded. The
            // tab goes away when there is no config data, the config reports no copy cats, or it
            // is unsupported. This method never adds the tab back, so once removed it stays gone
            // for this control.
            if(!module.Data_TryGetValue<IDpiConfigClass>(out config) || config.NoCopyCats || !config.IsSupported)
            {
                TabControlDeviceProperties.TabPages.Remove(TabPageCopyCat);
                m_tabRightMost = null;
            }
            else
            {
                // The control is null after RemoveMe has fired, and then nothing is initialized.
                if (himCopyCatControl1.IsNotNull())
                {
                    himCopyCatControl1.Initialize(module);
                    // Removing before adding keeps one RemoveMe subscription however many times a
                    // port is assigned.
                    himCopyCatControl1.RemoveMe -= new EventHandler<EventArgs>(himCopyCatControl1_RemoveMe);
                    himCopyCatControl1.RemoveMe += new EventHandler<EventArgs>(himCopyCatControl1_RemoveMe); // hook in to the remove me event
                }
            }
        }

        private void himCopyCatControl1_RemoveMe(object sender, EventArgs e) // removes the copy cat control
        {
            // Unhooks first so a repeated RemoveMe from the same control cannot run this handler
            // again.
            himCopyCatControl1.RemoveMe -= new EventHandler<EventArgs>(himCopyCatControl1_RemoveMe); // unhook evet
            TabControlDeviceProperties.TabPages.Remove(TabPageCopyCat); // remove the tab
            m_tabRightMost = null;
            // Nulling the field is what makes SetupCopyCatTabPage skip initialization for later
            // ports.
            himCopyCatControl1 = null;
        }

        private void SetupDeviceConfigurationTabPage(Module module)
        {
            //show the configuration control if dpi device...
            IDpiDeviceInfoClass dpiDeviceInfo;
            // When the module has no device info the setup tab and m_configControl are left as
            // they were from any earlier port.
            if (module.Data_TryGetValue<IDpiDeviceInfoClass>(out dpiDeviceInfo) && !ReferenceEquals(dpiDeviceInfo, null))
            {
                // Special case for DPI drives (PowerFlex drives)
                bool ratingSelectionSupported = dpiDeviceInfo.ExtendedSupportBits.ConstantOptions.IsBitSetUInt64(DpiProductExtendedSupportOptions.DpiRatingSupported);

                // test to see if the control is already instantiated...
                if (TabPageSetup.Controls.Count > 0 && (TabPageSetup.Controls[0] is DpiRatingSelectionPanel) == ratingSelectionSupported)
                {
                    // reset the control's CurrentModulePort, using the current device, and reinitialize...
                    ((IDpiConfigurationControl)TabPageSetup.Controls[0]).CurrentModulePort = m_currentModulePort;
                }
                else
                {
                    // Any panel of the wrong kind is discarded before the matching one is created.
                    TabPageSetup.Controls.Clear();

                    //instantiate the control... 
                    if (ratingSelectionSupported)
                    {
                        // Rating-capable drives get the rating selection panel; both panel types
                        // implement IDpiConfigurationControl, which the rest of the class uses
                        // through m_configControl.
                        m_configControl = new DpiRatingSelectionPanel();
                        m_configControl.CurrentModulePort = m_currentModulePort;
                        (m_configControl as DpiRatingSelectionPanel).Dock = DockStyle.Fill;
                        TabPageSetup.Controls.Add(m_configControl as DpiRatingSelectionPanel);
                        m_tabRightMost = null;
                        // The setup tab may have been removed by an earlier boot-mode port, so it
                        // is put back when missing.
                        if (!TabControlDeviceProperties.Contains(TabPageSetup))
                        {
                            TabControlDeviceProperties.TabPages.Add(TabPageSetup);
                            m_tabRightMost = null;
                        }
                    }
                    else
                    {
                        m_configControl = new DpiConfigSelectionPanel();
                        m_configControl.CurrentModulePort = m_currentModulePort;
                        (m_configControl as DpiConfigSelectionPanel).Dock = DockStyle.Fill;
                        TabPageSetup.Controls.Add(m_configControl as DpiConfigSelectionPanel);
                        m_tabRightMost = null;
                        if (!TabControlDeviceProperties.Contains(TabPageSetup))
                        {
                            TabControlDeviceProperties.TabPages.Add(TabPageSetup);
                            m_tabRightMost = null;
                        }
                    }
                }

                // Host options are applied on both the reuse and the create path.
                m_configControl.SetHostOptions(CurrentModulePort.UdcHost);
            }
        }

        private void SetupCommunicationsTabPage(Module module)
        {
            // Starts as true and is cleared when there is no existing control or when the existing
            // control's type does not fit the router's network.
            bool hasGoodCommControl = true;

            IDpiRouter router;
            // The return value is ignored; router.IsNotNull() below decides whether router data
            // exists.
            module.Data_TryGetValue<IDpiRouter>(out router);

            if (TabPageCommunications.Controls.Count == 0)
            {
                hasGoodCommControl = false;
            }

            if(router.IsNotNull() && TabPageCommunications.Controls.Count > 0)
            {
                // Example: an Ethernet control is present but the new router reports DeviceNet, so
                // the control is rebuilt as a single-byte address control. With no router data an
                // existing control is kept and only given the new port.
                if ((TabPageCommunications.Controls[0] as EthernetIPEditControl) != null && router.Network != NetworkType.Ethernet_IP)
                {
                    hasGoodCommControl = false;
                }
                else if ((TabPageCommunications.Controls[0] as SingleByteAddressEditControl) != null && router.Network != NetworkType.DeviceNet && router.Network != NetworkType.ControlNET)
                {
                    hasGoodCommControl = false;
                }
            }

            if (hasGoodCommControl)
            {
                m_commConfigControl.CurrentModulePort = m_currentModulePort;
            }
            else
            {
                // EthernetEdit and SBAddress are cleared with the old control so printing only
                // includes text from the control actually shown.
                TabPageCommunications.Controls.Clear();
                EthernetEdit = null;
                SBAddress = null;

                if (router.IsNotNull())
                {
                    // Networks other than these three leave the tab empty, and the check at the
                    // end then removes it.
                    switch (router.Network)
                    {
                        case NetworkType.Ethernet_IP:
                            // Load Ethernet IP communication edit control
                            EthernetIPEditControl ethernetEdit = new EthernetIPEditControl();
                            ethernetEdit.CurrentModulePort = m_currentModulePort;
                            ethernetEdit.Dock = DockStyle.Fill;
                            ethernetEdit.AutoScroll = false;
                            EthernetEdit = ethernetEdit;
                            m_commConfigControl = ethernetEdit;
                            TabPageCommunications.Controls.Add(ethernetEdit);
                            break;

                        case NetworkType.DeviceNet:
                        case NetworkType.ControlNET:
                            // Load DeviceNET or ControlNET communication edit control
                            SingleByteAddressEditControl singleByte = new SingleByteAddressEditControl();
                            singleByte.CurrentModulePort = m_currentModulePort;
                            singleByte.Dock = DockStyle.Fill;
                            singleByte.AutoScroll = false;
                            SBAddress = singleByte;
                            m_commConfigControl = singleByte;
                            TabPageCommunications.Controls.Add(singleByte);
                            break;
                    }
                }
            }

            // The tab's presence follows whether a control ended up on it: an empty page is
            // removed, a filled one is added back if an earlier port removed it.
            if (TabPageCommunications.Controls.Count == 0)
            {
                TabControlDeviceProperties.TabPages.Remove(TabPageCommunications);
                m_tabRightMost = null;
            }
            else if (!TabControlDeviceProperties.Contains(TabPageCommunications))
            {
                TabControlDeviceProperties.TabPages.Add(TabPageCommunications);
                m_tabRightMost = null;
            }
        }

        private void SetupTimeTabPage(Module module)
        {
            // Cleared on every call so a timer control from a previous port never survives.
            TabPageTime.Controls.Clear();
            // Time controls are only built while the device is connected and online; offline or
            // disconnected ports lose the tab.
            if (module.Node.Connection.IsConnected && module.Node.Connection.IsOnline)
            {
                if (module.Data_ContainsKey<IDpiTime>())
                {
                    // m_time keeps the module's time data for this control.
                    m_time = module.Data_GetValue<IDpiTime>();
                    if (m_time.PredefinedTimer.IsNotNull())
                    {
                        // Only System timers and real-time clocks get a control; any other timer
                        // type leaves the page empty.
                        if (m_time.PredefinedTimer.TimerType == DpiTimerType.System)
                        {
                            DpiSystemTime gui_timeSync = new DpiSystemTime();
                            gui_timeSync.CurrentModulePort = CurrentModulePort;
                            gui_timeSync.Dock = DockStyle.Fill;

                            TabPageTime.Controls.Add(gui_timeSync);

                            if (!TabControlDeviceProperties.Contains(TabPageTime))
                            {
                                TabControlDeviceProperties.TabPages.Add(TabPageTime);
                                m_tabRightMost = null;
                            }
                        }
                        else if (m_time.PredefinedTimer.TimerType == DpiTimerType.RealTimeClock)
                        {
                            DpiRealTimeClock gui_dateTime = new DpiRealTimeClock();
                            gui_dateTime.CurrentModulePort = CurrentModulePort;
                            gui_dateTime.Dock = DockStyle.Fill;

                            TabPageTime.Controls.Add(gui_dateTime);

                            if (!TabControlDeviceProperties.Contains(TabPageTime))
                            {
                                TabControlDeviceProperties.TabPages.Add(TabPageTime);
                                m_tabRightMost = null;
                            }
                        }
                    }
                }
                else
                {
                    TabControlDeviceProperties.TabPages.Remove(TabPageTime);
                    m_tabRightMost = null;
                }
            }
            else
            {
                TabControlDeviceProperties.TabPages.Remove(TabPageTime);
                m_tabRightMost = null;
            }

            // If the device does not have a valid timer or real time clock, the tab may have
            // been added above, must be removed again...
            if (TabPageTime.Controls.Count == 0)
            {
                TabControlDeviceProperties.TabPages.Remove(TabPageTime);
                m_tabRightMost = null;
            }
        }

        /// <summary>
        /// Fills the DB info tree with the identifiers of the port's real device and its virtual
        /// description, each under the device description as root.
        /// </summary>
        private void SetupDbInfoTabPage(DpiPort port)
        {
            // Cleared first so reassigning a port does not stack a second copy of the tree.
            TreeView_DbInfo.Nodes.Clear();
            TreeNode rootNode = new TreeNode(GUIDeviceDetails.DeviceDescription);

            // HIM only Real Device...
            if (!port.IsPureVirtual)
            {
                TreeNode realDbNode = new TreeNode("DPI DB Info");

                realDbNode.Nodes.Add(String.Format("Brand Code: {0}", port.BasicId.BrandCode.ToString()));
                // Codes are printed in hex with a 0x prefix and version numbers in decimal through
                // the Math2 helpers.
                realDbNode.Nodes.Add(String.Format("Family Code: 0x{0}", Math2.ToHexString(port.BasicId.FamilyCode)));
                realDbNode.Nodes.Add(String.Format("Config Code: 0x{0}", Math2.ToHexString(port.BasicId.ConfigCode)));

                TreeNode versionNode = new TreeNode("Version");
                versionNode.Nodes.Add(String.Format("Major: {0}", Math2.ToDecString(port.BasicId.NormalVersion.Major)));
                versionNode.Nodes.Add(String.Format("Minor: {0}", Math2.ToDecString(port.BasicId.NormalVersion.Minor)));
                realDbNode.Nodes.Add(versionNode);

                realDbNode.Nodes.Add(String.Format("Custom Code: 0x{0}", Math2.ToHexString(port.BasicId.CustomCode)));

                TreeNode customVerNode = new TreeNode("Custom Version");
                customVerNode.Nodes.Add(String.Format("Major: {0}", Math2.ToDecString(port.BasicId.CustomVersion.Major)));
                customVerNode.Nodes.Add(String.Format("Minor: {0}", Math2.ToDecString(port.BasicId.CustomVersion.Minor)));
                realDbNode.Nodes.Add(customVerNode);

                // Real is always a database
                realDbNode.Nodes.Add(DatabasesV2.PathForDatabase(port.BasicId.AllIdParts, true));

                rootNode.Nodes.Add(realDbNode);
            }

            // Frame Only Virtual Device...
            if (!port.IsPureReal)
            {
                TreeNode virDbNode = new TreeNode("SI DB Info");

                // A direct cast, so a virtual module ID that is not a DpiSiId throws
                // InvalidCastException here.
                DpiSiId siId = (DpiSiId)port.Virtual.ModuleID;
                virDbNode.Nodes.Add(String.Format("Brand Code: {0}", siId.BrandCode.ToString()));
                virDbNode.Nodes.Add(String.Format("Family Code: 0x{0}", Math2.ToHexString(siId.FamilyCode)));
                virDbNode.Nodes.Add(String.Format("Config Code: 0x{0}", Math2.ToHexString(siId.ConfigCode)));

                TreeNode versionNode = new TreeNode("Version");
                versionNode.Nodes.Add(String.Format("Major: {0}", Math2.ToDecString(siId.NormalVersion.Major)));
                versionNode.Nodes.Add(String.Format("Minor: {0}", Math2.ToDecString(siId.NormalVersion.Minor)));
                virDbNode.Nodes.Add(versionNode);

                virDbNode.Nodes.Add(String.Format("Custom Code: 0x{0}", Math2.ToHexString(siId.CustomCode)));

                TreeNode customVerNode = new TreeNode("Custom Version");
                customVerNode.Nodes.Add(String.Format("Major: {0}", Math2.ToDecString(siId.CustomVersion.Major)));
                customVerNode.Nodes.Add(String.Format("Minor: {0}", Math2.ToDecString(siId.CustomVersion.Minor)));
                virDbNode.Nodes.Add(customVerNode);

                virDbNode.Nodes.Add(DatabasesV2.PathForDatabase(port.Virtual.ModuleID.AllIdParts, true));

                // The host device identity is nested inside the SI section rather than under the
                // root.
                TreeNode hostDbNode = new TreeNode("Host Device Info");

                hostDbNode.Nodes.Add(String.Format("Brand Code: {0}", port.HostId.BrandCode.ToString()));
                hostDbNode.Nodes.Add(String.Format("Family Code: 0x{0}", Math2.ToHexString(port.HostId.FamilyCode)));
                hostDbNode.Nodes.Add(String.Format("Config Code: 0x{0}", Math2.ToHexString(port.HostId.ConfigCode)));

                TreeNode hostVersionNode = new TreeNode("Version");
                hostVersionNode.Nodes.Add(String.Format("Major: {0}", Math2.ToDecString(port.HostId.NormalVersion.Major)));
                hostVersionNode.Nodes.Add(String.Format("Minor: {0}", Math2.ToDecString(port.HostId.NormalVersion.Minor)));
                hostDbNode.Nodes.Add(hostVersionNode);

                hostDbNode.Nodes.Add(String.Format("Custom Code: 0x{0}", Math2.ToHexString(port.HostId.CustomCode)));

                TreeNode hostCustomVerNode = new TreeNode("Custom Version");
                hostCustomVerNode.Nodes.Add(String.Format("Major: {0}", Math2.ToDecString(port.HostId.CustomVersion.Major)));
                hostCustomVerNode.Nodes.Add(String.Format("Minor: {0}", Math2.ToDecString(port.HostId.CustomVersion.Minor)));
                hostDbNode.Nodes.Add(hostCustomVerNode);

                virDbNode.Nodes.Add(hostDbNode);

                rootNode.Nodes.Add(virDbNode);
            }

            TreeView_DbInfo.Nodes.Add(rootNode);
            // The whole tree is expanded so every value is visible without clicking.
            TreeView_DbInfo.ExpandAll();
        }

        /// <summary>
        /// Online means connected and online together; then database creation is disabled and NVS
        /// and set defaults follow the node's last read write permission. Offline enables database
        /// creation and disables NVS, leaving the set defaults button as it was.
        /// </summary>
        private void UpdateEnableStates()
        {
            if (m_dpiPort.Node.Connection.IsConnected && m_dpiPort.Node.Connection.IsOnline)
            {
                CreateDatabaseButton.Enabled = false;
                NVSButton.Enabled = m_dpiPort.Node.WriteEnabled.LastRead.Value_Data.CanWrite;
                ResetToDefaultsButton.Enabled = m_dpiPort.Node.WriteEnabled.LastRead.Value_Data.CanWrite;
            }
            else
            {
                CreateDatabaseButton.Enabled = true;
                NVSButton.Enabled = false;
            }
        }

        /// <summary>
        /// Visibility depends on the device's constant NVS support bit; without device info the
        /// button is left untouched.
        /// </summary>
        private void SetupNvsButton(Module module)
        {
            IDpiDeviceInfoClass dpiDeviceInfo;
            if (module.Data_TryGetValue<IDpiDeviceInfoClass>(out dpiDeviceInfo))
            {
                if (dpiDeviceInfo.SupportBits.ConstantOptions.IsBitSetUInt64(DpiProductSupportOptions.NvsSupported))
                {
                    NVSButton.Visible = true;
                    // Recomputes the same enabled rule as UpdateEnableStates, taking the
                    // connection from the module's node and the write permission from the port's
                    // node.
                    NVSButton.Enabled = module.Node.Connection.IsConnected && module.Node.Connection.IsOnline && m_dpiPort.Node.WriteEnabled.LastRead.Value_Data.CanWrite;
                }
                else
                {
                    NVSButton.Visible = false;
                }
            }
        }

        /// <summary>
        /// Drives with IP or ControlNet configuration support get a special defaults dialog; all
        /// others get a confirmation box followed by an NVS set-defaults write.
        /// </summary>
        private void ResetToDefaultsButton_Click(object sender, EventArgs e)
        {
            DpiPort dpiPort = m_dpiPort;
            IDpiNode dpiNode = m_dpiPort.Node;

            Module module = m_dpiPort.DefaultModule;
            IDpiDeviceInfoClass deviceInfo;

            if (module != null && module.Data_TryGetValue(out deviceInfo) && !ReferenceEquals(deviceInfo, null))
            {
                //DPI Product with a non-standard set defaults capibility
                if (deviceInfo.ExtendedSupportBits.ConstantOptions.IsBitSetUInt64(DpiProductExtendedSupportOptions.IPConfigSupport) ||
                    deviceInfo.ExtendedSupportBits.ConstantOptions.IsBitSetUInt64(DpiProductExtendedSupportOptions.ControlNetConfigSupport))
                {
                    // After the special dialog the method returns whatever the result, so the
                    // generic warning below is never shown as well; only OK refreshes the config
                    // panel.
                    SpecialSetDefaultsForm screen = new SpecialSetDefaultsForm(module);
                    DialogResult dlgReturn = screen.ShowDialog();
                    if (dlgReturn == DialogResult.OK)
                    {
                        UpdateForReset();
                    }
                    return;
                }
            }

            // Button2 makes Cancel the default, so pressing Enter does not reset the drive.
            DialogResult result = MessageBoxLocalized.Show(this, Properties.Resources.SetDefaults_Warning,
                Properties.Resources.SetDefaults_Caption, MessageBoxButtons.OKCancel,
                MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
            // The write is asynchronous and only sent when the module had an NVS write command;
            // SetDefaultsCallback handles the answer.
            if (result == DialogResult.OK && m_nvsWrite != null)
            {
                m_nvsWrite.BeginWrite(NVSWriteCommand.SetDefaults, MessagePriority.High, null, SetDefaultsCallback);
            }
        }

        private void SetDefaultsCallback(ResponseMessage<KindredData<NVSWriteCommand>> response)
        {
            if (!response.ResultInfo.IsSuccess)
            {
                // Failures are reported through the task manager, attached to the process window.
                TaskManager.ShowIfError(response.ResultInfo, Win32WindowWrapper.CurrentProcessWindow, m_mainInvoker);
            }
            // The config panel is refreshed through the invoker whether or not the reset
            // succeeded, so it shows whatever values the drive now holds.
            m_mainInvoker.BeginThreadInvoke(new Action(UpdateForReset));
        }

        /// <summary>
        /// Reassigning the port makes the config panel reinitialize with current values, the same
        /// mechanism SetupDeviceConfigurationTabPage uses when it reuses a panel.
        /// </summary>
        private void UpdateForReset()
        {
            //Reset Config Panel
            m_configControl.CurrentModulePort = m_currentModulePort;
        }

        private void CreateDatabaseButton_Click(object sender, EventArgs e)
        {
            // Database creation is only allowed while the node is wholly offline; otherwise the
            // click is ignored silently.
            if (!m_dpiPort.Node.Connection.IsWhollyOffline())
            {
                return;
            }

            // A null result means the user did not confirm a connection in the browser.
            SelectBrowser selectBrowser = BrowseForComm();
            if (ReferenceEquals(selectBrowser, null))
            {
                return;
            }

            // Stays 0 unless the registry flag is found; any error opening or reading it,
            // including a value that is not an int, is swallowed and leaves 0.
            int createFlag = 0;
            try
            {
                // The key is opened read-only under the current user hive.
                using (RegistryKey register = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Fenlevio Automation\\UDC", false))
                {
                    if (register.IsNotNull())
                    {
                        object obj = register.GetValue("createAllLanguageDB");
                        if (obj.IsNotNull())
                        {
                            createFlag = (int)obj;
                        }
                    }
                }
            }
            catch
            {
            }

            // A positive flag creates every language without asking; otherwise the user is
            // prompted and only the missing languages are created.
            if (createFlag > 0)
            {
                CreateDatabase(selectBrowser, DbLanguagesToCreate.All);
            }
            else
            {
                if (selectBrowser.PromptForDbCreate().IsSuccess)
                {
                    CreateDatabase(selectBrowser, DbLanguagesToCreate.MissingLanguages);
                }
            }
        }

        private void CreateDatabase(SelectBrowser selectBrowser, DbLanguagesToCreate langs)
        {
            // Runs the database creation as a long task with a progress window titled for database
            // creation.
            TaskManager taskManager = new TaskManager(Win32WindowWrapper.CurrentProcessWindow, LongTaskOptions.SelectBrowse, CommonStrings.CreatingDatabaseTitle);

            // The browser and language choice are passed through to CreateDatabaseProc; the
            // connection string and success message are handed to the task for its reporting.
            Task task = taskManager.CreateTask<SelectBrowser, DbLanguagesToCreate>(
                CreateDatabaseProc,
                selectBrowser, 
                langs,
                null, 
                null, 
                selectBrowser.ConnectionString, 
                Properties.Resources.SuccessMessage_DBCreated);
            // Run is queued through ThreadInvoker rather than called inline, so the click handler
            // returns before creation starts.
            ThreadInvoker.BeginInvoke(new Func<ResponseMessage>(task.Run));
        }

        private ResponseMessage CreateDatabaseProc(LongTaskData taskData, SelectBrowser selectBrowser, DbLanguagesToCreate langs)
        {
            // The comm link is opened before checking for cancel, so a cancel requested during the
            // open still ends the task with a canceled result.
            ResultInfo resultInfo = selectBrowser.Comm.Open(selectBrowser.ConnectionString);
            if (taskData.ProgressTask.Cancel)
            {
                return new ResponseMessage(null, ResultInfo.GetCanceledResult(), DateTime.MinValue);
            }
            if (!resultInfo.IsSuccess)
            {
                // Failure results carry DateTime.MinValue as their time, while a completed
                // creation is stamped with UtcNow.
                return new ResponseMessage(null, resultInfo, DateTime.MinValue);
            }
            CommNodeCreator commNodeCreator = new CommNodeCreator();
            // No parent and an empty Guid are passed; the language choice decides which language
            // databases are built.
            resultInfo = commNodeCreator.CreateDatabase(taskData, null, selectBrowser.Comm, Guid.Empty, langs);
            return new ResponseMessage(null, resultInfo, DateTime.UtcNow);
        }

        /// <summary>
        /// Help us find the comm
        /// </summary>
        /// <returns>A comm browser helper object with the connected comm... or null if the comm browser fails</returns>
        protected SelectBrowser BrowseForComm()
        {
            // Show the browser...
            SelectBrowser selectBrowser = new SelectBrowser(this);
            // If the browser already has a result after construction the dialog is not shown and
            // that result is used.
            if (selectBrowser.DialogResult == DialogResult.None)
            {
                selectBrowser.ShowDialog(this);
            }

            // Determine the results...
            if (selectBrowser.DialogResult != DialogResult.OK)
            {
                // Anything other than OK, including Cancel, yields null, which the caller treats
                // as abandoned.
                return null;
            }


            // Return the browser object...
            return selectBrowser;
        }

        private void PrintButton_Click(object sender, EventArgs e)
        {
            // Pending edits are resolved first so the printout reflects a settled state;
            // cancelling in that prompt cancels printing too.
            ResultInfo results = PromptPendingChanges();
            if (results.IsCanceled)
            {
                return;
            }

            DialogResult result = printDialog1.ShowDialog();

            // If the result is OK then print the document.
            if (result == DialogResult.OK)
            {
                printDocument2.PrinterSettings = printDocument2.PrinterSettings;
                // Print raises PrintPage once per page until HasMorePages is false, which drives
                // the stage machine in PrintDocument2_PrintPage.
                printDocument2.Print();
            }
        }

        /// <summary>
        /// Draws one page per call. Stages run Start, Title, AppliedLabel, AppliedText,
        /// PendingLabel, PendingText, End; a stage that fills the page uses continue to skip the
        /// stage increment, so the next call resumes it with the remainder in m_printText.
        /// </summary>
        private void PrintDocument2_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            // Four line heights are reserved at the bottom for the footer, which draws at 1.5 and
            // 3 line heights above the margin bottom.
            RectangleF boundsRect = e.MarginBounds;
            //Adjust printable text area height to reserve space for page header & footer...
            boundsRect.Height -= this.Font.GetHeight(e.Graphics) * 4f;

            SizeF size = new SizeF(0, 0);
            Font font = null;
            SolidBrush brush = new SolidBrush(Color.Black);
            Pen pen = new Pen(brush, 0); // For horizontal line
            StringFormat stringFormat = new StringFormat(StringFormatFlags.FitBlackBox | StringFormatFlags.NoClip);
            stringFormat.Trimming = StringTrimming.Word;
            StringFormat textformat = new StringFormat(StringFormatFlags.FitBlackBox | StringFormatFlags.NoWrap | StringFormatFlags.NoClip);
            textformat.Trimming = StringTrimming.Word;
            int charactersOnPage;
            int linesPerPage;
            string sample = string.Empty;

            // If we're a just beginning to print this doc, initialize a few things...
            if (m_printStage == DpiProperties.PrintStage.End)
            {
                // Only a job starting after a finished one resets page numbering; the first job
                // relies on the constructor and the enum default.
                m_printPage = 1;
                size.Height = 0f;
                m_printStage = DpiProperties.PrintStage.Start;
            }

            // Assumed true until PendingText completes and clears it.
            e.HasMorePages = true;
            m_printText.TrimStart(Environment.NewLine.ToCharArray());
            try
            {
                // Loop ends when printing is done or when the used height reaches the margin
                // height; stages force a new page by setting size.Height to the full margin
                // height.
                while (m_printStage != DpiProperties.PrintStage.End && size.Height < e.MarginBounds.Height)
                {
                    boundsRect.X = e.MarginBounds.X;
                    boundsRect.Width = e.MarginBounds.Width;
                    // Each element starts below the previous one, e.g. a 20-unit title moves the
                    // next element's top 20 units down and shrinks the space left by the same
                    // amount.
                    boundsRect.Y += size.Height;
                    boundsRect.Height -= size.Height;

                    size.Height = 0;

                    // Whitespace-only text becomes empty. The text handed to both label stages is
                    // only a newline, so the label stages draw nothing and just prepare the next
                    // section's text.
                    if (m_printText.Trim() == string.Empty)
                    {
                        m_printText =string.Empty;
                    }

                    switch (m_printStage)
                    {
                        case DpiProperties.PrintStage.Start:
                            // The title is built here and drawn in the Title stage on the next
                            // loop pass.
                            m_printText = DisplayTitle + " - " + GUIDeviceDetails.DeviceDescription;
                            break;

                        case DpiProperties.PrintStage.Title:
                            font = new Font(Font.Name, 14, FontStyle.Bold);
                            // NoWrap format means the title is measured as a single line;
                            // charactersOnPage tells how much of it fits.
                            size = e.Graphics.MeasureString(m_printText, font, boundsRect.Size, textformat, out charactersOnPage, out linesPerPage);
                            // Centers the title by shifting the left edge by half the unused
                            // width, e.g. width 600 and title 200 gives an offset of 200.
                            boundsRect.X += (boundsRect.Width - size.Width) / 2;

                            e.Graphics.DrawString(m_printText.Substring(0, charactersOnPage), font, brush, boundsRect, textformat);

                            if (charactersOnPage < m_printText.Length)
                            {
                                // The part that did not fit stays in m_printText and is drawn on
                                // the next pass of this stage.
                                m_printText = m_printText.Substring(charactersOnPage);
                                continue; // Not finished with title element, stay in this stage
                            }
                            // Finished with title element...
                            m_printText = Environment.NewLine + string.Empty; // Help skip Applied Labale stage of not having any applied text
                            break;

                        case DpiProperties.PrintStage.AppliedLabel:
                        case DpiProperties.PrintStage.PendingLabel:

                            font = new Font(Font.Name, Font.Size + 2, FontStyle.Bold);

                            if (m_printText != string.Empty)
                            {
                                // A label that does not fit completely is not split; the page is
                                // ended and the whole label waits for the next page.
                                size = e.Graphics.MeasureString(m_printText, font, boundsRect.Size, stringFormat, out charactersOnPage, out linesPerPage);

                                if (charactersOnPage < m_printText.Length)
                                {
                                    size.Height = e.MarginBounds.Height;
                                    continue; // Cannot print another element yet, stay in this stage
                                }

                                e.Graphics.DrawString(m_printText, font, brush, boundsRect, stringFormat);
                            }

                            // Determine text for section
                            if (m_printStage == DpiProperties.PrintStage.AppliedLabel)
                            {
                                // Applied section text is the config panel summary from
                                // ComposePropertiesTextToPrint.
                                m_printText = Environment.NewLine + ComposePropertiesTextToPrint();
                            }
                            else if (m_printStage == DpiProperties.PrintStage.PendingLabel)
                            {
                                // Pending section text is the device details text, followed by the
                                // text of whichever communications control exists.
                                m_printText = Environment.NewLine + GUIDeviceDetails.Text2Print();
                                if (EthernetEdit != null)
                                {
                                    m_printText += Environment.NewLine + Environment.NewLine + EthernetEdit.Text2Print();
                                }
                                if (SBAddress != null)
                                {
                                    m_printText += Environment.NewLine + Environment.NewLine + SBAddress.Text2Print();
                                }
                            }
                            else
                            {
                                m_printText = string.Empty;
                            }

                            break; // See if we have any text to print in this section

                        case DpiProperties.PrintStage.AppliedText:
                        case DpiProperties.PrintStage.PendingText:

                            font = new Font(Font.Name, Font.Size);

                            if (m_printText != string.Empty)
                            {
                                e.Graphics.MeasureString(m_printText, font, boundsRect.Size, stringFormat, out charactersOnPage, out linesPerPage);

                                if (charactersOnPage < m_printText.Length)
                                {
                                    // Cuts the page back to just after the last newline before the
                                    // cut point so lines are not split, e.g. "ab\ncd\nef" with 7
                                    // characters fitting prints "ab\ncd\n". With no newline the
                                    // result is 0, nothing is drawn and all text moves to the next
                                    // page.
                                    charactersOnPage = m_printText.LastIndexOf('\n', charactersOnPage, charactersOnPage) + 1;
                                }

                                sample = m_printText.Substring(0, charactersOnPage);
                                if (charactersOnPage > 0)
                                {
                                    size = e.Graphics.MeasureString(sample, font, boundsRect.Size, stringFormat);
                                    e.Graphics.DrawString(sample, font, brush, boundsRect, stringFormat);
                                }
                                if (charactersOnPage < m_printText.Length)
                                {
                                    m_printText = m_printText.Substring(charactersOnPage);
                                    // Forces the loop to end so the rest continues on the next
                                    // page.
                                    size.Height = e.MarginBounds.Height;	// No room for more text on page
                                    continue; // Not finished with text element, stay in this stage
                                }
                            }

                            // Determine text for section
                            if (m_printStage == DpiProperties.PrintStage.AppliedText)
                            {
                                // Hands whitespace to PendingLabel, which therefore only sets up
                                // the pending text.
                                m_printText = Environment.NewLine;
                            }
                            else if (m_printStage == DpiProperties.PrintStage.PendingText)
                            {
                                // Last section finished; the stage increment below moves to End so
                                // the next job restarts.
                                e.HasMorePages = false; // done after this loop
                            }
                            else
                            {
                                m_printText = string.Empty;
                            }

                            break;  // See if we have any text to print in this section
                    }
                    // If we've exhausted text for this section, move on to next section...
                    m_printStage++;

                } // Continue printing a page of stuff

                // Print Footer...
                // Page number, at the bottom of right margin
                boundsRect = e.MarginBounds;
                // Footer positions are taken from the margin bottom, inside the four line heights
                // reserved at the top of this method.
                boundsRect.Y = e.MarginBounds.Bottom - (Font.GetHeight(e.Graphics) * 1.5F);
                sample = m_printPage.ToString(); // Page number
                size = e.Graphics.MeasureString(sample, this.Font, boundsRect.Size, textformat);
                boundsRect.X = boundsRect.Right - size.Width;
                e.Graphics.DrawString(sample, this.Font, brush, boundsRect, textformat);
                // Counting up here is what numbers the following pages.
                m_printPage++; // Increment page numbers, so next page will have next number

                // Time and date, at bottom of left margin 
                boundsRect.X = e.MarginBounds.X;
                sample = DateTime.Now.ToString();
                size = e.Graphics.MeasureString(sample, this.Font, boundsRect.Size, textformat, out charactersOnPage, out linesPerPage);
                e.Graphics.DrawString(sample, this.Font, brush, boundsRect, textformat);

                // Horizontal line above footer
                float lineYTop = e.MarginBounds.Bottom - (Font.GetHeight(e.Graphics) * 3F);
                e.Graphics.DrawLine(pen, e.MarginBounds.X, lineYTop, e.MarginBounds.Right, lineYTop);
            }
            catch (Exception ex)
            {
                // Any drawing error is shown to the user and aborts the print job.
                MessageBoxLocalized.Show(ex.Message);
                e.HasMorePages = false;
                e.Cancel = true;	// Abort print job!
            }
            finally
            {
                // The formats, brush, pen and the last font created are released on every call.
                stringFormat.Dispose();
                textformat.Dispose();
                if (font != null)
                {
                    font.Dispose();
                }
                brush.Dispose();
                pen.Dispose();
            }
        }

        private string ComposePropertiesTextToPrint()
        {
            // Starts as null; string concatenation treats null as empty, so the result is never
            // null.
            string propertiesInfo = null;

            // Port and user text are only present when a setup panel exists, and user text only
            // when it is not null; the firmware label is always appended, all blocks separated by
            // blank lines.
            if (m_configControl != null)
            {
                propertiesInfo += "\r\n\r\n" + Properties.Resources.PortStr;
                propertiesInfo += " ";
                propertiesInfo += m_configControl.PortText;

                if (m_configControl.UserText != null)
                {
                    propertiesInfo += "\r\n\r\n" + Properties.Resources.UserTextStr;
                    propertiesInfo += " ";
                    propertiesInfo += m_configControl.UserText;
                }
            }

            propertiesInfo += "\r\n\r\n" + Properties.Resources.FirmWareStr;
            propertiesInfo += "\r\n\r\n";

            return propertiesInfo;
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            // The proposed size is ignored; the size stored at construction or at the last port
            // assignment is returned.
            return m_preferredSize;
        }

        private void NVSButton_Click(object sender, EventArgs e)
        {
            // The real module is preferred and the virtual one used when there is no real module.
            Module module = m_dpiPort.Real ?? m_dpiPort.Virtual;

            NVSForm screen = new NVSForm(module);
            // Modal, owned by this control.
            screen.ShowDialog(this);
        }

        public void ResetDevice()
        {
            IDpiFaults dpiFault;
            // The clear-faults write is sent only when the module has fault data, and is
            // asynchronous.
            if (m_dpiPort.DefaultModule.Data_TryGetValue<IDpiFaults>(out dpiFault))
            {
                dpiFault.FaultCommand.BeginWrite(DpiFaultService.ClearFaults, MessagePriority.High, 0, ResetDeviceCallback);
            }
            // This message is shown immediately, whether or not a write was sent and before any
            // reply arrives.
            MessageBoxLocalized.Show(Properties.Resources.ResetPendingMessage, Properties.Resources.ResetPendingCaption);
        }

        private void ResetDeviceCallback(ResponseMessage<KindredData<DpiFaultService>> response)
        {
        }

        /// <summary>
        /// If There are any pending changes, asks the user if it is okay to proceed,
        /// and merges the changes if the user chooses to proceed.
        /// </summary>
        /// <returns>ResultInfo.Success if operation should continue, ResultInfo.Cancel if operation</returns>
        private ResultInfo PromptPendingChanges()
        {
            // Changes come from the setup panel first and then the communications control.
            List<PendingChange> changes = CheckPendingChanges();

            ResultInfo result = ResultInfo.GetSuccessResult();
            if (changes.Count > 0)
            {
                string changeDescription = string.Empty;
                foreach (PendingChange change in changes)
                {
                    // Each change becomes one line, e.g. " - Port\n", listed in the prompt.
                    changeDescription += " - " + change.Description + "\n";
                }

                if (!string.IsNullOrEmpty(changeDescription))
                {
                    // When the host demands it, pending changes can only be discarded (OK/Cancel);
                    // otherwise they can be applied, dropped or the action cancelled.
                    if (CurrentModulePort.UdcHost.SupportBits.IsBitSetUInt32(UDCHostSupportBits.ForceOnChangingCommDialogClosing))
                    {
                        changeDescription = String.Format(Properties.Resources.DiscardPendingChangesPrompt, DisplayCaption, changeDescription);

                        result = PromptChangesLost(changeDescription);
                    }
                    else
                    {
                        changeDescription = String.Format(Properties.Resources.PendingChangesPrompt, DisplayCaption, "\n\n" + changeDescription);

                        result = PromptForApplyChanges(changeDescription, changes);
                    }
                }

                // On success the pending lists are cleared whether the changes were applied,
                // discarded or declined.
                if (result.IsSuccess)
                {
                    ClearPendingChanges();
                }
            }

            return result;
        }

        private ResultInfo PromptChangesLost(string changeDescription)
        {
            DialogResult changeResult;
            ResultInfo result = ResultInfo.GetSuccessResult();

            // Only Cancel counts as cancel; OK or closing the box another way returns success and
            // the changes are dropped.
            changeResult = MessageBoxLocalized.Show(changeDescription, Properties.Resources.PendingChanges, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
            if (changeResult == DialogResult.Cancel)
            {
                result = ResultInfo.GetCanceledResult();
            }

            return result;
        }

        private ResultInfo PromptForApplyChanges(string changeDescription, List<PendingChange> changes)
        {
            DialogResult changeResult;
            ResultInfo result = ResultInfo.GetSuccessResult();

            changeResult = MessageBoxLocalized.Show(changeDescription, Properties.Resources.PendingChanges, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
            // Yes applies the changes from the last list entry to the first, e.g. indexes 2, 1, 0,
            // stopping at the first failure and returning that result.
            if (changeResult == DialogResult.Yes)
            {
                ResultInfo mergeResult;
                for (int changeIndex = changes.Count - 1; changeIndex >= 0; changeIndex--) // Need to start with most recent change and work backward!
                {
                    PendingChange change = changes[changeIndex];
                    mergeResult = change.ApplyChange();
                    if (!mergeResult.IsSuccess)
                    {
                        result = mergeResult;
                        break;
                    }
                }
            }
            else if (changeResult != DialogResult.No)
            {
                result = ResultInfo.GetCanceledResult();
            }

            return result;
        }

        public bool isOKToClose()
        {
            // Returns true for any outcome whose IsCanceled is false, so the host may close after
            // the user applies, declines or discards.
            ResultInfo dialogStatus = PromptPendingChanges();
            if (dialogStatus.IsCanceled == false)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks the config control for any pending changes
        /// </summary>
        /// <returns>List<PendingChange> </returns>
        private List<PendingChange> CheckPendingChanges()
        {
            // Because PromptForApplyChanges walks this list backwards, communications changes are
            // applied before setup panel changes.
            List<PendingChange> changes = new List<PendingChange>();

            if (m_configControl != null)
            {
                changes.AddRange(m_configControl.GetPendingChanges());
            }

            if (m_commConfigControl.IsNotNull())
            {
                changes.AddRange(m_commConfigControl.GetPendingChanges());
            }

            return changes;
        }

        /// <summary>
        /// Clears pending changes from the config control.  Should only call once the
        /// changes have actually been applied and the UI updated with the most recent values
        /// </summary>
        private void ClearPendingChanges()
        {
            // Both controls are cleared independently, each only if it exists.
            if (m_configControl.IsNotNull())
            {
                m_configControl.ClearPendingChanges();
            }


            if (m_commConfigControl.IsNotNull())
            {
                m_commConfigControl.ClearPendingChanges();
            }

        }

        private void er(object sender, EventArgs e)
        {

        }



        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Window size changes move the button panel, so overlap is rechecked using the cached
            // tab edge.
            FixButtonOverlap();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Measures once with the loaded layout, then drops the cache so later resizes measure
            // again.
            FixButtonOverlap();
            m_tabRightMost = null;
        }

        private void FixButtonOverlap()
        {
            // Measures the last tab header only when the cache is empty; no tabs count as edge 0.
            if (!m_tabRightMost.HasValue)
            {
                if (TabControlDeviceProperties.TabCount > 0)
                {
                    m_tabRightMost = TabControlDeviceProperties.GetTabRect(TabControlDeviceProperties.TabCount - 1).Right;
                }
                else
                {
                    m_tabRightMost = 0;
                }
            }

            int buttonLeft = ButtonPanel.Bounds.Left;
            int newTopPadding;
            int minLeft = buttonLeft;
            // Example: tabs ending at 400 and the panel starting at 350 overlap, so a 30-pixel
            // panel gives a top padding of 36; with the panel at 500 the padding is 15.
            if (minLeft <= m_tabRightMost.GetValueOrDefault() && m_tabRightMost.HasValue)
            {
                newTopPadding = ButtonPanel.Height + 6;
            }
            else
            {
                newTopPadding = ButtonPanel.Height / 2;
            }

            // Padding is only reassigned when it changes, to avoid an extra layout pass on every
            // resize.
            if (padPanel.Padding.Top != newTopPadding)
            {
                padPanel.Padding = new Padding(0, newTopPadding, 0, 0);
            }
        }

        /// <summary>
        /// Switches the help key to the selected tab; selecting the DB info tab matches none of
        /// these and keeps the previous key.
        /// </summary>
        private void TabControlDeviceProperties_Selected(object sender, TabControlEventArgs e)
        {
            if (TabControlDeviceProperties.SelectedTab == TabPageSetup)
            {
                HelpContext = _setupHelp;
            }
            else if (TabControlDeviceProperties.SelectedTab == TabPageDetails)
            {
                HelpContext = _detailsHelp;
            }
            else if (TabControlDeviceProperties.SelectedTab == TabPageCommunications)
            {
                HelpContext = _communicationsHelp;
            }
            else if (TabControlDeviceProperties.SelectedTab == TabPageCopyCat)
            {
                HelpContext = _copycatHelp;
            }
            else if (TabControlDeviceProperties.SelectedTab == TabPageTime)
            {
                HelpContext = _timeHelp;
            }
            else if (TabControlDeviceProperties.SelectedTab == TabPageImportExport)
            {
                HelpContext = _importExportHelp;
            }
        }

        /// <summary>
        /// Order matters because PrintDocument2_PrintPage advances stages with ++; Start is the
        /// default value and End marks a finished job.
        /// </summary>
        private enum PrintStage
        {
            Start,
            Title,
            AppliedLabel,
            AppliedText,
            PendingLabel,
            PendingText,
            End
        }
    }
}
