using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TELVEVIO.Protocol.CIP;
using Xunit;

namespace ShellParts.Tests
{
    /// <summary>
    /// Plays the controller's file manager object behind ICIPTransport: sessions, handles and files
    /// kept in memory, computed from each request. Replies set by a test take precedence.
    /// </summary>
    internal class ControllerFiles : ICIPTransport
    {
        public readonly Dictionary<string, MemoryStream> Files = new Dictionary<string, MemoryStream>();
        /// <summary>
        /// Records every request in arrival order, including those answered from Replies, so tests
        /// can check both the sequence and the payloads.
        /// </summary>
        public readonly List<Tuple<uint, uint, uint, uint, byte[]>> Requests = new List<Tuple<uint, uint, uint, uint, byte[]>>();
        /// <summary>
        /// A queued reply is returned before anything is computed, one per request, so a test can
        /// force an error or a partial answer on the next call only.
        /// </summary>
        public readonly Queue<CIPResponse> Replies = new Queue<CIPResponse>();
        private readonly Dictionary<uint, MemoryStream> open = new Dictionary<uint, MemoryStream>();
        /// <summary>
        /// Sessions and handles share one counter that starts at 7. A request answered from Replies
        /// consumes no value, so the mount test still gets 7.
        /// </summary>
        private uint next = 7;

        public CIPResponse SendMessage(uint service, uint classCode, uint instance, uint attribute, byte[] data)
        {
            Requests.Add(Tuple.Create(service, classCode, instance, attribute, data));
            if (Replies.Count > 0)
            {
                return Replies.Dequeue();
            }
            // Requests without data get no reader; any service below that reads a body would fail
            // on such a request.
            var request = data == null ? null : new CIPStreamReader(data);
            var reply = new CIPStreamWriter();
            switch (service)
            {
                case CIPServices.FileMount:
                    reply.Write(next++);
                    break;
                case CIPServices.FileCreate:
                    string name = request.ReadString();
                    // Create keeps an existing file's content and rewinds it to the start,
                    // whatever the create option.
                    if (!Files.ContainsKey(name)) Files[name] = new MemoryStream();
                    open[next] = Files[name];
                    open[next].Position = 0;
                    reply.Write(next++);
                    break;
                case CIPServices.FileWrite:
                    MemoryStream target = open[request.ReadUInt32()];
                    // The write body is the handle, a 16-bit count, then the bytes. The reply
                    // echoes the count, and FileManager fails a write when fewer bytes are taken.
                    ushort count = request.ReadUInt16();
                    target.Write(request.ReadBytes(count), 0, count);
                    reply.Write(count);
                    break;
                case CIPServices.FileRead:
                    MemoryStream source = open[request.ReadUInt32()];
                    var buffer = new byte[request.ReadUInt16()];
                    // At the end of the file the reply gives the real count and then only that
                    // many bytes.
                    int read = source.Read(buffer, 0, buffer.Length);
                    reply.Write((ushort)read);
                    reply.Write(buffer.Take(read).ToArray());
                    break;
                case CIPServices.FileSetFilePointer:
                    MemoryStream moved = open[request.ReadUInt32()];
                    moved.Position = (long)request.ReadUInt64();
                    reply.Write((ulong)moved.Position);
                    break;
                case CIPServices.FileClose:
                    open.Remove(request.ReadUInt32());
                    break;
                case CIPServices.FileUnMount:
                    break;
                default:
                    // Services the fake does not serve, such as delete, answer with error code 8
                    // instead of success.
                    return new CIPResponse { ErrorCode = 8 };
            }
            return new CIPResponse { Status = 0, ResponseData = reply.ToBytes() };
        }
    }

    public class FileManagerTests
    {
        [Fact]
        public void FileWrittenInChunksReadsBackWhole()
        {
            var controller = new ControllerFiles();
            var manager = new FileManager(controller);
            // The content is 643 bytes (640 + 3), which FileManager sends as three FileWrite
            // requests.
            byte[] content = Encoding.ASCII.GetBytes(new string('x', 640) + "end");
            uint session, handle;
            ulong offset;

            Assert.Equal(0u, manager.Mount(out session));
            Assert.Equal(0u, manager.CreateFile(@"DLG\x.csv", out handle, FileManagerConstants.FileCreateOption_AlwaysCreate));
            Assert.Equal(0u, manager.WriteFile(handle, content));
            Assert.Equal(0, manager.SetFilePointer(handle, 0, FileManagerConstants.FileMove_FromBeginning, out offset));
            byte[] read;
            Assert.Equal(0u, manager.ReadFile(handle, out read));
            Assert.Equal(0u, manager.CloseFile(handle));
            Assert.Equal(0u, manager.UnMount(session));

            Assert.Equal(content, read);
            Assert.Equal(3, controller.Requests.Count(r => r.Item1 == CIPServices.FileWrite));
        }

