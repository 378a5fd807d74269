using System;
using System.ComponentModel;

namespace JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters
{
    /// <summary>
    /// Orders expandable child properties by their PropertyOrder value.
    /// </summary>
    public class PropertySorter : ExpandableObjectConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            //Get all properties from type
            PropertyDescriptorCollection initialProps = TypeDescriptor.GetProperties(value, attributes);

            //Create an array list to store our sorting
            System.Collections.ArrayList properties = new System.Collections.ArrayList();
            foreach (PropertyDescriptor pd in initialProps)
            {
                //Find the PropertyOrder attribute
                Attribute attribute = pd.Attributes[typeof(PropertyOrderAttribute)];
                if (attribute != null)
                {
                    //Add a PropertyOrderPair to our list, so we can sort with it later
                    //Pair stores name and #Order
                    PropertyOrderAttribute poa = (PropertyOrderAttribute)attribute;
                    properties.Add(new PropertyOrderPair(pd.Name, poa.Order));
                }
                else
                {
                    //Create one to use in our sorting
                    properties.Add(new PropertyOrderPair(pd.Name, 0));
                }
            }
            //Sort our collection
            properties.Sort();

            //Re-create our properties list in sorted order
            System.Collections.ArrayList sortedOrder = new System.Collections.ArrayList();
            foreach (PropertyOrderPair pop in properties)
            {
                sortedOrder.Add(pop.Name);
            }
            //Sort the properties by our array
            return initialProps.Sort((string[])sortedOrder.ToArray(typeof(string)));
        }
    }

    /// <summary>
    /// Gives a property its position in the grid; lower values come earlier.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyOrderAttribute : Attribute
    {
        public PropertyOrderAttribute(int order)
        {
            _order = order;
        }
        int _order;
        public int Order
        {
            get { return _order; }
        }
    }
}

namespace JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters
{
    /// <summary>
    /// A property name with its order; sorts by order, then by name.
    /// </summary>
    public class PropertyOrderPair : IComparable
    {
        public PropertyOrderPair(string name, int order)
        {
            Name = name;
            Order = order;
        }

        public string Name { get; private set; }

        public int Order { get; private set; }

        public int CompareTo(object obj)
        {
            PropertyOrderPair other = (PropertyOrderPair)obj;
            if (Order != other.Order)
                return Order.CompareTo(other.Order);
            return string.Compare(Name, other.Name, StringComparison.Ordinal);
        }
    }
}
