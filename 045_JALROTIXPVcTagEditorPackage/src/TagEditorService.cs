/*
 * Exposes the tag editor tool window to other packages through a service interface, and routes
 * each call to the package's single TagEditorToolWindow instance (id 0) and its TagEditorControl.
 * Most members ask FindToolWindow to create the window if needed, and throw NotSupportedException
 * when no window or frame results. Data requests are forwarded to the control as out lists. A
 * private publisher holds the handlers for the tag-address double-click event, which callers
 * subscribe to, unsubscribe from and fire through this service.
 */
using System;
using System.Windows;
using JALROTIX.PVcBridgePackage.Interfaces;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using JALROTIX.PVcReportViewerLibrary;
using JALROTIX.PVcTagEditorPackage.VM;
using JALROTIX.CommonLibrary.Designtime.Events;

namespace JALROTIX.PVcTagEditorPackage
{
    public class TagEditorService : ITagEditorService, STagEditorService
    {
        #region Constructor
        /// <summary>
        /// The package is kept for locating the tool window later, and the event publisher lives as
        /// long as this service.
        /// </summary>
        public TagEditorService(PVcTagEditorPackagePackage package)
        {            
            m_Package = package;
            m_PVcTagEditorEventPublisher = new PVcTagEditorEventPublisher();
        }
        #endregion        

        #region ITagEditorService Member
        void ITagEditorService.OpenTagEditor()
        {
            // Passing true creates the window on first use, so opening always yields the same
            // instance 0.
            TagEditorToolWindow window = this.m_Package.FindToolWindow(typeof(TagEditorToolWindow), 0, true) as TagEditorToolWindow;
            if ((window == null) || (window.Frame == null))
            {
                throw new System.NotSupportedException(Resources.CanNotCreateWindow);
            }
            IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
            // ThrowOnFailure turns a failing HRESULT from Show into an exception, so node tracking
            // below is skipped if the frame cannot be displayed.
            ErrorHandler.ThrowOnFailure(windowFrame.Show());

            // The project organizer service is optional: without it the window is shown but does
            // not follow any hierarchy selection.
            IPVcPrjOrgService pvcPrjOrgBrowserService =
                Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (pvcPrjOrgBrowserService != null)
            {
                IVsHierarchy srvHierarchy = null;
                uint srvItemId = 0;

                // Only the server hierarchy root is requested; its hierarchy and item id tell the
                // window which node selection to track.
                pvcPrjOrgBrowserService.GetNodeHierarchy(PVcNodeHierarchy.PVcServerHierarchy,
                                                                          out srvHierarchy,
                                                                          out srvItemId);
                if (window != null)
                {
                    window.TrackNodeSelection(srvHierarchy, srvItemId);
                }
            }
        }

        void ITagEditorService.CloseTagEditor()
        {
            // Passing false means closing never creates a window; if none exists, nothing happens.
            ToolWindowPane window = this.m_Package.FindToolWindow(typeof(TagEditorToolWindow), 0, false);
            if (window != null)
            {
                IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
                ErrorHandler.ThrowOnFailure(windowFrame.Hide());
            }
        }

