namespace SELDALOR.CommMenuAddin
{
    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("SELDALOR.CommMenuAddin.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string Communications
        {
            get { return ResourceManager.GetString("Communications"); }
        }

        internal static string CommunicationsToolTip
        {
            get { return ResourceManager.GetString("CommunicationsToolTip"); }
        }

        internal static string Configure
        {
            get { return ResourceManager.GetString("Configure"); }
        }

        internal static string ConfigureToolTip
        {
            get { return ResourceManager.GetString("ConfigureToolTip"); }
        }
    }
}
