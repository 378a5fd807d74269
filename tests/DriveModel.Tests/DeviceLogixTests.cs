using System;
using BRIROTO.DeviceLogix;
using ElnoVan;
using Xunit;

namespace DriveModel.Tests
{
    public class DeviceLogixTests
    {
        // The drive's side of the editor session, as the DPI drive model hands it in.
        class Client : IDeviceLogixClientInfo, IDlxMelvizaClientSite, IDlxProgressDlg
        {
            public byte[] Hlp;
            public IDlxMelvizaClientSite ClientSite { get { return this; } }
            public IDlxProgressDlg ProgressDialog { get { return this; } }
            public IExmCipComms CommAccess { get { return null; } }
            public void SetEditorLaunchedState(bool isEditorLaunched) { }
            public byte[] DeviceLogixHlpData { get { return Hlp; } }
            public bool IsMyEditorLaunched { get { return false; } }
            public bool AllowWrites { get { return true; } }
            public bool Online = true;
            public bool IsOnline { get { return Online; } }
            public event EventHandler<DlxOpenEventArgs> EditorOpenChanged { add { } remove { } }
            public HResult GetProgressDlg(out IDlxProgressDlg progressDlg) { progressDlg = this; return HResult.S_OK; }
            public HResult GetLocale(out int lcid) { lcid = 1033; return HResult.S_OK; }
            public HResult UploadDevice() { return HResult.S_OK; }
            public HResult DownloadDevice() { return HResult.S_OK; }
            public HResult ApplyPropPageChanges() { return HResult.S_OK; }
            public HResult GetConfigParamData(out uint length, IntPtr configParamData) { length = 0; return HResult.S_OK; }
            public HResult EditorLaunched(int status) { return HResult.S_OK; }
            public HResult DownloadChanges() { return HResult.S_OK; }
            public HResult ReadIOAssemblyInfo(out short cnbSize, out short pnbSize) { cnbSize = pnbSize = 0; return HResult.S_OK; }
            public HResult ApplyOnlineEdit() { return HResult.S_OK; }
            public HResult UpdateData(int validate) { return HResult.S_OK; }
            public HResult GetDeviceContext(out string name) { name = "drive"; return HResult.S_OK; }
            public HResult PromptForReadOnly(IntPtr hWndParent) { return HResult.S_OK; }
            public HResult GetDeviceKey(out TOPOLOGY_ASAKEY deviceKey) { deviceKey = default(TOPOLOGY_ASAKEY); return HResult.S_OK; }
            /// <summary>
            /// Capabilities come only as the one-byte blob below; the lookup by section and keyword
            /// reports E_NOTIMPL.
            /// </summary>
            public HResult GetDeviceLogixCapabilities(string section, string keyword, out IEnumString enumFields) { enumFields = null; return HResult.E_NOTIMPL; }
            public HResult GetDeviceLogixCapabilitiesBlob(out uint length, out byte[] dlxCapablilities) { dlxCapablilities = new byte[] { 1 }; length = 1; return HResult.S_OK; }
            public HResult SetRange(uint min, uint max) { return HResult.S_OK; }
            public HResult Show(IntPtr hwndParent) { return HResult.S_OK; }
            public HResult Hide() { return HResult.S_OK; }
            public HResult Step() { return HResult.S_OK; }
            public HResult SetMessage(string message) { return HResult.S_OK; }
            public HResult SetCaption(string title) { return HResult.S_OK; }
            public HResult SetPosition(uint position) { return HResult.S_OK; }
            public HResult GetRange(out uint min, out uint max) { min = max = 0; return HResult.S_OK; }
            public HResult GetPosition(out uint position) { position = 0; return HResult.S_OK; }
        }

        [Fact]
        public void LogicDownloadedIsReadBackAndCompared()
        {
            var logic = new byte[] { 1, 2, 3, 4, 5 };
            var client = new Client { Hlp = logic };
            using (var plugin = new DeviceLogixPlugin(client))
            {
                // The download must succeed before the readback is compared.
                Assert.True(plugin.DownloadDeviceLogixHlpData(logic).IsSuccess);

                // Readback after a download returns what was downloaded.
                var upload = plugin.GetDeviceLogixHlpData(true);
                Assert.True(upload.ResultInfo.IsSuccess);
                Assert.Equal(logic, upload.ResponseData);

                var same = plugin.CompareToTarget(logic);
                Assert.True(same.ResultInfo.IsSuccess);
                // isLogicSame is a number: 1 when the logic matches, 0 when it does not.
                Assert.Equal(1, same.ResponseData.isLogicSame);
                // A shorter prefix of the same logic counts as different.
                Assert.Equal(0, plugin.CompareToTarget(new byte[] { 1, 2, 3 }).ResponseData.isLogicSame);
            }
        }

        [Fact]
        public void TheLogicPassedToDownloadIsTheLogicDownloaded()
        {
            var client = new Client { Hlp = new byte[] { 9, 8, 7 } };
            using (var plugin = new DeviceLogixPlugin(client))
            {
                var logic = new byte[] { 1, 2, 3, 4, 5 };
                Assert.True(plugin.DownloadDeviceLogixHlpData(logic).IsSuccess);
                // The readback is the logic just passed in, not the 9, 8, 7 the client holds.
                Assert.Equal(logic, plugin.GetDeviceLogixHlpData(true).ResponseData);
            }
        }

        [Fact]
        public void OfflineTheDrivesOwnLogicIsCompared()
        {
            var client = new Client { Hlp = new byte[] { 9, 8, 7 }, Online = false };
            using (var plugin = new DeviceLogixPlugin(client))
            {
                // Offline, the comparison is made against the client's own Hlp.
                var same = plugin.CompareToTarget(new byte[] { 9, 8, 7 });
                Assert.True(same.ResultInfo.IsSuccess);
                Assert.Equal(1, same.ResponseData.isLogicSame);
                // Again a prefix counts as different.
                Assert.Equal(0, plugin.CompareToTarget(new byte[] { 9, 8 }).ResponseData.isLogicSame);
            }
        }
    }
}