        /// <summary>
        /// Only PVcTagAddressDoubleClicked is handled. The handler is attached only if it casts to
        /// EventHandler&lt;TagEventArgs&gt;; any other handler type, or any other event type, is
        /// ignored without error.
        /// </summary>
        void ITagEditorService.SubscribePVcTagEditorEvent<EventArgs>(
            PVcTagEditorEventType eventType, EventHandler<EventArgs> handler)
        {
            switch (eventType)
            {
                case PVcTagEditorEventType.PVcTagAddressDoubleClicked:
                    EventHandler<TagEventArgs> tagHamdler = handler as EventHandler<TagEventArgs>;
                    if (tagHamdler != null)
                        m_PVcTagEditorEventPublisher.TagAddressDoubleClickedEvent += tagHamdler;
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// Detaches the same way subscription attaches, so a handler of another argument type is
        /// silently left alone.
        /// </summary>
        void ITagEditorService.UnsubscribePVcTagEditorEvent<EventArgs>(
            PVcTagEditorEventType eventType, EventHandler<EventArgs> handler)
        {
            switch (eventType)
            {
                case PVcTagEditorEventType.PVcTagAddressDoubleClicked:
                    EventHandler<TagEventArgs> tagHandler = handler as EventHandler<TagEventArgs>;
                    if (tagHandler != null)
                        m_PVcTagEditorEventPublisher.TagAddressDoubleClickedEvent -= tagHandler;
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// Raises the double-click event on every handler registered through
        /// SubscribePVcTagEditorEvent.
        /// </summary>
        void ITagEditorService.FireTagAddressDoubleClickedEvent(int tagId, string tagName)
        {
            m_PVcTagEditorEventPublisher.FireTagAddressDoubleClickedEvent(tagId, tagName);
        }

        /// <summary>
        /// Creates the window if needed so the value can be written even when the editor has not
        /// been opened yet; if the pane's content is not a TagEditorControl, the call does nothing.
        /// </summary>
        void ITagEditorService.SetTagValue(int tagId, string tagDataType, string tagAddress)
        {
            TagEditorToolWindow window = this.m_Package.FindToolWindow(typeof(TagEditorToolWindow), 0, true) as TagEditorToolWindow;
            if ((window == null) || (window.Frame == null))
            {
                throw new System.NotSupportedException(Resources.CanNotCreateWindow);
            }

            TagEditorControl control = window.Window as TagEditorControl;
            if (control != null)
            {
                control.SetTagValue(tagId, tagDataType, tagAddress);
            }
        }

        /// <summary>
        /// Asks the editor control to flash the row for tagId; like SetTagValue it may create the
        /// window but does not show it.
        /// </summary>
        void ITagEditorService.ValidationFlash(int tagId)
        {
            TagEditorToolWindow window = this.m_Package.FindToolWindow(typeof(TagEditorToolWindow), 0, true) as TagEditorToolWindow;
            if ((window == null) || (window.Frame == null))
            {
                throw new System.NotSupportedException(Resources.CanNotCreateWindow);
            }

            TagEditorControl control = window.Window as TagEditorControl;
            if (control != null)
            {
                control.Flash(tagId);
            }
        }

        void ITagEditorService.GetExternalTags(out System.Collections.Generic.List<VMExtTag> extTags)
        {
            // Set before any check so the out parameter is null when the window content is not a
            // TagEditorControl.
            extTags = null;
            TagEditorToolWindow window = this.m_Package.FindToolWindow(typeof(TagEditorToolWindow), 0, true) as TagEditorToolWindow;
            if ((window == null) || (window.Frame == null))
            {
                throw new System.NotSupportedException(Resources.CanNotCreateWindow);
            }

            TagEditorControl control = window.Window as TagEditorControl;
            if (control != null)
            {
                control.GetExternalTags(out extTags);
            }
        }

        void ITagEditorService.GetMemoryTags(out System.Collections.Generic.List<VMMemTag> memTags)
        {
            memTags = null;
            TagEditorToolWindow window = this.m_Package.FindToolWindow(typeof(TagEditorToolWindow), 0, true) as TagEditorToolWindow;
            if ((window == null) || (window.Frame == null))
            {
                throw new System.NotSupportedException(Resources.CanNotCreateWindow);
            }

            TagEditorControl control = window.Window as TagEditorControl;
            if (control != null)
            {
                control.GetMemoryTags(out memTags);
            }
        }

        void ITagEditorService.GetGlobalTags(out System.Collections.Generic.List<VMGlobalConn> globTags)
        {
            globTags = null;
            TagEditorToolWindow window = this.m_Package.FindToolWindow(typeof(TagEditorToolWindow), 0, true) as TagEditorToolWindow;
            if ((window == null) || (window.Frame == null))
            {
                throw new System.NotSupportedException(Resources.CanNotCreateWindow);
            }

            TagEditorControl control = window.Window as TagEditorControl;
            if (control != null)
            {
                control.GetGlobalTags(out globTags);
            }
        }

        /// <summary>
        /// Builds report rows by copying view-model tags into report data objects. The three lists
        /// are created up front, so they are empty rather than null when the control is missing.
        /// The exception, if any, is still thrown after they are assigned.
        /// </summary>
        void ITagEditorService.GetTagReportData(
        out System.Collections.Generic.List<ExternalTagReportData> externalTags,
        out System.Collections.Generic.List<MemoryTagReportData> memoryTags,
        out System.Collections.Generic.List<GlobalConnReportData> globalTags)
        {
            externalTags = new System.Collections.Generic.List<ExternalTagReportData>();
            memoryTags = new System.Collections.Generic.List<MemoryTagReportData>();
            globalTags = new System.Collections.Generic.List<GlobalConnReportData>();

            TagEditorToolWindow window = this.m_Package.FindToolWindow(typeof(TagEditorToolWindow), 0, true) as TagEditorToolWindow;
            if ((window == null) || (window.Frame == null))
            {
                throw new System.NotSupportedException(Resources.CanNotCreateWindow);
            }

            TagEditorControl control = window.Window as TagEditorControl;
            if (control != null)
            {
                System.Collections.Generic.List<VMExtTag> vmExtTags;
                control.GetExternalTags(out vmExtTags);
                // Each external tag is copied field by field, including its raw and scaled ranges,
                // so the report stays independent of later edits to the view-model objects.
                foreach (VMExtTag vmTag in vmExtTags)
                {
                    ExternalTagReportData tag = new ExternalTagReportData();
                    tag.AccessType = vmTag.AccessType;
                    tag.Address = vmTag.Address;
                    tag.Controller = vmTag.Controller;
                    tag.Description = vmTag.Description;
                    tag.MaxValue = vmTag.MaxValue;
                    tag.MinValue = vmTag.MinValue;
                    tag.Name = vmTag.Name;
                    tag.RawMax = vmTag.RawMax;
                    tag.RawMin = vmTag.RawMin;
                    tag.Scaling = vmTag.Scaling;
                    tag.ScaledMax = vmTag.ScaledMax;
                    tag.ScaledMin = vmTag.ScaledMin;
                    tag.Type = vmTag.Type;
                    tag.UpdateRate = vmTag.UpdateRate;
                    externalTags.Add(tag);
                }

                System.Collections.Generic.List<VMMemTag> vmMemTags;
                control.GetMemoryTags(out vmMemTags);
                foreach (VMMemTag vmTag in vmMemTags)
                {
                    MemoryTagReportData tag = new MemoryTagReportData();
                    tag.Description = vmTag.Description;
                    // The initial value is turned into text with ToString, so the report shows its
                    // default string form.
                    tag.InitialValue = vmTag.InitialValue.ToString();
                    tag.Name = vmTag.Name;
                    tag.Retentive = vmTag.Retentive;
                    tag.Type = vmTag.Type;
                    memoryTags.Add(tag);
                }

                System.Collections.Generic.List<VMGlobalConn> vmGlobalTags;
                control.GetGlobalTags(out vmGlobalTags);
                foreach (VMGlobalConn vmTag in vmGlobalTags)
                {
                    // Global connections carry only access type, source, destination and system
                    // tag into the report.
                    GlobalConnReportData tag = new GlobalConnReportData();
                    tag.AccessType = vmTag.AccessType;
                    tag.DestTag = vmTag.DestTag;
                    tag.SourceTag = vmTag.SourceTag;
                    tag.SystemTag = vmTag.SystemTag;
                    globalTags.Add(tag);
                }
            }
        }

        void ITagEditorService.AddExternalTag(out string strTagName)
        {
            // Starts as an empty string, so callers get an empty name instead of null when no
            // TagEditorControl is present.
            strTagName = string.Empty;
            TagEditorToolWindow window = this.m_Package.FindToolWindow(typeof(TagEditorToolWindow), 0, true) as TagEditorToolWindow;
            if ((window == null) || (window.Frame == null))
            {
                throw new System.NotSupportedException(Resources.CanNotCreateWindow);
            }
            TagEditorControl control = window.Window as TagEditorControl;
            if (control != null)
            {
                control.AddExternalTag(out strTagName);
            }
        }
        #endregion        

        #region Private Member
        /// <summary>
        /// Set once by the constructor; every window lookup goes through this package.
        /// </summary>
        private PVcTagEditorPackagePackage m_Package = null;     
        private PVcTagEditorEventPublisher m_PVcTagEditorEventPublisher;
        #endregion
    }
}
