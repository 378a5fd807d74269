/*
 * Implements the site interfaces the DeviceLogix editor calls back into for one drive module,
 * answering from its owning DpiDeviceLogix. The constructor derives a fixed device key from the
 * owner's module ID, and the editor later reads it along with the device description, the progress
 * dialog and the capabilities blob. Editor open and close reports go to EditorOpenChanged
 * subscribers and, on close, are also flagged on the owner. Data updates with validation stamp a
 * configuration change time. Several callbacks return E_NOTIMPL or S_OK without doing any work.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using BRIROTO.DeviceLogix;
using ElnoVan;
using BRIROTO.StdDrive.DPI.Node;
using System.Runtime.InteropServices;

namespace BRIROTO.StdDrive.DPI.DeviceLogix
{
    public class DeviceLogixOpenEventArgs : EventArgs
    {
        public bool IsEditorOpen { get; private set; }
        public DeviceLogixOpenEventArgs(bool isOpen)
        {
            IsEditorOpen = isOpen;
        }
    }

    [Guid("163FF7DC-19FB-4aaf-8757-774A6FE9A376")]
    [ClassInterface(ClassInterfaceType.None)]
    public class DpiDlxClientSite : IDlxMelvizaClientSite, IDlxPlugInSite, IDlxCapabilities
    {
        DpiDeviceLogix Owner { get; set; }
        TOPOLOGY_ASAKEY m_key;

        /// <summary>
        /// Subscriptions go into this field through the custom add and remove accessors;
        /// EditorLaunched is where it is raised.
        /// </summary>
        WeakEvent<DlxOpenEventArgs> m_editorOpenEvent = new WeakEvent<DlxOpenEventArgs>();
        public event EventHandler<DlxOpenEventArgs> EditorOpenChanged
        {
            [DebuggerStepThrough]
            add { m_editorOpenEvent.Add(value); }
            [DebuggerStepThrough]
            remove { m_editorOpenEvent.Remove(value); }
        }

        public IDlxProgressDlg DlxProgress { get; set; }

        public DpiDlxClientSite(DpiDeviceLogix owner, IDlxProgressDlg progress)
        {
            Owner = owner;
            m_key = new TOPOLOGY_ASAKEY();

            // The module ID is cast to DpiId for each part. productCode packs ConfigCode into the
            // high byte and FamilyCode into the low byte, so ConfigCode 0x12 and FamilyCode 0x34
            // give 0x1234. Major and minor versions are cut to one byte each.
            m_key.vendorId = (ushort)((Owner.Owner.ModuleID as DpiId).BrandCode);
            m_key.productType = 143;
            ushort prodCode = (ushort)((Owner.Owner.ModuleID as DpiId).ConfigCode << 8);
            prodCode += (byte)((Owner.Owner.ModuleID as DpiId).FamilyCode);
            m_key.productCode = prodCode;
            m_key.major = (byte)Owner.Owner.ModuleID.Version.Major;
            m_key.minor = (byte)Owner.Owner.ModuleID.Version.Minor;

            DlxProgress = progress;
        }

        public HResult ApplyOnlineEdit()
        {
            return HResult.E_NOTIMPL;
        }

        public HResult ApplyPropPageChanges()
        {
            return HResult.E_NOTIMPL;
        }

        public HResult DownloadChanges()
        {
            return HResult.E_NOTIMPL;
        }

        public HResult DownloadDevice()
        {
            return HResult.S_OK;
        }

        public HResult EditorLaunched(int status)
        {
            // Any non-zero status counts as open. A zero status marks the owner's editor as closed
            // before subscribers are told, so a handler already sees MyEditorWasClosed set.
            bool isOpen = status == 0 ? false : true;

            if (!isOpen)
            {
                Owner.MyEditorWasClosed = true;
            }

            m_editorOpenEvent.Invoke(this, new DlxOpenEventArgs(isOpen));
            return HResult.S_OK;
        }

        public HResult GetConfigParamData(out uint length, IntPtr configParamData)
        {
            length = 0;
            return HResult.S_OK;
        }

        public HResult GetDeviceContext(out string name)
        {
            name = Owner.DeviceInfo.DeviceDescription;
            return HResult.S_OK;
        }

        public HResult GetDeviceKey(out TOPOLOGY_ASAKEY deviceKey)
        {
            deviceKey = m_key;
            return HResult.S_OK;
        }

        public HResult GetLocale(out int lcid)
        {
            lcid = 0;
            return HResult.E_NOTIMPL;
        }

        public HResult GetProgressDlg(out IDlxProgressDlg progressDlg)
        {
            progressDlg = DlxProgress;
            return HResult.S_OK;
        }

        public HResult PromptForReadOnly(IntPtr hWndParent)
        {
            return HResult.E_NOTIMPL;
        }

        public HResult ReadIOAssemblyInfo(out short cnbSize, out short pnbSize)
        {
            cnbSize = 0;
            pnbSize = 0;
            return HResult.E_NOTIMPL;
        }

        public HResult UpdateData(int validate)
        {
            // Only a positive validate value records a change; zero or a negative value just
            // returns S_OK.
            if (validate > 0)
            {
                // do this here so that the IsComplete logic will work like
                // it has for other modules, by comparing the last config value
                // changed time here wit the last value written time in DpiNode
                Owner.DeviceInfo.ConfigValueChanged(DateTime.UtcNow);
            }
            return HResult.S_OK;
        }

        public HResult UploadDevice()
        {
            return HResult.S_OK;
        }

        public HResult GetDeviceLogixCapabilities(
                        string section,
                        string keyword,
                        out IEnumString enumFields)
        {
            enumFields = null;

            // Both paths return an error code and a null enumerator. Without a capabilities blob
            // the code returned depends on whether the owner is online; with one,
            // E_NO_NODE_DIAGLIST is returned.
            if (Owner.DeviceLogixCapabilities == null)
            {
                return (Owner.IsOnline) ? HResult.E_NO_NODE_ASBLAREA : HResult.E_NO_NODE_NODEFILE;
            }
            else
            {
                return HResult.E_NO_NODE_DIAGLIST;
            }
        }


        public HResult GetDeviceLogixCapabilitiesBlob(out uint length, out byte[] dlxCapablilities)
        {
            if (Owner.DeviceLogixCapabilities == null)
            {
                length = 0;
                dlxCapablilities = null;
                return HResult.S_OK;
            }
            else
            {
                // The owner's array is handed out by reference, so the editor reads the same
                // bytes. With no blob, the call still succeeds with length 0 and null data.
                dlxCapablilities = Owner.DeviceLogixCapabilities;
                length = (uint)Owner.DeviceLogixCapabilities.Length;
                return HResult.S_OK;
            }
        }
    }
}
