using System.IO;
using System.Linq;
using System.Windows.Forms;
using START_MU;
using Xunit;

namespace STARTMU.Tests
{
    public class AccountBlockTests : StartmuTestBase
    {
        /// <summary>
        /// This is read once per test class. Each test starts its own fixture server from this
        /// data.
        /// </summary>
        private static readonly string GameDb = File.ReadAllText(Path.Combine(PortalFixture.RepoRoot(), "stubs", "sqlserver", "gamedb.json"));

        private static void SetDatabase(int port, string password, bool sqlServer = true)
        {
            Utf8Ini.WriteValue(SettingIni, "Database", "IP", "127.0.0.1");
            Utf8Ini.WriteValue(SettingIni, "Database", "Port", port.ToString());
            Utf8Ini.WriteValue(SettingIni, "Database", "User", "sa");
            Utf8Ini.WriteValue(SettingIni, "Database", "Pass", password);
            // Any engine other than SqlServer makes the form refuse to connect, as the second test
            // shows.
            Utf8Ini.WriteValue(SettingIni, "Backup", "Engine", sqlServer ? "SqlServer" : "MySql");
        }

        /// <summary>
        /// The block form with the main form's connect page as its owner, as the page's button
        /// opens it, connected to the stand-in's database.
        /// </summary>
        private static frmAccountCharacterBlock OpenAndConnect()
        {
            var main = new Form1();
            main.Show();
            // Single() requires the main form to host exactly one UC_Connect.
            var form = new frmAccountCharacterBlock(UiHarness.All(main).OfType<UC_Connect>().Single());
            form.Show();
            UiHarness.Call(form, "ConnectAndLoad");
            return form;
        }

        private static DataGridView Grid(Form form, string name)
        {
            // The grids are private fields. A renamed field makes GetField return null, and
            // GetValue then throws.
            return (DataGridView)typeof(frmAccountCharacterBlock).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(form);
        }

        private static string[] Column(DataGridView grid, int column)
        {
            // Appending "" turns null cell values into empty strings.
            return grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[column].Value + "").ToArray();
        }

        [Fact]
        public void ListFilterBlockAndUnlock_AgainstTheSqlServerStandIn()
        {
            using (var sql = new PortalFixture("sqlserver/tds_server.py", GameDb))
            {
                SetDatabase(sql.Port, "StandIn#2026");
                UiHarness.Run(async ui =>
                {
                    frmAccountCharacterBlock form = OpenAndConnect();
                    // Accounts come in this order. Row 2 is player01, whose characters are joined
                    // with ", ".
                    Assert.Equal(new[] { "admin", "newbie", "player01", "player02" }, Column(Grid(form, "dgvAccounts"), 0));
                    Assert.Equal("DarkKnight, 战神", Grid(form, "dgvAccounts").Rows[2].Cells[1].Value);
                    Assert.Contains("战神", Column(Grid(form, "dgvCharacters"), 1));
                    // A successful connect writes DBName to Setting.ini; the failed connect in the
                    // next test leaves it empty.
                    Assert.Equal("MuOnline", Utf8Ini.ReadValue(SettingIni, "Database", "DBName"));

                    // Search ignores case: PLAYER0 matches player01 and player02, and knight
                    // matches DarkKnight.
                    UiHarness.Field<TextBox>(form, "txtAccountSearch").Text = "PLAYER0";
                    UiHarness.Call(form, "LoadAccounts");
                    Assert.Equal(new[] { "player01", "player02" }, Column(Grid(form, "dgvAccounts"), 0));
                    UiHarness.Field<TextBox>(form, "txtCharacterSearch").Text = "knight";
                    UiHarness.Call(form, "LoadCharacters");
                    Assert.Equal(new[] { "DarkKnight" }, Column(Grid(form, "dgvCharacters"), 1));

                    // After the filters, account row 1 is player02 and character row 0 is
                    // DarkKnight.
                    Grid(form, "dgvAccounts").CurrentCell = Grid(form, "dgvAccounts").Rows[1].Cells[0];
                    UiHarness.Call(form, "BlockSelectedAccount");
                    Grid(form, "dgvCharacters").CurrentCell = Grid(form, "dgvCharacters").Rows[0].Cells[0];
                    UiHarness.Call(form, "BlockSelectedCharacter");
                    Assert.Equal(Lang.T("BlockedStatus"), Grid(form, "dgvAccounts").Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == "player02").Cells[2].Value);
                    // Blocks list the type then the value, in the order they were made.
                    Assert.Equal(new[] { "ACCOUNT|player02", "CHAR|DarkKnight" }, Column(Grid(form, "dgvBlocks"), 0).Zip(Column(Grid(form, "dgvBlocks"), 1), (t, v) => t + "|" + v));

                    Grid(form, "dgvBlocks").CurrentCell = Grid(form, "dgvBlocks").Rows[0].Cells[0];
                    // Unlocking the account row leaves only the character block, and no dialog
                    // appears at any point.
                    UiHarness.Call(form, "UnlockSelectedBlock");
                    Assert.Equal(new[] { "DarkKnight" }, Column(Grid(form, "dgvBlocks"), 1));
                    Assert.Empty(ui.DialogTexts);
                    await UiHarness.Until(() => true);
                });
            }
        }

        [Fact]
        public void WrongPasswordOrOtherEngine_IsRefusedWithTheFormsMessage()
        {
            using (var sql = new PortalFixture("sqlserver/tds_server.py", GameDb))
            {
                SetDatabase(sql.Port, "wrong");
                UiHarness.Run(async ui =>
                {
                    frmAccountCharacterBlock form = OpenAndConnect();
                    // The server's login error text reaches the dialog unchanged.
                    Assert.Contains("Login failed for user 'sa'.", ui.AllDialogText());
                    Assert.Equal(Lang.T("ConnectFail"), UiHarness.Field<Label>(form, "lblDbStatus").Text);
                    Assert.Equal("", Utf8Ini.ReadValue(SettingIni, "Database", "DBName"));

                    // With the right password but the MySql engine, the form refuses before
                    // loading, so the grid stays empty.
                    SetDatabase(sql.Port, "StandIn#2026", sqlServer: false);
                    ui.DialogTexts.Clear();
                    UiHarness.Call(form, "ConnectAndLoad");
                    Assert.Contains("Engine is not SqlServer.", ui.AllDialogText());
                    Assert.Equal(0, Grid(form, "dgvAccounts").Rows.Count);
                    await UiHarness.Until(() => true);
                });
            }
        }
    }
}
