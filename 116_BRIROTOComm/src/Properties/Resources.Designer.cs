namespace BRIROTO.Comm.Properties
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    public class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new System.Resources.ResourceManager("BRIROTO.Comm.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        public static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string CommunicationsErrorCaption
        {
            get { return ResourceManager.GetString("CommunicationsErrorCaption", resourceCulture); }
        }

        public static string MessageTimeout
        {
            get { return ResourceManager.GetString("MessageTimeout", resourceCulture); }
        }
    }
}
