/*
 * Provides a Windows Forms window for looking up game accounts and characters in a SQL Server
 * database and adding or removing them from a blacklist file. The connection string is built from
 * Setting.ini plus the database name typed in the top bar, and each grid reload queries the
 * database again. It also reads the blacklist file and per-account or per-character violation
 * totals. Block and unlock actions go through the owning UC_Connect, and the affected grids are
 * then reloaded so the status columns reflect the file. Text read from the database passes through
 * a scoring step that picks the most readable of several encoding guesses, so non-Latin names
 * display correctly.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace START_MU
{
    /// <summary>
    /// Sealed form built entirely in code by BuildUi; the three grids and the search boxes are
    /// fields so the load and action methods can reach them after construction.
    /// </summary>
    public sealed class frmAccountCharacterBlock : Form
    {
        /// <summary>
        /// Receives every block and unlock request; this form only reads the blacklist file and
        /// never writes it.
        /// </summary>
        private readonly UC_Connect owner;
        /// <summary>
        /// All database and path settings come from this file next to the executable, through
        /// ReadIni.
        /// </summary>
        private readonly string settingIniPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Setting.ini");
        /// <summary>
        /// Read on every LoadBlocks and IsBlocked call, so changes made through the owner show up
        /// on the next reload.
        /// </summary>
        private readonly string blacklistFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Block", "blacklist.txt");
        private TextBox txtDatabase;
        private TextBox txtAccountSearch;
        private TextBox txtCharacterSearch;
        private Label lblDbStatus;
        private DataGridView dgvAccounts;
        private DataGridView dgvCharacters;
        private DataGridView dgvBlocks;

        /// <summary>
        /// The owner must be non-null, because the block and unlock handlers call it without a
        /// check.
        /// </summary>
        public frmAccountCharacterBlock(UC_Connect owner)
        {
            this.owner = owner;
            BuildUi();
        }

        /// <summary>
        /// txtDatabase is assigned before the tabs are built, so BuildSqlServerConnectionString can
        /// read it during any load triggered while the tabs are being built.
        /// </summary>
        private void BuildUi()
        {
            Text = Lang.T("AccountCharacterBlock");
            Icon = START_MU.Properties.Resources.logo;
            StartPosition = FormStartPosition.CenterParent;
            Size = new Size(920, 520);
            MinimumSize = new Size(820, 460);
            Font = Lang.UiFont(9F, FontStyle.Regular);

            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 46, Padding = new Padding(8), WrapContents = false };
            // Prefilled from Setting.ini; the value is saved back only after a successful
            // ConnectAndLoad.
            txtDatabase = new TextBox { Width = 180, Text = GetDefaultAccountDatabase() };
            var connect = new Button { Text = Lang.T("ConnectDatabase"), Width = 95, Height = 24 };
            connect.Click += (s, e) => ConnectAndLoad();
            lblDbStatus = new Label { AutoSize = true, Margin = new Padding(10, 6, 0, 0), ForeColor = Color.DarkGreen };
            top.Controls.Add(new Label { Text = Lang.T("AccountDatabase"), AutoSize = true, Margin = new Padding(0, 6, 5, 0) });
            top.Controls.Add(txtDatabase);
            top.Controls.Add(connect);
            top.Controls.Add(lblDbStatus);

            var tabs = new TabControl { Dock = DockStyle.Fill };
            tabs.TabPages.Add(BuildAccountTab());
            tabs.TabPages.Add(BuildCharacterTab());
            tabs.TabPages.Add(BuildBlockTab());

            // Adding the Fill tab control before the Top panel lets the panel keep its strip while
            // the tabs fill what remains.
            Controls.Add(tabs);
            Controls.Add(top);
        }

        /// <summary>
        /// The button captioned Delete calls UnlockSelectedAccount, which removes the account from
        /// the blacklist instead of deleting any database rows.
        /// </summary>
        private TabPage BuildAccountTab()
        {
            var tab = new TabPage(Lang.T("Account"));
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 42, Padding = new Padding(8), WrapContents = false };
            txtAccountSearch = new TextBox { Width = 185 };
            var search = new Button { Text = Lang.T("Search"), Width = 90 };
            search.Click += (s, e) => LoadAccounts();
            var block = new Button { Text = Lang.T("BlockAccount"), Width = 120, BackColor = Color.Firebrick, ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
            block.Click += (s, e) => BlockSelectedAccount();
            var unlock = new Button { Text = Lang.T("Delete"), Width = 90, BackColor = Color.MistyRose, FlatStyle = FlatStyle.Flat };
            unlock.Click += (s, e) => UnlockSelectedAccount();
            top.Controls.Add(new Label { Text = Lang.T("Account"), AutoSize = true, Margin = new Padding(0, 6, 5, 0) });
            top.Controls.Add(txtAccountSearch);
            top.Controls.Add(search);
            top.Controls.Add(block);
            top.Controls.Add(unlock);

            // Column names are used as keys by the action methods (Cells["Account"]), so renaming
            // one here breaks those lookups.
            dgvAccounts = CreateGrid();
            dgvAccounts.Columns.Add("Account", Lang.T("Account"));
            dgvAccounts.Columns.Add("Characters", Lang.T("Character"));
            dgvAccounts.Columns.Add("Blocked", Lang.T("BlockedStatus"));
            dgvAccounts.Columns.Add("Violations", Lang.T("ViolationTotal"));
            tab.Controls.Add(dgvAccounts);
            tab.Controls.Add(top);
            return tab;
        }

        private TabPage BuildCharacterTab()
        {
            var tab = new TabPage(Lang.T("Character"));
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 42, Padding = new Padding(8), WrapContents = false };
            txtCharacterSearch = new TextBox { Width = 185 };
            var search = new Button { Text = Lang.T("Search"), Width = 90 };
            search.Click += (s, e) => LoadCharacters();
            var block = new Button { Text = Lang.T("BlockCharacter"), Width = 120, BackColor = Color.Maroon, ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
            block.Click += (s, e) => BlockSelectedCharacter();
            var unlock = new Button { Text = Lang.T("Delete"), Width = 90, BackColor = Color.MistyRose, FlatStyle = FlatStyle.Flat };
            unlock.Click += (s, e) => UnlockSelectedCharacter();
            top.Controls.Add(new Label { Text = Lang.T("Character"), AutoSize = true, Margin = new Padding(0, 6, 5, 0) });
            top.Controls.Add(txtCharacterSearch);
            top.Controls.Add(search);
            top.Controls.Add(block);
            top.Controls.Add(unlock);

            // The Character column name is the key read by BlockSelectedCharacter and
            // UnlockSelectedCharacter.
            dgvCharacters = CreateGrid();
            dgvCharacters.Columns.Add("Account", Lang.T("Account"));
            dgvCharacters.Columns.Add("Character", Lang.T("Character"));
            dgvCharacters.Columns.Add("Blocked", Lang.T("BlockedStatus"));
            dgvCharacters.Columns.Add("Violations", Lang.T("ViolationTotal"));
            tab.Controls.Add(dgvCharacters);
            tab.Controls.Add(top);
            return tab;
        }

        /// <summary>
        /// Unlike the other tabs, this one fills its grid immediately, since it needs only the
        /// local file and no database.
        /// </summary>
        private TabPage BuildBlockTab()
        {
            var tab = new TabPage(Lang.T("BlockList"));
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 42, Padding = new Padding(8), WrapContents = false };
            var unlock = new Button { Text = Lang.T("UnlockIp"), Width = 110, BackColor = Color.Teal, ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
            unlock.Click += (s, e) => UnlockSelectedBlock();
            top.Controls.Add(unlock);

            dgvBlocks = CreateGrid();
            dgvBlocks.Columns.Add("Type", Lang.T("Type"));
            dgvBlocks.Columns.Add("Value", Lang.T("Value"));
            dgvBlocks.Columns.Add("UpdatedAt", Lang.T("UpdatedAt"));
            tab.Controls.Add(dgvBlocks);
            tab.Controls.Add(top);
            // Must run after dgvBlocks is assigned, because LoadBlocks clears and fills that
            // field.
            LoadBlocks();
            return tab;
        }

        /// <summary>
        /// Read-only, full-row selection means CurrentRow always identifies one whole record for
        /// the action buttons.
        /// </summary>
        private DataGridView CreateGrid()
        {
            return new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                RowHeadersVisible = false,
                ReadOnly = true,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                BackgroundColor = Color.White
            };
        }

        /// <summary>
        /// Rows from the query are grouped case-insensitively by account, so (a, X), (A, Y) and (a,
        /// empty) become one row "a" with characters "X, Y". Blank names are dropped and the list
        /// is capped at 20 distinct names.
        /// </summary>
        private void LoadAccounts()
        {
            dgvAccounts.Rows.Clear();
            foreach (var grouped in QueryAccountCharacters(txtAccountSearch.Text, "").GroupBy(x => x.Account, StringComparer.OrdinalIgnoreCase).OrderBy(x => x.Key))
            {
                string account = grouped.Key;
                string characters = string.Join(", ", grouped.Select(x => x.Character).Where(x => !string.IsNullOrWhiteSpace(x)).Distinct().Take(20));
                // An empty character argument asks for the account's violation total without
                // narrowing by character.
                int violations = GetViolationCount(account, "");
                dgvAccounts.Rows.Add(account, characters, IsBlocked("ACCOUNT", account) ? Lang.T("BlockedStatus") : "", violations);
            }
        }

        /// <summary>
        /// Lists one grid row per query row, so an account with no characters appears with an empty
        /// character cell.
        /// </summary>
        private void LoadCharacters()
        {
            dgvCharacters.Rows.Clear();
            foreach (var item in QueryAccountCharacters("", txtCharacterSearch.Text))
            {
                int violations = GetViolationCount(item.Account, item.Character);
                // Characters are checked under the CHAR type and accounts under ACCOUNT, so the
                // same text can be blocked under one type and not the other.
                dgvCharacters.Rows.Add(item.Account, item.Character, IsBlocked("CHAR", item.Character) ? Lang.T("BlockedStatus") : "", violations);
            }
        }

        private IEnumerable<(string Account, string Character)> QueryAccountCharacters(string accountFilter, string characterFilter)
        {
            if (!IsSqlServerEngine())
            {
                MessageBox.Show("Engine is not SqlServer.", Lang.T("Error"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return Enumerable.Empty<(string, string)>();
            }

            var rows = new List<(string, string)>();
            try
            {
                using (var conn = new SqlConnection(BuildSqlServerConnectionString()))
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = @"
                    SELECT TOP 500
                        ac.Id AS AccountId,
                        CONVERT(VARBINARY(256), ac.Id) AS AccountIdBytes,
                        SQL_VARIANT_PROPERTY(ac.Id, 'BaseType') AS AccountIdType,
                        ch.Name AS CharacterName,
                        CONVERT(VARBINARY(256), ch.Name) AS CharacterNameBytes,
                        SQL_VARIANT_PROPERTY(ch.Name, 'BaseType') AS CharacterNameType
                    FROM AccountCharacter ac
                    LEFT JOIN [Character] ch ON ch.AccountID = ac.Id
                    WHERE (@account = '' OR ac.Id LIKE @accountLike)
                      AND (@character = '' OR ch.Name LIKE @characterLike)
                    ORDER BY ac.Id, ch.Name";
                    // Trimming here keeps the empty-string test and the LIKE pattern consistent,
                    // so whitespace-only input counts as no filter.
                    cmd.Parameters.AddWithValue("@account", (accountFilter ?? "").Trim());
                    cmd.Parameters.AddWithValue("@character", (characterFilter ?? "").Trim());
                    cmd.Parameters.AddWithValue("@accountLike", "%" + (accountFilter ?? "").Trim() + "%");
                    cmd.Parameters.AddWithValue("@characterLike", "%" + (characterFilter ?? "").Trim() + "%");
                    conn.Open();
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Each text column is also fetched as raw bytes with its base type, so
                            // DecodeSqlText can re-decode names the driver text got wrong.
                            string account = DecodeSqlText(reader["AccountId"], reader["AccountIdBytes"], reader["AccountIdType"]);
                            string character = DecodeSqlText(reader["CharacterName"], reader["CharacterNameBytes"], reader["CharacterNameType"]);
                            rows.Add((account, character));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Lang.T("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return rows;
        }

        /// <summary>
        /// Runs a one-row probe of both tables before anything else. Only when it succeeds is the
        /// database name saved and all three grids reloaded. Any failure turns the status label red
        /// and leaves the earlier grid contents untouched.
        /// </summary>
        private void ConnectAndLoad()
        {
            if (!IsSqlServerEngine())
            {
                MessageBox.Show("Engine is not SqlServer.", Lang.T("Error"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                using (var conn = new SqlConnection(BuildSqlServerConnectionString()))
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = @"
SELECT TOP 1 ac.Id
FROM AccountCharacter ac
LEFT JOIN [Character] ch ON ch.AccountID = ac.Id";
                    conn.Open();
                    cmd.ExecuteScalar();
                }
                SaveAccountDatabase();
                lblDbStatus.ForeColor = Color.DarkGreen;
                lblDbStatus.Text = Lang.T("ConnectOk");
                LoadAccounts();
                LoadCharacters();
                LoadBlocks();
            }
            catch (Exception ex)
            {
                lblDbStatus.ForeColor = Color.Firebrick;
                lblDbStatus.Text = Lang.T("ConnectFail");
                MessageBox.Show(ex.Message, Lang.T("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The port is joined with a comma, giving the SQL Server "host,port" form, and it is left
        /// out when blank. A blank database name falls back to MuOnline. A blank user switches to
        /// Windows integrated security, and the password is then ignored.
        /// </summary>
        private string BuildSqlServerConnectionString()
        {
            string ip = ReadIni("Database", "IP", "127.0.0.1");
            string port = ReadIni("Database", "Port", "");
            string user = ReadIni("Database", "User", "");
            string pass = ReadIni("Database", "Pass", "");
            // txtDatabase is null only before BuildUi has created it; in that case the value comes
            // from the same logic that prefills the box.
            string database = txtDatabase == null ? GetDefaultAccountDatabase() : txtDatabase.Text.Trim();
            if (string.IsNullOrWhiteSpace(database)) database = "MuOnline";

            string server = string.IsNullOrWhiteSpace(port) ? ip : ip + "," + port;
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = server,
                InitialCatalog = database,
                ConnectTimeout = 10,
                TrustServerCertificate = true
            };
            if (string.IsNullOrWhiteSpace(user))
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = user;
                builder.Password = pass ?? "";
            }
            return builder.ConnectionString;
        }

        /// <summary>
        /// Prefers Database/DBName, otherwise the first non-blank entry of the comma list in
        /// Backup/Databases, so " ,DbA,DbB" gives "DbA". It falls back to MuOnline when neither
        /// yields a name.
        /// </summary>
        private string GetDefaultAccountDatabase()
        {
            string configured = ReadIni("Database", "DBName", "");
            if (!string.IsNullOrWhiteSpace(configured)) return configured.Trim();
            string first = ReadIni("Backup", "Databases", "MuOnline")
                .Split(',')
                .Select(x => x.Trim())
                .FirstOrDefault(x => !string.IsNullOrWhiteSpace(x));
            return string.IsNullOrWhiteSpace(first) ? "MuOnline" : first;
        }

        /// <summary>
        /// Blank names are never written, so a cleared box cannot erase the stored DBName.
        /// </summary>
        private void SaveAccountDatabase()
        {
            string database = txtDatabase == null ? "" : txtDatabase.Text.Trim();
            if (string.IsNullOrWhiteSpace(database)) return;
            Utf8Ini.WriteValue(settingIniPath, "Database", "DBName", database);
        }

        /// <summary>
        /// An empty Engine key falls back to the EngineSqlServer flag, where only "1" counts.
        /// "SqlServer" and "SQL Server" are accepted in any letter case.
        /// </summary>
        private bool IsSqlServerEngine()
        {
            string engine = ReadIni("Backup", "Engine", "");
            if (string.IsNullOrWhiteSpace(engine)) engine = ReadIni("Backup", "EngineSqlServer", "0") == "1" ? "SqlServer" : "";
            return engine.Equals("SqlServer", StringComparison.OrdinalIgnoreCase) || engine.Equals("SQL Server", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The log root defaults to a ViolationLog folder beside the executable, and the result is
        /// the sum of Total over every summary entry returned.
        /// </summary>
        private int GetViolationCount(string account, string character)
        {
            string root = ReadIni("System", "ViolationLogPath", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ViolationLog"));
            return ViolationLogStore.ReadSummary(root, account, character, null, null).Sum(x => x.Total);
        }

        /// <summary>
        /// The file is reread each time, so the grid reflects changes made through the owner after
        /// each action.
        /// </summary>
        private void LoadBlocks()
        {
            dgvBlocks.Rows.Clear();
            foreach (ListFileEntry entry in BlacklistStore.Load(blacklistFile))
                dgvBlocks.Rows.Add(entry.Type, entry.Value, entry.UpdatedAt.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        /// <summary>
        /// Blank values are never reported as blocked. The type is normalised the same way the
        /// store does, and the value is matched trimmed and case-insensitively. The file is loaded
        /// again on each call, so LoadAccounts and LoadCharacters read it once per grid row.
        /// </summary>
        private bool IsBlocked(string type, string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return false;
            string t = BlacklistStore.NormalizeType(type);
            return BlacklistStore.Load(blacklistFile).Any(x => x.Type == t && string.Equals(x.Value, value.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Reloading afterwards uses the current search text, so the refreshed grid keeps the same
        /// filter.
        /// </summary>
        private void BlockSelectedAccount()
        {
            if (dgvAccounts.CurrentRow == null) return;
            string account = Convert.ToString(dgvAccounts.CurrentRow.Cells["Account"].Value);
            owner.BlockAccount(account);
            LoadAccounts();
            LoadBlocks();
        }

        private void BlockSelectedCharacter()
        {
            if (dgvCharacters.CurrentRow == null) return;
            string character = Convert.ToString(dgvCharacters.CurrentRow.Cells["Character"].Value);
            owner.BlockCharacter(character);
            LoadCharacters();
            LoadBlocks();
        }

        /// <summary>
        /// UnlockValue receives only the value and no type, unlike the separate block methods for
        /// accounts and characters.
        /// </summary>
        private void UnlockSelectedAccount()
        {
            if (dgvAccounts.CurrentRow == null) return;
            string account = Convert.ToString(dgvAccounts.CurrentRow.Cells["Account"].Value);
            owner.UnlockValue(account);
            LoadAccounts();
            LoadBlocks();
        }

        private void UnlockSelectedCharacter()
        {
            if (dgvCharacters.CurrentRow == null) return;
            string character = Convert.ToString(dgvCharacters.CurrentRow.Cells["Character"].Value);
            owner.UnlockValue(character);
            LoadCharacters();
            LoadBlocks();
        }

        /// <summary>
        /// Uses the Value column of the blacklist grid, so any entry type can be removed from this
        /// tab.
        /// </summary>
        private void UnlockSelectedBlock()
        {
            if (dgvBlocks.CurrentRow == null) return;
            string value = Convert.ToString(dgvBlocks.CurrentRow.Cells["Value"].Value);
            owner.UnlockValue(value);
            LoadBlocks();
        }

        /// <summary>
        /// Falls back to the driver's text when bytes are missing or empty. Bytes of nchar or
        /// nvarchar type are decoded as UTF-16 little-endian, and other bytes go through
        /// BestDecodedText. Any exception during decoding falls back to the repaired driver text.
        /// </summary>
        private string DecodeSqlText(object textValue, object bytesValue, object typeValue)
        {
            string text = textValue == null || textValue == DBNull.Value ? "" : Convert.ToString(textValue);
            if (bytesValue == null || bytesValue == DBNull.Value) return RepairSqlText(text);
            byte[] bytes = bytesValue as byte[];
            if (bytes == null || bytes.Length == 0) return RepairSqlText(text);

            string type = Convert.ToString(typeValue ?? "").ToLowerInvariant();
            try
            {
                if (type.Contains("nchar") || type.Contains("nvarchar"))
                    return RepairSqlText(Encoding.Unicode.GetString(bytes).TrimEnd('\0'));
                return BestDecodedText(bytes, text);
            }
            catch
            {
                return RepairSqlText(text);
            }
        }

        /// <summary>
        /// Candidates are tried in order: driver text, strict UTF-8, code pages 54936 and 936, the
        /// system default code page, and the repaired driver text. The highest TextQualityScore
        /// wins. The ordering is stable, so on a tie the earlier candidate, normally the driver
        /// text, is kept.
        /// </summary>
        private string BestDecodedText(byte[] bytes, string fallback)
        {
            var candidates = new List<string>();
            AddCandidate(candidates, fallback);
            // The throwing UTF-8 decoder fails on invalid byte sequences, so TryAddDecoded drops
            // that guess rather than adding replacement characters.
            TryAddDecoded(candidates, bytes, new UTF8Encoding(false, true));
            TryAddDecoded(candidates, bytes, Encoding.GetEncoding(54936));
            TryAddDecoded(candidates, bytes, Encoding.GetEncoding(936));
            TryAddDecoded(candidates, bytes, Encoding.Default);
            string repaired = RepairSqlText(fallback);
            AddCandidate(candidates, repaired);

            return candidates
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .OrderByDescending(TextQualityScore)
                .FirstOrDefault() ?? fallback;
        }

        /// <summary>
        /// A decoding failure simply adds no candidate, leaving the others to compete.
        /// </summary>
        private void TryAddDecoded(List<string> candidates, byte[] bytes, Encoding encoding)
        {
            try { AddCandidate(candidates, encoding.GetString(bytes).TrimEnd('\0')); }
            catch { }
        }

        /// <summary>
        /// Trailing NULs from fixed-width columns are removed first, then blank values and exact
        /// duplicates are skipped.
        /// </summary>
        private void AddCandidate(List<string> candidates, string value)
        {
            value = (value ?? "").TrimEnd('\0');
            if (!string.IsNullOrWhiteSpace(value) && !candidates.Contains(value)) candidates.Add(value);
        }

        /// <summary>
        /// Attempts to undo a wrong decoding by turning the string back into bytes with one code
        /// page and decoding those bytes with another. Text shown one byte per character can then
        /// become the multi-byte text it came from. The unchanged input is added first and wins
        /// ties, and null or blank input is returned as is.
        /// </summary>
        private string RepairSqlText(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return value;
            var candidates = new List<string>();
            AddCandidate(candidates, value);
            TryRepairViaCodePage(candidates, value, 1252, Encoding.UTF8);
            TryRepairViaCodePage(candidates, value, 1252, Encoding.GetEncoding(54936));
            TryRepairViaCodePage(candidates, value, 1252, Encoding.GetEncoding(936));
            TryRepairViaCodePage(candidates, value, Encoding.Default.CodePage, Encoding.UTF8);
            TryRepairViaCodePage(candidates, value, Encoding.Default.CodePage, Encoding.GetEncoding(54936));
            return candidates.OrderByDescending(TextQualityScore).FirstOrDefault() ?? value;
        }

        /// <summary>
        /// Failures from either encoding are ignored, so a code page unavailable on the machine
        /// only removes that guess.
        /// </summary>
        private void TryRepairViaCodePage(List<string> candidates, string value, int sourceCodePage, Encoding targetEncoding)
        {
            try
            {
                byte[] bytes = Encoding.GetEncoding(sourceCodePage).GetBytes(value);
                AddCandidate(candidates, targetEncoding.GetString(bytes).TrimEnd('\0'));
            }
            catch { }
        }

        /// <summary>
        /// Scores readability per character. CJK ideographs earn 25, characters from U+00C0 to
        /// U+1EF9 earn 12, and other letters or digits earn 5. Whitespace, underscore and hyphen
        /// earn 1, '?' or a replacement character costs 50, and anything else costs 1. For example
        /// "ab?" scores 5 + 5 - 50 = -40, and "A_1" scores 11. Empty input returns int.MinValue so
        /// it always ranks last.
        /// </summary>
        private int TextQualityScore(string value)
        {
            if (string.IsNullOrEmpty(value)) return int.MinValue;
            int score = 0;
            foreach (char ch in value)
            {
                if (ch == '\uFFFD' || ch == '?') score -= 50;
                else if (ch >= 0x4E00 && ch <= 0x9FFF) score += 25;
                else if (ch >= 0x3400 && ch <= 0x4DBF) score += 25;
                else if (ch >= 0x00C0 && ch <= 0x1EF9) score += 12;
                else if (char.IsLetterOrDigit(ch)) score += 5;
                else if (char.IsWhiteSpace(ch) || ch == '_' || ch == '-') score += 1;
                else score -= 1;
            }

            string lower = value.ToLowerInvariant();
            // Extra penalties push down strings containing these accented Latin letters or
            // symbols, on top of the per-character score.
            if (lower.Contains("ã") || lower.Contains("â") || lower.Contains("ä") || lower.Contains("å") || lower.Contains("æ")) score -= 25;
            if (value.Contains("°") || value.Contains("µ") || value.Contains("¥") || value.Contains("�")) score -= 20;
            return score;
        }

        /// <summary>
        /// Every setting lookup goes through Utf8Ini against Setting.ini, and the default is used
        /// when the key is missing.
        /// </summary>
        private string ReadIni(string section, string key, string defaultValue)
        {
            return Utf8Ini.ReadValue(settingIniPath, section, key, defaultValue);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // frmAccountCharacterBlock
            // 
            ClientSize = new Size(284, 261);
            Name = "frmAccountCharacterBlock";
            Load += new EventHandler(frmAccountCharacterBlock_Load);
            ResumeLayout(false);
        }

        private void frmAccountCharacterBlock_Load(object sender, EventArgs e)
        {
        }
    }
}
