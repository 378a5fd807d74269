namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    /// <summary>
    /// This is a list of UPM module IDs
    /// </summary>
    public enum UPModulePhysicalIds : ushort
    {
        Analog_2080_IF2 = 0x60,
        Analog_2080_IF4 = 0x62,
        Analog_2080_OF2 = 0x64,
        Analog_2080_TC2 = 0x66,
        Analog_2080_RTD2 = 0x68,
        /// <summary>
        /// The member name is spelled "Speciaty". References must use it as written.
        /// </summary>
        Speciaty_2080_MEMBAK_RTC = 0x02,
        Speciaty_2080_MOT_HSC = 0x30,
        Speciaty_2080_TRIMPOT6 = 0x48,
        Digital_2080_IQ4 = 0xC0,
        Digital_2080_OB4 = 0xC1,
        Digital_2080_OV4 = 0xC2,
        Digital_2080_IQ4OB4 = 0xC3,
        Digital_2080_IQ4OV4 = 0xC4,
        Digital_2080_OW4I = 0xC5,
        Communication_2080_SERIAL_ISOL = 0x20,
        Communication_2080_DNET20 = 0x22,
    }
}
