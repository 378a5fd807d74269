/*
 * Declares one member, CloneWithoutData, which yields another ICatalogObject.
 */
#region Using Directives

using BRIROTO.BasicObjects;

#endregion Using Directives
namespace BRIROTO.DataModel
{
    public interface ICatalogObject
    {
        ICatalogObject CloneWithoutData();
    }
}
