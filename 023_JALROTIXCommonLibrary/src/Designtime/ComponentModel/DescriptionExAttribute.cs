using System.ComponentModel;
using System.Resources;

namespace JALROTIX.CommonLibrary.Designtime.ComponentModel
{
    /// <summary>
    /// Description attribute whose text comes from a resource through ResourceHelper when it is
    /// applied with a type and a resource name.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.All)]
    public class DescriptionExAttribute : DescriptionAttribute
    {
        /// <summary>
        /// NOTE: Only the DescriptionAttribute constructors that
        /// support localization are overridden on the
        /// LocDescriptionAttribute class.
        /// 
        /// Additionally, only the default constructor, and
        /// the constructor taking a Type and a string are used  
        /// from the DescriptionAttribute constructors.
        /// 
        /// </summary>
        /// Constructors

        public DescriptionExAttribute(System.Type resourceSource, string resourceName)
            : base(ResourceHelper.GetString(resourceSource, resourceName))
        { }

        #region Unused but inherited attributes
        /// <summary>
        /// Passes through to the base constructor with no localization.
        /// </summary>
        public DescriptionExAttribute()
            : base()
        { }
        
        public DescriptionExAttribute(string description)
            : base(description)
        { }
        #endregion // Unused but inherited
    }
}
