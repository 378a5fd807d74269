/*
 * Describes what is parsed for one port of a Csf file: the port and instance, the header, virtual
 * dual and port block streams, and the parsed configuration.
 */
using System.Collections.Generic;

using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Config;

namespace BRIROTO.StdDrive.DPI
{
    public interface ICsfPortInfo
    {
        #region properties

        int CurrentPort { get; set; }
        ushort Instance { get; set; }
        DpiConfigParsedData ParsedData { get; set; }
        Stream_InstanceHeaderInfo InstanceHeaderInfo { get; set; }
        Stream_VirtualDualInfo VirtualDualInfo { get; set; }
        Stream_PortBlockData PortBlockData { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns, wrapped in a ResponseMessage, a SortedList from ushort keys to uint values, so
        /// each key appears once and they come out in ascending order.
        /// </summary>
        ResponseMessage<SortedList<ushort, uint>> CalculateParameters();

        #endregion
    }
}
