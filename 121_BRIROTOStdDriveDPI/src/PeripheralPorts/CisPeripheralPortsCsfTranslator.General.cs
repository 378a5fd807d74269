/*
 * Answers the peripheral-port translator interface for this translator type mostly by refusing:
 * nearly every read and write, synchronous or callback-based, throws NotSupportedException at
 * once. Only the write-mask reads and the callback form of the per-instance access-level read
 * return data. Both hand back fixed values built on the spot, not values fetched from a device.
 * The callback replies copy the caller's user token into the response and pass it, with the client
 * callback, to ThreadInvoker.BeginInvoke. No member uses the priority argument, and the class
 * keeps no state, so CloneWithoutData only needs a new instance.
 */
using System;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
    /// <summary>
    /// Declares no fields, so each answer below depends only on its arguments and never on earlier
    /// calls.
    /// </summary>
    class DpiPeripheralPortsCsfTranslator : CsfTranslator, IDpiPeripheralPortsTranslator
    {
        #region IDpiPeripheralPortsTranslator implementation
		public ResponseMessage<PortBitFlags> ReadAvailablePeripheralPorts()
        {
            // Throws before doing any work, so callers can only learn that this port query is
            // unavailable for this translator type by catching NotSupportedException.
            throw new NotSupportedException();
        }

		public ResponseMessage<ParameterList> ReadSmartParameterList()
        {
            throw new NotSupportedException();
        }

		/// <summary>
		/// The callback overloads throw too, synchronously and before anything is queued. The
		/// clientCallback is therefore never invoked, and the exception reaches the caller of this
		/// method instead of arriving in a response message.
		/// </summary>
		public void ReadSmartParameterList(object userToken, MessagePriority priority, Response<ParameterList> clientCallback)
        {
            throw new NotSupportedException();
        }

		public ResponseMessage<UInt32> ReadUserSetSelectionInstance()
        {
            throw new NotSupportedException();
        }

		public ResponseMessage<UserSetCommandData> WriteUserSetCommandWrite(UserSetCommandData data)
        {
            throw new NotSupportedException();
        }

		public void WriteUserSetCommandWrite(UserSetCommandData data, object userToken, MessagePriority priority, Response<UserSetCommandData> clientCallback)
        {
            throw new NotSupportedException();
        }

		public ResponseMessage<ParameterList> ReadStatusParameterList()
        {
            throw new NotSupportedException();
        }

		public void ReadStatusParameterList(object userToken, MessagePriority priority, Response<ParameterList> clientCallback)
        {
            throw new NotSupportedException();
        }

		public ResponseMessage<ReferenceAndFeedbackInformation> ReadReferenceAndFeedbackInformation()
        {
            throw new NotSupportedException();
        }

		public void ReadReferenceAndFeedbackInformation(object userToken, MessagePriority priority, Response<ReferenceAndFeedbackInformation> clientCallback)
        {
            throw new NotSupportedException();
        }

		public ResponseMessage<ManualReferenceInformation> ReadManualReferenceInformation()
        {
            throw new NotSupportedException();
        }

		public void ReadManualReferenceInformation(object userToken, MessagePriority priority, Response<ManualReferenceInformation> clientCallback)
        {
            throw new NotSupportedException();
        }

		public ResponseMessage<UInt32> ReadAccessLevelSelectionInstance()
        {
            throw new NotSupportedException();
        }

		public ResponseMessage<ParameterList> ReadControlSourceSelectParameterList()
        {
            throw new NotSupportedException();
        }

		public ResponseMessage<PortMask> ReadWriteMaskActive()
        {
			// Reports an empty write mask, PortMaskFlags.None, instead of throwing, so callers see
			// no ports set in the mask. The timestamp is DateTime.MinValue rather than a receive
			// time, so it compares earlier than any real response's timestamp.
			return new ResponseMessage<PortMask>(new PortMask() { Ports = PortMaskFlags.None }, DateTime.MinValue);
        }

		public void ReadWriteMaskActive(object userToken, MessagePriority priority, Response<PortMask> clientCallback)
        {
			// Builds the same empty mask and DateTime.MinValue timestamp as the synchronous
			// overload, as a new response object on each call.
			ResponseMessage<PortMask> dummyResponse = new ResponseMessage<PortMask>(new PortMask() { Ports = PortMaskFlags.None }, DateTime.MinValue);
			// The caller's token is copied onto the response so the callback can match the reply
			// to its request.
			dummyResponse.UserToken = userToken;
			// The callback receives the response through ThreadInvoker.BeginInvoke rather than a
			// direct call, and the priority argument plays no part.
			ThreadInvoker.BeginInvoke(clientCallback, dummyResponse);
        }

		public ResponseMessage<PortMask> WriteWriteMaskActive(PortMask data)
        {
            throw new NotSupportedException();
        }

		public void WriteWriteMaskActive(PortMask data, object userToken, MessagePriority priority, Response<PortMask> clientCallback)
        {
            throw new NotSupportedException();
        }

		public ResponseMessage<PortMask> ReadLogicMaskActive()
        {
            throw new NotSupportedException();
        }

		public void ReadLogicMaskActive(object userToken, MessagePriority priority, Response<PortMask> clientCallback)
        {
            throw new NotSupportedException();
        }

		public ResponseMessage<PortMask> WriteLogicMaskActive(PortMask data)
        {
            throw new NotSupportedException();
        }

		public void WriteLogicMaskActive(PortMask data, object userToken, MessagePriority priority, Response<PortMask> clientCallback)
        {
            throw new NotSupportedException();
        }

		public ResponseMessage<PortMask> ReadPortMaskActive()
        {
            throw new NotSupportedException();
        }

		public void ReadPortMaskActive(object userToken, MessagePriority priority, Response<PortMask> clientCallback)
        {
            throw new NotSupportedException();
        }

		public ResponseMessage<PortMask> WritePortMaskActive(PortMask data)
        {
            throw new NotSupportedException();
        }

		public void WritePortMaskActive(PortMask data, object userToken, MessagePriority priority, Response<PortMask> clientCallback)
        {
            throw new NotSupportedException();
        }

		public ResponseMessage<PortBitFlags> ReadAvailablePorts()
        {
            throw new NotSupportedException();
        }

		public ResponseMessage<SIReferenceAndFeedbackInformation> ReadSIReferenceAndFeedbackInformation()
        {
            throw new NotSupportedException();
        }

		public void ReadSIReferenceAndFeedbackInformation(object userToken, MessagePriority priority, Response<SIReferenceAndFeedbackInformation> clientCallback)
        {
            throw new NotSupportedException();
        }

		public ResponseMessage<RequiredVirtualDevices> ReadRequiredVirtualDevices()
        {
            throw new NotSupportedException();
        }

		public ResponseMessage<PortAllocationRead> ReadInstancePortAllocation(UInt16 instance)
        {
            throw new NotSupportedException();
        }

		public void ReadInstancePortAllocation(UInt16 instance, object userToken, MessagePriority priority, Response<PortAllocationRead> clientCallback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<byte> ReadInstanceAccessLevel(UInt16 instance)
        {
            throw new NotSupportedException();
        }

        public void ReadInstanceAccessLevel(UInt16 instance, object userToken, MessagePriority priority, Response<byte> clientCallback)
        {
            Response<byte> dummyResponse = ReadInstanceAccessLevel;
            // Replies with access level 0 stamped with DateTime.UtcNow, unlike the write mask's
            // DateTime.MinValue, and neither instance nor priority changes the answer. The
            // synchronous overload above still throws, so only callers using this callback form
            // get a value.
            ResponseMessage<byte> response = new ResponseMessage<byte>(0, DateTime.UtcNow);
            response.UserToken = userToken;
            ThreadInvoker.BeginInvoke(clientCallback, response);
        }

        public void ReadInstanceAccessLevel(ResponseMessage<byte> response)
        {
        }

        public ResponseMessage<byte> WriteInstanceAccessLevel(UInt16 instance, byte data)
        {
            // Writing an access level is refused in both forms, even though the callback form of
            // the read succeeds with 0.
            throw new NotSupportedException();
        }

        public void WriteInstanceAccessLevel(UInt16 instance, byte data, object userToken, MessagePriority priority, Response<byte> clientCallback)
        {
            throw new NotSupportedException();
        }

		public ResponseMessage<ReferenceAndFeedbackInformation> ReadInstanceReferenceAndFeedbackInformation(UInt16 instance)
        {
            throw new NotSupportedException();
        }

		public void ReadInstanceReferenceAndFeedbackInformation(UInt16 instance, object userToken, MessagePriority priority, Response<ReferenceAndFeedbackInformation> clientCallback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<UInt16> ReadInstanceNumberOfCompatibleDrivers(UInt16 instance)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<DriverInfo[]> ReadInstanceCompatibleDriversList(UInt16 instance, UInt16 index)
        {
            throw new NotSupportedException();
        }

        #endregion IDpiPeripheralPortsTranslator implementation

        protected override BRIROTO.DataModel.Translator CloneWithoutData()
        {
			// The class holds no data to copy, so a fresh instance is the whole clone.
			return new DpiPeripheralPortsCsfTranslator();
        }
    }
}
