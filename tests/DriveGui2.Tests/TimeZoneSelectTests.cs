using System.Collections.ObjectModel;
using System.Windows.Forms;
using BRIROTO.GUI.Time.DpiTime;
using BRIROTO.StdDrive.DPI.Time;
using Xunit;

namespace DriveGui2.Tests
{
    // J079.2: choosing the drive's time zone; only the custom zone (ID 65535) opens its settings.
    public class TimeZoneSelectTests
    {
        [Fact]
        public void TheCustomZoneIsEditableAndSelectedByListPosition()
        {
            // The 10 and -60 read back below are this data's standard month and daylight bias.
            var custom = new DpiTimeZoneData(60, 10, 0, 5, 3, 0, 0, -60, 3, 0, 5, 2, 0, 0);
            var zones = new ReadOnlyCollection<IDpiTimeZone>(new IDpiTimeZone[] {
                new DpiTimeZone(4, "GMT"), new DpiTimeZone(65535, "Custom") });

            using (var form = new Form())
            {
                // Starts at list position 0, the GMT zone.
                var select = new DpiTimeZoneSelect(custom, zones, 0);
                form.Controls.Add(select);
                form.Show();

                DpiTimeZoneData data;
                ushort index;
                bool isCustom;
                select.GetSelection(out data, out index, out isCustom);
                Assert.False(isCustom);
                // The index is the list position, not the zone ID: 0 here and 1 for Custom, even
                // though its ID is 65535.
                Assert.Equal(0, index);

                ((ComboBox)select.Controls["m_ctrlTimeZoneCombo"]).SelectedIndex = 1;
                select.GetSelection(out data, out index, out isCustom);
                Assert.True(isCustom);
                Assert.Equal(1, index);
                // Choosing the custom zone returns the custom data passed in.
                Assert.Equal(10, data.StandardMonth);
                Assert.Equal(-60, data.DaylightBias);
            }
        }
    }
}
