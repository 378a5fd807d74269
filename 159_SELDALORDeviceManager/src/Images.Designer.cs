namespace SELDALOR.DeviceManager
{
    /// <summary>
    /// A strongly-typed resource class for the device node icons of the project tree, one for each node state.
    /// </summary>
    internal class Images
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("SELDALOR.DeviceManager.Images", typeof(Images).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap RADevice
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("RADevice"); }
        }

        internal static global::System.Drawing.Bitmap RADeviceCreating
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("RADeviceCreating"); }
        }

        internal static global::System.Drawing.Bitmap RADeviceOnline
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("RADeviceOnline"); }
        }

        internal static global::System.Drawing.Bitmap RADeviceFaulted
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("RADeviceFaulted"); }
        }

        internal static global::System.Drawing.Image RADeviceError
        {
            get { return (global::System.Drawing.Image)ResourceManager.GetObject("RADeviceError"); }
        }
    }
}
