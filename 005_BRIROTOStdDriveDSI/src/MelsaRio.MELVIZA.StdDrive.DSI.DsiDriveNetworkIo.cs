/*
 * Gathers the DSI protocol objects of one drive: status, feedback, control bar, command, reference
 * and the reference/feedback definition. It acts as the owner they share state through.
 * Initialization reads per-port command items from the load XML, sets Supported from the node's
 * drive check, initializes the command and reference objects, and refreshes the definition data.
 * SetStatusFeedback is the entry for new status and feedback values: it updates both objects and
 * raises one data read event for them.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.DataModel.UseComm;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
	// DSI Module
	internal class DsiDriveNetworkIo : DsiModuleData, IDsiDriveNetworkIo_Set, IDsiDriveNetworkIo
	{
		// Guid  ... IDsiNetworkIoGuid
		internal const string IDsiNetworkIoGuid = "03eecef4-846f-4dc8-9700-ef4bead28476";

		// properties of module
		public ElnoVan.ReadOnlySortedList<byte, CmdRefItems> CmdItems { get; private set; }

		// constructor
		public DsiDriveNetworkIo()
			: base(new Guid(IDsiNetworkIoGuid))
		{
			// Every child object gets this module as its owner and reaches sibling state, such as
			// the control bar reading StatusBits and CommandBits, through it.
			StatusBits = new DsiStatus(this);
			Feedback = new DsiFeedback(this);
			ControlBar = new DsiControlBar(this);
			CommandBits = new DsiCommand(this);
			Reference = new DsiReference(this);
			RefFdbkDefinition = new DsiRefFdbkDefinition(this);
		}

		// accessors
		public IDsiDriveNetworkIoTranslator Translator { get { return base.Translator as IDsiDriveNetworkIoTranslator; } }

		public uint DefinitionLoadRatio { get { return 2; } }  //Have to load very early

		public MelvizaModuleDataStore GetNewDefinitionObj() { return new DsiDriveNetworkIoDefData(); }

		/// <summary>
		/// Steps run in order: CmdItems are built before the child objects are initialized. A
		/// failed definition update is returned as is and ends initialization.
		/// </summary>
		protected override ResultInfo InitializeDsi(MelvizaModuleDataStore loadObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
		{
			didInitializeFrom = InitializeFrom.None;

			InitLoadNode(loadNode);

			Supported = Node.IsDrive(Owner.ModuleID);

			((DsiCommand)CommandBits).Initialize();

			((DsiReference)Reference).Initialize();

			ResultInfo result = ((DsiRefFdbkDefinition)RefFdbkDefinition).UpdateDefinitionData(
                RefFdbkDefinition.LastRead.Value_Data);
			if (!result.IsSuccess)
				return result;

			return ResultInfo.GetSuccessResult();
		}

		/// <summary>
		/// Only children named CommCtrlDiag are parsed, and several such nodes merge into one list.
		/// CmdItems is replaced on every call, so it becomes empty when no items are found.
		/// </summary>
		private void InitLoadNode(XmlNode node)
		{
			var cmdItems = new SortedList<byte, CmdRefItems>();

			foreach (XmlNode child in node.ChildNodes)
			{
				switch (child.Name)
				{
					case "CommCtrlDiag":
						SetItems(child, cmdItems);
						break;
				}
			}

			CmdItems = new ReadOnlySortedList<byte, CmdRefItems>(cmdItems);
		}

		/// <summary>
		/// An Item is kept only when Port parses as a byte (0–255) and CRSF yields exactly four
		/// values; any other Item is skipped without an error. For example, Port "3" with CRSF
		/// values a, b, c, d gives items[3] = CmdRefItems(a, b, c, d).
		/// </summary>
		private void SetItems(XmlNode node, SortedList<byte, CmdRefItems> items)
		{
			XmlAttribute portAttribute;
			byte port;
			List<UInt16> values;
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.Name == "Item")
				{
					portAttribute = child.Attributes["Port"];
					if (!portAttribute.IsNull() && byte.TryParse(portAttribute.Value, out port))
					{
						portAttribute = child.Attributes["CRSF"];
						if (!portAttribute.IsNull() && Math2.TryParseDecList(portAttribute.Value, out values) && values.Count == 4)
						{
							// The indexer is used instead of Add, so a repeated port replaces the
							// earlier entry and does not throw.
							items[port] = new CmdRefItems(values[0], values[1], values[2], values[3]);
						}
					}
				}
			}
		}

		public MelvizaModuleDataStore SaveDefinitionData()
		{
			return null;
		}

		/// <summary>
		/// The clone builds a fresh set of child objects with no CmdItems and no loaded data.
		/// </summary>
		protected override CacheableObject CloneWithoutData()
		{
			return new DsiDriveNetworkIo();
		}

		#region IDsiDriveNetworkIo methods and properties
		// DSI Protocol Objects
		public IDsiStatus StatusBits { get; private set; }
		public IDsiFeedback Feedback { get; private set; }
		public bool Supported { get; private set; }

		// DSI Control Object
		public IDsiControlBar ControlBar { get; private set; }

		// DSI Action Objects
		public IDsiCommand CommandBits { get; private set; }
		public IDsiReference Reference { get; private set; }

		// Definitions
		public IDsiRefFdbkDefinition RefFdbkDefinition { get; private set; }

		/// <summary>
		/// Status and feedback each add their datum to toReadSend before the single event fires, so
		/// listeners get both values together under one timestamp.
		/// </summary>
		public void SetStatusFeedback(DsiNetworkStatuses status, UInt16 feedback, DateTime timeStamp, List<DataChangingDatum> toReadSend)
		{
			((DsiStatus)StatusBits).SetLastRead(new KindredData<DsiNetworkStatuses>(timeStamp, status, status.ToString(),
                (UInt16)status, (UInt16)status), toReadSend);

			((DsiFeedback)Feedback).SetLastRead(feedback, timeStamp, toReadSend);

			// Fire the data read event
			FireDataRead(new DataChangingInfo(toReadSend));
		}
		public void SetCommandReference(DsiNetworkCommands command, UInt16 reference, DateTime timestamp)
		{
			throw new NotSupportedException();
		}
		#endregion
	}
}
