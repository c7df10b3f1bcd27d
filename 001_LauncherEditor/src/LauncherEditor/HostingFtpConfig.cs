namespace LauncherEditor;

/// <summary>
/// The FTP account of a hosting: where launcher and update files are uploaded to, and the folder
/// of the web root that public URLs map onto.
/// </summary>
public sealed class HostingFtpConfig
{
    public string FtpHost { get; set; } = string.Empty;

    public int FtpPort { get; set; } = 21;

    public string FtpUser { get; set; } = string.Empty;

    public string FtpPassword { get; set; } = string.Empty;

    public string WebRootPath { get; set; } = "/";

    public bool UsePassive { get; set; } = true;

    public bool UseSsl { get; set; }

    public int TimeoutMilliseconds { get; set; } = 30000;

    /// <summary>
    /// A host and a user are enough to try a connection.
    /// </summary>
    public bool HasConnectionInfo()
    {
        return !string.IsNullOrWhiteSpace(FtpHost) && !string.IsNullOrWhiteSpace(FtpUser);
    }

    public HostingFtpConfig Clone()
    {
        return (HostingFtpConfig)MemberwiseClone();
    }
}
