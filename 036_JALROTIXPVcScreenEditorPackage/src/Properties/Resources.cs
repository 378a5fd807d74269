namespace JALROTIX.PVcScreenEditorPackage.Properties
{
    using System.Drawing;

    /// <summary>
    /// Images of the screen editor package: the user-defined object icon of the object library
    /// (a blank placeholder image, embedded as Resources/UDO.png).
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap UDO
        {
            get
            {
                using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("JALROTIX.PVcScreenEditorPackage.Resources.UDO.png"))
                {
                    return new Bitmap(stream);
                }
            }
        }
    }
}
