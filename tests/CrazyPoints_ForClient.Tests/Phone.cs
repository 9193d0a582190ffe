/*
 * Runs the stub server as a `dotnet` child process on a loopback port and waits until it answers
 * HTTP. Each phone run then starts the stub phone app with scripted stdin lines and returns its
 * captured stdout. The single server process serves every run and is killed on `Dispose`, while
 * each phone gets its own `HOME` folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace CrazyPoints_ForClient.Tests
{
    /// <summary>
    /// Starts the server stand-in on a free port of 127.0.0.1 for the test run, and runs the app on
    /// the phone stand-in against it, each phone with its own home folder (and so its own DB).
    /// </summary>
    public sealed class Phone : IDisposable
    {
        /// <summary>
        /// Five levels up from the test binary folder.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
        /// <summary>
        /// The build output subfolder below the test project, reused below to find the stub DLLs at
        /// the same subpath inside each stub project.
        /// </summary>
        static readonly string Output = Path.GetRelativePath(Path.Combine(Root, "tests/CrazyPoints_ForClient.Tests"), AppContext.BaseDirectory);

        readonly Process server;

        public string ServerUrl { get; }

        public Phone()
        {
            ServerUrl = FreeUrl();
            server = Start("stubs/Server", "Server.dll", "--urls " + ServerUrl.TrimEnd('/'), ServerUrl);
            using var client = new HttpClient();
            // Polls every 200 ms, and any HTTP response, even an error status, counts as ready.
            // Only a failed request throws, and once 30 seconds pass the filter no longer matches,
            // so the exception escapes the constructor.
            for (var waited = Stopwatch.StartNew(); ; Thread.Sleep(200))
            {
                try
                {
                    client.PostAsync(ServerUrl + "Business/GetAllCities", new StringContent("")).Wait();
                    return;
                }
                catch (AggregateException) when (waited.Elapsed < TimeSpan.FromSeconds(30))
                {
                }
            }
        }

        static string FreeUrl()
        {
            // Port 0 lets the OS choose an unused port, which is read back and released for the
            // caller to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
            listener.Stop();
            return url;
        }

        public static string NewHome() => Directory.CreateTempSubdirectory("phone").FullName;

        /// <summary>
        /// The app's database path, under the `Documents` folder of the given home.
        /// </summary>
        public static string Database(string home) => Path.Combine(home, "Documents", "CrazyPoints.db3");

        /// <summary>Starts the app in the given home, types the lines and returns all it printed.</summary>
        public string Run(string home, params string[] lines) => Run(ServerUrl, home, lines);

        /// <summary>As Run, with no server at the app's URL.</summary>
        public string RunOffline(string home, params string[] lines) => Run(FreeUrl(), home, lines);

        string Run(string serverUrl, string home, string[] lines)
        {
            using var phone = Start("stubs/Phone", "Phone.dll", "", serverUrl, home);
            phone.StandardInput.Write(string.Join("\n", lines) + "\n");
            // Closing stdin gives the app end-of-input after the last typed line.
            phone.StandardInput.Close();
            var output = phone.StandardOutput.ReadToEndAsync();
            // Each wait has up to 60 seconds, and a timed-out phone is killed before the assertion
            // fails.
            bool finished = output.Wait(60_000) && phone.WaitForExit(60_000);
            if (!finished)
                phone.Kill();
            Assert.True(finished, "the phone did not finish");
            return output.Result;
        }

        /// <summary>What the last screen shows.</summary>
        public static string Screen(string output) => output.Substring(output.LastIndexOf("== ", StringComparison.Ordinal));

        Process Start(string project, string dll, string arguments, string serverUrl, string home = null)
        {
            // Only phone runs, which pass a home, redirect their streams and run inside that home.
            var start = new ProcessStartInfo("dotnet", $"{Path.Combine(Root, project, Output, dll)} {arguments}")
            {
                RedirectStandardInput = home != null,
                RedirectStandardOutput = home != null,
                WorkingDirectory = home ?? Path.GetTempPath(),
            };
            start.Environment["SERVER_URL"] = serverUrl;
            start.Environment["Logging__LogLevel__Default"] = "Warning";
            if (home != null)
                start.Environment["HOME"] = home;
            return Process.Start(start);
        }

        public void Dispose()
        {
            server.Kill();
            server.Dispose();
        }
    }
}
