using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PuzzleService;

namespace Puzzle.Tests
{
    /// <summary>
    /// The puzzle service stand-in, in-process on a free port of this machine, with the game's
    /// PUZZLE_SERVICE_URL pointed at it; a test may change the configurations it serves, on a copy
    /// of its data folder in the test's fresh one.
    /// </summary>
    public sealed class Service : IDisposable
    {
        private readonly PuzzleServiceHost _host;

        public Service(Func<string, string> changeConfigurations = null)
        {
            var data = Path.Combine(AppContext.BaseDirectory, "data");
            if (changeConfigurations != null)
            {
                var copy = Path.Combine(UnityEngine.Application.persistentDataPath, "service");
                foreach (var file in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
                {
                    var target = Path.Combine(copy, Path.GetRelativePath(data, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target);
                }
                data = copy;
                var configurations = Path.Combine(data, "configurations.json");
                File.WriteAllText(configurations, changeConfigurations(File.ReadAllText(configurations)));
            }
            Url = FreeUrl();
            _host = new PuzzleServiceHost(Url, data);
            _host.Start();
            Environment.SetEnvironmentVariable("PUZZLE_SERVICE_URL", Url);
        }

        public string Url { get; private set; }

        /// <summary>
        /// Keeps the service busy on a log-on whose body comes only at the returned release, as a
        /// slow service: the requests after it wait until then.
        /// </summary>
        public Action Hold()
        {
            var client = new TcpClient("127.0.0.1", new Uri(Url).Port);
            var stream = client.GetStream();
            const string body = "userAsJson=%7B%7D";
            stream.Write(Encoding.ASCII.GetBytes("POST /users/logon HTTP/1.1\r\nHost: 127.0.0.1\r\nContent-Type: application/x-www-form-urlencoded\r\nContent-Length: " + body.Length + "\r\n\r\n"));
            Thread.Sleep(200);
            return () =>
            {
                stream.Write(Encoding.ASCII.GetBytes(body));
                new StreamReader(stream).ReadLine();
                client.Dispose();
            };
        }

        public void Dispose()
        {
            _host.Dispose();
        }

        /// <summary>
        /// A server on a free port of this machine, with the game pointed at it, that answers every
        /// request with a web page, as a network's sign-in page does.
        /// </summary>
        public static HttpListener WebPageServer()
        {
            var url = FreeUrl();
            var server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            Environment.SetEnvironmentVariable("PUZZLE_SERVICE_URL", url);
            new Thread(() =>
            {
                while (server.IsListening)
                {
                    try
                    {
                        var context = server.GetContext();
                        context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("<html>Sign in</html>"));
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
            return server;
        }

        /// <summary>A URL on a free port of this machine.</summary>
        private static string FreeUrl()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port + "/";
        }
    }
}
