/*
 * Specializes the generic element property descriptor for debounce collections and elements,
 * passing the collection and index unchanged to the base.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    public class InputDebouncePropertyDescriptor : InputConfigElemPropDescriptorBase<InputDebounceCollection, InputDebounceConfigurationElement>
    {
        public InputDebouncePropertyDescriptor(InputDebounceCollection coll, int idx) :
            base(coll, idx)
        {
        }
    }
}
