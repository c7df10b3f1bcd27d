using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;

namespace STARTMU.Tests
{
    /// <summary>
    /// Runs the stand-in game client (stubs/game-client/game_client.py) against the connect page:
    /// Send writes one command to it, Reply waits for the next line the page sent back.
    /// </summary>
    internal sealed class GameClient : IDisposable
    {
        private readonly Process process;
        private readonly BlockingCollection<string> replies = new BlockingCollection<string>();

        public GameClient(int port)
        {
            process = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(PortalFixture.RepoRoot(), "stubs", "game-client", "game_client.py") + "\" --port " + port)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
            process.OutputDataReceived += (s, e) => { if (e.Data != null) replies.Add(e.Data); };
            process.BeginOutputReadLine();
        }

        public GameClient Send(string command)
        {
            process.StandardInput.WriteLine(command);
            process.StandardInput.Flush();
            return this;
        }

        public string Reply()
        {
            string line;
            return replies.TryTake(out line, TimeSpan.FromSeconds(10)) ? line : "(no reply)";
        }

        public void Dispose()
        {
            try { process.Kill(); } catch { }
        }
    }
}
