using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace START_MU
{
    /// <summary>
    /// The connect page: the connected clients and launcher VIP sessions, the block list they are
    /// checked against, and the buttons that open the VIP, violation log and block forms.
    /// It listens on the TCP port of connect.dat's endpoint (the row launchers are given). Packets
    /// are ASCII lines of '|'-separated fields (text that may hold other characters travels as
    /// hex of its UTF-8 bytes):
    ///   HELLO|account|characterHex|hwid|pid     a game client          -> OK, or BLOCKED|type
    ///   VIOLATION|typeHex|softwareHex          what that client found  -> OK
    ///   LAUNCHER_VIP|pid|mode|wanIp|hwid        a launcher VIP session  -> OK
    ///   PING                                                           -> PONG
    /// A refused packet gets ERR|SIZE, ERR|ASCII, ERR|RATE or ERR|FORMAT and the connection is
    /// closed; a client that gets blocked while connected gets KICK|type and is closed.
    /// </summary>
    public class UC_Connect : UserControl
    {
        private readonly object sync = new object();
        private readonly List<ClientMonitor> clients = new List<ClientMonitor>();
        private readonly List<LauncherVipSession> vipSessions = new List<LauncherVipSession>();
        private readonly string blacklistFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Block", "blacklist.txt");
        private readonly Dictionary<TcpClient, Peer> peers = new Dictionary<TcpClient, Peer>();
        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, ServerApiSecurity.RateLimitState> rateLimits =
            new System.Collections.Concurrent.ConcurrentDictionary<string, ServerApiSecurity.RateLimitState>();
        private const int MaxPacketBytes = 1024;
        private const int MaxPacketsPerWindow = 30;
        private static readonly TimeSpan RateWindow = TimeSpan.FromSeconds(10);
        private TcpListener listener;
        private DataGridView dgvClients;

        /// <summary>
        /// What one connection has told the page so far.
        /// </summary>
        private sealed class Peer
        {
            public string Ip;
            public ClientMonitor Client;
            public LauncherVipSession Vip;
        }

        public UC_Connect()
        {
            Dock = DockStyle.Fill;
            BackColor = Color.White;
            BuildUi();
        }

        /// <summary>
        /// The port clients connect to; 0 until listening.
        /// </summary>
        public int ListeningPort { get; private set; }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (listener == null && !DesignMode) StartListening();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) StopListening();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Listens on connect.dat's endpoint port: on loopback when that endpoint is 127.0.0.1,
        /// otherwise on every address.
        /// </summary>
        public void StartListening()
        {
            var endpoint = VipLauncherConnectSync.ResolveLauncherVipEndpoint(
                VipLauncherConnectSync.ReadConnectContent(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "connect.dat")));
            IPAddress address = endpoint.ServerIp == "127.0.0.1" ? IPAddress.Loopback : IPAddress.Any;
            try
            {
                listener = new TcpListener(address, int.Parse(endpoint.Port));
                listener.Start();
                ListeningPort = ((IPEndPoint)listener.LocalEndpoint).Port;
                Task.Run(AcceptLoop);
            }
            catch (Exception ex)
            {
                listener = null;
                GhiLog.Write("CONNECT", "listen failed on port " + endpoint.Port + ": " + ex.Message);
            }
        }

        public void StopListening()
        {
            TcpListener current = listener;
            listener = null;
            ListeningPort = 0;
            if (current != null) current.Stop();
            lock (sync)
            {
                foreach (TcpClient tcp in peers.Keys.ToList()) tcp.Close();
                peers.Clear();
                clients.Clear();
                vipSessions.Clear();
            }
        }

        private async Task AcceptLoop()
        {
            TcpListener current = listener;
            while (current != null && current == listener)
            {
                TcpClient tcp;
                try
                {
                    tcp = await current.AcceptTcpClientAsync().ConfigureAwait(false);
                }
                catch
                {
                    return;
                }
                var peer = new Peer { Ip = ((IPEndPoint)tcp.Client.RemoteEndPoint).Address.ToString() };
                lock (sync) peers[tcp] = peer;
                var _ = Task.Run(() => Serve(tcp, peer));
            }
        }

        private async Task Serve(TcpClient tcp, Peer peer)
        {
            try
            {
                NetworkStream stream = tcp.GetStream();
                var line = new List<byte>();
                var buffer = new byte[512];
                while (true)
                {
                    int read = await stream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false);
                    if (read <= 0) break;
                    for (int i = 0; i < read; i++)
                    {
                        if (buffer[i] != (byte)'\n')
                        {
                            line.Add(buffer[i]);
                            if (line.Count > MaxPacketBytes)
                            {
                                Send(tcp, "ERR|SIZE");
                                return;
                            }
                            continue;
                        }
                        byte[] packet = line.ToArray();
                        line.Clear();
                        string reply = Handle(tcp, peer, packet);
                        Send(tcp, reply);
                        if (reply.StartsWith("ERR|") || reply.StartsWith("BLOCKED|")) return;
                    }
                }
            }
            catch
            {
            }
            finally
            {
                Drop(tcp);
            }
        }

        /// <summary>
        /// Checks one packet against the rules and applies it; the answer is sent back.
        /// </summary>
        private string Handle(TcpClient tcp, Peer peer, byte[] packet)
        {
            if (!ServerApiSecurity.TryConsumeRateLimit(rateLimits, peer.Ip, MaxPacketsPerWindow, RateWindow)) return "ERR|RATE";
            if (!ServerApiSecurity.IsValidTcpPacketSize(packet, MaxPacketBytes)) return "ERR|SIZE";
            if (!ServerApiSecurity.IsSafeAsciiPacket(packet)) return "ERR|ASCII";
            string[] f = Encoding.ASCII.GetString(packet).TrimEnd('\r').Split('|');

            switch (f[0])
            {
                case "PING":
                    if (peer.Vip != null) peer.Vip.LastSeen = DateTime.Now;
                    return "PONG";
                case "HELLO":
                    string character;
                    if (f.Length != 5 || !ServerApiSecurity.IsValidIdentity(f[1], 50) || !TryDecodeHex(f[2], out character)
                        || !ServerApiSecurity.IsValidIdentity(character, 50) || !ServerApiSecurity.IsValidIdentity(f[3], 128) || !ServerApiSecurity.IsValidPid(f[4]))
                        return "ERR|FORMAT";
                    var client = new ClientMonitor { AccountName = f[1].Trim(), CharacterName = character.Trim(), HWID = f[3].Trim(), PID = f[4].Trim(), IP = peer.Ip };
                    string blockedType = BlockedType(client);
                    if (blockedType != null) return "BLOCKED|" + blockedType;
                    lock (sync)
                    {
                        if (peer.Client != null) clients.Remove(peer.Client);
                        peer.Client = client;
                        clients.Add(client);
                    }
                    ClientsChanged();
                    return "OK";
                case "VIOLATION":
                    string type, software;
                    if (f.Length != 3 || peer.Client == null || !TryDecodeHex(f[1], out type) || !TryDecodeHex(f[2], out software)) return "ERR|FORMAT";
                    ViolationLogStore.Append(Lang.ReadIni("System", "ViolationLogPath", ""), peer.Client, type, software, DateTime.Now);
                    return "OK";
                case "LAUNCHER_VIP":
                    if (f.Length != 5 || !ServerApiSecurity.IsValidPid(f[1]) || !ServerApiSecurity.IsValidIdentity(f[2], 10)
                        || !ServerApiSecurity.IsValidIdentity(f[3], 64) || !ServerApiSecurity.IsValidIdentity(f[4], 128))
                        return "ERR|FORMAT";
                    var session = new LauncherVipSession
                    {
                        PID = f[1].Trim(),
                        Mode = string.Equals(f[2].Trim(), "HWID", StringComparison.OrdinalIgnoreCase) ? "HWID" : "IP",
                        SessionKind = "LAUNCHER",
                        WanIp = f[3].Trim(),
                        Hwid = f[4].Trim(),
                        SocketIp = peer.Ip,
                        RegisteredAt = DateTime.Now,
                        LastSeen = DateTime.Now
                    };
                    lock (sync)
                    {
                        if (peer.Vip != null) vipSessions.Remove(peer.Vip);
                        peer.Vip = session;
                        vipSessions.Add(session);
                    }
                    return "OK";
                default:
                    return "ERR|FORMAT";
            }
        }

        private static bool TryDecodeHex(string hex, out string text)
        {
            text = "";
            if (hex == "") return true;
            if (!ServerApiSecurity.IsValidHexPayload(hex, 512)) return false;
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++) bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            text = Encoding.UTF8.GetString(bytes);
            return true;
        }

        /// <summary>
        /// The block-list type that shuts this client out, or null.
        /// </summary>
        private string BlockedType(ClientMonitor client)
        {
            foreach (ListFileEntry entry in BlacklistStore.Load(blacklistFile))
            {
                string value = entry.Type == "ACCOUNT" ? client.AccountName : entry.Type == "CHAR" ? client.CharacterName
                    : entry.Type == "HWID" ? client.HWID : entry.Type == "IP" ? client.IP : null;
                if (value != null && string.Equals(value, entry.Value, StringComparison.OrdinalIgnoreCase)) return entry.Type;
            }
            return null;
        }

        private static void Send(TcpClient tcp, string line)
        {
            try
            {
                byte[] data = Encoding.ASCII.GetBytes(line + "\n");
                tcp.GetStream().Write(data, 0, data.Length);
            }
            catch
            {
            }
        }

        private void Drop(TcpClient tcp)
        {
            lock (sync)
            {
                Peer peer;
                if (peers.TryGetValue(tcp, out peer))
                {
                    if (peer.Client != null) clients.Remove(peer.Client);
                    if (peer.Vip != null) vipSessions.Remove(peer.Vip);
                    peers.Remove(tcp);
                }
            }
            tcp.Close();
            ClientsChanged();
        }

        /// <summary>
        /// Tells and closes every connected client the block list now shuts out.
        /// </summary>
        private void CutBlockedClients()
        {
            List<KeyValuePair<TcpClient, string>> cut;
            lock (sync)
            {
                cut = peers.Where(p => p.Value.Client != null)
                    .Select(p => new KeyValuePair<TcpClient, string>(p.Key, BlockedType(p.Value.Client)))
                    .Where(p => p.Value != null)
                    .ToList();
            }
            foreach (var pair in cut)
            {
                Send(pair.Key, "KICK|" + pair.Value);
                Drop(pair.Key);
            }
        }

        private void ClientsChanged()
        {
            if (!IsHandleCreated || IsDisposed) return;
            try
            {
                BeginInvoke((Action)RefreshClients);
            }
            catch (InvalidOperationException)
            {
            }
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
            CutBlockedClients();
        }

        public void BlockCharacter(string character)
        {
            BlacklistStore.AddOrUpdate(blacklistFile, "CHAR", character);
            CutBlockedClients();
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
