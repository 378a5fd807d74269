/*
 * Extends the Ddb file connection with a parse that returns Dno port information for one port.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI
{
    using BRIROTO.DataModel;

    public interface IDnoFileConnection : IDdbFileConnection
    {
        #region Methods

        ResponseMessage<IDnoPortInfo> ParseDnoPort(byte port);

        #endregion

    }

}
