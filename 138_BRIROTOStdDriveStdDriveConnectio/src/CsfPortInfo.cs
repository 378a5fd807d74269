using System.Collections.Generic;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.Config;

namespace BRIROTO.StdDrive.StdDriveConnections
{
    /// <summary>
    /// This class is used the contain the file data for a single node
    /// </summary>
    internal class CsfPortInfo : ICsfPortInfo
    {
        #region Properties

        /// <summary>
        /// The file index of the start of this port's data
        /// </summary>
        public int StartIndex { get; set; }

        /// <summary>
        /// The file index of the start of this port's block data
        /// </summary>
        public int BlockStartIndex { get; set; }

        public int CurrentPort { get; set; }

        /// <summary>
        /// The instance
        /// </summary>
        public ushort Instance { get; set; }

        /// <summary>
        /// The data for this port as it is read in from the file
        /// </summary>
        public DpiConfigParsedData ParsedData { get; set; }

        /// <summary>
        /// The header data for this port
        /// </summary>
        public Stream_InstanceHeaderInfo InstanceHeaderInfo { get; set; }

        /// <summary>
        /// The virtual dual data for this port
        /// </summary>
        public Stream_VirtualDualInfo VirtualDualInfo { get; set; }

        /// <summary>
        /// The stream block data for this port
        /// </summary>
        public Stream_PortBlockData PortBlockData { get; set; }

        #endregion

        #region Port Calculations

        /// <summary>
        /// Collects parameter values from class 3 attribute 9 entries, keyed by instance number,
        /// which is the parameter number.
        /// </summary>
        public ResponseMessage<SortedList<ushort, uint>> CalculateParameters()
        {
            ResponseMessage<SortedList<ushort, uint>> ret = new ResponseMessage<SortedList<ushort, uint>>();
            ret.ResponseData = new SortedList<ushort, uint>();
            // ParsedData must be set; it stays null when the port's blocks failed to parse at
            // load.
            ResultInfo info = ParsedData.TryParseConfigDataBlocks();

            if (!info.IsSuccess)
            {
                return new ResponseMessage<SortedList<ushort, uint>>(info);
            }

            foreach (var parameter in ParsedData.ConfigData)
            {
                if (parameter.Location.ClassNumber != 3 || parameter.Location.AttributeNumber != 9)
                    continue;

                byte[] paramValues = new byte[parameter.Data.Count];
                parameter.Data.CopyTo(paramValues, 0);

                // When an instance appears twice the first value is kept.
                if (!ret.ResponseData.ContainsKey(parameter.Location.InstanceNumber))
                {
                    // Set the UINT values 
                    switch (paramValues.Length)
                    {
                        case 1:
                            {

                                ret.ResponseData.Add(parameter.Location.InstanceNumber, paramValues[0]);
                                break;
                            }
                        case 2:
                            {

                                ret.ResponseData.Add(parameter.Location.InstanceNumber, System.BitConverter.ToUInt16(paramValues, 0));
                                break;
                            }
                        // A 3 byte value is zero-padded to 4 bytes before it is read;
                        // other lengths are skipped without an entry.
                        case 4:
                        case 3:
                            {
                                byte[] value4 = new byte[4];
                                System.Array.Copy(paramValues, value4, paramValues.Length);
                                ret.ResponseData.Add(parameter.Location.InstanceNumber, System.BitConverter.ToUInt32(value4, 0));
                                break;
                            }
                    }
                }
            }
            return ret;
        }

        #endregion
    }
}
