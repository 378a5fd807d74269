namespace JALROTIX.PVcValidationUIPackage
{
    using JALROTIX.PVcValidationLibrary;

    /// <summary>
    /// Results of an address check (ValidationLibrary.ValidateAddress) that the validation reads:
    /// a valid address, and a check that could not be made (the rules could not be loaded).
    /// </summary>
    public enum ValidationError
    {
        NoError = ValidationLibrary.ADDRESS_VALID,
        Unknown = ValidationLibrary.VALIDATION_FAILURE
    }
}
