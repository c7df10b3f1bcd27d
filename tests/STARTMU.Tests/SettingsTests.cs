using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using START_MU;
using Xunit;

namespace STARTMU.Tests
{
    public class SettingsTests : StartmuTestBase
    {
        /// <summary>
        /// Same token in the portal account and the saved session, so the session is accepted.
        /// </summary>
        private const string Token = "tok-1";

        /// <summary>
        /// A null registeredHwid gives an account with no server registered.
        /// </summary>
        private static string Account(string registeredHwid)
        {
            // The session is already in the data file, as after a login.
            return PortalFixture.Account(registeredHwid).Replace("\"token\":\"\"", "\"token\":\"" + Token + "\"");
        }

        private static UC_Setting OpenSettings(out Form1 main)
        {
            // Saved before Form1 is built, so the main form opens already signed in.
            ServerAuthState.Save("demo@example.com", Token, ServerRegistration.GetLocalHardwareCode(), "vi");
            main = new Form1();
            main.Show();
            // Index 1 is the settings tab (the tabs read Connect, Settings).
            UiHarness.All(main).OfType<TabControl>().Single().SelectedIndex = 1;
            return UiHarness.All(main).OfType<UC_Setting>().Single();
        }

        [Fact]
        public void Save_WritesSettingIniOnlyForARegisteredServer()
        {
            // First pass: the server is not registered, so saving must be refused and the file
            // left without the title.
            using (new PortalFixture(Account(null)))
            {
                UiHarness.Run(async ui =>
                {
                    UC_Setting page = OpenSettings(out Form1 main);
                    UiHarness.Field<TextBox>(page, "txtServerTitle").Text = "My MU";
                    await UiHarness.Call(page, "SaveConfigAsync");
                    Assert.Contains("SERVER_NOT_REGISTERED", ui.AllDialogText());
                    Assert.DoesNotContain("Title=My MU", File.ReadAllText(SettingIni));
                });
            }

            // Second pass: registered to this machine's hardware code, so the save goes through.
            using (new PortalFixture(Account(ServerRegistration.GetLocalHardwareCode())))
            {
                UiHarness.Run(async ui =>
                {
                    UC_Setting page = OpenSettings(out Form1 main);
                    UiHarness.Field<TextBox>(page, "txtServerTitle").Text = "My MU";
                    UiHarness.Field<TextBox>(page, "txtPort").Text = "1433";
                    await UiHarness.Call(page, "SaveConfigAsync");

                    Assert.Contains("Đã cập nhật cài đặt.", ui.AllDialogText());
                    Assert.Equal("My MU", Utf8Ini.ReadValue(SettingIni, "Database", "Title"));
                    Assert.Equal("1433", Utf8Ini.ReadValue(SettingIni, "Database", "Port"));
                    // Language comes from the session's server value saved as "vi".
                    Assert.Equal("vi", Utf8Ini.ReadValue(SettingIni, "System", "Language"));
                    // The main window title is rebuilt from the new title and the session email.
                    Assert.Equal("START MU - My MU - demo@example.com", main.Text);

                    // A new page loads what was saved.
                    Assert.Equal("My MU", UiHarness.Field<TextBox>(new UC_Setting(), "txtServerTitle").Text);

                    // A language chosen after a save that wrote Language survives the page's redraw and is saved.
                    UiHarness.Field<Button>(page, "btnLangEn").PerformClick();
                    await UiHarness.Call(page, "SaveConfigAsync");
                    Assert.Equal("en", Utf8Ini.ReadValue(SettingIni, "System", "Language"));
                });
            }
        }

        /// <summary>
        /// No portal fixture here: switching language needs no network.
        /// </summary>
        [Fact]
        public void LanguageButtons_RedrawBothPages()
        {
            UiHarness.Run(async ui =>
            {
                UC_Setting page = OpenSettings(out Form1 main);
                UiHarness.Field<Button>(page, "btnLangEn").PerformClick();
                Assert.Equal("en", Lang.Current);
                Assert.Equal("SAVE SETTINGS", UiHarness.Field<Button>(page, "btnSaveSettings").Text);
                var tabs = UiHarness.All(main).OfType<TabPage>().Select(t => t.Text).ToList();
                Assert.Equal(new[] { "Connect", "Settings" }, tabs);

                UiHarness.Field<Button>(page, "btnLangZh").PerformClick();
                Assert.Equal("保存设置", UiHarness.Field<Button>(page, "btnSaveSettings").Text);
                // The first maintenance day is also translated.
                Assert.Equal("星期一", UiHarness.Field<ComboBox>(page, "cbMaintDay").Items[0]);
                await UiHarness.Until(() => true);
            });
        }

