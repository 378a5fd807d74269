/*
 * Callbacks a catalog receives when a tree item drag begins or ends, or when a node is selected.
 */
using System.Windows.Forms;

namespace SELDALOR.CatalogService
{
    public interface IDeviceCatalogDragEvents
    {
        void BeginDragEventRaised(ItemDragEventArgs e);
        
        void EndDragEventRaised(ItemDragEventArgs e);

        void ItemAfterSelectEventRaised(TreeViewEventArgs e);
    }
}
