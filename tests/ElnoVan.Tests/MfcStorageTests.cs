using System.IO;
using System.Text;
using ElnoVan;
using Xunit;

namespace ElnoVan.Tests
{
    public class MfcStorageTests
    {
        [Fact]
        public void StorageFile_RoundTripsASubStorageAndItsStream()
        {
            // A unique name per run keeps runs from sharing a file; the finally block deletes it.
            string path = Path.Combine(Path.GetTempPath(), "ElnoVanTests_" + System.Guid.NewGuid().ToString("N") + ".ddb");
            try
            {
                using (MfcStorage root = MfcStorage.CreateStorageFile(path))
                {
                    using (MfcStorage app = root.CreateStorage("RADrvDBMgr", MfcStorageFlags.Create | MfcStorageFlags.Read | MfcStorageFlags.Write))
                    {
                        using (MfcStream stream = app.CreateStream("StorageVersion", MfcStorageFlags.STGM_READWRITE | MfcStorageFlags.STGM_SHARE_EXCLUSIVE))
                        {
                            var writer = new BinaryWriter(stream, Encoding.Unicode);
                            MfcSerializeHelpers.WriteBstr(writer, "5.05.00");
                            MfcSerializeHelpers.WriteByteArrayAsBstr(writer, new byte[] { 1, 2, 3 });
                            writer.Flush();
                        }
                        // The sub-storage is committed before the root so its changes are part of
                        // what the root commits.
                        app.Commit(CommitFlags.SendChanges);
                    }
                    root.Commit(CommitFlags.STGC_RELEASESTGLOCK);
                }

                // Checked after the root is disposed, so the file is closed by then.
                Assert.True(MfcStorage.IsStorageFile(path));
                using (MfcStorage root = MfcStorage.OpenStorageFile(path, MfcStorageFlags.NoScratch | MfcStorageFlags.ShareDenyWrite))
                using (MfcStorage app = root.OpenStorage("RADrvDBMgr", MfcStorageFlags.Readonly))
                {
                    // A missing storage or stream gives null rather than an exception.
                    Assert.Null(root.OpenStorage("Port0", MfcStorageFlags.Readonly));
                    Assert.Null(app.OpenStream("SchemaLevel", MfcStorageFlags.ModeRead));
                    using (MfcStream stream = app.OpenStream("StorageVersion", MfcStorageFlags.STGM_READ | MfcStorageFlags.STGM_SHARE_EXCLUSIVE))
                    {
                        var reader = new BinaryReader(stream, Encoding.Unicode);
                        // Read back in the order written: the BSTR string, then the bytes stored
                        // as a BSTR.
                        Assert.Equal("5.05.00", reader.ReadBstr());
                        Assert.Equal(new byte[] { 1, 2, 3 }, reader.ReadBstrAsByteArray());
                    }
                }
            }
            finally
            {
                // Runs even when an assert fails; File.Delete does nothing if the file is already
                // gone.
                File.Delete(path);
            }
        }

        [Fact]
        public void IsStorageFile_RejectsAPlainFile()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "not a compound file");
                Assert.False(MfcStorage.IsStorageFile(path));
                // A file that is not a compound file opens as null, not an exception.
                Assert.Null(MfcStorage.OpenStorageFile(path, MfcStorageFlags.Read));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ReadCString_ReadsMfcArchiveLengthPrefixes()
        {
            var bytes = new MemoryStream();
            var writer = new BinaryWriter(bytes);
            // A first byte below 0xFF is the length of an ANSI string, here 3 bytes.
            writer.Write((byte)3);
            writer.Write(Encoding.ASCII.GetBytes("abc"));
            // 0xFF followed by 0xFFFE switches to UTF-16; the next byte, 2, counts characters, so
            // 4 bytes follow.
            writer.Write((byte)0xFF);
            writer.Write((ushort)0xFFFE);
            writer.Write((byte)2);
            writer.Write(Encoding.Unicode.GetBytes("\u00e9z"));
            writer.Flush();
            bytes.Position = 0;

            var reader = new BinaryReader(bytes);
            Assert.Equal("abc", MfcSerializeHelpers.ReadCString(reader));
            Assert.Equal("\u00e9z", MfcSerializeHelpers.ReadCString(reader));
        }
    }
}
