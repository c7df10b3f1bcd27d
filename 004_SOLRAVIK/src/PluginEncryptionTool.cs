/*
 * Provides a fixed dialog that converts a small set of known plugin files into their .bmd
 * counterparts and back, using a security key from Config.ini. A file arrives through the open
 * dialog or by drag and drop. Every selection then goes through UpdateSelectedFile, which uses
 * DetectMode to pick the mode and output name from the file name alone, and then sets the process
 * button and guide text to match. ProcessSelectedFile relies on that shared state: it reads the
 * key, runs BmdFileCrypto over the whole file, writes the result beside the source and selects the
 * output, so the next press reverses the step.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace SOLRAVIK
{
    public class PluginEncryptionTool : Form
    {
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern long GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Maps each supported plain file name to its encrypted name. Matching ignores case, so a
        /// selected buffeffect.XML still yields BuffEffect.bmd. Each key here appears as a value in
        /// DecryptOutputs and the other way round, which keeps the two directions a round trip.
        /// </summary>
        private static readonly Dictionary<string, string> EncryptOutputs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "BuffEffect.xml", "BuffEffect.bmd" },
            { "LoadEffect.txt", "LoadEffect.bmd" },
            { "loadTexture.txt", "loadTexture.bmd" },
            { "MonsterEffect.xml", "MonsterEffect.bmd" },
            { "thoitrang.xml", "thoitrang.bmd" }
        };

        /// <summary>
        /// Inverse of EncryptOutputs, consulted only after a miss there. No name is a key in both
        /// tables, since these keys all end in .bmd and those do not.
        /// </summary>
        private static readonly Dictionary<string, string> DecryptOutputs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "BuffEffect.bmd", "BuffEffect.xml" },
            { "LoadEffect.bmd", "LoadEffect.txt" },
            { "loadTexture.bmd", "loadTexture.txt" },
            { "MonsterEffect.bmd", "MonsterEffect.xml" },
            { "thoitrang.bmd", "thoitrang.xml" }
        };

        private readonly Label lblTitle;
        private readonly Label lblGuide;
        private readonly Label lblSelectedFile;
        private readonly Button btnChooseFile;
        private readonly Button btnProcess;
        private readonly Button btnClose;
        private readonly string iniPath = Path.Combine(Application.StartupPath, "Config.ini");

        /// <summary>
        /// UpdateSelectedFile turns a null path into an empty string, so this is never null.
        /// </summary>
        private string selectedFilePath = "";
        /// <summary>
        /// Can become null when DetectMode finds no match; the IsNullOrWhiteSpace checks in
        /// ProcessSelectedFile cover that case.
        /// </summary>
        private string selectedOutputName = "";
        /// <summary>
        /// Decides what the process button does; only Encrypt and Decrypt enable it.
        /// </summary>
        private ProcessMode currentMode = ProcessMode.None;

        public PluginEncryptionTool()
        {
            // Runs first so ClientSize is already 480 wide when lblTitle takes its width from it,
            // letting the centred title span the whole client area.
            InitializeComponent();

            lblTitle = new Label
            {
                Location = new Point(0, 18),
                Size = new Size(ClientSize.Width, 36),
                TextAlign = ContentAlignment.MiddleCenter,
                Font = new Font("Segoe UI", 16F, FontStyle.Bold),
                ForeColor = Color.FromArgb(52, 105, 230)
            };

            lblGuide = new Label
            {
                Location = new Point(30, 68),
                Size = new Size(420, 112),
                TextAlign = ContentAlignment.MiddleCenter,
                BorderStyle = BorderStyle.FixedSingle,
                BackColor = Color.FromArgb(248, 250, 252),
                ForeColor = Color.FromArgb(60, 66, 74)
            };

            lblSelectedFile = new Label
            {
                Location = new Point(30, 192),
                Size = new Size(420, 34),
                TextAlign = ContentAlignment.MiddleLeft,
                AutoEllipsis = true,
                ForeColor = Color.DimGray
            };

            btnChooseFile = CreateButton(new Point(30, 242), new Size(130, 36), Color.FromArgb(13, 110, 253), Color.White);
            btnProcess = CreateButton(new Point(175, 242), new Size(130, 36), Color.FromArgb(34, 197, 94), Color.White);
            btnProcess.Enabled = false;
            btnClose = CreateButton(new Point(320, 242), new Size(130, 36), Color.Gainsboro, Color.Black);

            // Each button forwards to a parameterless method, so the same logic can also be
            // reached without a click.
            btnChooseFile.Click += (s, e) => ChooseFile();
            btnProcess.Click += (s, e) => ProcessSelectedFile();
            btnClose.Click += (s, e) => Close();

            // The form and the guide label share the same drag handlers, so a drop follows one
            // path whichever control receives it.
            DragEnter += (s, e) => HandleDragEnter(e);
            DragDrop += (s, e) => HandleDragDrop(e);
            lblGuide.DragEnter += (s, e) => HandleDragEnter(e);
            lblGuide.DragDrop += (s, e) => HandleDragDrop(e);

            Controls.Add(lblTitle);
            Controls.Add(lblGuide);
            Controls.Add(lblSelectedFile);
            Controls.Add(btnChooseFile);
            Controls.Add(btnProcess);
            Controls.Add(btnClose);

            // Sets the captions, then UpdateSelectedFile("") puts the form in its empty state: a
            // grey, disabled button and the drop guide text.
            ApplyLanguage();
            UpdateSelectedFile("");
        }

        private string GetLang(string key, string fallback)
        {
            return RuntimeState.GetLanguageString(key, fallback);
        }

        private void InitializeComponent()
        {
            Text = "MÃ HÓA PLUGIN";
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(480, 315);
            BackColor = Color.White;
            Font = new Font("Segoe UI", 9F, FontStyle.Regular);
            Icon = SOLRAVIK.Properties.Resources.logo;
            AllowDrop = true;
        }

        /// <summary>
        /// Builds a flat, borderless button with a hand cursor; the caller attaches Click handlers
        /// and adds it to Controls.
        /// </summary>
        private Button CreateButton(Point location, Size size, Color backColor, Color foreColor)
        {
            var button = new Button
            {
                Location = location,
                Size = size,
                BackColor = backColor,
                ForeColor = foreColor,
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand
            };
            button.FlatAppearance.BorderSize = 0;
            return button;
        }

        private void ApplyLanguage()
        {
            lblTitle.Text = GetLang("STR_PLUGIN_ENCRYPT_TITLE", "MÃ HÓA PLUGIN");
            btnChooseFile.Text = GetLang("STR_CHOOSE_FILE", "CHOOSE FILE");
            btnProcess.Text = GetLang("STR_ENCRYPT_FILES", "Encrypt");
            btnClose.Text = GetLang("STR_CLOSE", "CLOSE");
        }

        private void ChooseFile()
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Title = GetLang(
                    "STR_PLUGIN_ENCRYPT_SELECT_FILE",
                    "Select BuffEffect.xml, LoadEffect.txt, loadTexture.txt, MonsterEffect.xml or matching .bmd files");
                // The first filter lists exact file names rather than wildcards, so by default
                // only supported names are shown. The other filters let any file through, and
                // DetectMode then rejects it.
                dialog.Filter = "Supported files|BuffEffect.xml;LoadEffect.txt;loadTexture.txt;MonsterEffect.xml;thoitrang.xml;BuffEffect.bmd;LoadEffect.bmd;loadTexture.bmd;thoitrang.bmd;MonsterEffect.bmd|XML files|*.xml|Text files|*.txt|BMD files|*.bmd|All files|*.*";

                // A cancelled dialog leaves the current selection untouched.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    UpdateSelectedFile(dialog.FileName);
                }
            }
        }

        private void HandleDragEnter(DragEventArgs e)
        {
            // Accepts only file-drop data; any other payload gets None, which refuses the drop.
            e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        private void HandleDragDrop(DragEventArgs e)
        {
            string[] paths = e.Data.GetData(DataFormats.FileDrop) as string[];
            // A drop without file paths is ignored and keeps the previous selection.
            if (paths == null || paths.Length == 0) return;

            // Only the first path is used when several files are dropped.
            UpdateSelectedFile(paths[0]);
        }

        /// <summary>
        /// ChooseFile, drag and drop, the constructor and a finished process all change the
        /// selection through this method, so the mode, button and guide text stay in step.
        /// </summary>
        private void UpdateSelectedFile(string path)
        {
            selectedFilePath = path ?? "";
            currentMode = DetectMode(selectedFilePath, out selectedOutputName);

            lblSelectedFile.Text = string.IsNullOrWhiteSpace(selectedFilePath)
                ? GetLang("STR_NO_FILE_SELECTED", "No file selected")
                : selectedFilePath;

            // Example: selecting an existing LoadEffect.txt gives Encrypt, a green button and the
            // guide text "LoadEffect.txt -> LoadEffect.bmd".
            if (currentMode == ProcessMode.Encrypt)
            {
                btnProcess.Text = GetLang("STR_ENCRYPT_FILES", "Encrypt");
                btnProcess.Enabled = true;
                btnProcess.BackColor = Color.FromArgb(34, 197, 94);
                lblGuide.Text = Path.GetFileName(selectedFilePath) + " -> " + selectedOutputName;
            }
            else if (currentMode == ProcessMode.Decrypt)
            {
                btnProcess.Text = GetLang("STR_DECRYPT_FILES", "Decrypt");
                btnProcess.Enabled = true;
                btnProcess.BackColor = Color.FromArgb(245, 158, 11);
                lblGuide.Text = Path.GetFileName(selectedFilePath) + " -> " + selectedOutputName;
            }
            else
            {
                btnProcess.Text = GetLang("STR_ENCRYPT_FILES", "Encrypt");
                btnProcess.Enabled = false;
                btnProcess.BackColor = Color.FromArgb(170, 176, 184);
                // An empty path shows the drop guide. A non-empty path that is missing or has an
                // unsupported name shows the unsupported message instead.
                lblGuide.Text = string.IsNullOrWhiteSpace(selectedFilePath)
                    ? GetLang(
                        "STR_PLUGIN_ENCRYPT_DROP_GUIDE",
                        "Drop only these files here: BuffEffect.xml, LoadEffect.txt, loadTexture.txt, MonsterEffect.xml, thoitrang.xml. Other files are not supported.")
                    : GetLang("STR_PLUGIN_ENCRYPT_UNSUPPORTED", "This file is not supported.");
            }
        }

        /// <summary>
        /// Decides from the file name only, never from the contents, and requires the path to name
        /// an existing file.
        /// </summary>
        private ProcessMode DetectMode(string path, out string outputName)
        {
            outputName = "";
            // Clears outputName first so the early return leaves it empty.
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return ProcessMode.None;

            string fileName = Path.GetFileName(path);
            // A failed TryGetValue sets outputName to null, so when both lookups miss it ends null
            // rather than empty.
            if (EncryptOutputs.TryGetValue(fileName, out outputName)) return ProcessMode.Encrypt;
            if (DecryptOutputs.TryGetValue(fileName, out outputName)) return ProcessMode.Decrypt;

            return ProcessMode.None;
        }

        private void ProcessSelectedFile()
        {
            // Repeats the selection check even though the button is disabled without a valid
            // selection; it also catches a null output name.
            if (currentMode == ProcessMode.None || string.IsNullOrWhiteSpace(selectedOutputName) || string.IsNullOrWhiteSpace(selectedFilePath))
            {
                MessageBox.Show(
                    GetLang(
                        "STR_PLUGIN_ENCRYPT_INVALID_FILE",
                        "Please select only BuffEffect.xml, LoadEffect.txt, loadTexture.txt, MonsterEffect.xml or their matching .bmd files. Other files are not supported."),
                    GetLang("STR_NOTIFY", "Notice"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            // The key is read from Config.ini on every press, so edits to the file take effect
            // without reopening the form.
            string key = ReadSelectedServerSecurityKey();
            if (string.IsNullOrWhiteSpace(key))
            {
                MessageBox.Show(
                    GetLang("STR_ERR_NO_KEY", "Security Key not found in Config.ini!"),
                    GetLang("STR_ERROR", "Error"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return;
            }

            try
            {
                // The whole file is read into memory and transformed in one call, and the same key
                // string is used for both directions.
                byte[] sourceBytes = File.ReadAllBytes(selectedFilePath);
                byte[] processedBytes = currentMode == ProcessMode.Encrypt
                    ? BmdFileCrypto.Encrypt(sourceBytes, key)
                    : BmdFileCrypto.Decrypt(sourceBytes, key);

                // The output goes next to the source under its fixed table name.
                // File.WriteAllBytes replaces an existing file of that name, so encrypting
                // BuffEffect.xml overwrites any BuffEffect.bmd in the same folder.
                string outputPath = Path.Combine(Path.GetDirectoryName(selectedFilePath), selectedOutputName);
                File.WriteAllBytes(outputPath, processedBytes);

                MessageBox.Show(
                    GetLang("STR_ITEMDROP_EXPORT_DONE", "Exported file:") + " " + outputPath,
                    GetLang("STR_SUCCESS", "Success"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);

                // Selecting the output flips the mode, so after BuffEffect.xml is encrypted the
                // button offers to decrypt BuffEffect.bmd.
                UpdateSelectedFile(outputPath);
            }
            catch (Exception ex)
            {
                // A read, crypto or write failure lands here before UpdateSelectedFile runs, so
                // the selection stays as it was before the press.
                MessageBox.Show(
                    GetLang("STR_ERR_PROCESS", "Process Error") + ": " + ex.Message,
                    GetLang("STR_ERROR", "Error"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        private string ReadIniValue(string keyName)
        {
            // Values are read only from the [Settings] section, managed (kernel32 is not there
            // under Mono). A missing key returns the empty default. Surrounding whitespace is
            // trimmed so that a padded key in the file still matches the key used for the .bmd files.
            return RuntimeState.ReadConfigValue(iniPath, "Settings", keyName);
        }

        /// <summary>
        /// Prefers the entry named by SelectedSecurityKeyName, but only when that name starts with
        /// SecurityKeySv in any case. Otherwise, or when that entry is blank, it scans
        /// SecurityKeySv1 to SecurityKeySv20 and returns the first non-blank value. Example: with
        /// the name set to SecurityKeySv3, Sv3 blank, Sv1 blank and Sv2 set, it returns Sv2's
        /// value. If nothing is found it returns an empty string, which the caller reports as a
        /// missing key.
        /// </summary>
        private string ReadSelectedServerSecurityKey()
        {
            string selectedKeyName = ReadIniValue("SelectedSecurityKeyName");
            if (!string.IsNullOrWhiteSpace(selectedKeyName) &&
                selectedKeyName.StartsWith("SecurityKeySv", StringComparison.OrdinalIgnoreCase))
            {
                string selectedKeyValue = ReadIniValue(selectedKeyName);
                if (!string.IsNullOrWhiteSpace(selectedKeyValue))
                    return selectedKeyValue;
            }

            for (int i = 1; i <= 20; i++)
            {
                string value = ReadIniValue("SecurityKeySv" + i);
                if (!string.IsNullOrWhiteSpace(value))
                    return value;
            }

            return "";
        }

        /// <summary>
        /// None covers an empty selection, a missing file and an unsupported name alike.
        /// </summary>
        private enum ProcessMode
        {
            None,
            Encrypt,
            Decrypt
        }
    }
}
