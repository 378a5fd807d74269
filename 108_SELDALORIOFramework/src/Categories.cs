using System;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// Backplane module category
    /// </summary>
    [Flags]
    public enum Categories
    {
        /// <summary>
        /// Flags values; a module normally combines a signal bit, a kind bit and a placement bit,
        /// such as input | digital | expansion.
        /// </summary>
        none           = 0x0000,
        output         = 0x0001,
        input          = 0x0002,
        digital        = 0x0004,
        analog         = 0x0008,
        communication  = 0x0010,
        specialty      = 0x0020,
        expansion      = 0x0040,
        UPM            = 0x0080,

        // The names the module manager and catalog (124) read, on the same bits; Generic has no
        // bit of its own and takes the next free one.
        None           = none,
        RESERVED       = none,
        Input          = input,
        INPUT          = input,
        Output         = output,
        OUTPUT         = output,
        Digital        = digital,
        DigitalIO      = digital,
        Analog         = analog,
        AnalogIO       = analog,
        Comms          = communication,
        Network        = communication,
        Specialty      = specialty,
        Expansion      = expansion,
        ExpansionType  = expansion,
        Micro          = expansion,
        UP             = UPM,
        UmpType        = UPM,
        Proprietary    = UPM,
        Plugin         = UPM,
        Generic        = 0x0100,
        // Added for 136 (names its callers read; no value given): the next free bits, or the bits the name combines.
        IOBlad = 0x0200,
        IfmExpansionIOBlade = 0x0400,
        IOBladOptional = 0x0800,
        Communication = communication,
        UPAnalog = UPM | analog,
        UPDigital = UPM | digital,
        UPComms = UPM | communication,
        UPSpecialty = UPM | specialty,
    }
}
