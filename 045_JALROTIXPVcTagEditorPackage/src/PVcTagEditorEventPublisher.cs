using System;
using JALROTIX.CommonLibrary.Designtime.Events;

namespace JALROTIX.PVcTagEditorPackage
{
    /// <summary>
    /// Tag editor events: an address cell of a tag was double-clicked.
    /// </summary>
    public class PVcTagEditorEventPublisher
    {
        public event EventHandler<TagEventArgs> TagAddressDoubleClickedEvent;

        public void FireTagAddressDoubleClickedEvent(int tagId, string tagName)
        {
            EventHelper.Fire(TagAddressDoubleClickedEvent, this, new TagEventArgs(tagId, tagName));
        }
    }

    /// <summary>
    /// Empty marker type used only as the service key for ITagEditorService.
    /// </summary>
    [System.Runtime.InteropServices.Guid("3B1A5E0C-8F42-4C67-9D2E-6A1F0B7C4D93")]
    public interface STagEditorService
    {
    }
}
