using System.Net;
using System.Diagnostics;
using Launcher;
using LauncherSupport;
using Xunit;
using Runtime = LauncherRuntime472;

namespace LauncherEditor.Tests;

/// <summary>
/// The builder lists a game folder and uploads it through FTP (Debian's pyftpdlib on 127.0.0.1,
/// anonymous with write access); the FTP root is served by a static HTTP listener, where the
/// launcher's update engine reads it back.
/// </summary>
public sealed class UpdateListBuilderTests : IDisposable
{
    /// <summary>
    /// Each test instance gets its own temporary folder, so the FTP root and the launcher folder
    /// are never shared between tests; Dispose removes it recursively.
    /// </summary>
    private readonly string root = Path.Combine(Path.GetTempPath(), "builder-" + Guid.NewGuid().ToString("N"));
    private readonly Process ftp;
    private readonly HttpListener http = new();
    private readonly int ftpPort = LocalServers.FreePort();
    private readonly string httpBase;

    public UpdateListBuilderTests()
    {
        Directory.CreateDirectory(Path.Combine(root, "ftp"));
        ftp = LocalServers.StartFtp(Path.Combine(root, "ftp"), ftpPort);

        httpBase = "http://127.0.0.1:" + LocalServers.FreePort();
        http.Prefixes.Add(httpBase + "/");
        http.Start();
        new Thread(() =>
        {
            while (http.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose closes the listener, and returning there ends the
                // background thread.
                try { context = http.GetContext(); } catch { return; }
                // Request paths map straight onto the FTP root, so whatever the builder uploads
                // under /update is exactly what the engine reads back.
                string path = Path.Combine(root, "ftp", Uri.UnescapeDataString(context.Request.Url!.AbsolutePath.TrimStart('/')));
                byte[]? data = File.Exists(path) ? File.ReadAllBytes(path) : null;
                context.Response.StatusCode = data == null ? 404 : 200;
                if (data != null) context.Response.OutputStream.Write(data);
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
    }

    public void Dispose()
    {
        // Both servers are stopped before the folder they serve from is deleted.
        http.Close();
        ftp.Kill();
        ftp.Dispose();
        Directory.Delete(root, true);
    }

    [Fact]
    public void BuiltAndUploadedList_BringsALauncherFolderUpToDate_AndItsSignatureGuardsIt()
    {
        string game = Path.Combine(root, "game");
        Directory.CreateDirectory(Path.Combine(game, "Data", "Local"));
        File.WriteAllText(Path.Combine(game, "main.exe"), "main v2");
        File.WriteAllBytes(Path.Combine(game, "Data", "Local", "item.bmd"), Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray());

        string listUrl = httpBase + "/update/list.dat";
        var config = new UpdateConfigData
        {
            Md5FileListUrl = listUrl,
            UpdateManifestEncryptionKey = "key-1",
            UpdateManifestEncryptionIv = "iv-1",
            UpdateServers = new()
            {
                new UpdateServerConfig
                {
                    Md5FileListUrl = listUrl,
                    UpdateFilesPath = httpBase + "/update/files",
                    UseHostingFtp = true,
                    HostingFtp = new HostingFtpConfig { FtpHost = "127.0.0.1", FtpPort = ftpPort, FtpUser = "anonymous", FtpPassword = "builder@example.com", WebRootPath = "/" }
                }
            }
        };

        int listed = UpdateListBuilder.BuildAndUpload(config, new UpdateBuildTaskConfig { LocalFolderPath = game, ServerIndexes = new() { 0 } });
        // Only files are counted: main.exe and Data/Local/item.bmd, not the folders between them.
        Assert.Equal(2, listed);
        // The signature is taken after the upload; the second half of the test shows that a list
        // rebuilt after signing no longer matches it.
        UpdateConfigData signed = ManifestSigner.WithManifestSignature(config);
        // 64 upper-case hex digits, that is a 32-byte digest.
        Assert.Matches("^[0-9A-F]{64}$", signed.ManifestSignature);

        string launcher = Path.Combine(root, "launcher");
        Directory.CreateDirectory(launcher);
        File.WriteAllText(Path.Combine(launcher, "main.exe"), "main v1");
        var runtime = new Runtime.UpdateConfigData
        {
            Md5FileListUrl = listUrl,
            UpdateFilesPath = httpBase + "/update/files",
            UpdateManifestEncryptionKey = "key-1",
            UpdateManifestEncryptionIv = "iv-1",
            ManifestSignature = signed.ManifestSignature
        };
        // Two downloads: main.exe differs ("main v1" against "main v2") and item.bmd is missing
        // from the launcher folder.
        Assert.Equal(2, new Runtime.GameUpdateEngine(launcher, null).Update(runtime));
        Assert.Equal("main v2", File.ReadAllText(Path.Combine(launcher, "main.exe")));
        Assert.Equal(File.ReadAllBytes(Path.Combine(game, "Data", "Local", "item.bmd")), File.ReadAllBytes(Path.Combine(launcher, "Data", "Local", "item.bmd")));

        // Rebuilt from a changed folder without signing again: the launcher refuses the list.
        File.WriteAllText(Path.Combine(game, "main.exe"), "main v3");
        // The list now carries the hash of "main v3", but runtime still holds the signature made
        // for the previous list.
        UpdateListBuilder.BuildAndUpload(config, new UpdateBuildTaskConfig { LocalFolderPath = game, ServerIndexes = new() { 0 } });
        Assert.Throws<InvalidDataException>(() => new Runtime.GameUpdateEngine(launcher, null).Update(runtime));
    }
}
