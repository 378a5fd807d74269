using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using AdcAuditorWizard;
using Xunit;

namespace ShellParts.Tests
{
    public class AdcConfigControlTests
    {
        /// <summary>
        /// Reports every port as present with a DLL named "Port&lt;n&gt;.dll"; the grid's first
        /// column shows this as "4 - Port4.dll".
        /// </summary>
        private class OfflineDrive : IAdcDeviceAccess
        {
            public void GetPortDeviceInfo(int port, out int majorID, out int minorID, out int rev, out bool bDLLExists, out string dllName, out string otherInfo)
            {
                majorID = port; minorID = 0; rev = 1; bDLLExists = true; dllName = "Port" + port + ".dll"; otherInfo = string.Empty;
            }
        }

        /// <summary>
        /// Ports 0, 4 and 5 all exist offline, and only port 0 starts enabled.
        /// </summary>
        private static AdcInfo ThreePorts()
        {
            var info = new AdcInfo { OfflineDA = new OfflineDrive() };
            foreach (int port in new[] { 0, 4, 5 })
            {
                info.PortInfo.Add(port, new AdcPortInfo { PortNumber = port, ExistsOffline = true, Usage = port == 0 ? AdcUsageSetting.A_AdcEnabled : AdcUsageSetting.None });
            }
            return info;
        }

        [Fact]
        public void HeaderClickEnablesEveryPortOnce()
        {
            AdcInfo info = ThreePorts();
            // Port 5 is the safety card port. Enabling it also sets B_AdcFailOnError, while the
            // other ports get only A_AdcEnabled.
            var control = new AdcConfigControl { SafetyCardPort = 5, Dock = DockStyle.Fill };
            int changes = 0;
            control.AdcSettingsChanged += (s, e) => changes++;
            control.Init(info);
            var grid = (DataGridView)control.Controls.Find("adcSettingsDataGrid", true)[0];
            var header = (DatagridViewCheckBoxHeaderCell)grid.Columns[1].HeaderCell;
            using (var form = new Form { Size = new Size(400, 250) })
            using (var bitmap = new Bitmap(400, 250))
            {
                form.Controls.Add(control);
                form.Show();
                // The grid is painted before the click. The click at x 8, half the header's
                // height, aims at the header's check box.
                grid.DrawToBitmap(bitmap, new Rectangle(0, 0, 400, 250));
                int middle = grid.GetCellDisplayRectangle(1, -1, false).Height / 2;
                var click = new DataGridViewCellMouseEventArgs(1, -1, 8, middle, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                // OnMouseClick is protected on DataGridViewCell, so reflection delivers the click
                // straight to the header cell.
                typeof(DataGridViewCell).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(header, new object[] { click });
            }

            // One header click that enables both ports 4 and 5 raises AdcSettingsChanged once, not
            // once per row.
            Assert.Equal(1, changes);
            Assert.Equal(AdcUsageSetting.A_AdcEnabled | AdcUsageSetting.B_AdcFailOnError, info.PortInfo[5].Usage);
            Assert.Equal(AdcUsageSetting.A_AdcEnabled, info.PortInfo[4].Usage);
            Assert.Equal(true, header.IsChecked);
        }

        // A port with no device offline gets no row, and a header click leaves its flags alone.
        [Fact]
        public void HeaderClickLeavesAPortMissingOfflineAlone()
        {
            AdcInfo info = ThreePorts();
            // A port missing offline gets no row, so the grid keeps 3 rows, and the header click
            // leaves its Usage at None.
            info.PortInfo.Add(2, new AdcPortInfo { PortNumber = 2, ExistsOffline = false });
            var control = new AdcConfigControl { SafetyCardPort = 5, Dock = DockStyle.Fill };
            control.Init(info);
            var grid = (DataGridView)control.Controls.Find("adcSettingsDataGrid", true)[0];
            Assert.Equal(3, grid.Rows.Count);
            using (var form = new Form { Size = new Size(400, 250) })
            using (var bitmap = new Bitmap(400, 250))
            {
                form.Controls.Add(control);
                form.Show();
                grid.DrawToBitmap(bitmap, new Rectangle(0, 0, 400, 250));
                int middle = grid.GetCellDisplayRectangle(1, -1, false).Height / 2;
                var click = new DataGridViewCellMouseEventArgs(1, -1, 8, middle, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                typeof(DataGridViewCell).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid.Columns[1].HeaderCell, new object[] { click });
            }

            Assert.Equal(AdcUsageSetting.None, info.PortInfo[2].Usage);
            Assert.Equal(AdcUsageSetting.A_AdcEnabled, info.PortInfo[4].Usage);
            Assert.Equal(AdcUsageSetting.A_AdcEnabled | AdcUsageSetting.B_AdcFailOnError, info.PortInfo[5].Usage);
        }

        [Fact]
        public void CheckingPortsSetsTheirFlagsAndTheHeaderFollows()
        {
            AdcInfo info = ThreePorts();
            var control = new AdcConfigControl { SafetyCardPort = 5 };
            int changes = 0;
            control.AdcSettingsChanged += (s, e) => changes++;
            control.Init(info);
            var grid = (DataGridView)control.Controls.Find("adcSettingsDataGrid", true)[0];
            var header = (DatagridViewCheckBoxHeaderCell)grid.Columns[1].HeaderCell;

            Assert.Equal("4 - Port4.dll", grid[0, 1].Value);
            // IsChecked is null while the rows are mixed and true once every row is checked.
            Assert.Null(header.IsChecked);

            // Rows follow port order 0, 4, 5, so row 1 is port 4 and row 2 is port 5.
            grid[1, 1].Value = true;
            Assert.Equal(AdcUsageSetting.A_AdcEnabled, info.PortInfo[4].Usage);
            Assert.Null(header.IsChecked);

            grid[1, 2].Value = true;
            Assert.Equal(AdcUsageSetting.A_AdcEnabled | AdcUsageSetting.B_AdcFailOnError, info.PortInfo[5].Usage);
            // Column 2 shows the fail-on-error flag, which was set on its own because port 5 is
            // the safety card port.
            Assert.Equal(true, grid[2, 2].Value);
            Assert.Equal(true, header.IsChecked);
            Assert.Equal(3, changes);
        }
    }
}
