using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using SOLRAVIK.Tools;
using STARTMU.Tests;
using Xunit;

namespace SOLRAVIK.Tests
{
    public class PortalJobsTests : SolravikTestBase
    {
        private static readonly Func<string, string, string> Lang = RuntimeState.GetLanguageString;

        /// <summary>
        /// The seed data of the portal stand-in, with a tools session for demo@example.com whose
        /// role in the portal is the given one.
        /// </summary>
        private static PortalFixture StartPortal(int role = 0)
        {
            string seed = File.ReadAllText(Path.Combine(PortalFixture.RepoRoot(), "stubs", "portal", "portal-data.json"));
            // Both Replace calls match the seed's exact spacing. If the seed is reformatted they
            // silently change nothing, and the session token and role below no longer match the
            // account.
            var portal = new PortalFixture(seed.Replace("\"token\": \"\"", "\"token\": \"tok-4\"").Replace("\"phanquyen\": 0", "\"phanquyen\": " + role));
            RuntimeState.Email = "demo@example.com";
            // This must equal the token written into the seed above.
            RuntimeState.ToolToken = "tok-4";
            RuntimeState.HWID = "HW-LOCAL";
            return portal;
        }

        /// <summary>
        /// The seed account starts unpaid: credits it as a player would, with a recharge order
        /// made by the account page's own code, marked paid by the billing stand-in's test call
        /// and finished.
        /// </summary>
        private static async Task Fund(PortalFixture portal, decimal amount)
        {
            var page = new TaiKhoan(Lang, bold => new Font("Segoe UI", 9f));
            // The returned order code is the key that the billing call marks paid and that the
            // finish call settles.
            string code = (string)(await Call<JObject>(page, "CreateQrRechargeAsync", "ALIPAY", amount))["code"];
            await MarkPaid(portal, code);
            // Finishing succeeds only after MarkPaid; an unpaid order is refused, as the recharge
            // test shows.
            Assert.True((bool)(await Call<JObject>(page, "FinishQrRechargeAsync", code, amount))["success"]);
        }

        private static async Task MarkPaid(PortalFixture portal, string code)
        {
            // The response is not checked, so a failed mark only shows up later as the finish call
            // returning false.
            using (var client = new HttpClient())
                await client.PostAsync("http://127.0.0.1:" + portal.Port + "/standin/markpaid", new FormUrlEncodedContent(new Dictionary<string, string> { { "code", code } }));
        }

        private static JObject Account(PortalFixture portal)
        {
            // This reads the file the portal persisted, not what the page displays. Only the first
            // account is checked.
            return (JObject)JObject.Parse(File.ReadAllText(portal.DataPath))["accounts"][0];
        }

        private static async Task<T> Call<T>(object target, string name, params object[] args)
        {
            // The page methods are private instance methods, hence the NonPublic lookup. A renamed
            // method gives null here and the Invoke throws; an overloaded one makes GetMethod
            // throw.
            var task = (Task)target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
            await task;
            // Result is read off the task's runtime type, so T must match or be castable from the
            // method's result type.
            return (T)task.GetType().GetProperty("Result").GetValue(task);
        }

        private static int[] Ids(object items)
        {
            // Every item must expose an int property named id.
            return ((IEnumerable)items).Cast<object>().Select(i => (int)i.GetType().GetProperty("id").GetValue(i)).ToArray();
        }

        [Fact]
        public void Role_IsThePortalsForTheSession_NotConfigIni()
        {
            // Config.ini grants role 30 for both runs, yet only the portal's role for the session
            // decides.
            WriteConfig("[Settings]\nPhanQuyen=30\n");
            foreach (int role in new[] { 0, 30 })
            {
                using (StartPortal(role))
                {
                    // This must run before the tool is built, because CanUseLanguageEncryption is
                    // evaluated for its constructor argument.
                    RuntimeState.LoadRoleFromPortal();
                    UiHarness.Run(async ui =>
                    {
                        // What MainForm's BMD button opens.
                        var tool = new tools_1(RuntimeState.CurrentLanguage, MainForm.CanUseLanguageEncryption());
                        tool.Show();
                        Assert.Equal(role == 30, UiHarness.Field<Button>(tool, "btnLanguageMode").Enabled);
                        await UiHarness.Until(() => true);
                    });
                }
            }
            // A portal that cannot be reached grants nothing.
            RuntimeState.LoadRoleFromPortal();
            // The portal was disposed with its using block, so this load cannot reach it.
            Assert.Equal(0, RuntimeState.PhanQuyen);
        }

