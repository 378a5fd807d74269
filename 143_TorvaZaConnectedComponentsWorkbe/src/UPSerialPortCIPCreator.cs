namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
	using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
	using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

	/// <summary>
	/// Extend the database and creates the conditional CIP objects by verifying the UP module condition.
	/// </summary>
	internal class UPSerialPortCIPCreator : IUPCIPCreator
	{
		/// <summary>
		/// To verify the UPModule physicalId is ISOLSerialPort.
		/// </summary>
		/// <param name="iUP">IUPModule</param>
		/// <returns>True, if the UPModule has ISOL Serial port condition.</returns>
		public bool VerifyCondition(IUPModule iUP)
		{
			return PPICDConstants.IsSERIALISOL((ushort)iUP.PhysicalID);
		}

		/// <summary>
		/// Add ISOLSerial Port CIP Objects.
		/// </summary>
		/// <param name="iUP">IUPModule</param>
		/// <param name="slot">Slot logic : Min UP Slot + index</param>
		public void AddCIPObject(IUPModule iUP, int slot)
		{
			// Each of the four objects is created only if none with the same class and instance is
			// already there, so repeating an add leaves existing objects untouched.
			this.CreateSerialPort(slot);
			this.CreateDF1ComDriver(slot);
			this.CreateASCIIComDriver(slot);
			this.CreateModbusSerialLink(slot);
		}

		private void CreateModbusSerialLink(int slot)
		{
			/// defensive code: If same cip object does not exist then only create a new one
			if (this.NotContainsInDevice(SuperTDBConstants.GUID_Modbus, this.GetUPInstanceID(slot)))
			{
				ModbusSerialLinkObject modbusSL = new ModbusSerialLinkObject(this.GetUPInstanceID(slot));
				this.AddCIPObjectInDevice(modbusSL);
			}
		}

		private void CreateASCIIComDriver(int slot)
		{
			/// defensive code: If same cip object does not exist then only create a new one
			if (this.NotContainsInDevice(SuperTDBConstants.GUID_ASCII, this.GetUPInstanceID(slot)))
			{
				ASCIIComDriverObject asciiObj = new ASCIIComDriverObject(this.GetUPInstanceID(slot));
				this.AddCIPObjectInDevice(asciiObj);
			}
		}

		private void CreateDF1ComDriver(int slot)
		{
			/// defensive code: If same cip object does not exist then only create a new one
			if (this.NotContainsInDevice(SuperTDBConstants.GUID_DF1, this.GetUPInstanceID(slot)))
			{
				DF1ComDriverObject df1Obj = new DF1ComDriverObject(this.GetUPInstanceID(slot));
				this.AddCIPObjectInDevice(df1Obj);
			}
		}

		private void CreateSerialPort(int slot)
		{
			/// defensive code: If same cip object does not exist then only create a new one
			if (this.NotContainsInDevice(SuperTDBConstants.GUID_SerialPort, this.GetUPInstanceID(slot)))
			{
				SerialPortObject serialPort = new SerialPortObject(this.GetUPInstanceID(slot));
				this.AddCIPObjectInDevice(serialPort);
			}
		}

		/// <summary>
		/// Remove ISOL serial port CIP Objects.
		/// </summary>
		/// <param name="iUP">IUPModule</param>
		/// <param name="slot">Slot logic : Min UP Slot + index</param>
		public void RemoveCIPObject(IUPModule iUP, int slot)
		{
			// A class with no object at this instance is skipped, so removal can be repeated
			// safely.
			this.RemoveSerialPort(slot);
			this.RemoveDF1ComDriver(slot);
			this.RemoveASCIIComDriver(slot);
			this.RemoveModbusSerialLink(slot);
		}

		private void RemoveSerialPort(int slot)
		{
			this.RemoveCIPObjectInDevice(SuperTDBConstants.GUID_SerialPort, this.GetUPInstanceID(slot));
		}

		private void RemoveDF1ComDriver(int slot)
		{
			this.RemoveCIPObjectInDevice(SuperTDBConstants.GUID_DF1, this.GetUPInstanceID(slot));
		}

		private void RemoveASCIIComDriver(int slot)
		{
			this.RemoveCIPObjectInDevice(SuperTDBConstants.GUID_ASCII, this.GetUPInstanceID(slot));
		}

		private void RemoveModbusSerialLink(int slot)
		{
			this.RemoveCIPObjectInDevice(SuperTDBConstants.GUID_Modbus, this.GetUPInstanceID(slot));
		}

		protected void AddCIPObjectInDevice(ICIPConfigObject cfgObject)
		{
			this.GetDeviceInfo().SetObject(cfgObject);
		}

		protected bool NotContainsInDevice(System.Guid classID, ushort instance)
		{
			return default(ICIPConfigObject) == this.GetDeviceInfo().FindObject(classID, instance);
		}

		private void RemoveCIPObjectInDevice(System.Guid classID, ushort instance)
		{
			ICIPConfigObject configObject = this.GetDeviceInfo().FindObject(classID, instance);
			if (default(ICIPConfigObject) != configObject)
			{
				this.GetDeviceInfo().RemoveObject(configObject);
			}
		}

		/// <summary>
		/// To get the DeviceInfo. for UT can mock up IDeviceInfo and test.
		/// </summary>
		/// <returns>IDeviceInfo</returns>
		protected virtual IDeviceInfo GetDeviceInfo()
		{
			return DeviceInfo.Instance;
		}

		/// <summary>
		/// The instance id is the slot offset by the lowest universal-slot channel id, so all four
		/// objects of one slot share the same instance. For example, slot 0 maps to that minimum.
		/// </summary>
		private ushort GetUPInstanceID(int slot)
		{
			return (ushort)(slot + PPICDConstants.COMMSChannelID_UNIV_SLOT_MIN);
		}
	}
}
