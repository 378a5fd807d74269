/*
 * Holds one motion axis's name, logical axis id and physical id as a plain serializable object
 * implementing IAxisBase.
 */
using System;
using System.Xml.Serialization;

using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.ConnectedControllerConfigComms;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

namespace SELDALOR.Micro800.Motion
{
    [Serializable]
    public class FBAxisBase : IAxisBase
    {
        public string Name { get; set; }
        public UInt16 LogicalAxisId { get; set; }

        public MotionAxisPhysicalID PhysicalId
        {
            get { return physicalID; }
            set { physicalID = value; }
        }

        /// <summary>
        /// Starts as physical id 0, so PhysicalId is not null unless a caller assigns null.
        /// </summary>
        private MotionAxisPhysicalID physicalID = new MotionAxisPhysicalID(0);
    }
}