        [Fact]
        public void BackupBoxText_OpensTheSchedulePopup_AndOkTurnsItOnAndSaves()
        {
            UiHarness.Run(async ui =>
            {
                UC_Setting page = OpenSettings(out Form1 main);
                // Return false for other dialogs so the harness closes them. BeginInvoke lets the
                // popup's own message loop run the clicks.
                ui.OnDialog = popup =>
                {
                    GroupBox group = UiHarness.All(popup).OfType<GroupBox>().FirstOrDefault(g => g.Text == Lang.T("AutoBackup"));
                    if (group == null) return false;
                    popup.BeginInvoke((Action)(() =>
                    {
                        group.Controls.OfType<RadioButton>().Single(r => r.Text == Lang.T("Fixed")).Checked = true;
                        // 3 is expected to be saved as FixedTime "03:00".
                        group.Controls.OfType<NumericUpDown>().First().Value = 3;
                        ((Button)popup.AcceptButton).PerformClick();
                    }));
                    return true;
                };
                CheckBox backup = UiHarness.Field<CheckBox>(page, "chkBackup");
                // A click on the box's text, right of its check glyph.
                typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(backup, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 60, 10, 0) });
                await UiHarness.Until(() => true);

                Assert.True(backup.Checked);
                Assert.Equal("1", Utf8Ini.ReadValue(SettingIni, "Backup", "Enabled"));
                Assert.Equal("Fixed", Utf8Ini.ReadValue(SettingIni, "Backup", "Mode"));
                Assert.Equal("03:00", Utf8Ini.ReadValue(SettingIni, "Backup", "FixedTime"));
            });
        }

        [Fact]
        public void AntihackExceptionUpdate_StoresTheValueAtOnce()
        {
            UiHarness.Run(async ui =>
            {
                UC_Setting page = OpenSettings(out Form1 main);
                ui.OnDialog = popup =>
                {
                    // Lang.T makes the group title match whichever language is current.
                    GroupBox group = UiHarness.All(popup).OfType<GroupBox>().FirstOrDefault(g => g.Text == Lang.T("AntihackException"));
                    if (group == null) return false;
                    popup.BeginInvoke((Action)(() =>
                    {
                        // The spaces must be trimmed. Index 1 must store the type ACCOUNT.
                        group.Controls.OfType<TextBox>().Single().Text = "  PlayerOne ";
                        group.Controls.OfType<ComboBox>().Single().SelectedIndex = 1;
                        group.Controls.OfType<Button>().Single().PerformClick();
                        // Closed without OK: the value must already be stored by the button click.
                        popup.Close();
                    }));
                    return true;
                };
                typeof(UC_Setting).GetMethod("ShowFraudDetectPopup", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, null);
                await UiHarness.Until(() => true);

                Assert.Contains("Đã cập nhật ngoại lệ.", ui.AllDialogText());
                var entry = BlacklistStore.Load(AntihackExceptionStore.FilePath).Single();
                Assert.Equal("ACCOUNT", entry.Type);
                Assert.Equal("PlayerOne", entry.Value);
            });
        }

        [Fact]
        public void AuthState_RoundTripsThroughSettingIniEncrypted()
        {
            // " EN " must be stored trimmed and lower-cased as "en".
            ServerAuthState.Save("a@b.c", "tok", "HW-1", " EN ");
            string ini = File.ReadAllText(SettingIni);
            Assert.DoesNotContain("a@b.c", ini);
            Assert.Contains("Server=en", ini);

            Assert.True(ServerAuthState.Load());
            Assert.Equal("a@b.c", ServerAuthState.Email);
            Assert.Equal("tok", ServerAuthState.ToolToken);
            Assert.Equal("HW-1", ServerAuthState.Hwid);

            ServerAuthState.Clear();
            Assert.False(ServerAuthState.Load());
            // After Clear, Server falls back to "vi".
            Assert.Equal("vi", ServerAuthState.Server);

            Assert.Equal("secret", SecureConfig.Decrypt(SecureConfig.Encrypt("secret")));
            // Text that is not valid base64 is returned as it is, and an empty string encrypts to
            // an empty string.
            Assert.Equal("not base64!", SecureConfig.Decrypt("not base64!"));
            Assert.Equal("", SecureConfig.Encrypt(""));
        }
    }
}
