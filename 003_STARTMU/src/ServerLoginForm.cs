/*
 * Shows a modal sign-in dialog that posts the account, password, this machine's hardware code, a
 * client IP and a fixed tool key to the portal for the server picked in the combo box, and closes
 * with DialogResult.OK once the reply contains "ok": true. The constructor restores a saved email
 * and server from ServerAuthState. When the form is first shown and saved state loads, OnShown
 * checks the stored token against a session endpoint and closes the form at once if it is
 * accepted. A successful login writes email, token, hwid and server back into ServerAuthState.
 * Replies are read with small regexes rather than a JSON parser. Every visible text follows the
 * selected server's language: Chinese, English, or Vietnamese for any other code.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace START_MU
{
    /// <summary>
    /// The owner learns the outcome only through DialogResult. OK is set on a successful login or
    /// an accepted saved session. Closing the dialog any other way leaves the default result.
    /// </summary>
    internal sealed class ServerLoginForm : Form
    {
        private readonly TextBox txtEmail;
        private readonly TextBox txtPassword;
        private readonly TextBox txtHwid;
        private readonly ComboBox cboServer;
        private readonly Label lblTitle;
        private readonly Label lblServer;
        private readonly Label lblEmail;
        private readonly Label lblPassword;
        private readonly Label lblHwid;
        private readonly Button btnLogin;
        private readonly Button btnCopy;
        /// <summary>
        /// Re-entrancy guard for ApplyLoginLanguage. That method clears and refills the combo box,
        /// which raises SelectedIndexChanged and would call it again recursively.
        /// </summary>
        private bool updatingLanguage;
        /// <summary>
        /// Sent as the "keytools" field on both the login and the session-check requests.
        /// </summary>
        private const string TOOL_KEY = "YOUR_TOOL_KEY";

        public ServerLoginForm()
        {
            Icon = Properties.Resources.logo;
            Text = "LOGIN SYSTEM";
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(366, 457);
            Font = Lang.UiFont(9);
            BackColor = Color.FromArgb(248, 248, 248);

            var surface = new Panel
            {
                Location = new Point(12, 41),
                Size = new Size(342, 412),
                BackColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle
            };

            lblTitle = new Label
            {
                Text = "LOGIN",
                Location = new Point(0, 30),
                Size = new Size(surface.ClientSize.Width, 28),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                TextAlign = ContentAlignment.MiddleCenter,
                Font = new Font("Segoe UI", 13F, FontStyle.Bold),
                ForeColor = Color.RoyalBlue
            };

            lblServer = new Label
            {
                Location = new Point(25, 82),
                Size = new Size(70, 24),
                TextAlign = ContentAlignment.MiddleLeft
            };

            cboServer = new ComboBox
            {
                Location = new Point(95, 78),
                Size = new Size(216, 24),
                DropDownStyle = ComboBoxStyle.DropDownList
            };
            // The combo box drives the language of every label, not only the server choice.
            // Changing it immediately re-translates the form.
            cboServer.SelectedIndexChanged += (s, e) => ApplyLoginLanguage();
            // These entries only set the item count to three. ApplyLoginLanguage replaces them
            // with localized names, in the same index order that GetSelectedServerCode maps to
            // "vi", "cn" and "en".
            cboServer.Items.AddRange(new object[] { "Viet Nam", "China", "International" });

            lblEmail = new Label
            {
                Location = new Point(25, 132),
                Size = new Size(70, 24),
                TextAlign = ContentAlignment.MiddleLeft
            };
            txtEmail = new TextBox { Location = new Point(95, 128), Width = 216 };
            lblPassword = new Label
            {
                Location = new Point(25, 182),
                Size = new Size(70, 24),
                TextAlign = ContentAlignment.MiddleLeft
            };
            txtPassword = new TextBox { Location = new Point(95, 178), Width = 216, UseSystemPasswordChar = true };
            lblHwid = new Label
            {
                Location = new Point(25, 232),
                Size = new Size(70, 24),
                TextAlign = ContentAlignment.MiddleLeft
            };
            // The hardware code is computed once here and shown read-only. LoginAsync sends this
            // text as typed, while CheckSavedSessionAsync asks ServerRegistration for a fresh
            // value.
            txtHwid = new TextBox { Location = new Point(95, 228), Width = 194, ReadOnly = true, Text = ServerRegistration.GetLocalHardwareCode() };
            btnCopy = new Button
            {
                Location = new Point(293, 227),
                Size = new Size(24, 24),
                FlatStyle = FlatStyle.Flat,
                Image = CreateCopyIcon(),
                ImageAlign = ContentAlignment.MiddleCenter
            };
            btnCopy.FlatAppearance.BorderColor = Color.Silver;
            btnCopy.Click += (s, e) => Clipboard.SetText(txtHwid.Text);
            btnLogin = new Button
            {
                Text = "LOGIN",
                Location = new Point(25, 334),
                Size = new Size(286, 52),
                BackColor = Color.FromArgb(24, 111, 242),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9F, FontStyle.Bold)
            };
            btnLogin.FlatAppearance.BorderSize = 0;
            // The handler is async void. LoginAsync catches its own exceptions and resets the
            // button in its finally block, so the UI stays usable after a failed request.
            btnLogin.Click += async (s, e) => await LoginAsync();

            surface.Controls.AddRange(new Control[]
            {
                lblTitle, lblServer, cboServer,
                lblEmail, txtEmail,
                lblPassword, txtPassword,
                lblHwid, txtHwid, btnCopy,
                btnLogin
            });
            Controls.Add(surface);
            // Pressing Enter in any field triggers the login button.
            AcceptButton = btnLogin;

            // SelectedIndex starts at -1, so either SelectServer call raises SelectedIndexChanged
            // and translates the form. The call after the branch repeats that work, which is
            // harmless. Any unrecognized server or language code falls back to the Vietnam entry.
            if (ServerAuthState.Load())
            {
                txtEmail.Text = ServerAuthState.Email;
                SelectServer(ServerAuthState.Server);
            }
            else
            {
                SelectServer(Lang.Current);
            }
            ApplyLoginLanguage();
        }

        /// <summary>
        /// Returns the best-effort client address without ever throwing. It tries a public IP echo
        /// service first (5 s timeout), then the first IPv4 address in the local host's DNS entry,
        /// which may be a private LAN address. If both fail it returns an empty string, and the
        /// login is still sent with that empty "ip" field.
        /// </summary>
        private async Task<string> GetClientIP()
        {
            // With the portal pointed elsewhere (PORTAL_BASE_URL), no public lookup is made.
            if (DomainHelper.ConfiguredBaseUrl() == null)
            try
            {
                using (var hc = new HttpClient())
                {
                    hc.Timeout = TimeSpan.FromSeconds(5);
                    var ip = (await hc.GetStringAsync("https://api.ipify.org")).Trim();
                    if (!string.IsNullOrWhiteSpace(ip)) return ip;
                }
            }
            catch { }

            try
            {
                // This fallback runs whenever the public lookup is skipped, throws, or returns
                // only whitespace.
                var hostName = System.Net.Dns.GetHostName();
                foreach (var address in System.Net.Dns.GetHostEntry(hostName).AddressList)
                {
                    if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        return address.ToString();
                }
            }
            catch { }

            return "";
        }

        /// <summary>
        /// Runs once when the form first appears, after the constructor has already filled the
        /// fields. With no saved state it leaves the form as it is. Otherwise the button is
        /// disabled while the stored session is checked. If that check fails for any reason,
        /// including a network error, the saved state is cleared so the next start asks for a full
        /// login.
        /// </summary>
        protected override async void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (!ServerAuthState.Load()) return;

            btnLogin.Enabled = false;
            btnLogin.Text = LoginText("CHECKING");
            if (await CheckSavedSessionAsync())
            {
                DialogResult = DialogResult.OK;
                Close();
                return;
            }

            ServerAuthState.Clear();
            btnLogin.Enabled = true;
            btnLogin.Text = LoginText("LOGIN");
        }

        /// <summary>
        /// Collects the fields, resolves the client IP, validates, posts to the checksvlogin
        /// endpoint, and either saves the session and closes the dialog or shows a translated
        /// error. The IP lookup runs before the empty-input check, so the missing-input warning can
        /// appear after a delay of up to about 5 seconds.
        /// </summary>
        private async Task LoginAsync()
        {
            var email = txtEmail.Text.Trim();
            // The password is trimmed too, so leading or trailing spaces typed into it are never
            // sent.
            var password = txtPassword.Text.Trim();
            var hwid = txtHwid.Text.Trim();
            var server = GetSelectedServerCode();
            var ip = await GetClientIP();

            if (email.Length == 0 || password.Length == 0)
            {
                MessageBox.Show(LoginText("MISSING_INPUT"), Lang.T("ErrorNotice"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            btnLogin.Enabled = false;
            btnLogin.Text = LoginText("LOGGING_IN");
            try
            {
                // DomainHelper.CurrentServer is set before BuildUrl so the URL targets the portal
                // of the server chosen in the combo box.
                DomainHelper.CurrentServer = server;
                var apiUrl = DomainHelper.BuildUrl("/admin/dataload-ajax/register/checksvlogin");
                using (var httpClient = new HttpClient())
                {
                    httpClient.Timeout = TimeSpan.FromSeconds(20);
                    var values = new Dictionary<string, string>
                    {
                        { "email", email },
                        { "matkhau", password },
                        { "hwid", hwid },
                        { "ip", ip },
                        { "keytools", TOOL_KEY }
                    };

                    var response = await httpClient.PostAsync(apiUrl, new FormUrlEncodedContent(values));
                    var raw = (await response.Content.ReadAsStringAsync() ?? "").Trim();

                    // Success needs both a 2xx status and the text "ok": true somewhere in the
                    // body (any case, any spacing). This is a regex test, not a JSON parse, so the
                    // pair could also match inside a nested object.
                    if (response.IsSuccessStatusCode && Regex.IsMatch(raw, "\"ok\"\\s*:\\s*true", RegexOptions.IgnoreCase))
                    {
                        // The token is looked up under "toolstoken" first and then under "token".
                        // With neither present, the login counts as failed even though the server
                        // reported ok.
                        var token = ExtractJsonString(raw, "toolstoken");
                        if (string.IsNullOrWhiteSpace(token))
                            token = ExtractJsonString(raw, "token");
                        if (string.IsNullOrWhiteSpace(token))
                        {
                            MessageBox.Show(LoginText("INVALID_RESPONSE"), Lang.T("ErrorNotice"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }

                        var loginEmail = ExtractJsonString(raw, "email");
                        if (string.IsNullOrWhiteSpace(loginEmail))
                            loginEmail = email;
                        // ExtractJsonInt returns 0 when the key is missing or quoted, so only an
                        // unquoted 50 writes the admin log line.
                        var phanquyen = ExtractJsonInt(raw, "phanquyen");
                        if (phanquyen == 50)
                        {
                            GhiLog.Write("LOGIN", "admin phanquyen=50 email=" + loginEmail);
                        }

                        // State is saved before the dialog closes, so the owner can read
                        // ServerAuthState as soon as ShowDialog returns OK.
                        ServerAuthState.Save(loginEmail, token, hwid, server);
                        DialogResult = DialogResult.OK;
                        Close();
                        return;
                    }

                    // For a failure, the error comes from the "message" string, or from
                    // ParseLegacyMessage when there is none. TranslateLoginError then maps it to a
                    // fixed localized text, so the server's wording is shown only through the
                    // codes that it recognizes.
                    var message = ExtractJsonString(raw, "message");
                    if (string.IsNullOrWhiteSpace(message))
                        message = ParseLegacyMessage(raw);

                    if (string.IsNullOrWhiteSpace(raw))
                        message = "API trả rỗng. Server chưa có case checksvlogin hoặc route /register/checksvlogin chưa vào đúng load_register.php.";

                    ShowLoginFailure(string.IsNullOrWhiteSpace(raw) ? "EMPTY_RESPONSE" : message);
                }
            }
            catch (Exception ex)
            {
                // This covers network errors, DNS failures and the 20 s timeout, which surfaces as
                // a cancellation exception. Here the raw exception message is shown, not a
                // translated code.
                MessageBox.Show(Lang.T("Error") + ": " + ex.Message, Lang.T("ErrorNotice"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Runs on every exit path, including the early returns and the successful Close.
                btnLogin.Enabled = true;
                btnLogin.Text = LoginText("LOGIN");
            }
        }

        /// <summary>
        /// Builds a small modal error box owned by this form. The using block disposes it after
        /// ShowDialog returns, and the OK button's DialogResult is what closes it.
        /// </summary>
        private void ShowLoginFailure(string message)
        {
            using (var dialog = new Form())
            {
                dialog.Icon = Properties.Resources.logo;
                dialog.Text = LoginText("ERROR_TITLE");
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.MaximizeBox = false;
                dialog.MinimizeBox = false;
                dialog.ClientSize = new Size(360, 160);
                dialog.Font = Lang.UiFont(9);
                dialog.BackColor = Color.White;

                var lbl = new Label
                {
                    Text = TranslateLoginError(message),
                    Location = new Point(24, 30),
                    Size = new Size(312, 54),
                    TextAlign = ContentAlignment.MiddleCenter,
                    ForeColor = Color.DarkRed
                };

                var btnOk = new Button
                {
                    Text = LoginText("AGREE"),
                    DialogResult = DialogResult.OK,
                    Location = new Point(130, 104),
                    Size = new Size(100, 32),
                    BackColor = Color.FromArgb(24, 111, 242),
                    ForeColor = Color.White,
                    FlatStyle = FlatStyle.Flat
                };
                btnOk.FlatAppearance.BorderSize = 0;

                dialog.Controls.Add(lbl);
                dialog.Controls.Add(btnOk);
                dialog.AcceptButton = btnOk;
                dialog.ShowDialog(this);
            }
        }

        /// <summary>
        /// Asks the checksvsession endpoint whether the saved email and token are still valid for
        /// this machine. It uses the saved server when one is stored, or else the combo box
        /// selection. Any exception, a non-2xx status, or a body without "ok": true gives false.
        /// </summary>
        private async Task<bool> CheckSavedSessionAsync()
        {
            try
            {
                var server = string.IsNullOrWhiteSpace(ServerAuthState.Server)
                    ? GetSelectedServerCode()
                    : ServerAuthState.Server;
                DomainHelper.CurrentServer = server;

                var apiUrl = DomainHelper.BuildUrl("/admin/dataload-ajax/register/checksvsession");
                using (var httpClient = new HttpClient())
                {
                    httpClient.Timeout = TimeSpan.FromSeconds(20);
                    var ip = await GetClientIP();
                    var values = new Dictionary<string, string>
                    {
                        { "email", ServerAuthState.Email ?? "" },
                        { "toolstoken", ServerAuthState.ToolToken ?? "" },
                        { "hwid", ServerRegistration.GetLocalHardwareCode() },
                        { "ip", ip },
                        { "keytools", TOOL_KEY }
                    };
                    var response = await httpClient.PostAsync(apiUrl, new FormUrlEncodedContent(values));
                    var raw = await response.Content.ReadAsStringAsync() ?? "";

                    return response.IsSuccessStatusCode &&
                        Regex.IsMatch(raw, "\"ok\"\\s*:\\s*true", RegexOptions.IgnoreCase);
                }
            }
            catch { return false; }
        }

        /// <summary>
        /// Maps a combo box index to a server code: 1 gives "cn" and 2 gives "en". Index 0 and -1
        /// (nothing selected) both give "vi".
        /// </summary>
        private string GetSelectedServerCode()
        {
            switch (cboServer.SelectedIndex)
            {
                case 1: return "cn";
                case 2: return "en";
                default: return "vi";
            }
        }

        /// <summary>
        /// Accepts "zh" as well as "cn" for China, ignoring case and surrounding spaces. Null,
        /// empty or unknown values select Vietnam. For example, " ZH " becomes "zh" and selects
        /// index 1.
        /// </summary>
        private void SelectServer(string server)
        {
            var value = (server ?? "").Trim().ToLowerInvariant();
            if (value == "zh" || value == "cn") cboServer.SelectedIndex = 1;
            else if (value == "en") cboServer.SelectedIndex = 2;
            else cboServer.SelectedIndex = 0;
        }

        /// <summary>
        /// Re-translates the title, the labels, the button texts and the combo box's own item names
        /// for the current selection. Clearing the items resets SelectedIndex to -1, so the index
        /// is saved first and restored afterward. The guard makes the nested SelectedIndexChanged
        /// calls return early.
        /// </summary>
        private void ApplyLoginLanguage()
        {
            if (updatingLanguage || cboServer.SelectedIndex < 0) return;
            updatingLanguage = true;
            try
            {
                var selected = cboServer.SelectedIndex;
                var server = GetSelectedServerCode();
                Text = LoginText("FORM_TITLE", server);
                lblTitle.Text = LoginText("TITLE", server);
                lblServer.Text = LoginText("SERVER", server);
                lblEmail.Text = LoginText("ACCOUNT", server);
                lblPassword.Text = LoginText("PASSWORD", server);
                lblHwid.Text = LoginText("DEVICE", server);
                btnLogin.Text = LoginText("LOGIN", server);
                btnCopy.AccessibleName = LoginText("COPY", server);
                btnCopy.Tag = LoginText("COPY", server);
                cboServer.Items.Clear();
                cboServer.Items.AddRange(ServerNames(server));
                cboServer.SelectedIndex = selected;
            }
            finally { updatingLanguage = false; }
        }

        /// <summary>
        /// Uses the current combo box selection, so status texts such as CHECKING follow the
        /// language the user has picked.
        /// </summary>
        private string LoginText(string key)
        {
            return LoginText(key, GetSelectedServerCode());
        }

        /// <summary>
        /// A null server defaults to "vi", and any code other than zh, cn or en also yields
        /// Vietnamese. Unknown keys fall to the default branch. The "LOGIN" key has no case of its
        /// own and relies on that branch.
        /// </summary>
        private static string LoginText(string key, string server)
        {
            var value = (server ?? "vi").Trim().ToLowerInvariant();
            bool isZh = value == "zh" || value == "cn";
            bool isEn = value == "en";
            switch (key)
            {
                case "FORM_TITLE": return isZh ? "登录系统" : (isEn ? "LOGIN SYSTEM" : "ĐĂNG NHẬP HỆ THỐNG");
                case "ERROR_TITLE": return isZh ? "错误通知" : (isEn ? "ERROR NOTICE" : "THÔNG BÁO LỖI");
                case "TITLE": return isZh ? "登录" : (isEn ? "LOGIN" : "ĐĂNG NHẬP");
                case "SERVER": return isZh ? "服务器:" : (isEn ? "Server:" : "Máy chủ:");
                case "ACCOUNT": return isZh ? "账号:" : (isEn ? "Account:" : "Tài khoản:");
                case "PASSWORD": return isZh ? "密码:" : (isEn ? "Password:" : "Mật khẩu:");
                case "DEVICE": return isZh ? "设备码:" : (isEn ? "Device ID:" : "Mã thiết bị:");
                case "COPY": return isZh ? "复制" : (isEn ? "Copy" : "Sao chép");
                case "AGREE": return isZh ? "确定" : (isEn ? "Agree" : "Đồng Ý");
                case "CHECKING": return isZh ? "正在检查..." : (isEn ? "CHECKING..." : "ĐANG KIỂM TRA...");
                case "LOGGING_IN": return isZh ? "正在登录..." : (isEn ? "LOGIN..." : "ĐANG ĐĂNG NHẬP...");
                case "MISSING_INPUT": return isZh ? "请输入账号和密码。" : (isEn ? "Enter account and password." : "Nhập tài khoản và mật khẩu.");
                case "INVALID_RESPONSE": return isZh ? "登录响应无效。" : (isEn ? "Invalid login response." : "Phản hồi đăng nhập không hợp lệ.");
                default: return isZh ? "登录" : (isEn ? "LOGIN" : "ĐĂNG NHẬP");
            }
        }

        /// <summary>
        /// Matches error codes as upper-cased substrings, in a fixed order, so the first code found
        /// wins. For example, "ERR INVALID_LOGIN INVALID_PASSWORD" yields the INVALID_LOGIN text.
        /// Anything unrecognized, including the "Login failed." fallback from ParseLegacyMessage,
        /// becomes the generic failure text.
        /// </summary>
        private string TranslateLoginError(string message)
        {
            var value = (message ?? "").Trim().ToUpperInvariant();
            if (value.Contains("INVALID_HWID")) return LoginErrorText("INVALID_HWID");
            if (value.Contains("INVALID_LOGIN")) return LoginErrorText("INVALID_LOGIN");
            if (value.Contains("INVALID_PASSWORD")) return LoginErrorText("INVALID_PASSWORD");
            if (value.Contains("INVALID_ACCOUNT")) return LoginErrorText("INVALID_ACCOUNT");
            if (value.Contains("ACCOUNT_INACTIVE")) return LoginErrorText("ACCOUNT_INACTIVE");
            if (value.Contains("ACCOUNT_BLOCKED")) return LoginErrorText("ACCOUNT_BLOCKED");
            if (value.Contains("INVALID_INPUT")) return LoginText("MISSING_INPUT");
            if (value.Contains("EMPTY_RESPONSE")) return LoginErrorText("EMPTY_RESPONSE");
            if (value.Contains("DB_ERROR")) return LoginErrorText("DB_ERROR");
            return LoginErrorText("LOGIN_FAILED");
        }

        /// <summary>
        /// Chooses the language from the combo box only. Since GetSelectedServerCode never returns
        /// "zh", the Chinese branch is reached through "cn".
        /// </summary>
        private string LoginErrorText(string key)
        {
            var server = GetSelectedServerCode();
            bool isZh = server == "zh" || server == "cn";
            bool isEn = server == "en";
            switch (key)
            {
                case "INVALID_HWID": return isZh ? "设备码不合法。" : (isEn ? "Invalid device ID." : "Mã thiết bị không hợp lệ.");
                case "INVALID_LOGIN": return isZh ? "账号或密码不正确。" : (isEn ? "Account or password is incorrect." : "Tài khoản hoặc mật khẩu không đúng.");
                case "INVALID_PASSWORD": return isZh ? "密码不合法。" : (isEn ? "Invalid password." : "Mật khẩu không hợp lệ.");
                case "INVALID_ACCOUNT": return isZh ? "账号不合法。" : (isEn ? "Invalid account." : "Tài khoản không hợp lệ.");
                case "ACCOUNT_INACTIVE": return isZh ? "账号未激活或已被锁定。" : (isEn ? "Account is inactive or locked." : "Tài khoản chưa kích hoạt hoặc đang bị khóa.");
                case "ACCOUNT_BLOCKED": return isZh ? "账号正在被暂时锁定。" : (isEn ? "Account is temporarily blocked." : "Tài khoản đang bị khóa tạm thời.");
                case "EMPTY_RESPONSE": return isZh ? "服务器未返回数据。" : (isEn ? "Server returned an empty response." : "Máy chủ không trả về dữ liệu.");
                case "DB_ERROR": return isZh ? "服务器数据库错误。" : (isEn ? "Server database error." : "Lỗi cơ sở dữ liệu máy chủ.");
                default: return isZh ? "登录失败。" : (isEn ? "Login failed." : "Đăng nhập thất bại.");
            }
        }

        /// <summary>
        /// The order must stay Vietnam, China, International to match the index mapping in
        /// GetSelectedServerCode and SelectServer.
        /// </summary>
        private static object[] ServerNames(string server)
        {
            var value = (server ?? "vi").Trim().ToLowerInvariant();
            if (value == "zh" || value == "cn") return new object[] { "越南", "中国", "国际" };
            if (value == "en") return new object[] { "Viet Nam", "China", "International" };
            return new object[] { "Việt Nam", "China", "Quốc tế" };
        }

        /// <summary>
        /// Draws two overlapping outlined sheets on a 16×16 transparent bitmap. DrawRectangle
        /// covers width+1 by height+1 pixels, so the back sheet spans x 5–13, y 2–12, and the front
        /// sheet x 2–10, y 5–14, both inside the bitmap. The returned image is not disposed here;
        /// the copy button keeps it.
        /// </summary>
        private static Image CreateCopyIcon()
        {
            var bmp = new Bitmap(16, 16);
            using (var g = Graphics.FromImage(bmp))
            using (var pen = new Pen(Color.FromArgb(40, 92, 160), 1f))
            using (var fill1 = new SolidBrush(Color.FromArgb(232, 240, 252)))
            using (var fill2 = new SolidBrush(Color.White))
            {
                g.Clear(Color.Transparent);
                g.FillRectangle(fill1, 5, 2, 8, 10);
                g.DrawRectangle(pen, 5, 2, 8, 10);
                g.FillRectangle(fill2, 2, 5, 8, 9);
                g.DrawRectangle(pen, 2, 5, 8, 9);
            }
            return bmp;
        }

        /// <summary>
        /// Returns the first string value whose key matches, ignoring case and at any nesting
        /// depth, or "" when there is none or the value is not a quoted string. Escaped characters
        /// are kept inside the value, then unescaped. For example, {"token":"a\/b"} gives "a/b".
        /// </summary>
        internal static string ExtractJsonString(string json, string key)
        {
            var m = Regex.Match(json ?? "",
                "\"" + Regex.Escape(key) + "\"\\s*:\\s*\"(?<v>(?:\\\\.|[^\"])*)\"",
                RegexOptions.IgnoreCase);
            return m.Success ? Regex.Unescape(m.Groups["v"].Value) : "";
        }

        /// <summary>
        /// Reads the first unquoted, optionally negative integer for the key. A missing key, a
        /// quoted number or a value too large for int all give 0. For example, "phanquyen": 50
        /// gives 50.
        /// </summary>
        private static int ExtractJsonInt(string json, string key)
        {
            var m = Regex.Match(json ?? "",
                "\"" + Regex.Escape(key) + "\"\\s*:\\s*(?<v>-?\\d+)",
                RegexOptions.IgnoreCase);
            int v;
            return m.Success && int.TryParse(m.Groups["v"].Value, out v) ? v : 0;
        }

        /// <summary>
        /// Handles non-JSON replies. In the "status|text" form, everything after the first pipe is
        /// returned, so "0|INVALID_LOGIN" gives "INVALID_LOGIN" and later pipes stay in the text.
        /// Otherwise HTML is stripped, with "Login failed." used when nothing readable is left.
        /// </summary>
        private static string ParseLegacyMessage(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw)) return "Login failed.";
            if (raw.IndexOf('|') >= 0)
            {
                var parts = raw.Split(new[] { '|' }, 2);
                if (parts.Length == 2 && !string.IsNullOrWhiteSpace(parts[1])) return parts[1].Trim();
            }
            var stripped = StripHtml(raw).Trim();
            return string.IsNullOrWhiteSpace(stripped) ? "Login failed." : stripped;
        }

        private static string StripHtml(string raw)
        {
            // The lazy pattern removes one tag at a time. Without Singleline, a tag that spans a
            // line break is not removed.
            var text = Regex.Replace(raw ?? "", "<.*?>", " ");
            text = text.Replace("&nbsp;", " ").Replace("&amp;", "&").Replace("&lt;", "<").Replace("&gt;", ">");
            // Whitespace runs, including the spaces left where tags were, collapse to single
            // spaces.
            return Regex.Replace(text, "\\s+", " ").Trim();
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            ClientSize = new Size(284, 261);
            Name = "ServerLoginForm";
            Load += new EventHandler(ServerLoginForm_Load);
            ResumeLayout(false);
        }

        private void ServerLoginForm_Load(object sender, EventArgs e)
        {
        }
    }

    /// <summary>
    /// A plain holder with public mutable fields. Each field keeps its default (false or null)
    /// until a caller sets it.
    /// </summary>
    internal sealed class ServerRegistrationResult
    {
        public bool IsValid;
        public string Email;
        public string Message;
        public string Code;
        public string Hwid;
        public string ClientIp;
        public string RegisteredIp;
        public string WanIp;
        public string ApiUrl;
        public string RawResponse;
    }
}
