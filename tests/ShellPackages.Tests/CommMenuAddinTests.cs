using System;
using EnvDTE;
using Extensibility;
using SELDALOR.CommMenuAddin;
using Xunit;

namespace ShellPackages.Tests
{
    /// <summary>
    /// The communications menu add-in (087) as the shell loads it: its Configure command is the one
    /// it reports enabled, under the add-in's ProgID; any other command is unsupported.
    /// </summary>
    [Collection("Shell")]
    public class CommMenuAddinTests
    {
        /// <summary>Plays the shell's add-in object: only its ProgID is read.</summary>
        private class ShellAddIn : AddIn
        {
            public string ProgID { get { return "SELDALOR.CommMenuAddin.Connect"; } }
            public void Remove() { throw new NotSupportedException(); }
            public AddIns Collection { get { throw new NotSupportedException(); } }
            public bool Connected { get; set; }
            public string Description { get; set; }
            public DTE DTE { get { throw new NotSupportedException(); } }
            public string Guid { get { throw new NotSupportedException(); } }
            public string Name { get { throw new NotSupportedException(); } }
            public object Object { get; set; }
            public string SatelliteDllPath { get { throw new NotSupportedException(); } }
        }

        [Fact]
        public void OnlyTheConfigureCommandIsEnabled()
        {
            Connect connect = new Connect();
            // OnConnection takes its custom array by ref, so an empty object array is passed in a
            // variable.
            Array custom = new object[0];
            // The application object is null; the add-in instance is the only argument carrying
            // data.
            connect.OnConnection(null, ext_ConnectMode.ext_cm_Startup, new ShellAddIn(), ref custom);

            // QueryStatus returns its answer through this by-ref value.
            vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
            object text = null;
            connect.QueryStatus("SELDALOR.CommMenuAddin.Connect.CCW_Configure", vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
            Assert.Equal(vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported, status);

            // Status still holds Enabled|Supported from the Configure query, so this assertion
            // passes only if this call writes Unsupported back.
            connect.QueryStatus("SELDALOR.CommMenuAddin.Connect.Other", vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
            Assert.Equal(vsCommandStatus.vsCommandStatusUnsupported, status);
        }
    }
}