        [Fact]
        public void Shop_BrowseWithFilters_BuyWithAndWithoutEnoughBalance()
        {
            using (var portal = StartPortal())
            {
                UiHarness.Run(async ui =>
                {
                    await Fund(portal, 50m);
                    var shop = new ShopView();
                    var host = new Form();
                    host.Controls.Add(shop);
                    host.Show();
                    object items = await Call<object>(shop, "GetShopItemsAsync");
                    // With 50 funded, item 2 at an effective price of 30 leaves 20 after it is
                    // bought below.
                    Assert.Equal(new[] { 3, 2, 1 }, Ids(items));
                    object manager = ((IEnumerable)items).Cast<object>().Single(i => (int)i.GetType().GetProperty("id").GetValue(i) == 2);
                    Assert.Equal(30m, manager.GetType().GetProperty("effective_price").GetValue(manager));

                    ComboBox groups = UiHarness.Field<ComboBox>(shop, "cboShopGroup");
                    // The group is picked by its display text; item 1 is not in "Server tools".
                    groups.SelectedIndex = groups.Items.Cast<object>().ToList().FindIndex(o => o.ToString() == "Server tools");
                    Assert.Equal(new[] { 3, 2 }, Ids(await Call<object>(shop, "GetShopItemsAsync")));

                    // 50 - 30 = 20 remains. A bought item drops out of the list, which leaves only
                    // item 3.
                    Assert.True(await Call<bool>(shop, "BuyProductAsync", 2));
                    Assert.Contains("Mua thành công!", ui.AllDialogText());
                    Assert.Equal(20m, (decimal)Account(portal)["money"]);
                    Assert.Equal(new[] { 3 }, Ids(await Call<object>(shop, "GetShopItemsAsync")));

                    ui.DialogTexts.Clear();
                    // Item 3 costs more than the 20 left, so the refusal must leave the balance
                    // untouched.
                    Assert.False(await Call<bool>(shop, "BuyProductAsync", 3));
                    Assert.Contains("Số dư không đủ, vui lòng nạp thêm tiền.", ui.AllDialogText());
                    Assert.Equal(20m, (decimal)Account(portal)["money"]);
                });
            }
        }

        [Fact]
        public void Account_Info_HwidBindsOnce_Hwid2IsPaid()
        {
            using (var portal = StartPortal())
            {
                UiHarness.Run(async ui =>
                {
                    await Fund(portal, 50m);
                    var page = new TaiKhoan(Lang, bold => new Font("Segoe UI", 9f));
                    var host = new Form();
                    host.Controls.Add(page);
                    host.Show();
                    string[] info = await Call<string[]>(page, "GetAccountInfo");
                    // Index 3 is the balance (50 after funding), index 6 the HWID and index 8 the
                    // HWID2; the remaining fields are checked only by position.
                    Assert.Equal(new[] { "OK", "Demo User", "demo@example.com", "50", "1", "0", "", "101", "", "0", "2027-12-31" }, info);
                    await UiHarness.Until(() => UiHarness.All(page).Any(c => c.Text == "demo@example.com"));

                    // The HWID binds once. A second add is refused and HW-A stays bound.
                    Assert.True((bool)(await Call<JObject>(page, "AddHwidAsync", "HW-A"))["ok"]);
                    Assert.False((bool)(await Call<JObject>(page, "AddHwidAsync", "HW-B"))["ok"]);
                    Assert.Equal("HW-A", (await Call<string[]>(page, "GetAccountInfo"))[6]);

                    // Two successful HWID2 adds take the balance from 50 to 10. The third is
                    // refused, and the last successful one, HW-3, is the one shown.
                    Assert.True((bool)(await Call<JObject>(page, "AddHwid2Async", "HW-2"))["ok"]);
                    Assert.True((bool)(await Call<JObject>(page, "AddHwid2Async", "HW-3"))["ok"]);
                    Assert.False((bool)(await Call<JObject>(page, "AddHwid2Async", "HW-4"))["ok"]);
                    string[] after = await Call<string[]>(page, "GetAccountInfo");
                    Assert.Equal("10", after[3]);
                    Assert.Equal("HW-3", after[8]);
                });
            }
        }

