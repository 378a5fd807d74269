/*
 * Passes each screen editor request on to a provider set after construction through
 * SetServiceProvider. While no provider is set, each forwarding member returns false, 0 or null,
 * or does nothing. The event members are the exception, because they never touch the provider.
 * Their handlers live in an event publisher created in the constructor, so subscribing and firing
 * work before any provider exists. The usual order is to construct the service with the package,
 * then call SetServiceProvider, after which forwarded calls take effect.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using EnvDTE;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;

using JALROTIX.CommonLibrary.Designtime.Events;
using JALROTIX.PVcReportViewerLibrary;

namespace JALROTIX.PVcScreenEditorPackage
{
    /// <summary>
    /// The interface members are implemented explicitly, so they can be called only through an
    /// IScreenEditorService reference and not through a ScreenEditorService variable.
    /// </summary>
    public class ScreenEditorService : IScreenEditorService, SScreenEditorService
    {
        /// <summary>
        /// This is the target of every forwarded call. It stays null until SetServiceProvider is
        /// called, and each forwarding member checks it for null before using it.
        /// </summary>
        private IScreenEditorService m_SvcProvider;
        private PVcScreenEditorPkgPackage m_Package;
        /// <summary>
        /// The publisher is created once in the constructor and never replaced, so handlers added
        /// through SubscribePVcScreenEditorEvent outlive any change of provider.
        /// </summary>
        private JALROTIX.CommonLibrary.Designtime.Events.PVcScreenEditorEventPublisher m_PVcScreenEditorEventPublisher;

        public ScreenEditorService(PVcScreenEditorPkgPackage package)
        {
            m_Package = package;
            m_PVcScreenEditorEventPublisher = new JALROTIX.CommonLibrary.Designtime.Events.PVcScreenEditorEventPublisher();
        }

        /// <summary>
        /// This replaces the provider in place, and passing null sends the forwarding members back
        /// to their defaults. Event subscriptions are left untouched.
        /// </summary>
        public void SetServiceProvider(IScreenEditorService svcProvider)
        {
            m_SvcProvider = svcProvider;
        }

        bool IScreenEditorService.ShowScreen(int screenNum)
        {
            // The && short-circuit returns false without calling anything when no provider is set,
            // and the other bool members below follow the same pattern.
            return m_SvcProvider != null && m_SvcProvider.ShowScreen(screenNum);
        }
        bool IScreenEditorService.DeleteScreen(int screenNum)
        {
            return m_SvcProvider != null && m_SvcProvider.DeleteScreen(screenNum);
        }

        bool IScreenEditorService.SetScreenName(int screenNum, string screenName)
        {
            return m_SvcProvider != null && m_SvcProvider.SetScreenName(screenNum, screenName);
        }

        /// <summary>
        /// With no provider this call does nothing and reports nothing, just like FlashDevice and
        /// TrackNodeSelection.
        /// </summary>
        void IScreenEditorService.ShowGrid()
        {
            if (m_SvcProvider != null)
                m_SvcProvider.ShowGrid();
        }
        bool IScreenEditorService.IsGridVisible()
        {
            return m_SvcProvider != null && m_SvcProvider.IsGridVisible();
        }

        bool IScreenEditorService.AlignLeft()
        {
            return m_SvcProvider != null && m_SvcProvider.AlignLeft();
        }
        bool IScreenEditorService.AlignRight()
        {
            return m_SvcProvider != null && m_SvcProvider.AlignRight();
        }
        bool IScreenEditorService.AlignTop()
        {
            return m_SvcProvider != null && m_SvcProvider.AlignTop();
        }
        bool IScreenEditorService.AlignBottom()
        {
            return m_SvcProvider != null && m_SvcProvider.AlignBottom();
        }
        bool IScreenEditorService.AlignCenters()
        {
            return m_SvcProvider != null && m_SvcProvider.AlignCenters();
        }
        bool IScreenEditorService.AlignMiddles()
        {
            return m_SvcProvider != null && m_SvcProvider.AlignMiddles();
        }
        bool IScreenEditorService.CanAlign()
        {
            return m_SvcProvider != null && m_SvcProvider.CanAlign();
        }
        bool IScreenEditorService.DistributeHorizontally()
        {
            return m_SvcProvider != null && m_SvcProvider.DistributeHorizontally();
        }
        bool IScreenEditorService.DistributeVertically()
        {
            return m_SvcProvider != null && m_SvcProvider.DistributeVertically();
        }
        bool IScreenEditorService.CanDistribute()
        {
            return m_SvcProvider != null && m_SvcProvider.CanDistribute();
        }
        bool IScreenEditorService.BringToFront()
        {
            return m_SvcProvider != null && m_SvcProvider.BringToFront();
        }
        bool IScreenEditorService.SendToBack()
        {
            return m_SvcProvider != null && m_SvcProvider.SendToBack();
        }
        bool IScreenEditorService.BringForward()
        {
            return m_SvcProvider != null && m_SvcProvider.BringForward();
        }
        bool IScreenEditorService.SendBackward()
        {
            return m_SvcProvider != null && m_SvcProvider.SendBackward();
        }
        bool IScreenEditorService.CanReOrder()
        {
            return m_SvcProvider != null && m_SvcProvider.CanReOrder();
        }
        bool IScreenEditorService.ZoomIn()
        {
            return m_SvcProvider != null && m_SvcProvider.ZoomIn();
        }
        bool IScreenEditorService.ZoomOut()
        {
            return m_SvcProvider != null && m_SvcProvider.ZoomOut();
        }
        bool IScreenEditorService.CanZoomIn()
        {
            return m_SvcProvider != null && m_SvcProvider.CanZoomIn();
        }
        bool IScreenEditorService.CanZoomOut()
        {
            return m_SvcProvider != null && m_SvcProvider.CanZoomOut();
        }
        bool IScreenEditorService.ShowUDOLib(bool bShow)
        {
            return m_SvcProvider != null && m_SvcProvider.ShowUDOLib(bShow);
        }
        bool IScreenEditorService.RefreshUDOLib()
        {
            return m_SvcProvider != null && m_SvcProvider.RefreshUDOLib();
        }
        bool IScreenEditorService.AddUDOToLibrary()
        {
            return m_SvcProvider != null && m_SvcProvider.AddUDOToLibrary();
        }
        int IScreenEditorService.GetSelectedPanelDeviceCount()
        {
            if (m_SvcProvider != null)
                return m_SvcProvider.GetSelectedPanelDeviceCount();
            // Returning 0 when no provider is set gives the same result as having no devices
            // selected.
            return 0;
        }
        bool IScreenEditorService.CreateUDO(int udoId)
        {
            return m_SvcProvider != null && m_SvcProvider.CreateUDO(udoId);
        }

        void IScreenEditorService.FlashDevice(int deviceId)
        {
            if(m_SvcProvider != null)
                m_SvcProvider.FlashDevice(deviceId);
        }

        void IScreenEditorService.GetScreenReportData(out List<ScreenReportData> listScreenData)
        {
            // An out parameter must be assigned on every path, so it is set to null first. Callers
            // therefore get null when no provider is set and must check before iterating.
            listScreenData = null;
            if (m_SvcProvider != null)
                m_SvcProvider.GetScreenReportData(out listScreenData);
        }

        void IScreenEditorService.SubscribePVcScreenEditorEvent<T>(PVcScreenEditorEventType eventType, EventHandler<T> handler)
        {
            switch (eventType)
            {
                case PVcScreenEditorEventType.PanelDeviceSelectionChanged:
                    // The as cast succeeds only when the handler's runtime delegate type is
                    // EventHandler<EventArgs>, which means T is EventArgs itself. For any other T,
                    // eh is null and the handler is dropped without an error.
                    EventHandler<EventArgs> eh = handler as EventHandler<EventArgs>;
                    if (eh != null)
                        m_PVcScreenEditorEventPublisher.PanelDeviceSelectionChangedEvent += eh;
                    break;
            }
        }

        /// <summary>
        /// This uses the same cast as SubscribePVcScreenEditorEvent, so it can only remove handlers
        /// that method was able to add.
        /// </summary>
        void IScreenEditorService.UnsubscribePVcScreenEditorEvent<T>(PVcScreenEditorEventType eventType, EventHandler<T> handler)
        {
            switch (eventType)
            {
                case PVcScreenEditorEventType.PanelDeviceSelectionChanged:
                    EventHandler<EventArgs> eh = handler as EventHandler<EventArgs>;
                    if (eh != null)
                        m_PVcScreenEditorEventPublisher.PanelDeviceSelectionChangedEvent -= eh;
                    break;
            }
        }

        /// <summary>
        /// The event is raised through the publisher directly without consulting the provider, so
        /// it fires to subscribers even while no provider is set.
        /// </summary>
        void IScreenEditorService.FirePanelDeviceSelectionChangedEvent()
        {
            m_PVcScreenEditorEventPublisher.FirePanelDeviceSelectionChangedEvent();
        }

        /// <summary>
        /// This forwards the hierarchy and item ID unchanged whenever a provider is set.
        /// </summary>
        void IScreenEditorService.TrackNodeSelection(IVsHierarchy hierarchy, uint itemId)
        {
            if (m_SvcProvider != null)
                m_SvcProvider.TrackNodeSelection(hierarchy, itemId);
        }
    }
}
