/*
 * Builds the drive's port-select objects from application code XML and keeps them in step with
 * their parameters. InitializeDsi reads SpeedReference and StartSource nodes, and
 * ParsePortSelectXml looks up the named enumerated parameter, registers its internal value with a
 * DirectUpdate and picks a rule class from the node's first child. Notifications from that
 * DirectUpdate, and moves in the node tree, push raw parameter values into the port selects
 * through UpdateValue.
 */
using System;
using System.Xml;
using System.IO;
using System.Data;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using ElnoVan;
using BRIROTO.StdDrive.Utilities;

namespace BRIROTO.StdDrive.DSI.DriveInfo
{
	internal class DsiDriveInfo : DsiModuleData, IDsiDriveInfo
	{
		#region Constructors
		internal const string IDsiDriveInfoGuid = "B27480F9-B0E4-4FBC-99D2-1F48FD939E2E";
		public DsiDriveInfo()
			: base(new Guid(DsiDriveInfo.IDsiDriveInfoGuid))
		{
            // m_update is assigned by its field initializer, which runs before this body, so
            // subscribing here is valid.
            m_update.Update += new EventHandler<ElnoVan.EventArgs<DirectUpdateInfo>>(m_update_Update);
            m_update.CallbackData = CallbackData.Response;
		}
		#endregion Constructors

		#region DsiModuleData members

		protected override ResultInfo InitializeDsi(MelvizaModuleDataStore loadObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
		{
			didInitializeFrom = InitializeFrom.None;

			// In boot mode no port selects are built, so SpeedReference and StartSource stay null
			// and didInitializeFrom stays None.
			if (DeviceInfo.SupportBits.LastRead.Value_Data.HasBit(DsiSupportBits.BootMode) == true)
			{	// In download mode. No Parameter definitions support

				return ResultInfo.GetSuccessResult();
			}

			// Load DriveInfo XML data from PGM
			//
			Parameters = Owner.Data_GetValue<IDsiParameters>();

			// Other child names are ignored; a later node with the same name replaces the earlier
			// object.
			foreach (XmlNode node in loadNode.ChildNodes)
			{
				switch (node.Name)
				{
					case "SpeedReference":
						SpeedReference = ParsePortSelectXml(node);
						break;

					case "StartSource":
						StartSource = ParsePortSelectXml(node);
						break;

					default:
						break;
				}
			}
			didInitializeFrom = InitializeFrom.AppCodeFile;
			return ResultInfo.GetSuccessResult();
		}

		private IDsiPortSelect ParsePortSelectXml(XmlNode node)
		{
			// A missing or non-numeric Parameter attribute throws here, as does an unknown or
			// non-enumerated parameter below.
			UInt16 parameterId = UInt16.Parse(node.Attributes["Parameter"].Value);
			IDsiParameterItem paramItem;
			if (Parameters.Parameters.TryGetValue(parameterId, out paramItem) == false)
			{
				throw new Exception("Parameter for port-select doesn't exist! - " + parameterId);
			}

			IDsiParameterEnumItem paramEnumItem = paramItem as IDsiParameterEnumItem;
			if (paramEnumItem.IsNull())
			{
				throw new Exception("Parameter for port-select found, but is not enumerated.  - " + parameterId);
			}

			XmlNode selectRules = node.FirstChild;

            // Registration happens before the rule set name is checked.
            m_update.Items.Add(paramEnumItem.InternalValue);

			// The first child chooses the rules: _4ClassRules builds a DsiPortSelect,
			// _520ClassRules an HsDsiPortSelect, and each reads its attributes from that child.
			if (selectRules.Name == "_4ClassRules")
			{
				return new DsiPortSelect(this, paramEnumItem, selectRules);
			}
			else if (selectRules.Name == "_520ClassRules")
			{
				return new HsDsiPortSelect(this, paramEnumItem, selectRules);
			}
			else
			{
				throw new Exception("Source Rule set not found for drive");
			}
		}

		/// <summary>
		/// The selected state depends on the module connected to this node, so after a move both
		/// port selects are recomputed from their parameters' cached LastRead values.
		/// </summary>
		protected override void MovedInNodeTree()
		{
			base.MovedInNodeTree();

			KindredData<DsiInternalValue> data;
			if (SpeedReference.IsNotNull())
			{
				data = SpeedReference.Parameter.InternalValue.LastRead;
				((IDsiPortSelect_Internal)SpeedReference).UpdateValue(data.Value_Data.Value, data.UtcTimeStamp);
			}

			if (StartSource.IsNotNull())
			{
				data = StartSource.Parameter.InternalValue.LastRead;
				((IDsiPortSelect_Internal)StartSource).UpdateValue(data.Value_Data.Value, data.UtcTimeStamp);
			}
		}

		protected override CacheableObject CloneWithoutData()
		{ return new DsiDriveInfo(); }

		#endregion

		#region IDsiDriveInfo members

		public IDsiParameters Parameters
		{ get; private set; }

		public IDsiPortSelect SpeedReference
		{ get; private set; }

		public IDsiPortSelect StartSource
		{ get; private set; }
		#endregion

        #region members

        private DirectUpdate m_update = new DirectUpdate();

        /// <summary>
        /// Routes each notification by parameter number; sources that are not DSI parameter values
        /// are ignored, and if both selects share a number only SpeedReference is updated.
        /// </summary>
        private void m_update_Update(object sender, ElnoVan.EventArgs<DirectUpdateInfo> e)
        {
            IDsiParameterValue<DsiInternalValue> source = e.Value.DataSource as IDsiParameterValue<DsiInternalValue>;
            if (source.IsNull())
            { return; }

            if ((SpeedReference.IsNotNull()) && (SpeedReference.Parameter.Number == source.ParameterItem.Number))
            {
                ((IDsiPortSelect_Internal)SpeedReference).UpdateValue(((KindredData<DsiInternalValue>)e.Value.Data).Value_Data.Value, e.Value.Data.UtcTimeStamp);
            }
            else if ((StartSource.IsNotNull()) && (StartSource.Parameter.Number == source.ParameterItem.Number))
            {
                ((IDsiPortSelect_Internal)StartSource).UpdateValue(((KindredData<DsiInternalValue>)e.Value.Data).Value_Data.Value, e.Value.Data.UtcTimeStamp);
            }
        }

        #endregion
	}
}
