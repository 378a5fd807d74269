/*
 * Pools byte arrays of one fixed length: GetBuffer hands out a returned array when one is held and
 * otherwise allocates a new one, and ReturnBuffer puts arrays back; both work under a lock on the
 * instance.
 */
namespace ElnoVan
{
	#region using Directives...

	using System;
	using System.Collections.Generic;
	using System.Linq;

	#endregion

	public class BufferAllocator
	{
		private readonly int m_length;
		private WeakHashSet<byte[]> m_availableBuffers = new WeakHashSet<byte[]>();

		public BufferAllocator(int length)
		{
			m_length = length;
		}

		public byte[] GetBuffer()
		{
			lock (this)
			{
				var byteArray = m_availableBuffers.FirstOrDefault();

				if (byteArray != null)
				{
					m_availableBuffers.Remove(byteArray);
					return byteArray;
				}
				else
				{
					return new byte[m_length];
				}
			}
		}

		public void ReturnBuffer(byte[] buffer)
		{
			if (buffer == null) return;
			// Only arrays of exactly m_length bytes may join the pool; null is ignored.
			if (buffer.Length != m_length) throw new ArgumentException("Invalid buffer", string.Format("buffer must be {0} bytes long.", m_length));
			lock (this)
			{
				m_availableBuffers.Add(buffer);
			}
		}
	}
}
