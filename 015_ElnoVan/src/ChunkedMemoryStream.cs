/*
 * Implements a seekable in-memory stream that keeps its data in 8192-byte chunks, grouped into
 * blocks of up to 4096 chunks. A position is the current block plus m_chunkIndex and m_byteIndex,
 * and Length comes from the block count, the last block's chunk count and m_lastChunkSize.
 * SetLength adds or removes chunks through one allocator shared by all instances. Write and the
 * Position setter call it to grow the stream before Read and Write copy chunk by chunk.
 */
namespace ElnoVan
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;

	public class ChunkedMemoryStream : Stream
	{
		private static readonly int s_blockBitShift = 12;
		private static readonly int s_maxChunksPerBlock = (1 << s_blockBitShift);

		private static readonly int s_chunkBitShift = 13;
		private static readonly int s_chunkSize = 1 << s_chunkBitShift;
		private static readonly int s_chunkMask = s_chunkSize - 1;

		private bool m_isClosed;

		private LinkedList<List<byte[]>> m_data = new LinkedList<List<byte[]>>();

		/// <summary>
		/// m_byteIndex is the offset in the current chunk; m_lastChunkSize is how many bytes of the
		/// final chunk belong to the stream.
		/// </summary>
		private int m_byteIndex,
					m_lastChunkSize;

		private LinkedListNode<List<byte[]>> m_currentBlock;
		private int m_chunkIndex;

		private static readonly BufferAllocator s_Allocator = new BufferAllocator(s_chunkSize);

		public ChunkedMemoryStream()
		{
			// A new stream starts with one block holding one chunk, which Length counts as 0 bytes
			// because m_lastChunkSize is 0.
			m_data.AddLast(new List<byte[]>());
			m_data.Last.Value.Add(s_Allocator.GetBuffer());
			m_currentBlock = m_data.Last;
		}

		public override void Close()
		{
			m_isClosed = true;

			while (m_data.Count > 0)
			{
				foreach (var buffer in m_data.Last.Value)
				{
					s_Allocator.ReturnBuffer(buffer);
				}

				m_data.RemoveLast();
			}

			base.Close();
		}

		public override bool CanRead
		{
			[DebuggerStepThrough]
			get { return !m_isClosed; }
		}

		public override bool CanSeek
		{
			[DebuggerStepThrough]
			get { return !m_isClosed; }
		}

		public override bool CanWrite
		{
			[DebuggerStepThrough]
			get { return !m_isClosed; }
		}

		public override void Flush()
		{

		}

		public override long Length
		{
			// For example, 2 blocks, 3 chunks in the last block and 100 bytes in the last chunk
			// give (1 << 25) + (2 << 13) + 100 = 33570916.
			get { return ((m_data.Count - 1L) << (s_chunkBitShift + s_blockBitShift)) + ((m_data.Last.Value.Count - 1L) << s_chunkBitShift) + m_lastChunkSize; }
		}

		public override long Position
		{
			get
			{
				int blockIndex = 0;

				// seek block index
				var block = m_data.First;
				while (block != m_currentBlock)
				{
					block = block.Next;
					blockIndex++;
				}

				return (long)blockIndex << (s_chunkBitShift + s_blockBitShift) | ((long)m_chunkIndex << s_chunkBitShift) | ((long)m_byteIndex);
			}
			set
			{
				if (value > this.Length)
				{
					// Positioning past the end grows the stream first, zero-filling the new bytes.
					SetLength(value);
				}

				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("value", "value must be greather than or equal to 0");
				}

				long desiredBlockIndex = (value >> (s_chunkBitShift + s_blockBitShift));
				var block = m_data.First;
				for (int i = 0; i < desiredBlockIndex; i++)
				{
					block = block.Next;
				}
				m_currentBlock = block;
				// For 10000 this gives block 0, chunk 1 and byte 10000 - 8192 = 1808.
				m_chunkIndex = (int)((value >> s_chunkBitShift) & (~(desiredBlockIndex << s_blockBitShift)));
				m_byteIndex = (int)(value & s_chunkMask);
			}
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (m_isClosed) throw new InvalidOperationException("Cannot operate on a closed stream");
			if (count < 0) throw new ArgumentOutOfRangeException("count");

			int remainingCount = count;

			while (remainingCount > 0)
			{
				// GetMaxChunkCopy limits each copy to what remains in the current chunk, or, in
				// the last chunk, to what remains up to m_lastChunkSize.
				int copyCount = Math.Min(GetMaxChunkCopy(), remainingCount);
				Buffer.BlockCopy(m_currentBlock.Value[m_chunkIndex], m_byteIndex, buffer, offset, copyCount);
				remainingCount -= copyCount;
				offset += copyCount;
				m_byteIndex += copyCount;

				// A zero-byte copy means the end of the data; a full chunk with no next chunk also
				// ends the read, so fewer than count bytes can be returned.
				if (copyCount == 0 || (m_byteIndex == s_chunkSize && !IncChunk()))
					break;
			}

			return count - remainingCount;
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			if (m_isClosed) throw new InvalidOperationException("Cannot operate on a closed stream");

			switch (origin)
			{
				case SeekOrigin.Begin:
					this.Position = offset;
					break;
				case SeekOrigin.Current:
					this.Position += offset;
					break;
				case SeekOrigin.End:
					this.Position = Length + offset;
					break;
				default:
					throw new ArgumentOutOfRangeException("origin");
			}
			return this.Position;
		}

		public override void SetLength(long value)
		{
			if (m_isClosed) throw new InvalidOperationException("Cannot operate on a closed stream");

			// One chunk more than the number of full chunks is kept: 8192 bytes need two chunks,
			// the second with m_lastChunkSize 0.
			long totalChunkCountRequested = (value >> s_chunkBitShift) + 1;
			if (value > Length)
			{
				// Growing clears the unused tail of the current last chunk, since it may hold
				// bytes left from earlier writes or from a previous owner of the pooled buffer.
				byte[] lastChunk = m_data.Last.Value[m_data.Last.Value.Count - 1];
				Array.Clear(lastChunk, m_lastChunkSize, lastChunk.Length - m_lastChunkSize);
			}
			m_lastChunkSize = (int)(value & s_chunkMask);

			long oldPosition = Position;

			var block = m_data.Last;
			long totalChunkCountCurrent = TotalChunkCount;
			if (totalChunkCountCurrent < totalChunkCountRequested)
			{
				// add chunks
				for (long i = totalChunkCountCurrent; i < totalChunkCountRequested; i++)
				{
					if (block.Value.Count < s_maxChunksPerBlock)
					{
						block.Value.Add(s_Allocator.GetBuffer());
					}
					else
					{
						m_data.AddLast(new List<byte[]>());
						block = m_data.Last;
						m_data.Last.Value.Add(s_Allocator.GetBuffer());
					}
					// Pooled buffers keep their old contents, so each added chunk is zeroed.
					Array.Clear(block.Value[block.Value.Count - 1], 0, block.Value[block.Value.Count - 1].Length);
				}
			}
			else
			{
				// remove chunks
				for (long i = totalChunkCountCurrent; i > totalChunkCountRequested; i--)
				{
					s_Allocator.ReturnBuffer(block.Value[block.Value.Count - 1]);

					block.Value.RemoveAt(block.Value.Count - 1);

					if (block.Value.Count == 0)
					{
						block = block.Previous;
						m_data.RemoveLast();
					}
				}
			}

			// check if old position is still valid. if not, goto end
			if (this.Length < oldPosition)
			{
				m_currentBlock = m_data.Last;
				m_chunkIndex = m_data.Last.Value.Count - 1;
				m_byteIndex = m_lastChunkSize;
			}
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (m_isClosed) throw new InvalidOperationException("Cannot operate on a closed stream");
			if (count < 0) throw new ArgumentOutOfRangeException("count");

			int remainingCount = count;

			// The stream is grown first, so every chunk the copy touches exists and the last
			// chunk's m_lastChunkSize covers the written end.
			long resizeLength = Position + remainingCount - Length;
			if (resizeLength > 0)
			{
				SetLength(Length + resizeLength);
			}

			while (remainingCount > 0)
			{
				// copy this chunk
				int copyCount = Math.Min(GetMaxChunkCopy(), remainingCount);

				Buffer.BlockCopy(buffer, offset, m_currentBlock.Value[m_chunkIndex], m_byteIndex, copyCount);
				remainingCount -= copyCount;
				offset += copyCount;

				// A copy that reaches the chunk end calls IncChunk to move to the next chunk
				// rather than adding to m_byteIndex.
				if (copyCount + m_byteIndex >= s_chunkSize)
				{
					// fast forward to next chunk
					IncChunk();
				}
				else
				{
					m_byteIndex += copyCount;
				}
			}
		}

		public void WriteTo(Stream stream)
		{
			if (stream == null) throw new ArgumentNullException("stream");
			if (m_isClosed) throw new InvalidOperationException("Cannot operate on a closed stream");

			var index = m_data.First;
			bool isLast = false;

			while (index != null)
			{
				for (int i = 0; i < index.Value.Count; i++)
				{
					// Only the final chunk of the final block is written partially, using
					// m_lastChunkSize; the current position is neither used nor moved.
					isLast = index.Next == null && (i == index.Value.Count - 1);
					stream.Write(index.Value[i], 0, isLast ? m_lastChunkSize : s_chunkSize);
				}
				index = index.Next;
			}
		}

		private bool IncChunk()
		{
			// At the last chunk of the last block it returns false and leaves the position
			// unchanged.
			if (m_chunkIndex == m_currentBlock.Value.Count - 1)
			{
				if (m_currentBlock.Next == null)
				{
					return false;
				}

				m_currentBlock = m_currentBlock.Next;
				m_chunkIndex = 0;
			}
			else
			{
				m_chunkIndex++;
			}

			m_byteIndex = 0;

			return true;
		}

		private int GetMaxChunkCopy()
		{
			// Example: in the last chunk, with m_lastChunkSize 100 and m_byteIndex 40, 60 bytes
			// remain.
			int copy = -m_byteIndex;
			if (m_currentBlock.Next == null && m_chunkIndex == m_currentBlock.Value.Count - 1)
			{
				// last chunk
				copy += m_lastChunkSize;
			}
			else
			{
				// any other chunk
				copy += s_chunkSize;
			}
			return copy;
		}

		#region Size Calculation

		private long TotalChunkCount
		{
			get
			{
				long totalChunkCountRequested = (m_data.Count - 1) * (long)s_maxChunksPerBlock;
				totalChunkCountRequested += m_data.Last.Value.Count;

				return totalChunkCountRequested;
			}
		}

		#endregion
	}
}
