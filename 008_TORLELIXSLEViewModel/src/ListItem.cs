/*
 * Wraps an enum value for list or combobox display, resolving its text from the editor resources
 * under the key TypeName_MemberName in the resources' culture.
 */
using System;
using TORLELIX.SLE.Globalization;


namespace TORLELIX.SLE.ViewModel
{
    public class ListItem<TEnum> where TEnum : struct
    {
        public TEnum EnumItemValue { get; set; }

        /// <summary>
        /// Property of display string.
        /// </summary>
        public string DisplayString
        {
            get
            { 
                // For example, ResetConfigMode.Manual gives the key ResetConfigMode_Manual; a
                // value with no enum name gives a key that ends with the underscore.
                string enumItemStringValue = Enum.GetName(typeof(TEnum), this.EnumItemValue);

                String resxFileKey = typeof(TEnum).Name + "_" + enumItemStringValue;

                string str = SafetyLogicEditorVMRes.ResourceManager.GetString(resxFileKey, SafetyLogicEditorVMRes.Culture);

                string exp = string.Format("{0} is not defined in the resource file.", resxFileKey);

                // A missing resource entry throws instead of displaying a blank, and ToString runs
                // into the same throw.
                if (str == null)
                {
                    throw new Exception(exp);
                }

                return str;
            }
        }

        /// <summary>
        /// The Constructor.
        /// </summary>
        /// <param name="enumType"></param>
        public ListItem(TEnum enumType)
        {           
            this.EnumItemValue = enumType;
        }
        /// <summary>
        /// Display string of combobox.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.DisplayString;
        }
    
    }
}
