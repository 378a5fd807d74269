/*
 * Exercises the DPI fault screen and the fault translator against the shared simulated drive from
 * SimulatedDpi. Each test empties the drive's fault queue and fills it with its own faults. The
 * screen is built on port 0 of the drive's node, and its grid, tool strip buttons and print rows
 * are read back and compared with what the drive holds. One test reaches a translator method
 * through reflection to read a single fault directly.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Faults.DpiFaults;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.StdDrive.DPI.Faults;
using BRIROTO.StdDrive.DPI.Node;
using FenleRo.Driver;
using Xunit;

namespace DpiScreens.Tests
{
    // J039: the fault view of the drive's port 0 lists the drive's fault queue, with each fault's time, clears the
    // active fault and clears the queue.
    public class DpiFaultsTests
    {
        [Fact]
        public void TheFaultQueueIsListedAndCleared()
        {
            var node = (IDpiNode)SimulatedDpi.Node;
            var drive = SimulatedDpi.Drive;
            // Marks the drive as faulted so it has an active fault; the trip instance read further
            // down is expected to be 1 before Clear Faults.
            drive.Faulted = true;
            // The simulated drive is static and outlives each test, so faults left by an earlier
            // test are removed before these two are added.
            drive.Faults.Clear();
            drive.Faults.Add(new SimulatedDpiFault { Code = 12, Text = "HW OverCurrent", Time = new DateTime(2026, 3, 4, 5, 6, 7) });
            drive.Faults.Add(new SimulatedDpiFault { Code = 4, Text = "UnderVoltage", Time = new DateTime(2026, 3, 1, 8, 0, 0) });
            using (var view = new DpiFaults { CurrentModulePort = new ModulePort(0, true, node.Ports[0], node, null) })
            {
                var grid = (DataGridView)view.Controls.Find("gridFaults", true).Single();
                // Joins the code and text columns of each row into one string, such as "12 HW
                // OverCurrent", so order and contents compare in one assert.
                var rows = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value + " " + r.Cells[2].Value).ToList();
                Assert.Equal(new[] { "12 HW OverCurrent", "4 UnderVoltage" }, rows.Take(2));
                // The grid may hold more rows than the queue has faults; any row past the two
                // filled ones must show code 0.
                Assert.All(rows.Skip(2), r => Assert.StartsWith("0 ", r));
                // The first-added fault is the first row, and its time is shown to the millisecond
                // in year-month-day order.
                Assert.Equal("2026-03-04 05:06:07.000", grid.Rows[0].Cells[3].Value);

                // Clear Faults: the drive's fault trip instance (its active fault) is gone
                IReadableValue<ushort> trip = node.Ports[0].DefaultModule.Data_GetValue<IDpiFaults>().FaultTripInstance;
                Assert.Equal(1, trip.SynchronousRead(MessagePriority.Normal).ResponseData.Value_Data);
                // The first tool strip item clears the active fault, taking the trip instance from
                // 1 to 0; the queue itself is left to the second item.
                view.Controls.OfType<ToolStrip>().Single().Items[0].PerformClick();
                Assert.Equal(0, trip.SynchronousRead(MessagePriority.Normal).ResponseData.Value_Data);

                var clearQueue = view.Controls.OfType<ToolStrip>().Single().Items[1];
                clearQueue.PerformClick();
                Assert.Empty(drive.Faults);
                // Once the queue is cleared, the grid keeps its rows but every code cell shows
                // "0".
                Assert.All(grid.Rows.Cast<DataGridViewRow>(), r => Assert.Equal("0", r.Cells[1].Value));
            }
        }

        // The translator's synchronous full read of a fault, which sends no token with the fault data list, gives
        // the fault's code and text.
        [Fact]
        public void TheSynchronousFullReadOfAFaultGivesItsCodeAndText()
        {
            var node = (IDpiNode)SimulatedDpi.Node;
            var drive = SimulatedDpi.Drive;
            drive.Faults.Clear();
            drive.Faults.Add(new SimulatedDpiFault { Code = 12, Text = "HW OverCurrent", Time = new DateTime(2026, 3, 4, 5, 6, 7) });
            var translator = ((DataManager)node.Ports[0].DefaultModule.Data_GetValue<IDpiFaults>()).Translator;
            // The overload is picked by its exact parameter types and then called through
            // reflection.
            var read = translator.GetType().GetMethod("ReadFullAllInfo", new[] { typeof(byte), typeof(bool), typeof(ushort), typeof(bool), typeof(MessagePriority) });
            var response = (ResponseMessage<DpiFaultReadFullAllInfo>)read.Invoke(translator, new object[] { (byte)0, false, (ushort)1, false, MessagePriority.Normal });
            // The queue is emptied before the asserts, so a failing assert does not leave this
            // fault in the shared drive.
            drive.Faults.Clear();
            Assert.True(response.ResultInfo.IsSuccess, response.ResultInfo.ErrorMessage.WholeMessage);
            Assert.Equal(12, response.ResponseData.FaultCode);
            // StartsWith allows the text from the drive to carry trailing characters after the
            // fault's name.
            Assert.StartsWith("HW OverCurrent", response.ResponseData.FaultText);
        }

        // J039: the rows the fault view prints for the faults chosen in the print selection: the queue's title, then
        // its two entries; the alarms are left out.
        [Fact]
        public void TwoFaultEntriesArePrintedUnderTheQueueTitle()
        {
            var node = (IDpiNode)SimulatedDpi.Node;
            var drive = SimulatedDpi.Drive;
            drive.Faults.Clear();
            drive.Faults.Add(new SimulatedDpiFault { Code = 7, Text = "Motor Overload", Time = new DateTime(2026, 5, 6, 7, 8, 9) });
            drive.Faults.Add(new SimulatedDpiFault { Code = 3, Text = "Power Loss", Time = new DateTime(2026, 5, 1, 2, 3, 4) });
            // An alarm is added so the test can show that the Faults print selection leaves alarms
            // out.
            drive.Alarms.Add(new SimulatedDpiFault { Code = 9, Text = "Alarm" });
            using (var view = new DpiFaults { CurrentModulePort = new ModulePort(0, true, node.Ports[0], node, null) })
            {
                var rows = view.GetPrintRows(BRIROTO.GUI.Faults.PrintSelection.Faults);
                Assert.Single(rows[0]);
                // Rows 1 and 2 are the entries, with code and text in cells 1 and 2, in the order
                // the faults were added.
                Assert.Equal(new[] { "7 Motor Overload", "3 Power Loss" }, rows.Skip(1).Take(2).Select(r => r[1] + " " + r[2]));
                Assert.DoesNotContain(rows, r => r.Contains("Alarm"));
            }
            // Both lists are emptied for the next test; this runs only if the asserts above
            // passed.
            drive.Faults.Clear();
            drive.Alarms.Clear();
        }
    }
}
