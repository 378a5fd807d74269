namespace JALROTIX.CommonLibrary.Designtime.ComponentModel
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Presents a wrapped property as read-only to a property grid while passing every other member
    /// through to the wrapped descriptor.
    /// </summary>
    public class ReadOnlyPropertyDescriptor : PropertyDescriptor
    {
        private PropertyDescriptor m_PD;

        /// <summary>
        /// Passing pd to base copies its name and attributes, so the wrapper shows under the same
        /// name and category.
        /// </summary>
        public ReadOnlyPropertyDescriptor(PropertyDescriptor pd)
            : base(pd)
        {
            m_PD = pd;
        }

        // Pass thru to the base prop.
        public override bool CanResetValue(object component)
        {
            return m_PD.CanResetValue(component);
        }

        public override Type ComponentType
        {
            get { return m_PD.ComponentType; }
        }

        // Just pass thru, as we don't manipulate the value.
        public override object GetValue(object component)
        {
            return m_PD.GetValue(component);
        }

        // Always read only.
        public override bool IsReadOnly
        {
            get { return true; }
        }

        // We can tell what the prop type is
        public override Type PropertyType
        {
            get { return m_PD.PropertyType; }
        }

        // Reset to default value if you support a default on the base prop.
        public override void ResetValue(object component)
        {
            m_PD.ResetValue(component);
        }

        /// <summary>
        /// Still forwards to the wrapped descriptor, so code calling SetValue directly can change
        /// the value even though IsReadOnly is true.
        /// </summary>
        public override void SetValue(object component, object value)
        {
            m_PD.SetValue(component, value);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return m_PD.ShouldSerializeValue(component);
        }
    }
}
