// Stand-in for the DeviceLogix editor, the outside COM server "LongTermDeviceLogixPlugIn.DLXPlugIn.1"
// that BRIROTO.DeviceLogix drives. It has no editor window and no device link: it keeps the logic
// bytes it is given (the editor's program), copies them to its own device memory on a download and
// back on an upload, and compares real bytes.
namespace LongTermDeviceLogixPlugIn
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using BRIROTO.DeviceLogix;
    using ElnoVan;

    public sealed class DLXPlugIn : IDlxPlugIn, IPersistStream, IObjectWithSite, IExmCipEvents
    {
        private byte[] m_program = new byte[0];
        private byte[] m_device = new byte[0];
        private bool m_online;
        private object m_site;

        private static byte[] ReadAll(IMfcStream stream)
        {
            var bytes = new List<byte>();
            var buffer = new byte[4096];
            uint read;
            do
            {
                stream.Read(buffer, (uint)buffer.Length, out read);
                bytes.AddRange(buffer.Take((int)read));
            } while (read > 0);
            return bytes.ToArray();
        }

        private static HResult CopyOut(byte[] bytes, out uint length, out IntPtr data)
        {
            length = (uint)bytes.Length;
            data = Marshal.AllocCoTaskMem(Math.Max(bytes.Length, 1));
            Marshal.Copy(bytes, 0, data, bytes.Length);
            return HResult.S_OK;
        }

        // IDlxPlugIn
        public HResult ProposeIdentityChange(IDlxCapabilities proposedDeviceSite) { return HResult.S_OK; }
        public HResult ChangeIdentity() { return HResult.S_OK; }

        public HResult SetOnlineMode(int onlineMode, IExmCipComms cipComms)
        {
            m_online = onlineMode != 0;
            return HResult.S_OK;
        }

        public HResult SetReadWriteMode(READWRITE_POLICY policy) { return HResult.S_OK; }

        public HResult IsOnlineDirty()
        {
            return m_program.SequenceEqual(m_device) ? HResult.s_False : HResult.S_OK;
        }

        public HResult Upload()
        {
            if (!m_online) return HResult.s_Fail;
            m_program = (byte[])m_device.Clone();
            return HResult.S_OK;
        }

        public HResult Download(DownloadType downloadType)
        {
            if (!m_online) return HResult.s_Fail;
            m_device = (byte[])m_program.Clone();
            return HResult.S_OK;
        }

        public HResult ApplyPropPageChanges(int needDownload) { return HResult.S_OK; }
        public HResult CancelPropPageChanges() { return HResult.S_OK; }
        public HResult GetConfigData(out uint length, out IntPtr data) { return CopyOut(m_program, out length, out data); }
        public HResult GetPaddedConfigData(out uint length, out IntPtr data) { return CopyOut(m_program, out length, out data); }
        public HResult ClientInsureConfigurationInSynch(int clientInsureConfigInsynch) { return HResult.S_OK; }
        public HResult RequestReport(IMfcStream stream) { return HResult.E_NOTIMPL; }
        public HResult SaveUnverifiedDataHandling(UnverifiedDataHandling handlingOperation) { return HResult.S_OK; }

        public HResult GetCommsEventObject(out IExmCipEvents cipEvents)
        {
            cipEvents = this;
            return HResult.S_OK;
        }

        public HResult AddDeviceLogixPageContent(IntPtr hwndParent, RECT pos) { return HResult.E_NOTIMPL; }
        public HResult StartEditor() { return HResult.S_OK; }
        public HResult BringEditorToForeground() { return HResult.S_OK; }
        public HResult UnloadEditor() { return HResult.S_OK; }
        public HResult VerifyConfig() { return HResult.S_OK; }
        public HResult ShowDeviceLogixPageHelp() { return HResult.E_NOTIMPL; }

        public HResult CompareMultipleDeviceStream(IMfcStream stream1, IMfcStream stream2, CompareType compareType, out CompareResult compareResult)
        {
            byte[] first = ReadAll(stream1);
            byte[] second = compareType == CompareType.CompareOnlineDeviceWithStream ? m_device : ReadAll(stream2);
            int same = first.SequenceEqual(second) ? 1 : 0;
            compareResult = new CompareResult { isLogicSame = same, isValueSame = same, isScreenFormatSame = same };
            return HResult.S_OK;
        }

        public HResult CompareDeviceConfigWithDefaultValue()
        {
            return m_program.Length == 0 ? HResult.S_OK : HResult.s_False;
        }

        public HResult SetCommAndNetworkOverride(int flag) { return HResult.S_OK; }
        public HResult DisableControlsOnReadOnly(int disableControl) { return HResult.S_OK; }

        public HResult LoadConfig(IID clsidOldApplet, IMfcStream stream)
        {
            m_program = ReadAll(stream);
            return HResult.S_OK;
        }

        public HResult UseScreenFormatADRData(int useSFAdrData) { return HResult.S_OK; }

        public HResult GetDeviceLogixCapabilitiesBlob(out uint length, out IntPtr dlxCapabilities)
        {
            return CopyOut(new byte[0], out length, out dlxCapabilities);
        }

        // IPersistStream
        public int GetClassID(out Guid pClassID)
        {
            pClassID = typeof(DLXPlugIn).GUID;
            return 0;
        }

        public int IsDirty() { return (int)IsOnlineDirty(); }

        public void Load(IMfcStream pstm)
        {
            m_program = ReadAll(pstm);
        }

        public void Save(IMfcStream pstm, int fClearDirty)
        {
            uint written;
            pstm.Write(m_program, (uint)m_program.Length, out written);
        }

        public void GetSizeMax(ulong[] pcbSize)
        {
            pcbSize[0] = (ulong)m_program.Length;
        }

        // IObjectWithSite
        public void SetSite(object pUnkSite) { m_site = pUnkSite; }

        public void GetSite(ref Guid riid, out IntPtr ppvSite)
        {
            ppvSite = m_site == null ? IntPtr.Zero : Marshal.GetIUnknownForObject(m_site);
        }

        // IExmCipEvents: the responses to the editor's own CIP requests
        public HResult TransmitResponse(uint msgId, uint status, ushort respDataLen, byte[] respDataBuffer, ushort cipGenErrorCode, ushort cipAddErrorCode, string errorString)
        {
            return HResult.S_OK;
        }
    }
}
