using System;
using System.Drawing;
using System.Windows.Forms;
using SOLRAVIK.Tools;

namespace SOLRAVIK
{
    /// <summary>
    /// The main window: the shop page and the account page, the buttons that open the tools, and
    /// the language buttons.
    /// </summary>
    public class MainForm : Form
    {
        private readonly FlowLayoutPanel navBar;
        private readonly Panel content;
        private ShopView shopPage;
        private TaiKhoan accountPage;
        private bool showingAccount;

        public MainForm()
        {
            RuntimeState.Initialize();
            Icon = Properties.Resources.logo;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(1180, 760);
            MinimumSize = new Size(980, 640);
            BackColor = Color.White;

            content = new Panel { Dock = DockStyle.Fill, BackColor = Color.White };
            navBar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(6, 6, 6, 0), BackColor = Color.FromArgb(248, 249, 252) };
            Controls.Add(content);
            Controls.Add(navBar);
            BuildNavigation();
            ShowPage(false);
        }

        /// <summary>
        /// Language encryption in the BMD tool is for roles of 30 and up (support, manager,
        /// administrator), the roles the shop also serves free of charge.
        /// </summary>
        internal static bool CanUseLanguageEncryption()
        {
            return RuntimeState.PhanQuyen >= 30;
        }

        private static string Lang(string key, string fallback)
        {
            return RuntimeState.GetLanguageString(key, fallback);
        }

        private static string ToolVersion()
        {
            return RuntimeState.ReadConfigValue(RuntimeState.ConfigPath, "Settings", "ToolVersion");
        }

        private void BuildNavigation()
        {
            navBar.Controls.Clear();
            Font = AppFontHelper.CreateUiFont(RuntimeState.CurrentLanguage, 9f, FontStyle.Regular);
            Text = "SOLRAVIK" + (string.IsNullOrWhiteSpace(RuntimeState.Email) ? "" : " - " + RuntimeState.Email);
            AddNavButton("btnShop", Lang("STR_SHOP", "Shop"), () => ShowPage(false));
            AddNavButton("btnAccount", Lang("STR_ACCOUNT", "ACCOUNT"), () => ShowPage(true));
            AddNavButton("btnBmd", Lang("STR_TOOL_BMD_TITLE", "SOLRAVIK TOOLS BMD"), () => OpenTool(new tools_1(RuntimeState.CurrentLanguage, CanUseLanguageEncryption())));
            AddNavButton("btnBmdText", "BMD TEXT", () => OpenTool(new ToolBMDText()));
            AddNavButton("btnPlugin", Lang("STR_PLUGIN_ENCRYPT_TITLE", "MÃ HÓA PLUGIN"), () => OpenTool(new PluginEncryptionTool()));
            AddNavButton("btnServerRegister", Lang("STR_SERVER_REGISTER_TITLE", "SERVER REGISTER"), () => OpenTool(new tools_4(RuntimeState.CurrentLanguage, ToolVersion())));
            AddNavButton("btnTools6", "tools_6", () => OpenTool(new tools_6(RuntimeState.CurrentLanguage, ToolVersion())));
            AddNavButton("btnSeason", Lang("STR_BUY_SERVICE", "MUA DỊCH VỤ"), OpenSeasonService);
            AddNavButton("btnClientUpdates", Lang("STR_CLIENT_UPDATE_ARTICLES", "Client Updates"), OpenClientUpdates);
            foreach (string code in new[] { "vi", "en", "cn" })
            {
                string lang = code;
                Button b = AddNavButton("btnLang" + code, code.ToUpperInvariant(), () => SwitchLanguage(lang));
                b.BackColor = RuntimeState.CurrentLanguage == code ? Color.DarkRed : Color.White;
                b.ForeColor = RuntimeState.CurrentLanguage == code ? Color.White : Color.Black;
            }
        }

        private Button AddNavButton(string name, string text, Action onClick)
        {
            var button = new Button { Name = name, Text = text, AutoSize = true, Height = 30, FlatStyle = FlatStyle.Flat, BackColor = Color.White, Cursor = Cursors.Hand };
            button.FlatAppearance.BorderColor = Color.DarkRed;
            button.Click += (s, e) => onClick();
            navBar.Controls.Add(button);
            return button;
        }

        private void ShowPage(bool account)
        {
            showingAccount = account;
            content.Controls.Clear();
            if (account)
            {
                if (accountPage == null)
                    accountPage = new TaiKhoan(Lang, bold => AppFontHelper.CreateUiFont(RuntimeState.CurrentLanguage, 9.5f, bold ? FontStyle.Bold : FontStyle.Regular));
                content.Controls.Add(accountPage);
            }
            else
            {
                if (shopPage == null) shopPage = new ShopView();
                content.Controls.Add(shopPage);
            }
        }

        private void OpenTool(Form tool)
        {
            using (tool) tool.ShowDialog(this);
        }

        /// <summary>
        /// A purchase spends the balance, so the account page is loaded again.
        /// </summary>
        private void OpenSeasonService()
        {
            using (var form = new BuySeasonServiceForm(Lang))
            {
                if (form.ShowDialog(this) != DialogResult.OK) return;
            }
            ReloadPages();
        }

        private void OpenClientUpdates()
        {
            using (var form = new ClientUpdateListForm(0, ""))
            {
                form.UpdateDownloaded += id => SolravikLog.Write("CLIENT_UPDATE", "downloaded update id=" + id);
                form.ShowDialog(this);
            }
        }

        private void SwitchLanguage(string lang)
        {
            RuntimeState.SetLanguage(lang);
            BuildNavigation();
            ReloadPages();
        }

        private void ReloadPages()
        {
            content.Controls.Clear();
            shopPage?.Dispose();
            accountPage?.Dispose();
            shopPage = null;
            accountPage = null;
            ShowPage(showingAccount);
        }
    }
}
