/*
 * Keeps a module's configured parameter values, keyed by parameter number. It converts them among
 * four forms: its own XML, the older serializable DsiParametersConfigData, a USB app file module
 * and DPI set-value messages. Every load builds a new ParameterData dictionary, so earlier
 * contents are dropped. The XML holds a Parameters element of ParamX elements, each with a hex
 * Num, an optional ParType and the item's own attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.DataModel.V1Files;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DSI._520UsbApp;
using BRIROTO.StdDrive.DSI.AopSaveLoad;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
	class DsiParametersConfigDataV2 : MelvizaModuleDataStore, IStoredDataNativeV1, IModuleDataStore52xUsbApp, IModuleDataStoreDpiMessages
	{
		#region Xml Definition
		private const string XmlParameters = "Parameters";
		private const string XmlParamX = "ParamX";
		private const string XmlNum = "Num";
		private const string XmlParType = "ParType";
		#endregion

		public Dictionary<UInt16, DsiParameterItemConfigDataV2> ParameterData;

		#region MelvizaModuleDataStore Overrides

		public override void LoadData(XmlReaderEx reader)
		{
			ParameterData = new Dictionary<ushort, DsiParameterItemConfigDataV2>();
			foreach (var childNode in reader.ChildNodes)
			{
				if (reader.Name == XmlParameters)
				{
					ReadParameters(reader);
				}
			}
		}

		private void ReadParameters(XmlReaderEx reader)
		{
			foreach (var childNode in reader.ChildNodes)
			{
				if (reader.Name == XmlParamX)
				{
					ReadParameter(reader);
				}
			}
		}

		private void ReadParameter(XmlReaderEx reader)
		{
			UInt16 key;
			string type;

			// A ParamX without ParType is read as a normal value.
			type = "Normal";
			if (!reader.MoveToAttribute(XmlNum))
			{
				throw new Exception("No Number defined for parameter in DB file");
			}
			if (!Math2.TryParseHex(reader.Value, out key))
			{
				throw new Exception("Parameter number in DB file isn't a ushort: " + reader.Value);
			}
			if (reader.MoveToAttribute(XmlParType))
			{
				type = reader.Value;
			}
			// Reading attributes left the reader on one of them. Moving back to the element lets
			// ReadSubtree cover the whole ParamX element for the item's LoadData.
			reader.MoveToElement();
			var typedereader = new XmlReaderEx(reader.ReadSubtree());

			DsiParameterItemConfigDataV2 par;
			switch (type)
			{
				case "Normal":
					par = new DsiParameterItemConfigDataV2();
					break;
				default:
					// Unknown types are logged and loaded as plain values rather than failing.
					DsiParameters.logger.Error("Found Param of unknown type, treating as normal value.  #:" + key);
					par = new DsiParameterItemConfigDataV2();
					break;
			}
			par.LoadData(typedereader, this.SavedVersion);
			// A repeated Num replaces the earlier item.
			ParameterData[key] = par;
		}

		public override void SaveData(XmlWriter writer)
		{
			// With no parameters nothing at all is written, not even an empty Parameters element.
			if (ParameterData.Count > 0)
			{
				writer.WriteStartElement(XmlParameters);
				foreach (var par in ParameterData)
				{
					writer.WriteStartElement(XmlParamX);
					writer.WriteAttributeString(XmlNum, par.Key.ToHexString());
					// The plain item's ItemType is null, so it gets no ParType and reads back as
					// Normal.
					if (par.Value.ItemType.IsNotNull())
					{
						writer.WriteAttributeString(XmlParType, par.Value.ItemType);
					}
					par.Value.SaveAttrData(writer);
					par.Value.SaveChildData(writer);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
		}
		#endregion

		#region IStoredDataNativeV1
		public void LoadData(object v1data, Version savedVersion)
		{
			var convert = (DsiParametersConfigData)v1data;
			this.ParameterData = new Dictionary<ushort, DsiParameterItemConfigDataV2>();
			foreach (var kvp in convert.ParameterData)
			{
				// Exact type comparison: only plain records convert, and any other record type is
				// dropped.
				if (kvp.Value.GetType() == typeof(DsiParameterItemConfigData))
				{
					this.ParameterData[kvp.Key] = new DsiParameterItemConfigDataV2()
					{
						Value = kvp.Value.Value,
					};
				}
			}
		}

		public void SaveData(out object v1data, out Version savedVersion)
		{
			var convert = new DsiParametersConfigData()
			{
				ParameterData = new Dictionary<ushort, DsiParameterItemConfigData>()
			};
			foreach (var kvp in this.ParameterData)
			{
				if (kvp.Value.GetType() == typeof(DsiParameterItemConfigDataV2))
				{
					convert.ParameterData[kvp.Key] = new DsiParameterItemConfigData()
					{
						Value = kvp.Value.Value,
					};
				}
			}
			v1data = convert;
			// The reported version is the lower of the store's saved version and Version1.
			savedVersion = Math2.Min(this.SavedVersion, DsiDeviceInfo.Version1);
		}
		#endregion

		#region IModuleDataStore520UsbApp Implementation
		public void Load(UsbAppFileModule data, Module module)
		{
			this.ParameterData = new Dictionary<ushort, DsiParameterItemConfigDataV2>();
			foreach (var par in data.ParameterData)
			{
				ParameterData[par.Key] = new DsiParameterItemConfigDataV2()
				{
					Value = par.Value,
				};
			}
		}

		public void Save(UsbAppFileModule data)
		{
			// Clearing first means parameters absent here don't survive in the file module.
			data.ParameterData.Clear();
			foreach (var par in ParameterData)
			{
				data.ParameterData[par.Key] = par.Value.Value;
			}
		}
		#endregion

		#region IModuleDataStoreDpiMessages Implementation

		public List<OnlineMessage> Save(IModuleData moduleData, bool writeDefaultData)
		{
			if (writeDefaultData)
			{
				// Only current values can be turned into messages; asking for default data throws.
				throw new NotSupportedException("Writing default data isn't implemented yet");
			}
			// The module data must be an IDsiParameters; its Port addresses every message.
			var thisPort = (IDsiParameters)moduleData;
			var retval = new List<OnlineMessage>();
			foreach (var kvp in ParameterData)
			{
				var message = DsiParametersDpiTranslator.SetValueMessage(thisPort.Port, kvp.Key, kvp.Value.Value, MessagePriority.Normal);
				retval.Add(message);
			}

			return retval;
		}

		public void Load(DpiConfigParsedData data, List<CipMessage> cipMessages)
		{
			ParameterData = new Dictionary<ushort, DsiParameterItemConfigDataV2>();
			var pieces = data.GetAllNormalData(3);
			// The sample message is built only to learn which attribute a set-value message
			// writes, so that only pieces for that attribute are taken as values.
			var samplePar = DsiParametersDpiTranslator.SetValueMessage(0, 1, 0, MessagePriority.Normal); //Don't take the Port value because we don't know it at the time of loading
			var attribute = samplePar.AttributeNumber;
			foreach (var piece in pieces)
			{
				if (piece.Location.InstanceNumber > 0 &&
					piece.Location.AttributeNumber == attribute) //Can't write to instance 0 (first parameter)
				{
					ParameterData[piece.Location.InstanceNumber] = new DsiParameterItemConfigDataV2()
					{
						Value = BitConverter.ToUInt16(piece.Data.ToArray(), 0)
					};
				}
			}

		}


		#endregion
	
    }

}
