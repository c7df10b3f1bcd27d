/*
 * A WinForms dialog that registers a server (name, IP, HWID) with a remote service and downloads
 * and unpacks a companion management tool. When the form loads, LoadInfo posts the user's
 * credentials and reads back the server quota, download link, tool folder, season and publisher
 * data into fields. DownloadSoftware and GetInstallFolder then use those fields to pick a folder
 * under the application directory, stream the zip to a temp file and extract it there. Save posts
 * the entered server details and then calls LoadInfo again so the quota label and Save button
 * reflect the new count.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SOLRAVIK.Tools
{
    public class tools_4 : Form
    {
        /// <summary>
        /// Sent as the "keytools" form field with both the info and save requests.
        /// </summary>
        private const string TOOL_KEY = "YOUR_TOOL_KEY";

        private System.Windows.Forms.Label lblLimit;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.TextBox txtIP;
        private System.Windows.Forms.TextBox txtHWID;
        private System.Windows.Forms.Button btnDownload;
        private System.Windows.Forms.Button btnSave;

        /// <summary>
        /// Stays empty until LoadInfo succeeds, and DownloadSoftware refuses to run while it is
        /// blank or whitespace.
        /// </summary>
        private string downloadUrl = "";
        /// <summary>
        /// Last path segment of the fallback install folder; LoadInfo replaces it with the API's
        /// tool_folder, or with this same name when that value is blank.
        /// </summary>
        private string toolFolder = "ServerManagement";
        private int seasonId = 0;
        private string seasonTitle = "";
        private string seasonFolder = "";
        /// <summary>
        /// Sent as "tool_version" by LoadInfo; only the two-argument constructor changes it, after
        /// running the value through NormalizeToolVersion.
        /// </summary>
        private string selectedToolVersion = "1.1";
        /// <summary>
        /// Picks the publisher folder name in GetInstallFolder; LoadInfo maps zero or negative API
        /// values back to 2.
        /// </summary>
        private int publisherType = 2;
        private System.ComponentModel.IContainer components = null;
        public tools_4()
        {
            InitializeComponent();
            BuildUI();
        }

        public tools_4(string lang)
        {
            InitializeComponent();
            BuildUI();
        }

        /// <summary>
        /// The version is normalized before the UI is built, because LoadInfo reads
        /// selectedToolVersion later when the form loads.
        /// </summary>
        public tools_4(string lang, string toolVersion)
        {
            selectedToolVersion = NormalizeToolVersion(toolVersion);
            InitializeComponent();
            BuildUI();
        }

        /// <summary>
        /// Wired up in InitializeComponent, so it runs after BuildUI has created btnSave and
        /// lblLimit, which LoadInfo needs.
        /// </summary>
        private async void tools_4_Load(object sender, EventArgs e)
        {
            await LoadInfo();
        }

        private string GetLang(string key, string fallback)
        {
            return RuntimeState.GetLanguageString(key, fallback);
        }

        /// <summary>
        /// Blank input and the literal "0" both become "1.1"; anything else is returned trimmed, so
        /// " 2.0 " gives "2.0".
        /// </summary>
        private string NormalizeToolVersion(string value)
        {
            string v = (value ?? "").Trim();
            if (string.IsNullOrWhiteSpace(v) || v == "0") return "1.1";
            return v;
        }

        /// <summary>
        /// Runs after InitializeComponent and clears its controls, then replaces its 800x450 size
        /// and its title with the dialog's own layout.
        /// </summary>
        private void BuildUI()
        {
            this.Controls.Clear();
            this.Text = GetLang("STR_SERVER_REGISTER_TITLE", "SERVER REGISTER");
            this.Icon = Properties.Resources.logo;
            this.ClientSize = new Size(575, 390);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Font = new Font("Segoe UI", 9f);
            this.BackColor = Color.White;

            Panel panel = new Panel() { Location = new Point(12, 12), Size = new Size(546, 335), BorderStyle = BorderStyle.FixedSingle, BackColor = Color.White };

            Label title = new Label() { Text = GetLang("STR_SERVER_REGISTER_TITLE", "SERVER REGISTER"), Font = new Font("Segoe UI", 15f, FontStyle.Bold), ForeColor = Color.RoyalBlue, Location = new Point(0, 10), Size = new Size(546, 28), TextAlign = ContentAlignment.MiddleCenter };
            // Shows 0/0 until LoadInfo fills in the used and maximum counts.
            lblLimit = new Label() { Text = string.Format(GetLang("STR_SERVER_CURRENT_LIMIT", "May chu hien tai {0}/{1}"), 0, 0), Font = new Font("Segoe UI", 9f, FontStyle.Bold), ForeColor = Color.Green, Location = new Point(0, 35), Size = new Size(546, 22), TextAlign = ContentAlignment.MiddleCenter };

            Panel guidePanel = new Panel() { Location = new Point(38, 64), Size = new Size(470, 68), BorderStyle = BorderStyle.FixedSingle, BackColor = Color.FromArgb(250, 250, 250) };
            Label guide = new Label() { Text = GetLang("STR_SERVER_REGISTER_GUIDE", "Vui long tai phan mem Quan ly may chu..."), Location = new Point(10, 8), Size = new Size(448, 42), ForeColor = Color.DimGray };
            guidePanel.Controls.Add(guide);

            // The three input rows sit at y = 160, 196 and 232, each rowH (36) below the one
            // before.
            int labelX = 95, inputX = 210, y = 160, rowH = 36;
            Label l1 = new Label() { Text = GetLang("STR_SERVER_NAME_LABEL", "Server Name:"), Location = new Point(labelX, y), Size = new Size(105, 24), TextAlign = ContentAlignment.MiddleLeft };
            txtName = new TextBox() { Location = new Point(inputX, y), Size = new Size(240, 24) };
            Label l2 = new Label() { Text = GetLang("STR_SERVER_IP_LABEL", "Server IP:"), Location = new Point(labelX, y + rowH), Size = new Size(105, 24), TextAlign = ContentAlignment.MiddleLeft };
            txtIP = new TextBox() { Location = new Point(inputX, y + rowH), Size = new Size(240, 24) };
            Label l3 = new Label() { Text = GetLang("STR_SERVER_HWID_LABEL", "HWID:"), Location = new Point(labelX, y + rowH * 2), Size = new Size(105, 24), TextAlign = ContentAlignment.MiddleLeft };
            txtHWID = new TextBox() { Location = new Point(inputX, y + rowH * 2), Size = new Size(240, 24) };

            Panel footerLine = new Panel() { Location = new Point(0, 274), Size = new Size(546, 1), BackColor = Color.Gainsboro };
            btnDownload = CreateButton(GetLang("STR_DOWNLOAD_SOFTWARE", "TAI PHAN MEM"), 144, false);
            btnSave = CreateButton(GetLang("STR_SAVE", "LUU LAI"), 104, true);
            Button btnExit = CreateButton(GetLang("STR_EXIT_SC", "THOAT"), 82, false);
            btnDownload.Location = new Point(11, 290);
            btnSave.Location = new Point(335, 290);
            btnExit.Location = new Point(450, 290);

            // The handlers are async lambdas, so an exception that escapes DownloadSoftware or
            // Save would surface on the UI thread; both methods catch their own exceptions and
            // show them in a message box.
            btnDownload.Click += async (s, e) => await DownloadSoftware();
            btnSave.Click += async (s, e) => await Save();
            btnExit.Click += (s, e) => Close();

            panel.Controls.AddRange(new Control[] { title, lblLimit, guidePanel, l1, txtName, l2, txtIP, l3, txtHWID, footerLine, btnDownload, btnSave, btnExit });
            this.Controls.Add(panel);
        }

        private Button CreateButton(string text, int width, bool primary)
        {
            Button b = new Button()
            {
                Text = text,
                Size = new Size(width, 34),
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand,
                Font = new Font("Segoe UI", 8f, FontStyle.Bold),
                BackColor = primary ? Color.FromArgb(13, 110, 253) : Color.White,
                ForeColor = primary ? Color.White : Color.FromArgb(13, 110, 253)
            };
            b.FlatAppearance.BorderSize = primary ? 0 : 1;
            b.FlatAppearance.BorderColor = Color.FromArgb(13, 110, 253);
            return b;
        }

        /// <summary>
        /// Builds the full URL and resolves the install folder, streams the response into a
        /// uniquely named temp zip while showing progress on the button, then extracts it with
        /// overwrite. The button is disabled and turned green for the whole run, and the finally
        /// block always restores its text, colors and enabled state.
        /// </summary>
        private async Task DownloadSoftware()
        {
            if (string.IsNullOrWhiteSpace(downloadUrl))
            {
                MessageBox.Show(GetLang("STR_NO_DOWNLOAD_LINK", "Khong co link tai phan mem."));
                return;
            }

            string url = BuildDownloadUrl(downloadUrl);
            // The file name only labels the progress text; for a URL ending in "/" it is empty and
            // the default name is used.
            string fileName = Path.GetFileName(new Uri(url).LocalPath);
            if (string.IsNullOrWhiteSpace(fileName)) fileName = "ServerManagement.zip";

            // A fresh GUID per run keeps separate downloads from writing to the same temp file.
            string tempZip = Path.Combine(Path.GetTempPath(), "solravik_server_management_" + Guid.NewGuid().ToString("N") + ".zip");
            string oldText = btnDownload.Text;
            Color oldBack = btnDownload.BackColor;
            Color oldFore = btnDownload.ForeColor;

            btnDownload.Enabled = false;
            btnDownload.BackColor = Color.FromArgb(40, 167, 69);
            btnDownload.ForeColor = Color.White;

            try
            {
                // The folder is resolved before any bytes are fetched, so a path that falls
                // outside the application folder throws into the catch block before the download
                // starts.
                string targetDir = GetInstallFolder();
                Directory.CreateDirectory(targetDir);
                using (HttpClient hc = new HttpClient())
                {
                    // ResponseHeadersRead hands back the response as soon as the headers arrive,
                    // so the body can be read in chunks rather than buffered in full.
                    using (HttpResponseMessage res = await hc.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                    {
                        res.EnsureSuccessStatusCode();
                        // -1 marks an unknown length; the loop then still copies the data but
                        // never updates the percentage.
                        long total = res.Content.Headers.ContentLength ?? -1;
                        long read = 0;
                        byte[] buffer = new byte[81920];
                        using (Stream input = await res.Content.ReadAsStreamAsync())
                        using (FileStream output = new FileStream(tempZip, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            int len;
                            while ((len = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                            {
                                await output.WriteAsync(buffer, 0, len);
                                read += len;
                                if (total > 0)
                                {
                                    // Clamped to 1..99 so that 100% appears only after extraction;
                                    // for example 5,000 of 1,000,000 bytes gives 0, shown as 1,
                                    // and a finished download gives 100, shown as 99.
                                    int percent = Math.Max(1, Math.Min(99, (int)(read * 100 / total)));
                                    btnDownload.Text = fileName + " " + percent.ToString() + "%";
                                    // Lets the button repaint with the new percentage between
                                    // chunks.
                                    Application.DoEvents();
                                }
                            }
                        }
                    }
                }

                btnDownload.Text = GetLang("STR_EXTRACTING", "Dang giai nen...");
                ExtractZipOverwrite(tempZip, targetDir);
                btnDownload.Text = GetLang("STR_COMPLETE", "Hoan thanh") + " 100%";
                MessageBox.Show(GetLang("STR_UPDATE_DONE", "Tai xong. Nhan mo lai tool."));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, GetLang("STR_ERROR", "ERROR"));
            }
            finally
            {
                // Errors from deleting the temp file are swallowed so they cannot hide the outcome
                // already shown or stop the button from being restored.
                try { if (File.Exists(tempZip)) File.Delete(tempZip); } catch { }
                btnDownload.Enabled = true;
                btnDownload.Text = oldText;
                btnDownload.BackColor = oldBack;
                btnDownload.ForeColor = oldFore;
            }
        }

        /// <summary>
        /// Absolute http/https links pass through unchanged; a relative link such as "files/a.zip"
        /// gets a leading slash and is appended to DomainHelper.BaseUrl(), giving BaseUrl +
        /// "/files/a.zip".
        /// </summary>
        private string BuildDownloadUrl(string link)
        {
            link = (link ?? "").Trim();
            if (link.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
                link.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                return link;
            }

            if (!link.StartsWith("/")) link = "/" + link;
            return DomainHelper.BaseUrl() + link;
        }

        /// <summary>
        /// Prefers a publisher/season/tool folder parsed from the download URL, provided it
        /// resolves inside the application folder. Otherwise it builds publisher folder, season
        /// folder and tool folder under the startup path. For example, with publisherType 2, an
        /// empty seasonFolder and a seasonTitle of "Season 19 Part 2", the path is the root plus
        /// the first publisher name, then "19", then the tool folder.
        /// </summary>
        private string GetInstallFolder()
        {
            string root = System.IO.Path.GetFullPath(Application.StartupPath);
            string dynamicFolder;
            if (TryGetInstallFolderFromDownloadUrl(downloadUrl, out dynamicFolder))
            {
                string dynamicPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(root, dynamicFolder));
                if (IsUnderFolder(root, dynamicPath)) return dynamicPath;
            }

            // Type 2 and type 3 each select their own folder name; every other value selects the
            // third.
            string publisherFolder = publisherType == 2 ? "DVTEAM" : (publisherType == 3 ? "MUDEVS" : "IGCN");
            // Surrounding slashes are trimmed so that Path.Combine treats the value as a relative
            // segment and not as a rooted path.
            string toolRoot = string.IsNullOrWhiteSpace(toolFolder) ? "ServerManagement" : toolFolder.Trim().Trim('/', '\\');

            string installPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(root, publisherFolder, GetSeasonFolder(), toolRoot));
            // GetFullPath has already resolved any ".." segments, so this check sees the real
            // target directory.
            if (!IsUnderFolder(root, installPath))
                throw new InvalidOperationException("Install folder is outside the application folder.");
            return installPath;
        }

        /// <summary>
        /// The separator is appended so that a sibling such as "C:\App2" does not count as being
        /// under "C:\App"; the root itself also fails the test because it lacks the trailing
        /// separator. The comparison ignores case.
        /// </summary>
        private static bool IsUnderFolder(string root, string path)
        {
            string rootWithSep = root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return path.StartsWith(rootWithSep, StringComparison.OrdinalIgnoreCase);
        }

        private bool TryGetInstallFolderFromDownloadUrl(string link, out string folder)
        {
            folder = "";
            string fullUrl = BuildDownloadUrl(link);
            Uri uri;
            if (!Uri.TryCreate(fullUrl, UriKind.Absolute, out uri)) return false;

            string[] seg = uri.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            // The bound seg.Length - 5 keeps seg[i + 4] inside the array, so paths with fewer than
            // five segments never match.
            for (int i = 0; i <= seg.Length - 5; i++)
            {
                if (!string.Equals(seg[i], "update", StringComparison.OrdinalIgnoreCase)) continue;
                if (!string.Equals(seg[i + 1], "tswmu_update", StringComparison.OrdinalIgnoreCase)) continue;

                string publisher = Uri.UnescapeDataString(seg[i + 2]).Trim();
                string season = Uri.UnescapeDataString(seg[i + 3]).Trim();
                string tool = Path.GetFileNameWithoutExtension(Uri.UnescapeDataString(seg[i + 4])).Trim();
                if (string.IsNullOrWhiteSpace(publisher) || string.IsNullOrWhiteSpace(season) || string.IsNullOrWhiteSpace(tool)) return false;

                folder = Path.Combine(publisher, season, tool);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the API's season_folder if it is set, then the first run of digits in seasonTitle,
        /// and finally "21".
        /// </summary>
        private string GetSeasonFolder()
        {
            string fromApi = (seasonFolder ?? "").Trim();
            if (!string.IsNullOrWhiteSpace(fromApi)) return fromApi;

            Match match = Regex.Match(seasonTitle ?? "", @"\d+");
            if (match.Success) return match.Value;

            return "21";
        }

        /// <summary>
        /// Every entry is resolved to a full path, and any entry that lands outside the destination
        /// root is skipped. Entries with an empty Name are directories and are only created. Files
        /// get their parent directory created and then overwrite any existing file.
        /// </summary>
        private void ExtractZipOverwrite(string zipPath, string destinationRoot)
        {
            string rootFull = Path.GetFullPath(destinationRoot).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string rootWithSep = rootFull + Path.DirectorySeparatorChar;
            using (ZipArchive archive = ZipFile.OpenRead(zipPath))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string target = Path.GetFullPath(Path.Combine(rootWithSep, entry.FullName.Replace('/', Path.DirectorySeparatorChar)));
                    if (!target.StartsWith(rootWithSep, StringComparison.OrdinalIgnoreCase)) continue;

                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }

                    string dir = Path.GetDirectoryName(target);
                    if (!string.IsNullOrWhiteSpace(dir)) Directory.CreateDirectory(dir);
                    entry.ExtractToFile(target, true);
                }
            }
        }

        /// <summary>
        /// Save stays disabled until a successful response shows that the quota has room left, so
        /// it remains disabled after an API error or an exception.
        /// </summary>
        private async Task LoadInfo()
        {
            btnSave.Enabled = false;
            try
            {
                using (HttpClient hc = new HttpClient())
                {
                    hc.Timeout = TimeSpan.FromSeconds(20);
                    Dictionary<string, string> vals = new Dictionary<string, string>();
                    vals["email"] = RuntimeState.Email ?? "";
                    vals["toolstoken"] = RuntimeState.ToolToken ?? "";
                    vals["keytools"] = TOOL_KEY;
                    vals["tool_version"] = selectedToolVersion;

                    // The HTTP status is not checked here; the body is parsed whatever the status,
                    // and a body that is not valid JSON throws into the catch block.
                    HttpResponseMessage res = await hc.PostAsync(DomainHelper.BuildUrl("/admin/dataload-ajax/datatable/server_register_info"), new FormUrlEncodedContent(vals));
                    string json = await res.Content.ReadAsStringAsync();
                    ApiInfo api = JsonConvert.DeserializeObject<ApiInfo>(json);
                    if (api == null || !api.ok)
                    {
                        // The server's message is used as a language key with "ERROR" as its
                        // fallback; when parsing returned null, the key STR_API_ERROR is looked up
                        // instead.
                        MessageBox.Show(GetLang(api != null ? api.message : "STR_API_ERROR", "ERROR"));
                        return;
                    }

                    lblLimit.Text = string.Format(GetLang("STR_SERVER_CURRENT_LIMIT", "May chu hien tai {0}/{1}"), api.used_ip, api.max_ip);
                    // For example, used 3 of max 3 turns the label dark red and disables Save,
                    // while 2 of 3 leaves the label green and Save enabled.
                    lblLimit.ForeColor = api.used_ip >= api.max_ip ? Color.DarkRed : Color.Green;
                    btnSave.Enabled = api.used_ip < api.max_ip;
                    downloadUrl = api.download ?? "";
                    toolFolder = string.IsNullOrWhiteSpace(api.tool_folder) ? "ServerManagement" : api.tool_folder;
                    seasonId = api.season_id;
                    seasonTitle = api.season_title ?? "";
                    seasonFolder = api.season_folder ?? "";
                    // Every field after this point feeds GetInstallFolder, which DownloadSoftware
                    // calls.
                    publisherType = api.publisher_type <= 0 ? 2 : api.publisher_type;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, GetLang("STR_ERROR", "ERROR"));
            }
        }

        /// <summary>
        /// All three trimmed fields are required. After a successful save, LoadInfo is awaited to
        /// refresh the quota. The finally block re-enables Save whether the request succeeded,
        /// failed or threw.
        /// </summary>
        private async Task Save()
        {
            string name = txtName.Text.Trim();
            string ip = txtIP.Text.Trim();
            string hwid = txtHWID.Text.Trim();
            if (name == "" || ip == "" || hwid == "")
            {
                MessageBox.Show(GetLang("STR_INPUT_EMPTY", "Vui long nhap du thong tin."));
                return;
            }

            btnSave.Enabled = false;
            try
            {
                using (HttpClient hc = new HttpClient())
                {
                    hc.Timeout = TimeSpan.FromSeconds(20);
                    Dictionary<string, string> vals = new Dictionary<string, string>();
                    vals["email"] = RuntimeState.Email ?? "";
                    vals["toolstoken"] = RuntimeState.ToolToken ?? "";
                    vals["keytools"] = TOOL_KEY;
                    vals["servername"] = name;
                    vals["ip"] = ip;
                    vals["hwid_server"] = hwid;

                    HttpResponseMessage res = await hc.PostAsync(DomainHelper.BuildUrl("/admin/dataload-ajax/datatable/server_register_save"), new FormUrlEncodedContent(vals));
                    string json = await res.Content.ReadAsStringAsync();
                    ApiSave api = JsonConvert.DeserializeObject<ApiSave>(json);
                    if (api == null || !api.ok)
                    {
                        MessageBox.Show(GetLang(api != null ? api.message : "STR_API_ERROR", "ERROR"));
                        return;
                    }
                    // Shown before the quota reload, so the user sees success even if the reload
                    // then reports an error.
                    MessageBox.Show(GetLang("STR_SERVER_REGISTER_SUCCESS", "Dang ky may chu thanh cong."));
                    await LoadInfo();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, GetLang("STR_ERROR", "ERROR"));
            }
            finally
            {
                btnSave.Enabled = true;
            }
        }

        /// <summary>
        /// Disposes only the designer container; the controls built by BuildUI belong to the form's
        /// Controls collection and are disposed through base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Its main effect is attaching tools_4_Load; the size and title it sets are replaced
        /// straight away by BuildUI.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 450);
            this.Name = "tools_4";
            this.Text = "tools_4";
            this.Load += new EventHandler(this.tools_4_Load);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Property names match the JSON keys of the info response; missing numbers deserialize as
        /// 0 and missing strings as null, and LoadInfo replaces those nulls.
        /// </summary>
        private class ApiInfo
        {
            public bool ok { get; set; }
            public int max_ip { get; set; }
            public int used_ip { get; set; }
            public string download { get; set; }
            public string tool_folder { get; set; }
            public int season_id { get; set; }
            public string season_title { get; set; }
            public string season_folder { get; set; }
            public int publisher_type { get; set; }
            public string message { get; set; }
        }

        /// <summary>
        /// Holds the save response; only ok and message are read.
        /// </summary>
        private class ApiSave
        {
            public bool ok { get; set; }
            public string message { get; set; }
        }
    }
}
