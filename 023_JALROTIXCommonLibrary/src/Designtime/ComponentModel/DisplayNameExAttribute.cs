using System.ComponentModel;
using System.Resources;

namespace JALROTIX.CommonLibrary.Designtime.ComponentModel
{
    /// <summary>
    /// Localized display name. The usage targets are narrower than the other two attributes: fields
    /// and parameters cannot take it.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Method | System.AttributeTargets.Property | System.AttributeTargets.Event)]
    public class DisplayNameExAttribute : DisplayNameAttribute
    {
        /// <summary>
        /// NOTE: Only the DisplayNameAttribute constructors that
        /// support localization are overridden on the
        /// LocDisplayNameAttribute class.
        /// 
        /// Additionally, only the default constructor, and
        /// the constructor taking a Type and a string are used  
        /// from the DisplayNameAttribute constructors.
        /// 
        /// </summary>
        /// Constructors

        public DisplayNameExAttribute(System.Type resourceSource, string resourceName)
            : base(ResourceHelper.GetString(resourceSource, resourceName))
        { }
        
        #region Unused but inherited attributes
        /// <summary>
        /// Passes through to the base constructor with no localization.
        /// </summary>
        public DisplayNameExAttribute()
            : base()
        { }
        
        public DisplayNameExAttribute(string displayName)
            : base(displayName)
        { }
        #endregion // Unused but inherited
    }
}
