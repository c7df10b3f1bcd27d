using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using START_MU;
using Xunit;

namespace STARTMU.Tests
{
    public class ConnectTests : StartmuTestBase
    {
        private static readonly string Blacklist = Path.Combine(BaseDir, "Block", "blacklist.txt");

        /// <summary>
        /// The main form, its connect page listening on the port connect.dat gives launchers.
        /// </summary>
        private static UC_Connect OpenConnectPage()
        {
            // The row is "ip|port" with a free port. Each byte is XORed with 119 before it is
            // written, and the page must be listening afterwards.
            byte[] row = Encoding.UTF8.GetBytes("127.0.0.1|" + PortalFixture.FreePort());
            File.WriteAllBytes(Path.Combine(BaseDir, "connect.dat"), row.Select(b => (byte)(b ^ 119)).ToArray());
            var main = new Form1();
            main.Show();
            UC_Connect page = UiHarness.All(main).OfType<UC_Connect>().Single();
            Assert.NotEqual(0, page.ListeningPort);
            return page;
        }

        private static DataGridView Grid(Control page)
        {
            return UiHarness.All(page).OfType<DataGridView>().Single();
        }

        [Fact]
        public void TwoClients_ShowInTheGrid_AndLeaveWhenTheyGo()
        {
            UiHarness.Run(async ui =>
            {
                UC_Connect page = OpenConnectPage();
                using (var first = new GameClient(page.ListeningPort))
                using (var second = new GameClient(page.ListeningPort))
                {
                    // hello takes an account, a quoted character name (which may contain spaces
                    // and non-ASCII text), a HWID, then a number.
                    Assert.Equal("OK", first.Send("hello acc1 'Chiến Binh' HW-1 4242").Reply());
                    Assert.Equal("OK", second.Send("hello acc2 Mage HW-2 4343").Reply());
                    // Rows appear asynchronously, hence Until rather than a direct count.
                    await UiHarness.Until(() => Grid(page).Rows.Count == 2);
                    Assert.Equal("Chiến Binh", Grid(page).Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == "acc1").Cells[1].Value);
                    // Column 2 is the client address, loopback here.
                    Assert.Equal("127.0.0.1", Grid(page).Rows[0].Cells[2].Value);

                    // Closing one connection must remove exactly its row.
                    second.Dispose();
                    await UiHarness.Until(() => Grid(page).Rows.Count == 1);
                }
            });
        }

        [Fact]
        public void LauncherVipSession_CountsInTheVipQueries_AndInThePlayerList()
        {
            UiHarness.Run(async ui =>
            {
                UC_Connect page = OpenConnectPage();
                using (var launcher = new GameClient(page.ListeningPort))
                {
                    // The session registers 777 with mode HWID, an IP and a hardware code; 777
                    // comes back as its PID.
                    Assert.Equal("OK", launcher.Send("vip 777 HWID 203.0.113.9 HW-VIP").Reply());
                    // HWID lookups ignore case and the IP argument. An IP lookup with another
                    // address finds nothing.
                    Assert.Equal(1, page.GetLauncherVipOnlineCount("HWID", "", "hw-vip"));
                    Assert.Equal(0, page.GetLauncherVipOnlineCount("IP", "198.51.100.1", "HW-VIP"));
                    Assert.Equal("777", page.GetLauncherVipOnlinePids("HWID", "", "HW-VIP"));

                    // The VIP login form lists its entries with their live count and PIDs.
                    string record = "[{\"AccessMode\":\"HWID\",\"Ip\":\"\",\"IpCount\":0,\"HardwareCode\":\"HW-VIP\",\"HardwareCount\":1,\"Status\":1,\"RegisteredAt\":\"2026-12-01\",\"UseDays\":30,\"ExpiresAt\":\"2027-12-01\"}]";
                    Directory.CreateDirectory(Path.Combine(BaseDir, "vip"));
                    // The form reads this file, which stores the entries as SecureConfig-encrypted
                    // JSON.
                    File.WriteAllText(Path.Combine(BaseDir, "vip", "loginvip.dat"), SecureConfig.Encrypt(record), Encoding.UTF8);
                    var vip = new frmVipLogin(page);
                    vip.Show();
                    DataGridView hardware = UiHarness.Field<DataGridView>(vip, "hardwareGrid");
                    // Apart from the new-row placeholder there must be exactly one entry.
                    DataGridViewRow row = hardware.Rows.Cast<DataGridViewRow>().Single(r => !r.IsNewRow);
                    Assert.Equal("1", Convert.ToString(row.Cells["OnlineCount"].Value));
                    Assert.Equal("777", Convert.ToString(row.Cells["PID"].Value));

                    // An entry added with its IP box clicked off (neither mode box checked) keeps the IP typed.
                    ui.OnDialog = popup =>
                    {
                        if (popup.GetType().Name != "VipLoginEditDialog") return false;
                        popup.BeginInvoke((Action)(() =>
                        {
                            UiHarness.Field<TextBox>(popup, "txtIdentity").Text = "203.0.113.7";
                            UiHarness.Field<CheckBox>(popup, "chkUseIp").Checked = false;
                            UiHarness.All(popup).OfType<Button>().Single(b => b.Text == Lang.T("Save")).PerformClick();
                        }));
                        return true;
                    };
                    UiHarness.Field<Button>(vip, "btnAdd").PerformClick();
                    string saved = SecureConfig.Decrypt(File.ReadAllText(Path.Combine(BaseDir, "vip", "loginvip.dat"), Encoding.UTF8));
                    // With neither mode box checked, the entry is saved in IP mode with the typed
                    // address.
                    Assert.Contains("\"AccessMode\":\"IP\",\"Ip\":\"203.0.113.7\"", saved);

                    var list = new frmPlayerList(page, "VIP", page.GetLauncherVipActiveClients("HWID", "", "HW-VIP"), true);
                    DataGridView grid = Grid(list);
                    Assert.Equal("777", grid.Rows[0].Cells["PID"].Value);
                    Assert.Equal("HW-VIP", grid.Rows[0].Cells["HWID"].Value);

                    launcher.Dispose();
                    // Once the session ends, the count drops to 0 and the PID text becomes "-".
                    await UiHarness.Until(() => page.GetLauncherVipOnlineCount("HWID", "", "HW-VIP") == 0);
                    Assert.Equal("-", page.GetLauncherVipOnlinePids("HWID", "", "HW-VIP"));
                }
            });
        }

