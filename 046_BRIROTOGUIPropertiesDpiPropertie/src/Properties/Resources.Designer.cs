namespace BRIROTO.GUI.Properties.DpiProperties.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BRIROTO.GUI.Properties.DpiProperties.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string AccessLevel
        {
            get { return ResourceManager.GetString("AccessLevel", resourceCulture); }
        }

        internal static string ApplyChangesPrompt
        {
            get { return ResourceManager.GetString("ApplyChangesPrompt", resourceCulture); }
        }

        internal static string BootP
        {
            get { return ResourceManager.GetString("BootP", resourceCulture); }
        }

        internal static string BootP1
        {
            get { return ResourceManager.GetString("BootP1", resourceCulture); }
        }

        internal static string BootPConfiguration
        {
            get { return ResourceManager.GetString("BootPConfiguration", resourceCulture); }
        }

        internal static string CfgRev
        {
            get { return ResourceManager.GetString("CfgRev", resourceCulture); }
        }

        internal static string ChangeDeviceTitle
        {
            get { return ResourceManager.GetString("ChangeDeviceTitle", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap CreateDatabase
        {
            get
            {
                object obj = ResourceManager.GetObject("CreateDatabase", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static string DeviceLanguage
        {
            get { return ResourceManager.GetString("DeviceLanguage", resourceCulture); }
        }

        internal static string DHCPConfiguration
        {
            get { return ResourceManager.GetString("DHCPConfiguration", resourceCulture); }
        }

        internal static string Disabled
        {
            get { return ResourceManager.GetString("Disabled", resourceCulture); }
        }

        internal static string DiscardPendingChangesPrompt
        {
            get { return ResourceManager.GetString("DiscardPendingChangesPrompt", resourceCulture); }
        }

        internal static string DisplayTitle
        {
            get { return ResourceManager.GetString("DisplayTitle", resourceCulture); }
        }

        internal static string Enabled
        {
            get { return ResourceManager.GetString("Enabled", resourceCulture); }
        }

        internal static string ExportDescription
        {
            get { return ResourceManager.GetString("ExportDescription", resourceCulture); }
        }

        internal static string FirmWareStr
        {
            get { return ResourceManager.GetString("FirmWareStr", resourceCulture); }
        }

        internal static string GatewayAddress
        {
            get { return ResourceManager.GetString("GatewayAddress", resourceCulture); }
        }

        internal static string GatewayAddress1
        {
            get { return ResourceManager.GetString("GatewayAddress1", resourceCulture); }
        }

        internal static string ImportDescription
        {
            get { return ResourceManager.GetString("ImportDescription", resourceCulture); }
        }

        internal static string IPAddress
        {
            get { return ResourceManager.GetString("IPAddress", resourceCulture); }
        }

        internal static string IPAddress1
        {
            get { return ResourceManager.GetString("IPAddress1", resourceCulture); }
        }

        internal static string MoveTitle
        {
            get { return ResourceManager.GetString("MoveTitle", resourceCulture); }
        }

        internal static string NetworkAddress
        {
            get { return ResourceManager.GetString("NetworkAddress", resourceCulture); }
        }

        internal static string NetworkAddressActual
        {
            get { return ResourceManager.GetString("NetworkAddressActual", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap NVS
        {
            get
            {
                object obj = ResourceManager.GetObject("NVS", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static string NVSStatus
        {
            get { return ResourceManager.GetString("NVSStatus", resourceCulture); }
        }

        internal static string PendingChanges
        {
            get { return ResourceManager.GetString("PendingChanges", resourceCulture); }
        }

        internal static string PendingChangesPrompt
        {
            get { return ResourceManager.GetString("PendingChangesPrompt", resourceCulture); }
        }

        internal static string Port
        {
            get { return ResourceManager.GetString("Port", resourceCulture); }
        }

        internal static string PortStr
        {
            get { return ResourceManager.GetString("PortStr", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap prntr
        {
            get
            {
                object obj = ResourceManager.GetObject("prntr", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static string RatingRev
        {
            get { return ResourceManager.GetString("RatingRev", resourceCulture); }
        }

        internal static string ResetPendingCaption
        {
            get { return ResourceManager.GetString("ResetPendingCaption", resourceCulture); }
        }

        internal static string ResetPendingMessage
        {
            get { return ResourceManager.GetString("ResetPendingMessage", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap ResetToDefaults
        {
            get
            {
                object obj = ResourceManager.GetObject("ResetToDefaults", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static string RevisionTitle
        {
            get { return ResourceManager.GetString("RevisionTitle", resourceCulture); }
        }

        internal static string SetDefaults_Caption
        {
            get { return ResourceManager.GetString("SetDefaults_Caption", resourceCulture); }
        }

        internal static string SetDefaults_Warning
        {
            get { return ResourceManager.GetString("SetDefaults_Warning", resourceCulture); }
        }

        internal static string SubnetMask
        {
            get { return ResourceManager.GetString("SubnetMask", resourceCulture); }
        }

        internal static string SubnetMask1
        {
            get { return ResourceManager.GetString("SubnetMask1", resourceCulture); }
        }

        internal static string SuccessMessage_DBCreated
        {
            get { return ResourceManager.GetString("SuccessMessage_DBCreated", resourceCulture); }
        }

        internal static string SuccessMessage_NVSOperation
        {
            get { return ResourceManager.GetString("SuccessMessage_NVSOperation", resourceCulture); }
        }

        internal static string Tooltip_CreateDatabase
        {
            get { return ResourceManager.GetString("Tooltip_CreateDatabase", resourceCulture); }
        }

        internal static string Tooltip_NVSOperations
        {
            get { return ResourceManager.GetString("Tooltip_NVSOperations", resourceCulture); }
        }

        internal static string Tooltip_SetDefaults
        {
            get { return ResourceManager.GetString("Tooltip_SetDefaults", resourceCulture); }
        }

        internal static string UserText
        {
            get { return ResourceManager.GetString("UserText", resourceCulture); }
        }

        internal static string UserTextStr
        {
            get { return ResourceManager.GetString("UserTextStr", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap Warning
        {
            get
            {
                object obj = ResourceManager.GetObject("Warning", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
