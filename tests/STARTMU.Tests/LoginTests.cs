using System.IO;
using System.Windows.Forms;
using START_MU;
using Xunit;

namespace STARTMU.Tests
{
    public class LoginTests : StartmuTestBase
    {
        /// <summary>
        /// Shows the form before filling it so its controls exist, and sets the private text boxes
        /// by reflection. The caller then awaits LoginAsync itself.
        /// </summary>
        private static ServerLoginForm TypeLogin(string email, string password)
        {
            var form = new ServerLoginForm();
            form.Show();
            UiHarness.Field<TextBox>(form, "txtEmail").Text = email;
            UiHarness.Field<TextBox>(form, "txtPassword").Text = password;
            return form;
        }

        [Fact]
        public void GoodPassword_SavesSession_AndRestartPassesOnTheSavedSession()
        {
            using (new PortalFixture(PortalFixture.Account()))
            {
                UiHarness.Run(async ui =>
                {
                    // Typed in upper case on purpose. Email below must come back lower-cased.
                    var form = TypeLogin("DEMO@example.com", "demo123");
                    await UiHarness.Call(form, "LoginAsync");

                    Assert.Equal(DialogResult.OK, form.DialogResult);
                    Assert.Equal("demo@example.com", ServerAuthState.Email);
                    Assert.Equal(ServerRegistration.GetLocalHardwareCode(), ServerAuthState.Hwid);
                    // The email must not appear as plain text in the settings file.
                    Assert.DoesNotContain("demo@example.com", File.ReadAllText(SettingIni));
                    // The portal fixture's account is expected to log its role line into the first
                    // file under Log.
                    Assert.Contains("admin phanquyen=50", File.ReadAllText(Directory.GetFiles(Path.Combine(BaseDir, "Log"))[0]));

                    // Next start: the saved session is checked again when the form shows.
                    var restart = new ServerLoginForm();
                    restart.Show();
                    await UiHarness.Until(() => restart.DialogResult == DialogResult.OK);
                    Assert.Empty(ui.DialogTexts);
                });
            }
        }

        [Fact]
        public void WrongPassword_ShowsTheError_AndTheGateStaysShut()
        {
            using (new PortalFixture(PortalFixture.Account()))
            {
                UiHarness.Run(async ui =>
                {
                    var form = TypeLogin("demo@example.com", "wrong");
                    await UiHarness.Call(form, "LoginAsync");

                    Assert.NotEqual(DialogResult.OK, form.DialogResult);
                    // Matches the exact Vietnamese message, since the default language here is vi.
                    Assert.Contains("Tài khoản hoặc mật khẩu không đúng.", ui.AllDialogText());
                    Assert.False(ServerAuthState.HasSession);
                });
            }
        }

        [Fact]
        public void SavedSessionThePortalRefuses_IsCleared()
        {
            using (new PortalFixture(PortalFixture.Account()))
            {
                // A session is stored before any form exists, with a token the portal refuses.
                ServerAuthState.Save("demo@example.com", "stale-token", ServerRegistration.GetLocalHardwareCode(), "vi");
                UiHarness.Run(async ui =>
                {
                    var form = new ServerLoginForm();
                    form.Show();
                    await UiHarness.Until(() => !ServerAuthState.HasSession);
                    Assert.NotEqual(DialogResult.OK, form.DialogResult);
                });
                // Load failing proves the session was removed from storage, not only from memory.
                Assert.False(ServerAuthState.Load());
            }
        }
    }
}
