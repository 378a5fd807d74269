/*
 * Exposes controller data from the SuperTDB singleton through one static instance created in the
 * static constructor. GetCurrentControllerTDB picks the single Controller element whose UniqueKey
 * attribute matches. GetTargetControllers builds a name-sorted list of controller products. It
 * keeps the highest major revision of each display name and skips the connected controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    /// <summary>
    /// Provide controller tdb data from SuperTDB.
    /// </summary>
    public class TDBInfoProvider
    {
        /// <summary>
        /// Entries whose catalog ID contains this text anywhere are left out of the target list.
        /// </summary>
        private const string Micro810CatalogID = "LC10";

        static TDBInfoProvider()
        {
            Instance = new TDBInfoProvider();
        }

        public static TDBInfoProvider Instance { get; private set; }

        public string UniqueKey
        {
            get { return SuperTDB.Instance.UniqueKey; }
        }

        private ControllerTDBEntryList ControllerTDBEntries
        {
            get
            {
                return SuperTDB.ControllerTDBEntries;
            }
        }

        private XElement SuperTDBElement
        {
            get
            {
                return SuperTDB.SuperTDBElement;
            }
        }

        public XElement GetCurrentControllerTDB(string UniqueKey)
        {

            // Single throws when no Controller element, or more than one, carries the given key.
            return (from c in SuperTDBElement.Element("Controllers").Elements("Controller")
                    where (string)c.Attribute("UniqueKey") == UniqueKey
                    select c).Single();

        }

        /// <summary>
        /// Get available controllers except current controller.
        /// </summary>
        public List<CIPProductID> GetTargetControllers()
        {
            var allControllers = new List<CIPProductID>();

            var numEmIn = SuperTDB.Instance.NumEmIn;
            var numEmOut = SuperTDB.Instance.NumEmOut;

            IEnumerable<CIPProductID> products = from i in ControllerTDBEntries.Cast<ControllerTDBEntry>()
                                                 where
                                                     !i.CatalogID.Contains(Micro810CatalogID)
                                                 select i.ProductID;

            // Per display name, keeps every entry at the group's highest major revision; revisions
            // 10, 12, 12 keep both 12 entries.
            var result = from Entry in products
                         group Entry by Entry.DisplayName into grouping
                         select
                             new
                             {
                                 DisplayName = grouping.Key,
                                 TargetController = from Entry2 in grouping
                                                    where
                                                        Entry2.Revision.MajorRev ==
                                                        grouping.Max(Entry3 => Entry3.Revision.MajorRev)
                                                    select Entry2,
                             };

            foreach (var target in result)
            {
                // Skips a group only when its top-revision entry matches the connected
                // controller's catalog ID and firmware major revision. If the connected controller
                // runs an older major revision, its name still appears.
                if (target.TargetController.First().DisplayName == SuperTDB.Instance.CatalogID &&
                    target.TargetController.First().Revision.MajorRev == SuperTDB.Instance.FWOSRevision.MajorRev)
                {
                    continue;
                }
                // Only the first top-revision entry is added, so same-major duplicates collapse to
                // one.
                allControllers.Add(target.TargetController.First());
            }

            allControllers = allControllers.OrderBy(Target => Target.DisplayName).ToList();
            return allControllers;
        }
    }
}
