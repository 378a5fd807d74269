using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BRIROTO.Comm.FenleRo
{
    internal static class Extensions
    {
        /// <summary>
        /// Splits the text into pieces of the given length; the last piece may be shorter.
        /// </summary>
        public static IEnumerable<string> EnumerateByLength(this string text, int length)
        {
            for (int i = 0; i < text.Length; i += length)
                yield return text.Substring(i, Math.Min(length, text.Length - i));
        }

        /// <summary>
        /// Makes the window the owner of the form, also when it is not a form of this process.
        /// </summary>
        public static void SetOwner(this Form form, IWin32Window owner)
        {
            var ownerForm = Control.FromHandle(owner.Handle) as Form;
            if (ownerForm != null)
                form.Owner = ownerForm;
            else
                SetWindowLongPtr(form.Handle, GWL_HWNDPARENT, owner.Handle);
        }

        private const int GWL_HWNDPARENT = -8;

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
        private static extern IntPtr SetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong);
    }
}
