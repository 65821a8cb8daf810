using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace KNmCosagBD.Tests
{
    /// <summary>
    /// The stand-in application server of stubs/AppServer, run under Mono as a process of its own on
    /// a free loopback port, so that a test can stop it as a real server would go away.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        public readonly string Port;
        Process process;

        public StandInServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            Start();
        }

        public void Start()
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppServer.exe");
            var startInfo = new ProcessStartInfo("mono", "\"" + exe + "\" " + Port) { UseShellExecute = false, RedirectStandardOutput = true };
            var listening = new ManualResetEventSlim();
            process = new Process { StartInfo = startInfo };
            process.OutputDataReceived += (sender, e) => { if (e.Data != null && e.Data.StartsWith("Listening")) listening.Set(); };
            process.Start();
            process.BeginOutputReadLine();
            if (!listening.Wait(TimeSpan.FromSeconds(30)))
                throw new TimeoutException("The stand-in server did not start on port " + Port);
        }

        public void Stop()
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
        }

        /// <summary>Suspends (STOP) or resumes (CONT) the process; suspended, it keeps its connections open and calls wait for their timeout.</summary>
        public void Signal(string signal)
        {
            Process.Start("kill", "-" + signal + " " + process.Id).WaitForExit();
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>A KNmCosag connected to this server and logged in, as the Delphi client starts one.</summary>
        public KNmCosag LoggedIn()
        {
            var client = new KNmCosag();
            client.Set_Appserver("localhost", Port);
            object dataOut;
            string error;
            if (client.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error) != 0 || error != null)
                throw new InvalidOperationException("Login failed: " + error);
            return client;
        }
    }
}
