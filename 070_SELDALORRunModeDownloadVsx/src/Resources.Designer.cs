namespace SELDALOR.RunModeDownload.Vsx
{
    /// <summary>
    /// A strongly-typed resource class for the run-mode toolbar icons (in and out of run-mode change and test logic).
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
                    resourceMan = new global::System.Resources.ResourceManager("SELDALOR.RunModeDownload.Vsx.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap InRmd
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("InRmd"); }
        }

        internal static global::System.Drawing.Bitmap ExitRmd
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("ExitRmd"); }
        }

        internal static global::System.Drawing.Bitmap EnterTestLogic
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("EnterTestLogic"); }
        }

        internal static global::System.Drawing.Bitmap ExitTestLogic
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("ExitTestLogic"); }
        }
    }
}
