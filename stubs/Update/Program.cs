// Stand-in for Update.exe (not in this source): waits for the app to exit, downloads the new file,
// checks its MD5, replaces the file and starts the app again.
//   Update.exe --url=<file url> --hash=<md5> --app=<folder> --file=<name> --restart=<name> --pid=<id> [--log=1]
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;

internal static class Program
{
    private static int Main(string[] args)
    {
        var options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (string arg in args)
        {
            int eq = arg.IndexOf('=');
            if (arg.StartsWith("--") && eq > 2) options[arg.Substring(2, eq - 2)] = arg.Substring(eq + 1).Trim('"');
        }
        string appDir = Value(options, "app");
        string log = Path.Combine(appDir, "Logs", "updater.log");
        try
        {
            int pid;
            if (int.TryParse(Value(options, "pid"), out pid)) WaitForExit(pid);

            string target = Path.Combine(appDir, Value(options, "file"));
            byte[] data;
            using (var client = new HttpClient { Timeout = TimeSpan.FromMinutes(5) })
                data = client.GetByteArrayAsync(Value(options, "url")).GetAwaiter().GetResult();
            string md5 = Md5(data);
            if (!string.Equals(md5, Value(options, "hash"), StringComparison.OrdinalIgnoreCase))
            {
                Log(log, "hash mismatch expected=" + Value(options, "hash") + " actual=" + md5);
                return 2;
            }
            File.WriteAllBytes(target + ".new", data);
            File.Copy(target + ".new", target, true);
            File.Delete(target + ".new");
            Log(log, "replaced " + target + " md5=" + md5);

            string restart = Value(options, "restart");
            if (restart.Length > 0)
            {
                Process started = Process.Start(new ProcessStartInfo(Path.Combine(appDir, restart)) { WorkingDirectory = appDir, UseShellExecute = true });
                Log(log, "restarted " + restart + " pid=" + (started == null ? 0 : started.Id));
            }
            return 0;
        }
        catch (Exception ex)
        {
            Log(log, "failed " + ex.GetType().Name + ": " + ex.Message);
            return 1;
        }
    }

    private static string Value(Dictionary<string, string> options, string key)
    {
        string value;
        return options.TryGetValue(key, out value) ? value : "";
    }

    private static void WaitForExit(int pid)
    {
        try
        {
            using (Process process = Process.GetProcessById(pid))
                process.WaitForExit(60000);
        }
        catch (ArgumentException)
        {
            // Already gone.
        }
    }

    private static string Md5(byte[] data)
    {
        using (MD5 md5 = MD5.Create())
            return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
    }

    private static void Log(string path, string message)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
    }
}