        [Fact]
        public void ReportedViolation_AppearsInTheViolationLog()
        {
            string logDir = Path.Combine(BaseDir, "Log", "violations");
            // This is set before the page opens.
            Utf8Ini.WriteValue(SettingIni, "System", "ViolationLogPath", logDir);
            UiHarness.Run(async ui =>
            {
                UC_Connect page = OpenConnectPage();
                using (var stranger = new GameClient(page.ListeningPort))
                    Assert.Equal("ERR|FORMAT", stranger.Send("violation 'Phần mềm' CheatEngine.exe").Reply());
                using (var client = new GameClient(page.ListeningPort))
                {
                    Assert.Equal("OK", client.Send("hello acc1 Hero HW-1 4242").Reply());
                    Assert.Equal("OK", client.Send("violation 'Phần mềm' CheatEngine.exe").Reply());
                }

                var log = new frmViolationLog(page, logDir);
                // Exactly one row, since the refused report logged nothing.
                DataGridViewRow row = Grid(log).Rows.Cast<DataGridViewRow>().Single();
                string text = string.Join("|", row.Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value)));
                Assert.Contains("acc1", text);
                Assert.Contains("Hero", text);
                Assert.Contains("CheatEngine.exe", text);
                await UiHarness.Until(() => true);
            });
        }

        [Fact]
        public void Block_CutsTheConnectedClient_KeepsOthersOut_UntilUnlocked()
        {
            UiHarness.Run(async ui =>
            {
                UC_Connect page = OpenConnectPage();
                using (var first = new GameClient(page.ListeningPort))
                using (var second = new GameClient(page.ListeningPort))
                {
                    Assert.Equal("OK", first.Send("hello acc1 Hero HW-1 1").Reply());
                    Assert.Equal("OK", second.Send("hello acc2 Mage HW-2 2").Reply());

                    // Blocking matches connected sessions regardless of case: ACC1 kicks acc1 and
                    // mage kicks Mage.
                    page.BlockAccount("ACC1");
                    Assert.Equal("KICK|ACCOUNT", first.Reply());
                    page.BlockCharacter("mage");
                    Assert.Equal("KICK|CHAR", second.Reply());
                    await UiHarness.Until(() => Grid(page).Rows.Count == 0);
                }
                // The blacklist keeps each value in the case it was blocked with.
                Assert.Equal(new[] { "ACCOUNT|ACC1", "CHAR|mage" }, BlacklistStore.Load(Blacklist).Select(e => e.Type + "|" + e.Value));

                using (var again = new GameClient(page.ListeningPort))
                    Assert.Equal("BLOCKED|ACCOUNT", again.Send("hello acc1 Other HW-3 3").Reply());

                // Unlocking acc1 matches the stored ACC1 and removes only that entry.
                page.UnlockValue("acc1");
                using (var again = new GameClient(page.ListeningPort))
                    Assert.Equal("OK", again.Send("hello acc1 Other HW-3 3").Reply());
                Assert.Equal("mage", BlacklistStore.Load(Blacklist).Single().Value);
            });
        }

        [Fact]
        public void MalformedOversizedOrFloodingPackets_AreRefused()
        {
            UiHarness.Run(async ui =>
            {
                UC_Connect page = OpenConnectPage();
                Func<string, string> one = command =>
                {
                    using (var client = new GameClient(page.ListeningPort)) return client.Send(command).Reply();
                };
                // Raw HELLO is pipe-separated. A non-numeric third field, trailing junk in the
                // last number or an unknown verb is a format error.
                Assert.Equal("ERR|FORMAT", one("raw HELLO|acc1|zz|HW|1"));
                Assert.Equal("ERR|FORMAT", one("raw HELLO|acc1|48|HW|12x"));
                Assert.Equal("ERR|FORMAT", one("raw WHO"));
                // Non-ASCII text is refused with its own code, not as a format error.
                Assert.Equal("ERR|ASCII", one("raw HELLO|ác|48|HW|1"));
                // A 2000-byte packet is over the size limit.
                Assert.Equal("ERR|SIZE", one("rawbytes 2000"));

                using (var flood = new GameClient(page.ListeningPort))
                {
                    // 40 pings are sent back to back, and ERR|RATE must come within the first 40
                    // replies.
                    for (int i = 0; i < 40; i++) flood.Send("ping");
                    string last = "";
                    for (int i = 0; i < 40 && last != "ERR|RATE"; i++) last = flood.Reply();
                    Assert.Equal("ERR|RATE", last);
                }
                await UiHarness.Until(() => true);
            });
        }
    }
}
