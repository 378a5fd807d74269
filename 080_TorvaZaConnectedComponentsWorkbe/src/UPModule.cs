/*
 * Holds a module's descriptive text, identity numbers, physical ID and firmware revision as plain
 * auto-properties. Nothing is validated or derived, so each value is whatever a caller last set,
 * with ints at 0 and strings null until then.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    public class UPModule : IUPModule
    {
        public string Description
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public int VendorID
        {
            get;
            set;
        }

        public int ProductType
        {
            get;
            set;
        }

        public int ProductCode
        {
            get;
            set;
        }

        public int ModuleRev
        {
            get;
            set;
        }

        public int PhysicalID
        {
            get;
            set;
        }

        public MajorMinorRevision FWOSRevision
        {
            get;
            set;
        }
    }
}
