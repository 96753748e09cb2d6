using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using PuzzleService;

namespace Puzzle.Tests
{
    /// <summary>
    /// The puzzle service stand-in, in-process on a free port of this machine, with the game's
    /// PUZZLE_SERVICE_URL pointed at it.
    /// </summary>
    public sealed class Service : IDisposable
    {
        private readonly PuzzleServiceHost _host;

        public Service()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            _host = new PuzzleServiceHost(Url, Path.Combine(AppContext.BaseDirectory, "data"));
            _host.Start();
            Environment.SetEnvironmentVariable("PUZZLE_SERVICE_URL", Url);
        }

        public string Url { get; private set; }

        public void Dispose()
        {
            _host.Dispose();
        }
    }
}
