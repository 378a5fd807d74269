/*
 * Port-select rules for a single comm-port value: the parameter counts as selecting this
 * connection only when it equals that value and the connected module sits on the onboard, external
 * 4 or no port.
 */
using System;
using System.Xml;

using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.Utilities;

namespace BRIROTO.StdDrive.DSI.DriveInfo
{
	internal class DsiPortSelect : BasePortSelect
	{
		#region member data

		private UInt16 m_commPortValue;

		#endregion

		#region constructors

		public DsiPortSelect(IDsiDriveInfo owner, IDsiParameterEnumItem parameter, XmlNode node) 
			: base(owner,parameter)
		{
			// Must be set before UpdateValue below, since ParameterToValue compares against it; a
			// missing or non-numeric attribute throws.
			m_commPortValue = UInt16.Parse(node.Attributes["CommPortValue"].Value);

			KindredData<DsiInternalValue> startData = parameter.InternalValue.LastRead;
			UpdateValue(startData.Value_Data.Value, startData.UtcTimeStamp);
		}

		#endregion 

		#region BasePortSelect members
		/// <summary>
		/// Example: with CommPortValue 5 and the module on COMM_PORT_NONE, a raw 5 gives true and a
		/// raw 3 gives false; any other module port gives false even for 5.
		/// </summary>
		protected override bool ParameterToValue(int paramValue)
		{
			Module driveModule = Owner.Node.ConnectedModule;
			if (driveModule.IsNull())
			{ return false; }

			int modulePort = Owner.Node.GetPort(driveModule);

			if (paramValue == m_commPortValue)
			{
				switch (modulePort)
				{
					case StdDrvConstants.COMM_PORT_ONBOARD:
					case StdDrvConstants.COMM_PORT_EXTERNAL_4:		// =  1,
					case StdDrvConstants.COMM_PORT_NONE:			// =  0,

						return true;

					default:
						return false;
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Fails when no module is connected or it sits on another port; on success the timestamp
		/// is DateTime.MinValue, and the base class uses only ResponseData and ResultInfo.
		/// </summary>
		protected override ResponseMessage<ushort> ValueToParameter()
		{
			Module driveModule = Owner.Node.ConnectedModule;
			if (driveModule.IsNull())
			{ return new ResponseMessage<UInt16>(new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), String.Empty))); }

			int modulePort = Owner.Node.GetPort(driveModule);

			switch (modulePort)
			{
				case StdDrvConstants.COMM_PORT_ONBOARD:
				case StdDrvConstants.COMM_PORT_EXTERNAL_4:		// =  1,
				case StdDrvConstants.COMM_PORT_NONE:			// =  0,

					return new ResponseMessage<UInt16>(m_commPortValue, DateTime.MinValue);

				default:
					return new ResponseMessage<UInt16>(new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), String.Empty)));
			}
		}

		#endregion
	}
}
