/*
 * Reads and writes a device's user text and NVS CRC as XML child elements, with the CRC kept in
 * hex and written only while its valid flag is set.
 */
using BRIROTO.DataModel.Storage;
using ElnoVan;
using System;
using System.Xml;

namespace BRIROTO.StdDrive.DPI.DeviceInfo
{
	internal class DpiDeviceInfoConfigData : MelvizaModuleDataStore
	{
		private const string XmlUserText = "UserText";
		private const string XmlNvsCrc = "NvsCrc";

		public string UserText;
		public uint? NvsCrc;
		public bool NvsCrcIsValid;


		/// <summary>
		/// Fields are reset first so that absent elements keep their defaults; element names with
		/// no matching case are skipped, and an unparsable CRC throws.
		/// </summary>
		public override void LoadData(XmlReaderEx reader)
		{
			UserText = string.Empty;
			NvsCrc = 0;
			NvsCrcIsValid = false;

			foreach (string childNode in reader.ChildNodes)
			{
				switch (reader.Name)
				{
					case XmlUserText:
						UserText = reader.ReadElementContentAsString();
						break;

					case XmlNvsCrc:
						string tmpString = reader.ReadElementContentAsString();
						uint tmpInt;
						if (!Math2.TryParseHex(tmpString, out tmpInt))
						{
							throw new Exception("Unable to parse NVS CRC from DB: " + tmpString);
						}
						NvsCrc = tmpInt;
						NvsCrcIsValid = true;
						break;
				}
			}
		}


		public override void SaveData(XmlWriter writer)
		{
			if (!string.IsNullOrEmpty(UserText))
			{
				writer.WriteElementString(XmlUserText, UserText.BlankOutInvalidXmlChars());
			}

			// Loading resets NvsCrc to 0 rather than null, so the valid flag alone decides whether
			// the element is written.
			if (NvsCrcIsValid && NvsCrc.HasValue)
			{
				writer.WriteElementString(XmlNvsCrc, Math2.ToHexString(NvsCrc.Value));
			}
		}
	}
}
