/*
 * A bool setting whose owner can be any IDsiModuleData, backed by one parameter; GetFullValue
 * wraps a bool as KindredData.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI.MultiDrive_Modbus
{
    public interface IPf520MultiDriveCfg : IReadableValue<bool>, IWritableValue<bool>
    {
        IDsiModuleData Owner
        {
            get;
        }
        IDsiParameterItem Parameter
        {
            get;
        }

        KindredData<bool> GetFullValue(bool value);

    }
}