        [Fact]
        public void Recharge_RatesCreate_AndFinishOnlyOncePaid()
        {
            using (var portal = StartPortal())
            {
                UiHarness.Run(async ui =>
                {
                    var page = new TaiKhoan(Lang, bold => new Font("Segoe UI", 9f));
                    // For an amount of 1 the seeded rate is 7.2 CNY.
                    JObject rates = await Call<JObject>(page, "LoadQrRechargeRatesAsync", 1m);
                    Assert.Equal(7.2m, (decimal)rates["rate_cny"]);

                    JObject order = await Call<JObject>(page, "CreateQrRechargeAsync", "ALIPAY", 10m);
                    string code = (string)order["code"];
                    // An ALIPAY request is stored with method QQPAY; changing that mapping breaks
                    // this assertion.
                    Assert.Equal("QQPAY", (string)JObject.Parse(File.ReadAllText(portal.DataPath))["orders"][0]["method"]);
                    Assert.EndsWith("/images/payment-qrcode.png", (string)order["qr_url"]);

                    // Finishing an unpaid order fails and credits nothing.
                    Assert.False((bool)(await Call<JObject>(page, "FinishQrRechargeAsync", code, 10m))["success"]);
                    Assert.Equal(0m, (decimal)Account(portal)["money"]);

                    await MarkPaid(portal, code);
                    Assert.True((bool)(await Call<JObject>(page, "FinishQrRechargeAsync", code, 10m))["success"]);
                    Assert.Equal(10m, (decimal)Account(portal)["money"]);
                    // A second finish of the same paid order is refused, so the credit is applied
                    // once only.
                    Assert.False((bool)(await Call<JObject>(page, "FinishQrRechargeAsync", code, 10m))["success"]);
                });
            }
        }

        [Fact]
        public void SeasonService_BuyDeductsTheBalance_AndAnswersOk()
        {
            using (var portal = StartPortal())
            {
                UiHarness.Run(async ui =>
                {
                    var form = new BuySeasonServiceForm(Lang);
                    form.Show();
                    await Call<object>(form, "LoadOptionsAsync");
                    // The form shows the portal's refusal as it is.
                    await Call<object>(form, "BuySelectedAsync");
                    Assert.Contains("Not enough balance: the service costs 15 USD and the balance is 0 USD.", ui.AllDialogText());

                    // After funding 50, the 15 USD service leaves 35, and the purchase is recorded
                    // for season 19.
                    await Fund(portal, 50m);
                    await Call<object>(form, "BuySelectedAsync");
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                    Assert.Equal(35m, (decimal)Account(portal)["money"]);
                    Assert.Equal("19", (string)JObject.Parse(File.ReadAllText(portal.DataPath))["season_purchases"][0]["season"]);
                });
            }
        }

