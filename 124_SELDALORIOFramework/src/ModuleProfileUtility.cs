/*
 * Builds a flag set that describes a module from four raw numeric fields. The module type adds a
 * UMP or expansion flag, or no type flag for any other value. The product type always adds exactly
 * one of digital, analog, comms or generic. Each nonzero channel value adds the input or output
 * flag.
 */
using System.Security.Cryptography;

namespace SELDALOR.IOFramework
{
    public static class ModuleProfileUtility
    {
        public static Categories GetCategory(ushort moduleType, ushort prodType, ushort inputChanValue, ushort outputChanValue)
        {
            Categories categories = Categories.None;

            switch ((ModuleType)moduleType)
            {
                case ModuleType.UMP_REMOTE_DEVICE:
                    {
                        categories |= Categories.UmpType;
                    }
                    break;

                case ModuleType.EXPANSION_DEVICE:
                    {
                        categories |= Categories.ExpansionType;
                    }
                    break;

            }

            switch ((ProductType)prodType)
            {
                case ProductType.PRODUCT_TYPE_DIGITAL:
                    {
                        categories |= Categories.Digital;
                    }
                    break;

                case ProductType.PRODUCT_TYPE_ANALOG:
                    {
                        categories |= Categories.Analog;
                    }
                    break;

                case ProductType.PRODUCT_TYPE_COMMS:
                    {
                        categories |= Categories.Comms;
                    }
                    break;

                // Generic covers PRODUCT_TYPE_GENERIC and also any value not matched above, so the
                // result always carries one product flag.
                default:
                    {
                        categories |= Categories.Generic;
                    }
                    break;
            }

            // Channel values count only as zero or nonzero. For example, a digital expansion
            // device with input 8 and output 0 gives ExpansionType | Digital | Input.
            if (inputChanValue != 0)
            {
                categories |= Categories.Input;
            }

            if (outputChanValue != 0)
            {
                categories |= Categories.Output;
            }

            return categories;
        }
    }
}
