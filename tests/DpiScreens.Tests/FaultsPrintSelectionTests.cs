using System.Windows.Forms;
using BRIROTO.GUI.Faults;
using BRIROTO.GUI.Faults.DpiFaults;
using Xunit;

namespace DpiScreens.Tests
{
    // J039: printing the fault view asks which queues to print; only the ones the device has are offered.
    public class FaultsPrintSelectionTests
    {
        /// <summary>
        /// Drives the form as a user would: sets only the enabled boxes, clicks OK and reads the
        /// result. A box for a queue missing from available is expected to be disabled, so the
        /// requested state is not forced onto it.
        /// </summary>
        static PrintSelection Choose(PrintSelection available, PrintSelection selected, bool faults, bool alarms)
        {
            using (var form = new FaultsPrintSelectionForm(available, selected, "Faults"))
            {
                form.Show();
                var faultsBox = (CheckBox)form.Controls["checkBoxFaults"];
                var alarmsBox = (CheckBox)form.Controls["checkBoxAlarms"];
                // A disabled box keeps the state the form gave it.
                if (faultsBox.Enabled) faultsBox.Checked = faults;
                if (alarmsBox.Enabled) alarmsBox.Checked = alarms;
                ((Button)form.Controls["buttonOK"]).PerformClick();
                return form.PrintSelection;
            }
        }

        [Fact]
        public void BothQueuesChosenArePrintedTogether()
        {
            Assert.Equal(PrintSelection.Faults | PrintSelection.Alarms,
                Choose(PrintSelection.Faults | PrintSelection.Alarms, PrintSelection.Faults, true, true));
        }

        [Fact]
        public void AQueueTheDeviceLacksIsNeitherOfferedNorPrintedAndNothingChosenIsNone()
        {
            // Alarms is preselected and asked for, yet missing from available, so it drops out.
            Assert.Equal(PrintSelection.Faults, Choose(PrintSelection.Faults, PrintSelection.Faults | PrintSelection.Alarms, true, true));
            // With both boxes cleared the selection is None, not the preselected Faults.
            Assert.Equal(PrintSelection.None, Choose(PrintSelection.Faults, PrintSelection.Faults, false, false));
        }
    }
}
