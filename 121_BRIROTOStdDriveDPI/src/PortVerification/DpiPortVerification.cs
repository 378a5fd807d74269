/*
 * Models a DPI port's verification object: readable device conflict bits, one readable
 * device-information entry per instance, and a writable port-accept command. All of them go
 * through the owner's translator, using the owner's port number and virtual-device flag. Each
 * async read or write passes an UpdateToken that carries the caller's token and callback. The
 * response is unwrapped and either timestamped into KindredData on success or given a
 * port-specific error header on failure. It is then handed to ReadHandled or WriteHandled.
 * InitializeDpi fills the instance list from saved definition data or from the device, then reads
 * the conflict bits when a connection is allowed, and the instance count is stored as hex in XML.
 */
using System;
using System.Collections.Generic;
using ElnoVan;
using System.Collections.ObjectModel;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.PeripheralPorts;
using BRIROTO.StdDrive.DPI.Properties;
using System.Xml;

namespace BRIROTO.StdDrive.DPI.PortVerification
{
	internal class DpiDeviceConflictBits : BasicReadableValue<ConflictBits>, IDpiDeviceConflictBits
	{

		private DpiPortVerification m_owner;

		public IDpiPortVerification Owner
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				return m_owner;
			}
		}

		public DpiDeviceConflictBits(DpiPortVerification owner) : base(owner )
		{
			m_owner = owner;
		}

		protected override KindredData<ConflictBits> GetFullData(ConflictBits data, DateTime timeStamp)
		{
			return new KindredData<ConflictBits>(timeStamp, data, data.ToString());
		}

		protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<ConflictBits>> callback)
		{
			m_owner.Translator.ReadDeviceConflictBits(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<ConflictBits>(userToken, callback), priority, ReadCallback);
		}

		private void ReadCallback(ResponseMessage<ConflictBits> response)
		{

			// The translator returns the UpdateToken as UserToken, and restoring the caller's own
			// token keeps the wrapping hidden from whoever issued the read.
			UpdateToken<ConflictBits> updateToken = (UpdateToken<ConflictBits>)response.UserToken;
			ResponseMessage<KindredData<ConflictBits>> newResponse = new ResponseMessage<KindredData<ConflictBits>>(response);
			newResponse.UserToken = updateToken.UserToken;

			if (response.ResultInfo.IsSuccess)
				newResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
			else
				newResponse.ResultInfo.ErrorMessage.Header = string.Format(Properties.Resources.CantReadDeviceConflictBits_Header, m_owner.Port.Number);

			ReadHandled(newResponse, updateToken.Callback);
		}

	}


	/// <summary>
	/// One entry per device instance; each one reads its own information by passing its Instance
	/// number to the translator.
	/// </summary>
	internal class DpiDeviceInformation : BasicReadableValue<DpiPortVerifDeviceInfo>, IDpiDeviceInformation
	{

		private DpiPortVerification m_owner;

		public IDpiPortVerification Owner
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				return m_owner;
			}
		}

		/// <summary>
		/// Instance number as created by InitMaxInst, counted from 1.
		/// </summary>
		public ushort Instance { get; private set; }

		public DpiDeviceInformation(DpiPortVerification owner, ushort instance)
			: base(owner)
		{
			m_owner = owner;
			Instance = instance;
		}

		protected override KindredData<DpiPortVerifDeviceInfo> GetFullData(DpiPortVerifDeviceInfo data, DateTime timeStamp)
		{
			return new KindredData<DpiPortVerifDeviceInfo>(timeStamp, data, data.ToString());
		}

		protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<DpiPortVerifDeviceInfo>> callback)
		{
			m_owner.Translator.ReadDeviceInformation(m_owner.Port.Number, m_owner.IsVirtualDevice, Instance, new UpdateToken<DpiPortVerifDeviceInfo>(userToken, callback), priority, ReadCallback);
		}

		private void ReadCallback(ResponseMessage<DpiPortVerifDeviceInfo> response)
		{

			UpdateToken<DpiPortVerifDeviceInfo> updateToken = (UpdateToken<DpiPortVerifDeviceInfo>)response.UserToken;
			ResponseMessage<KindredData<DpiPortVerifDeviceInfo>> newResponse = new ResponseMessage<KindredData<DpiPortVerifDeviceInfo>>(response);
			newResponse.UserToken = updateToken.UserToken;

			if (response.ResultInfo.IsSuccess)
				newResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
			else
				newResponse.ResultInfo.ErrorMessage.Header = string.Format(Properties.Resources.CantReadDeviceInformation_Header, m_owner.Port.Number);

			ReadHandled(newResponse, updateToken.Callback);
		}

	}

	/// <summary>
	/// Writable command: a value is parsed from text, checked against the instance count, then sent
	/// through the translator.
	/// </summary>
	internal class DpiPortAcceptCommand : BasicWritableValue<PortBitFlags>, IDpiPortAcceptCommand
	{

		private DpiPortVerification m_owner;

		public IDpiPortVerification Owner
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				return m_owner;
			}
		}

		public DpiPortAcceptCommand(DpiPortVerification owner)
			: base(owner )
		{
			m_owner = owner;
		}

		/// <summary>
		/// Enum names are tried first, then a plain byte, so "3" parses as (PortBitFlags)3 stamped
		/// with the current UTC time; text above 255 or not numeric fails with an invalid-value
		/// error.
		/// </summary>
		public override ResultInfo TryParse(string strData, out KindredData<PortBitFlags> data)
		{

			PortBitFlags enumVal;

			if (EnumHelper.TryParseValueEnum<PortBitFlags>(strData, out enumVal))
			{
				data = GetFullData(enumVal, DateTime.UtcNow);
				return ResultInfo.GetSuccessResult();
			}

			byte value;

			if (byte.TryParse(strData, out value))
			{
				data = GetFullData((PortBitFlags)value, DateTime.UtcNow);
				return ResultInfo.GetSuccessResult();
			}

			data = null;

			return new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_InvalidValue(),
			   string.Format(Resources.ErrorParsePortEnum_Message, strData)));

		}

		public override ValidateResponse<PortBitFlags> Validate(PortBitFlags data)
		{

			// With no device instances, only zero or SetAllPorts is accepted; any other flag value
			// is returned as a validation error before any write.
			if (m_owner.Instances.Count == 0 && data != 0 && data != PortBitFlags.SetAllPorts)
				return new ValidateResponse<PortBitFlags>(new ValidateResultInfo(ValidateResult.Error, new ResultInfoErrorText(CommonStrings.Header_InvalidValue(),
				  string.Format(Resources.PortAcceptNoInst_Message, data.ToString()))));

			return new ValidateResponse<PortBitFlags>(data);
		}

		protected override void AsyncWrite(PortBitFlags data, MessagePriority priority, object userToken, Response<KindredData<PortBitFlags>> callback)
		{
			m_owner.Translator.WritePortAcceptCommand(m_owner.Port.Number, m_owner.IsVirtualDevice, data, new UpdateToken<PortBitFlags>(userToken, callback), priority, WriteCallback);
		}

		private void WriteCallback(ResponseMessage<PortBitFlags> response)
		{
			UpdateToken<PortBitFlags> updateToken = (UpdateToken<PortBitFlags>)response.UserToken;
			ResponseMessage<KindredData<PortBitFlags>> newResponse = new ResponseMessage<KindredData<PortBitFlags>>(response);
			newResponse.UserToken = updateToken.UserToken;

			if (response.ResultInfo.IsSuccess)
				newResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
			else
				newResponse.ResultInfo.ErrorMessage.Header = string.Format(Properties.Resources.CantWritePortAcceptCommand_Header, m_owner.Port.Number);

			WriteHandled(newResponse, updateToken.Callback);
		}

		protected override KindredData<PortBitFlags> GetFullData(PortBitFlags data, DateTime timeStamp)
		{
			// The numeric form is the flags' value as UInt16, e.g. flags 3 give 3m.
			return new KindredData<PortBitFlags>(timeStamp, data, data.ToString(), (decimal)(UInt16)data);
		}

	}



	internal class DpiPortVerification : DpiModuleData, IDpiPortVerification
	{


		public ReadOnlyCollection<IDpiDeviceInformation> Instances { get; private set; }
		private List<IDpiDeviceInformation> m_instances = new List<IDpiDeviceInformation>();
		/// <summary>
		/// Identity passed to the base module constructor; CloneWithoutData builds a fresh object
		/// with the same identity.
		/// </summary>
		internal const string IDpiPortVerificationGuid = "C9FFD24F-4433-428D-B5D7-374892424ADA";

		public DpiPortVerification() : base(new Guid(IDpiPortVerificationGuid))
		{
			DeviceConflictBits = new DpiDeviceConflictBits(this);
			PortAcceptCommand = new DpiPortAcceptCommand(this);
			// Instances wraps m_instances, so entries added later by InitMaxInst show through it
			// without rebuilding the wrapper.
			Instances = new ReadOnlyCollection<IDpiDeviceInformation>(m_instances);
		}

		protected override CacheableObject CloneWithoutData()
		{
			return new DpiPortVerification();
		}

		internal IDpiPortVerificationTranslator Translator
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				// Null when the base translator does not implement the port-verification
				// translator interface.
				return base.Translator as IDpiPortVerificationTranslator;
			}
		}

		/// <summary>
		/// Carries the allowed sources and the loaded definition through each init step, and
		/// collects the sources those steps actually used.
		/// </summary>
		internal class InitInformation
		{
			public bool FromSaved { get; set; }
			public bool FromConnection { get; set; }
			public DpiPortVerificationDefinitionData ToLoad { get; set; }
			public InitializeFrom DidInitializeFrom { get; set; }
		}


		protected override ResultInfo InitializeDpi(MelvizaModuleDataStore loadObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
		{

			didInitializeFrom = InitializeFrom.Nothing;

			// A direct cast, so loadObject must be a DpiPortVerificationDefinitionData or null.
			InitInformation initInfo = new InitInformation()
			{
				FromSaved = canInitializeFrom.IsBitSetUInt32(InitializeFrom.Saved),
				FromConnection = canInitializeFrom.IsBitSetUInt32(InitializeFrom.Driver),
				ToLoad = (DpiPortVerificationDefinitionData)loadObject
			};

			try {

				IsSupported = DeviceInfo.ExtendedSupportBits.ConstantOptions.IsBitSetUInt64(DpiProductExtendedSupportOptions.PortVerificationObj);

				// Boot mode, an unsupported device, or no allowed source all count as success with
				// nothing loaded; Instances stays empty and didInitializeFrom stays Nothing.
				if (DpiInterpreter.IsInBootMode(DeviceInfo.SupportBits.LastRead.Value_Data) || !IsSupported || canInitializeFrom == InitializeFrom.Nothing)
					return ResultInfo.GetSuccessResult();

				List<Func<InitInformation, ResultInfo>> initFunctionList = new List<Func<InitInformation, ResultInfo>>();

				// InitMaxInst runs before InitCnflctBits. The loop stops at the first failure. A
				// cancel requested during a step is reported as canceled even when that step
				// succeeded.
				initFunctionList.Add(InitMaxInst);
				initFunctionList.Add(InitCnflctBits);


				for (int i = 0; i < initFunctionList.Count; i++) {

					ResultInfo result = initFunctionList[i](initInfo);

					if (progressTask.Cancel)
						return ResultInfo.GetCanceledResult();

					if (!result.IsSuccess)
						return result;

				}

				// Reached only when every step succeeded, so the sources are reported only for a
				// full init.
				didInitializeFrom |= initInfo.DidInitializeFrom;

				return ResultInfo.GetSuccessResult();

			} finally {
				// Runs on every exit, including early returns and cancels, so progress always ends
				// at full completion.
				progressTask.UpdateCompletion(1.0, string.Empty);
			}


		}

		private ResultInfo InitCnflctBits(InitInformation initInfo)
		{

			// Conflict bits are never taken from saved data; only a live read fills them.
			if (initInfo.FromConnection)
				return DeviceConflictBits.SynchronousRead(MessagePriority.User).ResultInfo;

			return ResultInfo.GetSuccessResult();
		}

		private ResultInfo InitMaxInst(InitInformation initInfo)
		{

			int maxInst = 0;

			// Saved data wins when both sources are allowed, and the device is not queried then.
			if (initInfo.FromSaved) {
				maxInst = initInfo.ToLoad.MaxInstNumber;
				initInfo.DidInitializeFrom |= InitializeFrom.Saved;

			} else if (initInfo.FromConnection) {

				ResponseMessage<UInt16> maxInstResp = Translator.ReadMaxInstNumber(Port.Number, IsVirtualDevice);

				if (!maxInstResp.ResultInfo.IsSuccess)
					return maxInstResp.ResultInfo;

				maxInst = maxInstResp.ResponseData;

				initInfo.DidInitializeFrom |= InitializeFrom.Driver;

			}

			// Instances are numbered 1 to maxInst, e.g. maxInst 3 adds instances 1, 2 and 3;
			// maxInst 0, or no allowed source, adds none.
			for (int inst = 1; inst <= maxInst; inst++) {
				m_instances.Add(new DpiDeviceInformation(this, (ushort)inst));
			}

			return ResultInfo.GetSuccessResult();
		}


		public MelvizaModuleDataStore GetNewDefinitionObj()
		{
			return new DpiPortVerificationDefinitionData();
		}

		public MelvizaModuleDataStore SaveDefinitionData()
		{
			// Saves only the instance count, which InitMaxInst turns back into entries 1 to count
			// when loading.
			return new DpiPortVerificationDefinitionData()
			{
				MaxInstNumber = (UInt16)m_instances.Count
			};
		}

		public uint DefinitionLoadRatio
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				return 1;
			}
		}

		/// <summary>
		/// Set in InitializeDpi from the product's extended support bits, and false until then.
		/// </summary>
		public bool IsSupported { get; private set; }

		private IDpiDeviceConflictBits m_deviceConflictBits;

		public IDpiDeviceConflictBits DeviceConflictBits
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				return m_deviceConflictBits;
			}
			private set
			{
				m_deviceConflictBits = value;
			}
		}

		private IDpiPortAcceptCommand m_portAcceptCommand;

		public IDpiPortAcceptCommand PortAcceptCommand
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				return m_portAcceptCommand;
			}
			set
			{
				m_portAcceptCommand = value;
			}
		}

	}

	internal class DpiPortVerificationDefinitionData : MelvizaModuleDataStore
	{

		private const string XmlMaxInstNumber = "MaxInstNumber";

		public UInt16 MaxInstNumber;

		public override void LoadData(XmlReaderEx reader)
		{

			// Each child element is matched on reader.Name; names other than MaxInstNumber are
			// ignored.
			foreach (string eName in reader.ChildNodes) {

				switch (reader.Name) {
					case XmlMaxInstNumber:
						LoadMaxInst(reader);
						break;
				}

			}

		}

		private void LoadMaxInst(XmlReaderEx reader)
		{

			string maxInstStr = reader.ReadElementContentAsString();

			// Read as hex to match SaveData; text that fails to parse ends the load with an
			// exception.
			if (!Math2.TryParseHex(maxInstStr, out MaxInstNumber))
				throw new Exception("Max Inst # could not be parsed from DB: " + maxInstStr);
		}

		public override void SaveData(XmlWriter writer)
		{
			// Written as hex so that LoadMaxInst's TryParseHex can read it back.
			writer.WriteElementString(XmlMaxInstNumber, MaxInstNumber.ToHexString());
		}

	}
}
