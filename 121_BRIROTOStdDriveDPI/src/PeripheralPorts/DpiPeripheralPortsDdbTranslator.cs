/*
 * Answers the DPI peripheral-port queries from a device's parsed DDB port description instead of
 * from live device reads. The methods that hold real data each call the inherited ParseDdbPort for
 * port 0, return its failure unchanged, and otherwise derive a value from the compatible-driver
 * table, the port list or the access-level table. The remaining members answer at once with a
 * not-supported result, or in a few cases a fixed value. Each asynchronous overload builds the
 * same kind of answer and hands it to the caller's callback through ThreadInvoker.BeginInvoke. The
 * class holds no fields, so no state is shared between calls.
 */
namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
    using System;

    using BRIROTO.BasicObjects;
    using BRIROTO.CipObjects.DPI;
    using BRIROTO.StdDrive.DPI.Selections;
    using BRIROTO.StdDrive.DPI.Properties;
    using BRIROTO.DataModel; // required for Clone method
    using ElnoVan;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Implements the peripheral-ports translator interface on top of DdbTranslator, whose
    /// ParseDdbPort supplies every data-bearing answer here.
    /// </summary>
    internal class DpiPeripheralPortsDdbTranslator : DdbTranslator, IDpiPeripheralPortsTranslator
    {
        /// <summary>
        /// Builds a 16-bit port mask from the keys of the compatible-driver table, for devices
        /// whose schema advertises the compatible-drivers-list extension.
        /// </summary>
        public ResponseMessage<PortBitFlags> ReadAvailablePeripheralPorts()
        {
            bool isLegacyPort;
            // The legacy-port flag from ParseDdbPort is not used by this method.
            ResponseMessage<IDdbPortInfo> ddbPort = ParseDdbPort(0, false, out isLegacyPort);
            if (!ddbPort.ResultInfo.IsSuccess)
            {
                // A failed parse is wrapped as-is, so the caller sees the parser's own error.
                return new ResponseMessage<PortBitFlags>(ddbPort);
            }

            UInt16 portFlags = 0;                    // PortBitFlags

            // Exclude devices not supporting EXT_SUPPORT_FLAG_COMPATIBLE_DRIVER_LIST
            if (!EnumHelper.IsBitSetUInt64(ddbPort.ResponseData.SchemaLevelData.ExtendedSupportBits, DpiProductExtendedSupportOptions.CompatibleDriversList))
            {
                // Devices without the extended-support bit get a not-supported error rather than
                // an empty mask.
                return new ResponseMessage<PortBitFlags>(new ResultInfo(new ResultInfoErrorText(Resources.NotSupported, Resources.CanOnlyGetAvailablePortsForDevicesSupporti)));
            }

            foreach (int portNumber in ddbPort.ResponseData.CompatibleDriversData.compatibleDrivers.Keys)
            {
                // The int key is cast to a byte, keeping only its low eight bits, and the 16-bit
                // mask can only represent ports 0 to 15.
                Byte port = (Byte)portNumber;
                // Dictionary keys are unique, so adding each bit gives the same result as OR-ing
                // it in. For example, keys 0, 1, 2 and 5 give 1 + 2 + 4 + 32 = 0x27.
                portFlags += (UInt16)(1 << port);
            }
            // Continuing the example, 0x27 & 0xFFFE = 0x26, so ports 1, 2 and 5 are reported and
            // port 0 never is, even when the table has an entry for it.
            portFlags &= 0xfffe; // always disallow port 0

            return new ResponseMessage<PortBitFlags>((PortBitFlags)portFlags, DateTime.UtcNow);
        }

        /// <summary>
        /// Not supported from DDB data. Like the other synchronous stubs, it uses the header and
        /// message resources for the error text.
        /// </summary>
        public ResponseMessage<ParameterList> ReadSmartParameterList()
        {
            return new ResponseMessage<ParameterList>(
                new ResultInfo(new ResultInfoErrorText(Resources.NotSupported_Header, Resources.NotSupported_Message)));
        }

        /// <summary>
        /// The asynchronous stubs report NotSupported as both the header and the message of the
        /// error text, unlike their synchronous counterparts, and they pass the user token back
        /// through the response.
        /// </summary>
        public void ReadSmartParameterList(object userToken, MessagePriority priority, Response<ParameterList> clientCallback)
        {
            ThreadInvoker.BeginInvoke(clientCallback, 
                new ResponseMessage<ParameterList>(userToken,
                    new ResultInfo(new ResultInfoErrorText(Resources.NotSupported, Resources.NotSupported))));
        }

        public ResponseMessage<UInt32> ReadUserSetSelectionInstance()
        {
            // Returns the fixed instance number from DdbSelectionInstances with an explicit
            // success result. Its timestamp is local time, whereas the parsed-data methods stamp
            // UtcNow.
            return new ResponseMessage<UInt32>(DdbSelectionInstances.UserSetSelectionInstance, DateTime.Now)
            {
                ResultInfo = ResultInfo.GetSuccessResult()
            };
        }
        public ResponseMessage<UserSetCommandData> WriteUserSetCommandWrite(UserSetCommandData data)
        {
            return new ResponseMessage<UserSetCommandData>(
                new ResultInfo(new ResultInfoErrorText(Resources.NotSupported_Header, Resources.NotSupported_Message)));
        }

        public void WriteUserSetCommandWrite(UserSetCommandData data, object userToken, MessagePriority priority, Response<UserSetCommandData> clientCallback)
        {
            ThreadInvoker.BeginInvoke(clientCallback,
                new ResponseMessage<UserSetCommandData>(userToken,
                    new ResultInfo(new ResultInfoErrorText(Resources.NotSupported, Resources.NotSupported))));
        }

        public ResponseMessage<ParameterList> ReadStatusParameterList()
        {
            return new ResponseMessage<ParameterList>(
                new ResultInfo(new ResultInfoErrorText(Resources.NotSupported_Header, Resources.NotSupported_Message)));
        }

        public void ReadStatusParameterList(object userToken, MessagePriority priority, Response<ParameterList> clientCallback)
        {
            ThreadInvoker.BeginInvoke(clientCallback,
                new ResponseMessage<ParameterList>(userToken,
                    new ResultInfo(new ResultInfoErrorText(Resources.NotSupported, Resources.NotSupported))));
        }

        public ResponseMessage<ReferenceAndFeedbackInformation> ReadReferenceAndFeedbackInformation()
        {
            return new ResponseMessage<ReferenceAndFeedbackInformation>(
                new ResultInfo(new ResultInfoErrorText(Resources.NotSupported_Header, Resources.NotSupported_Message)));
        }

        public void ReadReferenceAndFeedbackInformation(object userToken, MessagePriority priority, Response<ReferenceAndFeedbackInformation> clientCallback)
        {
            ThreadInvoker.BeginInvoke(clientCallback,
                new ResponseMessage<ReferenceAndFeedbackInformation>(userToken,
                    new ResultInfo(new ResultInfoErrorText(Resources.NotSupported, Resources.NotSupported))));
        }

        public ResponseMessage<ManualReferenceInformation> ReadManualReferenceInformation()
        {
            return new ResponseMessage<ManualReferenceInformation>(
                new ResultInfo(new ResultInfoErrorText(Resources.NotSupported_Header, Resources.NotSupported_Message)));
        }

        public void ReadManualReferenceInformation(object userToken, MessagePriority priority, Response<ManualReferenceInformation> clientCallback)
        {
            ThreadInvoker.BeginInvoke(clientCallback,
                new ResponseMessage<ManualReferenceInformation>(userToken,
                    new ResultInfo(new ResultInfoErrorText(Resources.NotSupported, Resources.NotSupported))));
        }

        public ResponseMessage<UInt32> ReadAccessLevelSelectionInstance()
        {
            // Same fixed-value pattern as ReadUserSetSelectionInstance, using the access-level
            // selection instance.
            return new ResponseMessage<UInt32>(DdbSelectionInstances.AccessLevelSelectionInstance, DateTime.Now)
                {
                    ResultInfo = ResultInfo.GetSuccessResult()
                };
        }

        public ResponseMessage<ParameterList> ReadControlSourceSelectParameterList()
        {
            return new ResponseMessage<ParameterList>(
                new ResultInfo(new ResultInfoErrorText(Resources.NotSupported_Header, Resources.NotSupported_Message)));
        }

        /// <summary>
        /// Reports an empty write mask, timestamped DateTime.MinValue, instead of a not-supported
        /// error, so readers of the write mask always receive a PortMask value.
        /// </summary>
        public ResponseMessage<PortMask> ReadWriteMaskActive()
        {
            return new ResponseMessage<PortMask>(new PortMask() { Ports = PortMaskFlags.None }, DateTime.MinValue);
        }

        public void ReadWriteMaskActive(object userToken, MessagePriority priority, Response<PortMask> clientCallback)
        {
            // The user token is set after construction because this constructor form takes no
            // token, and the callback needs it to match the reply to its request.
            ResponseMessage<PortMask> msg = new ResponseMessage<PortMask>(new PortMask() { Ports = PortMaskFlags.None }, DateTime.MinValue);
            msg.UserToken = userToken;
            ThreadInvoker.BeginInvoke(clientCallback, msg);
        }

        public ResponseMessage<PortMask> WriteWriteMaskActive(PortMask data)
        {
            return new ResponseMessage<PortMask>(
                new ResultInfo(new ResultInfoErrorText(Resources.NotSupported_Header, Resources.NotSupported_Message)));
        }

        public void WriteWriteMaskActive(PortMask data, object userToken, MessagePriority priority, Response<PortMask> clientCallback)
        {
            ThreadInvoker.BeginInvoke(clientCallback,
                new ResponseMessage<PortMask>(userToken,
                    new ResultInfo(new ResultInfoErrorText(Resources.NotSupported, Resources.NotSupported))));
        }

        public ResponseMessage<PortMask> ReadLogicMaskActive()
        {
            return new ResponseMessage<PortMask>(
                new ResultInfo(new ResultInfoErrorText(Resources.NotSupported_Header, Resources.NotSupported_Message)));
        }

        public void ReadLogicMaskActive(object userToken, MessagePriority priority, Response<PortMask> clientCallback)
        {
            ThreadInvoker.BeginInvoke(clientCallback,
                new ResponseMessage<PortMask>(userToken,
                    new ResultInfo(new ResultInfoErrorText(Resources.NotSupported, Resources.NotSupported))));
        }

        public ResponseMessage<PortMask> WriteLogicMaskActive(PortMask data)
        {
            return new ResponseMessage<PortMask>(
                new ResultInfo(new ResultInfoErrorText(Resources.NotSupported_Header, Resources.NotSupported_Message)));
        }

        public void WriteLogicMaskActive(PortMask data, object userToken, MessagePriority priority, Response<PortMask> clientCallback)
        {
            ThreadInvoker.BeginInvoke(clientCallback,
                new ResponseMessage<PortMask>(userToken,
                    new ResultInfo(new ResultInfoErrorText(Resources.NotSupported, Resources.NotSupported))));
        }

        public ResponseMessage<PortMask> ReadPortMaskActive()
        {
            return new ResponseMessage<PortMask>(
                new ResultInfo(new ResultInfoErrorText(Resources.NotSupported_Header, Resources.NotSupported_Message)));
        }

        public void ReadPortMaskActive(object userToken, MessagePriority priority, Response<PortMask> clientCallback)
        {
            ThreadInvoker.BeginInvoke(clientCallback,
                new ResponseMessage<PortMask>(userToken,
                    new ResultInfo(new ResultInfoErrorText(Resources.NotSupported, Resources.NotSupported))));
        }

        public ResponseMessage<PortMask> WritePortMaskActive(PortMask data)
        {
            return new ResponseMessage<PortMask>(
                new ResultInfo(new ResultInfoErrorText(Resources.NotSupported_Header, Resources.NotSupported_Message)));
        }

        public void WritePortMaskActive(PortMask data, object userToken, MessagePriority priority, Response<PortMask> clientCallback)
        {
            ThreadInvoker.BeginInvoke(clientCallback,
                new ResponseMessage<PortMask>(userToken,
                    new ResultInfo(new ResultInfoErrorText(Resources.NotSupported, Resources.NotSupported))));
        }

        /// <summary>
        /// Unlike ReadAvailablePeripheralPorts, this builds the mask from the parsed PortList and
        /// does not check the compatible-drivers extension bit.
        /// </summary>
        public ResponseMessage<PortBitFlags> ReadAvailablePorts()
        {
            bool isLegacyPort;
            ResponseMessage<IDdbPortInfo> ddbPort = ParseDdbPort(0, false, out isLegacyPort);
            if (!ddbPort.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<PortBitFlags>(ddbPort);
            }

            UInt16 portFlags = 0;                    // PortBitFlags

            foreach (Byte port in ddbPort.ResponseData.PortList)
            {
                // Each listed port adds its own bit. For example, a PortList of 1 and 3 gives 2 +
                // 8 = 0x0A.
                portFlags += (UInt16)(1 << port);
            }
            // Port 0 is forced on here, whereas the peripheral-port mask forces it off. The
            // example above becomes 0x0B.
            portFlags |= 0x01; // always allow port 0

            return new ResponseMessage<PortBitFlags>((PortBitFlags)portFlags, DateTime.UtcNow);
        }

        public ResponseMessage<SIReferenceAndFeedbackInformation> ReadSIReferenceAndFeedbackInformation()
        {
            return new ResponseMessage<SIReferenceAndFeedbackInformation>(
                new ResultInfo(new ResultInfoErrorText(Resources.NotSupported_Header, Resources.NotSupported_Message)));
        }

        public void ReadSIReferenceAndFeedbackInformation(object userToken, MessagePriority priority, Response<SIReferenceAndFeedbackInformation> clientCallback)
        {
            ThreadInvoker.BeginInvoke(clientCallback,
                new ResponseMessage<SIReferenceAndFeedbackInformation>(userToken,
                    new ResultInfo(new ResultInfoErrorText(Resources.NotSupported, Resources.NotSupported))));
        }

        public ResponseMessage<RequiredVirtualDevices> ReadRequiredVirtualDevices()
        {
            bool isLegacyPort;
            ResponseMessage<IDdbPortInfo> ddbPort = ParseDdbPort(0, false, out isLegacyPort);
            if (!ddbPort.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<RequiredVirtualDevices>(ddbPort);
            }

            // The required-virtual-devices value is read directly from the compatible-driver data
            // of the parsed port, with the response built from the parse result.
            return new ResponseMessage<RequiredVirtualDevices>(ddbPort, ddbPort.ResponseData.CompatibleDriversData.requiredVirtualDevices);
        }

        public ResponseMessage<PortAllocationRead> ReadInstancePortAllocation(UInt16 instance)
        {
            return new ResponseMessage<PortAllocationRead>(
                new ResultInfo(new ResultInfoErrorText(Resources.NotSupported_Header, Resources.NotSupported_Message)));
        }

        public void ReadInstancePortAllocation(UInt16 instance, object userToken, MessagePriority priority, Response<PortAllocationRead> clientCallback)
        {
            ThreadInvoker.BeginInvoke(clientCallback,
                new ResponseMessage<PortAllocationRead>(userToken,
                    new ResultInfo(new ResultInfoErrorText(Resources.NotSupported, Resources.NotSupported))));
        }
        /// <summary>
        /// The instance argument is ignored, so every instance gets the same answer: the largest
        /// key in the schema's access-level table.
        /// </summary>
        public ResponseMessage<Byte> ReadInstanceAccessLevel(UInt16 instance)
        {
            bool isLegacyPort;
            ResponseMessage<IDdbPortInfo> ddbPort = ParseDdbPort(0, false, out isLegacyPort);
            if (!ddbPort.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<Byte>(ddbPort);
            }

            // get the highest set bit
            int highestBitSet = 0;
            // Takes the maximum key, starting from 0, so an empty table yields 0. For example,
            // keys 1, 4 and 2 give 4. The byte cast keeps only the low eight bits of a key above
            // 255.
            foreach (int accessKey in ddbPort.ResponseData.SchemaLevelData.AccessLevels.Keys)
            {
                if (accessKey > highestBitSet)
                {
                    highestBitSet = accessKey;
                }
            }

            return new ResponseMessage<Byte>((byte)highestBitSet, DateTime.UtcNow);
        }

        public void ReadInstanceAccessLevel(UInt16 instance, object userToken, MessagePriority priority, Response<Byte> clientCallback)
        {
            // Reuses the synchronous read and then attaches the token, so both overloads return
            // identical data and errors.
            ResponseMessage<Byte> message = ReadInstanceAccessLevel(instance);
            message.UserToken = userToken;
            ThreadInvoker.BeginInvoke(clientCallback, message);
        }

        public ResponseMessage<Byte> WriteInstanceAccessLevel(UInt16 instance, Byte data)
        {
            return new ResponseMessage<Byte>(
                new ResultInfo(new ResultInfoErrorText(Resources.NotSupported_Header, Resources.NotSupported_Message)));
        }

        public void WriteInstanceAccessLevel(UInt16 instance, Byte data, object userToken, MessagePriority priority, Response<Byte> clientCallback)
        {
            ThreadInvoker.BeginInvoke(clientCallback,
                new ResponseMessage<Byte>(userToken,
                    new ResultInfo(new ResultInfoErrorText(Resources.NotSupported, Resources.NotSupported))));
        }

        public ResponseMessage<ReferenceAndFeedbackInformation> ReadInstanceReferenceAndFeedbackInformation(UInt16 instance)
        {
            return new ResponseMessage<ReferenceAndFeedbackInformation>(
                new ResultInfo(new ResultInfoErrorText(Resources.NotSupported_Header, Resources.NotSupported_Message)));
        }

        public void ReadInstanceReferenceAndFeedbackInformation(UInt16 instance, object userToken, MessagePriority priority, Response<ReferenceAndFeedbackInformation> clientCallback)
        {
            ThreadInvoker.BeginInvoke(clientCallback,
                new ResponseMessage<ReferenceAndFeedbackInformation>(userToken,
                    new ResultInfo(new ResultInfoErrorText(Resources.NotSupported, Resources.NotSupported))));
        }

        /// <summary>
        /// Counts the compatible drivers listed under the given instance in the parsed
        /// compatible-driver table.
        /// </summary>
        public ResponseMessage<UInt16> ReadInstanceNumberOfCompatibleDrivers(UInt16 instance)
        {
            bool isLegacyPort;
            ResponseMessage<IDdbPortInfo> ddbPort = ParseDdbPort(0, false, out isLegacyPort);
            if (!ddbPort.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<UInt16>(ddbPort);
            }

            // An instance that is not a key reports zero drivers, just as
            // ReadInstanceCompatibleDriversList checks ContainsKey and returns an empty array
            // instead.
            if (!ddbPort.ResponseData.CompatibleDriversData.compatibleDrivers.ContainsKey(instance))
            {
                return new ResponseMessage<ushort>(ddbPort, 0);
            }
            // The UInt16 instance widens to the int key type, so the lookup matches the
            // ContainsKey check above.
            List<SDriverInfo> compatibleDrivers = ddbPort.ResponseData.CompatibleDriversData.compatibleDrivers[instance];
            return new ResponseMessage<ushort>(ddbPort, (UInt16)compatibleDrivers.Count());
        }

        /// <summary>
        /// Returns one page of at most 28 compatible drivers for an instance, starting at position
        /// index in that instance's driver list.
        /// </summary>
        public ResponseMessage<DriverInfo[]> ReadInstanceCompatibleDriversList(UInt16 instance, UInt16 index)
        {
            bool isLegacyPort;
            ResponseMessage<IDdbPortInfo> ddbPort = ParseDdbPort(0, false, out isLegacyPort);
            if (!ddbPort.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<DriverInfo[]>(ddbPort);
            }

            // Starts empty so that an unknown instance returns an empty array rather than an
            // error.
            List<SDriverInfo> driverSubset = new List<SDriverInfo>();
            if (ddbPort.ResponseData.CompatibleDriversData.compatibleDrivers.ContainsKey(instance))
            {
                // The positional Where keeps items with index <= i < index + 28, and index + 28 is
                // computed as an int, so it cannot wrap. With 40 drivers, index 0 returns items 0
                // to 27, index 28 returns items 28 to 39, and index 40 or more returns none.
                driverSubset = new List<SDriverInfo>(ddbPort.ResponseData.CompatibleDriversData.compatibleDrivers[instance].Where((driver, i) =>
                    i >= index && i < index + 28));
            }

            List<DriverInfo> returnValues = new List<DriverInfo>();
            foreach (SDriverInfo driver in driverSubset)
            {
                // Each parsed entry is narrowed to the wire types: additional slots become a
                // signed byte, the driver code a UInt16, and the quantity limit a byte.
                returnValues.Add(new DriverInfo((SByte)driver.additionalSlots, (UInt16)driver.driverCode, (byte)driver.quantityLimit));
            }

            return new ResponseMessage<DriverInfo[]>(ddbPort, returnValues.ToArray());
        }

        /// <summary>
        /// The class keeps no per-instance data, so a new empty translator is a complete clone base
        /// for the data-copying logic of Translator.
        /// </summary>
        protected override Translator CloneWithoutData()
        {
            return new DpiPeripheralPortsDdbTranslator();
        }
    }
}
