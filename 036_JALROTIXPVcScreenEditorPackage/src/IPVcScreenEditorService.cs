/*
 * Declares the screen editor service contract. It covers commands for screens, the grid,
 * alignment, distribution, stacking order, zoom, the UDO library and device flashing, and most of
 * them return a bool. It pairs the layout commands with Can* queries that report whether they are
 * possible, and lets callers subscribe to editor events chosen by a PVcScreenEditorEventType
 * value.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;
using JALROTIX.PVcReportViewerLibrary;

namespace JALROTIX.PVcScreenEditorPackage
{
    /// <summary>
    /// Interface definition of Screeneditor service
    /// </summary>
    [System.Runtime.InteropServices.Guid("D11E213D-6BCF-40c4-8EB4-27ABEB33425A")]
    public interface IScreenEditorService
    {
        /// <summary>
        /// Each screen is addressed by its integer screen number.
        /// </summary>
        bool ShowScreen(int screenNum);
        bool DeleteScreen(int screenNum);
        bool SetScreenName(int screenNum, string screenName);
        void ShowGrid();
        bool IsGridVisible();

        bool AlignLeft();
        bool AlignRight();
        bool AlignTop();
        bool AlignBottom();
        bool AlignCenters();
        bool AlignMiddles();
        bool CanAlign();

        bool DistributeHorizontally();
        bool DistributeVertically();
        bool CanDistribute();

        bool BringToFront();
        bool BringForward();
        bool SendToBack();
        bool SendBackward();
        bool CanReOrder();

        bool ZoomIn();
        bool ZoomOut();
        bool CanZoomIn();
        bool CanZoomOut();
        bool ShowUDOLib(bool bShow);
        bool RefreshUDOLib();

        bool AddUDOToLibrary();
        int GetSelectedPanelDeviceCount();
        bool CreateUDO(int udoId);
        /// <summary>
        /// The eventType value picks which event the handler is attached to, and T is the
        /// event-args type that handler expects.
        /// </summary>
        void SubscribePVcScreenEditorEvent<T>(PVcScreenEditorEventType eventType, System.EventHandler<T> handler) where T : System.EventArgs;
        void UnsubscribePVcScreenEditorEvent<T>(PVcScreenEditorEventType eventType, System.EventHandler<T> handler) where T : System.EventArgs;
        void FirePanelDeviceSelectionChangedEvent();

        void FlashDevice(int deviceId);

        /// <summary>
        /// The report data comes back through the out parameter instead of a return value.
        /// </summary>
        void GetScreenReportData(out List<ScreenReportData> listScreenData);
        void TrackNodeSelection(IVsHierarchy hierarchy, uint itemId);
    }

    //enum define for Screen events
    public enum PVcScreenEditorEventType
    {
        /// <summary>
        /// This is the only member, and it is pinned to 0, so default(PVcScreenEditorEventType) is
        /// PanelDeviceSelectionChanged.
        /// </summary>
        PanelDeviceSelectionChanged = 0,
    }
}
