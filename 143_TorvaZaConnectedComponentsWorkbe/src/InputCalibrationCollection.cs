/*
 * A collection of input calibration elements that shows each element to a property grid as its own
 * property and reports "InputCalibrationGroups" as its ConvertName.
 */
using System;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [Serializable]
    public class InputCalibrationCollection : InputConfigElemCollectionBase<InputCalibrationConfigurationElement>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public InputCalibrationCollection()
            : base()
        {
        }

        public override System.ComponentModel.PropertyDescriptorCollection GetProperties()
        {
            var pdc = new System.ComponentModel.PropertyDescriptorCollection(null);

            // One descriptor is built per element from its index, so the grid lists elements in
            // collection order, and an empty collection gives an empty descriptor set.
            for (int idx = 0; idx < this.Count; idx++)
            {
                InputCalibrationPropertyDescriptor pd = new InputCalibrationPropertyDescriptor(this, idx);
                pdc.Add(pd);
            }
            return pdc;
        }


        public override string ConvertName
        {
            get { return "InputCalibrationGroups"; }
        }
    }
}
