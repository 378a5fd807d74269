/*
 * A typed descriptor for one InputCalibrationCollection element chosen by index, with all of its
 * behaviour taken from the generic base class.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    public class InputCalibrationPropertyDescriptor : InputConfigElemPropDescriptorBase<InputCalibrationCollection, InputCalibrationConfigurationElement>
    {
        public InputCalibrationPropertyDescriptor(InputCalibrationCollection coll, int idx): base(coll,idx)
        {
        }
    }
}
