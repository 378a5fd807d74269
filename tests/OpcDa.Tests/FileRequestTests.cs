using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace OpcDa.Tests
{
  public class FileRequestTests
  {
    // The body a request puts on the wire for a file name (the request classes are internal to the server).
    static byte[] Body(string request, string fileName)
    {
      Type type = typeof(ZalveLia.OPC.DA.OpcForm).Assembly.GetType("ZalveLia.OPC.DA." + request, true);
      object message = Activator.CreateInstance(type, fileName);
      MemoryStream body = new MemoryStream();
      type.GetMethod("BuildBodyForNet").Invoke(message, new object[] { new BinaryWriter(body) });
      return body.ToArray();
    }

    [Fact]
    public void FileDelete_NamesAShortFileAsTheDownloadInitDid()
    {
      Assert.Equal(Body("CipDownloadFileInit", "app.xtc"), Body("CipDownloadFileDelete", "app.xtc"));
      Assert.Equal(Body("RsiDownloadFileInit", "app.xtc"), Body("RsiDownloadFileDelete", "app.xtc"));
    }
  }
}
