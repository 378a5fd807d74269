using BRIROTO.GUI.Faults;
using Xunit;

namespace Sweep.Tests
{
    public class FaultsPrintTests
    {
        [Fact]
        public void PrintingMovesFromFaultsToAlarmsAndRetitlesThePage()
        {
            PrintData data = new PrintData();
            data.PrintSelections = PrintSelection.Faults | PrintSelection.Alarms;
            data.PrintStatus = PrintSelection.Faults;
            // The leading asterisk given here is not kept in the title that PrintTitle returns.
            data.PrintTitle = "*Faults - PF755";
            data.RowPosition = 12;

            Assert.Equal("Faults - PF755", data.PrintTitle);

            // Moving to the next selected section swaps the section name in the title and restarts
            // rows at 0.
            data.IncrementPrintStatus();
            Assert.Equal(PrintSelection.Alarms, data.PrintStatus);
            Assert.Equal("Alarms - PF755", data.PrintTitle);
            Assert.Equal(0, data.RowPosition);

            // Once no selected section is left, the status ends at None.
            data.IncrementPrintStatus();
            Assert.Equal(PrintSelection.None, data.PrintStatus);
        }
    }
}
