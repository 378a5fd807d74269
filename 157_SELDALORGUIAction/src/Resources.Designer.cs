namespace SELDALOR.GUI.Action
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
                    resourceMan = new global::System.Resources.ResourceManager("SELDALOR.GUI.Action.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string CanNotCreateWindow
        {
            get { return ResourceManager.GetString("CanNotCreateWindow"); }
        }

        internal static string ToolWindowTitle
        {
            get { return ResourceManager.GetString("ToolWindowTitle"); }
        }
    }
}
