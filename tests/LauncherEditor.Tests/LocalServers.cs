/*
 * Runs pyftpdlib through /usr/bin/python3 on the loopback interface for the FTP tests. FreePort
 * binds port 0, reads the port the OS assigned and releases it, so another process could take that
 * port before the server binds it. StartFtp polls up to 100 times at 50 ms intervals, about 5
 * seconds, and returns the process even if it never starts listening.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace LauncherEditor.Tests;

/// <summary>Debian's pyftpdlib on 127.0.0.1 over a folder, on a free port, for the FTP jobs.</summary>
internal static class LocalServers
{
    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Anonymous with write access, or only the given user when one is named.</summary>
    public static Process StartFtp(string root, int port, string? user = null, string? password = null)
    {
        // With a user named, -u and -P set the login. Without one, the server allows anonymous
        // access, and -w grants write permission.
        string login = user == null ? string.Empty : $" -u {user} -P {password}";
        var ftp = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-m pyftpdlib -i 127.0.0.1 -p {port} -w -d \"{root}\"{login}")
        {
            UseShellExecute = false,
            RedirectStandardError = true,
            RedirectStandardOutput = true
        })!;
        ftp.ErrorDataReceived += (_, _) => { };
        // Both redirected pipes are drained asynchronously so that a full pipe cannot stall the
        // server.
        ftp.BeginErrorReadLine();
        ftp.BeginOutputReadLine();
        for (int i = 0; i < 100 && !Listening(port); i++) Thread.Sleep(50);
        return ftp;
    }

    private static bool Listening(int port)
    {
        try
        {
            using var client = new TcpClient("127.0.0.1", port);
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }
}
