/*
 * Declares one check that reports whether a given object is valid.
 */
using SELDALOR.MSP.Validation;

namespace SELDALOR.IOFramework
{
    public interface IMSPValidator
    {
        bool Validate(object obj);
    }

}
