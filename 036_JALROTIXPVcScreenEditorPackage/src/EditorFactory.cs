namespace JALROTIX.PVcScreenEditorPackage
{
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell.Interop;

    /// <summary>
    /// Editor factory of screen documents (.cha): the document data and the view are one
    /// EditorPane showing the screen editor.
    /// </summary>
    [Guid(GuidList.guidPVcScreenEditorPkgEditorFactoryString)]
    public sealed class EditorFactory : IVsEditorFactory, IDisposable
    {
        private readonly PVcScreenEditorPkgPackage m_Package;
        private Microsoft.VisualStudio.Shell.ServiceProvider m_ServiceProvider;

        public EditorFactory(PVcScreenEditorPkgPackage package)
        {
            m_Package = package;
        }

        public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp)
        {
            m_ServiceProvider = new Microsoft.VisualStudio.Shell.ServiceProvider(psp);
            return VSConstants.S_OK;
        }

        public object GetService(Type serviceType)
        {
            return m_ServiceProvider == null ? null : m_ServiceProvider.GetService(serviceType);
        }

        /// <summary>Only the primary (default) logical view is supported.</summary>
        public int MapLogicalView(ref Guid rguidLogicalView, out string pbstrPhysicalView)
        {
            pbstrPhysicalView = null;
            return VSConstants.LOGVIEWID_Primary == rguidLogicalView ? VSConstants.S_OK : VSConstants.E_NOTIMPL;
        }

        public int Close()
        {
            return VSConstants.S_OK;
        }

        public int CreateEditorInstance(uint grfCreateDoc, string pszMkDocument, string pszPhysicalView, IVsHierarchy pvHier, uint itemid, IntPtr punkDocDataExisting,
            out IntPtr ppunkDocView, out IntPtr ppunkDocData, out string pbstrEditorCaption, out Guid pguidCmdUI, out int pgrfCDW)
        {
            ppunkDocView = IntPtr.Zero;
            ppunkDocData = IntPtr.Zero;
            pguidCmdUI = GuidList.guidPVcScreenEditorPkgEditorFactory;
            pgrfCDW = 0;
            pbstrEditorCaption = null;

            if ((grfCreateDoc & (VSConstants.CEF_OPENFILE | VSConstants.CEF_SILENT)) == 0)
            {
                return VSConstants.E_INVALIDARG;
            }
            // The pane is its own document data, so an existing document data can't be shared.
            if (punkDocDataExisting != IntPtr.Zero)
            {
                return VSConstants.VS_E_INCOMPATIBLEDOCDATA;
            }

            EditorPane newEditor = new EditorPane(m_Package);
            ppunkDocView = Marshal.GetIUnknownForObject(newEditor);
            ppunkDocData = Marshal.GetIUnknownForObject(newEditor);
            pbstrEditorCaption = string.Empty;
            return VSConstants.S_OK;
        }

        public void Dispose()
        {
            if (m_ServiceProvider != null)
            {
                m_ServiceProvider.Dispose();
                m_ServiceProvider = null;
            }
        }
    }

    /// <summary>
    /// The OLE service provider as the pane asks the automation object for a service: the
    /// interface comes back as an object.
    /// </summary>
    [ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IOleServiceProvider
    {
        [PreserveSig]
        int QueryService([In] ref Guid guidService, [In] ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppvObject);
    }

    /// <summary>
    /// Empty marker type used only as the service key for IScreenEditorService.
    /// </summary>
    [Guid("A7C4E2B9-1D36-4F85-9B0A-3E6F2C8D7514")]
    public interface SScreenEditorService
    {
    }

    /// <summary>
    /// The user-defined object library tool window: hosts UDOWindowControl.
    /// </summary>
    [Guid("6D2F8A41-C9B7-4E03-A5D8-1B4E7F0C9A62")]
    public class UserDefinedObjectToolWindow : Microsoft.VisualStudio.Shell.ToolWindowPane
    {
        private readonly UDOWindowControl m_Control;

        public UserDefinedObjectToolWindow()
            : base(null)
        {
            this.Caption = PVcScreenEditorPkgStrRes.UDOWindowTitle;
            m_Control = new UDOWindowControl(this);
        }

        public override System.Windows.Forms.IWin32Window Window
        {
            get { return m_Control; }
        }

        /// <summary>
        /// Reports a hierarchy item as the current selection so shell views follow it; a null
        /// hierarchy is ignored.
        /// </summary>
        public void TrackNodeSelection(IVsHierarchy hierarchy, uint itemId)
        {
            IVsTrackSelectionEx pTS = this.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.STrackSelection)) as IVsTrackSelectionEx;
            if (hierarchy != null && pTS != null)
            {
                IntPtr ppHier = Marshal.GetComInterfaceForObject(hierarchy, typeof(IVsHierarchy));
                try
                {
                    pTS.OnSelectChangeEx(ppHier, itemId, null, VSConstants.SELCONTAINER_DONTCHANGE);
                }
                finally
                {
                    Marshal.Release(ppHier);
                }
            }
        }
    }
}
