/*
 * Starts Distributor.exe under mono on a free loopback port with its own data folder. It then
 * points ELM_DISTRIBUTOR_URL of this process at it. Release calls the completion URL with the
 * access key and password added. Dispose clears the variable and kills the process if it still
 * runs. Tests wrap their sending steps in a using block over it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace ELMStart.Tests
{
    /// <summary>
    /// The distributor stand-in (stubs/Distributor) on a free loopback port, with
    /// ELM_DISTRIBUTOR_URL pointing the transmitter at it; disposing stops it.
    /// </summary>
    internal sealed class DistributorStandIn : IDisposable
    {
        private readonly Process process;

        public DistributorStandIn()
        {
            // Port 0 lets the system choose a free port. The listener is stopped at once so
            // Distributor.exe can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string folder = Path.Combine(Path.GetTempPath(), "distributor-" + port);
            process = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Distributor.exe")}\" {port} \"{folder}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Reading one line blocks until the process writes its first line of output, so the
            // constructor returns only after that.
            process.StandardOutput.ReadLine();
            Url = $"http://127.0.0.1:{port}/";
            Environment.SetEnvironmentVariable("ELM_DISTRIBUTOR_URL", Url);
        }

        public string Url { get; }

        /// <summary>What the browser does with the page that Login_WebCompletionAufrufen opens.</summary>
        public static void Release(Model.Messages.Institutions.CompletionInfo completion)
        {
            // The values are appended with &, so completion.URL must already carry a query string.
            new WebClient().DownloadString($"{completion.URL}&AccessKey={completion.AccessKey}&Password={completion.Password}");
        }

        public void Dispose()
        {
            // Clearing the variable first keeps later code in this process from reaching a killed
            // process.
            Environment.SetEnvironmentVariable("ELM_DISTRIBUTOR_URL", null);
            if (!process.HasExited)
            {
                process.Kill();
                process.WaitForExit();
            }
        }
    }
}
