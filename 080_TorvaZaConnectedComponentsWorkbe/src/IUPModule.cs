/*
 * Gives a module's read-only identity: name, description, vendor, product type, product code,
 * module revision, physical ID and firmware revision. IUPIOModule and IUPTrimPot both extend it.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{

    public interface IUPModule
    {
        /// <summary>The module's description, as the plug-in module's page shows it.</summary>
        string Description
        {
            get;
        }

        string Name
        {
            get;
        }

        int VendorID
        {
            get;
        }

        int ProductType
        {
            get;
        }

        int ProductCode
        {
            get;
        }

        int ModuleRev
        {
            get;
        }

        int PhysicalID
        {
            get;
        }

        MajorMinorRevision FWOSRevision
        {
            get;
        }
    }
}
