/*
 * Stores device-info definition data (family text, config text, series number, support bits and
 * extended support bits) as XML elements. The byte and ushort values are written as hex strings
 * with Math2 and parsed back with TryParseHex, and any hex element that does not parse aborts the
 * load with an exception. A second path converts to and from the serializable
 * DsiDeviceInfoDefinitionData for the V1 format. That path carries only the family text, config
 * text and series number, so the support bits do not survive a V1 round trip. When saving V1, the
 * reported version is capped at DsiModuleData.Version1.
 */
using System;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.DataModel.V1Files;
using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.Utilities;
using BRIROTO.BasicUse;
using System.Xml;

namespace BRIROTO.StdDrive.DSI
{
	#region IDSIDeviceInfoDefinitionDataV2 - newer melvizaModule storage scheme
	internal class DsiDeviceInfoDefinitionDataV2 : MelvizaModuleDataStore, IStoredDataNativeV1
	{
		public string FamilyText { get; set; }
		public string ConfigText { get; set; }
		public byte SeriesNumber { get; set; }
		public DsiSupportBits SupportBits { get; set; }
		public DsiExtendedSupportBits ExtendedSupportBits { get; set; }
		private const string XmlFamilyText = "FamilyText";
		private const string XmlConfigText = "ConfigText";
		private const string XmlSeriesNumber = "SeriesNumber";
		private const string XmlSupportBits = "SupportBits";
		private const string XmlExtendedSupportBits = "ExtSupportBits";
		public override void LoadData(XmlReaderEx reader)
		{
			// Only these three values are reset before reading, so if their elements are missing
			// they end up empty or 0. SupportBits and ExtendedSupportBits keep whatever values
			// they already held.
			FamilyText = string.Empty;
			ConfigText = string.Empty;
			SeriesNumber = 0;
			foreach (string matchedItem in reader.ChildNodes)
			{
				// The switch keys on reader.Name for each child element visited; names that match
				// no constant are skipped.
				switch (reader.Name)
				{
					case XmlFamilyText:
						FamilyText = reader.ReadElementContentAsString();
						break;

					case XmlConfigText:
						ConfigText = reader.ReadElementContentAsString();
						break;

					case XmlSeriesNumber:
						// hexText is declared here and reused by the later cases, because all
						// switch sections share one scope.
						string hexText = reader.ReadElementContentAsString();
						byte series;
						// A failed parse throws a plain Exception that quotes the raw text, which
						// stops the whole load.
						if (!Math2.TryParseHex(hexText, out series))
							throw new Exception("Unable to parse series # from DB: " + hexText);
						SeriesNumber = series;
						break;

					case XmlSupportBits:
						hexText = reader.ReadElementContentAsString();
						ushort supportBits;
						if (!Math2.TryParseHex(hexText, out supportBits))
							throw new Exception("Unable to parse Support Bits from DB: " + hexText);
						// Casting a ushort to the enum accepts any 16-bit value, including bits
						// that no enum member names.
						SupportBits = (DsiSupportBits)supportBits;
						break;

					case XmlExtendedSupportBits:
						hexText = reader.ReadElementContentAsString();
						ushort extendedSupportBits;
						if (!Math2.TryParseHex(hexText, out extendedSupportBits))
							throw new Exception("Unable to parse Extended Support Bits from DB: " + hexText);
						ExtendedSupportBits = (DsiExtendedSupportBits)extendedSupportBits;
						break;
				}
			}
		}

		/// <summary>
		/// The element names must match the constants LoadData switches on, and the numbers are
		/// written as hex so that TryParseHex can read them back.
		/// </summary>
		public override void SaveData(XmlWriter writer)
		{
			writer.WriteElementString(XmlFamilyText, FamilyText);
			writer.WriteElementString(XmlConfigText, ConfigText);
			writer.WriteElementString(XmlSeriesNumber, Math2.ToHexString(SeriesNumber));
			writer.WriteElementString(XmlSupportBits, Math2.ToHexString((UInt16)SupportBits));
			writer.WriteElementString(XmlExtendedSupportBits, Math2.ToHexString((UInt16)ExtendedSupportBits));
		}
		#region IStoredData - support for V1 file format/API (long deprecated- 2008-02-29)
		/// <summary>
		/// Interface method used by BRIROTO.DataModel to allow loading V1 format data into V2 format (long ago deprecated)
		/// </summary>
		/// <param name="v1data">objects loaded by V1 serialization</param>
		/// <param name="savedVersion">Version object loaded from original V1 file format</param>
		public void LoadData(object v1data, Version savedVersion)
		{
			DsiDeviceInfoDefinitionData ddd;
			// This cast throws if the V1 object is of any other type; savedVersion is not
			// consulted.
			ddd = (DsiDeviceInfoDefinitionData)v1data;

			FamilyText = ddd.FamilyText;
			ConfigText = ddd.ConfigText;
			SeriesNumber = ddd.SeriesNumber;
		}

		/// <summary>
		/// Make serializable objects and version to be stored.
		/// </summary>
		/// <param name="v1data">save serializable object here</param>
		/// <param name="savedVersion">save original version object here</param>
		public void SaveData(out object v1data, out Version savedVersion)
		{
			// Only the three V1 fields are copied; SupportBits and ExtendedSupportBits have no
			// place in this object.
			DsiDeviceInfoDefinitionData ddd = new DsiDeviceInfoDefinitionData();
			ddd.FamilyText = FamilyText;
			ddd.ConfigText = ConfigText;
			ddd.SeriesNumber = SeriesNumber;

			v1data = ddd;

			//old format saved at original version
			savedVersion = ElnoVan.Math2.Min(this.SavedVersion, DsiModuleData.Version1);
		}
		#endregion IStoredData - support for V1 file format/API (long deprecated- 2008-02-29)
	}
	#endregion IDSIDeviceInfoDefinitionDataV2 - newer melvizaModule storage scheme

	#region IDSIDeviceInfoDefinitionData - older serializable only storage scheme
	/// <summary>
	/// Serialization records these public fields by name and type, so changing them affects objects
	/// that were stored earlier.
	/// </summary>
	[Serializable]
	internal class DsiDeviceInfoDefinitionData
	{
		public string FamilyText;
		public string ConfigText;
		public Byte SeriesNumber;
	}
	#endregion
}
