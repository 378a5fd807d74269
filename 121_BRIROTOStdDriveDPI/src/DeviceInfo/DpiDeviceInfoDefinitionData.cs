/*
 * Maps a device definition to and from XML child elements: texts, a series number, support and
 * extended support bit masks, compatible family codes, virtual ports and three 16-bit parameters.
 * LoadData resets every field to a default, then overwrites only the elements present, parsing the
 * numeric ones from hex and throwing on bad text. SaveData leaves out optional elements whose
 * value equals the LoadData default, so writing and then reading back restores the same values.
 * FamilyText, ConfigText and SupportBits are always written.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using BRIROTO.DataModel.Storage;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.DeviceInfo
{
	internal class DpiDeviceInfoDefinitionData : MelvizaModuleDataStore
	{
		private const string XmlFamilyText = "FamilyText";
		private const string XmlProductSeriesNumber = "ProdSeriesNum";
		private const string XmlConfigText = "ConfigText";
		private const string XmlCustomText = "CustomText";
		private const string XmlSupportBits = "SupportBits";
		private const string XmlCompatibleFamilyCodes = "CompatibleFamilyCodes";
		private const string XmlExtendedSupportBits = "ExtSupportBits";
		private const string XmlSupportedVirtualPorts = "SupportedVirtPorts";
		private const string XmlLogicCommandParameter = "LogicCmdPar";
		private const string XmlLogicStatusParameter = "LogicStsPar";
		private const string XmlSiDriverCode = "SiDriverCode";


		public string FamilyText;
		/// <summary>
		/// Parsed from hex as a byte; it is 1 when the element is absent.
		/// </summary>
		public byte ProductSeriesNumber;

		public string ConfigText;
		public string CustomizationText;

		public DpiProductSupportOptions SupportBits;
		public List<byte> CompatibleFamilyCodes;
		public DpiProductExtendedSupportOptions ExtendedSupportBits;
		public List<byte> SupportedVirtualPorts;

		public ushort LogicCommandParameter;
		public ushort LogicStatusParameter;
		public ushort SiDriverCode;


		/// <summary>
		/// These defaults must match the omission checks in SaveData; changing one side alone makes
		/// an omitted element load back as a different value.
		/// </summary>
		public override void LoadData(XmlReaderEx reader)
		{
			FamilyText = string.Empty;

			// The default is 1, not 0, because SaveData drops the element exactly when the value
			// is 1.
			ProductSeriesNumber = 1;

			ConfigText = string.Empty;
			CustomizationText = string.Empty;

			SupportBits = 0;
			CompatibleFamilyCodes = new List<byte>();

			ExtendedSupportBits = 0;
			SupportedVirtualPorts = new List<byte>();

			LogicCommandParameter = 0;
			LogicStatusParameter = 0;
			SiDriverCode = 0;


			// Element names with no matching case are ignored. A repeated element overwrites a
			// scalar field but appends to the two lists.
			foreach (string childNode in reader.ChildNodes)
			{
				switch (reader.Name)
				{
					case XmlFamilyText:
						this.FamilyText = reader.ReadElementContentAsString();
						break;

					case XmlProductSeriesNumber:
						{
							string hexStringBuffer = reader.ReadElementContentAsString();
							if (Math2.TryParseHex(hexStringBuffer, out this.ProductSeriesNumber) == false)
							{
								throw new Exception("Unable to parse Series # from DB: " + hexStringBuffer);
							}
						}
						break;

					case XmlConfigText:
						this.ConfigText = reader.ReadElementContentAsString();
						break;

					case XmlCustomText:
						this.CustomizationText = reader.ReadElementContentAsString();
						break;

					case XmlSupportBits:
						{
							// The value is read as 64 bits and cast to the enum type as is, with
							// no check against the defined flags.
							string hexStringBuffer = reader.ReadElementContentAsString();
							ulong uint64Buffer;
							if (Math2.TryParseHex(hexStringBuffer, out uint64Buffer) == false)
							{
								throw new Exception("Unable to parse Support Bits from DB: " + hexStringBuffer);
							}

							this.SupportBits = (DpiProductSupportOptions)uint64Buffer;
						}
						break;

					case XmlCompatibleFamilyCodes:
						ReadCompatibleFamilyCodes(reader);
						break;

					case XmlExtendedSupportBits:
						{
							string hexStringBuffer = reader.ReadElementContentAsString();
							ulong uint64Buffer;
							if (Math2.TryParseHex(hexStringBuffer, out uint64Buffer) == false)
							{
								throw new Exception("Unable to parse Extended Support Bits from DB: " + hexStringBuffer);
							}

							this.ExtendedSupportBits = (DpiProductExtendedSupportOptions)uint64Buffer;
						}
						break;

					case XmlSupportedVirtualPorts:
						ReadSupportedVirtualPorts(reader);
						break;

					case XmlLogicCommandParameter:
						{
							string hexStringBuffer = reader.ReadElementContentAsString();
							if (Math2.TryParseHex(hexStringBuffer, out this.LogicCommandParameter) == false)
							{
								throw new Exception("Unable to parse Logic Command Par. from DB: " + hexStringBuffer);
							}
						}
						break;

					case XmlLogicStatusParameter:
						{
							string hexStringBuffer = reader.ReadElementContentAsString();
							if (Math2.TryParseHex(hexStringBuffer, out this.LogicStatusParameter) == false)
							{
								throw new Exception("Unable to parse Logic Status Par. from DB: " + hexStringBuffer);
							}
						}
						break;

					case XmlSiDriverCode:
						{
							string hexStringBuffer = reader.ReadElementContentAsString();
							if (Math2.TryParseHex(hexStringBuffer, out this.SiDriverCode) == false)
							{
								throw new Exception("Unable to parse SI Driver Code from DB: " + hexStringBuffer);
							}
						}
						break;
				}
			}
		}


		/// <summary>
		/// Parses a hex list into bytes and appends them to the list LoadData emptied, so several
		/// such elements add up; a parse failure throws with the raw text.
		/// </summary>
		private void ReadCompatibleFamilyCodes(XmlReaderEx reader)
		{
			string codeList = reader.ReadElementContentAsString();
			List<byte> parsedCodeList;
			if (Math2.TryParseHexList(codeList, out parsedCodeList) == false)
			{
				throw new Exception("Unable to parse Compatible Family Codes from DB: " + codeList);
			}

			CompatibleFamilyCodes.AddRange(parsedCodeList);
		}


		/// <summary>
		/// Uses the same pattern as ReadCompatibleFamilyCodes, filling SupportedVirtualPorts.
		/// </summary>
		private void ReadSupportedVirtualPorts(XmlReaderEx reader)
		{
			string codeList = reader.ReadElementContentAsString();
			List<byte> parsedCodeList;
			if (Math2.TryParseHexList(codeList, out parsedCodeList) == false)
			{
				throw new Exception("Unable to parse Supported Virtual Ports from DB: " + codeList);
			}

			SupportedVirtualPorts.AddRange(parsedCodeList);
		}


		/// <summary>
		/// Both lists must be non-null here because their Count is read; LoadData guarantees this.
		/// </summary>
		public override void SaveData(XmlWriter writer)
		{
			writer.WriteElementString(XmlFamilyText, FamilyText);

			if (ProductSeriesNumber != 1)
			{
				writer.WriteElementString(XmlProductSeriesNumber, Math2.ToHexString(ProductSeriesNumber));
			}

			writer.WriteElementString(XmlConfigText, ConfigText);

			if (string.IsNullOrEmpty(CustomizationText) == false)
			{
				writer.WriteElementString(XmlCustomText, CustomizationText);
			}

			// SupportBits is written even at zero, while ExtendedSupportBits below is left out at
			// zero, since LoadData defaults it to 0.
			writer.WriteElementString(XmlSupportBits, Math2.ToHexString((ulong)SupportBits));

			if (CompatibleFamilyCodes.Count > 0)
			{
				writer.WriteElementString(XmlCompatibleFamilyCodes, Math2.ToHexList(CompatibleFamilyCodes));
			}

			ulong tmpExtOptionsValue = (ulong)ExtendedSupportBits;
			if (tmpExtOptionsValue != 0)
			{
				writer.WriteElementString(XmlExtendedSupportBits, Math2.ToHexString(tmpExtOptionsValue));
			}
			if (SupportedVirtualPorts.Count > 0)
			{
				writer.WriteElementString(XmlSupportedVirtualPorts, Math2.ToHexList(SupportedVirtualPorts));
			}
			// Each of the three parameters is left out at 0, matching its LoadData default.
			if (LogicCommandParameter != 0)
			{
				writer.WriteElementString(XmlLogicCommandParameter, Math2.ToHexString(LogicCommandParameter));
			}
			if (LogicStatusParameter != 0)
			{
				writer.WriteElementString(XmlLogicStatusParameter, Math2.ToHexString(LogicStatusParameter));
			}
			if (SiDriverCode != 0)
			{
				writer.WriteElementString(XmlSiDriverCode, Math2.ToHexString(SiDriverCode));
			}
		}
	}
}
