using System;
using System.ComponentModel;
using System.Reflection;

namespace JALROTIX.PVcValidationLibrary.Enumerations
{
    /// <summary>
    /// Reads the Description attribute of an enumeration member (as the file transfer library's
    /// EnumEx does).
    /// </summary>
    public static class EnumEx
    {
        public static string GetDescriptionFromEnum(Enum value)
        {
            Type type = value.GetType();
            string name = Enum.GetName(type, value);
            if (name != null)
            {
                FieldInfo field = type.GetField(name);
                if (field != null)
                {
                    DescriptionAttribute attr = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
                    if (attr != null)
                        return attr.Description;
                }
            }
            return null;
        }
    }
}
