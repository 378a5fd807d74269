using System;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using System.Security.Permissions;
using System.Drawing;
using stdole;
namespace SELDALOR.RunModeDownload.Vsx
{
    /// <summary>
    /// Derives from AxHost only to reach its protected static picture conversion helpers; it is
    /// never meant to host a control.
    /// </summary>
    public class RmdIconConverter : AxHost
    {
        /// <summary>
        /// Private so no instance is created; the empty CLSID string is just what the base
        /// constructor requires.
        /// </summary>
        private RmdIconConverter()
            : base(string.Empty)
        { }

        /// <summary>
        /// Converts an Image to an Ole Object that can be used by the Visual Studio Image manager.
        /// Requires use of ImageList.Images.AddStrip(), not ImageList.Images.Add().
        /// </summary>
        /// <param name="image">The image to Convert.</param>
        /// <returns>IPictureDisp</returns>
        [SecurityCritical, SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands", Justification = "Marked as SecurityCritical")]
        public static stdole.IPictureDisp GetIPictureDispFromImage(Image image)
        {
            // The returned object is cast to IPictureDisp, so images passed here must be strip
            // images added through AddStrip.
            try
            {
                return (stdole.IPictureDisp)(GetIPictureDispFromPicture(image));
            }
            catch (NotImplementedException)
            {
                // Mono has no OLE pictures (its AxHost throws): the buttons keep their icons there.
                return null;
            }
        }
    }
}
