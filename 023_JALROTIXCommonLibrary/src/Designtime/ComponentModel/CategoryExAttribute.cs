using System.ComponentModel;
using System.Resources;

namespace JALROTIX.CommonLibrary.Designtime.ComponentModel
{
    /// <summary>
    /// Category attribute whose text comes from a resource through ResourceHelper when it is
    /// applied with a type and a resource name.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.All)]
    public class CategoryExAttribute : CategoryAttribute
    {
        /// <summary>
        /// NOTE: Only the CategoryAttribute constructors that
        /// support localization are overridden on the
        /// LocCategoryAttribute class.
        /// 
        /// Additionally, only the default constructor, and
        /// the constructor taking a Type and a string are used  
        /// from the CategoryAttribute constructors.
        /// 
        /// </summary>
        /// Class constructors

        // Localized Category Attribute constructor
        public CategoryExAttribute(System.Type resourceSource, string resourceName)
            : base(ResourceHelper.GetString(resourceSource, resourceName))
        { }
        
        #region Unused but inherited attributes
        /// <summary>
        /// Passes through to the base constructor with no localization.
        /// </summary>
        public CategoryExAttribute()
            : base()
        { }

        public CategoryExAttribute(string category)
            : base(category)
        { }
        #endregion Unused inherited constructors
    }
}
