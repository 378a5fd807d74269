using System.Collections.Generic;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// UPCIPManager 
    /// </summary>
    public class UPCIPManager : IUPCIPManager
    {
        /// <summary>
        /// Order matters: AddCIPUP uses the first creator whose VerifyCondition accepts the module.
        /// </summary>
        private IList<IUPCIPCreator> _cipCreators = new List<IUPCIPCreator>();

        /// <summary>
        /// Initializes a new instance of the UPCIPManager class.
        /// </summary>
        public UPCIPManager()
        {
            InitializeCIPCreator();
        }

        private void InitializeCIPCreator()
        {
            _cipCreators.Add(new UPSerialPortCIPCreator());
            _cipCreators.Add(new UPTrimPotCIPCreator());
            _cipCreators.Add(new UPRTCCIPCreator());
            _cipCreators.Add(new UPMemoryModuleCIPCreator());
            _cipCreators.Add(new UPMotionHSCApplicationCIPCreator());
        }

        /// <summary>
        /// Added DO,RTC, Memory, HSC application module CIP into DeviceInfo dynamatically
        /// </summary>
        /// <param name="upModule">UPModule</param>
        /// <param name="slot">Into what slot to add</param>

        public void AddCIPUP(IUPModule upModule, int slot)
        {
            // A module that no creator accepts is ignored.
            var cipCreator = _cipCreators.FirstOrDefault(el => el.VerifyCondition(upModule));

            if (cipCreator == null)
            {
                return;
            }

            cipCreator.AddCIPObject(upModule, slot);
        }

        /// <summary>
        /// Deleted DO,RTC, Memory, HSC application module CIP into DeviceInfo dynamatically
        /// </summary>
        /// <param name="iUP">UPModule</param>
        /// <param name="slot">Out from what slot to delete</param>

        public void DeleteCIPUP(IUPModule iUP, int slot)
        {
            // Every creator is asked to remove, and each one decides whether the module and slot
            // are its own.
            foreach (IUPCIPCreator cipCreator in _cipCreators)
            {
                cipCreator.RemoveCIPObject(iUP, slot);
            }
        }
    }
}
