/*
 * Holds an expansion I/O module's identity numbers, channel counts and configuration bytes as
 * settable properties. Init fills all of them except FWOSRevision in one call and derives the
 * analog/digital Type from the product type.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    public class ExpansionIOModule: IExpansionIOModule
    {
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

        public MajorMinorRevision FWOSRevision
        {
            get;
            set;
        }

        public int NumInputChan
        {
            get;
            set;
        }

        public int NumOutputChan
        {
            get;
            set;
        }

        public int NumOfConfigWord
        {
            get;
            set;
        }

        public eExpansionIOAnalogDigital Type
        {
            get;
            set;
        }

        public byte[] ConfData
        {
            get;
            set;
        }

        /// <summary>
        /// Init never sets FWOSRevision, so callers set it separately. confData is kept as the same
        /// array reference, so later changes the caller makes to that array show through ConfData.
        /// </summary>
        public void Init(int vendorID, int productType, int productCode, int moduleRev, int numInputChan, int numOutputChan, int numOfConfigWord, byte[] confData)
        {
            VendorID = vendorID;
            ProductType = productType;
            ProductCode = productCode;
            ModuleRev = moduleRev;
            NumInputChan = numInputChan;
            NumOutputChan = numOutputChan;
            // Product type 7 maps to analog and every other value maps to digital, e.g. 7 gives
            // analog and 10 gives digital. Type stays settable, so a later assignment can override
            // this.
            Type = (productType == 7) ? eExpansionIOAnalogDigital.analog : eExpansionIOAnalogDigital.digital;
            NumOfConfigWord = numOfConfigWord;
            ConfData = confData;
        }
    }
}
