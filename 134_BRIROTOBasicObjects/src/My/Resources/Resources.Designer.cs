namespace My.Resources
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("BRIROTO.BasicObjects.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string Button_Abort
        {
            get { return ResourceManager.GetString("Button_Abort", resourceCulture); }
        }

        internal static string Button_Cancel
        {
            get { return ResourceManager.GetString("Button_Cancel", resourceCulture); }
        }

        internal static string Button_Continue
        {
            get { return ResourceManager.GetString("Button_Continue", resourceCulture); }
        }

        internal static string Button_Ignore
        {
            get { return ResourceManager.GetString("Button_Ignore", resourceCulture); }
        }

        internal static string Button_No
        {
            get { return ResourceManager.GetString("Button_No", resourceCulture); }
        }

        internal static string Button_OK
        {
            get { return ResourceManager.GetString("Button_OK", resourceCulture); }
        }

        internal static string Button_Retry
        {
            get { return ResourceManager.GetString("Button_Retry", resourceCulture); }
        }

        internal static string Button_Yes
        {
            get { return ResourceManager.GetString("Button_Yes", resourceCulture); }
        }

        internal static string Cause
        {
            get { return ResourceManager.GetString("Cause", resourceCulture); }
        }

        internal static string ContactTechSupport
        {
            get { return ResourceManager.GetString("ContactTechSupport", resourceCulture); }
        }

        internal static string details
        {
            get { return ResourceManager.GetString("details", resourceCulture); }
        }

        internal static string ExceptionHeader
        {
            get { return ResourceManager.GetString("ExceptionHeader", resourceCulture); }
        }

        internal static string ExceptionMsg
        {
            get { return ResourceManager.GetString("ExceptionMsg", resourceCulture); }
        }

        internal static string ExceptionMsg_LogDir
        {
            get { return ResourceManager.GetString("ExceptionMsg_LogDir", resourceCulture); }
        }

        internal static string hideDetails
        {
            get { return ResourceManager.GetString("hideDetails", resourceCulture); }
        }

        internal static string RestartApp
        {
            get { return ResourceManager.GetString("RestartApp", resourceCulture); }
        }

        internal static string RestartComputer
        {
            get { return ResourceManager.GetString("RestartComputer", resourceCulture); }
        }

        internal static string Solution
        {
            get { return ResourceManager.GetString("Solution", resourceCulture); }
        }

        internal static string UsTechSupport
        {
            get { return ResourceManager.GetString("UsTechSupport", resourceCulture); }
        }
    }
}