        [Fact]
        public void ClientUpdates_ListPerCompany_AndDownload()
        {
            using (var portal = StartPortal())
            {
                // 5000 bytes of a wrapping pattern, not a real archive; the download must
                // reproduce them byte for byte.
                byte[] zip = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();
                Directory.CreateDirectory(Path.Combine(portal.Folder, "files", "downloads"));
                File.WriteAllBytes(Path.Combine(portal.Folder, "files", "downloads", "client-19.1.zip"), zip);
                UiHarness.Run(async ui =>
                {
                    // The update is filed under DVTEAM, so company 1, IGCN, must not list it.
                    var other = new ClientUpdateListForm(1, "IGCN");
                    await Call<object>(other, "LoadUpdatesAsync");
                    Assert.DoesNotContain(UiHarness.Field<ListBox>(other, "list").Items.Cast<object>(), i => i.ToString() == "Client 19.1");

                    var form = new ClientUpdateListForm(2, "DVTEAM");
                    int raised = 0;
                    // The event carries the update id. It must agree with
                    // LatestDownloadedUpdateId, which is 5 for the entry selected below.
                    form.UpdateDownloaded += id => raised = id;
                    form.Show();
                    await Call<object>(form, "LoadUpdatesAsync");
                    ListBox list = UiHarness.Field<ListBox>(form, "list");
                    list.SelectedIndex = list.Items.Cast<object>().ToList().FindIndex(i => i.ToString() == "Client 19.1");
                    string target = Path.Combine(Scratch, "client.zip");
                    await Call<object>(form, "DownloadFileAsync", "http://127.0.0.1:" + portal.Port + "/downloads/client-19.1.zip", target);
                    Assert.Equal(zip, File.ReadAllBytes(target));
                    Assert.Equal(5, form.LatestDownloadedUpdateId);
                    Assert.Equal(5, raised);
                });
            }
        }

