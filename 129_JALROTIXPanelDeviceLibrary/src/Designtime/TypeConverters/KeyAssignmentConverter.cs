/*
 * Builds the drop-down of function keys for the edited object: a None entry first, then every key
 * the object's device data service reports as true. The key the object already holds is added too,
 * so its current value stays selectable. That current assignment is read by reflection from a
 * KeyAssignment property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JALROTIX.PanelDeviceLibrary.MetaObjects;
using System.Windows.Forms;
using System.Reflection;

namespace JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters
{
    public class KeyAssignmentConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            List<string> _keysList = new List<string>();

            _keysList.Add(PVcPanelDeviceLibStrRes.None);

            MetaObject _obj = (context.Instance) as MetaObject;

            // use reflection on instance to get property KeyAssignment
            string _currKeyAssignment = string.Empty;
            Type t = context.Instance.GetType();
            PropertyInfo p = t.GetProperty("KeyAssignment");

            if (p != null)
            {
                _currKeyAssignment = p.GetValue(_obj, null) as string;
            }

            int _currKeyNumber = 0;
            // A value such as "F5" drops its first character and parses to 5; a failed parse
            // leaves 0, so nothing extra is marked.
            if (_currKeyAssignment.Length > 0 && _currKeyAssignment != PVcPanelDeviceLibStrRes.None)
                int.TryParse(_currKeyAssignment.Substring(1), out _currKeyNumber);

            if (_obj != null)
            {
                IDeviceDataService _deviceDataService  = _obj.GetDeviceDataService();
                if (_deviceDataService != null)
                {
                    bool[] _availableFkeys;
                    _deviceDataService.GetFunctionKeyList(out _availableFkeys);
                    if (_currKeyNumber > 0)
                    {
                         // Key numbers are 1-based while the array is 0-based, so F5 sets index 4.
                         _availableFkeys[_currKeyNumber - 1] = true;
                    }
                    for (int i = 0; i < _availableFkeys.Count(); i++)
                    {
                        // Each true entry at index i is listed as F followed by i + 1, in
                        // ascending key order.
                        if (_availableFkeys[i] == true)
                        {
                            int _keyNumber = i + 1;
                            string _fKey = "F" + _keyNumber.ToString();
                            _keysList.Add(_fKey);
                        }
                    }
                }
            }
            return new StandardValuesCollection(_keysList);
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
