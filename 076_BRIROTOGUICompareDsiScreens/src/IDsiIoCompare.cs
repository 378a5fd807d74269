/*
 * Declares what a comparison view exposes: ordered print tasks, difference and mode-difference
 * flags, and settable source and target headers.
 */
using System.Collections.Generic;
using BRIROTO.GUI.Utilities;

namespace BRIROTO.GUI.Compare.DsiScreens
{
    public interface IDsiIoCompare
    {
        SortedList<ushort, PrintTask> PrintTasks
        {
            get;
        }

        bool ContainsDifferences
        {
            get;
        }

        void ChangeSourceTargetHeaders(string sourceText, string targetText);

        bool ContainsModeDifferences { get; }
    }
}
