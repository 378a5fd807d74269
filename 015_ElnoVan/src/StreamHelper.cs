using System;
using System.Collections.Generic;
using System.IO;

namespace ElnoVan
{
    /// <summary>
    /// Extensions for Stream types.
    /// </summary>
    public static class StreamHelper
    {
        /// <summary>
        /// Copies the specified source stream to the destination stream from it's current position.
        /// </summary>
        /// <param name="source">The source stream.</param>
        /// <param name="destination">The destination stream.</param>
        public static void CopyTo(this Stream source, Stream destination)
        {
            // Copies from each stream's current position until Read returns 0. Neither stream is
            // rewound or flushed.
            byte[] buffer = new byte[4096];
            int bytesRead;
            // Read may return fewer bytes than requested before the end. Only 0 ends the loop.
            while ((bytesRead = source.Read(buffer, 0, 4096)) > 0)
                destination.Write(buffer, 0, bytesRead);
        }
        /// <summary>
        /// Copies the specified source stream to the destination stream.
        /// </summary>
        /// <param name="source">The source stream.</param>
        /// <param name="destination">The destination stream.</param>
        /// <param name="count">The number of bytes to copy.</param>
        public static void CopyTo(this Stream source, Stream destination, long count)
        {
            byte[] buffer = new byte[4096];
            int bytesRead;
            // Each pass requests min(remaining, 4096). For example, a count of 10000 reads 4096,
            // 4096, then 1808, and a count of 0 or less copies nothing.
            while ((bytesRead = (int)Math.Min(count, 4096)) > 0)
            {
                bytesRead = source.Read(buffer, 0, bytesRead);
                // A 0 read means the source ended early. The bytes already written stay in the
                // destination.
                if (bytesRead <= 0)
                    throw new ArgumentException("the count is larger than the remainder of the source stream", "count");
                destination.Write(buffer, 0, bytesRead);
                count -= bytesRead;
            }
        }
        /// <summary>
        /// Returns the current stream position to the byte array.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns>the bytes from the stream position.</returns>
        public static byte[] ToByteArray(this Stream source)
        {
            List<byte> finalArray = new List<byte>();

            byte[] buffer = new byte[4096]; //Same buffer size used by .NET 4 in Stream.CopyTo()
            int bytesRead;
            while ((bytesRead = source.Read(buffer, 0, 4096)) > 0)
            {
                // A partial read copies only bytesRead bytes, so leftover bytes from an earlier
                // read never get appended.
                if (bytesRead == 4096) //most common case
                    finalArray.AddRange(buffer);
                else
                    for (int i = 0; i < bytesRead; i++)
                        finalArray.Add(buffer[i]);
            }
            return finalArray.ToArray();
        }

        /// <summary>
        /// Writes the System.Version to the BinaryWriter
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="version">The version.</param>
        public static void Write(this BinaryWriter writer, Version version)
        {
            // Always writes four Int32 values, 16 bytes. Components that were not set come out of
            // Version as -1.
            writer.Write(version.Major);
            writer.Write(version.Minor);
            writer.Write(version.Build);
            writer.Write(version.Revision);
        }

        /// <summary>
        /// Reads the version.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns>Version</returns>
        public static Version ReadVersion(this BinaryReader reader)
        {
            int major = reader.ReadInt32();
            int minor = reader.ReadInt32();
            int build = reader.ReadInt32();
            int revision = reader.ReadInt32();
            // Version constructors reject negative parts, so a -1 marks where the written Version
            // stopped. For example, 1.2 is stored as 1, 2, -1, -1 and reads back as new Version(1,
            // 2).
            if (build < 0)
                return new Version(major, minor);
            if (revision < 0)
                return new Version(major, minor, build);
            return new Version(major, minor, build, revision);
        }

        /// <summary>
        /// Writes the specified guid.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="guid">The guid.</param>
        public static void Write(this BinaryWriter writer, Guid guid)
        {
            // Writes 16 raw bytes with no length prefix, which ReadGuid depends on.
            writer.Write(guid.ToByteArray());
        }

        /// <summary>
        /// Reads the GUID.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns>Guid</returns>
        public static Guid ReadGuid(this BinaryReader reader)
        {
            // At the end of the stream ReadBytes returns fewer than 16 bytes, and the Guid
            // constructor then throws ArgumentException.
            return new Guid(reader.ReadBytes(16));
        }
    }
}
