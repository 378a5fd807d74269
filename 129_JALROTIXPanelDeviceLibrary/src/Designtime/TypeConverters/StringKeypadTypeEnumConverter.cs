/*
 * Limits the keypad types offered for this property to Keyboard5LinesNumbersAz and NumericalPad,
 * returned as a fixed list independent of context.
 */
using System.Collections.Generic;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using System.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;

namespace JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters
{
    public class StringKeypadTypeEnumConverter : KeypadTypeEnumConverter
    {
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            StandardValuesCollection _result = new StandardValuesCollection(
                 new List<EnumKeypadType> {
                 EnumKeypadType.Keyboard5LinesNumbersAz,
                 EnumKeypadType.NumericalPad
             });
            return _result;
        }
    }
}
