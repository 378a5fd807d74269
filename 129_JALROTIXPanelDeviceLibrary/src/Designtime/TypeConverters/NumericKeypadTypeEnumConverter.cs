/*
 * Narrows the keypad-type choices offered by the inherited converter to Keypad1x1, Keypad3x4 and
 * Keypad4x4. The list is the same whatever context is passed in.
 */
using System.Collections.Generic;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using System.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;

namespace JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters
{
    public class NumericKeypadTypeEnumConverter : KeypadTypeEnumConverter
    {
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            StandardValuesCollection _result = new StandardValuesCollection(
                 new List<EnumKeypadType> {
                 EnumKeypadType.Keypad1x1,
                 EnumKeypadType.Keypad3x4,
                 EnumKeypadType.Keypad4x4
             });
            return _result;
            
        }
    }
}
