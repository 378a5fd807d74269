/*
 * Port-select rules that tell three connection kinds apart, each with its own raw value from the
 * rule XML: the drive's own port, a DSI port and a high-speed DSI port. For the onboard port the
 * choice depends on whether the connected module's data holds an entry keyed by the GUID of
 * IHsDsiCommIoClass.
 */
using System;
using System.Xml;

using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.Utilities;
using BRIROTO.StdDrive.DSI.CommIo;

namespace BRIROTO.StdDrive.DSI.DriveInfo
{
	internal class HsDsiPortSelect : BasePortSelect
	{
		#region member data

		private UInt16 m_driveValue;
		private UInt16 m_dsiValue;
		private UInt16 m_hsDsiValue;

		#endregion

		#region constructors

		public HsDsiPortSelect(IDsiDriveInfo owner, IDsiParameterEnumItem parameter, XmlNode node) 
			: base(owner, parameter)
		{
			// Missing or non-numeric attributes throw; all three values must be set before
			// UpdateValue runs below.
			m_driveValue = UInt16.Parse(node.Attributes["Drive"].Value);
			m_dsiValue = UInt16.Parse(node.Attributes["Dsi"].Value);
			m_hsDsiValue = UInt16.Parse(node.Attributes["HsDsi"].Value);

			KindredData<DsiInternalValue> startData = parameter.InternalValue.LastRead;
			UpdateValue(startData.Value_Data.Value, startData.UtcTimeStamp);
		}

		#endregion

		#region BasePortSelect members
		/// <summary>
		/// Branches are tested in the order Drive, Dsi, HsDsi, so if two attributes share a value
		/// the earlier one decides. The HsDsi value accepts external A, or onboard only with the
		/// high-speed key; the Dsi value accepts external 4, or onboard or none only without it.
		/// </summary>
		protected override bool ParameterToValue(int paramValue)
		{
			Module driveModule = Owner.Node.ConnectedModule;
			if (driveModule.IsNull())
			{ return false; }

			Boolean isHsDsi = driveModule.Data.ContainsKey(typeof(IHsDsiCommIoClass).GUID);
			byte drivePort = Owner.Port;
			int modulePort = Owner.Node.GetPort(driveModule);

			if (paramValue == m_driveValue)
			{
				if (drivePort == modulePort)
				{ return true; }
				else
				{ return false; }
			}
			else if (paramValue == m_dsiValue)
			{
				if (modulePort == StdDrvConstants.COMM_PORT_EXTERNAL_4)
				{ return true; }
				else if ((modulePort == StdDrvConstants.COMM_PORT_ONBOARD)
					  || (modulePort == StdDrvConstants.COMM_PORT_NONE))
				{
					if (isHsDsi == false)
					{ return true; }
				}

				return false;
			}
			else if (paramValue == m_hsDsiValue)
			{
				if (modulePort == StdDrvConstants.COMM_PORT_EXTERNAL_A)
				{ return true; }
				else if (modulePort == StdDrvConstants.COMM_PORT_ONBOARD)
				{
					if (isHsDsi == true)
					{ return true; }
				}

				return false;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Checks run in order, so a drive port equal to the module port wins even over external 4
		/// or A. Example: with Drive 0, Dsi 1, HsDsi 2, a module on the onboard port whose data has
		/// the high-speed key, and a different drive port, the result is 2.
		/// </summary>
		protected override ResponseMessage<ushort> ValueToParameter()
		{
			Module driveModule = Owner.Node.ConnectedModule;
			if (driveModule.IsNull())
			{ return new ResponseMessage<UInt16>(new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), String.Empty))); }

			Boolean isHsDsi = driveModule.Data.ContainsKey(typeof(IHsDsiCommIoClass).GUID);
			byte drivePort = Owner.Port;
			int modulePort = Owner.Node.GetPort(driveModule);

			if (drivePort == modulePort)
			{
				return new ResponseMessage<UInt16>(m_driveValue, DateTime.MinValue);
			}
			else if (modulePort == StdDrvConstants.COMM_PORT_EXTERNAL_4)
			{
				return new ResponseMessage<UInt16>(m_dsiValue, DateTime.MinValue);
			}
			else if (modulePort == StdDrvConstants.COMM_PORT_EXTERNAL_A)
			{
				return new ResponseMessage<UInt16>(m_hsDsiValue, DateTime.MinValue);
			}
			else if ((modulePort == StdDrvConstants.COMM_PORT_ONBOARD)
					|| (modulePort == StdDrvConstants.COMM_PORT_NONE))
			{
				if (isHsDsi == false)
				{ return new ResponseMessage<ushort>(m_dsiValue, DateTime.MinValue); }
				else
				{ return new ResponseMessage<ushort>(m_hsDsiValue, DateTime.MinValue); }
			}
			else
			{
				return new ResponseMessage<UInt16>(new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), String.Empty)));
			}
		}

		#endregion
	}
}
