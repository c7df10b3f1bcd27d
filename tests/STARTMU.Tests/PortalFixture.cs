using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace STARTMU.Tests
{
    /// <summary>
    /// Starts a stand-in of stubs/ on a free 127.0.0.1 port over a data file the test writes; the
    /// portal (stubs/portal/portal.py) is also pointed at through PORTAL_BASE_URL.
    /// </summary>
    internal sealed class PortalFixture : IDisposable
    {
        private readonly Process process;
        public readonly string DataPath;
        /// <summary>The data file's folder; its "files" folder is what the portal serves by GET.</summary>
        public readonly string Folder;

        public readonly int Port;

        public PortalFixture(string dataJson) : this("portal/portal.py", dataJson)
        {
            Environment.SetEnvironmentVariable("PORTAL_BASE_URL", "http://127.0.0.1:" + Port);
        }

        /// <summary>
        /// Any stand-in of stubs/ that takes --port and --data and prints one line once it listens.
        /// </summary>
        public PortalFixture(string script, string dataJson)
        {
            Folder = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Folder, "files"));
            DataPath = Path.Combine(Folder, "data.json");
            File.WriteAllText(DataPath, dataJson);
            Port = FreePort();

            process = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(RepoRoot(), "stubs", script) + "\" --port " + Port + " --data \"" + DataPath + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            process.StandardOutput.ReadLine();
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static string RepoRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "LauncherSuite.sln"))) dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }

        /// <summary>
        /// One account, demo@example.com with password demo123, and optionally a server registered
        /// to it under the given hardware code.
        /// </summary>
        public static string Account(string registeredHwid = null)
        {
            string servers = registeredHwid == null ? "" :
                "{\"email\":\"demo@example.com\",\"servername\":\"S1\",\"ip\":\"127.0.0.1\",\"hwid_server\":\"" + registeredHwid + "\"}";
            return "{\"accounts\":[{\"email\":\"demo@example.com\",\"password_sha256\":\"d3ad9315b7be5dd53b31a273b3b3aba5defe700808305aa16a3062b76658a791\",\"state\":\"active\",\"phanquyen\":50,\"hwid\":\"\",\"token\":\"\"}],\"servers\":[" + servers + "]}";
        }

        public void Dispose()
        {
            try { process.Kill(); } catch { }
            Environment.SetEnvironmentVariable("PORTAL_BASE_URL", "http://127.0.0.1:1");
            Directory.Delete(Folder, true);
        }
    }
}
