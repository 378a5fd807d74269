/*
 * Offers the 1-based state numbers of the edited object as a fixed drop-down. It reads the
 * object's States collection by reflection, so any type exposing such a property works.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using JALROTIX.PanelDeviceLibrary.MetaObjects;
using System.Windows.Forms;
using System.Reflection;

namespace JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters
{
    public class CurrentDisplayedStateConverter : UInt32Converter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            List<UInt32> _states = new List<UInt32>();

            MetaObject _obj = (context.Instance) as MetaObject;

            States _objStates = null;

            // use reflection on instance to get property States
            Type t = context.Instance.GetType();
            // If the type has no States property, or that property yields no States object, the
            // list stays empty.
            PropertyInfo p = t.GetProperty("States");

            if (p != null)
            {
                _objStates = p.GetValue(_obj, null) as States;
            }

            if (_objStates != null)
                for (UInt32 i = 1; i <= _objStates.Items.Count; i++)
                    _states.Add(i);

            return new StandardValuesCollection(_states);
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
