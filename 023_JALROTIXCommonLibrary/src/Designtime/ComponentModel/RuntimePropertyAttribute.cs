/*
 * Attribute, allowed only on properties, carrying a settable Name that starts as an empty string
 * rather than null.
 */
namespace JALROTIX.CommonLibrary.Designtime.ComponentModel
{
    using System;

    [System.AttributeUsage(System.AttributeTargets.Property)]
    public class RuntimePropertyAttribute : Attribute
    {
        public string Name { get; set; }

        public RuntimePropertyAttribute()
        {
            this.Name = string.Empty;
        }
    } // end class RuntimePropertyAttribute
}
