/*
 * Decides at startup whether to hand SOLRAVIK.exe off to an external updater.
 * TryStartUpdaterIfNeeded reads the autoupdate entry in Config.ini and builds URLs from its base
 * address or from the DomainHelper server. It then downloads the remote Update.exe and
 * SOLRAVIK.exe once each, only to take their MD5. A missing or different local Update.exe is
 * replaced first, through a temporary file checked by hash and PE header. Only if the local
 * SOLRAVIK.exe differs is Update.exe launched with the URL, hash, folder and current process id;
 * each step is logged, and failures return false instead of throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace SOLRAVIK
{
    internal static class AppUpdateBootstrapper
    {
        /// <summary>
        /// Returns true only after Update.exe has been started. False means either no update is due
        /// or a step failed, and the reason is written to the update log. Exceptions from the steps
        /// below are caught here, including those ComputeMd5 throws inside FileMd5Matches and those
        /// from Process.Start.
        /// </summary>
        public static bool TryStartUpdaterIfNeeded()
        {
            string appDir = System.Windows.Forms.Application.StartupPath;
            try
            {
                WriteBootstrapLog(appDir, "check begin appDir=" + appDir + " server=" + DomainHelper.GetSubDomain() + " config=" + Path.Combine(appDir, "Config.ini"));
                // Config.ini is scanned twice: this check for the flag, then
                // LoadAutoUpdateSettings for the base URL. Both treat a missing file or a missing
                // autoupdate line as disabled.
                if (!IsAutoUpdateEnabled(appDir))
                {
                    WriteBootstrapLog(appDir, "skip autoupdate disabled or missing");
                    return false;
                }

                AutoUpdateSettings settings = LoadAutoUpdateSettings(appDir);
                // BaseUpdateUrl may be null or empty here; BuildUpdateUrl then falls back to the
                // server address.
                WriteBootstrapLog(appDir, "settings enabled=" + settings.Enabled + " baseUrl=" + (settings.BaseUpdateUrl ?? string.Empty));
                if (!settings.Enabled)
                {
                    WriteBootstrapLog(appDir, "skip settings disabled");
                    return false;
                }

                string updaterPath = Path.Combine(appDir, "Update.exe");
                // AddCacheBuster adds a fresh v=<ticks> query. The URL is built once and reused
                // for both the hash download and the full download, so both requests carry the
                // same query string.
                string updaterUrl = AddCacheBuster(BuildUpdateUrl(settings, "Update.exe"));
                WriteBootstrapLog(appDir, "check updater file url=" + updaterUrl);
                // The whole remote file is fetched just to hash it. An empty result covers network
                // errors, non-success status codes and content that is not a PE image.
                string updaterHashReady = DownloadRemoteFileMd5(updaterUrl, appDir, "Update.exe", true);
                WriteBootstrapLog(appDir, "remote updater hash=" + updaterHashReady + " local=" + SafeComputeMd5(updaterPath));
                if (string.IsNullOrWhiteSpace(updaterHashReady))
                {
                    WriteBootstrapLog(appDir, "skip updater hash empty fileUrl=" + updaterUrl);
                    return false;
                }

                // A missing local Update.exe also fails this match, so it gets downloaded. The new
                // copy must match updaterHashReady before it replaces the file.
                if (!FileMd5Matches(updaterPath, updaterHashReady))
                {
                    WriteBootstrapLog(appDir, "download updater url=" + updaterUrl + " target=" + updaterPath);
                    if (!TryDownloadFile(updaterUrl, updaterPath, updaterHashReady, appDir, true))
                    {
                        WriteBootstrapLog(appDir, "skip updater download failed url=" + updaterUrl);
                        return false;
                    }
                    WriteBootstrapLog(appDir, "download updater ok local=" + SafeComputeMd5(updaterPath));
                }
                else
                {
                    WriteBootstrapLog(appDir, "updater already current");
                }

                string remoteSolravikUrl = AddCacheBuster(BuildUpdateUrl(settings, "SOLRAVIK.exe"));
                WriteBootstrapLog(appDir, "check solravik file url=" + remoteSolravikUrl);
                string solravikPath = Path.Combine(appDir, "SOLRAVIK.exe");
                string solravikHashReady = DownloadRemoteFileMd5(remoteSolravikUrl, appDir, "SOLRAVIK.exe", true);
                WriteBootstrapLog(appDir, "remote solravik hash=" + solravikHashReady + " local=" + SafeComputeMd5(solravikPath));
                if (string.IsNullOrWhiteSpace(solravikHashReady))
                {
                    WriteBootstrapLog(appDir, "skip solravik hash empty fileUrl=" + remoteSolravikUrl);
                    return false;
                }

                // If the local SOLRAVIK.exe already has the remote hash, the method returns false
                // without starting the updater.
                if (FileMd5Matches(solravikPath, solravikHashReady))
                {
                    WriteBootstrapLog(appDir, "skip solravik already current");
                    return false;
                }

                WriteBootstrapLog(appDir, "start updater url=" + remoteSolravikUrl + " hash=" + solravikHashReady + " app=" + appDir + " updater=" + updaterPath);
                string args = "--url=" + QuoteArgument(remoteSolravikUrl) + " --hash=" + QuoteArgument(solravikHashReady) + " --app=" + QuoteArgument(appDir) + " --file=" + QuoteArgument("SOLRAVIK.exe") + " --restart=" + QuoteArgument("SOLRAVIK.exe") + " --pid=" + Process.GetCurrentProcess().Id;
                // --log=1 is appended only when RuntimeState.PhanQuyen equals 50.
                if (RuntimeState.PhanQuyen == 50)
                {
                    args += " --log=1";
                }

                // The updater is started through the shell with appDir as its working directory,
                // and this call does not wait for it to finish.
                Process.Start(new ProcessStartInfo
                {
                    FileName = updaterPath,
                    Arguments = args,
                    WorkingDirectory = appDir,
                    UseShellExecute = true
                });

                WriteBootstrapLog(appDir, "updater process started args=" + args);
                return true;
            }
            catch (Exception ex)
            {
                WriteBootstrapLog(appDir, "exception " + ex.GetType().Name + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns the lowercase MD5 of the file at url, or an empty string on any failure. The
        /// body is streamed to a temp file in appDir: fileName "Update.exe" gives
        /// "_update_hash_Update.exe.tmp", and a null name falls back to "remote.bin". The finally
        /// block deletes that temp file on every path.
        /// </summary>
        private static string DownloadRemoteFileMd5(string url, string appDir, string fileName, bool requireExecutable)
        {
            string tempPath = Path.Combine(appDir, "_update_hash_" + Path.GetFileName(fileName ?? "remote.bin") + ".tmp");
            try
            {
                WriteBootstrapLog(appDir, "download remote file for md5 url=" + url + " temp=" + tempPath);
                using (var handler = new HttpClientHandler())
                {
                    using (var client = new HttpClient(handler))
                    {
                        // The five-minute timeout covers the whole request. ResponseHeadersRead
                        // lets the body stream to disk instead of being buffered in memory, and
                        // GetResult blocks the calling thread until the download is done.
                        client.Timeout = TimeSpan.FromMinutes(5);
                        using (var response = client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult())
                        {
                            // A non-2xx status throws here and ends in the catch below with an
                            // empty hash.
                            response.EnsureSuccessStatusCode();
                            WriteBootstrapLog(appDir, "remote file md5 response url=" + url + " status=" + (int)response.StatusCode + " length=" + (response.Content.Headers.ContentLength.HasValue ? response.Content.Headers.ContentLength.Value.ToString() : "unknown"));
                            using (var input = response.Content.ReadAsStreamAsync().GetAwaiter().GetResult())
                            using (var output = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None))
                            {
                                input.CopyTo(output);
                            }
                        }
                    }
                }
                // This runs before hashing, so a body that is not a PE image, such as a text page
                // served with a success status, yields no hash and stops the update.
                if (requireExecutable && !IsValidWindowsExecutable(tempPath))
                {
                    WriteBootstrapLog(appDir, "invalid executable content url=" + url + " temp=" + tempPath + " length=" + SafeGetFileLength(tempPath));
                    return string.Empty;
                }

                string hash = SafeComputeMd5(tempPath);
                WriteBootstrapLog(appDir, "remote file md5 url=" + url + " hash=" + hash);
                // ExtractMd5 keeps only a 32-hex token. An "(error ...)" text from SafeComputeMd5
                // therefore becomes empty unless it happens to contain such a token.
                return ExtractMd5(hash);
            }
            catch (Exception ex)
            {
                WriteBootstrapLog(appDir, "remote file md5 failed url=" + url + " error=" + ex.GetType().Name + ": " + ex.Message);
                return string.Empty;
            }
            finally
            {
                TryDelete(tempPath);
            }
        }

        private static void WriteBootstrapLog(string appDir, string message)
        {
            SolravikLog.WriteUpdate(appDir, message);
        }

        /// <summary>
        /// Reports whether the first usable autoupdate line in Config.ini enables updates. Blank
        /// lines and lines starting with ; or # are skipped. A line counts only if it starts with
        /// "autoupdate" in any case and contains a colon. A missing file, no matching line or any
        /// read error gives false.
        /// </summary>
        private static bool IsAutoUpdateEnabled(string appDir)
        {
            try
            {
                string configPath = Path.Combine(appDir, "Config.ini");
                if (!File.Exists(configPath))
                {
                    return false;
                }

                foreach (string rawLine in File.ReadAllLines(configPath))
                {
                    string line = (rawLine ?? string.Empty).Trim();
                    if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                    {
                        continue;
                    }
                    if (!line.StartsWith("autoupdate", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    string[] parts = line.Split(new[] { ':' }, 2);
                    if (parts.Length != 2)
                    {
                        continue;
                    }

                    AutoUpdateSettings settings = ParseAutoUpdateValue(parts[1]);
                    return settings.Enabled;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Uses the same scan as IsAutoUpdateEnabled but returns the full parsed settings. A
        /// missing file, no match or an error gives the defaults: Enabled false and BaseUpdateUrl
        /// null.
        /// </summary>
        private static AutoUpdateSettings LoadAutoUpdateSettings(string appDir)
        {
            AutoUpdateSettings settings = new AutoUpdateSettings();
            try
            {
                string configPath = Path.Combine(appDir, "Config.ini");
                if (!File.Exists(configPath))
                {
                    return settings;
                }

                foreach (string rawLine in File.ReadAllLines(configPath))
                {
                    string line = (rawLine ?? string.Empty).Trim();
                    if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                    {
                        continue;
                    }
                    if (!line.StartsWith("autoupdate", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    string[] parts = line.Split(new[] { ':' }, 2);
                    if (parts.Length != 2)
                    {
                        continue;
                    }
                    return ParseAutoUpdateValue(parts[1]);
                }
            }
            catch
            {
            }

            return settings;
        }

        private static AutoUpdateSettings ParseAutoUpdateValue(string rawValue)
        {
            var settings = new AutoUpdateSettings();
            string value = (rawValue ?? string.Empty).Trim();
            if (value.Length == 0)
            {
                return settings;
            }

            string[] parts = value.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return settings;
            }

            settings.Enabled = parts[0] == "1";
            if (settings.Enabled && parts.Length > 1)
            {
                settings.BaseUpdateUrl = TryGetBaseUpdateUrl(parts[1]);
            }

            return settings;
        }

        private static string TryGetBaseUpdateUrl(string solravikUrl)
        {
            string url = (solravikUrl ?? string.Empty).Trim();
            if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                return string.Empty;
            }

            int markerIndex = url.LastIndexOf('/');
            if (markerIndex <= "https://".Length)
            {
                return string.Empty;
            }
            return url.Substring(0, markerIndex + 1);
        }

        private static string BuildUpdateUrl(AutoUpdateSettings settings, string fileName)
        {
            string relative = (fileName ?? string.Empty).Trim().TrimStart('/', '\\').Replace('\\', '/');
            if (string.IsNullOrWhiteSpace(settings.BaseUpdateUrl))
            {
                return BuildUpdateUrl(relative);
            }
            return settings.BaseUpdateUrl.TrimEnd('/') + "/" + relative;
        }

        /// <summary>
        /// Fallback URL under update/app_update on the host chosen by DomainHelper.GetSubDomain;
        /// for example, CurrentServer "zh" maps to the "cn" prefix. This overload only produces
        /// http URLs.
        /// </summary>
        private static string BuildUpdateUrl(string fileName)
        {
            string server = DomainHelper.GetSubDomain();
            string normalized = (fileName ?? string.Empty).Trim().TrimStart('/', '\\');
            return "http://" + server + ".appserver.example/update/app_update/" + normalized.Replace('\\', '/');
        }

        /// <summary>
        /// Uses &amp; when the URL already has a query: ".../Update.exe" becomes
        /// ".../Update.exe?v=123", and ".../a?x=1" becomes ".../a?x=1&amp;v=123". Empty input stays
        /// empty.
        /// </summary>
        private static string AddCacheBuster(string url)
        {
            string value = (url ?? string.Empty).Trim();
            if (value.Length == 0)
            {
                return value;
            }
            string separator = value.Contains("?") ? "&" : "?";
            return value + separator + "v=" + DateTime.UtcNow.Ticks;
        }

        /// <summary>
        /// Downloads url into "&lt;targetPath&gt;.new" and overwrites targetPath only after the
        /// copy matches expectedMd5 and, when requireExecutable is set, has a PE header. The hash
        /// is checked first. Each failure path deletes the temp file and returns false. A locked
        /// target makes File.Copy throw, which is also reported as false.
        /// </summary>
        private static bool TryDownloadFile(string url, string targetPath, string expectedMd5, string appDir, bool requireExecutable)
        {
            string tempPath = targetPath + ".new";
            try
            {
                using (var handler = new HttpClientHandler())
                {
                    using (var client = new HttpClient(handler))
                    {
                        client.Timeout = TimeSpan.FromMinutes(5);
                        using (var response = client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult())
                        {
                            response.EnsureSuccessStatusCode();
                            WriteBootstrapLog(appDir, "file response url=" + url + " status=" + (int)response.StatusCode + " length=" + (response.Content.Headers.ContentLength.HasValue ? response.Content.Headers.ContentLength.Value.ToString() : "unknown"));
                            using (var input = response.Content.ReadAsStreamAsync().GetAwaiter().GetResult())
                            using (var output = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None))
                            {
                                input.CopyTo(output);
                            }
                        }
                    }
                }

                if (!FileMd5Matches(tempPath, expectedMd5))
                {
                    WriteBootstrapLog(appDir, "file hash mismatch temp=" + tempPath + " expected=" + expectedMd5 + " actual=" + SafeComputeMd5(tempPath));
                    TryDelete(tempPath);
                    return false;
                }

                if (requireExecutable && !IsValidWindowsExecutable(tempPath))
                {
                    WriteBootstrapLog(appDir, "invalid executable content temp=" + tempPath + " url=" + url + " length=" + SafeGetFileLength(tempPath));
                    TryDelete(tempPath);
                    return false;
                }

                // If deleting the temp file afterwards fails, the .new file stays behind but the
                // result is still true.
                File.Copy(tempPath, targetPath, true);
                TryDelete(tempPath);
                return true;
            }
            catch (Exception ex)
            {
                WriteBootstrapLog(appDir, "file download failed url=" + url + " target=" + targetPath + " error=" + ex.GetType().Name + ": " + ex.Message);
                TryDelete(tempPath);
                return false;
            }
        }

        /// <summary>
        /// Returns false when the file is missing or no hash is expected, so a missing file counts
        /// as out of date. expectedMd5 is normalised by ExtractMd5 and compared case-insensitively.
        /// Exceptions from ComputeMd5 are not caught here.
        /// </summary>
        private static bool FileMd5Matches(string path, string expectedMd5)
        {
            if (!File.Exists(path) || string.IsNullOrWhiteSpace(expectedMd5))
            {
                return false;
            }
            return string.Equals(ComputeMd5(path), ExtractMd5(expectedMd5), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Checks the PE layout: at least 64 bytes for the DOS header, "MZ" at offset 0, and a
        /// header offset read from 0x3C. The offset must be positive and leave room for the 4-byte
        /// "PE\0\0" signature found there. Any read error gives false.
        /// </summary>
        private static bool IsValidWindowsExecutable(string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return false;
                }
                using (FileStream fs = File.OpenRead(path))
                using (var reader = new BinaryReader(fs))
                {
                    if (fs.Length < 64)
                    {
                        return false;
                    }
                    if (reader.ReadByte() != 0x4D || reader.ReadByte() != 0x5A)
                    {
                        return false;
                    }
                    fs.Position = 0x3C;
                    int peOffset = reader.ReadInt32();
                    if (peOffset <= 0 || peOffset > fs.Length - 4)
                    {
                        return false;
                    }
                    fs.Position = peOffset;
                    return reader.ReadByte() == 0x50 && reader.ReadByte() == 0x45 && reader.ReadByte() == 0x00 && reader.ReadByte() == 0x00;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the MD5 digest as 32 lowercase hex characters without dashes, the same form
        /// ExtractMd5 produces. Throws if the file cannot be read.
        /// </summary>
        private static string ComputeMd5(string path)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream fs = File.OpenRead(path))
            {
                byte[] hash = md5.ComputeHash(fs);
                return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        /// <summary>
        /// Used for log text only: returns "(missing)" or an "(error ...)" description instead of
        /// throwing.
        /// </summary>
        private static string SafeComputeMd5(string path)
        {
            try
            {
                return File.Exists(path) ? ComputeMd5(path) : "(missing)";
            }
            catch (Exception ex)
            {
                return "(error " + ex.GetType().Name + ": " + ex.Message + ")";
            }
        }

        /// <summary>
        /// A log helper like SafeComputeMd5 that gives the file length as text.
        /// </summary>
        private static string SafeGetFileLength(string path)
        {
            try
            {
                return File.Exists(path) ? new FileInfo(path).Length.ToString() : "(missing)";
            }
            catch (Exception ex)
            {
                return "(error " + ex.GetType().Name + ": " + ex.Message + ")";
            }
        }

        /// <summary>
        /// Returns the first whole-word run of exactly 32 hex digits, lowercased, or empty if none
        /// is found.
        /// </summary>
        private static string ExtractMd5(string value)
        {
            Match match = Regex.Match(value ?? string.Empty, @"\b[a-fA-F0-9]{32}\b");
            return match.Success ? match.Value.ToLowerInvariant() : string.Empty;
        }

        /// <summary>
        /// Wraps the value in double quotes and escapes inner quotes as \", so paths with spaces
        /// stay one argument. Null becomes a pair of empty quotes.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\"", "\\\"") + "\"";
        }

        /// <summary>
        /// Deletion is best effort: errors are ignored so that cleanup cannot replace the caller's
        /// result.
        /// </summary>
        private static void TryDelete(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Holds the parsed autoupdate entry. The defaults are disabled with a null base URL, which
        /// BuildUpdateUrl treats as "use the server address".
        /// </summary>
        private class AutoUpdateSettings
        {
            public bool Enabled { get; set; }
            public string BaseUpdateUrl { get; set; }
        }
    }
}
