/*
 * Declares what the tag editor package offers other packages. Callers can open and close the
 * editor and subscribe handlers to editor events by PVcTagEditorEventType. They can push a tag
 * value or a validation flash to a tag by id, and read the external, memory and global tag lists
 * or report data through out parameters.
 */
namespace JALROTIX.PVcTagEditorPackage
{
    using System;
    using System.Ext;
    using System.Runtime.InteropServices;
    using System.Collections.Generic;

    using Microsoft.VisualStudio.Shell.Interop;

    using JALROTIX.PVcTagEditorPackage.VM;
    using JALROTIX.PVcReportViewerLibrary;

    /// <summary>
    /// The fixed GUID gives the interface a stable COM identity.
    /// </summary>
    [Guid("55459F81-5634-425b-8F67-92447C8CAD07")]
    public interface ITagEditorService
    {
        void OpenTagEditor();

        void CloseTagEditor();

        void SubscribePVcTagEditorEvent<T>(PVcTagEditorEventType eventType, EventHandler<T> handler) where T : EventArgs;

        void UnsubscribePVcTagEditorEvent<T>(PVcTagEditorEventType eventType, EventHandler<T> handler) where T : EventArgs;

        void FireTagAddressDoubleClickedEvent(int tagId, string tagName);

        void SetTagValue(int tagId, string tagDataType, string tagAddress);

        void ValidationFlash(int tagId);

        void GetExternalTags(out List<VMExtTag> extTags);

        void GetMemoryTags(out List<VMMemTag> memTags);

        void GetGlobalTags(out List<VMGlobalConn> globTags);

        void GetTagReportData(out List<ExternalTagReportData> externalTags, out List<MemoryTagReportData> memoryTags, out List<GlobalConnReportData> globalTags);

        void AddExternalTag(out string strTagName);
    }
}
