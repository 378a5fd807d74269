namespace JALROTIX.PVcAlarmPackage
{
    using System.ComponentModel;
    using System.Globalization;
    using System.Resources;

    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class PVcAlarmPkgStrRes
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal PVcAlarmPkgStrRes()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager temp = new ResourceManager("JALROTIX.PVcAlarmPackage.PVcAlarmPkgStrRes", typeof(PVcAlarmPkgStrRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string Ack
        {
            get { return ResourceManager.GetString("Ack", resourceCulture); }
        }

        internal static string Advanced
        {
            get { return ResourceManager.GetString("Advanced", resourceCulture); }
        }

        internal static string AlarmCount
        {
            get { return ResourceManager.GetString("AlarmCount", resourceCulture); }
        }

        internal static string AlarmHistorySize
        {
            get { return ResourceManager.GetString("AlarmHistorySize", resourceCulture); }
        }

        internal static string AlarmType
        {
            get { return ResourceManager.GetString("AlarmType", resourceCulture); }
        }

        internal static string BackColor
        {
            get { return ResourceManager.GetString("BackColor", resourceCulture); }
        }

        internal static string ClearAlarmHistory
        {
            get { return ResourceManager.GetString("ClearAlarmHistory", resourceCulture); }
        }

        internal static string Confirm
        {
            get { return ResourceManager.GetString("Confirm", resourceCulture); }
        }

        internal static string ConfirmDeleteAlarms
        {
            get { return ResourceManager.GetString("ConfirmDeleteAlarms", resourceCulture); }
        }

        internal static string DeadbandLevel
        {
            get { return ResourceManager.GetString("DeadbandLevel", resourceCulture); }
        }

        internal static string DeadbandMode
        {
            get { return ResourceManager.GetString("DeadbandMode", resourceCulture); }
        }

        internal static string Display
        {
            get { return ResourceManager.GetString("Display", resourceCulture); }
        }

        internal static string EdgeDetection
        {
            get { return ResourceManager.GetString("EdgeDetection", resourceCulture); }
        }

        internal static string Error
        {
            get { return ResourceManager.GetString("Error", resourceCulture); }
        }

        internal static string False
        {
            get { return ResourceManager.GetString("False", resourceCulture); }
        }

        internal static string ForeColor
        {
            get { return ResourceManager.GetString("ForeColor", resourceCulture); }
        }

        internal static string InvalidData
        {
            get { return ResourceManager.GetString("InvalidData", resourceCulture); }
        }

        internal static string Log
        {
            get { return ResourceManager.GetString("Log", resourceCulture); }
        }

        internal static string Message
        {
            get { return ResourceManager.GetString("Message", resourceCulture); }
        }

        internal static string Trigger
        {
            get { return ResourceManager.GetString("Trigger", resourceCulture); }
        }

        internal static string True
        {
            get { return ResourceManager.GetString("True", resourceCulture); }
        }

        internal static string Typical
        {
            get { return ResourceManager.GetString("Typical", resourceCulture); }
        }

        internal static string Value
        {
            get { return ResourceManager.GetString("Value", resourceCulture); }
        }

        internal static string WindowTitle
        {
            get { return ResourceManager.GetString("WindowTitle", resourceCulture); }
        }

        internal static string WindowTitleCCW
        {
            get { return ResourceManager.GetString("WindowTitleCCW", resourceCulture); }
        }
    }
}
