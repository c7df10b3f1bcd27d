/*
 * Collects .bmd and Lang.mpr files from chosen or dropped folders and files, shows them as an
 * owner-drawn tree, and writes XOR-transformed copies plus an AES-encrypted, HMAC-signed tswmu.dat
 * that lists the written paths. Selections live in selectedFolderRoots and selectedFilePaths.
 * ReloadCurrentInput syncs the language checkboxes, validates the Language-mode layout and then
 * rebuilds listFiles, whose non-header items alone drive encrypt, decrypt, preview and the status
 * count. All keys derive from a security key read from Config.ini. Language mode, allowed only by
 * a constructor flag, also limits files under Data\Local to the selected language folders and adds
 * a FolderLang id line.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Drawing2D;

namespace SOLRAVIK
{
    /// <summary>
    /// The form owns the selection, the list and the key state. All work runs on the UI thread
    /// inside event handlers and the WinForms timer tick.
    /// </summary>
    public class tools_1 : Form
    {
        /// <summary>
        /// Per-byte key for the encrypt and decrypt loops: the ASCII bytes of the 32-character
        /// uppercase hex MD5 of the security key. LoadUserSecurityKey sets it at startup, and each
        /// encrypt or decrypt run resets it from Config.ini. It stays null when no key was found at
        /// startup.
        /// </summary>
        private byte[] currentSecretKey;
        /// <summary>
        /// Set once by the constructor. When false, SetEncryptionMode turns any request for
        /// Language mode into Basic, and StyleModeButtons disables the Language button.
        /// </summary>
        private readonly bool canUseLanguageEncryption;
        /// <summary>
        /// Created on the first folder pick and reused afterwards. Every 20 seconds it rebuilds
        /// listFiles from the selected roots, so files added to or removed from disk show up
        /// without a manual reload.
        /// </summary>
        private Timer folderScanTimer;
        /// <summary>
        /// Overlay with the same bounds as listFiles that carries the usage guide. ToggleDropGuide
        /// shows it only while nothing is selected and the list is empty.
        /// </summary>
        private Panel dropGuidePanel;
        private Label dropGuideLabel;
        /// <summary>
        /// Raised while code sets language checkboxes itself, so LanguageFolder_CheckedChanged
        /// ignores the CheckedChanged events those assignments raise instead of reloading or
        /// re-validating.
        /// </summary>
        private bool isSyncingLanguageFolders;
        /// <summary>
        /// Holds only FileListItem entries: one header per root folder and per subdirectory,
        /// followed by file items. GetProcessableItems reads the non-header entries as the work
        /// list.
        /// </summary>
        private ListBox listFiles;
        private Button btnBasicMode;
        private Button btnLanguageMode;
        private Button btnAddFiles;
        private Button btnAddFolder;
        private Button btnProcess;
        private Button btnDecrypt;
        private Button btnClear;
        private TextBox txtOutputDir;
        private Button btnBrowseOutput;
        private Label lblStatus;
        private Button btnCheckFiles;
        private Button btnReloadFiles;
        /// <summary>
        /// Each language checkbox carries its folder name in Tag. GetSelectedLanguageFolders reads
        /// Tag, and GetLanguageCheckBoxes fixes the Vn, En, Cn, Th, Ru, Br order used wherever
        /// selected languages are listed.
        /// </summary>
        private CheckBox chkLangVn;
        private CheckBox chkLangEn;
        private CheckBox chkLangCn;
        private CheckBox chkLangTh;
        private CheckBox chkLangRu;
        private CheckBox chkLangBr;
        private Label lblLauncherLanguageHint;
        private GroupBox grpLauncherLanguage;

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);


        /// <summary>
        /// Writes one BMD_DAT log entry for a tswmu.dat write. The entry holds the source label,
        /// the target path, the selected languages ("(null)" when none were passed) and the plain
        /// text with CR and LF escaped, so it stays on one line.
        /// </summary>
        private void LogSolravikMuDatWrite(string source, string path, string plainText, List<string> selectedLanguages)
        {
            // Any exception, from formatting or from the logger, is swallowed, so logging cannot
            // stop the file write that follows it.
            try
            {
                string langsCsv = selectedLanguages == null ? "(null)" : string.Join(",", selectedLanguages);
                string msg = string.Format("source={0} path='{1}' selectedLanguages='{2}' plain='{3}'",
                    source,
                    path,
                    langsCsv,
                    (plainText ?? "").Replace("\r", "\\r").Replace("\n", "\\n")
                );
                SolravikLog.Write("BMD_DAT", msg);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Config.ini beside the executable. Every security key lookup goes through ReadIniValue,
        /// using the Settings section of this file.
        /// </summary>
        string iniPath = Path.Combine(Application.StartupPath, "Config.ini");
        private string selectedFolderPath = "";
        /// <summary>
        /// Read by nearly every filter. It changes only through SetEncryptionMode, which applies
        /// the canUseLanguageEncryption gate.
        /// </summary>
        private BmdEncryptionMode currentEncryptionMode = BmdEncryptionMode.Basic;
        /// <summary>
        /// Full paths of the chosen root folders, deduplicated case-insensitively by
        /// AddSelectedFolder. A new folder pick or folder drop replaces the whole list through
        /// ClearInputSelection.
        /// </summary>
        private readonly List<string> selectedFolderRoots = new List<string>();
        /// <summary>
        /// Full paths of loose files added without a folder. Their list items get a null RootPath
        /// and depth 0.
        /// </summary>
        private readonly List<string> selectedFilePaths = new List<string>();
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// File names, compared case-insensitively, that Language mode accepts inside
        /// Data\Local\&lt;language&gt;. The same set marks files that must not sit directly in
        /// Data\Local, and it is printed as a bullet list in the Language-mode guide. The lang.mpr
        /// entry matches Lang.mpr because of the ignore-case comparer.
        /// </summary>
        private static readonly HashSet<string> LanguageModeFileNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "arcabattlescript.bmd",
            "excellentcommonoption.bmd",
            "excellentwingoption.bmd",
            "helpdata.bmd",
            "infotooltip.bmd",
            "infotooltiptext.bmd",
            "item.bmd",
            "itemleveltooltip.bmd",
            "itemsetoptiontext.bmd",
            "itemtooltip.bmd",
            "itemtooltiptext.bmd",
            "movereq.bmd",
            "muunrenderinfo.bmd",
            "npcdialogue.bmd",
            "playguide.bmd",
            "quest.bmd",
            "questwords.bmd",
            "serverlist.bmd",
            "skill.bmd",
            "skilltooltiptext.bmd",
            "socketitem.bmd",
            "statoption.bmd",
            "statoptiontext.bmd",
            "ruudshopviewinfo.bmd",
            "mix.bmd",
            "lang.mpr"
        };
        private static readonly HashSet<string> LanguageFolderNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "En",
            "Vn",
            "Cn",
            "Th",
            "Ru",
            "Br"
        };

        /// <summary>
        /// Basic accepts every .bmd and Lang.mpr anywhere. Language adds the Data\Local layout
        /// checks and the language-folder output paths.
        /// </summary>
        private enum BmdEncryptionMode
        {
            Basic = 0,
            Language = 1
        }

        /// <summary>
        /// One row of listFiles, either a folder header or a file. Headers have a null FullPath and
        /// loose files have a null RootPath. Depth is the indentation level used by the tree
        /// drawing and by HasFollowingItemAtLevel.
        /// </summary>
        private class FileListItem
        {
            public string FullPath { get; private set; }
            public string DisplayText { get; private set; }
            public bool IsHeader { get; private set; }
            /// <summary>
            /// Root folder the item came from. HasFollowingItemAtLevel stops at the first row with
            /// a different root, so tree lines never join two roots.
            /// </summary>
            public string RootPath { get; private set; }
            public int Depth { get; private set; }

            public FileListItem(string fullPath, string displayText, bool isHeader, string rootPath, int depth)
            {
                FullPath = fullPath;
                DisplayText = displayText;
                IsHeader = isHeader;
                RootPath = rootPath;
                Depth = depth;
            }

            /// <summary>
            /// ListBox falls back to ToString for item text, so the plain name is shown even
            /// outside owner drawing.
            /// </summary>
            public override string ToString()
            {
                return DisplayText;
            }
        }

        /// <summary>
        /// The optional lang switches the shared UI language before the language map loads. Every
        /// later GetLang call, including the ones inside InitializeComponent, then uses it.
        /// </summary>
        public tools_1(string lang = "", bool canUseLanguageEncryption = false)
        {
            this.canUseLanguageEncryption = canUseLanguageEncryption;

            if (!string.IsNullOrEmpty(lang))
            {
                RuntimeState.CurrentLanguage = lang;
            }

            // Load language map
            RuntimeState.LoadLanguages();

            // Runs after the language map loads because it already calls GetLang for one button
            // caption.
            InitializeComponent();
            // These sizes replace the smaller ones InitializeComponent set. Actual control
            // positions come from LayoutBmdControls, which the Resize handler reruns on every
            // resize.
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MinimumSize = new Size(700, 640);
            this.ClientSize = new Size(684, 601);
            this.Resize += (s, e) => LayoutBmdControls();

            // Enable Owner Draw for TreeView style
            listFiles.DrawMode = DrawMode.OwnerDrawFixed;
            // Fixed 22-pixel rows give room for the tree lines and for the 16 to 17 pixel icons
            // drawn in each row.
            listFiles.ItemHeight = 22;
            listFiles.DrawItem += listFiles_DrawItem;
            // Must follow InitializeComponent, because the guide panel copies listFiles' anchor,
            // position and size. It must also precede EnableDropTarget, so the panel and its label
            // accept drops too.
            SetupDropGuide();

            // At construction the selection is empty, so the reload inside SetEncryptionMode only
            // refreshes the status line and the guide overlay.
            SetEncryptionMode(BmdEncryptionMode.Basic);
            LayoutBmdControls();

            // Enable Drag & Drop
            EnableDropTarget(this);

            this.Icon = SOLRAVIK.Properties.Resources.logo;
            this.Font = new Font("Segoe UI", 9F);

            // Loads currentSecretKey early. Encrypt and decrypt read Config.ini again anyway, so a
            // key saved while the window is open is still picked up.
            LoadUserSecurityKey();
            // Applied last, after the mode is set, so the guide text and the mode button styling
            // match the current mode.
            ApplyLanguage();
        }

        /// <summary>
        /// The parameterless form uses the current shared language and keeps Language mode
        /// disabled.
        /// </summary>
        public tools_1()
            : this(RuntimeState.CurrentLanguage, false)
        {
        }

        /// <summary>
        /// Owner-draw handler that paints each row as a tree: ancestor connectors, an elbow for
        /// nested rows, a folder or page icon, then bold header text or regular file text.
        /// Horizontal positions come from Depth in 26-pixel steps. For Depth 2, lineX is Left+60,
        /// the icon starts at Left+76 and the text at Left+98. A Depth 0 root header puts its icon
        /// at Left+8 and its text at Left+30.
        /// </summary>
        private void listFiles_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Windows raises DrawItem with index -1 for an empty list, and that index must not be
            // used to read Items.
            if (e.Index < 0) return;

            // Draw background
            e.DrawBackground();

            var item = listFiles.Items[e.Index] as FileListItem;
            // Anything that is not a FileListItem keeps only the painted background.
            if (item == null) return;

            // Colors
            Color textColor = (e.State & DrawItemState.Selected) == DrawItemState.Selected ? SystemColors.HighlightText : (item.IsHeader ? Color.FromArgb(33, 43, 54) : Color.FromArgb(20, 132, 68));
            Color lineColor = Color.FromArgb(120, 120, 120);
            // Row midpoint. The elbow turns here, and both icon kinds are placed relative to it.
            int verticalCenter = e.Bounds.Top + e.Bounds.Height / 2;
            int depth = item.Depth;

            int lineX = e.Bounds.Left + 8 + (depth * 26);
            int iconX = lineX + (depth > 0 ? 16 : 0);
            int textX = iconX + 22;

            using (Pen pen = new Pen(lineColor))
            using (Brush textBrush = new SolidBrush(textColor))
            using (Font font = new Font(e.Font, item.IsHeader ? FontStyle.Bold : FontStyle.Regular))
            {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

                // Ancestor connectors are drawn first, so the elbow and icon paint over them.
                DrawAncestorLines(e.Graphics, pen, e.Bounds, e.Index, item);

                // Nested rows get an elbow: a vertical stroke from the row top to the midpoint,
                // then a horizontal stroke that ends 3 pixels before the icon.
                if (depth > 0)
                {
                    int branchX = lineX;
                    e.Graphics.DrawLine(pen, branchX, e.Bounds.Top, branchX, verticalCenter);
                    e.Graphics.DrawLine(pen, branchX, verticalCenter, iconX - 3, verticalCenter);
                }

                // Draw Icon
                if (item.IsHeader)
                    DrawFolderIcon(e.Graphics, iconX, verticalCenter - 7);
                else
                    DrawFileIcon(e.Graphics, iconX + 2, verticalCenter - 8);

                // Text sits 3 pixels below the row top and is not centred vertically.
                e.Graphics.DrawString(item.DisplayText, font, textBrush, textX, e.Bounds.Top + 3);
            }

            // Drawn after the content, so the keyboard focus frame stays visible over the text.
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Draws a vertical pass-through line for each ancestor level from 1 to Depth-1 that still
        /// has a later sibling below this row. A file at Depth 4 checks levels 1, 2 and 3. Level 0
        /// is the root header and never gets a line.
        /// </summary>
        private void DrawAncestorLines(Graphics g, Pen pen, Rectangle bounds, int itemIndex, FileListItem item)
        {
            for (int level = 1; level < item.Depth; level++)
            {
                if (!HasFollowingItemAtLevel(itemIndex, item, level))
                    continue;

                int lineX = bounds.Left + 8 + (level * 26);
                g.DrawLine(pen, lineX, bounds.Top, lineX, bounds.Bottom);
            }
        }

        /// <summary>
        /// Tells whether a later row in the same root sits at exactly the given depth before the
        /// tree climbs above that depth. Deeper rows are skipped. A shallower row, a row from
        /// another root, or the end of the list gives false.
        /// </summary>
        private bool HasFollowingItemAtLevel(int itemIndex, FileListItem item, int level)
        {
            for (int i = itemIndex + 1; i < listFiles.Items.Count; i++)
            {
                FileListItem next = listFiles.Items[i] as FileListItem;
                if (next == null)
                    continue;

                if (!string.Equals(next.RootPath, item.RootPath, StringComparison.OrdinalIgnoreCase))
                    return false;

                if (next.Depth < level)
                    return false;

                if (next.Depth == level)
                    return true;
            }

            return false;
        }

        // --- Actions ---

        private void btnCheckFiles_Click(object sender, EventArgs e)
        {
            // Offers a choice between previewing the list that would be written and opening an
            // existing tswmu.dat.
            ShowSolravikMuPreviewChoiceDialog();
        }


        /// <summary>
        /// Single refresh entry point shared by ReloadCurrentInput, the folder scan timer and the
        /// preview. It rebuilds listFiles from the stored selection.
        /// </summary>
        private void RefreshRequiredFileList()
        {
            RebuildFileList();
        }

        /// <summary>
        /// Shows the lines a new tswmu.dat would hold, without writing any file. The layout check
        /// runs first, then the list is rebuilt from disk, so the preview reflects the current
        /// files and not a stale list.
        /// </summary>
        private void ShowSolravikMuDatPreview()
        {
            if (WarnIfInvalidLanguageModeLayoutForCurrentInput())
                return;

            RefreshRequiredFileList();
            List<string> lines = BuildSolravikMuDatPreviewLines();
            // An empty result means that no listed file passed the mode filter.
            if (lines.Count == 0)
            {
                MessageBox.Show(GetLang("STR_TSWMU_PREVIEW_EMPTY", "Không có file nào đủ điều kiện để xuất vào tswmu.dat."), GetLang("STR_TSWMU_PREVIEW", "Xem trước tswmu.dat"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            ShowPreviewText(GetLang("STR_TSWMU_PREVIEW", "Xem trước tswmu.dat"), string.Join(Environment.NewLine, lines));
        }

        /// <summary>
        /// Small modal chooser. Each button closes it and then starts its own flow. The chooser's
        /// controls are disposed by the using block once ShowDialog returns.
        /// </summary>
        private void ShowSolravikMuPreviewChoiceDialog()
        {
            using (Form dialog = new Form())
            using (Button btnCurrentList = new Button())
            using (Button btnLoadFile = new Button())
            using (Button btnCancel = new Button())
            {
                dialog.Text = GetLang("STR_TSWMU_PREVIEW", "Xem trước tswmu.dat");
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.MaximizeBox = false;
                dialog.MinimizeBox = false;
                dialog.ShowIcon = false;
                dialog.ClientSize = new Size(360, 92);

                btnCurrentList.Text = GetLang("STR_TSWMU_PREVIEW_CURRENT", "Danh sách sẽ xuất");
                btnCurrentList.Location = new Point(12, 18);
                btnCurrentList.Size = new Size(150, 36);
                btnCurrentList.Click += (s, args) =>
                {
                    dialog.Close();
                    ShowSolravikMuDatPreview();
                };

                btnLoadFile.Text = GetLang("STR_TSWMU_PREVIEW_FILE", "Mở file tswmu.dat");
                btnLoadFile.Location = new Point(174, 18);
                btnLoadFile.Size = new Size(150, 36);
                btnLoadFile.Click += (s, args) =>
                {
                    dialog.Close();
                    ShowSolravikMuDatFilePreview();
                };

                btnCancel.Text = GetLang("STR_CANCEL", "Hủy");
                btnCancel.Location = new Point(132, 60);
                btnCancel.Size = new Size(96, 26);
                btnCancel.Click += (s, args) => dialog.Close();

                dialog.Controls.Add(btnCurrentList);
                dialog.Controls.Add(btnLoadFile);
                dialog.Controls.Add(btnCancel);
                dialog.ShowDialog(this);
            }
        }

        /// <summary>
        /// Opens and edits an existing tswmu.dat. The key is checked before the file dialog opens.
        /// The raw MD5 of the security key is derived here and handed to both the reader and the
        /// editor, so a save re-encrypts under the same key the file was read with.
        /// </summary>
        private void ShowSolravikMuDatFilePreview()
        {
            string serverIp = ReadSelectedServerSecurityKey();
            if (string.IsNullOrEmpty(serverIp))
            {
                MessageBox.Show(GetLang("STR_ERR_NO_KEY", "Chưa có SecurityKeySv trong Config.ini! Vào Plugin Setting chọn IP máy chủ rồi DOWNLOAD để lưu key."), GetLang("STR_ERROR", "Lỗi"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Title = GetLang("STR_TSWMU_PREVIEW_FILE", "Mở file tswmu.dat");
                ofd.Filter = "tswmu.dat|tswmu.dat|All Files|*.*";
                if (ofd.ShowDialog(this) != DialogResult.OK)
                    return;

                // Header, signature and decryption failures all surface as one error message, and
                // the editor is not opened.
                try
                {
                    byte[] rawKey;
                    using (MD5 md5 = MD5.Create())
                        rawKey = md5.ComputeHash(Encoding.UTF8.GetBytes(serverIp));

                    string plainText = ReadSolravikMuDatPlainText(ofd.FileName, rawKey);
                    ShowSolravikMuDatEditor(Path.GetFileName(ofd.FileName), ofd.FileName, plainText, rawKey);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(GetLang("STR_TSWMU_PREVIEW_READ_ERROR", "Không đọc được tswmu.dat") + ": " + ex.Message, GetLang("STR_ERROR", "Lỗi"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Read-only modal text viewer with a fixed-pitch font and no word wrap, so each path stays
        /// on one line.
        /// </summary>
        private void ShowPreviewText(string title, string text)
        {
            using (Form preview = new Form())
            using (TextBox textBox = new TextBox())
            {
                preview.Text = title;
                preview.StartPosition = FormStartPosition.CenterParent;
                preview.Size = new Size(760, 520);
                preview.MinimizeBox = false;
                preview.ShowIcon = false;
                textBox.Dock = DockStyle.Fill;
                textBox.Multiline = true;
                textBox.ReadOnly = true;
                textBox.ScrollBars = ScrollBars.Both;
                textBox.WordWrap = false;
                textBox.Font = new Font("Consolas", 10F);
                // A WinForms multiline TextBox breaks lines only on CR LF, which is why the text
                // is normalised first.
                textBox.Text = NormalizeTextForEditor(text);

                preview.Controls.Add(textBox);
                preview.ShowDialog(this);
            }
        }

        /// <summary>
        /// Reads a tswmu.dat laid out as the 6-byte ASCII magic, a 16-byte key salt, a 16-byte IV,
        /// the AES ciphertext and a 32-byte HMAC-SHA256 tag over everything before it. The tag is
        /// verified before anything is decrypted, so a wrong key or an altered file fails with
        /// InvalidDataException ahead of AES.
        /// </summary>
        private string ReadSolravikMuDatPlainText(string path, byte[] rawKey)
        {
            byte[] data = File.ReadAllBytes(path);
            byte[] magic = Encoding.ASCII.GetBytes("TSWMU2");
            // 70 bytes is the smallest file that can hold the magic, both 16-byte fields and the
            // tag.
            if (data.Length < magic.Length + 16 + 16 + 32 || !data.Take(magic.Length).SequenceEqual(magic))
                throw new InvalidDataException("Invalid TSWMU2 header.");

            // Everything except the trailing 32-byte tag is signed. For a 118-byte file,
            // signedLength is 86 and the ciphertext is the 48 bytes starting at offset 38.
            int signedLength = data.Length - 32;
            byte[] signed = data.Take(signedLength).ToArray();
            byte[] signature = data.Skip(signedLength).Take(32).ToArray();
            // The HMAC key comes from the raw key and a fixed salt, so it is the same for every
            // file written under one security key.
            byte[] hmacKey = DeriveKey(rawKey, Encoding.UTF8.GetBytes("TSWMU_HMAC_SALT_2026"), 32);
            using (HMACSHA256 hmac = new HMACSHA256(hmacKey))
            {
                byte[] computed = hmac.ComputeHash(signed);
                if (!computed.SequenceEqual(signature))
                    throw new InvalidDataException("Invalid tswmu.dat signature or SecurityKeySv.");
            }

            byte[] keySalt = data.Skip(magic.Length).Take(16).ToArray();
            byte[] iv = data.Skip(magic.Length + 16).Take(16).ToArray();
            byte[] encrypted = data.Skip(magic.Length + 32).Take(signedLength - magic.Length - 32).ToArray();
            // The cipher key uses the per-file salt stored in the header, so each file has its own
            // AES key.
            byte[] cipherKey = DeriveKey(rawKey, keySalt, 32);

            using (Aes aes = Aes.Create())
            {
                aes.KeySize = 256;
                aes.BlockSize = 128;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = cipherKey;
                aes.IV = iv;

                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length);
                    // Decrypted bytes are read as UTF-8 and given CR LF breaks for the editor.
                    return NormalizeTextForEditor(Encoding.UTF8.GetString(plain));
                }
            }
        }



        /// <summary>
        /// Modal editor for decrypted tswmu.dat text. Save writes through
        /// WriteSolravikMuDatPlainText and closes the editor only on success. On failure the error
        /// is shown and the edits stay in the box.
        /// </summary>
        private void ShowSolravikMuDatEditor(string title, string path, string text, byte[] rawKey)
        {
            using (Form editor = new Form())
            using (TextBox textBox = new TextBox())
            using (Panel bottomPanel = new Panel())
            using (FlowLayoutPanel buttonRow = new FlowLayoutPanel())
            using (Button btnSave = new Button())
            using (Button btnCancel = new Button())
            {
                editor.Text = title;
                editor.StartPosition = FormStartPosition.CenterParent;
                editor.Size = new Size(820, 560);
                editor.MinimizeBox = false;
                editor.ShowIcon = false;

                bottomPanel.Dock = DockStyle.Bottom;
                bottomPanel.Height = 48;

                buttonRow.Dock = DockStyle.Right;
                buttonRow.FlowDirection = FlowDirection.LeftToRight;
                buttonRow.WrapContents = false;
                buttonRow.Padding = new Padding(0, 9, 8, 0);
                buttonRow.Width = 260;

                btnSave.Text = GetLang("STR_SAVE", "Lưu");
                btnSave.Size = new Size(120, 30);
                btnSave.Click += (s, args) =>
                {
                    try
                    {
                        WriteSolravikMuDatPlainText(path, textBox.Text, rawKey);
                        MessageBox.Show(GetLang("STR_TSWMU_SAVED", "Đã lưu tswmu.dat."), GetLang("STR_SUCCESS", "Thành công"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        editor.Close();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(GetLang("STR_TSWMU_SAVE_ERROR", "Không lưu được tswmu.dat") + ": " + ex.Message, GetLang("STR_ERROR", "Lỗi"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                };

                btnCancel.Text = GetLang("STR_CANCEL", "Hủy");
                btnCancel.Size = new Size(120, 30);
                btnCancel.Click += (s, args) => editor.Close();

                textBox.Dock = DockStyle.Fill;
                textBox.Multiline = true;
                textBox.ScrollBars = ScrollBars.Both;
                textBox.WordWrap = false;
                textBox.Font = new Font("Consolas", 10F);
                textBox.Text = NormalizeTextForEditor(text);

                buttonRow.Controls.Add(btnSave);
                buttonRow.Controls.Add(btnCancel);
                bottomPanel.Controls.Add(buttonRow);
                // The Fill text box is added before the Bottom panel because WinForms docks
                // controls in reverse z-order. The panel, added last, claims the bottom strip
                // first, and the text box fills what remains.
                editor.Controls.Add(textBox);
                editor.Controls.Add(bottomPanel);
                editor.ShowDialog(this);
            }
        }

        /// <summary>
        /// Turns CR LF, lone CR and lone LF into Environment.NewLine. Null becomes an empty string.
        /// </summary>
        private string NormalizeTextForEditor(string text)
        {
            return (text ?? string.Empty).Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", Environment.NewLine);
        }

        /// <summary>
        /// Turns every line break into a bare LF and trims surrounding whitespace, matching the
        /// LF-joined text that WriteSolravikMuDat produces.
        /// </summary>
        private string NormalizeTextForSolravikMuDat(string text)
        {
            return (text ?? string.Empty).Replace("\r\n", "\n").Replace("\r", "\n").Trim();
        }

        /// <summary>
        /// Re-encrypts edited text into the layout ReadSolravikMuDatPlainText expects. A fresh
        /// random salt and IV are drawn for every save, so saving unchanged text still produces
        /// different bytes. The HMAC key stays fixed for the given raw key.
        /// </summary>
        private void WriteSolravikMuDatPlainText(string path, string plainText, byte[] rawKey)
        {
            string normalized = NormalizeTextForSolravikMuDat(plainText);
            // The text is logged after normalisation, so the log shows exactly what gets
            // encrypted.
            LogSolravikMuDatWrite("editor-save", path, normalized, null);
            byte[] plain = Encoding.UTF8.GetBytes(normalized);
            byte[] keySalt = new byte[16];
            byte[] iv = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(keySalt);
                rng.GetBytes(iv);
            }

            byte[] cipherKey = DeriveKey(rawKey, keySalt, 32);
            byte[] hmacKey = DeriveKey(rawKey, Encoding.UTF8.GetBytes("TSWMU_HMAC_SALT_2026"), 32);
            byte[] encrypted;

            using (Aes aes = Aes.Create())
            {
                aes.KeySize = 256;
                aes.BlockSize = 128;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = cipherKey;
                aes.IV = iv;

                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    encrypted = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                }
            }

            byte[] magic = Encoding.ASCII.GetBytes("TSWMU2");
            // The signed block is magic, salt, IV and ciphertext in that order. The tag computed
            // over it is appended last, giving the 6+16+16+n+32 layout.
            byte[] signed = new byte[magic.Length + keySalt.Length + iv.Length + encrypted.Length];
            Buffer.BlockCopy(magic, 0, signed, 0, magic.Length);
            Buffer.BlockCopy(keySalt, 0, signed, magic.Length, keySalt.Length);
            Buffer.BlockCopy(iv, 0, signed, magic.Length + keySalt.Length, iv.Length);
            Buffer.BlockCopy(encrypted, 0, signed, magic.Length + keySalt.Length + iv.Length, encrypted.Length);

            byte[] signature;
            using (HMACSHA256 hmac = new HMACSHA256(hmacKey))
            {
                signature = hmac.ComputeHash(signed);
            }

            byte[] output = new byte[signed.Length + signature.Length];
            Buffer.BlockCopy(signed, 0, output, 0, signed.Length);
            Buffer.BlockCopy(signature, 0, output, signed.Length, signature.Length);
            // Overwrites the opened file in place.
            File.WriteAllBytes(path, output);
        }
        /// <summary>
        /// Builds the lines a tswmu.dat would receive from the current list: an optional FolderLang
        /// line, then each distinct lowercased output path in case-insensitive sorted order. It
        /// uses the same path logic as the encrypt loop. With root C:\Work\Client, Basic mode lists
        /// client\data\item.bmd for Data\item.bmd. Language mode with En selected lists
        /// data\local\en\item.bmd for Data\Local\En\item.bmd.
        /// </summary>
        private List<string> BuildSolravikMuDatPreviewLines()
        {
            List<string> lines = new List<string>();
            List<string> updateFiles = new List<string>();
            List<string> activeLanguages = GetActiveLanguageFolders();
            // Ids come from GetLanguageFolderId, and the pairs follow checkbox order, so selecting
            // En and Vn gives FolderLang:1=Vn,0=En.
            if (activeLanguages.Count > 0)
            {
                List<string> langMap = new List<string>();
                foreach (string lang in activeLanguages)
                {
                    int langId = GetLanguageFolderId(lang);
                    if (langId >= 0)
                        langMap.Add(langId + "=" + lang);
                }

                if (langMap.Count > 0)
                    lines.Add("FolderLang:" + string.Join(",", langMap));
            }
            foreach (FileListItem item in GetProcessableItems())
            {
                // Files deleted since the list was built are skipped, not reported.
                if (item == null || string.IsNullOrEmpty(item.FullPath) || !File.Exists(item.FullPath))
                    continue;
                if (!IsAllowedEncryptionFileForMode(item.FullPath, item.RootPath, activeLanguages))
                    continue;

                string outputRelative = activeLanguages.Count > 0
                    ? GetLanguageModeOutputRelativePath(item, activeLanguages)
                    : GetOutputRelativePath(item);
                string protectedPath = GetProtectedListPath(outputRelative, activeLanguages).ToLower();
                // In Language mode a bare data\lang.mpr is left out of the preview; the encrypt
                // run stops with an error for the same case.
                if (activeLanguages.Count > 0 && protectedPath.Equals("data\\lang.mpr", StringComparison.OrdinalIgnoreCase))
                    continue;
                // The case-insensitive check keeps one line per output path.
                if (!updateFiles.Any(x => string.Equals(x, protectedPath, StringComparison.OrdinalIgnoreCase)))
                    updateFiles.Add(protectedPath);
            }

            lines.AddRange(updateFiles.OrderBy(x => x, StringComparer.OrdinalIgnoreCase));
            return lines;
        }

        /// <summary>
        /// Clears listFiles and rebuilds it from the stored selection. Each existing root folder
        /// becomes a header plus its filtered tree, then loose files that pass the filter and
        /// aren't already listed are added. Roots or files missing on disk are left out of the list
        /// but stay in the selection.
        /// </summary>
        private void RebuildFileList()
        {
            listFiles.Items.Clear();

            // Iterates a snapshot of the selection list.
            foreach (string folder in selectedFolderRoots.ToArray())
            {
                if (!Directory.Exists(folder))
                    continue;

                AddFolderToList(folder);
            }

            foreach (string file in selectedFilePaths.ToArray())
            {
                // Loose files are checked with a null root, so the mode checks look at their full
                // path. ContainsFileItem keeps a file that also lies under a listed root from
                // appearing twice.
                if (File.Exists(file) && IsAllowedEncryptionFileForMode(file, null, GetActiveLanguageFolders()) && !ContainsFileItem(file))
                    listFiles.Items.Add(new FileListItem(file, Path.GetFileName(file), false, null, 0));
            }

            UpdateStatus();
            // Forces a repaint, so tree lines are redrawn from the new item order.
            listFiles.Invalidate();
        }

        /// <summary>
        /// Adds one root header at depth 0, then every allowed file under the folder in
        /// case-insensitive path order. A directory header is inserted the first time its directory
        /// is met. For the relative path Data\Local\En\item.bmd the rows are Data at depth 1, Local
        /// at 2, En at 3 and the file at 4.
        /// </summary>
        private void AddFolderToList(string folderPath)
        {
            // Trailing separators are trimmed so the last folder name is found. A drive root such
            // as C:\ yields no name, and the full path is shown instead.
            string folderName = Path.GetFileName(folderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            if (string.IsNullOrEmpty(folderName))
                folderName = folderPath;

            listFiles.Items.Add(new FileListItem(null, folderName, true, folderPath, 0));

            // Selected languages are read once for the whole folder instead of once per file.
            List<string> selectedLanguages = GetActiveLanguageFolders();

            string[] bmdFiles = GetAllowedFilesRecursive(folderPath)
                .Where(file => IsAllowedEncryptionFileForMode(file, folderPath, selectedLanguages))
                .OrderBy(x => x, StringComparer.OrdinalIgnoreCase)
                .ToArray();
            // Keys are cumulative relative paths, so two folders with the same name under
            // different parents each get their own header.
            var addedDirs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (string file in bmdFiles)
            {
                string relPath = GetRelativePath(folderPath, file);
                string relDir = Path.GetDirectoryName(relPath);

                AddDirectoryHeaders(folderPath, relDir, addedDirs);

                int depth = GetPathDepth(relPath);
                listFiles.Items.Add(new FileListItem(file, Path.GetFileName(file), false, folderPath, depth));
            }
        }

        /// <summary>
        /// Walks the relative directory one segment at a time and adds a header for each prefix not
        /// yet in addedDirs; HashSet.Add returning false marks a header already shown. Header depth
        /// is the segment index plus one, so files, whose depth is one more, sit one level inside
        /// their directory header.
        /// </summary>
        private void AddDirectoryHeaders(string rootPath, string relativeDir, HashSet<string> addedDirs)
        {
            if (string.IsNullOrEmpty(relativeDir))
                return;

            string currentRelative = "";
            string[] parts = relativeDir.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            for (int i = 0; i < parts.Length; i++)
            {
                currentRelative = string.IsNullOrEmpty(currentRelative) ? parts[i] : Path.Combine(currentRelative, parts[i]);

                if (!addedDirs.Add(currentRelative))
                    continue;

                listFiles.Items.Add(new FileListItem(null, parts[i], true, rootPath, i + 1));
            }
        }

        /// <summary>
        /// Counts path segments: Data\item.bmd gives 2, and an empty path gives 0.
        /// </summary>
        private int GetPathDepth(string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath))
                return 0;

            return relativePath.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length;
        }

        /// <summary>
        /// Fills currentSecretKey from Config.ini when a key exists. With no key the field stays as
        /// it was.
        /// </summary>
        private void LoadUserSecurityKey()
        {
            string serverKey = ReadSelectedServerSecurityKey();
            if (!string.IsNullOrEmpty(serverKey))
            {
                string hash = PortalHash(serverKey);
                currentSecretKey = Encoding.UTF8.GetBytes(hash);
            }
        }

        private string ReadIniValue(string keyName)
        {
            return RuntimeState.ReadConfigValue(iniPath, "Settings", keyName);
        }

        /// <summary>
        /// Finds the security key. It first tries the entry named by
        /// Settings/SelectedSecurityKeyName, when that name begins with SecurityKeySv and its value
        /// isn't blank. Otherwise it takes the first non-blank value among SecurityKeySv1 to
        /// SecurityKeySv20. It returns an empty string when nothing is found, and every caller
        /// treats that as a missing key.
        /// </summary>
        private string ReadSelectedServerSecurityKey()
        {
            string selectedKeyName = ReadIniValue("SelectedSecurityKeyName");
            if (!string.IsNullOrWhiteSpace(selectedKeyName) && selectedKeyName.StartsWith("SecurityKeySv", StringComparison.OrdinalIgnoreCase))
            {
                string selectedKey = ReadIniValue(selectedKeyName);
                if (!string.IsNullOrWhiteSpace(selectedKey))
                    return selectedKey;
            }

            for (int i = 1; i <= 20; i++)
            {
                string key = ReadIniValue("SecurityKeySv" + i);
                if (!string.IsNullOrWhiteSpace(key))
                    return key;
            }

            return "";
        }

        /// <summary>
        /// Uppercase hex of the MD5 of the UTF-8 input. It is always 32 characters from 0-9 and
        /// A-F, so currentSecretKey is 32 bytes long.
        /// </summary>
        private string PortalHash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] inputBytes = Encoding.UTF8.GetBytes(input);
                byte[] hashBytes = md5.ComputeHash(inputBytes);
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hashBytes)
                    sb.Append(b.ToString("X2"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// Sets every caption from the language table. It then rebuilds the guide text, restyles
        /// the mode buttons, redoes the layout and refreshes the status count, so the display
        /// matches the current mode and list.
        /// </summary>
        private void ApplyLanguage()
        {
            this.Text = GetLang("STR_TOOL_BMD_TITLE", "SOLRAVIK TOOLS BMD");
            btnBasicMode.Text = GetLang("STR_BMD_MODE_BASIC", "Mã hóa cơ bản");
            btnLanguageMode.Text = GetLang("STR_BMD_MODE_LANGUAGE", "Mã hóa đa ngôn ngữ");
            btnAddFiles.Text = GetLang("STR_ADD_FILES", "Thêm File");
            btnAddFolder.Text = GetLang("STR_ADD_FOLDER", "Thêm Thư Mục");
            btnCheckFiles.Text = GetLang("STR_PREVIEW_TSWMU", "Xem trước");
            btnReloadFiles.Text = GetLang("STR_RELOAD_FILES", "Reload");
            btnProcess.Text = GetLang("STR_ENCRYPT_FILES", "Mã hóa");
            btnDecrypt.Text = GetLang("STR_DECRYPT_FILES", "Giải mã");
            btnClear.Text = GetLang("STR_CLEAR", "Xóa Danh Sách");
            btnBrowseOutput.Text = GetLang("STR_BROWSE", "Chọn Nơi Lưu");
            grpLauncherLanguage.Text = GetLang("STR_LAUNCHER_ONLY_LANG", "Chức năng chỉ dành cho Launcher");
            lblLauncherLanguageHint.Text = GetLang("STR_LAUNCHER_LANG_HINT", "Bạn cần lựa chọn đúng với ngôn ngữ đã cấu hình trên Laucher.");
            dropGuideLabel.Text = BuildDropGuideText();
            StyleModeButtons();
            LayoutBmdControls();
            UpdateStatus();
        }

        /// <summary>
        /// Looks up a UI string in the shared language table, with def as the fallback text.
        /// </summary>
        private string GetLang(string key, string def)
        {
            return RuntimeState.GetLanguageString(key, def);
        }

        /// <summary>
        /// Creates the guide panel over listFiles with the same anchor and bounds; AutoScroll lets
        /// long guide text scroll inside it. The label sizes itself, and LayoutBmdControls later
        /// caps its width so the text wraps.
        /// </summary>
        private void SetupDropGuide()
        {
            dropGuidePanel = new Panel
            {
                Anchor = listFiles.Anchor,
                AutoScroll = true,
                BackColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle,
                Location = listFiles.Location,
                Size = listFiles.Size
            };

            dropGuideLabel = new Label
            {
                AutoSize = true,
                BackColor = Color.White,
                ForeColor = Color.FromArgb(44, 62, 80),
                Location = new Point(8, 8),
                Padding = new Padding(0),
                TextAlign = ContentAlignment.TopLeft
            };

            dropGuidePanel.Controls.Add(dropGuideLabel);
            this.Controls.Add(dropGuidePanel);
            // Brought to the front so it covers listFiles while visible.
            dropGuidePanel.BringToFront();
            ToggleDropGuide();
        }

        /// <summary>
        /// Picks the guide text for the current mode and fills {0} with a bullet list of
        /// LanguageModeFileNames, sorted case-insensitively. The Basic text has no {0}, so the list
        /// is not shown there. A blank translation falls back to a short generic guide.
        /// </summary>
        private string BuildDropGuideText()
        {
            string languageFileList = Environment.NewLine + "   - " + string.Join(Environment.NewLine + "   - ", LanguageModeFileNames.OrderBy(x => x, StringComparer.OrdinalIgnoreCase).ToArray());
            string text = currentEncryptionMode == BmdEncryptionMode.Language
                ? GetLang("STR_BMD_LANGUAGE_DROP_GUIDE", "Mã hóa đa ngôn ngữ:\n\n1. Tạo các thư mục Data\\Local\\En, Data\\Local\\Cn, Data\\Local\\Vn... theo ngôn ngữ cần mã hóa.\n\n2. Chọn đúng checkbox En, Cn, Vn... trước khi thêm thư mục.\n\n3. Có thể chọn thư mục chính, thư mục Data hoặc thư mục Local. Công cụ chỉ mã hóa file nằm trong ngôn ngữ đã chọn.\n\n4. Các file được hỗ trợ trong thư mục ngôn ngữ: {0}")
                : GetLang("STR_BMD_BASIC_DROP_GUIDE", "Mã hóa cơ bản:\n\n1. Kéo/chọn thư mục chính của client. Bên trong thường có main.exe, plugin.dll và thư mục Data.\n\n2. File cần mã hóa nằm theo dạng Thu_mục_chính\\Data\\...\n\n3. Không dùng checkbox ngôn ngữ trong chế độ này.\n\n4. Công cụ sẽ bỏ qua Data\\Local\\En, Data\\Local\\Cn, Data\\Local\\Vn và các thư mục ngôn ngữ khác.\n\n5. Chức năng chỉ hỗ trợ file .bmd và Lang.mpr.");
            if (string.IsNullOrWhiteSpace(text))
                text = GetLang("STR_BMD_DROP_GUIDE", "1. Kéo thư mục hoặc file vào khu vực này.\n\n2. Chức năng chỉ hỗ trợ file .bmd và Lang.mpr.");
            // Line breaks are normalised after formatting, so breaks written as bare LF in a
            // translation also show in the label.
            return NormalizeGuideLineBreaks(string.Format(text, languageFileList));
        }

        /// <summary>
        /// Same conversion as NormalizeTextForEditor, used for the guide label.
        /// </summary>
        private string NormalizeGuideLineBreaks(string text)
        {
            return (text ?? string.Empty)
                .Replace("\r\n", "\n")
                .Replace("\r", "\n")
                .Replace("\n", Environment.NewLine);
        }

        private void btnBasicMode_Click(object sender, EventArgs e)
        {
            SetEncryptionMode(BmdEncryptionMode.Basic);
        }

        private void btnLanguageMode_Click(object sender, EventArgs e)
        {
            SetEncryptionMode(BmdEncryptionMode.Language);
        }

        /// <summary>
        /// Central mode switch. Language is downgraded to Basic when not allowed. The mode is
        /// stored before the checkboxes are cleared, so the CheckedChanged events that clearing
        /// raises find Basic mode and return at once. The guide text is rebuilt and the input
        /// reloaded, so the list reflects the new filter.
        /// </summary>
        private void SetEncryptionMode(BmdEncryptionMode mode)
        {
            if (mode == BmdEncryptionMode.Language && !canUseLanguageEncryption)
                mode = BmdEncryptionMode.Basic;

            currentEncryptionMode = mode;
            UpdateLanguageControlsForMode();
            StyleModeButtons();
            if (dropGuideLabel != null)
                dropGuideLabel.Text = BuildDropGuideText();
            ReloadCurrentInput();
        }

        /// <summary>
        /// Basic is always clickable; Language only when permitted. The active mode gets the blue
        /// style.
        /// </summary>
        private void StyleModeButtons()
        {
            btnBasicMode.Enabled = true;
            btnLanguageMode.Enabled = canUseLanguageEncryption;

            StyleModeButton(btnBasicMode, currentEncryptionMode == BmdEncryptionMode.Basic);
            StyleModeButton(btnLanguageMode, currentEncryptionMode == BmdEncryptionMode.Language);
        }

        /// <summary>
        /// Blue fill with white text when active, light grey with dark text otherwise, both flat
        /// with a matching border. A null button is ignored.
        /// </summary>
        private void StyleModeButton(Button button, bool active)
        {
            if (button == null)
                return;

            button.BackColor = active ? Color.FromArgb(0, 122, 204) : Color.FromArgb(245, 247, 250);
            button.ForeColor = active ? Color.White : Color.FromArgb(33, 43, 54);
            button.FlatStyle = FlatStyle.Flat;
            button.FlatAppearance.BorderColor = active ? Color.FromArgb(0, 92, 160) : Color.FromArgb(190, 196, 204);
        }

        /// <summary>
        /// The language group is enabled only in Language mode. Outside it every box is cleared, so
        /// GetSelectedLanguageFolders cannot carry languages into Basic output.
        /// </summary>
        private void UpdateLanguageControlsForMode()
        {
            bool languageMode = currentEncryptionMode == BmdEncryptionMode.Language;
            grpLauncherLanguage.Enabled = languageMode;

            if (languageMode)
                return;

            foreach (CheckBox cb in GetLanguageCheckBoxes())
                cb.Checked = false;
        }
        /// <summary>
        /// Positions every control from the client size, stacking rows upward from the bottom and
        /// giving the list whatever height remains. With a 684x601 client: status at 570, process
        /// buttons at 524, language group at 436, output row at 405, action buttons at 365. The
        /// mode buttons are 324 wide, the list is 301 high, and Clear and Browse sit at x 572.
        /// </summary>
        private void LayoutBmdControls()
        {
            int margin = 12;
            int bottomMargin = 31;

            int modeGap = 12;
            int topButtonY = margin;

            int btnAddDropRightPadding = 100;
            int btnAddDropX = ClientSize.Width - margin - btnAddDropRightPadding;

            int statusY = ClientSize.Height - bottomMargin;
            int processY = statusY - 46;
            int languageY = processY - 88;
            int outputY = languageY - 31;
            int actionButtonsY = outputY - 40;

            int modeWidth = Math.Max(150, (ClientSize.Width - margin * 2 - modeGap) / 2);
            // Uses the list's current top, which is fixed at 58 below. The 120-pixel floor keeps
            // the list usable in small windows.
            int listHeight = Math.Max(120, actionButtonsY - listFiles.Top - 6);
            int processWidth = Math.Max(120, (ClientSize.Width - margin * 2 - 12) / 2);

            btnBasicMode.Location = new Point(margin, topButtonY);
            btnBasicMode.Size = new Size(modeWidth, 34);
            btnLanguageMode.Location = new Point(margin + modeWidth + modeGap, topButtonY);
            btnLanguageMode.Size = new Size(modeWidth, 34);

            listFiles.Location = new Point(margin, 58);
            listFiles.Size = new Size(Math.Max(260, ClientSize.Width - margin * 2), listHeight);

            btnAddFiles.Location = new Point(margin, actionButtonsY);
            btnAddFolder.Location = new Point(margin + 106, actionButtonsY);
            btnCheckFiles.Location = new Point(margin + 212, actionButtonsY);
            btnReloadFiles.Location = new Point(margin + 318, actionButtonsY);
            btnClear.Location = new Point(btnAddDropX, actionButtonsY);

            txtOutputDir.Location = new Point(margin, outputY);
            txtOutputDir.Size = new Size(Math.Max(120, btnAddDropX - margin - 6), txtOutputDir.Height);
            btnBrowseOutput.Location = new Point(btnAddDropX, outputY - 1);

            grpLauncherLanguage.Location = new Point(margin, languageY);
            grpLauncherLanguage.Size = new Size(Math.Max(260, ClientSize.Width - margin * 2), 78);

            btnProcess.Location = new Point(margin, processY);
            btnProcess.Size = new Size(processWidth, btnProcess.Height);
            btnDecrypt.Location = new Point(margin + processWidth + 12, processY);
            btnDecrypt.Size = new Size(processWidth, btnDecrypt.Height);

            lblStatus.Location = new Point(margin, statusY);

            if (dropGuidePanel != null)
            {
                // The guide follows the list's bounds, and its label is capped 24 pixels narrower
                // than the panel so long lines wrap.
                dropGuidePanel.Bounds = listFiles.Bounds;
                dropGuideLabel.MaximumSize = new Size(Math.Max(100, dropGuidePanel.ClientSize.Width - 24), 0);
            }
            ToggleDropGuide();
        }

        private void ToggleDropGuide()
        {
            if (dropGuidePanel == null)
                return;

            // Shows the guide only when no folders or files are selected and the list is empty,
            // and brings it above listFiles each time it appears.
            dropGuidePanel.Visible = !HasInputSelection() && listFiles.Items.Count == 0;
            if (dropGuidePanel.Visible)
                dropGuidePanel.BringToFront();
        }

        private bool HasInputSelection()
        {
            return selectedFolderRoots.Count > 0 || selectedFilePaths.Count > 0;
        }
        /// <summary>
        /// File picker whose default filter is .bmd and Lang.mpr. Added files go through
        /// AddInputPaths, which applies the mode checks.
        /// </summary>
        private void btnAddFiles_Click(object sender, EventArgs e)
        {
            string gameFilter = GetLang("STR_FILTER_GAME", "Game Files");
            string allFilter = GetLang("STR_FILTER_ALL", "All Files");
            string filter = string.Format("{0}|*.bmd;Lang.mpr|{1}|*.*", gameFilter, allFilter);
            OpenFileDialog openFileDialog = new OpenFileDialog { Multiselect = true, Filter = filter };
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                AddInputPaths(openFileDialog.FileNames);
                RebuildFileList();
                UpdateStatus();
            }
        }

        /// <summary>
        /// Replaces the whole selection with the picked folder, reloads, and starts the 20-second
        /// rescan timer, creating it on first use.
        /// </summary>
        private void btnAddFolder_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog folderDialog = new FolderBrowserDialog())
            {
                if (folderDialog.ShowDialog() == DialogResult.OK)
                {
                    ClearInputSelection();
                    selectedFolderPath = folderDialog.SelectedPath;
                    AddSelectedFolder(selectedFolderPath, GetActiveLanguageFolders());
                    ReloadCurrentInput();

                    if (folderScanTimer == null)
                    {
                        folderScanTimer = new Timer();
                        folderScanTimer.Interval = 20000;
                        folderScanTimer.Tick += (s, ev) => RefreshRequiredFileList();
                    }
                    folderScanTimer.Start();
                }
            }
        }

        /// <summary>
        /// Uses a file dialog as a folder picker. Existence and name checks are off and a
        /// placeholder file name is filled in, so the folder of whatever path comes back becomes
        /// the output directory.
        /// </summary>
        private void btnBrowseOutput_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Title = GetLang("STR_SELECT_SAVE_FOLDER", "Chọn nơi lưu file cập nhật");
                openFileDialog.CheckFileExists = false;
                openFileDialog.CheckPathExists = true;
                openFileDialog.ValidateNames = false;
                openFileDialog.FileName = "Select Folder";

                // Opens in the current output folder when that folder exists.
                if (!string.IsNullOrWhiteSpace(txtOutputDir.Text) && Directory.Exists(txtOutputDir.Text))
                    openFileDialog.InitialDirectory = txtOutputDir.Text;

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                    txtOutputDir.Text = Path.GetDirectoryName(openFileDialog.FileName);
            }
        }
        /// <summary>
        /// Re-syncs the checkboxes, re-validates and rebuilds the list from the stored selection,
        /// picking up changes on disk.
        /// </summary>
        private void btnReloadFiles_Click(object sender, EventArgs e)
        {
            ReloadCurrentInput();
        }
        /// <summary>
        /// Clears the selection and the list. UpdateStatus then shows a count of 0 and brings back
        /// the guide.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            ClearInputSelection();
            UpdateStatus();
        }

        /// <summary>
        /// Keeps each language box in step with the folders on disk while in Language mode.
        /// Unchecking a language whose folder exists in the selection is undone. Checking one that
        /// has no folder is undone with a warning. Any other change reloads the input. The guard
        /// flag wraps the programmatic reversals so they don't re-enter this handler.
        /// </summary>
        private void LanguageFolder_CheckedChanged(object sender, EventArgs e)
        {
            if (currentEncryptionMode != BmdEncryptionMode.Language)
                return;

            if (isSyncingLanguageFolders)
                return;

            CheckBox changedCheckBox = sender as CheckBox;
            if (changedCheckBox == null)
                return;

            // Tag holds the folder name; Text is the fallback when Tag is missing.
            string changedLang = changedCheckBox.Tag == null ? changedCheckBox.Text : changedCheckBox.Tag.ToString();
            if (!changedCheckBox.Checked && DoesLanguageFolderExistInSelection(changedLang))
            {
                isSyncingLanguageFolders = true;
                changedCheckBox.Checked = true;
                isSyncingLanguageFolders = false;
                ReloadCurrentInput();
            }
            else if (changedCheckBox.Checked && !CanSelectLanguageFolder(changedLang))
            {
                isSyncingLanguageFolders = true;
                changedCheckBox.Checked = false;
                isSyncingLanguageFolders = false;
                ShowMissingLanguageFolderWarning(changedLang);
            }
            else
            {
                ReloadCurrentInput();
            }
        }
        private void btnProcess_Click(object sender, EventArgs e)
        {
            EncryptSelectedFiles();
        }

        private void btnDecrypt_Click(object sender, EventArgs e)
        {
            DecryptSelectedFiles();
        }

        /// <summary>
        /// Runs the encrypt pass. Order: layout check, non-empty list, output folder, security key.
        /// Each file is transformed byte by byte and written under the output folder at its
        /// output-relative path, or over the source when no folder is set. Its lowercased path is
        /// collected, and at the end tswmu.dat is written and the selection cleared. Any exception
        /// stops the pass with an error message; files already written stay on disk.
        /// </summary>
        private void EncryptSelectedFiles()
        {
            if (WarnIfInvalidLanguageModeLayoutForCurrentInput())
                return;

            List<FileListItem> items = GetProcessableItems();

            if (items.Count == 0)
                return;

            // May open a folder picker. Cancelling it aborts the pass before any key is read.
            if (!EnsureOutputDirectorySelected())
                return;

            string serverIp = ReadSelectedServerSecurityKey();
            List<string> encryptedFiles = new List<string>();

            if (string.IsNullOrEmpty(serverIp))
            {
                MessageBox.Show(GetLang("STR_ERR_NO_KEY", "Chưa có SecurityKeySv trong Config.ini! Vào Plugin Setting chọn IP máy chủ rồi DOWNLOAD để lưu key."), GetLang("STR_ERROR", "Lỗi"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The raw 16-byte MD5 of the key text feeds the tswmu.dat key derivation.
            byte[] rawKey;
            using (MD5 md5 = MD5.Create())
                rawKey = md5.ComputeHash(Encoding.UTF8.GetBytes(serverIp));

            // The byte transform uses the ASCII hex form of the same MD5, not the raw bytes.
            string hash = PortalHash(serverIp);
            currentSecretKey = Encoding.UTF8.GetBytes(hash);

            try
            {
                int count = 0;
                string outputDir = txtOutputDir.Text.Trim();
                List<string> activeLanguages = GetActiveLanguageFolders();
                // Recreates the selected roots' full directory trees under the output folder
                // before any file is written.
                PreserveSelectedFolderDirectories(outputDir);

                foreach (FileListItem item in items)
                {
                    string srcFile = item.FullPath;
                    if (!File.Exists(srcFile))
                        continue;

                    // Filtered again with the languages as they are now, since the checkboxes may
                    // have changed after the list was built.
                    if (!IsAllowedEncryptionFileForMode(srcFile, item.RootPath, activeLanguages))
                        continue;

                    byte[] fileBytes = File.ReadAllBytes(srcFile);
                    // Each byte becomes NOT(byte XOR key byte), cycling through the 32 key bytes.
                    // With byte 0x41 and a key byte of 0x33, 0x41 XOR 0x33 is 0x72, and its
                    // complement 0x8D is written. The cast keeps the low 8 bits of the
                    // complemented int.
                    for (int idx = 0; idx < fileBytes.Length; idx++)
                    {
                        byte k = currentSecretKey[idx % currentSecretKey.Length];
                        fileBytes[idx] = (byte)(~(fileBytes[idx] ^ k));
                    }

                    string outputRelative = activeLanguages.Count > 0
                        ? GetLanguageModeOutputRelativePath(item, activeLanguages)
                        : GetOutputRelativePath(item);
                    // An empty output folder means the source file is overwritten in place.
                    string destFile = string.IsNullOrEmpty(outputDir)
                        ? srcFile
                        : Path.Combine(outputDir, outputRelative);
                    string destDir = Path.GetDirectoryName(destFile);

                    if (!string.IsNullOrEmpty(destDir) && !Directory.Exists(destDir))
                        Directory.CreateDirectory(destDir);

                    File.WriteAllBytes(destFile, fileBytes);
                    string protectedPath = GetProtectedListPath(outputRelative, activeLanguages).ToLower();
                    // In Language mode, an output path of exactly data\lang.mpr ends the run
                    // through the catch block with this message.
                    if (activeLanguages.Count > 0 && protectedPath.Equals("data\\lang.mpr", StringComparison.OrdinalIgnoreCase))
                        throw new InvalidOperationException("FolderLang mode generated invalid protected path data\\lang.mpr. Please select the parent folder that contains the selected language folders directly.");
                    encryptedFiles.Add(protectedPath);
                    count++;
                }

                string message = $"{GetLang("STR_PROCESS_DONE", "Đã tạo thành công")} {count}";

                // tswmu.dat goes to the output folder, or beside the first listed file when files
                // were written in place.
                string tswmuDir = string.IsNullOrEmpty(outputDir)
                    ? Path.GetDirectoryName(items[0].FullPath)
                    : outputDir;
                WriteSolravikMuDat(tswmuDir, encryptedFiles, rawKey, activeLanguages);

                MessageBox.Show(message, GetLang("STR_SUCCESS", "Thành công"),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);

                // A successful run empties the list and both selections, so the next run needs new
                // input.
                listFiles.Items.Clear();
                selectedFolderRoots.Clear();
                selectedFilePaths.Clear();
                UpdateStatus();
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetLang("STR_ERR_PROCESS", "Lỗi xử lý") + ": " + ex.Message,
                    GetLang("STR_ERROR", "Lỗi"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Reverses the encrypt pass with the same filters, key and output paths. It writes no
        /// tswmu.dat and leaves the list in place.
        /// </summary>
        private void DecryptSelectedFiles()
        {
            if (WarnIfInvalidLanguageModeLayoutForCurrentInput())
                return;

            List<FileListItem> items = GetProcessableItems();

            if (items.Count == 0)
                return;

            if (!EnsureOutputDirectorySelected())
                return;

            string serverIp = ReadSelectedServerSecurityKey();

            if (string.IsNullOrEmpty(serverIp))
            {
                MessageBox.Show(GetLang("STR_ERR_NO_KEY", "Chưa có SecurityKeySv trong Config.ini! Vào Plugin Setting chọn IP máy chủ rồi DOWNLOAD để lưu key."), GetLang("STR_ERROR", "Lỗi"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            string hash = PortalHash(serverIp);
            currentSecretKey = Encoding.UTF8.GetBytes(hash);

            try
            {
                int count = 0;
                string outputDir = txtOutputDir.Text.Trim();
                List<string> activeLanguages = GetActiveLanguageFolders();
                PreserveSelectedFolderDirectories(outputDir);

                foreach (FileListItem item in items)
                {
                    string srcFile = item.FullPath;
                    if (!File.Exists(srcFile))
                        continue;

                    if (!IsAllowedEncryptionFileForMode(srcFile, item.RootPath, activeLanguages))
                        continue;

                    byte[] fileBytes = File.ReadAllBytes(srcFile);
                    for (int idx = 0; idx < fileBytes.Length; idx++)
                    {
                        byte k = currentSecretKey[idx % currentSecretKey.Length];
                        // (~b) XOR k undoes ~(b XOR k). Continuing the encrypt example, ~0x8D has
                        // low byte 0x72, and 0x72 XOR 0x33 gives back 0x41.
                        fileBytes[idx] = (byte)(~fileBytes[idx] ^ k);
                    }

                    string outputRelative = activeLanguages.Count > 0
                        ? GetLanguageModeOutputRelativePath(item, activeLanguages)
                        : GetOutputRelativePath(item);
                    string destFile = string.IsNullOrEmpty(outputDir)
                        ? srcFile
                        : Path.Combine(outputDir, outputRelative);
                    string destDir = Path.GetDirectoryName(destFile);

                    if (!string.IsNullOrEmpty(destDir) && !Directory.Exists(destDir))
                        Directory.CreateDirectory(destDir);

                    File.WriteAllBytes(destFile, fileBytes);
                    count++;
                }

                string message = $"{GetLang("STR_DECRYPT_DONE", "Đã giải mã thành công")} {count}";
                MessageBox.Show(message, GetLang("STR_SUCCESS", "Thành công"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetLang("STR_ERR_PROCESS", "Lỗi xử lý") + ": " + ex.Message, GetLang("STR_ERROR", "Lỗi"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Returns true at once when the output box has text. Otherwise it asks for a folder and
        /// returns false on cancel or an empty pick.
        /// </summary>
        private bool EnsureOutputDirectorySelected()
        {
            if (!string.IsNullOrWhiteSpace(txtOutputDir.Text))
                return true;

            using (FolderBrowserDialog folderDialog = new FolderBrowserDialog())
            {
                folderDialog.Description = GetLang("STR_SELECT_OUTPUT_FOLDER", "Chọn nơi lưu file sau khi xử lý");
                if (folderDialog.ShowDialog(this) != DialogResult.OK || string.IsNullOrWhiteSpace(folderDialog.SelectedPath))
                    return false;

                txtOutputDir.Text = folderDialog.SelectedPath;
                return true;
            }
        }
        /// <summary>
        /// True for the extension .bmd or the exact file name Lang.mpr, both compared
        /// case-insensitively.
        /// </summary>
        private bool IsAllowedEncryptionFile(string filePath)
        {
            string fileName = Path.GetFileName(filePath);
            string extension = Path.GetExtension(fileName);

            return extension.Equals(".bmd", StringComparison.OrdinalIgnoreCase)
                || fileName.Equals("Lang.mpr", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Mode filter used by list building, the preview and both passes. Basic accepts every .bmd
        /// and Lang.mpr. Language rejects Lang.mpr sitting directly in Data and list files sitting
        /// directly in Data\Local. It accepts anything not under Data\Local, and under it only
        /// LanguageModeFileNames inside a selected language folder. With En selected,
        /// Data\Local\En\item.bmd passes, while Data\Local\Cn\item.bmd and Data\Local\En\other.bmd
        /// do not.
        /// </summary>
        private bool IsAllowedEncryptionFileForMode(string filePath, string rootPath, List<string> selectedLanguages)
        {
            if (!IsAllowedEncryptionFile(filePath))
                return false;

            if (currentEncryptionMode != BmdEncryptionMode.Language)
                return true;

            if (currentEncryptionMode == BmdEncryptionMode.Language && IsMisplacedLanguageMprPath(filePath, rootPath))
                return false;

            if (currentEncryptionMode == BmdEncryptionMode.Language && IsDirectDataLocalLanguageFile(filePath, rootPath))
                return false;

            if (!IsUnderDataLocalPath(filePath, rootPath))
                return true;

            string lang;
            string innerPath;
            if (TryGetDataLocalLanguagePath(filePath, rootPath, selectedLanguages, out lang, out innerPath))
                return LanguageModeFileNames.Contains(Path.GetFileName(innerPath));

            return false;
        }

        /// <summary>
        /// True when any two consecutive segments of the relative path are Data then Local.
        /// Client\Data\Local\En\x.bmd qualifies; Data\LocalX\x.bmd does not.
        /// </summary>
        private bool IsUnderDataLocalPath(string filePath, string rootPath)
        {
            string relativePath = GetRelativePathForModeCheck(filePath, rootPath);
            if (string.IsNullOrEmpty(relativePath))
                return false;

            string[] parts = relativePath.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (parts[i].Equals("Data", StringComparison.OrdinalIgnoreCase)
                    && parts[i + 1].Equals("Local", StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Flags a Lang.mpr whose parent segment is Data, as in Data\Lang.mpr, or one at the top
        /// level of a root that is itself a folder named Data. Lang.mpr inside Data\Local\En is not
        /// flagged.
        /// </summary>
        private bool IsMisplacedLanguageMprPath(string filePath, string rootPath)
        {
            if (string.IsNullOrEmpty(filePath) || !Path.GetFileName(filePath).Equals("Lang.mpr", StringComparison.OrdinalIgnoreCase))
                return false;

            string relativePath = GetRelativePathForModeCheck(filePath, rootPath);
            if (string.IsNullOrEmpty(relativePath))
                return false;

            string[] parts = relativePath.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (parts.Length == 1 && IsDataFolder(rootPath))
                return true;

            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (parts[i].Equals("Data", StringComparison.OrdinalIgnoreCase) && i == parts.Length - 2)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Flags a LanguageModeFileNames file whose parent segments are exactly Data then Local, as
        /// in Data\Local\item.bmd, or one at the top level of a root named Local.
        /// Data\Local\En\item.bmd is not flagged, because Local is not its direct parent.
        /// </summary>
        private bool IsDirectDataLocalLanguageFile(string filePath, string rootPath)
        {
            if (string.IsNullOrEmpty(filePath) || !LanguageModeFileNames.Contains(Path.GetFileName(filePath)))
                return false;

            string relativePath = GetRelativePathForModeCheck(filePath, rootPath);
            if (string.IsNullOrEmpty(relativePath))
                return false;

            string[] parts = relativePath.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (parts.Length == 1 && IsLocalFolder(rootPath))
                return true;

            for (int i = 0; i < parts.Length - 2; i++)
            {
                if (parts[i].Equals("Data", StringComparison.OrdinalIgnoreCase)
                    && parts[i + 1].Equals("Local", StringComparison.OrdinalIgnoreCase)
                    && i == parts.Length - 3)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Compares the path's last folder name with Data, ignoring trailing separators and case.
        /// </summary>
        private bool IsDataFolder(string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath))
                return false;

            string folderName = Path.GetFileName(folderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            return folderName.Equals("Data", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Same test for a folder named Local.
        /// </summary>
        private bool IsLocalFolder(string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath))
                return false;

            string folderName = Path.GetFileName(folderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            return folderName.Equals("Local", StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Language-mode error shown for a Lang.mpr found directly in Data.
        /// </summary>
        private void ShowMisplacedLanguageMprWarning(string filePath)
        {
            MessageBox.Show(
                GetLang("STR_LANG_MPR_WRONG_FOLDER", "Bạn đa ngôn ngữ không dùng Data\\Lang.mpr. Hãy dặt Lang.mpr vào dúng thư mục Data\\Local\\En, Data\\Local\\Cn, Data\\Local\\Vn... theo ngôn ngữ cần mã hóa."),
                GetLang("STR_ERROR", "Lỗi"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }

        /// <summary>
        /// Language-mode error shown for list files placed directly in Data\Local.
        /// </summary>
        private void ShowDirectDataLocalLanguageFileWarning(string filePath)
        {
            MessageBox.Show(
                GetLang("STR_LANG_LOCAL_DUPLICATE_FILES", "Bạn đa ngôn ngữ không mã hóa các file ngôn ngữ dặt trực tiếp trong Data\\Local. Hãy xóa các file trùng ở Data\\Local và chỉ dặt chúng trong Data\\Local\\En, Data\\Local\\Cn, Data\\Local\\Vn... theo ngôn ngữ cần mã hóa."),
                GetLang("STR_ERROR", "Lỗi"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }
        /// <summary>
        /// In Language mode, scans every file on disk under each existing root, not just the listed
        /// ones, and then the loose files. It stops at the first problem after showing one warning.
        /// It returns true when the input is invalid, so callers skip their work.
        /// </summary>
        private bool WarnIfInvalidLanguageModeLayoutForCurrentInput()
        {
            if (currentEncryptionMode != BmdEncryptionMode.Language)
                return false;

            foreach (string folder in selectedFolderRoots.ToArray())
            {
                if (!Directory.Exists(folder))
                    continue;

                if (WarnIfInvalidLanguageModeLayout(GetAllowedFilesRecursive(folder), folder))
                    return true;
            }

            return WarnIfInvalidLanguageModeLayout(selectedFilePaths.ToArray(), null);
        }

        /// <summary>
        /// The misplaced Lang.mpr check runs first, so at most one of the two warnings appears per
        /// call.
        /// </summary>
        private bool WarnIfInvalidLanguageModeLayout(IEnumerable<string> filePaths, string rootPath)
        {
            if (WarnIfMisplacedLanguageMpr(filePaths, rootPath))
                return true;

            return WarnIfDirectDataLocalLanguageFile(filePaths, rootPath);
        }

        /// <summary>
        /// Shows the warning for the first misplaced Lang.mpr found and returns true. In Basic mode
        /// or for a null list it returns false without a message.
        /// </summary>
        private bool WarnIfMisplacedLanguageMpr(IEnumerable<string> filePaths, string rootPath)
        {
            if (currentEncryptionMode != BmdEncryptionMode.Language || filePaths == null)
                return false;

            string wrongFile = filePaths.FirstOrDefault(file => IsMisplacedLanguageMprPath(file, rootPath));
            if (wrongFile == null)
                return false;

            ShowMisplacedLanguageMprWarning(wrongFile);
            return true;
        }

        /// <summary>
        /// Same pattern for the first list file placed directly in Data\Local.
        /// </summary>
        private bool WarnIfDirectDataLocalLanguageFile(IEnumerable<string> filePaths, string rootPath)
        {
            if (currentEncryptionMode != BmdEncryptionMode.Language || filePaths == null)
                return false;

            string wrongFile = filePaths.FirstOrDefault(file => IsDirectDataLocalLanguageFile(file, rootPath));
            if (wrongFile == null)
                return false;

            ShowDirectDataLocalLanguageFileWarning(wrongFile);
            return true;
        }

        private bool WarnIfMisplacedLanguageMpr(IEnumerable<FileListItem> items)
        {
            if (currentEncryptionMode != BmdEncryptionMode.Language || items == null)
                return false;

            FileListItem wrongItem = items.FirstOrDefault(item => item != null && IsMisplacedLanguageMprPath(item.FullPath, item.RootPath));
            if (wrongItem == null)
                return false;

            ShowMisplacedLanguageMprWarning(wrongItem.FullPath);
            return true;
        }

        private bool IsAllowedDataLocalFile(string filePath)
        {
            return LanguageModeFileNames.Contains(Path.GetFileName(filePath));
        }
        private bool IsAllowedLanguageModeFile(string filePath, string rootPath, List<string> selectedLanguages)
        {
            string lang;
            string innerPath;
            if (!TryGetDataLocalLanguagePath(filePath, rootPath, selectedLanguages, out lang, out innerPath))
                return false;

            return LanguageModeFileNames.Contains(Path.GetFileName(innerPath));
        }

        /// <summary>
        /// Finds the first Data, Local, &lt;lang&gt; run in the relative path whose &lt;lang&gt; is
        /// a selected language. It returns that language as spelled in the selection, plus the rest
        /// of the path after it. For Client\Data\Local\En\sub\item.bmd with En selected, it returns
        /// En and sub\item.bmd. No selection, or a Data\Local run followed by an unselected folder,
        /// gives false.
        /// </summary>
        private bool TryGetDataLocalLanguagePath(string filePath, string rootPath, List<string> selectedLanguages, out string lang, out string innerPath)
        {
            lang = null;
            innerPath = null;

            if (string.IsNullOrEmpty(filePath) || selectedLanguages == null || selectedLanguages.Count == 0)
                return false;

            string relativePath = GetRelativePathForModeCheck(filePath, rootPath);
            if (string.IsNullOrEmpty(relativePath))
                return false;

            string[] parts = relativePath.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // Stopping two short of the end ensures that parts[i + 2] exists.
            for (int i = 0; i < parts.Length - 2; i++)
            {
                if (!parts[i].Equals("Data", StringComparison.OrdinalIgnoreCase)
                    || !parts[i + 1].Equals("Local", StringComparison.OrdinalIgnoreCase))
                    continue;

                string matchedLanguage = selectedLanguages.FirstOrDefault(x => string.Equals(x, parts[i + 2], StringComparison.OrdinalIgnoreCase));
                if (matchedLanguage == null)
                    continue;

                lang = matchedLanguage;
                innerPath = string.Join(Path.DirectorySeparatorChar.ToString(), parts.Skip(i + 3).ToArray());
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the path relative to the root when the file lies under it, otherwise the full
        /// path, so segment checks still see folders such as Data and Local for loose files.
        /// </summary>
        private string GetRelativePathForModeCheck(string filePath, string rootPath)
        {
            if (string.IsNullOrEmpty(filePath))
                return null;

            if (!string.IsNullOrEmpty(rootPath) && IsPathUnderDirectory(filePath, rootPath))
                return GetRelativePath(rootPath, filePath);

            return filePath;
        }
        /// <summary>
        /// Output path in Basic form: the root folder name plus the path inside the root. Root
        /// C:\Work\Client and file C:\Work\Client\Data\item.bmd give Client\Data\item.bmd. A root
        /// with no name, such as a drive, uses root, and a file outside any root keeps only its
        /// file name.
        /// </summary>
        private string GetOutputRelativePath(FileListItem item)
        {
            if (!string.IsNullOrEmpty(item.RootPath) && IsPathUnderDirectory(item.FullPath, item.RootPath))
            {
                string rootName = Path.GetFileName(item.RootPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                if (string.IsNullOrEmpty(rootName))
                    rootName = "root";
                return Path.Combine(rootName, GetRelativePath(item.RootPath, item.FullPath));
            }

            return Path.GetFileName(item.FullPath);
        }

        /// <summary>
        /// Language-form output path. For a file inside a selected Data\Local\&lt;lang&gt; folder,
        /// it rebuilds Data\Local\&lt;lang&gt;\&lt;inner path&gt; and drops the root name and
        /// everything above Data. Other files fall back to the Basic form, and items without a root
        /// keep only their file name.
        /// </summary>
        private string GetLanguageModeOutputRelativePath(FileListItem item, List<string> selectedLanguages)
        {
            if (item == null || string.IsNullOrEmpty(item.RootPath) || string.IsNullOrEmpty(item.FullPath))
                return Path.GetFileName(item == null ? "" : item.FullPath);

            string lang;
            string innerPath;
            if (!TryGetDataLocalLanguagePath(item.FullPath, item.RootPath, selectedLanguages, out lang, out innerPath))
                return GetOutputRelativePath(item);

            return Path.Combine("Data", "Local", lang, innerPath);
        }

        private string GetProtectedListPath(string outputRelativePath, List<string> selectedLanguages)
        {
            return outputRelativePath;
        }

        /// <summary>
        /// Tags of the checked boxes in Vn, En, Cn, Th, Ru, Br order. Unlike
        /// GetActiveLanguageFolders, it reads them regardless of mode.
        /// </summary>
        private List<string> GetSelectedLanguageFolders()
        {
            List<string> selectedLanguages = new List<string>();
            foreach (CheckBox cb in GetLanguageCheckBoxes())
            {
                if (cb.Checked && cb.Tag != null)
                    selectedLanguages.Add(cb.Tag.ToString());
            }
            return selectedLanguages;
        }

        private CheckBox[] GetLanguageCheckBoxes()
        {
            return new CheckBox[] { chkLangVn, chkLangEn, chkLangCn, chkLangTh, chkLangRu, chkLangBr };
        }

        /// <summary>
        /// Empty in Basic mode, so callers can test Count &gt; 0 to mean Language mode with at
        /// least one language.
        /// </summary>
        private List<string> GetActiveLanguageFolders()
        {
            if (currentEncryptionMode != BmdEncryptionMode.Language)
                return new List<string>();

            return GetSelectedLanguageFolders();
        }

        /// <summary>
        /// In Language mode, checks exactly the boxes whose folder exists somewhere in the selected
        /// roots, with the guard flag raised. The try/finally lowers the flag even if an assignment
        /// throws.
        /// </summary>
        private void SyncLanguageCheckboxesFromInput()
        {
            if (currentEncryptionMode != BmdEncryptionMode.Language)
                return;

            isSyncingLanguageFolders = true;
            try
            {
                foreach (CheckBox cb in GetLanguageCheckBoxes())
                {
                    string lang = cb.Tag == null ? cb.Text : cb.Tag.ToString();
                    cb.Checked = DoesLanguageFolderExistInSelection(lang);
                }
            }
            finally
            {
                isSyncingLanguageFolders = false;
            }
        }

        private bool EnsureLanguageModeHasSelection()
        {
            if (currentEncryptionMode != BmdEncryptionMode.Language)
                return true;
            if (GetSelectedLanguageFolders().Count > 0)
                return true;

            MessageBox.Show(
                GetLang("STR_LANG_MODE_REQUIRE_SELECTION", "Vui lòng chọn ít nhất một checkbox ngôn ngữ trước khi dùng mã hóa đa ngôn ngữ."),
                GetLang("STR_ERROR", "Lỗi"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
            return false;
        }

        /// <summary>
        /// Fixed numeric ids written into the FolderLang line: En 0, Vn 1, Cn 2, Th 3, Ru 4, Br 5,
        /// compared case-insensitively. Any other name gives -1 and is left out of the line.
        /// </summary>
        private int GetLanguageFolderId(string lang)
        {
            if (lang.Equals("En", StringComparison.OrdinalIgnoreCase)) return 0;
            if (lang.Equals("Vn", StringComparison.OrdinalIgnoreCase)) return 1;
            if (lang.Equals("Cn", StringComparison.OrdinalIgnoreCase)) return 2;
            if (lang.Equals("Th", StringComparison.OrdinalIgnoreCase)) return 3;
            if (lang.Equals("Ru", StringComparison.OrdinalIgnoreCase)) return 4;
            if (lang.Equals("Br", StringComparison.OrdinalIgnoreCase)) return 5;
            return -1;
        }
        /// <summary>
        /// Appending a separator to the directory keeps C:\Client from matching C:\ClientOld\x.bmd.
        /// Both paths are made absolute and compared case-insensitively.
        /// </summary>
        private bool IsPathUnderDirectory(string filePath, string directoryPath)
        {
            string fullFilePath = Path.GetFullPath(filePath);
            string fullDirectoryPath = Path.GetFullPath(directoryPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return fullFilePath.StartsWith(fullDirectoryPath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Builds a relative path through Uri. The trailing separator makes MakeRelativeUri treat
        /// the base as a folder. Unescaping turns encoded characters such as %20 back into spaces,
        /// and forward slashes become the platform separator. Base C:\Work\Client and file
        /// C:\Work\Client\Data\x.bmd give Data\x.bmd.
        /// </summary>
        private string GetRelativePath(string basePath, string filePath)
        {
            string baseFull = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            Uri baseUri = new Uri(baseFull);
            Uri fileUri = new Uri(Path.GetFullPath(filePath));

            string relative = Uri.UnescapeDataString(baseUri.MakeRelativeUri(fileUri).ToString());
            return relative.Replace('/', Path.DirectorySeparatorChar);
        }
        /// <summary>
        /// Shows the number of non-header items and re-evaluates the guide overlay.
        /// </summary>
        private void UpdateStatus()
        {
            string format = GetLang("STR_STATUS_COUNT", "Số lượng file: {0}");
            lblStatus.Text = string.Format(format, GetProcessableItems().Count);
            ToggleDropGuide();
        }

        #region Drag & Drop

        /// <summary>
        /// Accepts only file-drop data, shown as a copy. Any other data gets no drop effect.
        /// </summary>
        private void listFiles_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.Copy;
            else
                e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Repeats the DragEnter check while the drag moves, so the effect stays correct over every
        /// child control.
        /// </summary>
        private void listFiles_DragOver(object sender, DragEventArgs e)
        {
            listFiles_DragEnter(sender, e);
        }

        private void listFiles_DragDrop(object sender, DragEventArgs e)
        {
            string[] paths = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (paths == null || paths.Length == 0) return;

            AddInputPaths(paths);
        }

        /// <summary>
        /// Handles picked or dropped paths. If any path is a folder, the selection is replaced by
        /// just those folders, and files in the same drop are ignored. Otherwise each file that
        /// passes the mode filter is added. In Language mode with languages selected, every file is
        /// rejected with one message per file.
        /// </summary>
        private void AddInputPaths(IEnumerable<string> paths)
        {
            // Languages are captured before ClearInputSelection resets the checkboxes, so
            // AddSelectedFolder sees the selection as it stood at drop time.
            List<string> activeLanguages = GetActiveLanguageFolders();
            string[] pathArray = paths == null ? new string[0] : paths.ToArray();
            string[] folders = pathArray.Where(Directory.Exists).ToArray();
            if (folders.Length > 0)
            {
                ClearInputSelection();
                foreach (string folder in folders)
                {
                    selectedFolderPath = folder;
                    AddSelectedFolder(folder, activeLanguages);
                }

                ReloadCurrentInput();
                return;
            }

            foreach (string path in pathArray)
            {
                if (activeLanguages.Count > 0)
                {
                    MessageBox.Show(
                        GetLang("STR_LANG_FOLDER_FILE_DROP_BLOCKED", "Khi dã chọn thư mục ngôn ngữ, vui lòng kéo/chọn một thư mục cha chứa dúng các thư mục ngôn ngữ dã chọn, không thêm file lẻ."),
                        GetLang("STR_ERROR", "Lỗi"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    continue;
                }

                if (File.Exists(path) && IsAllowedEncryptionFileForMode(path, null, activeLanguages))
                    AddSelectedFile(path);
            }

            ReloadCurrentInput();
        }

        /// <summary>
        /// Refresh order: sync the checkboxes from the folders, validate the layout, then rebuild.
        /// When validation fails, the list is not rebuilt and only the status is refreshed.
        /// </summary>
        private void ReloadCurrentInput()
        {
            SyncLanguageCheckboxesFromInput();
            if (WarnIfInvalidLanguageModeLayoutForCurrentInput())
            {
                UpdateStatus();
                return;
            }

            RefreshRequiredFileList();
        }

        /// <summary>
        /// Empties the selection and the list. In Language mode it unchecks every box, since no
        /// folder remains. It does not refresh the status.
        /// </summary>
        private void ClearInputSelection()
        {
            selectedFolderPath = "";
            listFiles.Items.Clear();
            selectedFolderRoots.Clear();
            selectedFilePaths.Clear();
            SyncLanguageCheckboxesFromInput();
        }

        /// <summary>
        /// Wires the drag handlers on the control and, recursively, on every child present at call
        /// time, so a drop anywhere on the form works. Removing each handler before adding it keeps
        /// a second call from doubling the handlers.
        /// </summary>
        private void EnableDropTarget(Control control)
        {
            control.AllowDrop = true;
            control.DragEnter -= listFiles_DragEnter;
            control.DragOver -= listFiles_DragOver;
            control.DragDrop -= listFiles_DragDrop;

            control.DragEnter += listFiles_DragEnter;
            control.DragOver += listFiles_DragOver;
            control.DragDrop += listFiles_DragDrop;

            foreach (Control child in control.Controls)
                EnableDropTarget(child);
        }

        /// <summary>
        /// Lazily yields every file under the folder, whatever its extension, using an explicit
        /// stack instead of recursion; callers do the filtering. A directory that can't be read
        /// contributes no files or subfolders instead of throwing. Order follows the stack, so
        /// callers that need a stable order sort the result.
        /// </summary>
        private IEnumerable<string> GetAllowedFilesRecursive(string folderPath)
        {
            Stack<string> folders = new Stack<string>();
            folders.Push(folderPath);

            while (folders.Count > 0)
            {
                string current = folders.Pop();
                string[] files;

                try
                {
                    files = Directory.GetFiles(current);
                }
                catch
                {
                    files = new string[0];
                }

                foreach (string file in files)
                    yield return file;

                string[] subFolders;
                try
                {
                    subFolders = Directory.GetDirectories(current);
                }
                catch
                {
                    subFolders = new string[0];
                }

                foreach (string subFolder in subFolders)
                    folders.Push(subFolder);
            }
        }

        /// <summary>
        /// Lazily yields every subdirectory under the folder, but not the folder itself, skipping
        /// unreadable ones the same way.
        /// </summary>
        private IEnumerable<string> GetDirectoriesRecursive(string folderPath)
        {
            Stack<string> folders = new Stack<string>();
            folders.Push(folderPath);

            while (folders.Count > 0)
            {
                string current = folders.Pop();
                string[] subFolders;

                try
                {
                    subFolders = Directory.GetDirectories(current);
                }
                catch
                {
                    subFolders = new string[0];
                }

                foreach (string subFolder in subFolders)
                {
                    yield return subFolder;
                    folders.Push(subFolder);
                }
            }
        }

        /// <summary>
        /// Mirrors each selected root's directory tree under outputDir\&lt;root name&gt;, including
        /// empty folders, using the same root naming as GetOutputRelativePath. Does nothing when no
        /// output folder is set.
        /// </summary>
        private void PreserveSelectedFolderDirectories(string outputDir)
        {
            if (string.IsNullOrWhiteSpace(outputDir))
                return;

            foreach (string rootPath in selectedFolderRoots.ToArray())
            {
                if (!Directory.Exists(rootPath))
                    continue;

                string rootName = Path.GetFileName(rootPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                if (string.IsNullOrEmpty(rootName))
                    rootName = "root";

                string destinationRoot = Path.Combine(outputDir, rootName);
                if (!Directory.Exists(destinationRoot))
                    Directory.CreateDirectory(destinationRoot);

                foreach (string directory in GetDirectoriesRecursive(rootPath))
                {
                    string relativeDir = GetRelativePath(rootPath, directory);
                    if (string.IsNullOrEmpty(relativeDir))
                        continue;

                    string outputDirectory = Path.Combine(destinationRoot, relativeDir);
                    if (!Directory.Exists(outputDirectory))
                        Directory.CreateDirectory(outputDirectory);
                }
            }
        }

        /// <summary>
        /// Shows a notice when no language is selected, then adds the folder's full path unless an
        /// equal path is already stored.
        /// </summary>
        private void AddSelectedFolder(string folderPath, List<string> selectedLanguages)
        {
            if (selectedLanguages == null || selectedLanguages.Count == 0)
                MessageBox.Show(GetLang("STR_DATA_FOLDER_WARNING", "Lưu ý: Hãy sử dụng thư mục cần mã hóa \"Data\" kéo vào để mã hóa sẽ có dạng Data/local hoặc Data/Lang.mpr."), GetLang("STR_NOTICE", "Thông báo"), MessageBoxButtons.OK, MessageBoxIcon.Warning);

            string fullPath = Path.GetFullPath(folderPath);
            if (!selectedFolderRoots.Any(x => string.Equals(Path.GetFullPath(x), fullPath, StringComparison.OrdinalIgnoreCase)))
                selectedFolderRoots.Add(fullPath);
        }
        private bool ValidateLanguageRootFolder(string folderPath, List<string> selectedLanguages)
        {
            string langContainerPath = GetLanguageContainerPath(folderPath, selectedLanguages);
            if (string.IsNullOrEmpty(langContainerPath))
            {
                string requiredLangs = string.Join(", ", selectedLanguages.ToArray());
                MessageBox.Show(string.Format(
                    GetLang("STR_LANG_FOLDER_MISMATCH", "Thư mục cha phải chứa đúng các thư mục: {0}. Không được thiếu hoặc có thêm thư mục khác."), requiredLangs),
                    GetLang("STR_ERROR", "Lỗi"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            string[] dirs = Directory.GetDirectories(langContainerPath);
            HashSet<string> actualDirs = new HashSet<string>(dirs.Select(d => Path.GetFileName(d)), StringComparer.OrdinalIgnoreCase);
            HashSet<string> requiredDirs = new HashSet<string>(selectedLanguages, StringComparer.OrdinalIgnoreCase);

            if (!requiredDirs.All(x => actualDirs.Contains(x)))
            {
                string requiredLangs = string.Join(", ", selectedLanguages.ToArray());
                MessageBox.Show(string.Format(
                    GetLang("STR_LANG_FOLDER_MISMATCH", "Thư mục cha phải chứa đúng các thư mục: {0}. Không được thiếu hoặc có thêm thư mục khác."), requiredLangs),
                    GetLang("STR_ERROR", "Lỗi"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A language can be checked only when some selected root holds its folder.
        /// </summary>
        private bool CanSelectLanguageFolder(string lang)
        {
            if (string.IsNullOrEmpty(lang))
                return false;

            return DoesLanguageFolderExistInSelection(lang);
        }

        private bool DoesLanguageFolderExistInSelection(string lang)
        {
            if (string.IsNullOrEmpty(lang) || selectedFolderRoots.Count == 0)
                return false;

            return selectedFolderRoots.Any(rootPath => DoesLanguageFolderExist(rootPath, lang));
        }

        /// <summary>
        /// A language folder counts as present when the root itself has that name or contains
        /// Data\Local\&lt;lang&gt;, Local\&lt;lang&gt; or &lt;lang&gt;. So a client root, its Data
        /// folder, its Local folder or the language folder itself can all be selected.
        /// </summary>
        private bool DoesLanguageFolderExist(string rootPath, string lang)
        {
            if (string.IsNullOrEmpty(rootPath) || string.IsNullOrEmpty(lang) || !Directory.Exists(rootPath))
                return false;

            string folderName = Path.GetFileName(rootPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            if (folderName.Equals(lang, StringComparison.OrdinalIgnoreCase))
                return true;

            if (Directory.Exists(Path.Combine(rootPath, "Data", "Local", lang)))
                return true;

            if (Directory.Exists(Path.Combine(rootPath, "Local", lang)))
                return true;

            if (Directory.Exists(Path.Combine(rootPath, lang)))
                return true;

            return false;
        }

        private void ShowMissingLanguageFolderWarning(string lang)
        {
            MessageBox.Show(string.Format(GetLang("STR_LANG_FOLDER_NOT_FOUND", "Bạn chưa có thư mục Data\\Local\\{0} trong thư mục đã kéo/chọn."), lang), GetLang("STR_ERROR", "Lỗi"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private string GetLanguageContainerPath(string folderPath, List<string> selectedLanguages)
        {
            if (string.IsNullOrEmpty(folderPath) || selectedLanguages == null || selectedLanguages.Count == 0)
                return null;

            string dataLocalPath = Path.Combine(folderPath, "Data", "Local");
            if (Directory.Exists(dataLocalPath))
                return dataLocalPath;

            string localPath = Path.Combine(folderPath, "Local");
            if (Directory.Exists(localPath))
                return localPath;

            string[] dirs = Directory.GetDirectories(folderPath);
            HashSet<string> actualDirs = new HashSet<string>(dirs.Select(d => Path.GetFileName(d)), StringComparer.OrdinalIgnoreCase);
            return selectedLanguages.All(x => actualDirs.Contains(x)) ? folderPath : null;
        }

        /// <summary>
        /// Deduplicates loose files by full path, case-insensitively.
        /// </summary>
        private void AddSelectedFile(string filePath)
        {
            string fullPath = Path.GetFullPath(filePath);
            if (!selectedFilePaths.Any(x => string.Equals(Path.GetFullPath(x), fullPath, StringComparison.OrdinalIgnoreCase)))
                selectedFilePaths.Add(fullPath);
        }

        #endregion

        #region Draw Helpers

        /// <summary>
        /// Folder icon: an 8x4 tab above a 17x11 body, both filled yellow and outlined.
        /// </summary>
        private void DrawFolderIcon(Graphics g, int x, int y)
        {
            Rectangle tab = new Rectangle(x + 1, y + 2, 8, 4);
            Rectangle body = new Rectangle(x, y + 5, 17, 11);
            using (SolidBrush fill = new SolidBrush(Color.FromArgb(255, 202, 89)))
            using (SolidBrush bodyFill = new SolidBrush(Color.FromArgb(255, 214, 102)))
            using (Pen border = new Pen(Color.FromArgb(202, 145, 38)))
            {
                g.FillRectangle(fill, tab);
                g.DrawRectangle(border, tab);
                g.FillRectangle(bodyFill, body);
                g.DrawRectangle(border, body);
            }
        }

        /// <summary>
        /// Page icon: a 15x17 white rectangle with a shaded triangle folded in at the top right
        /// corner.
        /// </summary>
        private void DrawFileIcon(Graphics g, int x, int y)
        {
            Point[] fold = new Point[] {
                new Point(x + 10, y),
                new Point(x + 15, y + 5),
                new Point(x + 10, y + 5)
            };
            Rectangle page = new Rectangle(x, y, 15, 17);
            using (SolidBrush fill = new SolidBrush(Color.White))
            using (SolidBrush fold_fill = new SolidBrush(Color.FromArgb(225, 232, 240)))
            using (Pen border = new Pen(Color.FromArgb(104, 117, 130)))
            {
                g.FillRectangle(fill, page);
                g.DrawRectangle(border, page);
                g.FillPolygon(fold_fill, fold);
                g.DrawLine(border, x + 10, y, x + 15, y + 5);
                g.DrawLine(border, x + 15, y + 5, x + 10, y + 5);
            }
        }
        #endregion

        /// <summary>
        /// Compares only file items, so headers with a null FullPath are never passed to
        /// GetFullPath.
        /// </summary>
        private bool ContainsFileItem(string filePath)
        {
            string normalized = Path.GetFullPath(filePath);
            foreach (object item in listFiles.Items)
            {
                FileListItem fileItem = item as FileListItem;
                if (fileItem != null && !fileItem.IsHeader && string.Equals(Path.GetFullPath(fileItem.FullPath), normalized, StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The work list for every action: file items that have a path, in list order.
        /// </summary>
        private List<FileListItem> GetProcessableItems()
        {
            List<FileListItem> result = new List<FileListItem>();
            foreach (object item in listFiles.Items)
            {
                FileListItem fileItem = item as FileListItem;
                if (fileItem != null && !fileItem.IsHeader && !string.IsNullOrEmpty(fileItem.FullPath))
                    result.Add(fileItem);
            }

            return result;
        }

        private void tools_1_Load(object sender, EventArgs e)
        {
            UpdateStatus();
        }

        /// <summary>
        /// PBKDF2 with SHA-256 and 50000 iterations. The same key and salt always give the same
        /// bytes, which lets the reader rebuild both keys from the stored salt.
        /// </summary>
        private byte[] DeriveKey(byte[] baseKey, byte[] salt, int size)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(baseKey, salt, 50000, HashAlgorithmName.SHA256))
            {
                return pbkdf2.GetBytes(size);
            }
        }

        /// <summary>
        /// Writes tswmu.dat after an encrypt pass. In Language mode the first line is FolderLang
        /// with id=name pairs; the collected paths follow, lowercased, in processing order, joined
        /// with LF. The binary layout and key derivation match WriteSolravikMuDatPlainText, so the
        /// same reader and editor open files written by either method.
        /// </summary>
        private void WriteSolravikMuDat(string outputDir, List<string> encryptedFiles, byte[] rawKey, List<string> selectedLanguages)
        {
            List<string> files = new List<string>();
            if (selectedLanguages != null && selectedLanguages.Count > 0)
            {
                List<string> langMap = new List<string>();
                foreach (string lang in selectedLanguages)
                {
                    int langId = GetLanguageFolderId(lang);
                    if (langId >= 0)
                        langMap.Add(langId + "=" + lang);
                }

                files.Add("FolderLang:" + string.Join(",", langMap));
            }

            files.AddRange(encryptedFiles.Select(x => x.ToLower()));
            string plainText = string.Join("\n", files);
            string path = Path.Combine(outputDir, "tswmu.dat");
            LogSolravikMuDatWrite("encrypt-process", path, plainText, selectedLanguages);
            byte[] plain = Encoding.UTF8.GetBytes(plainText);
            byte[] keySalt = new byte[16];
            byte[] iv = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(keySalt);
                rng.GetBytes(iv);
            }

            byte[] cipherKey = DeriveKey(rawKey, keySalt, 32);
            byte[] hmacKey = DeriveKey(rawKey, Encoding.UTF8.GetBytes("TSWMU_HMAC_SALT_2026"), 32);
            byte[] encrypted;
            using (var aes = Aes.Create())
            {
                aes.KeySize = 256;
                aes.BlockSize = 128;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = cipherKey;
                aes.IV = iv;
                using (var encryptor = aes.CreateEncryptor())
                {
                    encrypted = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                }
            }

            byte[] magic = Encoding.ASCII.GetBytes("TSWMU2");
            byte[] signed = new byte[magic.Length + keySalt.Length + iv.Length + encrypted.Length];
            Buffer.BlockCopy(magic, 0, signed, 0, magic.Length);
            Buffer.BlockCopy(keySalt, 0, signed, magic.Length, keySalt.Length);
            Buffer.BlockCopy(iv, 0, signed, magic.Length + keySalt.Length, iv.Length);
            Buffer.BlockCopy(encrypted, 0, signed, magic.Length + keySalt.Length + iv.Length, encrypted.Length);

            byte[] signature;
            using (var hmac = new HMACSHA256(hmacKey))
            {
                signature = hmac.ComputeHash(signed);
            }

            byte[] output = new byte[signed.Length + signature.Length];
            Buffer.BlockCopy(signed, 0, output, 0, signed.Length);
            Buffer.BlockCopy(signature, 0, output, signed.Length, signature.Length);
            File.WriteAllBytes(path, output);
        }

        /// <summary>
        /// Disposes the designer container. Controls in the Controls collection are disposed by the
        /// base Form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls and hooks their events. Most positions and sizes set here are
        /// replaced by LayoutBmdControls, and most captions by ApplyLanguage. The checkbox Tag
        /// values are what the language code reads.
        /// </summary>
        private void InitializeComponent()
        {
            listFiles = new ListBox();
            btnBasicMode = new Button();
            btnLanguageMode = new Button();
            btnAddFiles = new Button();
            btnAddFolder = new Button();
            btnProcess = new Button();
            btnDecrypt = new Button();
            btnClear = new Button();
            txtOutputDir = new TextBox();
            btnBrowseOutput = new Button();
            lblStatus = new Label();
            btnCheckFiles = new Button();
            btnReloadFiles = new Button();
            chkLangVn = new CheckBox();
            chkLangEn = new CheckBox();
            chkLangCn = new CheckBox();
            chkLangTh = new CheckBox();
            chkLangRu = new CheckBox();
            chkLangBr = new CheckBox();
            lblLauncherLanguageHint = new Label();
            grpLauncherLanguage = new GroupBox();
            grpLauncherLanguage.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnBasicMode
            // 
            btnBasicMode.Location = new Point(12, 12);
            btnBasicMode.Name = "btnBasicMode";
            btnBasicMode.Size = new Size(160, 34);
            btnBasicMode.TabIndex = 18;
            btnBasicMode.Text = "Mã hóa cơ bản";
            btnBasicMode.UseVisualStyleBackColor = false;
            btnBasicMode.Click += btnBasicMode_Click;
            // 
            // btnLanguageMode
            // 
            btnLanguageMode.Location = new Point(184, 12);
            btnLanguageMode.Name = "btnLanguageMode";
            btnLanguageMode.Size = new Size(180, 34);
            btnLanguageMode.TabIndex = 19;
            btnLanguageMode.Text = "Mã hóa đa ngôn ngữ";
            btnLanguageMode.UseVisualStyleBackColor = false;
            btnLanguageMode.Click += btnLanguageMode_Click;
            // 
            // btnCheckFiles
            // 
            btnCheckFiles.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnCheckFiles.Location = new Point(224, 165);
            btnCheckFiles.Name = "btnCheckFiles";
            btnCheckFiles.Size = new Size(100, 30);
            btnCheckFiles.TabIndex = 8;
            btnCheckFiles.Text = GetLang("STR_CHECK_FILES", "Kiểm tra");
            btnCheckFiles.UseVisualStyleBackColor = true;
            btnCheckFiles.Click += btnCheckFiles_Click;
            // 
            // btnReloadFiles
            // 
            btnReloadFiles.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnReloadFiles.Location = new Point(330, 165);
            btnReloadFiles.Name = "btnReloadFiles";
            btnReloadFiles.Size = new Size(90, 30);
            btnReloadFiles.TabIndex = 20;
            btnReloadFiles.Text = "Reload";
            btnReloadFiles.UseVisualStyleBackColor = true;
            btnReloadFiles.Click += btnReloadFiles_Click;
            // 
            // listFiles
            // 
            listFiles.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            listFiles.FormattingEnabled = true;
            listFiles.Location = new Point(12, 58);
            listFiles.Name = "listFiles";
            listFiles.Size = new Size(460, 101);
            listFiles.TabIndex = 0;
            // 
            // btnAddFiles
            // 
            btnAddFiles.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnAddFiles.Location = new Point(12, 165);
            btnAddFiles.Name = "btnAddFiles";
            btnAddFiles.Size = new Size(100, 30);
            btnAddFiles.TabIndex = 1;
            btnAddFiles.Text = "Add Files";
            btnAddFiles.Click += btnAddFiles_Click;
            // 
            // btnAddFolder
            // 
            btnAddFolder.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnAddFolder.Location = new Point(118, 165);
            btnAddFolder.Name = "btnAddFolder";
            btnAddFolder.Size = new Size(100, 30);
            btnAddFolder.TabIndex = 2;
            btnAddFolder.Text = "Add Folder";
            btnAddFolder.Click += btnAddFolder_Click;
            // 
            // btnClear
            // 
            btnClear.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnClear.Location = new Point(372, 165);
            btnClear.Name = "btnClear";
            btnClear.Size = new Size(100, 30);
            btnClear.TabIndex = 3;
            btnClear.Text = "Clear All";
            btnClear.Click += btnClear_Click;
            // 
            // txtOutputDir
            // 
            txtOutputDir.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            txtOutputDir.Location = new Point(12, 205);
            txtOutputDir.Name = "txtOutputDir";
            txtOutputDir.Size = new Size(354, 23);
            txtOutputDir.TabIndex = 4;
            // 
            // btnBrowseOutput
            // 
            btnBrowseOutput.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnBrowseOutput.Location = new Point(372, 204);
            btnBrowseOutput.Name = "btnBrowseOutput";
            btnBrowseOutput.Size = new Size(100, 23);
            btnBrowseOutput.TabIndex = 5;
            btnBrowseOutput.Text = "Browse";
            btnBrowseOutput.Click += btnBrowseOutput_Click;
            // 
            // grpLauncherLanguage
            // 
            grpLauncherLanguage.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            grpLauncherLanguage.Controls.Add(chkLangVn);
            grpLauncherLanguage.Controls.Add(chkLangEn);
            grpLauncherLanguage.Controls.Add(chkLangCn);
            grpLauncherLanguage.Controls.Add(chkLangTh);
            grpLauncherLanguage.Controls.Add(chkLangRu);
            grpLauncherLanguage.Controls.Add(chkLangBr);
            grpLauncherLanguage.Controls.Add(lblLauncherLanguageHint);
            grpLauncherLanguage.Location = new Point(12, 236);
            grpLauncherLanguage.Name = "grpLauncherLanguage";
            grpLauncherLanguage.Size = new Size(460, 78);
            grpLauncherLanguage.TabIndex = 15;
            grpLauncherLanguage.TabStop = false;
            grpLauncherLanguage.Text = "Chức năng chỉ dành cho Launcher";
            // 
            // lblLauncherLanguageHint
            // 
            lblLauncherLanguageHint.AutoSize = true;
            lblLauncherLanguageHint.Location = new Point(12, 20);
            lblLauncherLanguageHint.Name = "lblLauncherLanguageHint";
            lblLauncherLanguageHint.Size = new Size(0, 13);
            lblLauncherLanguageHint.TabIndex = 17;
            // 
            // chkLangVn
            // 
            chkLangVn.AutoSize = true;
            chkLangVn.Location = new Point(12, 45);
            chkLangVn.Name = "chkLangVn";
            chkLangVn.Size = new Size(39, 17);
            chkLangVn.TabIndex = 9;
            chkLangVn.Tag = "Vn";
            chkLangVn.Text = "Vn";
            chkLangVn.CheckedChanged += LanguageFolder_CheckedChanged;
            // 
            // chkLangEn
            // 
            chkLangEn.AutoSize = true;
            chkLangEn.Location = new Point(72, 45);
            chkLangEn.Name = "chkLangEn";
            chkLangEn.Size = new Size(39, 17);
            chkLangEn.TabIndex = 10;
            chkLangEn.Tag = "En";
            chkLangEn.Text = "En";
            chkLangEn.CheckedChanged += LanguageFolder_CheckedChanged;
            // 
            // chkLangCn
            // 
            chkLangCn.AutoSize = true;
            chkLangCn.Location = new Point(132, 45);
            chkLangCn.Name = "chkLangCn";
            chkLangCn.Size = new Size(39, 17);
            chkLangCn.TabIndex = 11;
            chkLangCn.Tag = "Cn";
            chkLangCn.Text = "Cn";
            chkLangCn.CheckedChanged += LanguageFolder_CheckedChanged;
            // 
            // chkLangTh
            // 
            chkLangTh.AutoSize = true;
            chkLangTh.Location = new Point(192, 45);
            chkLangTh.Name = "chkLangTh";
            chkLangTh.Size = new Size(39, 17);
            chkLangTh.TabIndex = 12;
            chkLangTh.Tag = "Th";
            chkLangTh.Text = "Th";
            chkLangTh.CheckedChanged += LanguageFolder_CheckedChanged;
            // 
            // chkLangRu
            // 
            chkLangRu.AutoSize = true;
            chkLangRu.Location = new Point(252, 45);
            chkLangRu.Name = "chkLangRu";
            chkLangRu.Size = new Size(39, 17);
            chkLangRu.TabIndex = 13;
            chkLangRu.Tag = "Ru";
            chkLangRu.Text = "Ru";
            chkLangRu.CheckedChanged += LanguageFolder_CheckedChanged;
            // 
            // chkLangBr
            // 
            chkLangBr.AutoSize = true;
            chkLangBr.Location = new Point(312, 45);
            chkLangBr.Name = "chkLangBr";
            chkLangBr.Size = new Size(36, 17);
            chkLangBr.TabIndex = 14;
            chkLangBr.Tag = "Br";
            chkLangBr.Text = "Br";
            chkLangBr.CheckedChanged += LanguageFolder_CheckedChanged;
            // 
            // btnProcess
            // 
            btnProcess.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            btnProcess.BackColor = Color.DodgerBlue;
            btnProcess.ForeColor = Color.White;
            btnProcess.Location = new Point(12, 324);
            btnProcess.Name = "btnProcess";
            btnProcess.Size = new Size(225, 40);
            btnProcess.TabIndex = 6;
            btnProcess.Text = "Encrypt";
            btnProcess.UseVisualStyleBackColor = false;
            btnProcess.Click += btnProcess_Click;
            // 
            // btnDecrypt
            // 
            btnDecrypt.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnDecrypt.BackColor = Color.SeaGreen;
            btnDecrypt.ForeColor = Color.White;
            btnDecrypt.Location = new Point(247, 324);
            btnDecrypt.Name = "btnDecrypt";
            btnDecrypt.Size = new Size(225, 40);
            btnDecrypt.TabIndex = 16;
            btnDecrypt.Text = "Decrypt";
            btnDecrypt.UseVisualStyleBackColor = false;
            btnDecrypt.Click += btnDecrypt_Click;
            // 
            // lblStatus
            // 
            lblStatus.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            lblStatus.AutoSize = true;
            lblStatus.Location = new Point(12, 370);
            lblStatus.Name = "lblStatus";
            lblStatus.Size = new Size(40, 13);
            lblStatus.TabIndex = 7;
            lblStatus.Text = "Status";
            // 
            // tools_1
            // 
            this.ClientSize = new Size(484, 401);
            this.MinimumSize = new Size(500, 440);
            this.Controls.Add(grpLauncherLanguage);
            this.Controls.Add(btnLanguageMode);
            this.Controls.Add(btnBasicMode);
            this.Controls.Add(lblStatus);
            this.Controls.Add(btnDecrypt);
            this.Controls.Add(btnProcess);
            this.Controls.Add(btnBrowseOutput);
            this.Controls.Add(txtOutputDir);
            this.Controls.Add(btnClear);
            this.Controls.Add(btnAddFolder);
            this.Controls.Add(btnAddFiles);
            this.Controls.Add(btnReloadFiles);
            this.Controls.Add(listFiles);
            this.Controls.Add(btnCheckFiles);
            this.Name = "tools_1";
            this.Load += tools_1_Load;
            grpLauncherLanguage.ResumeLayout(false);
            grpLauncherLanguage.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