        [Fact]
        public void ServerRegister_Info_SaveUpToTheLimit_AndToolDownload()
        {
            using (var portal = StartPortal())
            {
                // The tool fetches from DVTEAM/19 and unpacks into
                // StartupPath\DVTEAM\19\ServerManagement.
                string zipPath = Path.Combine(portal.Folder, "files", "update", "tswmu_update", "DVTEAM", "19", "ServerManagement.zip");
                Directory.CreateDirectory(Path.GetDirectoryName(zipPath));
                using (ZipArchive zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
                using (var writer = new StreamWriter(zip.CreateEntry("bin/readme.txt").Open()))
                    writer.Write("server tool");
                // The install goes into the application folder, not into Scratch, so finally
                // removes it even when an assertion fails.
                string installed = Path.Combine(Application.StartupPath, "DVTEAM");
                try
                {
                    UiHarness.Run(async ui =>
                    {
                        var tool = new tools_4("vi", "1.1");
                        tool.Show();
                        await Call<object>(tool, "LoadInfo");
                        // The account allows one server, and the label reads used/limit.
                        Assert.Equal("Máy chủ hiện tại 0/1", UiHarness.Field<Label>(tool, "lblLimit").Text);

                        UiHarness.Field<TextBox>(tool, "txtName").Text = "S1";
                        UiHarness.Field<TextBox>(tool, "txtIP").Text = "127.0.0.1";
                        UiHarness.Field<TextBox>(tool, "txtHWID").Text = "HW-SRV";
                        await Call<object>(tool, "Save");
                        Assert.Contains("Đăng ký máy chủ thành công.", ui.AllDialogText());
                        Assert.Equal("Máy chủ hiện tại 1/1", UiHarness.Field<Label>(tool, "lblLimit").Text);

                        ui.DialogTexts.Clear();
                        // Saving again past the limit is refused, and the portal still holds
                        // exactly one server.
                        await Call<object>(tool, "Save");
                        Assert.Contains("Đã đạt số máy chủ tối đa của tài khoản.", ui.AllDialogText());
                        Assert.Single(JObject.Parse(File.ReadAllText(portal.DataPath))["servers"]);

                        await Call<object>(tool, "DownloadSoftware");
                        Assert.Equal("server tool", File.ReadAllText(Path.Combine(installed, "19", "ServerManagement", "bin", "readme.txt")));
                    });
                }
                finally
                {
                    if (Directory.Exists(installed)) Directory.Delete(installed, true);
                }
            }
        }

        /// <summary>
        /// Runs SOLRAVIK.exe from a copy of its files with Config.ini pointing the self-update at the
        /// portal stand-in, until the update log says the copy is current; then ends, by their ids,
        /// the copy it started and the one Update.exe restarted (its log names the id).
        /// </summary>
        private static string RunSelfUpdate(PortalFixture portal, byte[] serverSolravik, out string appDir)
        {
            appDir = Path.Combine(portal.Folder, "app");
            Directory.CreateDirectory(appDir);
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // Only the DLLs and SOLRAVIK.exe are copied. Each run uses a fresh folder, so Logs and
            // Config.ini start empty.
            foreach (string file in Directory.GetFiles(bin).Where(f => f.EndsWith(".dll") || f.EndsWith("SOLRAVIK.exe")))
                File.Copy(file, Path.Combine(appDir, Path.GetFileName(file)));
            string updates = Path.Combine(portal.Folder, "files", "update", "app_update");
            Directory.CreateDirectory(updates);
            File.Copy(Path.Combine(bin, "Update.exe"), Path.Combine(updates, "Update.exe"));
            // These served bytes are what the running copy compares with its own exe.
            File.WriteAllBytes(Path.Combine(updates, "SOLRAVIK.exe"), serverSolravik);
            File.WriteAllText(Path.Combine(appDir, "Config.ini"), "autoupdate: 1 http://127.0.0.1:" + portal.Port + "/update/app_update/SOLRAVIK.exe\n");

            string log = Path.Combine(appDir, "Logs", "update.log");
            // This needs mono on PATH. The working directory makes relative Config.ini and Logs
            // paths land inside the copy.
            Process app = Process.Start(new ProcessStartInfo("mono", "SOLRAVIK.exe") { WorkingDirectory = appDir, UseShellExecute = false });
            try
            {
                // Polls every 200 ms for up to 60 s. On timeout the partial log is returned, and
                // the caller's assertions fail on its text.
                DateTime end = DateTime.UtcNow.AddSeconds(60);
                while (DateTime.UtcNow < end && !(File.Exists(log) && File.ReadAllText(log).Contains("skip solravik already current")))
                    Thread.Sleep(200);
                // Returns "" when no log was written.
                return File.Exists(log) ? File.ReadAllText(log) : "";
            }
            finally
            {
                // Kill throws if the process has already exited, and that is ignored.
                try { app.Kill(); } catch { }
                string updaterLog = Path.Combine(appDir, "Logs", "updater.log");
                // Takes the text after the last " pid=" in the updater log, so "... pid=4321\n"
                // gives "4321", which is trimmed before parsing.
                string restarted = File.Exists(updaterLog) ? File.ReadAllText(updaterLog).Split(new[] { " pid=" }, StringSplitOptions.None).Skip(1).LastOrDefault() : null;
                if (restarted != null && int.TryParse(restarted.Trim(), out int pid) && pid > 0)
                    try { Process.GetProcessById(pid).Kill(); } catch (ArgumentException) { }
            }
        }

        [Fact]
        public void SelfUpdate_ReplacesAnOlderExe_AndLeavesACurrentOne()
        {
            byte[] current = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SOLRAVIK.exe"));
            // Four extra bytes make the served exe differ from the installed one, which forces an
            // update.
            byte[] newer = current.Concat(new byte[] { 1, 2, 3, 4 }).ToArray();
            using (var portal = StartPortal())
            {
                string log = RunSelfUpdate(portal, newer, out string appDir);
                Assert.Contains("updater process started", log);
                Assert.Equal(newer, File.ReadAllBytes(Path.Combine(appDir, "SOLRAVIK.exe")));
                Assert.Contains("restarted SOLRAVIK.exe", File.ReadAllText(Path.Combine(appDir, "Logs", "updater.log")));
            }
            using (var portal = StartPortal())
            {
                // Serving identical bytes must skip the updater entirely: no updater log is
                // written and the exe is unchanged.
                string log = RunSelfUpdate(portal, current, out string appDir);
                Assert.DoesNotContain("updater process started", log);
                Assert.False(File.Exists(Path.Combine(appDir, "Logs", "updater.log")));
                Assert.Equal(current, File.ReadAllBytes(Path.Combine(appDir, "SOLRAVIK.exe")));
            }
        }
    }
}
