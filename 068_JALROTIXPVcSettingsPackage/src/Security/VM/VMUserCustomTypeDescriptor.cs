/*
 * Extends a user's property list with one boolean property per entry in UserRightsVM.Rights, so a
 * bound grid can show a column per right. Both GetProperties overloads pass the base collection
 * through GetCustomProperties. That method copies the original descriptors and appends one
 * UserRightPropertyDescriptor per right, in list order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace JALROTIX.PVcSettingsPackage.Security.VM
{
    public class VMUserCustomTypeDescriptor : CustomTypeDescriptor
    {
        public VMUserCustomTypeDescriptor(ICustomTypeDescriptor parent)
            : base(parent)
        {
        }

        private PropertyDescriptorCollection GetCustomProperties(PropertyDescriptorCollection propDescCollection)
        {
            PropertyDescriptor rightsPD = propDescCollection["Rights"];
            // The array holds the original descriptors followed by one slot for each right.
            PropertyDescriptor[] l_OtherProps = new PropertyDescriptor[propDescCollection.Count + UserRightsVM.Rights.Count];
            propDescCollection.CopyTo(l_OtherProps, 0);

            int index = propDescCollection.Count;

            foreach (var right in UserRightsVM.Rights)
            {
                // Each descriptor is keyed by the right's property name, not its visible name.
                l_OtherProps[index] = new UserRightPropertyDescriptor(rightsPD, right.Value);
                index += 1;
            }

            PropertyDescriptorCollection newProps = new PropertyDescriptorCollection(l_OtherProps);

            return newProps;
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetCustomProperties(base.GetProperties(attributes));
        }
        public override PropertyDescriptorCollection GetProperties()
        {
            return GetCustomProperties(base.GetProperties());
        }
    }
}
