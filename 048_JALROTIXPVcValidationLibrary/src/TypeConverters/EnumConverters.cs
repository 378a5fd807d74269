using System.ComponentModel;
using JALROTIX.PVcValidationLibrary.Enumerations;

namespace JALROTIX.PVcValidationLibrary.TypeConverters
{
    /// <summary>Converts a protocol (driver) name of the settings to EnumProtocol.</summary>
    public class ProtocolEnumConverter : EnumConverter
    {
        public ProtocolEnumConverter() : base(typeof(EnumProtocol)) { }
    }

    /// <summary>Converts a controller type name of the settings to EnumController.</summary>
    public class ControllerEnumConverter : EnumConverter
    {
        public ControllerEnumConverter() : base(typeof(EnumController)) { }
    }
}
