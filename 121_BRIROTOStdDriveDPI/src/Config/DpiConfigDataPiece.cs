/*
 * Describes one piece of configuration data: a DpiConfigId location plus up to 255 bytes, along
 * with a progress text, an error header and an optional write callback for writing it. The
 * constructors turn a byte collection, a single byte, a ushort, a uint or a received DpiMessage
 * into a read-only byte list. GetDataForBlock serializes the piece as the location's start bytes,
 * then a one-byte length, then the data. DpiConfigDataPieceInBlock adds the block the piece
 * belongs to and its byte index there.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Config
{
	/////////////////////////////////////////////////////////////////////////////
	public class DpiConfigDataPiece
	{
		/// <summary>
		/// The literal 0 picks the byte constructor, as it does in GetDefault.
		/// </summary>
		[Obsolete("Use GetDefault instead")]
		public static DpiConfigDataPiece Default = new DpiConfigDataPiece(new DpiConfigId(0, 0, 0), 0, string.Empty, string.Empty);

		/// <summary>
		/// Builds a new piece on each call. Its location is (0, 0, 0), its data is the single byte
		/// 0 from the byte overload, and both texts are empty.
		/// </summary>
		public static DpiConfigDataPiece GetDefault()
		{
			return new DpiConfigDataPiece(new DpiConfigId(0, 0, 0), 0, string.Empty, string.Empty);
		}

		/////////////////////////////////////////////////////////////////////////////
		public DpiConfigId Location { get; private set; }

		/// <summary>
		/// Holds a copy of the bytes. Its length is 0 to 255 from a collection, 1 from a byte, 2
		/// from a ushort and 4 from a uint.
		/// </summary>
		public ReadOnlyCollection<byte> Data { get; private set; }

		public string WriteProgressText { get; set; }

		/// <summary>
		/// Created lazily, so a piece with an empty header never allocates an error text.
		/// </summary>
		private ResultInfoErrorText m_errorText;

		public string WriteErrorHeader
		{
			// Reads as empty until an error text exists.
			get { return RefEqualityExtensions.IsNull(m_errorText) ? string.Empty : m_errorText.Header; }
			private set
			{
				// An empty header with no error text yet is ignored. Any other value goes through
				// ErrorText, which creates the object on first use.
				if (string.IsNullOrEmpty(value) && RefEqualityExtensions.IsNull(m_errorText))
					return;
				ErrorText.Header = value;
			}
		}

		public ResultInfoErrorText ErrorText
		{
			// Creates the error text on first access and returns the same instance afterwards.
			get { return RefEqualityExtensions.IsNull(m_errorText) ? (m_errorText = new ResultInfoErrorText()) : m_errorText; }
		}

		/// <summary>
		/// Takes this piece and an OnlineResponseMessage and returns a ResultInfo. Nothing in this
		/// class invokes it.
		/// </summary>
		public Func<DpiConfigDataPiece, OnlineResponseMessage, ResultInfo> WriteCallback { get; set; }

		/////////////////////////////////////////////////////////////////////////////
		public DpiConfigDataPiece(DpiConfigId location, ICollection<byte> data, string writeProgressText, string writeErrorHeader)
		{
			Location = location;

			// GetDataForBlock stores the count in a single byte, so 256 bytes would be written as
			// a length of 0.
			if (data.Count > byte.MaxValue)
				throw new ArgumentException("Data cannot be more than 255 bytes");

			// Copies into a new list, so later changes to the caller's collection do not reach
			// Data.
			Data = new ReadOnlyCollection<byte>(new List<byte>(data));
			WriteProgressText = writeProgressText;
			WriteErrorHeader = writeErrorHeader;
		}

		/////////////////////////////////////////////////////////////////////////////
		public DpiConfigDataPiece(DpiConfigId location, byte data, string writeProgressText, string writeErrorHeader)
		{
			Location = location;
			Data = new ReadOnlyCollection<byte>(new[] { data });
			WriteProgressText = writeProgressText;
			WriteErrorHeader = writeErrorHeader;
		}

		/////////////////////////////////////////////////////////////////////////////
		public DpiConfigDataPiece(DpiConfigId location, ushort data, string writeProgressText, string writeErrorHeader)
		{
			Location = location;
			// BitConverter uses the machine's byte order. On a little-endian host, 0x1234 becomes
			// 34 12.
			Data = new ReadOnlyCollection<byte>(BitConverter.GetBytes(data));
			WriteProgressText = writeProgressText;
			WriteErrorHeader = writeErrorHeader;
		}

		/////////////////////////////////////////////////////////////////////////////
		public DpiConfigDataPiece(DpiConfigId location, uint data, string writeProgressText, string writeErrorHeader)
		{
			Location = location;
			Data = new ReadOnlyCollection<byte>(BitConverter.GetBytes(data));
			WriteProgressText = writeProgressText;
			WriteErrorHeader = writeErrorHeader;
		}

		/////////////////////////////////////////////////////////////////////////////
		public DpiConfigDataPiece(DpiMessage message)
		{
			// Data is empty when the message has no service data.
			if (message.ServiceData != null)
				Data = new ReadOnlyCollection<byte>(new List<byte>(message.ServiceData));
			else
				Data = new ReadOnlyCollection<byte>(new List<byte>());

			// The location comes from the message's explicit conversion to DpiConfigId. Both texts
			// stay unset for received pieces.
			Location = (DpiConfigId)message;
		}

		/////////////////////////////////////////////////////////////////////////////
		public List<byte> GetDataForBlock(DpiConfigId previousId)
		{
			// Appends a length byte and the data to the start bytes. For example, Data {AA, BB}
			// adds 02 AA BB after whatever GetStartBytes returns for previousId.
			var bytes = Location.GetStartBytes(previousId);
			bytes.Add((byte) Data.Count);
			bytes.AddRange(Data);

			return bytes;
		}

		/////////////////////////////////////////////////////////////////////////////
		public override string ToString()
		{
			var sb = new StringBuilder();

			sb.Append(Location.ToString());
			sb.Append(" =");

			// Shows at most the first 10 bytes. A 12-byte piece prints its location, " =" and ten
			// hex pairs.
			for (int i = 0; i < Data.Count && i < 10; ++i)
				sb.AppendFormat(" {0:X2}", Data[i]);

			return sb.ToString();
		}
	}

	/////////////////////////////////////////////////////////////////////////////
	public class DpiConfigDataPieceInBlock : DpiConfigDataPiece
	{
		public DpiConfigBlock Block { get; private set; }

		public int ByteIndex { get; private set; }

		/////////////////////////////////////////////////////////////////////////////
		public DpiConfigDataPieceInBlock(DpiConfigId location, IList<byte> data, DpiConfigBlock block, int byteIndex)
			: base(location, data, string.Empty, string.Empty)
		{
			Block = block;
			ByteIndex = byteIndex;
		}
	}
}
