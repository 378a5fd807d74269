/*
 * Each explicit IScreenEditorService member fetches the package's service through PackageService
 * and forwards its arguments unchanged; without such a service the call is silently dropped, so
 * subscriptions made then are not kept.
 */
namespace JALROTIX.PVcScreenEditorPackage
{
    using System;

    /// <summary>
    /// The screen editor events belong to the package's screen editor service: the pane hands
    /// subscriptions and its device selection changes on to it.
    /// </summary>
    public sealed partial class EditorPane
    {
        /// <summary>
        /// Not cached: each access asks the package again, and the as cast yields null when the
        /// service is absent or lacks IScreenEditorService.
        /// </summary>
        private IScreenEditorService PackageService
        {
            get { return ((IServiceProvider)m_Package).GetService(typeof(SScreenEditorService)) as IScreenEditorService; }
        }

        void IScreenEditorService.SubscribePVcScreenEditorEvent<T>(PVcScreenEditorEventType eventType, EventHandler<T> handler)
        {
            // Read once into a local so the null check and the call use the same instance.
            IScreenEditorService service = PackageService;
            if (service != null)
                service.SubscribePVcScreenEditorEvent(eventType, handler);
        }

        void IScreenEditorService.UnsubscribePVcScreenEditorEvent<T>(PVcScreenEditorEventType eventType, EventHandler<T> handler)
        {
            IScreenEditorService service = PackageService;
            if (service != null)
                service.UnsubscribePVcScreenEditorEvent(eventType, handler);
        }

        void IScreenEditorService.FirePanelDeviceSelectionChangedEvent()
        {
            IScreenEditorService service = PackageService;
            if (service != null)
                service.FirePanelDeviceSelectionChangedEvent();
        }
    }
}
