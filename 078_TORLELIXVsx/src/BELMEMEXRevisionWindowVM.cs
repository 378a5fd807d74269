namespace TORLELIX.Vsx
{
    using System.Collections.Generic;
    using System.Linq;
    using TORLELIX.Utility;

    /// <summary>
    /// The result of the firmware revision dialog.
    /// </summary>
    public enum SelectionWinDialogResult
    {
        Cancelled,
        ChosenAProfile
    }

    /// <summary>
    /// The firmware revisions a catalog device supports, the one chosen, and the user's choice to
    /// always take the latest without asking (kept for the session).
    /// </summary>
    public class BELMEMEXRevisionWindowVM
    {
        private static bool alwaysLatest_;

        public BELMEMEXRevisionWindowVM(string catalogName, List<MajorMinorRevision> revisions)
        {
            CatalogName = catalogName;
            Revisions = revisions.OrderBy(r => r.MajorRev).ThenBy(r => r.MinorRev).ToList();
            SelectedRevision = LatestRevision;
        }

        public string CatalogName { get; private set; }

        public List<MajorMinorRevision> Revisions { get; private set; }

        public MajorMinorRevision LatestRevision
        {
            get { return Revisions.LastOrDefault(); }
        }

        public MajorMinorRevision SelectedRevision { get; set; }

        public bool IsFirmwareRevisionAlawaysLatest
        {
            get { return alwaysLatest_; }
            set { alwaysLatest_ = value; }
        }
    }
}
