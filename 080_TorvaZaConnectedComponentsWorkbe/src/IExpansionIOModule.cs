/*
 * Describes an expansion I/O module as read-only values: vendor, product type and code, module
 * revision, firmware revision, input and output channel counts, a configuration word count,
 * whether it is analog or digital, and its configuration bytes.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    public interface IExpansionIOModule
    {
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

        MajorMinorRevision FWOSRevision
        {
            get;
        }
        int NumInputChan
        {
            get;
        }

        int NumOutputChan
        {
            get;
        }

        int NumOfConfigWord
        {
            get;
        }

        eExpansionIOAnalogDigital Type
        {
            get;
        }

        byte[] ConfData
        {
            get;
        }
    }

    /// <summary>
    /// The members are analog = 0 and digital = 1, so a default-initialised value is analog.
    /// </summary>
    public enum eExpansionIOAnalogDigital
    {
        analog,
        digital
    }
}
