/*
 * Extends the catalog contract with an update notification, clipboard checking and pasting, and
 * tree drag and selection callbacks.
 */
using System;
using System.Windows.Forms;

namespace SELDALOR.CatalogService
{
    public interface IDeviceCatalog2 : IDeviceCatalog, IDeviceCatalogDragEvents
    {
        event EventHandler<EventArgs> CatalogUpdated;

        bool CanUseClipboardData(IDataObject clipboardData);

        void SetClipboardData(IDataObject clipboardData);
    }
}
