// Stand-in for a PVc operator terminal's web interface (NXS), which the file transfer library
// (090) talks to over HTTP. It listens on 127.0.0.1, hands out session keys, runs a virtual file
// system that a GET of "/" starts, lists its applications (name, status) and receives an
// application file that is announced with AppManager's DownloadFile property and then posted to
// /NXS as a multipart form. Answers are JSON in the shapes the library reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PVcTerminalSimulator
{
    public class TerminalApplication
    {
        public int Id;
        public string Name;
        public int Status;
        public byte[] File;
    }

    public class Terminal : IDisposable
    {
        private readonly HttpListener m_Listener = new HttpListener();
        private readonly HashSet<string> m_Sessions = new HashSet<string>();
        private readonly object m_Lock = new object();
        private string m_AnnouncedFile;
        private int m_NextId = 1;

        public readonly List<TerminalApplication> Applications = new List<TerminalApplication>();
        public bool VfsRunning { get; private set; }
        public int Port { get; private set; }

        /// <summary>Address of the terminal as the library takes it: 127.0.0.1:port.</summary>
        public string Address
        {
            get { return "127.0.0.1:" + Port; }
        }

        public Terminal()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            m_Listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            m_Listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>The application of that name, once its file has arrived completely.</summary>
        public TerminalApplication WaitForApplication(string name, int timeoutMs)
        {
            for (int waited = 0; waited <= timeoutMs; waited += 100)
            {
                lock (m_Lock)
                {
                    TerminalApplication app = Applications.FirstOrDefault(a => a.Name == name && a.File != null);
                    if (app != null)
                        return app;
                }
                Thread.Sleep(100);
            }
            return null;
        }

        private void Serve()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_Listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string answer;
                lock (m_Lock)
                {
                    answer = Answer(context.Request);
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static string Error(string message)
        {
            return new JObject(new JProperty("error", message)).ToString(Formatting.None);
        }

        private string Answer(HttpListenerRequest request)
        {
            byte[] body;
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }
            string path = request.Url.AbsolutePath.Trim('/');
            while (path.Contains("//"))
                path = path.Replace("//", "/");
            if (request.HttpMethod == "GET" && path.Length == 0)
            {
                VfsRunning = true;
                return "{}";
            }
            string cmd = request.QueryString["Cmd"];
            if (request.QueryString["OverwriteExisting"] != null)
                return Receive(request, body);
            if (cmd == "RequestSessionKey")
            {
                string key = Guid.NewGuid().ToString("N");
                m_Sessions.Add(key);
                return new JObject(new JProperty("sessionKey", key)).ToString(Formatting.None);
            }
            string session = request.QueryString["key"];
            if (session == null || !m_Sessions.Contains(session))
                return Error("-2147219199");
            JToken req = body.Length == 0 ? null : JToken.Parse(Encoding.UTF8.GetString(body));
            switch (cmd)
            {
                case "EndSession":
                    m_Sessions.Remove(session);
                    return new JObject(new JProperty("sessionEndStatus", "ended")).ToString(Formatting.None);
                case "GetProperty":
                    if (path == "NXS" && (string)req[0][0] == "VfsInitialized")
                        return new JObject(new JProperty("propvals", new JArray(VfsRunning))).ToString(Formatting.None);
                    return Error("unknown property");
                case "Enum":
                    if (path != "NXS/Applications")
                        return Error("no collection at " + path);
                    return new JObject(
                        new JProperty("devices", new JArray(Applications.Select(a => new JObject(new JProperty("devId", a.Id), new JProperty("devType", "Application"))))),
                        new JProperty("endIndex", Applications.Count)).ToString(Formatting.None);
                case "GetPropertyBlock":
                    var rows = new JArray();
                    foreach (JToken id in (JArray)req[0])
                    {
                        TerminalApplication app = Applications.FirstOrDefault(a => a.Id == (int)id);
                        if (app == null)
                            return Error("no application " + id);
                        rows.Add(new JArray(((JArray)req[1]).Select(p => (string)p == "Status" ? (JToken)app.Status : (JToken)app.Name)));
                    }
                    return new JObject(new JProperty("propvals", rows)).ToString(Formatting.None);
                case "SetProperty":
                    return SetProperty(path, (JArray)req[0], (JArray)req[1]);
                default:
                    return Error("unknown command " + cmd);
            }
        }

        private string SetProperty(string path, JArray names, JArray values)
        {
            if (!VfsRunning)
                return Error("file system not running");
            if (path == "NXS/AppManager" && (string)names[0] == "DownloadFile")
            {
                m_AnnouncedFile = (string)values[0];
                return "{}";
            }
            string[] segs = path.Split('/');
            int id;
            TerminalApplication app = segs.Length == 3 && segs[1] == "Applications" && int.TryParse(segs[2], out id) ? Applications.FirstOrDefault(a => a.Id == id) : null;
            if (app != null && (string)names[0] == "Status")
            {
                app.Status = (int)values[0];
                return "{}";
            }
            return Error("no property " + names[0] + " at " + path);
        }

        /// <summary>An upload's failure, as the terminal reports it: an HTML status element.</summary>
        private static string UploadStatus(int code)
        {
            return "<div id=\"Status\">" + code + "</div>";
        }

        /// <summary>
        /// The announced application file, posted as a multipart form: its bytes become (or,
        /// with OverwriteExisting=1, replace) the application of that name. An existing one
        /// without overwrite answers -2147219702, the other failures -2147467259.
        /// </summary>
        private string Receive(HttpListenerRequest request, byte[] body)
        {
            if (m_AnnouncedFile == null)
                return UploadStatus(-2147467259);
            string contentType = request.ContentType ?? string.Empty;
            int b = contentType.IndexOf("boundary=", StringComparison.Ordinal);
            if (b < 0)
                return UploadStatus(-2147467259);
            byte[] boundary = Encoding.ASCII.GetBytes("\r\n--" + contentType.Substring(b + 9).Trim('"'));
            byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            int start = IndexOf(body, headerEnd, 0) + headerEnd.Length;
            int end = IndexOf(body, boundary, start);
            if (start < headerEnd.Length || end < 0)
                return UploadStatus(-2147467259);
            string name = Path.GetFileNameWithoutExtension(m_AnnouncedFile);
            TerminalApplication app = Applications.FirstOrDefault(a => a.Name == name);
            if (app != null && request.QueryString["OverwriteExisting"] != "1")
                return UploadStatus(-2147219702);
            if (app == null)
            {
                app = new TerminalApplication { Id = m_NextId++, Name = name };
                Applications.Add(app);
            }
            app.File = body.Skip(start).Take(end - start).ToArray();
            m_AnnouncedFile = null;
            return "{}";
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = Math.Max(from, 0); i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                    j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }

        public void Dispose()
        {
            m_Listener.Close();
        }
    }
}
