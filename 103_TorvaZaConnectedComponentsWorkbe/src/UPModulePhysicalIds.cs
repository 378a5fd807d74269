/*
 * Names UPM module identifiers as 16-bit values; with ushort as the base type a raw id can be cast
 * to a member directly, and since every value is distinct each listed id has exactly one name.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    /// <summary>
    /// This is a list of UPM module IDs
    /// </summary>
    public enum UPModulePhysicalIds : ushort
    {
        /// <summary>
        /// Analog ids step by two, from 0x60 to 0x68.
        /// </summary>
        Analog_2080_IF2 = 0x60,
        Analog_2080_IF4 = 0x62,
        Analog_2080_OF2 = 0x64,
        Analog_2080_TC2 = 0x66,
        Analog_2080_RTD2 = 0x68,
        Speciaty_2080_MEMBAK_RTC = 0x02,
        Speciaty_2080_MOT_HSC = 0x30,
        Speciaty_2080_TRIMPOT6 = 0x48,
        /// <summary>
        /// Digital ids run one apart, from 0xC0 to 0xC5.
        /// </summary>
        Digital_2080_IQ4 = 0xC0,
        Digital_2080_OB4 = 0xC1,
        Digital_2080_OV4 = 0xC2,
        Digital_2080_IQ4OB4 = 0xC3,
        Digital_2080_IQ4OV4 = 0xC4,
        Digital_2080_OW4I = 0xC5,
        Communication_2080_SERIAL_ISOL = 0x20,
        Communication_2080_DNET20 = 0x22,
        /// <summary>
        /// 1762/1764 modules with their own tree page (UPTDBPageCreatorMetadata).
        /// </summary>
        MOD_1762_IF4XOW2 = 0x80,
        /// <summary>
        /// With the entry above, these ids fill every value from 0x80 to 0x8F, one apart.
        /// </summary>
        MOD_1762_IF2OW2 = 0x81,
        MOD_1762_OW4 = 0x82,
        MOD_1762_OF4 = 0x83,
        MOD_1762_IF2OF2 = 0x84,
        MOD_1762_OB16 = 0x85,
        MOD_1762_OA8 = 0x86,
        MOD_1764_IQ16OW4 = 0x87,
        MOD_1764_IQ24OW4 = 0x88,
        MOD_1764_IQ28OW8 = 0x89,
        MOD_1764_IQ32 = 0x8A,
        MOD_1764_IQ24 = 0x8B,
        MOD_1764_IQ24QW2 = 0x8C,
        MOD_1764_OW4 = 0x8D,
        MOD_1764_OW16 = 0x8E,
        MOD_1764_OW8I = 0x8F,
    }
}
