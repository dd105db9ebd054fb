// Stand-in for Norvitia's web servers (feed, asset CDN, save service): one HttpListener on 127.0.0.1 serving www/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace NorvitiaServer
{
    public sealed class Server : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string root;
        private readonly Dictionary<string, string> saves = new Dictionary<string, string>();
        private readonly List<string> requests = new List<string>();

        // port 0: a free loopback port.
        public Server(int port = 0, string wwwRoot = null)
        {
            root = Path.GetFullPath(wwwRoot ?? Path.Combine(AppContext.BaseDirectory, "www"));
            Port = port > 0 ? port : FreePort();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(Serve);
        }

        public int Port { get; }

        public string Url
        {
            get { return "http://127.0.0.1:" + Port; }
        }

        // The WWW_HOST_MAP that sends the game's server addresses here.
        public string HostMap
        {
            get { return "https://cdn.example=" + Url + ";https://www.savegames.example=" + Url; }
        }

        // "GET /path" or "POST /path" of every request so far.
        public List<string> Requests
        {
            get { lock (requests) { return new List<string>(requests); } }
        }

        public void Dispose()
        {
            listener.Close();
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            lock (requests)
            {
                requests.Add(request.HttpMethod + " " + path);
            }
            if (request.HttpMethod == "POST")
            {
                Dictionary<string, string> form = ReadForm(request);
                string code = form.GetValueOrDefault("Code") ?? string.Empty;
                lock (saves)
                {
                    switch (path)
                    {
                        case "/uploadsave.php":
                            saves[code] = form.GetValueOrDefault("Save") ?? string.Empty;
                            Send(context, 200, "success");
                            return;
                        case "/downloadsave.php":
                            string save;
                            Send(context, 200, saves.TryGetValue(code, out save) ? save : "error");
                            return;
                        case "/logmail.php":
                            Send(context, 200, "ok");
                            return;
                    }
                }
                Send(context, 404, "not found");
                return;
            }
            string file = Path.GetFullPath(Path.Combine(root, path.TrimStart('/')));
            if (!file.StartsWith(root + Path.DirectorySeparatorChar) || !File.Exists(file))
            {
                Send(context, 404, "not found");
                return;
            }
            byte[] body = File.ReadAllBytes(file);
            context.Response.StatusCode = 200;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                string key = equals < 0 ? pair : pair.Substring(0, equals);
                string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
                form[WebUtility.UrlDecode(key)] = WebUtility.UrlDecode(value);
            }
            return form;
        }

        private static void Send(HttpListenerContext context, int status, string text)
        {
            byte[] body = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }
    }

    public static class Program
    {
        // dotnet run --project stubs/NorvitiaServer [port]   (default 8090; Ctrl+C ends it)
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            using (Server server = new Server(port))
            {
                Console.WriteLine("Norvitia server stand-in on " + server.Url + " serving www/");
                Console.WriteLine("WWW_HOST_MAP=\"" + server.HostMap + "\"");
                using (ManualResetEventSlim stop = new ManualResetEventSlim())
                {
                    Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                    stop.Wait();
                }
            }
        }
    }
}
