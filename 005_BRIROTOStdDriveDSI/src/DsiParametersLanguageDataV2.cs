/*
 * Keeps each parameter's language data, keyed by parameter number: its name and, for enum
 * parameters, the value texts. It converts this data between its own XML and the older
 * serializable DsiParametersLanguageData. Every load builds a new ParameterData dictionary. In the
 * XML each ParamX carries a hex Num and an optional ParType whose value picks the item class; the
 * item then loads from a subtree of its ParamX element.
 */
namespace BRIROTO.StdDrive.DSI
{
	using System;
	using System.Collections.Generic;
	using System.Xml;
	using BRIROTO.BasicObjects;
	using BRIROTO.DataModel;
	using BRIROTO.DataModel.Storage;
	using BRIROTO.DataModel.V1Files;
	using ElnoVan;

	class DsiParametersLanguageDataV2 : MelvizaModuleDataStore, IStoredDataNativeV1
	{
		#region Xml Definition
		private const string XmlParameters = "Parameters";
		private const string XmlParamX = "ParamX";
		private const string XmlNum = "Num";
		private const string XmlParType = "ParType";
		#endregion

		public Dictionary<UInt16, DsiParameterItemLanguageDataV2> ParameterData;

		#region IStoredDataNativeV1 Members

		public void LoadData(object v1data, Version savedVersion)
		{
			var convert = (DsiParametersLanguageData)v1data;
			this.ParameterData = new Dictionary<ushort, DsiParameterItemLanguageDataV2>();
			foreach (var kvp in convert.ParameterData)
			{
				// Exact type comparisons keep an enum record out of the plain branch; records of
				// any other type are dropped.
				if (kvp.Value.GetType() == typeof(DsiParameterItemLanguageData))
				{
					ParameterData[kvp.Key] = new DsiParameterItemLanguageDataV2()
					{
						Name = kvp.Value.Name
					};
				}
				else if (kvp.Value.GetType() == typeof(DsiParameterItemEnumLanguageData))
				{
					var convptem = (DsiParameterItemEnumLanguageData)kvp.Value;
					ParameterData[kvp.Key] = new DsiParameterItemEnumLanguageDataV2()
					{
						Name = kvp.Value.Name,
						Enumerations = new Dictionary<byte, string>(convptem.Enumerations)
					};
				}
			}
		}

		public void SaveData(out object v1data, out Version savedVersion)
		{
			var convert = new DsiParametersLanguageData()
			{
				ParameterData = new Dictionary<ushort, DsiParameterItemLanguageData>()
			};
			foreach (var kvp in this.ParameterData)
			{
				if (kvp.Value.GetType() == typeof(DsiParameterItemLanguageDataV2))
				{
					convert.ParameterData[kvp.Key] = new DsiParameterItemLanguageData()
					{
						Name = kvp.Value.Name
					};
				}
				else if (kvp.Value.GetType() == typeof(DsiParameterItemEnumLanguageDataV2))
				{
					var convptem = (DsiParameterItemEnumLanguageDataV2)kvp.Value;
					convert.ParameterData[kvp.Key] = new DsiParameterItemEnumLanguageData()
					{
						Name = kvp.Value.Name,
						Enumerations = new Dictionary<byte, string>(convptem.Enumerations)
					};
				}
			}
			v1data = convert;
			// The reported version is the lower of the store's saved version and Version1.
			savedVersion = Math2.Min(this.SavedVersion, DsiDeviceInfo.Version1);
		}

		#endregion
		
		#region MelvizaModuleDataStore Overrides

		public override void LoadData(XmlReaderEx reader)
		{
			ParameterData = new Dictionary<ushort, DsiParameterItemLanguageDataV2>();
			foreach (var childNode in reader.ChildNodes)
			{
				// Child elements other than Parameters are skipped.
				switch (reader.Name)
				{
					case XmlParameters:
						ReadParameters(reader);
						break;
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

			// A ParamX without ParType is read as a plain name.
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
			// Moving back from the attributes to the element lets ReadSubtree cover the whole
			// ParamX element.
			reader.MoveToElement();
			var typedereader = new XmlReaderEx(reader.ReadSubtree());

			DsiParameterItemLanguageDataV2 par;


			switch (type)
			{
				case "Normal":
					par = new DsiParameterItemLanguageDataV2();
					break;
				// The enum class writes this same ItemType on save, so enum items come back as
				// enum items.
				case DsiParameterItemEnumLanguageDataV2.XmlEnumType:
					par = new DsiParameterItemEnumLanguageDataV2();
					break;
				default:
					// An unknown type is logged and loaded as a plain name, so any enumeration
					// texts in it are not read.
					DsiParameters.logger.Error("Found Param of unknown type, treating as normal value.  #:" + key);
					par = new DsiParameterItemLanguageDataV2();
					break;
			}
			par.LoadData(typedereader, this.SavedVersion);
			// A repeated Num replaces the earlier item.
			ParameterData[key] = par;
		}

		public override void SaveData(XmlWriter writer)
		{
			// With no parameters nothing is written, not even an empty Parameters element.
			if (ParameterData.Count > 0)
			{
				writer.WriteStartElement(XmlParameters);
				foreach (var par in ParameterData)
				{
					writer.WriteStartElement(XmlParamX);
					writer.WriteAttributeString(XmlNum, par.Key.ToHexString());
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
	}

}
