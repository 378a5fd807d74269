/*
 * Makes a debounce configuration collection describe itself as one property per element, building
 * each descriptor from the collection and that element's index. It also reports the fixed name
 * InputDebounceGroups for conversion.
 */
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using System;
using System.ComponentModel;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [Serializable]
    public class InputDebounceCollection : InputConfigElemCollectionBase<InputDebounceConfigurationElement>
    {
        #region DescriptorInitialization

        public override PropertyDescriptorCollection GetProperties()
        {
            PropertyDescriptorCollection pdc = new PropertyDescriptorCollection(null);

            // loop over input debounce config items and add property descriptors
            for (int i = 0; i < this.Count; i++)
            {
                // With Count 3 this yields descriptors for indices 0, 1 and 2; an empty collection
                // returns an empty descriptor set.
                InputDebouncePropertyDescriptor om = new InputDebouncePropertyDescriptor(this, i);
                pdc.Add(om);
            }

            return pdc;
        }

        public override string ConvertName
        {
            get { return "InputDebounceGroups"; }
        }

        #endregion
    }
}
