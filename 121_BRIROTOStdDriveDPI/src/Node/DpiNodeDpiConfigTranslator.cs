/*
 * Answers the same node queries from a parsed DPI configuration by scanning
 * ConfigConnection.Data.SubDataStores, where each entry's HeaderBlock2 gives a source port number,
 * source type and config instance. Port lists and support bits count only entries whose
 * SourceConfigInstance is 1. An entry with source type 0 or RealData is a real port, and one with
 * VirtualData is a virtual port; both lists are sorted in ascending order. Support bits are
 * answered only for port 0 on a non-virtual query. The remaining interface members throw
 * NotSupportedException.
 */
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DPI.PeripheralPorts;
using BRIROTO.DataModel;
using System;

namespace BRIROTO.StdDrive.DPI.Node
{

    internal class DpiNodeDpiConfigTranslator : DpiConfigTranslator, IDpiNodeTranslator
    {
        #region DdbTranslator Overrides

        /// <summary>
        /// Protected method to clone an existing translator without cloning the current translated data.
        /// </summary>
        protected override Translator CloneWithoutData()
        {
            return new DpiNodeDpiConfigTranslator();
        }
        #endregion //DdbTranslator Overrides

        #region IDpiNodeTranslator Members

        public ResponseMessage<ushort> GetProductType()
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<DpiId> GetId(byte port, bool virtualPort)
        {
            // Looks up instance 1 of the given port, real or virtual as asked, and lets the parsed
            // entry build its own ID. A lookup failure is returned with its ResultInfo and no
            // data.
            ResponseMessage<DpiConfigParsedData> getPortRes = ConfigConnection.Data.GetPortInstance(port, virtualPort, 1);
            if (!getPortRes.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<DpiId>(getPortRes.ResultInfo);
            }

            return getPortRes.ResponseData.GetId();
        }

        public ResponseMessage<List<byte>> GetRealPorts()
        {
            List<byte> realPorts = new List<byte>();
            foreach (DpiConfigParsedData port in ConfigConnection.Data.SubDataStores)
            {
                if (port.HeaderBlock2.SourceConfigInstance == 1)
                {
                    // Both a zero source type and RealData mark a real port; entries with
                    // VirtualData or any other type are skipped here.
                    if (port.HeaderBlock2.SourceType == 0 || port.HeaderBlock2.SourceType == DpiConfigSourceType.RealData)
                    {
                        realPorts.Add(port.HeaderBlock2.SourcePortNumber);
                    }
                }
            }

            // Sorting puts the ports in numeric order whatever the store order. For example,
            // entries for ports 5, 0 and 2 give [0, 2, 5].
            realPorts.Sort();
            return new ResponseMessage<List<byte>>(realPorts, DateTime.UtcNow);
        }

        public ResponseMessage<int> GetConnectedPort()
        {
            // Always reports port -1, and the result carries the current UTC time.
            return new ResponseMessage<int>(-1, DateTime.UtcNow);
        }

        public ResponseMessage<DpiProductSupportOptions> GetSupportBits(byte port, bool virtualPort)
        {
            // Any port other than 0, or any virtual query, gets None. For example, port 2 returns
            // None even when virtual entries exist.
            if (port != 0 || virtualPort)
            {
                return new ResponseMessage<DpiProductSupportOptions>(DpiProductSupportOptions.None, DateTime.UtcNow);
            }
            foreach (DpiConfigParsedData subPort in ConfigConnection.Data.SubDataStores)
            {
                // One instance-1 VirtualData entry is enough to report ExtendedProductOptions;
                // with none, the result is None.
                if (subPort.HeaderBlock2.SourceConfigInstance == 1 && subPort.HeaderBlock2.SourceType == DpiConfigSourceType.VirtualData)
                {
                    return new ResponseMessage<DpiProductSupportOptions>(DpiProductSupportOptions.ExtendedProductOptions, DateTime.UtcNow);
                }
            }

            return new ResponseMessage<DpiProductSupportOptions>(DpiProductSupportOptions.None, DateTime.UtcNow);
        }

        public ResponseMessage<DpiProductExtendedSupportOptions> GetExtendedSupportBits(byte port, bool virtualPort)
        {
            if (port != 0 || virtualPort)
            {
                return new ResponseMessage<DpiProductExtendedSupportOptions>(DpiProductExtendedSupportOptions.None, DateTime.UtcNow);
            }

            foreach (DpiConfigParsedData subPort in ConfigConnection.Data.SubDataStores)
            {
                if (subPort.HeaderBlock2.SourceConfigInstance == 1 && subPort.HeaderBlock2.SourceType == DpiConfigSourceType.VirtualData)
                {
                    // This follows the same test as GetSupportBits, so a caller that sees
                    // ExtendedProductOptions on port 0 will find VirtualAccess_Router here.
                    return new ResponseMessage<DpiProductExtendedSupportOptions>(DpiProductExtendedSupportOptions.VirtualAccess_Router, DateTime.UtcNow);
                }
            }

            return new ResponseMessage<DpiProductExtendedSupportOptions>(DpiProductExtendedSupportOptions.None, DateTime.UtcNow);
        }

        public ResponseMessage<List<byte>> GetActiveVirtualPorts(byte port, bool virtualPort, MessagePriority priority)
        {
            // The list is built from every instance-1 VirtualData entry in the configuration,
            // whatever port is passed.
            List<byte> virtualPorts = new List<byte>();
            foreach (DpiConfigParsedData subPort in ConfigConnection.Data.SubDataStores)
            {
                if (subPort.HeaderBlock2.SourceConfigInstance == 1 && subPort.HeaderBlock2.SourceType == DpiConfigSourceType.VirtualData)
                {
                    virtualPorts.Add(subPort.HeaderBlock2.SourcePortNumber);
                }
            }

            virtualPorts.Sort();
            return new ResponseMessage<List<byte>>(virtualPorts, DateTime.UtcNow);
        }

        /// <summary>
        /// SendGeneric and every member after it throw NotSupportedException.
        /// </summary>
        public OnlineResponseMessage SendGeneric(OnlineMessage message)
        {
            throw new NotSupportedException();
        }

        public void ReadN41StsFdbkCmdRef(object userToken, MessagePriority priority, ReferenceAndFeedbackInformation refFdbkInfo, Response<StatusFeedback> clientCallback)
        {
            throw new NotSupportedException();
        }

        public void WriteN41StsFdbkCmdRef(CommandReference data, object userToken, MessagePriority priority, ReferenceAndFeedbackInformation refFdbkInfo, Response<CommandReference> clientCallback)
        {
            throw new NotSupportedException();
        }

        public void ReadN45StsFdbkCmdRef(object userToken, MessagePriority priority, Response<StatusFeedback> clientCallback)
        {
            throw new NotSupportedException();
        }

        public void WriteN45StsFdbkCmdRef(CommandReference data, object userToken, MessagePriority priority, Response<CommandReference> clientCallback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<TimeSpan> WriteControlTimeout(TimeSpan data)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
