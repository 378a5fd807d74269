using System.Collections.Generic;

namespace JALROTIX.PVcValidationLibrary
{
    /// <summary>
    /// I/O words of one slot of an SLC 500 rack.
    /// </summary>
    public class SLCSlotConfigData
    {
        public int m_SlotNumber;
        public int m_InputWords;
        public int m_OutputWords;
    }

    /// <summary>
    /// Controller settings that the SLC address rules read: the controller address and the
    /// configured rack slots.
    /// </summary>
    public class SLCControllerSettings
    {
        public string controllerAddress;
        public List<SLCSlotConfigData> listSLCConfigData;
    }
}