        [Fact]
        public void CreateRequestCarriesNameAndFlagsOnTheFileObject()
        {
            var controller = new ControllerFiles();
            uint handle;
            new FileManager(controller).CreateFile("AB", out handle, FileManagerConstants.FileCreateOption_New);

            var request = controller.Requests.Single();
            Assert.Equal(new uint[] { CIPServices.FileCreate, 0x37, 1, 0xFFFF }, new[] { request.Item1, request.Item2, request.Item3, request.Item4 });
            Assert.Equal(new byte[] { 2, 0, 0x41, 0, 0x42, 0,
                0, 0, 0, 0xC0,  0, 0, 0, 0,  0, 0, 0, 0,  1, 0, 0, 0,  0x20, 0, 0, 0,  0, 0, 0, 0 }, request.Item5);
        }

        [Fact]
        public void MountOverAnOpenSessionClosesItFirst()
        {
            var controller = new ControllerFiles();
            // The first mount is answered with 0x1F/0x8005 and data naming an already-open session
            // 42. FileManager must unmount 42 and mount again, which gets 7.
            controller.Replies.Enqueue(new CIPResponse { ErrorCode = 0x1F, AdditionalStatus = 0x8005, ResponseData = BitConverter.GetBytes(42u) });
            uint session;

            Assert.Equal(0u, new FileManager(controller).Mount(out session));

            Assert.Equal(new[] { CIPServices.FileMount, CIPServices.FileUnMount, CIPServices.FileMount }, controller.Requests.Select(r => r.Item1));
            Assert.Equal(BitConverter.GetBytes(42u), controller.Requests[1].Item5);
            Assert.Equal(7u, session);
        }

        [Fact]
        public void CreateFailuresAreReported()
        {
            var controller = new ControllerFiles();
            var manager = new FileManager(controller);
            uint handle;

            controller.Replies.Enqueue(new CIPResponse { ErrorCode = 15 });
            // ErrorCode 15 is reported as Error_FileAccessDenied.
            Assert.Equal(FileManagerConstants.Error_FileAccessDenied, manager.CreateFile("busy.csv", out handle, FileManagerConstants.FileCreateOption_OpenExisting));

            // A create answered with 0x1F/0x8002 and handle 3 makes FileManager close handle 3 and
            // create again. Requests[2] is that close.
            controller.Replies.Enqueue(new CIPResponse { ErrorCode = 0x1F, AdditionalStatus = 0x8002, ResponseData = BitConverter.GetBytes(3u) });
            Assert.Equal(0u, manager.CreateFile("again.csv", out handle, FileManagerConstants.FileCreateOption_AlwaysCreate));
            Assert.Equal(BitConverter.GetBytes(3u), controller.Requests[2].Item5);
            Assert.Equal(CIPServices.FileClose, controller.Requests[2].Item1);

            // The fake answers delete with error code 8, which must come back as a nonzero result.
            Assert.NotEqual(0, manager.Delete("unknown.csv"));
        }

        [Fact]
        public void ChunkThatTheControllerTakesOnlyPartlyFailsTheWrite()
        {
            var controller = new ControllerFiles();
            // The controller takes only 100 bytes of the first chunk. FileManager then returns
            // Error_General without sending any further chunk.
            controller.Replies.Enqueue(new CIPResponse { Status = 0, ResponseData = BitConverter.GetBytes((ushort)100) });

            Assert.Equal(FileManagerConstants.Error_General, new FileManager(controller).WriteFile(7, new byte[640]));
            Assert.Single(controller.Requests);
        }

        [Fact]
        public void DirectoryListingSentInTwoChunksIsReadWhole()
        {
            var controller = new ControllerFiles();
            // Two queued replies answer the two directory reads, and the listing is joined before
            // it is parsed.
            foreach (string chunk in new[] { "\x01\0<Dir><Folder>2024</Folder>", "\0\0<File><Name>a.txt</Name></File></Dir>" })
                controller.Replies.Enqueue(new CIPResponse { Status = 0, ResponseData = Encoding.ASCII.GetBytes(chunk) });
            string[] folders, files;

            Assert.Equal(0, new FileManager(controller).DirectoryService(7, out folders, out files));

            Assert.Equal(new[] { "2024" }, folders);
            Assert.Equal(new[] { "a.txt" }, files);
            // The second read asks for handle 7 at offset 26. That is the text length of the first
            // chunk after its two leading bytes (5 + 8 + 4 + 9).
            Assert.Equal(BitConverter.GetBytes(7u).Concat(BitConverter.GetBytes(26u)), controller.Requests[1].Item5);
        }
    }
}
