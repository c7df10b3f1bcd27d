/*
 * Edits a fixed table of 300 numbered text entries and moves it to and from two file kinds: UTF-8
 * text with one line per row, and a binary BMD layout made of a 12-byte header followed by
 * 260-byte entries, each masked with XOR. The open, save and save-as handlers choose the format
 * from the extension, treating anything other than .txt as BMD. They share currentFilePath, which
 * lets Save skip the dialog. The code page picked in the combo box drives both encoding and
 * decoding of BMD text, and changing it re-reads the current BMD file. BmdFileCrypto is a separate
 * keyed byte transform whose Decrypt undoes Encrypt.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace SOLRAVIK
{
    public class ToolBMDText : Form
    {
        private DataGridView dgvData;
        private Button btnOpen;
        private Button btnSave;
        private Button btnCheckLang;
        private TextBox txtSearch;
        private Label lblSearch;
        private Label lblCodePage;
        private ComboBox cbEncoding;
        private Panel topPanel;
        private MenuStrip menuStrip;
        private ToolStripMenuItem menuFile;
        private ToolStripMenuItem menuOpenFile;
        private ToolStripMenuItem menuSaveFile;
        private ToolStripMenuItem menuSaveAsFile;
        private ToolStripMenuItem menuExit;
        /// <summary>
        /// While true, cbEncoding_SelectedIndexChanged returns at once, so no reload can start
        /// inside LoadBmd; LoadBmd sets it and clears it in its finally block.
        /// </summary>
        private bool isLoadingEncodingSelection;

        /// <summary>
        /// Compared against the first uint32 of a BMD file, which BinaryReader reads little-endian;
        /// SaveBmd writes it back as the first four bytes.
        /// </summary>
        private const uint MUA1_HEADER = 0x4D554149;
        /// <summary>
        /// Each entry is a 4-byte ID followed by TEXT_SIZE text bytes, so 4 + 256 = 260.
        /// </summary>
        private const int ENTRY_SIZE = 260;
        private const int TEXT_SIZE = 256;
        /// <summary>
        /// The grid holds exactly this many rows; loads fill them in place and never add rows.
        /// </summary>
        private const int DEFAULT_ROW_COUNT = 300;

        /// <summary>
        /// Empty means no file is bound yet, and Save then falls through to Save As. It is set
        /// after a successful load, and by Save As before the write.
        /// </summary>
        private string currentFilePath = "";
        /// <summary>
        /// Each item starts with the numeric code page followed by a space; GetSelectedCodePage
        /// parses only that leading number, so the rest is just a label.
        /// </summary>
        private static readonly string[] EncodingItems = new string[]
        {
            "65001 UTF-8",
            "1200 UTF-16 LE",
            "1201 UTF-16 BE",
            "1258 Vietnamese",
            "1252 Western European",
            "1250 Central European",
            "1251 Cyrillic",
            "1253 Greek",
            "1254 Turkish",
            "1255 Hebrew",
            "1256 Arabic",
            "1257 Baltic",
            "874 Thai",
            "932 Japanese Shift-JIS",
            "936 Chinese Simplified GBK",
            "949 Korean",
            "950 Chinese Traditional Big5",
            "20127 US-ASCII",
            "28591 ISO-8859-1",
            "28592 ISO-8859-2",
            "28595 ISO-8859-5",
            "28597 ISO-8859-7",
            "28599 ISO-8859-9"
        };

        /// <summary>
        /// Rows are added after InitializeComponent because SetupDefaultRows needs the two grid
        /// columns created there.
        /// </summary>
        public ToolBMDText()
        {
            InitializeComponent();
            SetupDefaultRows();
        }

        private string GetLang(string key, string fallback = "")
        {
            return RuntimeState.GetLanguageString(key, fallback);
        }

        /// <summary>
        /// The Open and Save buttons reuse the menu handlers, so both routes behave the same. The
        /// Check button reports dgvData.RowCount, which also counts rows hidden by the search
        /// filter.
        /// </summary>
        private void InitializeComponent()
        {
            this.dgvData = new System.Windows.Forms.DataGridView();
            this.btnOpen = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCheckLang = new System.Windows.Forms.Button();
            this.txtSearch = new System.Windows.Forms.TextBox();
            this.lblSearch = new System.Windows.Forms.Label();
            this.lblCodePage = new System.Windows.Forms.Label();
            this.cbEncoding = new System.Windows.Forms.ComboBox();
            this.topPanel = new System.Windows.Forms.Panel();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.menuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOpenFile = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSaveFile = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSaveAsFile = new System.Windows.Forms.ToolStripMenuItem();
            this.menuExit = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.dgvData)).BeginInit();
            this.SuspendLayout();

            this.menuFile.Text = GetLang("STR_FILE", "Tệp");
            this.menuOpenFile.Text = GetLang("STR_OPEN", "Open");
            this.menuSaveFile.Text = GetLang("STR_SAVE", "Lưu");
            this.menuSaveAsFile.Text = GetLang("STR_SAVE_AS", "Lưu As");
            this.menuExit.Text = GetLang("STR_EXIT", "Thoát");

            this.menuOpenFile.Click += new System.EventHandler(this.menuOpenFile_Click);
            this.menuSaveFile.Click += new System.EventHandler(this.menuSaveFile_Click);
            this.menuSaveAsFile.Click += new System.EventHandler(this.menuSaveAsFile_Click);
            this.menuExit.Click += (s, e) => this.Close();

            this.menuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.menuOpenFile,
                this.menuSaveFile,
                this.menuSaveAsFile,
                new System.Windows.Forms.ToolStripSeparator(),
                this.menuExit
            });
            this.menuStrip.Items.Add(this.menuFile);
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(760, 24);

            this.topPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.topPanel.Height = 52;
            this.topPanel.BackColor = System.Drawing.Color.FromArgb(248, 250, 252);
            this.topPanel.Padding = new System.Windows.Forms.Padding(12, 10, 12, 8);

            StyleToolButton(this.btnOpen, new System.Drawing.Point(12, 11), new System.Drawing.Size(84, 28), GetLang("STR_OPEN", "Open"));
            this.btnOpen.Click += new System.EventHandler(this.menuOpenFile_Click);

            StyleToolButton(this.btnSave, new System.Drawing.Point(104, 11), new System.Drawing.Size(84, 28), GetLang("STR_SAVE_BUTTON", "Lưu lại"));
            this.btnSave.Click += new System.EventHandler(this.menuSaveFile_Click);

            StyleToolButton(this.btnCheckLang, new System.Drawing.Point(196, 11), new System.Drawing.Size(92, 28), GetLang("STR_CHECK_FILES", "Kiểm tra"));
            this.btnCheckLang.Click += (s, e) => MessageBox.Show(GetLang("STR_STATUS_COUNT", "Số lượng file: {0}").Replace("{0}", this.dgvData.RowCount.ToString()));

            this.lblSearch.AutoSize = true;
            this.lblSearch.Location = new System.Drawing.Point(316, 17);
            this.lblSearch.Text = GetLang("STR_SEARCH", "Tìm kiếm:");

            this.txtSearch.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            this.txtSearch.Location = new System.Drawing.Point(370, 13);
            this.txtSearch.Size = new System.Drawing.Size(170, 23);
            this.txtSearch.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtSearch.TextChanged += new System.EventHandler(this.txtSearch_TextChanged);

            this.lblCodePage.AutoSize = true;
            this.lblCodePage.Location = new System.Drawing.Point(552, 17);
            this.lblCodePage.Text = GetLang("STR_CODE_PAGE", "Code Page:");

            this.cbEncoding.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            this.cbEncoding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbEncoding.Location = new System.Drawing.Point(622, 13);
            this.cbEncoding.Size = new System.Drawing.Size(122, 23);
            this.cbEncoding.DropDownWidth = 220;
            this.cbEncoding.Items.AddRange(EncodingItems);
            this.cbEncoding.SelectedIndex = 0;
            this.cbEncoding.SelectedIndexChanged += new System.EventHandler(this.cbEncoding_SelectedIndexChanged);

            this.topPanel.Controls.Add(this.btnOpen);
            this.topPanel.Controls.Add(this.btnSave);
            this.topPanel.Controls.Add(this.btnCheckLang);
            this.topPanel.Controls.Add(this.lblSearch);
            this.topPanel.Controls.Add(this.txtSearch);
            this.topPanel.Controls.Add(this.lblCodePage);
            this.topPanel.Controls.Add(this.cbEncoding);

            this.dgvData.AllowUserToAddRows = false;
            this.dgvData.AllowUserToDeleteRows = false;
            this.dgvData.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.None;
            this.dgvData.BackgroundColor = System.Drawing.Color.White;
            this.dgvData.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgvData.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.SingleHorizontal;
            this.dgvData.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.dgvData.ColumnHeadersDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(244, 246, 248);
            this.dgvData.ColumnHeadersDefaultCellStyle.ForeColor = System.Drawing.Color.FromArgb(33, 43, 54);
            this.dgvData.ColumnHeadersDefaultCellStyle.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.dgvData.ColumnHeadersDefaultCellStyle.Padding = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.dgvData.ColumnHeadersDefaultCellStyle.SelectionBackColor = System.Drawing.Color.FromArgb(244, 246, 248);
            this.dgvData.ColumnHeadersDefaultCellStyle.SelectionForeColor = System.Drawing.Color.FromArgb(33, 43, 54);
            this.dgvData.ColumnHeadersHeight = 30;
            this.dgvData.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgvData.DefaultCellStyle.BackColor = System.Drawing.Color.White;
            this.dgvData.DefaultCellStyle.ForeColor = System.Drawing.Color.FromArgb(33, 43, 54);
            this.dgvData.DefaultCellStyle.Padding = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.dgvData.DefaultCellStyle.SelectionBackColor = System.Drawing.Color.FromArgb(0, 122, 204);
            this.dgvData.DefaultCellStyle.SelectionForeColor = System.Drawing.Color.White;
            this.dgvData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvData.EnableHeadersVisualStyles = false;
            this.dgvData.GridColor = System.Drawing.Color.FromArgb(224, 229, 235);
            this.dgvData.MultiSelect = true;
            this.dgvData.Name = "dgvData";
            this.dgvData.RowHeadersVisible = false;
            this.dgvData.RowTemplate.Height = 26;
            this.dgvData.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvData.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgvData_KeyDown);

            this.dgvData.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn
            {
                HeaderText = "ID",
                Name = "colId",
                ReadOnly = true,
                Width = 50,
                AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None,
                DefaultCellStyle = new System.Windows.Forms.DataGridViewCellStyle
                {
                    Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter,
                    BackColor = System.Drawing.Color.FromArgb(250, 251, 252),
                    ForeColor = System.Drawing.Color.FromArgb(33, 43, 54),
                    Padding = new System.Windows.Forms.Padding(0)
                },
                SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable
            });
            this.dgvData.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn
            {
                HeaderText = "Text",
                Name = "colText",
                AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill,
                SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable
            });

            this.ClientSize = new System.Drawing.Size(760, 520);
            this.Controls.Add(this.dgvData);
            this.Controls.Add(this.topPanel);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "ToolBMDText";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TEXT.BMD";
            this.Icon = Properties.Resources.logo;
            this.Load += new System.EventHandler(ToolBMDText_Load_2);
            ((System.ComponentModel.ISupportInitialize)(this.dgvData)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// UseVisualStyleBackColor is turned off so that the custom BackColor is shown on the flat
        /// button.
        /// </summary>
        private void StyleToolButton(Button button, Point location, Size size, string text)
        {
            button.Location = location;
            button.Size = size;
            button.Text = text;
            button.FlatStyle = FlatStyle.Flat;
            button.FlatAppearance.BorderColor = Color.FromArgb(190, 196, 204);
            button.BackColor = Color.FromArgb(245, 247, 250);
            button.ForeColor = Color.FromArgb(33, 43, 54);
            button.UseVisualStyleBackColor = false;
        }

        /// <summary>
        /// Hides each row whose text does not contain the trimmed, lower-cased term; for example,
        /// "ABC" matches "xabcx", and an empty term shows every row. Hidden rows are still written
        /// by both save paths, which loop over all rows.
        /// </summary>
        private void txtSearch_TextChanged(object sender, EventArgs e)
        {
            string search = txtSearch.Text.Trim().ToLower();
            foreach (DataGridViewRow row in dgvData.Rows)
            {
                string val = row.Cells[1].Value?.ToString().ToLower() ?? "";
                row.Visible = search == "" || val.Contains(search);
            }
        }

        private void menuOpenFile_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = "Supported Files|*.bmd;*.txt|BMD Files|*.bmd|Text Files|*.txt|All Files|*.*";
                if (ofd.ShowDialog() != DialogResult.OK) return;

                string path = ofd.FileName;
                string ext = Path.GetExtension(path).ToLower();

                // Any extension other than .txt, including none, is read as BMD and must then pass
                // the header check.
                if (ext == ".txt")
                    LoadTxt(path);
                else
                    LoadBmd(path);
            }
        }

        private void menuSaveFile_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(currentFilePath))
            {
                menuSaveAsFile_Click(sender, e);
                return;
            }

            string ext = Path.GetExtension(currentFilePath).ToLower();
            if (ext == ".txt")
                SaveTxt(currentFilePath);
            else
                SaveBmd(currentFilePath);
        }

        /// <summary>
        /// currentFilePath is updated before the write, so a later Save targets the new path even
        /// if this write fails.
        /// </summary>
        private void menuSaveAsFile_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Filter = "BMD Files|*.bmd|Text Files|*.txt|All Files|*.*";
                if (sfd.ShowDialog() != DialogResult.OK) return;

                currentFilePath = sfd.FileName;
                string ext = Path.GetExtension(currentFilePath).ToLower();

                if (ext == ".txt")
                    SaveTxt(currentFilePath);
                else
                    SaveBmd(currentFilePath);
            }
        }

        /// <summary>
        /// Resets the grid before filling it, so rows past the last line end up empty and lines
        /// beyond the row count are ignored.
        /// </summary>
        private void LoadTxt(string path)
        {
            try
            {
                string[] lines = File.ReadAllLines(path, Encoding.UTF8);
                SetupDefaultRows();

                for (int i = 0; i < lines.Length && i < dgvData.RowCount; i++)
                    dgvData.Rows[i].Cells[1].Value = lines[i];
                currentFilePath = path;

                MessageBox.Show(GetLang("STR_TXT_LOADED", "Loaded TXT!"));
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetLang("STR_TXT_LOAD_ERROR", "TXT Load Error: ") + ex.Message);
            }
        }

        /// <summary>
        /// Writes one line per grid row, with empty cells as blank lines, which matches the
        /// line-to-row mapping in LoadTxt.
        /// </summary>
        private void SaveTxt(string path)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(path, false, Encoding.UTF8))
                {
                    foreach (DataGridViewRow row in dgvData.Rows)
                        sw.WriteLine(row.Cells[1].Value?.ToString() ?? "");
                }

                MessageBox.Show(GetLang("STR_TXT_SAVED", "Saved TXT!"));
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetLang("STR_TXT_SAVE_ERROR", "TXT Save Error: ") + ex.Message);
            }
        }

        /// <summary>
        /// Clearing first keeps the count at DEFAULT_ROW_COUNT; the ints 1 to 300 in column 0 are
        /// the IDs that SaveBmd writes back.
        /// </summary>
        private void SetupDefaultRows()
        {
            dgvData.Rows.Clear();
            for (int i = 1; i <= DEFAULT_ROW_COUNT; i++)
                dgvData.Rows.Add(i, "");
        }

        /// <summary>
        /// Masks the buffer in place with a repeating three-byte key that restarts at index 0 on
        /// each call, so every entry begins at the first key byte; for example, byte 4 uses key[1]
        /// and byte 5 uses key[2]. XOR is its own inverse, so the same call both encodes and
        /// decodes.
        /// </summary>
        private void XorData(byte[] data)
        {
            byte[] key = { 0xFC, 0xCF, 0xAB };
            for (int i = 0; i < data.Length; i++) data[i] ^= key[i % key.Length];
        }

        /// <summary>
        /// For "1252 Western European", the text before the first space is "1252", which gives
        /// 1252; no selection or an unparsable prefix gives 65001.
        /// </summary>
        private int GetSelectedCodePage()
        {
            if (cbEncoding.SelectedItem == null) return 65001;

            string selected = cbEncoding.SelectedItem.ToString();
            int separatorIndex = selected.IndexOf(' ');
            string idText = separatorIndex >= 0 ? selected.Substring(0, separatorIndex) : selected;
            int codePage;
            return int.TryParse(idText, out codePage) ? codePage : 65001;
        }

        /// <summary>
        /// Re-reads the bound BMD file with the new code page, which replaces any cell edits made
        /// since the load; TXT files are not reloaded.
        /// </summary>
        private void cbEncoding_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isLoadingEncodingSelection || string.IsNullOrWhiteSpace(currentFilePath)) return;

            string ext = Path.GetExtension(currentFilePath).ToLower();
            if (ext == ".bmd")
                LoadBmd(currentFilePath, false);
        }

        /// <summary>
        /// Used by Open, so the success message is shown.
        /// </summary>
        private void LoadBmd(string path)
        {
            LoadBmd(path, true);
        }

        private void LoadBmd(string path, bool showMessage)
        {
            try
            {
                isLoadingEncodingSelection = true;
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                using (BinaryReader br = new BinaryReader(fs))
                {
                    // On a header mismatch, the method returns before touching the grid or
                    // currentFilePath, and the finally block still clears the flag.
                    if (br.ReadUInt32() != MUA1_HEADER) { MessageBox.Show(GetLang("STR_INVALID_BMD", "Invalid BMD header.")); return; }
                    // The second header int, which SaveBmd fills with the code page, is skipped;
                    // decoding uses the combo box selection instead.
                    br.ReadInt32();
                    int count = br.ReadInt32();
                    int codePage = GetSelectedCodePage();
                    Encoding encoding = Encoding.GetEncoding(codePage);
                    SetupDefaultRows();

                    for (int i = 0; i < count; i++)
                    {
                        // count can exceed what the file holds; the loop stops once a full entry
                        // no longer fits, so a trailing partial entry is ignored.
                        if (fs.Position + ENTRY_SIZE > fs.Length) break;
                        byte[] entryBytes = br.ReadBytes(ENTRY_SIZE);
                        XorData(entryBytes);

                        using (MemoryStream ms = new MemoryStream(entryBytes))
                        using (BinaryReader entryReader = new BinaryReader(ms))
                        {
                            int idx = entryReader.ReadInt32();
                            byte[] textBytes = entryReader.ReadBytes(TEXT_SIZE);
                            // The text ends at the first zero byte, or the first zero two-byte
                            // unit for UTF-16. When there is none, all 256 bytes count as text.
                            int unit = codePage == 1200 || codePage == 1201 ? 2 : 1;
                            // For UTF-16 LE "Hi", the bytes 48 00 69 00 00 00 give a length of 4;
                            // with a one-byte unit, both checks test the same byte.
                            int length = -1;
                            for (int k = 0; k + unit <= textBytes.Length && length == -1; k += unit)
                                if (textBytes[k] == 0 && textBytes[k + unit - 1] == 0) length = k;
                            if (length == -1) length = TEXT_SIZE;
                            string text = encoding.GetString(textBytes, 0, length);
                            // IDs are 1-based; an entry whose ID falls outside 1..RowCount is
                            // dropped, and a later entry with the same ID overwrites an earlier
                            // one.
                            if (idx >= 1 && idx <= dgvData.RowCount) dgvData.Rows[idx - 1].Cells[1].Value = text;
                        }
                    }
                }
                currentFilePath = path;
                if (showMessage) MessageBox.Show(GetLang("STR_BMD_LOADED", "Loaded and Decrypted!"));
            }
            catch (Exception ex) { MessageBox.Show(GetLang("STR_ERROR", "Error: ") + ex.Message); }
            finally
            {
                isLoadingEncodingSelection = false;
            }
        }

        private void SaveBmd(string path)
        {
            try
            {
                // The selected code page is used to encode the text and is also written as the
                // second header field.
                int codePage = GetSelectedCodePage();
                Encoding encoding = Encoding.GetEncoding(codePage);
                using (BinaryWriter bw = new BinaryWriter(File.Create(path)))
                {
                    // The entry count written is the grid's row count, not the count read at load
                    // time.
                    bw.Write(MUA1_HEADER); bw.Write(codePage); int count = dgvData.RowCount; bw.Write(count);
                    for (int i = 0; i < count; i++)
                    {
                        byte[] entryBytes = new byte[ENTRY_SIZE];
                        object val = dgvData.Rows[i].Cells[0].Value;
                        // Uses the ID stored in column 0, and falls back to the 1-based row
                        // position when the cell is empty.
                        int idx = val != null ? Convert.ToInt32(val) : i + 1;
                        string text = dgvData.Rows[i].Cells[1].Value?.ToString() ?? "";
                        byte[] idBytes = BitConverter.GetBytes(idx);
                        Array.Copy(idBytes, 0, entryBytes, 0, 4);
                        byte[] raw = encoding.GetBytes(text);
                        // Text longer than 256 encoded bytes is cut at byte 256; shorter text
                        // leaves zero bytes after it, which LoadBmd reads as the end of the text.
                        int copyLen = Math.Min(raw.Length, TEXT_SIZE);
                        Array.Copy(raw, 0, entryBytes, 4, copyLen);
                        // Only the entry bytes are masked; the 12 header bytes stay plain, which
                        // matches LoadBmd.
                        XorData(entryBytes); bw.Write(entryBytes);
                    }
                }
                MessageBox.Show(GetLang("STR_SAVED_OK", "Saved Successfully!"));
            }
            catch (Exception ex) { MessageBox.Show(GetLang("STR_ERROR", "Error: ") + ex.Message); }
        }

        private void dgvData_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.V)
            {
                try
                {
                    string clipboard = Clipboard.GetText(TextDataFormat.UnicodeText);
                    if (string.IsNullOrEmpty(clipboard)) return;
                    // Removing empty entries means blank clipboard lines and CRLF pairs never fill
                    // a row; each remaining line fills the next row down.
                    string[] lines = clipboard.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    // Pasting starts at the current cell's row, whatever its column; if no cell is
                    // current this throws, and the catch shows the error.
                    int rowIndex = dgvData.CurrentCell.RowIndex; int textColumnIndex = 1;
                    for (int i = 0; i < lines.Length; i++)
                    {
                        int targetRow = rowIndex + i; if (targetRow >= dgvData.RowCount) break;
                        // A tab-separated line such as "5\tHello" pastes "Hello", so rows copied
                        // with both columns keep their existing IDs; a line without a tab is
                        // pasted whole.
                        string[] cells = lines[i].Split('\t'); string pasteText = cells.Length > 1 ? cells[1] : cells[0];
                        dgvData.Rows[targetRow].Cells[textColumnIndex].Value = pasteText;
                    }
                    e.Handled = true;
                }
                catch (Exception ex) { MessageBox.Show(GetLang("STR_PASTE_ERROR", "Paste Error: ") + ex.Message); }
            }
            // Clears only text-column cells in the selection, so IDs stay intact.
            if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
            {
                foreach (DataGridViewCell cell in dgvData.SelectedCells)
                {
                    if (cell.ColumnIndex == 1) cell.Value = "";
                }
                e.Handled = true;
            }
        }

        private void ToolBMDText_Load_2(object sender, EventArgs e)
        {
        }
    }

    /// <summary>
    /// Keyed byte transform in which Decrypt reverses Encrypt when both are given the same key
    /// string.
    /// </summary>
    public static class BmdFileCrypto
    {
        public static byte[] Encrypt(byte[] data, string securityKey)
        {
            return Transform(data, securityKey, true);
        }

        public static byte[] Decrypt(byte[] data, string securityKey)
        {
            return Transform(data, securityKey, false);
        }

        /// <summary>
        /// Works on a copy and leaves the input unchanged. Encrypting gives ~(b ^ k), which equals
        /// ~b ^ k, and decrypting that with ~c ^ k returns b, so Decrypt(Encrypt(x)) == x.
        /// </summary>
        private static byte[] Transform(byte[] data, string securityKey, bool encrypt)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (string.IsNullOrWhiteSpace(securityKey)) throw new ArgumentException("Security key is empty.", nameof(securityKey));

            byte[] output = new byte[data.Length];
            Buffer.BlockCopy(data, 0, output, 0, data.Length);

            // The key bytes are the 32 ASCII characters of the upper-case hex MD5 of securityKey,
            // so the key repeats every 32 bytes.
            byte[] key = Encoding.UTF8.GetBytes(PortalHash(securityKey));
            for (int i = 0; i < output.Length; i++)
            {
                byte keyByte = key[i % key.Length];
                if (encrypt)
                    output[i] = (byte)(~(output[i] ^ keyByte));
                else
                    output[i] = (byte)(~output[i] ^ keyByte);
            }

            return output;
        }

        /// <summary>
        /// Returns 32 upper-case hex characters, two per hash byte through "X2".
        /// </summary>
        private static string PortalHash(string input)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(input);
                byte[] hash = md5.ComputeHash(bytes);
                StringBuilder builder = new StringBuilder();
                foreach (byte value in hash)
                    builder.Append(value.ToString("X2"));
                return builder.ToString();
            }
        }
    }
}
