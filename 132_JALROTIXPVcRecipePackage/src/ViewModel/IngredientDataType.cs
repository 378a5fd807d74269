namespace JALROTIX.PVcRecipePackage.ViewModel
{
    /// <summary>
    /// Data type of an ingredient; the numbers are the runtime's DataType codes (IngredientVM
    /// casts them). No numbers were given: String and Numeric take 0 and 1, as IngredientDT.
    /// </summary>
    public enum IngredientDataType
    {
        String = 0,
        Numeric = 1
    }
}
