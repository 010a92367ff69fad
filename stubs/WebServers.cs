// Stand-ins for the two outside web servers the game reads, each a small HttpListener on a free
// loopback port of this machine:
// - TimeServer for the public time server of MissionManager.GetNistTime: answers with
//   time="N", N the machine clock's microseconds since 1970-01-01 UTC at that request.
// - AdServer for the cross-promotion ad server of AdvertisementManager (plain: ad services are
//   not rebuilt): "/" with any query serves the folder's ad.json, any other path the file of that
//   name under the folder (stubs/adserver: upload/reklamlar/ holds blank placeholder PNGs).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    public abstract class LoopbackServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly string Url;

        protected LoopbackServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>The body for a path, or null for 404.</summary>
        protected abstract byte[] Answer(string path);

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                byte[] body = Answer(context.Request.Url.AbsolutePath);
                context.Response.StatusCode = body == null ? 404 : 200;
                if (body != null) context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Close();
    }

    public class TimeServer : LoopbackServer
    {
        protected override byte[] Answer(string path)
        {
            long micros = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).Ticks / 10;
            return Encoding.ASCII.GetBytes("<timestamp time=\"" + micros + "\" delay=\"0\"/>");
        }
    }

    public class AdServer : LoopbackServer
    {
        readonly string folder;

        public AdServer() : this(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "adserver")) { }

        public AdServer(string folder)
        {
            this.folder = folder;
        }

        protected override byte[] Answer(string path)
        {
            string file = Path.Combine(folder, path == "/" ? "ad.json" : Uri.UnescapeDataString(path.TrimStart('/')));
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }
    }
}
