/*
 * Converts the second header block of a configuration to and from its 64-byte layout. The block
 * holds a 16-character family text, the source type, port and config instance, the host's brand,
 * family, config codes, series and firmware version, and a 16-character config text. TryParse
 * decodes the fields and trims trailing spaces and NULs from both texts. TryAssemble validates
 * both texts and then writes the fields at the same offsets, padded and zero-filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Config
{
	public class DpiConfigHeaderBlockTwo
	{
		public string FamilyText { get; private set; }
		public DpiConfigSourceType SourceType { get; private set; }
		public byte SourcePortNumber { get; private set; }
		public UInt16 SourceConfigInstance { get; private set; }
		public DpiId HostId { get; private set; }
		public byte HostSeriesNumber { get; private set; }
		public string ConfigText { get; private set; }

		/////////////////////////////////////////////////////////////////////////////
		public DpiConfigHeaderBlockTwo(string familyText, DpiConfigSourceType sourceType, byte sourcePortNumber,
			UInt16 sourceConfigInstance, DpiId hostId, byte hostSeriesNumber, string configText)
		{
			FamilyText = familyText;
			SourceType = sourceType;
			SourcePortNumber = sourcePortNumber;
			SourceConfigInstance = sourceConfigInstance;
			HostId = hostId;
			HostSeriesNumber = hostSeriesNumber;
			ConfigText = configText;
		}

		/////////////////////////////////////////////////////////////////////////////
		public static ResponseMessage<DpiConfigHeaderBlockTwo> TryParse(DpiConfigBlock block)
		{
			var bytes = block.Data.ToArray();

			// Trimming removes the space padding that TryAssemble adds. Texts that end in spaces
			// therefore come back shorter after a round trip.
			var familyText = OtherEncoding.WestEurope.GetString(bytes, 0, 16).TrimEnd(' ', '\0');
			var sourceType = (DpiConfigSourceType)bytes[16];
			var sourcePortNumber = bytes[17];
			// BitConverter reads in the machine's byte order, matching GetBytes in TryAssemble.
			var sourceConfigInstance = BitConverter.ToUInt16(bytes, 18);
			var rawBrandCode = (RaStdDrvBrandCode)BitConverter.ToUInt16(bytes, 20);
			var rawFamilyCode = bytes[22];
			var rawConfigCode = bytes[23];
			var hostSeriesNumber = bytes[24];
			var devFwVer = new Version(bytes[25], bytes[26]);
			// The DpiId carries only the host's codes and firmware version. Its other arguments
			// are 0 and an empty Version.
			var hostId = new DpiId(devFwVer, rawBrandCode, rawFamilyCode, rawConfigCode, 0, new Version());
			// Bytes 27 to 31 are skipped. TryAssemble writes them as zeros.
			var configText = OtherEncoding.WestEurope.GetString(bytes, 32, 16).TrimEnd(' ', '\0');

			return new ResponseMessage<DpiConfigHeaderBlockTwo>(new DpiConfigHeaderBlockTwo(familyText, sourceType, sourcePortNumber, sourceConfigInstance, hostId, hostSeriesNumber, configText), DateTime.UtcNow);
		}

		/////////////////////////////////////////////////////////////////////////////
		public ResponseMessage<DpiConfigBlock> TryAssemble(ushort blockNumber)
		{
			// The checks run in order: family encoding, family length, config encoding, config
			// length. The first failure is returned with no block.
			if (!OtherEncoding.WestEurope.MeetsEncoding(FamilyText))
			{
				return new ResponseMessage<DpiConfigBlock>(
					new ResultInfo(new ResultInfoErrorText(Resources.BadCharacter_Header, string.Format(Resources.BadCharacter_Message, FamilyText))));
			}

			if (FamilyText.Length > 16)
			{
				return new ResponseMessage<DpiConfigBlock>(
					new ResultInfo(new ResultInfoErrorText(Resources.StringTooLong_Header, string.Format(Resources.StringTooLong_Message, 16))));
			}

			if (!OtherEncoding.WestEurope.MeetsEncoding(ConfigText))
			{
				return new ResponseMessage<DpiConfigBlock>(
					new ResultInfo(new ResultInfoErrorText(Resources.BadCharacter_Header, string.Format(Resources.BadCharacter_Message, ConfigText))));
			}

			if (ConfigText.Length > 16)
			{
				return new ResponseMessage<DpiConfigBlock>(
					new ResultInfo(new ResultInfoErrorText(Resources.StringTooLong_Header, string.Format(Resources.StringTooLong_Message, 16))));
			}

			// The layout is 16 family bytes, then 1 + 1 + 2 + 2 + 1 + 1 + 1 + 1 + 1 = 11 bytes of
			// fields, 5 zero bytes, 16 config bytes and 16 zero bytes, 64 in total.
			var bytes = new List<byte>(64);

			// Padding to 16 characters puts the source type at offset 16, where TryParse reads it.
			bytes.AddRange(OtherEncoding.WestEurope.GetBytes(FamilyText.PadRight(16)));
			bytes.Add((byte)SourceType);
			bytes.Add(SourcePortNumber);
			bytes.AddRange(BitConverter.GetBytes(SourceConfigInstance));
			bytes.AddRange(BitConverter.GetBytes((ushort)HostId.BrandCode));
			// The casts keep only the low byte of each code and version part.
			bytes.Add((byte) HostId.FamilyCode);
			bytes.Add((byte) HostId.ConfigCode);
			bytes.Add(HostSeriesNumber);
			bytes.Add((byte)HostId.Version.Major);
			bytes.Add((byte)HostId.Version.Minor);
			// These 5 zero bytes bring the offset to 32, where the config text starts.
			bytes.AddRange(new byte[5]);
			bytes.AddRange(OtherEncoding.WestEurope.GetBytes(ConfigText.PadRight(16)));
			bytes.AddRange(new byte[16]);

			return new ResponseMessage<DpiConfigBlock>(new DpiConfigBlock(blockNumber, bytes), DateTime.UtcNow);
		}
	}
}
