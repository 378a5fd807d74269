/*
 * Plain settable holder implementing IDsiAddPeripheralInfo; nothing is validated, so unset
 * properties keep their default values.
 */
using System.Collections.Generic;
using System.Drawing;

namespace BRIROTO.StdDrive.DSI
{
	internal class DsiAddPeriphInfo : IDsiAddPeripheralInfo
	{
        #region IDsiAddPeripheralInfo 成員

        public DsiId DeviceId { get; set; }

        public System.Drawing.Image Image { get; set; }

        public string Name { get; set; }

        public string GroupName { get; set; }

        /// <summary>
        /// The assigned sequence is stored as given, so a lazy query runs again each time it is
        /// enumerated.
        /// </summary>
        public IEnumerable<IDsiAddPeripheral> ValidAdds { get; set; }

        #endregion
    }
}
