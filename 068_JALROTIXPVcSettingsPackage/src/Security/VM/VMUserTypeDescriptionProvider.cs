using System;
using System.ComponentModel;

namespace JALROTIX.PVcSettingsPackage.Security.VM
{
    /// <summary>
    /// Type description provider of VMUser: wraps the default descriptor in a
    /// VMUserCustomTypeDescriptor, which adds one bool property per right.
    /// </summary>
    public class VMUserTypeDescriptionProvider : TypeDescriptionProvider
    {
        public VMUserTypeDescriptionProvider()
            : base(TypeDescriptor.GetProvider(typeof(object)))
        {
        }

        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            return new VMUserCustomTypeDescriptor(base.GetTypeDescriptor(objectType, instance));
        }
    }
}
