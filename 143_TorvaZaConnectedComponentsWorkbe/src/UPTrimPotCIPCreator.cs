namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
	using System.Linq;
	using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
	using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

	/// <summary>
	/// To the database and creates the conditional CIP objects by verifying the UP module condition.
	/// It differs based on UP module condition.
	/// For now the existing implementation added conditions only for UpTrimPot and SerialPort.
	/// </summary>
	internal class UPTrimPotCIPCreator : IUPCIPCreator
	{
		/// <summary>
		/// To verify the UPModule physicalId to UPTrimPot.
		/// </summary>
		/// <param name="upModule">IUPModule</param>
		/// <returns>True, if the UPModule has UPTrimPot associated.</returns>
		public bool VerifyCondition(IUPModule upModule)
		{
			// The module qualifies by physical id alone; its revision does not matter.
			return PPICDConstants.IsUPTrimPot((ushort)upModule.PhysicalID);
		}

		/// <summary>
		/// Add CIP Objects.
		/// </summary>
		/// <param name="upModule">IUPModule</param>
		/// <param name="slot">Slot logic : Min UP Slot + index</param>
		public void AddCIPObject(IUPModule upModule, int slot)
		{
			IUPTrimPot upTrimPot = this.GetUPTrimPotObject(upModule);
			TrimPot trimPotCIP = this.GetTrimPortCIPObject();
			this.AddTrimPotData(slot, trimPotCIP, upTrimPot);
		}

		/// <summary>
		/// One trim-pot entry is added for each input channel, numbered from 0. Nothing is added if
		/// the module is not a trim-pot module or there is no trim-pot object.
		/// </summary>
		private void AddTrimPotData(int slot, TrimPot trimPotCIP, IUPTrimPot upTrimPot)
		{
			if (trimPotCIP != null && upTrimPot != null)
			{
				for (int i = 0; i < upTrimPot.NumInputChan; i++)
				{
					trimPotCIP.AddNewTrimPotData((ushort)slot, (ushort)i);
				}
			}
		}

		private IUPTrimPot GetUPTrimPotObject(IUPModule upModule)
		{
			// The catalogue entry at the module's own revision is used; if it is not an IUPTrimPot
			// the result is null.
			IUPTrimPot upTrimPot = this.GetUPModule((ushort)upModule.VendorID, (ushort)upModule.PhysicalID, (ushort)upModule.ModuleRev) as IUPTrimPot;
			return upTrimPot;
		}

		/// <summary>
		/// Gets the UPModule from SuperTdb
		/// </summary>
		/// <param name="venderID">VendorId</param>
		/// <param name="physicalID">PhysicalId</param>
		/// <param name="revision">Revision</param>
		/// <returns>IUPModule Instance</returns>
		protected virtual IUPModule GetUPModule(ushort venderID, ushort physicalID, ushort revision)
		{
			return SuperTDB.Instance.GetUPModule(venderID, physicalID, revision);
		}

		/// <summary>
		/// To get the corresponding TrimPot CIP object after added by creator.
		/// </summary>
		/// <returns>TrimPot module</returns>
		private TrimPot GetTrimPortCIPObject()
		{
			TrimPot trimPotCIP = this.GetDeviceInfo().FindObject<TrimPot>(i => i.GetGuid() == SuperTDBConstants.GUID_TrimPot);
			return trimPotCIP;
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
		/// Removes the CIP Objects.
		/// </summary>
		/// <param name="iUP">IUPModule</param>
		/// <param name="slot">Slot logic : Min UP Slot + index</param>
		public void RemoveCIPObject(IUPModule iUP, int slot)
		{
			// Nothing is removed if there is no trim-pot object.
			TrimPot trimPotCIP = this.GetTrimPortCIPObject();
			trimPotCIP?.RemoveTrimPotData(slot);
		}
	}
}
