/*
 * Hosts the embedded topology browse control in a resizable dialog, lets the user pick one device,
 * and keeps its path string in ConnectionPath. Every selection change runs
 * RSWho_validateSelection, which leaves OK disabled until DeviceSelected accepts the pick: a
 * non-workstation device directly under one of the allowed bus classes. When the caller supplied
 * dependency callbacks keyed by the first 12 characters of the device type string, those callbacks
 * decide whether OK is enabled and may add a status message and icon. Size, window state, browse
 * flag and last selection are saved through Settings on both OK and Cancel.
 */
namespace BRIROTO.Comm.FenleRo
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Forms;
    using AxRSWHOLib;
    using log4net;
    using BRIROTO.Comm.FenleRo.Properties;
    using ElnoVan;
    using RSTop;
    using System.Runtime.InteropServices;

    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Class Requires Multiple Interactions.")]
    public class NavigateForm : Form
    {
        /// <summary>
        /// Created by the parameterless constructor only outside design mode; InitializeComponent
        /// does not create it.
        /// </summary>
        private AxRSWho rswho;
        /// <summary>
        /// A separate Settings instance, not Settings.Default, reloaded at construction; its values
        /// are written back only by SaveWindowState.
        /// </summary>
        private Settings settings;
        /// <summary>
        /// Callbacks keyed by dependency key; when null, no callback runs and any device accepted
        /// by DeviceSelected enables OK.
        /// </summary>
        private ReadOnlyDictionary<string, BrowserItemDependency> m_itemDependencyInjectionList;
        private System.ComponentModel.IContainer components;
        private Panel RSWhoPanel;
        private Button OkButton;
        private Button CancelButton1;
        private PictureBox ItemStatusImage;
        private Label ItemStatusMsg;
        private TableLayoutPanel tableLayoutPanel1;
        private static ILog s_logger = LogManager.GetLogger(typeof(NavigateForm));

        /// <summary>
        /// Chains to the parameterless constructor, so controls, settings and the browse control
        /// exist before the dictionary is stored.
        /// </summary>
        public NavigateForm(CommBrowser baseCommBrowserObj)
            : this()
        {
            // Uses the browser's dictionary only when both the browser and its dictionary are
            // non-null; otherwise null, which skips every callback check.
            if (baseCommBrowserObj != null && baseCommBrowserObj.ItemSelectedDependencyDictionary != null)
            {
                this.m_itemDependencyInjectionList = baseCommBrowserObj.ItemSelectedDependencyDictionary;
            }
            else
            {
                this.m_itemDependencyInjectionList = null;
            }
        }

        // Dependency.Dictionary<item id, <DependencyCallBackMethods<CallBackMethod1, CallBackMethod2>>>
        private static string DependencyKeyValue(string deviceObjectGuid)
        {
            if (deviceObjectGuid != null)
            {
                // Removes dashes and the opening brace, so "{1A2B3C4D-5E6F-7081-...}" becomes
                // "1A2B3C4D5E6F7081..." and its first 12 characters, "1A2B3C4D5E6F", form the key.
                deviceObjectGuid = deviceObjectGuid.Replace("-", string.Empty);
                deviceObjectGuid = deviceObjectGuid.Replace("{", string.Empty);

                // Null input or fewer than 12 remaining characters gives string.Empty.
                if (deviceObjectGuid.Length >= 12)
                {
                    return deviceObjectGuid.Substring(0, 12);
                }
            }

            return string.Empty;
        }

        // Removes mac & ip addresses in ( ) from ethernet card
        private static string CleanDeviceName(string deviceName)
        {
            // Uses the first '(' and the first ')': "Port A (x y)" loses "(x y)" and trims to
            // "Port A"; if either is missing or ')' comes first, only the trim applies.
            int leftParen = deviceName.IndexOf('(');
            int rightParen = deviceName.IndexOf(')');
            if (leftParen >= 0 && rightParen >= 0 && rightParen > leftParen)
            {
                deviceName = deviceName.Remove(leftParen, rightParen - leftParen + 1);
            }

            return deviceName.Trim();
        }

        public NavigateForm()
        {
            // Reload fetches the persisted values before RestoreWindowState reads them.
            this.settings = new Settings();
            this.settings.Reload();
            this.InitializeComponent();

            // the wizard form instantiates instance to get the embedded messages...
            // note, the designer doesnt even show this ocx...
            // if we try to instantiate the code, the ocx addref's the wizard and doesnt release... even if we remove it from the form...
            // (which we do), and then despose the form...
            // leaving designer will cause a wizard crash because the ocx is still ref'ed...
            // so, just skip instantiating the ocx if in design mode...
            if (!this.DesignMode)
            {
                // attempt to manually instatiate the ocx...
                this.rswho = new AxRSWho();
                ((System.ComponentModel.ISupportInitialize)this.rswho).BeginInit();

                // Fill docking lets the panel lay out the control, so the small location and size
                // set here are replaced once layout runs.
                this.rswho.Dock = System.Windows.Forms.DockStyle.Fill;
                this.rswho.Enabled = true;
                this.rswho.Location = new System.Drawing.Point(12, 12);
                this.rswho.Name = "rswho";
                this.rswho.OcxState = null;
                this.rswho.Size = new System.Drawing.Size(20, 20);
                this.rswho.TabIndex = 0;
                // Each selection change in the control re-runs validation, which sets the OK
                // button state.
                this.rswho.SelChanged += new _DRSWhoEvents_SelChangedEventHandler(this.rswho_SelChanged);
                this.RSWhoPanel.Controls.Add(this.rswho);

                ((System.ComponentModel.ISupportInitialize)this.rswho).EndInit();

                // EDS-11603, EDS-10075 If not template view we dont get expand arrow/ edit path is gone for messges
                // tbd, but maybe we should have a state var of prv,usr,tmpl view.
                this.rswho.ViewStyle = 0;
                // Runs after the control exists because RestoreWindowState also writes
                // BrowseEnabled to it.
                this.RestoreWindowState();
            }
        }

        private void SaveWindowState()
        {
            this.settings.WindowHeight = this.Size.Height;
            this.settings.WindowWidth = this.Size.Width;
            this.settings.WindowState = this.WindowState;
            string selectedPath = this.rswho.GetPathStringToSelection();

            // An empty selection leaves the previously stored LastSelectedPath unchanged.
            if (string.IsNullOrEmpty(selectedPath) == false)
            {
                this.settings.LastSelectedPath = selectedPath;
            }
            
            this.settings.BrowseEnabled = this.rswho.BrowseEnabled;
            // Called from both OK and Cancel, so geometry, state and browse flag persist whichever
            // way the dialog ends.
            this.settings.Save();
        }

        private void RestoreWindowState()
        {
            // -1 is the stored default, meaning no size saved yet; the designer size is kept in
            // that case.
            if (this.settings.WindowHeight > -1)
            {
                this.Height = this.settings.WindowHeight;
            }

            if (this.settings.WindowWidth > -1)
            {
                this.Width = this.settings.WindowWidth;
            }

            this.WindowState = this.settings.WindowState;
            this.rswho.BrowseEnabled = this.settings.BrowseEnabled;
        }

        /// <summary>
        /// Rewritten on every validation and again on OK; a value set before the form is shown
        /// preselects that path, and the browser reads it only when DialogResult is OK.
        /// </summary>
        public string ConnectionPath { get; set; }

        private void NavigateForm_Shown(object sender, EventArgs e)
        {
            // Moves the control's selection to a preset path before the first validation, so the
            // OK state matches it from the start.
            if (!string.IsNullOrEmpty(this.ConnectionPath))
            {
                this.rswho.SetSelectionFromPathString(this.ConnectionPath);
            }

            this.RSWho_validateSelection();
        }

        private void rswho_SelChanged(object sender, _DRSWhoEvents_SelChangedEvent e)
        {
            this.RSWho_validateSelection();
        }

        private void RSWho_validateSelection()
        {
            // OK starts disabled and only an accepted device turns it on, so an unaccepted
            // selection leaves it disabled.
            this.OkButton.Enabled = false;
            this.ConnectionPath = this.rswho.GetPathStringToSelection();

            // Clears the status area; a height of 5 collapses the label until a message is sized
            // in.
            this.ItemStatusImage.Image = null;
            this.ItemStatusMsg.Text = string.Empty;
            this.ItemStatusMsg.Height = 5;
            string deviceName, assignedName, dependencyKey;

            if (this.DeviceSelected(out deviceName, out assignedName, out dependencyKey))
            {
                if (s_logger.IsDebugEnabled)
                {
                    s_logger.Debug("Dependency Key = " + dependencyKey);
                    s_logger.Debug("Device Name = " + deviceName);
                    s_logger.Debug("Assigned Name = " + assignedName);
                }

                // Do we have any dependency checking for the item selected?
                if (this.m_itemDependencyInjectionList != null && dependencyKey != null && this.m_itemDependencyInjectionList.ContainsKey(dependencyKey))
                {
                    if (s_logger.IsDebugEnabled)
                    {
                        s_logger.Debug("Executing Dependency Item Methods");
                    }

                    // Check for selected device in valid list
                    // Check message
                    // Check image
                    // In valid list
                    // Check Message and Image
                    // Message Image.
                    this.ExecuteDependencyItemMethods(deviceName, assignedName, dependencyKey);
                }
                else
                {
                    if (s_logger.IsDebugEnabled)
                    {
                        s_logger.Debug("No Dependency Item Methods");
                    }

                    // No callbacks exist for this key, so any device passing DeviceSelected is
                    // accepted.
                    this.OkButton.Enabled = true;
                }
            }
            else
            {
                // Device selected must be invalid since no dependencyKey, and no valid path is selected, no dependency key,
                // and message is set to invalid device selection
                if (s_logger.IsDebugEnabled)
                {
                    s_logger.Debug("Device selected is not valid for dependency injection");
                }
            }
        }

        private void ExecuteDependencyItemMethods(string deviceName, string assignedName, string dependencyKey)
        {
            try
            {
                // If the first callback rejects the device, nothing below runs and OK stays
                // disabled with no message or icon.
                if (this.m_itemDependencyInjectionList[dependencyKey].IsDeviceSelectedOK(deviceName, assignedName, this.ConnectionPath))
                {
                    string message = string.Empty;
                    System.Drawing.Image image = null;
                    // The second callback's return value alone sets OK, and it supplies the
                    // optional status text and icon.
                    this.OkButton.Enabled = this.m_itemDependencyInjectionList[dependencyKey].DeviceSelectionMessage(deviceName, assignedName, this.ConnectionPath, out message, out image);
                    if (s_logger.IsDebugEnabled)
                    {
                        if (string.IsNullOrEmpty(message))
                        {
                            s_logger.Debug("Status Message is NULL");
                        }
                        else
                        {
                            s_logger.Debug("Status Message = " + message);
                        }

                        if (image.IsNull())
                        {
                            s_logger.Debug("Status Image is NULL");
                        }
                        else
                        {
                            s_logger.Debug("Status Image is not NULL");
                        }
                    }

                    // Resize the message to fit
                    if (message != null)
                    {
                        // Text is cut to 300 characters, then the label height is recomputed from
                        // its preferred size at the current width.
                        if (message.Length > 300)
                        {
                            message = message.Remove(300);
                        }

                        this.ItemStatusMsg.Text = message;
                        System.Drawing.Size msgSize = this.ItemStatusMsg.GetPreferredSize(this.ItemStatusMsg.Size);
                        this.ItemStatusMsg.Height = msgSize.Height;
                    }
                    
                    // Icons larger than 16x16 are dropped, not scaled, in line with the picture
                    // box's maximum size.
                    if (image != null && image.Width <= 16 && image.Height <= 16)
                    {
                        this.ItemStatusImage.Image = image;
                    }
                }
            }
            catch (Exception e)
            {
                s_logger.ErrorFormat("Dependency injection Exception in RSWho", e);
                // Logs and rethrows, so a failing callback is not swallowed here.
                throw;
            }
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            // Re-reads the path at click time instead of relying on the value from the last
            // validation.
            this.ConnectionPath = this.rswho.GetPathStringToSelection();

            this.SaveWindowState();
            this.DialogResult = DialogResult.OK;
            // Closing ends Application.Run on the browse thread, which then reads DialogResult and
            // ConnectionPath.
            this.Close();
        }

        private void CancelButton1_Click(object sender, EventArgs e)
        {
            this.SaveWindowState();
            this.DialogResult = DialogResult.Cancel;
            // Close is queued with BeginInvoke, so it runs after this click handler returns.
            this.BeginInvoke(new MethodInvoker(() => this.Close()));
        }

        [SuppressMessage("Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Cannot dispose COM object.")]
        private bool DeviceSelected(out string deviceName, out string assignedName, out string dependencyKey)
        {
            const int CatalogStringMaxLength = 30;
            Guid deviceClassGuid;
            // All outputs start empty, so every false return hands back empty strings.
            assignedName = deviceName = dependencyKey = string.Empty;

            try
            {
                // Each null or wrong-type step below returns false instead of throwing.
                object pathObj = this.rswho.GetPathToSelection();

                if (pathObj == null)
                {
                    return false;
                }

                // get the path to the selection
                ITopologyPath path = pathObj as ITopologyPath;

                if (path == null)
                {
                    return false;
                }

                    // make sure path has more than 1 element
                if (path.Count > 1)
                {
                    //  get the selected element
                    object endObj = path.End;

                    if (endObj == null)
                    {
                        return false;
                    }

                    // make sure selection (End) is a device
                    ITopologyDevice dev = endObj as ITopologyDevice;

                    if (dev == null)
                    {
                        return false;
                    }

                        // get the parent node NextToEnd
                    IRSTopologyBus parent = path.NextToEnd as IRSTopologyBus;

                    // The element just before the device must be a bus; its class GUID decides
                    // whether the device is accepted.
                    if (parent == null)
                    {
                        return false;
                    }

                        // get the class GUID for the bus/node
                    parent.GetClassID(out deviceClassGuid);

                    //  only allow items under DH+/DH485/DF1/DriveLogix/DNET/ControlNetDevices to be selected
                    if (deviceClassGuid != NativeMethods.DEVICENET_GUID &&
                        deviceClassGuid != NativeMethods.CONTROLNET_GUID &&
                        deviceClassGuid != NativeMethods.ETHERNETIP_GUID &&
                        deviceClassGuid != NativeMethods.VIRTCHASSIS_GUID &&
                        deviceClassGuid != NativeMethods.MICRO800BUS3SLOT_GUID &&
                        deviceClassGuid != NativeMethods.MICRO800BUS4SLOT_GUID &&
                        deviceClassGuid != NativeMethods.MICRO800BUS6SLOT_GUID &&
                        deviceClassGuid != NativeMethods.DF1_GUID &&
                        deviceClassGuid != NativeMethods.RSDH485_GUID &&
                        deviceClassGuid != NativeMethods.RSDHPLUS_GUID &&
                        deviceClassGuid != NativeMethods.DriveLogix_GUID &&
                        deviceClassGuid != NativeMethods.DSI1769SM2_GUID &&
                        deviceClassGuid != NativeMethods.DPI1769SM1_GUID)
                    {
                        // Devices under any bus class not in this list are rejected.
                        return false;
                    }

                    // select in the same manner as the MSG Control Wizard by checking for the
                    //  catalog number since Devices don't have any Cat#s
                    Guid devType = new Guid(dev.get_Type(true));

                    // Workstation entries are rejected even under an allowed bus.
                    if (devType.CompareTo(NativeMethods.WORKSTATION_GUID) == 0)
                    {
                        return false;
                    }

                    // assignedName comes from the control, deviceName from the device with its
                    // parenthesised part removed, and the key from its type GUID string.
                    assignedName = this.rswho.GetOnlineNameToSelection();
                    deviceName = CleanDeviceName(dev.Name);
                    dependencyKey = DependencyKeyValue(dev.get_Type(true));
                    return true;
                }
            }
            catch (COMException comex)
            {
                // Logged and rethrown, so a COM failure reaches the caller as an exception, not as
                // false.
                s_logger.ErrorFormat("DeviceSelected Error: Com Exception.\n", comex);
                throw;
            }
            catch (Exception ex)
            {
                s_logger.ErrorFormat("DeviceSelected Error.", ex);
                throw;
            }

            // Reached only when the path holds one element or fewer.
            return false;
        }

        private void NavigateForm_Resize(object sender, EventArgs e)
        {
            // Recomputes the label height at the new width so wrapped text stays fully visible.
            System.Drawing.Size msgSize = this.ItemStatusMsg.GetPreferredSize(this.ItemStatusMsg.Size);
            this.ItemStatusMsg.Height = msgSize.Height;
        }

        /// <summary>
        /// The browse control sits in the panel's Controls, so base disposal releases it with the
        /// other child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Row 0 holds the browse panel spanning all columns; row 1 holds the status icon, message,
        /// OK and Cancel in columns 0 to 3; Enter maps to OK and Esc to Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NavigateForm));
            this.RSWhoPanel = new System.Windows.Forms.Panel();
            this.OkButton = new System.Windows.Forms.Button();
            this.CancelButton1 = new System.Windows.Forms.Button();
            this.ItemStatusImage = new System.Windows.Forms.PictureBox();
            this.ItemStatusMsg = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)this.ItemStatusImage).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();

            // RSWhoPanel
            resources.ApplyResources(this.RSWhoPanel, "RSWhoPanel");
            this.tableLayoutPanel1.SetColumnSpan(this.RSWhoPanel, 99);
            this.RSWhoPanel.Name = "RSWhoPanel";

            // OkButton
            resources.ApplyResources(this.OkButton, "OkButton");
            this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkButton.Name = "OkButton";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);

            // CancelButton1
            resources.ApplyResources(this.CancelButton1, "CancelButton1");
            this.CancelButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton1.Name = "CancelButton1";
            this.CancelButton1.UseVisualStyleBackColor = true;
            this.CancelButton1.Click += new System.EventHandler(this.CancelButton1_Click);

            // ItemStatusImage
            resources.ApplyResources(this.ItemStatusImage, "ItemStatusImage");
            this.ItemStatusImage.MaximumSize = new System.Drawing.Size(16, 16);
            this.ItemStatusImage.Name = "ItemStatusImage";
            this.ItemStatusImage.TabStop = false;

            // ItemStatusMsg
            resources.ApplyResources(this.ItemStatusMsg, "ItemStatusMsg");
            this.ItemStatusMsg.Name = "ItemStatusMsg";

            // tableLayoutPanel1
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.OkButton, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.RSWhoPanel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.ItemStatusMsg, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.CancelButton1, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this.ItemStatusImage, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";

            // NavigateForm
            this.AcceptButton = this.OkButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelButton1;
            this.Controls.Add(this.tableLayoutPanel1);
            this.MinimizeBox = false;
            this.Name = "NavigateForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.NavigateForm_Shown);
            this.Resize += new System.EventHandler(this.NavigateForm_Resize);
            ((System.ComponentModel.ISupportInitialize)this.ItemStatusImage).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
