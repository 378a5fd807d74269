/*
 * Marks an ACF tree node as the current selection in Visual Studio's selection tracking.
 * SelectAndTrack returns without effect when the node has no IVsHierarchy or no tracker is given;
 * otherwise it passes a COM pointer to the hierarchy and the node's item id to the tracker.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using ZalveLia.Acf;
using ZalveLia.Acf.Core.Authoring;
using Microsoft.VisualStudio;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    public class ToolWindowTrack
    {
        public static void SelectAndTrack(IVsTrackSelectionEx trackSelEx, IAcfTreeNode node)
        {
            IVsHierarchy hierarchy = node.Hierarchy as IVsHierarchy;
            if (null == hierarchy)
                return;

            if (null == trackSelEx)
                return;

            IntPtr pHierarchy = IntPtr.Zero;

            try
            {
                // OnSelectChangeEx takes the hierarchy as a raw COM interface pointer, and this
                // call adds a reference that must be released afterwards.
                pHierarchy = Marshal.GetComInterfaceForObject(hierarchy, typeof(IVsHierarchy));

                // SELCONTAINER_DONTCHANGE keeps the current selection container; only the
                // hierarchy and item are reported.
                trackSelEx.OnSelectChangeEx(pHierarchy, node.ItemId, null, VSConstants.SELCONTAINER_DONTCHANGE);

            }
            finally
            {
                if (pHierarchy != IntPtr.Zero)
                {
                    // Releasing in finally drops the reference even when OnSelectChangeEx throws.
                    Marshal.Release(pHierarchy);
                }
            }
        }
    }
}
