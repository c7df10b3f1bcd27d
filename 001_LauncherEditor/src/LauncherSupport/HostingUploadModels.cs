/*
 * Holds hosting upload settings as plain mutable properties, plus a list of names; neither type
 * checks or transforms what is assigned, so callers read back exactly what they set.
 */
using System.Collections.Generic;
using LauncherEditor;

namespace LauncherSupport;

public sealed class HostingSettings
{
    /// <summary>
    /// Starts as a new config object rather than null, so FtpConfig can be read before any
    /// assignment; the setter does not check its value.
    /// </summary>
    private LauncherEditor.HostingFtpConfig ftpConfig = new LauncherEditor.HostingFtpConfig();
    /// <summary>
    /// The text fields start empty rather than null, and enabled starts false.
    /// </summary>
    private string host = string.Empty;
    private string userName = string.Empty;
    private string password = string.Empty;
    private string remotePath = string.Empty;
    private string localPath = string.Empty;
    private bool enabled;

    public HostingFtpConfig FtpConfig
    {
        get
        {
            return ftpConfig;
        }
        set
        {
            ftpConfig = value;
        }
    }

    public string Host
    {
        get
        {
            return host;
        }
        set
        {
            host = value;
        }
    }

    public string UserName
    {
        get
        {
            return userName;
        }
        set
        {
            userName = value;
        }
    }

    public string Password
    {
        get
        {
            return password;
        }
        set
        {
            password = value;
        }
    }

    public string RemotePath
    {
        get
        {
            return remotePath;
        }
        set
        {
            remotePath = value;
        }
    }

    public string LocalPath
    {
        get
        {
            return localPath;
        }
        set
        {
            localPath = value;
        }
    }

    public bool Enabled
    {
        get
        {
            return enabled;
        }
        set
        {
            enabled = value;
        }
    }
}

public sealed class NameList
{
    /// <summary>
    /// The list reference never changes, but Names returns it directly, so callers add or remove
    /// entries in place rather than replacing the list.
    /// </summary>
    private readonly List<string> names = new List<string>();

    public List<string> Names
    {
        get
        {
            return names;
        }
    }
}
