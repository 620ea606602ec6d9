using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace WellaZo.Tests
{
    /// <summary>
    /// The web service stand-in, started on a free loopback port for a class of tests.
    /// </summary>
    public sealed class ApiServerRun : IDisposable
    {
        readonly Process server;
        /// <summary>
        /// Filled from the output-reading thread while tests read it. Lines are never removed, so
        /// MailedCode sees everything printed since start.
        /// </summary>
        readonly ConcurrentQueue<string> console = new ConcurrentQueue<string>();

        public string Url { get; }

        public ApiServerRun()
        {
            Url = $"http://127.0.0.1:{FreePort()}/";
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            // Runs the already built ApiServer.dll for the tests' configuration. If it is missing,
            // the wait below fails after 30 s.
            start.ArgumentList.Add(Path.Combine(PhoneRun.Root, "stubs", "ApiServer", "bin", PhoneRun.Configuration, "net10.0", "ApiServer.dll"));
            start.ArgumentList.Add("--urls");
            start.ArgumentList.Add(Url);
            server = Process.Start(start);
            // The handler is attached before BeginOutputReadLine so no line is lost. Null Data
            // marks the end of the stream.
            server.OutputDataReceived += (_, e) => { if (e.Data != null) console.Enqueue(e.Data); };
            server.BeginOutputReadLine();
            // ASP.NET Core logs "Now listening on" once the server is bound.
            Assert.True(SpinWait.SpinUntil(() => console.Any(l => l.Contains("Now listening on")), 30000), "the server did not start");
        }

        /// <summary>
        /// The reset code last "mailed" to the address on the server's console.
        /// </summary>
        public string MailedCode(string email)
        {
            string code = null;
            SpinWait.SpinUntil(() => (code = console.Select(l => Regex.Match(l, "^MAIL to " + Regex.Escape(email) + ": reset code (\\d+)$"))
                .LastOrDefault(m => m.Success)?.Groups[1].Value) != null, 5000);
            return code;
        }

        /// <summary>
        /// A loopback port that nothing listens on.
        /// </summary>
        public static int FreePort()
        {
            // Port 0 lets the OS choose. Stop frees the port again for the server.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
        }
    }
}
