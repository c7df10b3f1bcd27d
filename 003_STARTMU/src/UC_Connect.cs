using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace START_MU
{
    /// <summary>
    /// The connect page: the connected clients and launcher VIP sessions, the block list they are
    /// checked against, and the buttons that open the VIP, violation log and block forms.
    /// </summary>
    public class UC_Connect : UserControl
    {
        private readonly object sync = new object();
        private readonly List<ClientMonitor> clients = new List<ClientMonitor>();
        private readonly List<LauncherVipSession> vipSessions = new List<LauncherVipSession>();
        private readonly string blacklistFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Block", "blacklist.txt");
        private DataGridView dgvClients;

        public UC_Connect()
        {
            Dock = DockStyle.Fill;
            BackColor = Color.White;
            BuildUi();
        }

        public void ApplyLanguage()
        {
            Controls.Clear();
            BuildUi();
            RefreshClients();
        }

        private void BuildUi()
        {
            Font = Lang.UiFont();
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 40, Padding = new Padding(6) };
            top.Controls.Add(MakeButton("VipLogin", () => { using (var f = new frmVipLogin(this)) f.ShowDialog(this); }));
            top.Controls.Add(MakeButton("ViolationLog", () => { using (var f = new frmViolationLog(this, Lang.ReadIni("System", "ViolationLogPath", ""))) f.ShowDialog(this); }));
            top.Controls.Add(MakeButton("AccountCharacterBlock", () => { using (var f = new frmAccountCharacterBlock(this)) f.ShowDialog(this); }));

            dgvClients = frmPlayerList.CreateClientGrid("dgvClients", true);
            Controls.Add(dgvClients);
            Controls.Add(top);
        }

        private Button MakeButton(string key, Action onClick)
        {
            var button = new Button { Name = "btn" + key, Text = Lang.T(key), AutoSize = true, Height = 28, FlatStyle = FlatStyle.Flat };
            button.Click += (s, e) => onClick();
            return button;
        }

        private void RefreshClients()
        {
            if (dgvClients == null) return;
            dgvClients.Rows.Clear();
            lock (sync)
            {
                foreach (ClientMonitor c in clients)
                    dgvClients.Rows.Add(ServerApiSecurity.SanitizeForDisplay(c.AccountName), ServerApiSecurity.SanitizeForDisplay(c.CharacterName), c.IP, c.HWID, c.PID);
            }
        }

        public void BlockAccount(string account)
        {
            BlacklistStore.AddOrUpdate(blacklistFile, "ACCOUNT", account);
        }

        public void BlockCharacter(string character)
        {
            BlacklistStore.AddOrUpdate(blacklistFile, "CHAR", character);
        }

        /// <summary>
        /// Removes the value from the block list whatever its type.
        /// </summary>
        public void UnlockValue(string value)
        {
            BlacklistStore.Remove(blacklistFile, value);
        }

        /// <summary>
        /// The launcher sessions of one VIP entry: by hardware code in HWID mode, otherwise by the
        /// launcher's WAN address.
        /// </summary>
        private List<LauncherVipSession> MatchVipSessions(string mode, string ip, string hwid)
        {
            bool byHwid = string.Equals(mode, "HWID", StringComparison.OrdinalIgnoreCase);
            string identity = ((byHwid ? hwid : ip) ?? "").Trim();
            if (identity.Length == 0) return new List<LauncherVipSession>();
            lock (sync)
            {
                return vipSessions
                    .Where(s => string.Equals(byHwid ? s.Hwid : s.WanIp, identity, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(s => s.RegisteredAt)
                    .ToList();
            }
        }

        public List<ClientMonitor> GetLauncherVipActiveClients(string mode, string ip, string hwid)
        {
            return MatchVipSessions(mode, ip, hwid)
                .Select(s => new ClientMonitor { IP = s.WanIp, HWID = s.Hwid, PID = s.PID })
                .ToList();
        }

        public int GetLauncherVipOnlineCount(string mode, string ip, string hwid)
        {
            return MatchVipSessions(mode, ip, hwid).Count;
        }

        public string GetLauncherVipOnlinePids(string mode, string ip, string hwid)
        {
            List<LauncherVipSession> sessions = MatchVipSessions(mode, ip, hwid);
            return sessions.Count == 0 ? "-" : string.Join(", ", sessions.Select(s => s.PID));
        }
    }
}
