/*
 * Converts the first header block of a configuration to and from its 64-byte layout. TryParse
 * reads the block count, device brand, family and config codes, series number, firmware
 * major/minor, character set, rating code, a GUID and a 16-character name. TryAssemble writes the
 * same fields back at the same offsets, after checking that the name fits the West-Europe encoding
 * and is at most 16 characters. Multi-byte fields use BitConverter, so both directions use the
 * machine's byte order.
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
	/////////////////////////////////////////////////////////////////////////////
	public class DpiConfigHeaderBlockOne
	{
		public ushort NumberOfBlocks { get; private set; }
		public DpiId DeviceId { get; private set; }
		public byte SeriesNumber { get; private set; }
		public byte CharSetCode { get; private set; }
		public uint RatingCode { get; private set; }
		public Guid CustomFirmwareUuid { get; private set; }
		public string Name { get; private set; }

		/////////////////////////////////////////////////////////////////////////////
		public DpiConfigHeaderBlockOne(ushort numberOfBlocks, DpiId deviceId, byte seriesNumber, byte charSetCode, uint ratingCode,
			Guid customFirmwareUuid, string name)
		{
			NumberOfBlocks = numberOfBlocks;
			DeviceId = deviceId;
			SeriesNumber = seriesNumber;
			CharSetCode = charSetCode;
			RatingCode = ratingCode;
			CustomFirmwareUuid = customFirmwareUuid;
			Name = name;
		}

		/////////////////////////////////////////////////////////////////////////////
		public static ResponseMessage<DpiConfigHeaderBlockOne> TryParse(DpiConfigBlock block)
		{
			// The offsets run up to byte 47, so data shorter than 48 bytes makes BitConverter or
			// BlockCopy throw instead of returning a failed response.
			var bytes = block.Data.ToArray();

			var numberOfBlocks = BitConverter.ToUInt16(bytes, 0);
			var rawBrandCode = (RaStdDrvBrandCode) BitConverter.ToUInt16(bytes, 2);
			var rawFamilyCode = bytes[4];
			var rawConfigCode = bytes[5];
			var seriesNumber = bytes[6];
			var devFwVer = new Version(bytes[7], bytes[8]);
			// Only brand, family, config and firmware version are known from this block. The
			// remaining DpiId arguments are 0 and an empty Version.
			var deviceId = new DpiId(devFwVer, rawBrandCode, rawFamilyCode, rawConfigCode, 0, new Version());
			var charSetCode = bytes[9];
			// Any other character set only logs a warning. The name is still decoded as
			// West-Europe.
			if (charSetCode != 1)
			{
				DpiConfigClass.logger.Warn("Character set code is not West-Europe: " + charSetCode);
			}
			var ratingCode = BitConverter.ToUInt32(bytes, 10);
			var uuidBytes = new byte[16];
			// Bytes 14 and 15 are skipped. TryAssemble writes zeros there.
			Buffer.BlockCopy(bytes, 16, uuidBytes, 0, 16);
			// new Guid(byte[]) reads the same byte layout that ToByteArray writes, so the GUID
			// survives a round trip.
			var uuid = new Guid(uuidBytes);
			// The name keeps its padding here. Block two's parser trims it.
			var name = OtherEncoding.WestEurope.GetString(bytes, 32, 16);

			return new ResponseMessage<DpiConfigHeaderBlockOne>(new DpiConfigHeaderBlockOne(numberOfBlocks, deviceId, seriesNumber, charSetCode, ratingCode, uuid, name), DateTime.UtcNow);
		}

		/////////////////////////////////////////////////////////////////////////////
		public ResponseMessage<DpiConfigBlock> TryAssemble(ushort blockNumber)
		{
			// The encoding is checked before the length. A name that fails both reports the bad
			// character.
			if (!OtherEncoding.WestEurope.MeetsEncoding(Name))
			{
				return new ResponseMessage<DpiConfigBlock>(
					new ResultInfo(new ResultInfoErrorText(Resources.BadCharacter_Header, string.Format(Resources.BadCharacter_Message, Name))));
			}

			if (Name.Length > 16)
			{
				return new ResponseMessage<DpiConfigBlock>(
					new ResultInfo(new ResultInfoErrorText(Resources.StringTooLong_Header, string.Format(Resources.StringTooLong_Message, 16))));
			}

			// The layout is 2 + 2 + 1 + 1 + 1 + 2 + 1 + 4 + 2 reserved bytes = 16, then 16 GUID
			// bytes, 16 name bytes and 16 zero bytes, 64 in total.
			var bytes = new List<byte>(64);

			bytes.AddRange(BitConverter.GetBytes(NumberOfBlocks));
			// The codes and version parts are cast to byte or ushort, so only their low bits are
			// written.
			bytes.AddRange(BitConverter.GetBytes((ushort) DeviceId.BrandCode));
			bytes.Add((byte) DeviceId.FamilyCode);
			bytes.Add((byte) DeviceId.ConfigCode);
			bytes.Add(SeriesNumber);
			bytes.Add((byte) DeviceId.Version.Major);
			bytes.Add((byte) DeviceId.Version.Minor);
			bytes.Add(CharSetCode);
			bytes.AddRange(BitConverter.GetBytes(RatingCode));
			bytes.Add(0);
			bytes.Add(0);
			bytes.AddRange(CustomFirmwareUuid.ToByteArray());
			// PadRight fills the name to exactly 16 characters with spaces. For example, "Pump"
			// becomes "Pump" plus 12 spaces.
			bytes.AddRange(OtherEncoding.WestEurope.GetBytes(Name.PadRight(16)));
			bytes.AddRange(new byte[16]);

			return new ResponseMessage<DpiConfigBlock>(new DpiConfigBlock(blockNumber, bytes), DateTime.UtcNow);
		}
	}
}
