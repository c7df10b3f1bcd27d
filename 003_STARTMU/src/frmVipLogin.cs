/*
 * Shows and edits a list of VIP login entries, each keyed by either an IP or a hardware code, with
 * a connection limit and a validity period. It also manages named presets (groups) and a default
 * package setting. At construction, three lists are read from files in a vip folder beside the
 * executable: each file's text is passed through SecureConfig.Decrypt and parsed as JSON with
 * DataContractJsonSerializer, and saving reverses both steps. Entries are split across two
 * read-only grids by access mode, and a two-second timer re-runs the filter and updates both grids
 * in place so online counts and PIDs from the owning UC_Connect stay current. Add, edit, group and
 * default-package actions open modal nested dialogs whose results replace the in-memory data and
 * are saved at once, and each save of entries is followed by a sync of connect.dat.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows.Forms;

namespace START_MU
{
    /// <summary>
    /// Main window. The field grid tracks which of the two grids the user last touched, and Edit,
    /// Delete and the reselect logic all act on that grid's current row.
    /// </summary>
    public sealed class frmVipLogin : Form
    {
        /// <summary>
        /// Fixed size for the Add, Edit and Delete buttons; the two wider buttons pass their own
        /// widths through the two-argument SetActionButtonSize.
        /// </summary>
        private const int ActionButtonWidth = 76;
        private const int ActionButtonHeight = 26;

        /// <summary>
        /// Source of online counts, PIDs and active client lists. Each call into it is skipped when
        /// it is null, so the form still works without it and shows 0, "-" and an empty online
        /// list.
        /// </summary>
        private readonly UC_Connect owner;
        /// <summary>
        /// All three data files live in a vip subfolder of the application base directory. The
        /// folder is created on the first save, and a missing file leaves the matching data at its
        /// empty default.
        /// </summary>
        private readonly string dataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vip", "loginvip.dat");
        private readonly string groupPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vip", "loginvip_groups.dat");
        private readonly string defaultPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vip", "loginvip_default.dat");
        /// <summary>
        /// In-memory entries in file order. Grid rows hold references to these objects in their
        /// Tag, and edit, delete and reselect find entries by reference through IndexOf and ==,
        /// because VipLoginRecord does not override Equals.
        /// </summary>
        private readonly List<VipLoginRecord> records = new List<VipLoginRecord>();
        private readonly List<VipLoginGroup> groups = new List<VipLoginGroup>();
        /// <summary>
        /// Replaced as a whole on load and when the dialog is saved, never edited field by field
        /// here.
        /// </summary>
        private VipDefaultPackageConfig defaultPackage = new VipDefaultPackageConfig();
        /// <summary>
        /// Whichever of ipGrid and hardwareGrid was last clicked or selected in code; BuildUi
        /// starts it as ipGrid.
        /// </summary>
        private DataGridView grid;
        private DataGridView ipGrid;
        private DataGridView hardwareGrid;
        private TextBox txtSearch;
        private ComboBox cbSearchMode;
        private Button btnAdd;
        private Button btnEdit;
        private Button btnDelete;
        private Button btnAddGroup;
        private Button btnDefaultPackage;
        /// <summary>
        /// Drives the periodic refresh. FormClosed stops and disposes it and then sets the field to
        /// null, so no tick runs after the form is closed.
        /// </summary>
        private Timer onlineRefreshTimer;

        /// <summary>
        /// The controls must exist before anything is loaded: RefreshGrid returns early while the
        /// grids are null, and FilteredRecords reads the search box. The grids are filled only once
        /// entries are in memory.
        /// </summary>
        public frmVipLogin(UC_Connect owner)
        {
            this.owner = owner;
            BuildUi();
            LoadDefaultPackage();
            LoadGroups();
            LoadRecords();
            RefreshGrid();
        }

        /// <summary>
        /// Builds the header, the toolbar and a split view of two grids, wires the search box, the
        /// mode selector and the buttons to the refresh and dialog methods, and starts the refresh
        /// timer.
        /// </summary>
        private void BuildUi()
        {
            Text = Lang.T("VipLogin");
            Icon = global::START_MU.Properties.Resources.logo;
            ShowIcon = true;
            StartPosition = FormStartPosition.CenterParent;
            Size = new Size(1220, 560);
            MinimumSize = new Size(1040, 500);
            Font = Lang.UiFont(9f);

            Panel header = new Panel
            {
                Dock = DockStyle.Top,
                Height = 64,
                Padding = new Padding(10, 8, 10, 4),
                BackColor = Color.White
            };

            Label lblTitle = new Label
            {
                Text = Lang.T("VipLogin"),
                AutoSize = true,
                Font = Lang.UiFont(13f, FontStyle.Bold),
                ForeColor = Color.FromArgb(35, 35, 35),
                Location = new Point(10, 8)
            };

            Label lblSubtitle = new Label
            {
                Text = Lang.T("VipLoginSubtitle"),
                AutoSize = true,
                Font = Lang.UiFont(9f),
                ForeColor = Color.DimGray,
                Location = new Point(11, 36)
            };

            header.Controls.Add(lblTitle);
            header.Controls.Add(lblSubtitle);

            Panel toolbar = new Panel
            {
                Dock = DockStyle.Top,
                Height = 44,
                Padding = new Padding(8, 8, 8, 4),
                BackColor = Color.WhiteSmoke
            };

            FlowLayoutPanel toolbarLeft = new FlowLayoutPanel
            {
                Dock = DockStyle.Left,
                Width = 450,
                WrapContents = false,
                BackColor = Color.WhiteSmoke
            };

            // Every keystroke refreshes both grids through FilteredRecords; changing the search
            // mode below does the same.
            txtSearch = new TextBox { Width = 210 };
            txtSearch.TextChanged += (s, e) => RefreshGrid();
            cbSearchMode = new ComboBox
            {
                Width = 150,
                Margin = new Padding(10, 1, 0, 0)
            };
            // DropDownList stops the user from typing a value, so SelectedItem is either one of
            // the SearchModeItem entries or null, and SelectedSearchMode maps null to IP.
            cbSearchMode.DropDownStyle = ComboBoxStyle.DropDownList;
            cbSearchMode.Items.Add(new SearchModeItem("IP", Lang.T("VipSearchIp")));
            cbSearchMode.Items.Add(new SearchModeItem("HWID", Lang.T("VipSearchHardwareCode")));
            // Index 0 is the IP search mode, the same value SelectedSearchMode falls back to. It
            // is set before the change handler is attached, so no refresh runs here.
            cbSearchMode.SelectedIndex = 0;
            cbSearchMode.SelectedIndexChanged += (s, e) => RefreshGrid();
            btnAdd = new Button { Text = Lang.T("Add"), BackColor = Color.SeaGreen, ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
            SetActionButtonSize(btnAdd);
            // A null source tells OpenRecordDialog to add a new entry instead of replacing one.
            btnAdd.Click += (s, e) => OpenRecordDialog(null);
            btnEdit = new Button { Text = Lang.T("Edit"), BackColor = Color.SteelBlue, ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
            SetActionButtonSize(btnEdit);
            btnEdit.Click += (s, e) => EditSelectedRecord();
            btnDelete = new Button { Text = Lang.T("Delete"), BackColor = Color.MistyRose, FlatStyle = FlatStyle.Flat };
            SetActionButtonSize(btnDelete);
            btnDelete.Click += (s, e) => DeleteSelectedRecord();
            btnAddGroup = new Button
            {
                Text = Lang.T("VipAddGroup"),
                BackColor = Color.DarkSlateBlue,
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat
            };
            SetActionButtonSize(btnAddGroup, 104);
            btnAddGroup.Click += (s, e) => OpenGroupDialog();
            btnDefaultPackage = new Button
            {
                Text = Lang.T("VipDefaultPackage"),
                BackColor = Color.Teal,
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat
            };
            SetActionButtonSize(btnDefaultPackage, 118);
            btnDefaultPackage.Click += (s, e) => OpenDefaultPackageDialog();

            // The width fits the five buttons: three at 76 plus 104 and 118 makes 450, and the
            // 6-pixel right margin SetActionButtonSize gives each of the five adds 30, for 480.
            FlowLayoutPanel crudPanel = new FlowLayoutPanel
            {
                Width = ActionButtonWidth * 3 + 104 + 118 + 30,
                Height = 26,
                WrapContents = false,
                Margin = new Padding(0),
                Padding = new Padding(0),
                FlowDirection = FlowDirection.LeftToRight
            };
            // Docked right in the toolbar while the search controls dock left, so the buttons stay
            // at the right edge when the window widens.
            crudPanel.Dock = DockStyle.Right;
            crudPanel.Controls.Add(btnDefaultPackage);
            crudPanel.Controls.Add(btnAddGroup);
            crudPanel.Controls.Add(btnAdd);
            crudPanel.Controls.Add(btnEdit);
            crudPanel.Controls.Add(btnDelete);

            toolbarLeft.Controls.Add(new Label { Text = Lang.T("VipSearch"), AutoSize = true, Margin = new Padding(0, 6, 5, 0) });
            toolbarLeft.Controls.Add(txtSearch);
            toolbarLeft.Controls.Add(cbSearchMode);

            toolbar.Controls.Add(toolbarLeft);
            toolbar.Controls.Add(crudPanel);

            // Both grids exist from the start, and grid defaults to the IP grid so Edit and Delete
            // have a target before any click.
            ipGrid = CreateVipGrid("IP");
            hardwareGrid = CreateVipGrid("HWID");
            grid = ipGrid;

            // Vertical orientation puts the IP grid in the left panel and the hardware-code grid
            // in the right panel, each under its own title label.
            SplitContainer split = new SplitContainer
            {
                Dock = DockStyle.Fill,
                Orientation = Orientation.Vertical,
                SplitterWidth = 6
            };
            split.Panel1.Controls.Add(ipGrid);
            // The grid is added first and its title second. Docking is laid out from the
            // last-added control backward, so the title takes the top strip and the Fill grid gets
            // the rest of the panel.
            split.Panel1.Controls.Add(CreateTableTitle(Lang.T("VipUseIp")));
            split.Panel2.Controls.Add(hardwareGrid);
            split.Panel2.Controls.Add(CreateTableTitle(Lang.T("VipUseHardwareCode")));
            // Centres the splitter now and again on every resize, within the limits set by the
            // panel minimum sizes.
            SafeSetVipSplitterDistance(split);
            split.SizeChanged += (s, e) => SafeSetVipSplitterDistance(split);
            // The same docking rule applies at form level: split is added first so it fills
            // whatever header and toolbar leave, and header, added last, docks to the very top
            // above the toolbar.
            Controls.Add(split);
            Controls.Add(toolbar);
            Controls.Add(header);

            // Every 2000 ms both grids are filled again, which keeps the PID and online count
            // columns in step with the owner. Because rows are updated in place, scroll position
            // and selection survive each tick.
            onlineRefreshTimer = new Timer { Interval = 2000 };
            onlineRefreshTimer.Tick += (s, e) => RefreshOnlineCounts();
            onlineRefreshTimer.Start();
            // Stops the timer with the form, so no tick touches controls after closing.
            FormClosed += (s, e) =>
            {
                if (onlineRefreshTimer != null)
                {
                    onlineRefreshTimer.Stop();
                    onlineRefreshTimer.Dispose();
                    onlineRefreshTimer = null;
                }
            };
        }

        /// <summary>
        /// Bold header strip docked to the top of a split panel, above its grid.
        /// </summary>
        private Label CreateTableTitle(string text)
        {
            return new Label
            {
                Text = text,
                Dock = DockStyle.Top,
                Height = 28,
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(6, 0, 0, 0),
                Font = Lang.UiFont(9f, FontStyle.Bold),
                BackColor = Color.WhiteSmoke
            };
        }

        /// <summary>
        /// Puts the splitter at half the width, clamped into the range the panel minimum sizes
        /// allow. For example, a width of 1000 with both minimums at 25 gives a range of 25 to 975
        /// and a distance of 500. It returns without change when the container has no width yet or
        /// the range is empty, since SplitContainer does not accept a distance outside that range.
        /// </summary>
        private void SafeSetVipSplitterDistance(SplitContainer split)
        {
            if (split == null || split.Width <= 0) return;
            int min = Math.Max(0, split.Panel1MinSize);
            int max = split.Width - split.Panel2MinSize;
            if (max <= min) return;
            int desired = split.Width / 2;
            if (desired < min) desired = min;
            if (desired > max) desired = max;
            split.SplitterDistance = desired;
        }

        /// <summary>
        /// Creates one read-only grid with single full-row selection. Its second column is the
        /// hardware code when mode is HWID in any letter case, and the IP otherwise; mode is also
        /// kept in Tag. Column names are looked up later by ApplyColumnLayout and
        /// VipGrid_CellContentClick, and the column order must match the value order from
        /// CreateVipRowValues, because rows are filled by position.
        /// </summary>
        private DataGridView CreateVipGrid(string mode)
        {
            DataGridView targetGrid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                RowHeadersVisible = false,
                ReadOnly = true,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                ScrollBars = ScrollBars.Vertical,
                BackgroundColor = Color.White,
                Tag = mode
            };

            // The PID column gets the online PID text from GetOnlinePids on each refresh; it is
            // not a stored field of the entry.
            targetGrid.Columns.Add("PID", "PID");
            if (string.Equals(mode, "HWID", StringComparison.OrdinalIgnoreCase))
            {
                targetGrid.Columns.Add("HardwareCode", Lang.T("VipHardwareCode"));
            }
            else
            {
                targetGrid.Columns.Add("IP", Lang.T("VipIp"));
            }
            targetGrid.Columns.Add("Limit", Lang.T("VipLimit"));
            targetGrid.Columns.Add("RegisteredAt", Lang.T("VipRegisteredAt"));
            targetGrid.Columns.Add("ExpiresAt", Lang.T("VipExpiresAt"));
            targetGrid.Columns.Add("OnlineCount", Lang.T("VipOnlineCount"));
            // Every row shows the column's own button text; clicks on it open the online list
            // through VipGrid_CellContentClick.
            targetGrid.Columns.Add(new DataGridViewButtonColumn
            {
                Name = "View",
                HeaderText = Lang.T("View"),
                Text = Lang.T("View"),
                UseColumnTextForButtonValue = true
            });
            // Any click on a data row makes this grid the active one, so Edit and Delete then act
            // on its current row. Header clicks (row index -1) leave the active grid unchanged.
            targetGrid.CellClick += (s, e) =>
            {
                if (e.RowIndex >= 0) grid = (DataGridView)s;
            };
            targetGrid.CellContentClick += VipGrid_CellContentClick;
            // Switches the active grid before editing, since EditSelectedRecord reads the current
            // row of grid.
            targetGrid.CellDoubleClick += (s, e) =>
            {
                if (e.RowIndex >= 0)
                {
                    grid = (DataGridView)s;
                    EditSelectedRecord();
                }
            };
            ApplyColumnLayout(targetGrid, mode);
            return targetGrid;
        }

        /// <summary>
        /// Fill weights set each column's share of the width, and minimum widths stop narrow
        /// windows from squeezing columns further. In the IP grid the weights add up to 602, so PID
        /// gets 72/602, about 12 percent. The names must match those added in CreateVipGrid, or the
        /// name lookup returns null.
        /// </summary>
        private void ApplyColumnLayout(DataGridView targetGrid, string mode)
        {
            targetGrid.Columns["PID"].FillWeight = 72;
            if (string.Equals(mode, "HWID", StringComparison.OrdinalIgnoreCase))
            {
                targetGrid.Columns["HardwareCode"].FillWeight = 170;
            }
            else
            {
                targetGrid.Columns["IP"].FillWeight = 118;
            }
            targetGrid.Columns["Limit"].FillWeight = 62;
            targetGrid.Columns["RegisteredAt"].FillWeight = 92;
            targetGrid.Columns["ExpiresAt"].FillWeight = 118;
            targetGrid.Columns["OnlineCount"].FillWeight = 82;
            targetGrid.Columns["View"].FillWeight = 58;

            targetGrid.Columns["PID"].MinimumWidth = 60;
            if (string.Equals(mode, "HWID", StringComparison.OrdinalIgnoreCase))
            {
                targetGrid.Columns["HardwareCode"].MinimumWidth = 120;
            }
            else
            {
                targetGrid.Columns["IP"].MinimumWidth = 78;
            }
            targetGrid.Columns["Limit"].MinimumWidth = 52;
            targetGrid.Columns["RegisteredAt"].MinimumWidth = 76;
            targetGrid.Columns["ExpiresAt"].MinimumWidth = 98;
            targetGrid.Columns["OnlineCount"].MinimumWidth = 70;
            targetGrid.Columns["View"].MinimumWidth = 54;
        }

        private void SetActionButtonSize(Button button)
        {
            SetActionButtonSize(button, ActionButtonWidth);
        }

        /// <summary>
        /// Pins a button to the given width and 26 pixels of height by setting both minimum and
        /// maximum size. The 6-pixel right margin is counted in the crudPanel width.
        /// UseVisualStyleBackColor is cleared so the BackColor set by the caller is actually drawn.
        /// </summary>
        private void SetActionButtonSize(Button button, int width)
        {
            button.AutoSize = false;
            button.Width = width;
            button.Height = ActionButtonHeight;
            button.MinimumSize = new Size(width, ActionButtonHeight);
            button.MaximumSize = new Size(width, ActionButtonHeight);
            button.Margin = new Padding(0, 0, 6, 0);
            button.Padding = new Padding(0);
            button.TextAlign = ContentAlignment.MiddleCenter;
            button.UseVisualStyleBackColor = false;
            button.FlatAppearance.BorderSize = 1;
            button.FlatAppearance.BorderColor = Color.FromArgb(120, 120, 120);
        }

        /// <summary>
        /// Clears the list, then reads dataPath, passes its text through SecureConfig.Decrypt and
        /// parses the result as a JSON list. A missing file or blank decrypted text leaves the list
        /// empty. Any exception is shown in a message box, and because parsing finishes before
        /// anything is added, the list stays empty in that case too.
        /// </summary>
        private void LoadRecords()
        {
            records.Clear();
            if (!File.Exists(dataPath)) return;
            try
            {
                string enc = File.ReadAllText(dataPath, Encoding.UTF8);
                string json = SecureConfig.Decrypt(enc);
                if (string.IsNullOrWhiteSpace(json)) return;
                foreach (VipLoginRecord record in DeserializeRecords(json)) records.Add(record);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Lang.T("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same read pattern as LoadRecords, applied to the group file and the groups list.
        /// </summary>
        private void LoadGroups()
        {
            groups.Clear();
            if (!File.Exists(groupPath)) return;
            try
            {
                string enc = File.ReadAllText(groupPath, Encoding.UTF8);
                string json = SecureConfig.Decrypt(enc);
                if (string.IsNullOrWhiteSpace(json)) return;
                foreach (VipLoginGroup group in DeserializeGroups(json)) groups.Add(group);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Lang.T("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Starts from a fresh config, so a missing file, blank text, a failed read or a null parse
        /// all leave settings that are all false and all zero.
        /// </summary>
        private void LoadDefaultPackage()
        {
            defaultPackage = new VipDefaultPackageConfig();
            if (!File.Exists(defaultPath)) return;
            try
            {
                string enc = File.ReadAllText(defaultPath, Encoding.UTF8);
                string json = SecureConfig.Decrypt(enc);
                if (string.IsNullOrWhiteSpace(json)) return;
                defaultPackage = DeserializeDefaultPackage(json) ?? new VipDefaultPackageConfig();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Lang.T("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Write side of LoadDefaultPackage: creates the vip folder if needed, serializes to JSON,
        /// passes the text through SecureConfig.Encrypt and overwrites the file. Exceptions are not
        /// caught here and reach the caller.
        /// </summary>
        private void SaveDefaultPackage()
        {
            string dir = Path.GetDirectoryName(defaultPath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            string json = SerializeDefaultPackage(defaultPackage);
            File.WriteAllText(defaultPath, SecureConfig.Encrypt(json), Encoding.UTF8);
        }

        /// <summary>
        /// Same write pattern as SaveDefaultPackage, applied to the group list.
        /// </summary>
        private void SaveGroups()
        {
            string dir = Path.GetDirectoryName(groupPath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            string json = SerializeGroups(groups);
            File.WriteAllText(groupPath, SecureConfig.Encrypt(json), Encoding.UTF8);
        }

        /// <summary>
        /// Shared by add, edit and delete, so each change is written and confirmed before the grids
        /// redraw.
        /// </summary>
        private void SaveRecordsWithNotice()
        {
            SaveRecords();
            MessageBox.Show(Lang.T("SaveOk"), Lang.T("Notice"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Writes the entry list the same way as SaveGroups, then calls
        /// VipLauncherConnectSync.SyncConnectDat with connect.dat in the base directory. The sync
        /// therefore follows every change to entries, and it does not run if the file write throws.
        /// </summary>
        private void SaveRecords()
        {
            string dir = Path.GetDirectoryName(dataPath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            string json = SerializeRecords(records);
            File.WriteAllText(dataPath, SecureConfig.Encrypt(json), Encoding.UTF8);
            VipLauncherConnectSync.SyncConnectDat(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "connect.dat"));
        }

        /// <summary>
        /// Adds an entry when source is null and replaces it otherwise. On a duplicate identity
        /// nothing is stored and the dialog's result is dropped. Otherwise the dialog's new object
        /// takes the old one's place in the list, the list is saved, the grids are refreshed and
        /// the new entry's row is selected.
        /// </summary>
        private void OpenRecordDialog(VipLoginRecord source)
        {
            // -1 means add. An edited entry is located by reference before the dialog opens, so
            // HasDuplicateIdentity can skip it and it is not counted as its own duplicate.
            int editIndex = source == null ? -1 : records.IndexOf(source);
            using (VipLoginEditDialog dialog = new VipLoginEditDialog(source, groups))
            {
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                if (HasDuplicateIdentity(dialog.Record, editIndex))
                {
                    MessageBox.Show(Lang.T("VipDuplicateIdentity"), Lang.T("Notice"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                if (editIndex >= 0) records[editIndex] = dialog.Record;
                else records.Add(dialog.Record);
                SaveRecordsWithNotice();
                RefreshGrid();
                SelectRowByRecord(dialog.Record);
            }
        }

        /// <summary>
        /// The dialog works on copies of the groups, so Cancel leaves this list untouched. On OK,
        /// deletions are applied first, matching trimmed names and ignoring case. Then a returned
        /// group replaces any existing group with the same name, so names stay unique regardless of
        /// case.
        /// </summary>
        private void OpenGroupDialog()
        {
            using (VipLoginGroupDialog dialog = new VipLoginGroupDialog(groups))
            {
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                if (dialog.DeletedGroupNames.Count > 0)
                {
                    groups.RemoveAll(x => dialog.DeletedGroupNames.Contains((x.Name ?? "").Trim(), StringComparer.OrdinalIgnoreCase));
                }
                if (dialog.Group != null)
                {
                    // For example, an existing " Gold" is removed when "GOLD" comes back, and the
                    // new group is appended at the end, which is also where it appears in the edit
                    // dialog's group list.
                    groups.RemoveAll(x => string.Equals((x.Name ?? "").Trim(), dialog.Group.Name, StringComparison.OrdinalIgnoreCase));
                    groups.Add(dialog.Group);
                }
                SaveGroups();
                MessageBox.Show(Lang.T("SaveOk"), Lang.T("Notice"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// The dialog returns a new config object, which replaces the current one before it is
        /// written; Cancel keeps the old config.
        /// </summary>
        private void OpenDefaultPackageDialog()
        {
            using (VipDefaultPackageDialog dialog = new VipDefaultPackageDialog(defaultPackage))
            {
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                defaultPackage = dialog.Config;
                SaveDefaultPackage();
                MessageBox.Show(Lang.T("SaveOk"), Lang.T("Notice"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Does nothing when the active grid has no current row or the row's entry is no longer in
        /// the list.
        /// </summary>
        private void EditSelectedRecord()
        {
            int index = SelectedRecordIndex();
            if (index < 0) return;
            OpenRecordDialog(records[index]);
        }

        /// <summary>
        /// Removes the current row's entry, saves and redraws. The follow-up selection reuses the
        /// removed entry's position in the list, clamped to the active grid's last row: removing
        /// list position 3 when that grid then has 2 rows selects row 1.
        /// </summary>
        private void DeleteSelectedRecord()
        {
            int index = SelectedRecordIndex();
            if (index < 0) return;
            records.RemoveAt(index);
            SaveRecordsWithNotice();
            RefreshGrid();
            DataGridView targetGrid = grid ?? ipGrid;
            if (targetGrid != null && targetGrid.Rows.Count > 0) SelectRow(targetGrid, Math.Min(index, targetGrid.Rows.Count - 1));
        }

        /// <summary>
        /// Maps the active grid's current row back to a list position through the entry reference
        /// stored in the row Tag. Returns -1 when there is no row, no Tag, or the entry is gone.
        /// </summary>
        private int SelectedRecordIndex()
        {
            if (grid == null || grid.CurrentRow == null || grid.CurrentRow.Index < 0) return -1;
            if (grid.CurrentRow.Tag == null) return -1;
            return records.IndexOf((VipLoginRecord)grid.CurrentRow.Tag);
        }

        /// <summary>
        /// Fills both grids again from the filtered entries. The current row's entry is remembered
        /// first and reselected by reference afterward, so a timer tick or a search change keeps
        /// the same entry selected while it is still shown. Returns early until both grids have
        /// been created.
        /// </summary>
        private void RefreshGrid()
        {
            if (ipGrid == null || hardwareGrid == null) return;
            VipLoginRecord selectedRecord = grid != null && grid.CurrentRow != null ? grid.CurrentRow.Tag as VipLoginRecord : null;
            RefreshModeGrid(ipGrid, "IP");
            RefreshModeGrid(hardwareGrid, "HWID");
            if (selectedRecord != null) SelectRowByRecord(selectedRecord);
        }

        /// <summary>
        /// Shows in this grid the filtered entries whose normalized access mode equals mode.
        /// Because NormalizeAccessMode maps anything other than HWID to IP, entries with a blank or
        /// unknown mode land in the IP grid.
        /// </summary>
        private void RefreshModeGrid(DataGridView targetGrid, string mode)
        {
            if (targetGrid == null) return;
            List<VipLoginRecord> recordsToShow = FilteredRecords()
                .Where(x => string.Equals(NormalizeAccessMode(x.AccessMode), mode, StringComparison.OrdinalIgnoreCase))
                .ToList();
            UpdateVipRowsInPlace(targetGrid, mode, recordsToShow);
        }

        /// <summary>
        /// Reuses existing rows instead of clearing the grid. Row i gets the i-th entry's values,
        /// new rows are appended only past the current count, and surplus rows are removed from the
        /// bottom up so the indexes still to be removed stay valid. For example, 5 rows and 3
        /// entries updates rows 0 to 2, then removes row 4 and then row 3.
        /// </summary>
        private void UpdateVipRowsInPlace(DataGridView targetGrid, string mode, List<VipLoginRecord> recordsToShow)
        {
            // Both scroll offsets are read before any row changes, so they can be put back once
            // rows have been added or removed.
            int firstDisplayedRow = GetFirstDisplayedRowIndex(targetGrid);
            int horizontalOffset = GetHorizontalScrollingOffset(targetGrid);
            targetGrid.SuspendLayout();
            try
            {
                for (int i = 0; i < recordsToShow.Count; i++)
                {
                    VipLoginRecord record = recordsToShow[i];
                    object[] values = CreateVipRowValues(record, mode);
                    DataGridViewRow row;
                    if (i < targetGrid.Rows.Count)
                    {
                        row = targetGrid.Rows[i];
                        UpdateRowCells(row, values);
                    }
                    else
                    {
                        int rowIndex = targetGrid.Rows.Add(values);
                        row = targetGrid.Rows[rowIndex];
                    }
                    // The Tag is set on every pass, because a reused row may now show a different
                    // entry than it did last time.
                    row.Tag = record;
                }

                for (int i = targetGrid.Rows.Count - 1; i >= recordsToShow.Count; i--)
                {
                    targetGrid.Rows.RemoveAt(i);
                }
                RestoreScrollPosition(targetGrid, firstDisplayedRow, horizontalOffset);
            }
            finally
            {
                targetGrid.ResumeLayout();
            }
        }

        /// <summary>
        /// Builds the cell values in column order: online PIDs, the mode's identity, the mode's
        /// limit, the two date strings, the online count and the button text. Each row asks the
        /// owner for one count and one PID list on every refresh.
        /// </summary>
        private object[] CreateVipRowValues(VipLoginRecord record, string mode)
        {
            int onlineCount = GetOnlineCount(record);
            string onlinePids = GetOnlinePids(record);
            if (string.Equals(mode, "HWID", StringComparison.OrdinalIgnoreCase))
            {
                return new object[]
                {
                    onlinePids,
                    record.HardwareCode,
                    record.HardwareCount,
                    record.RegisteredAt,
                    record.ExpiresAt,
                    onlineCount,
                    Lang.T("View")
                };
            }
            return new object[]
            {
                onlinePids,
                record.Ip,
                record.IpCount,
                record.RegisteredAt,
                record.ExpiresAt,
                onlineCount,
                Lang.T("View")
            };
        }

        /// <summary>
        /// Writes only cells whose value differs, comparing with object.Equals so boxed numbers
        /// compare by value. If the value array and the cell count differ in length, the extra
        /// items are ignored.
        /// </summary>
        private void UpdateRowCells(DataGridViewRow row, object[] values)
        {
            int count = Math.Min(row.Cells.Count, values.Length);
            for (int i = 0; i < count; i++)
            {
                if (!object.Equals(row.Cells[i].Value, values[i])) row.Cells[i].Value = values[i];
            }
        }

        /// <summary>
        /// Returns -1 for an empty grid or if reading the property throws; -1 tells
        /// RestoreScrollPosition not to scroll vertically.
        /// </summary>
        private int GetFirstDisplayedRowIndex(DataGridView targetGrid)
        {
            try
            {
                if (targetGrid.Rows.Count > 0) return targetGrid.FirstDisplayedScrollingRowIndex;
            }
            catch
            {
            }
            return -1;
        }

        /// <summary>
        /// Returns 0 on failure, which RestoreScrollPosition treats as no horizontal offset to
        /// restore.
        /// </summary>
        private int GetHorizontalScrollingOffset(DataGridView targetGrid)
        {
            try
            {
                return targetGrid.HorizontalScrollingOffset;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Clamps the saved top row to the new last row: a grid that had row 40 at the top and now
        /// has 10 rows scrolls to row 9. Errors from setting either property are swallowed, and the
        /// grid stays where it is.
        /// </summary>
        private void RestoreScrollPosition(DataGridView targetGrid, int firstDisplayedRow, int horizontalOffset)
        {
            if (firstDisplayedRow >= 0 && targetGrid.Rows.Count > 0)
            {
                int restoredRow = Math.Min(firstDisplayedRow, targetGrid.Rows.Count - 1);
                try { targetGrid.FirstDisplayedScrollingRowIndex = restoredRow; }
                catch { }
            }
            if (horizontalOffset > 0)
            {
                try { targetGrid.HorizontalScrollingOffset = horizontalOffset; }
                catch { }
            }
        }

        /// <summary>
        /// Acts only on clicks in the View column of a data row. It makes the clicked grid active,
        /// then shows the online list for that row's entry.
        /// </summary>
        private void VipGrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView targetGrid = sender as DataGridView;
            if (targetGrid == null || e.RowIndex < 0 || targetGrid.Columns[e.ColumnIndex].Name != "View") return;
            grid = targetGrid;
            VipLoginRecord record = targetGrid.Rows[e.RowIndex].Tag as VipLoginRecord;
            if (record == null) return;
            OpenVipOnlineList(record);
        }

        /// <summary>
        /// Builds a title from the VipLogin text, the normalized mode and that mode's identity. It
        /// then asks the owner for the matching active clients, passing both identity fields, and
        /// shows them in a modal frmPlayerList. With no owner the list is empty.
        /// </summary>
        private void OpenVipOnlineList(VipLoginRecord record)
        {
            string mode = NormalizeAccessMode(record.AccessMode);
            string identity = string.Equals(mode, "HWID", StringComparison.OrdinalIgnoreCase) ? record.HardwareCode : record.Ip;
            string title = Lang.T("VipLogin") + " - " + mode + " " + identity;
            List<ClientMonitor> onlineClients = owner == null
                ? new List<ClientMonitor>()
                : owner.GetLauncherVipActiveClients(mode, record.Ip, record.HardwareCode);
            using (frmPlayerList list = new frmPlayerList(owner, title, onlineClients, true))
            {
                list.ShowDialog(this);
            }
        }

        /// <summary>
        /// Returns 0 without an owner or an entry; otherwise the owner is queried with the
        /// normalized mode, the IP and the hardware code.
        /// </summary>
        private int GetOnlineCount(VipLoginRecord record)
        {
            if (owner == null || record == null) return 0;
            return owner.GetLauncherVipOnlineCount(NormalizeAccessMode(record.AccessMode), record.Ip, record.HardwareCode);
        }

        private string GetOnlinePids(VipLoginRecord record)
        {
            if (owner == null || record == null) return "-";
            return owner.GetLauncherVipOnlinePids(NormalizeAccessMode(record.AccessMode), record.Ip, record.HardwareCode);
        }

        /// <summary>
        /// Timer target: the whole grid refresh is what updates the counts and PIDs.
        /// </summary>
        private void RefreshOnlineCounts()
        {
            RefreshGrid();
        }

        /// <summary>
        /// Folds any access mode into exactly IP or HWID: HWID in any letter case stays HWID, and
        /// anything else, including null or blank, becomes IP.
        /// </summary>
        private string NormalizeAccessMode(string mode)
        {
            return string.Equals(mode, "HWID", StringComparison.OrdinalIgnoreCase) ? "HWID" : "IP";
        }

        /// <summary>
        /// Reports whether another entry of the same normalized mode already has the same identity,
        /// compared after trimming and ignoring letter case. The entry at editIndex is skipped. A
        /// blank identity never counts as a duplicate. Example: an existing HWID entry " ABC "
        /// clashes with a new HWID candidate "abc", while an IP entry holding the same text does
        /// not.
        /// </summary>
        private bool HasDuplicateIdentity(VipLoginRecord candidate, int editIndex)
        {
            if (candidate == null) return false;
            string mode = NormalizeAccessMode(candidate.AccessMode);
            string identity = NormalizeIdentityKey(string.Equals(mode, "HWID", StringComparison.OrdinalIgnoreCase)
                ? candidate.HardwareCode
                : candidate.Ip);
            if (string.IsNullOrWhiteSpace(identity)) return false;

            for (int i = 0; i < records.Count; i++)
            {
                if (i == editIndex) continue;
                VipLoginRecord current = records[i];
                if (current == null || !string.Equals(NormalizeAccessMode(current.AccessMode), mode, StringComparison.OrdinalIgnoreCase))
                    continue;
                string currentIdentity = NormalizeIdentityKey(string.Equals(mode, "HWID", StringComparison.OrdinalIgnoreCase)
                    ? current.HardwareCode
                    : current.Ip);
                if (string.Equals(currentIdentity, identity, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }

        /// <summary>
        /// Trims the value, and turns null or whitespace into the empty string.
        /// </summary>
        private static string NormalizeIdentityKey(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? "" : value.Trim();
        }

        /// <summary>
        /// Returns every entry when the trimmed search text is empty. Otherwise it keeps entries
        /// whose hardware code (HWID search mode) or IP (any other mode) contains the text,
        /// ignoring case. The result is lazy and is evaluated by each grid's ToList. The same
        /// filter applies to both grids, whatever each entry's own access mode is.
        /// </summary>
        private IEnumerable<VipLoginRecord> FilteredRecords()
        {
            string keyword = (txtSearch == null ? "" : txtSearch.Text ?? "").Trim();
            if (string.IsNullOrEmpty(keyword)) return records;
            string searchMode = SelectedSearchMode();
            return records.Where(x => string.Equals(searchMode, "HWID", StringComparison.OrdinalIgnoreCase)
                ? ContainsText(x.HardwareCode, keyword)
                : ContainsText(x.Ip, keyword));
        }

        /// <summary>
        /// Falls back to IP when nothing is selected.
        /// </summary>
        private string SelectedSearchMode()
        {
            SearchModeItem item = cbSearchMode == null ? null : cbSearchMode.SelectedItem as SearchModeItem;
            return item == null ? "IP" : item.Mode;
        }

        /// <summary>
        /// A null source reads as empty, so it matches no non-empty keyword.
        /// </summary>
        private bool ContainsText(string source, string keyword)
        {
            return (source ?? "").IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Tries the IP grid first and the hardware-code grid only if the entry is not found there.
        /// Each grid filters by a different mode, so an entry shows in at most one of them.
        /// </summary>
        private void SelectRowByRecord(VipLoginRecord record)
        {
            if (SelectRowByRecord(ipGrid, record)) return;
            SelectRowByRecord(hardwareGrid, record);
        }

        /// <summary>
        /// Linear search comparing row Tags to the entry by reference; returns true when a row was
        /// found and selected.
        /// </summary>
        private bool SelectRowByRecord(DataGridView targetGrid, VipLoginRecord record)
        {
            if (targetGrid == null) return false;
            for (int i = 0; i < targetGrid.Rows.Count; i++)
            {
                if (targetGrid.Rows[i].Tag == record)
                {
                    SelectRow(targetGrid, i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Ignores out-of-range indexes. Clears both grids first so only one row appears selected
        /// across the two, makes this grid active, and sets CurrentCell, which moves the current
        /// row that SelectedRecordIndex reads.
        /// </summary>
        private void SelectRow(DataGridView targetGrid, int index)
        {
            if (targetGrid == null || index < 0 || index >= targetGrid.Rows.Count) return;
            if (ipGrid != null) ipGrid.ClearSelection();
            if (hardwareGrid != null) hardwareGrid.ClearSelection();
            grid = targetGrid;
            targetGrid.Rows[index].Selected = true;
            targetGrid.CurrentCell = targetGrid.Rows[index].Cells[0];
        }

        /// <summary>
        /// The serializer writes into memory, and the UTF-8 bytes become the JSON string that the
        /// save methods pass to SecureConfig.Encrypt.
        /// </summary>
        private string SerializeRecords(List<VipLoginRecord> items)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(List<VipLoginRecord>));
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, items);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private string SerializeGroups(List<VipLoginGroup> items)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(List<VipLoginGroup>));
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, items);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private string SerializeDefaultPackage(VipDefaultPackageConfig item)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(VipDefaultPackageConfig));
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, item ?? new VipDefaultPackageConfig());
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// Returns an empty list when the JSON parses to something other than a record list, such
        /// as null. Malformed JSON throws, and LoadRecords catches that.
        /// </summary>
        private List<VipLoginRecord> DeserializeRecords(string json)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(List<VipLoginRecord>));
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                object value = serializer.ReadObject(stream);
                return value as List<VipLoginRecord> ?? new List<VipLoginRecord>();
            }
        }

        private List<VipLoginGroup> DeserializeGroups(string json)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(List<VipLoginGroup>));
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                object value = serializer.ReadObject(stream);
                return value as List<VipLoginGroup> ?? new List<VipLoginGroup>();
            }
        }

        /// <summary>
        /// May return null; LoadDefaultPackage then substitutes a fresh config.
        /// </summary>
        private VipDefaultPackageConfig DeserializeDefaultPackage(string json)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(VipDefaultPackageConfig));
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return serializer.ReadObject(stream) as VipDefaultPackageConfig;
            }
        }

        /// <summary>
        /// Stored entry. The edit dialog fills only the active mode's identity and count; the other
        /// identity is "" and its count 0. Dates are kept as strings, RegisteredAt as yyyy-MM-dd
        /// and ExpiresAt as yyyy-MM-dd HH:mm:ss. Status is 0 or 1 within the dialog's range. The
        /// Order values fix the JSON member order.
        /// </summary>
        [DataContract]
        private sealed class VipLoginRecord
        {
            [DataMember(Order = 1)]
            public string AccessMode { get; set; }

            [DataMember(Order = 2)]
            public string Ip { get; set; }

            [DataMember(Order = 3)]
            public int IpCount { get; set; }

            [DataMember(Order = 4)]
            public string HardwareCode { get; set; }

            [DataMember(Order = 5)]
            public int HardwareCount { get; set; }

            [DataMember(Order = 6)]
            public int Status { get; set; }

            [DataMember(Order = 7)]
            public string RegisteredAt { get; set; }

            [DataMember(Order = 8)]
            public int UseDays { get; set; }

            [DataMember(Order = 9)]
            public string ExpiresAt { get; set; }
        }

        /// <summary>
        /// Named preset that the edit dialog copies into a new entry: access mode, limit and number
        /// of days.
        /// </summary>
        [DataContract]
        private sealed class VipLoginGroup
        {
            [DataMember(Order = 1)]
            public string Name { get; set; }

            [DataMember(Order = 2)]
            public string AccessMode { get; set; }

            [DataMember(Order = 3)]
            public int Limit { get; set; }

            [DataMember(Order = 4)]
            public int UseDays { get; set; }
        }

        /// <summary>
        /// Default package settings. IpLimit and HardwareLimit hold the per-mode values, and Limit
        /// holds the combined value computed on save; the dialog shows Limit in place of a per-mode
        /// value that is 0.
        /// </summary>
        [DataContract]
        private sealed class VipDefaultPackageConfig
        {
            [DataMember(Order = 1)]
            public bool UseIp { get; set; }

            [DataMember(Order = 2)]
            public bool UseHardwareCode { get; set; }

            [DataMember(Order = 3)]
            public int Limit { get; set; }

            [DataMember(Order = 4)]
            public int IpLimit { get; set; }

            [DataMember(Order = 5)]
            public int HardwareLimit { get; set; }
        }

        /// <summary>
        /// Combo item that carries a mode code while ToString supplies the display text.
        /// </summary>
        private sealed class SearchModeItem
        {
            private readonly string text;

            public string Mode { get; private set; }

            public SearchModeItem(string mode, string text)
            {
                Mode = mode;
                this.text = text;
            }

            public override string ToString()
            {
                return text;
            }
        }

        /// <summary>
        /// Combo item for a group; in the edit dialog a null Group stands for the manual choice.
        /// </summary>
        private sealed class GroupComboItem
        {
            private readonly string text;

            public VipLoginGroup Group { get; private set; }

            public GroupComboItem(VipLoginGroup group, string text)
            {
                Group = group;
                this.text = text;
            }

            public override string ToString()
            {
                return text;
            }
        }

        /// <summary>
        /// Modal editor for the group list. It works on clones, records deletions as names in
        /// DeletedGroupNames, and returns at most one new or changed group in Group; the caller
        /// applies both.
        /// </summary>
        private sealed class VipLoginGroupDialog : Form
        {
            private const int DialogInputWidth = 250;

            private readonly ComboBox cbExistingGroups;
            private readonly TextBox txtName;
            private readonly CheckBox chkUseIp;
            private readonly CheckBox chkUseHardwareCode;
            private readonly NumericUpDown numLimit;
            private readonly NumericUpDown numUseDays;
            /// <summary>
            /// Clones of the caller's groups, so nothing here touches the caller's objects.
            /// </summary>
            private readonly List<VipLoginGroup> editableGroups = new List<VipLoginGroup>();

            public VipLoginGroup Group { get; private set; }
            /// <summary>
            /// Trimmed names, each added once regardless of case.
            /// </summary>
            public List<string> DeletedGroupNames { get; private set; }

            public VipLoginGroupDialog(List<VipLoginGroup> existingGroups)
            {
                DeletedGroupNames = new List<string>();
                // A null list is treated as empty.
                foreach (VipLoginGroup group in existingGroups ?? new List<VipLoginGroup>()) editableGroups.Add(CloneGroup(group));
                Text = Lang.T("VipAddGroup");
                Icon = global::START_MU.Properties.Resources.logo;
                ShowIcon = true;
                StartPosition = FormStartPosition.CenterParent;
                FormBorderStyle = FormBorderStyle.FixedDialog;
                MaximizeBox = false;
                MinimizeBox = false;
                ClientSize = new Size(485, 255);
                Font = Lang.UiFont(9f);

                TableLayoutPanel layout = new TableLayoutPanel
                {
                    Dock = DockStyle.Fill,
                    ColumnCount = 2,
                    RowCount = 6,
                    Padding = new Padding(12)
                };
                layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 145F));
                layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
                for (int i = 0; i < 5; i++) layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 32F));
                layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 38F));

                cbExistingGroups = new ComboBox
                {
                    Width = DialogInputWidth,
                    Anchor = AnchorStyles.Left,
                    DropDownStyle = ComboBoxStyle.DropDownList
                };
                foreach (VipLoginGroup group in editableGroups) cbExistingGroups.Items.Add(new GroupComboItem(group, group.Name));
                // The first group is selected before the change handler is attached, so its values
                // are not loaded into the fields at this point.
                if (cbExistingGroups.Items.Count > 0) cbExistingGroups.SelectedIndex = 0;
                cbExistingGroups.SelectedIndexChanged += (s, e) => LoadSelectedGroup();

                txtName = new TextBox
                {
                    Width = DialogInputWidth,
                    Anchor = AnchorStyles.Left
                };

                FlowLayoutPanel accessModePanel = new FlowLayoutPanel
                {
                    Dock = DockStyle.Fill,
                    WrapContents = false,
                    Padding = new Padding(0, 3, 0, 0)
                };
                // IP starts checked; the two boxes act as a pair through SetAccessMode.
                chkUseIp = new CheckBox { Text = Lang.T("VipUseIp"), AutoSize = true, Checked = true, Margin = new Padding(0, 0, 18, 0) };
                // Only checking a box switches the mode. SetAccessMode clears the other box, whose
                // handler then sees Checked false and does nothing, so the calls do not loop.
                // Clearing the checked box by hand leaves both boxes unchecked, and SaveAndClose
                // then stores IP.
                chkUseIp.CheckedChanged += (s, e) =>
                {
                    if (chkUseIp.Checked) SetAccessMode("IP");
                };
                chkUseHardwareCode = new CheckBox { Text = Lang.T("VipUseHardwareCode"), AutoSize = true, Margin = new Padding(0) };
                chkUseHardwareCode.CheckedChanged += (s, e) =>
                {
                    if (chkUseHardwareCode.Checked) SetAccessMode("HWID");
                };
                accessModePanel.Controls.Add(chkUseIp);
                accessModePanel.Controls.Add(chkUseHardwareCode);

                // Limit ranges from 0 to 999999; days below range from 0 to 36500 and start at 30.
                numLimit = new NumericUpDown
                {
                    Width = DialogInputWidth,
                    Anchor = AnchorStyles.Left,
                    Minimum = 0,
                    Maximum = 999999,
                    TextAlign = HorizontalAlignment.Center
                };
                numUseDays = new NumericUpDown
                {
                    Width = DialogInputWidth,
                    Anchor = AnchorStyles.Left,
                    Minimum = 0,
                    Maximum = 36500,
                    TextAlign = HorizontalAlignment.Center,
                    Value = 30
                };

                layout.Controls.Add(MakeDialogLabel("VipGroup"), 0, 0);
                layout.Controls.Add(cbExistingGroups, 1, 0);
                layout.Controls.Add(MakeDialogLabel("VipGroupName"), 0, 1);
                layout.Controls.Add(txtName, 1, 1);
                layout.Controls.Add(MakeDialogLabel("VipAccessMode"), 0, 2);
                layout.Controls.Add(accessModePanel, 1, 2);
                layout.Controls.Add(MakeDialogLabel("VipLimit"), 0, 3);
                layout.Controls.Add(numLimit, 1, 3);
                layout.Controls.Add(MakeDialogLabel("VipUseDays"), 0, 4);
                layout.Controls.Add(numUseDays, 1, 4);

                FlowLayoutPanel buttons = new FlowLayoutPanel
                {
                    Height = 40,
                    FlowDirection = FlowDirection.RightToLeft,
                    Padding = new Padding(0, 4, 0, 0),
                    WrapContents = false
                };
                buttons.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                buttons.Width = 276;
                Button save = new Button { Text = Lang.T("Save"), Width = 86, Height = 32, BackColor = Color.DarkSlateBlue, ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
                save.Click += (s, e) => SaveAndClose();
                Button delete = new Button { Text = Lang.T("Delete"), Width = 86, Height = 32, BackColor = Color.MistyRose, FlatStyle = FlatStyle.Flat };
                delete.Click += (s, e) => DeleteSelectedGroup();
                Button cancel = new Button { Text = Lang.T("Cancel"), Width = 86, Height = 32 };
                cancel.Click += (s, e) => DialogResult = DialogResult.Cancel;
                buttons.Controls.Add(save);
                buttons.Controls.Add(delete);
                buttons.Controls.Add(cancel);
                layout.Controls.Add(buttons, 1, 5);

                Controls.Add(layout);
                // With no groups there is no selection, so the fields get their defaults: empty
                // name, IP, limit 0 and 30 days.
                if (cbExistingGroups.SelectedIndex < 0) ResetGroupFields();
            }

            private Label MakeDialogLabel(string key)
            {
                return new Label
                {
                    Text = Lang.T(key),
                    Dock = DockStyle.Fill,
                    TextAlign = ContentAlignment.MiddleLeft,
                    Margin = new Padding(0, 0, 4, 0)
                };
            }

            /// <summary>
            /// Checks exactly one box: HWID in any case checks the hardware-code box, and any other
            /// value, null included, checks the IP box.
            /// </summary>
            private void SetAccessMode(string mode)
            {
                bool isHardwareCode = string.Equals(mode, "HWID", StringComparison.OrdinalIgnoreCase);
                chkUseIp.Checked = !isHardwareCode;
                chkUseHardwareCode.Checked = isHardwareCode;
            }

            private VipLoginGroup SelectedExistingGroup()
            {
                GroupComboItem item = cbExistingGroups.SelectedItem as GroupComboItem;
                return item == null ? null : item.Group;
            }

            /// <summary>
            /// Copies the chosen group into the fields, clamping the numbers into the controls'
            /// ranges, since NumericUpDown does not accept values outside Minimum and Maximum.
            /// </summary>
            private void LoadSelectedGroup()
            {
                VipLoginGroup group = SelectedExistingGroup();
                if (group == null) return;
                txtName.Text = group.Name ?? "";
                SetAccessMode(group.AccessMode);
                numLimit.Value = Clamp(group.Limit, numLimit.Minimum, numLimit.Maximum);
                numUseDays.Value = Clamp(group.UseDays, numUseDays.Minimum, numUseDays.Maximum);
            }

            /// <summary>
            /// Removes the selected group from the clones and the combo and notes its trimmed name
            /// for the caller. It then closes with OK and no Group, so the deletion is applied and
            /// saved straight away.
            /// </summary>
            private void DeleteSelectedGroup()
            {
                VipLoginGroup group = SelectedExistingGroup();
                if (group == null) return;
                string name = (group.Name ?? "").Trim();
                if (!string.IsNullOrEmpty(name) && !DeletedGroupNames.Contains(name, StringComparer.OrdinalIgnoreCase)) DeletedGroupNames.Add(name);
                editableGroups.RemoveAll(x => string.Equals((x.Name ?? "").Trim(), name, StringComparison.OrdinalIgnoreCase));
                cbExistingGroups.Items.Remove(cbExistingGroups.SelectedItem);
                if (cbExistingGroups.Items.Count > 0) cbExistingGroups.SelectedIndex = 0;
                else ResetGroupFields();
                Group = null;
                // Setting DialogResult on a modal form closes it.
                DialogResult = DialogResult.OK;
            }

            private void ResetGroupFields()
            {
                txtName.Clear();
                SetAccessMode("IP");
                numLimit.Value = 0;
                numUseDays.Value = 30;
            }

            /// <summary>
            /// Copies the four fields, so changes to the copy leave the source unchanged; null
            /// stays null.
            /// </summary>
            private VipLoginGroup CloneGroup(VipLoginGroup source)
            {
                if (source == null) return null;
                return new VipLoginGroup
                {
                    Name = source.Name,
                    AccessMode = source.AccessMode,
                    Limit = source.Limit,
                    UseDays = source.UseDays
                };
            }

            /// <summary>
            /// Converts an int into a decimal within [min, max]; for example, 50000 with a maximum
            /// of 36500 gives 36500.
            /// </summary>
            private decimal Clamp(int value, decimal min, decimal max)
            {
                if (value < min) return min;
                if (value > max) return max;
                return value;
            }

            /// <summary>
            /// A blank name saves nothing: with deletions pending the dialog closes with OK and no
            /// group, otherwise it returns and stays open. A non-blank name becomes a new group
            /// with the trimmed name, HWID when the hardware-code box is checked and IP otherwise,
            /// plus the current limit and days. The caller then replaces any group with the same
            /// name.
            /// </summary>
            private void SaveAndClose()
            {
                string name = (txtName.Text ?? "").Trim();
                if (string.IsNullOrEmpty(name))
                {
                    if (DeletedGroupNames.Count > 0)
                    {
                        Group = null;
                        DialogResult = DialogResult.OK;
                    }
                    return;
                }
                Group = new VipLoginGroup
                {
                    Name = name,
                    AccessMode = chkUseHardwareCode.Checked ? "HWID" : "IP",
                    Limit = (int)numLimit.Value,
                    UseDays = (int)numUseDays.Value
                };
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Modal editor for the default package. On save it returns a new VipDefaultPackageConfig
        /// in Config; on cancel Config stays null.
        /// </summary>
        private sealed class VipDefaultPackageDialog : Form
        {
            private const int DialogInputWidth = 190;

            private readonly CheckBox chkUseIp;
            private readonly CheckBox chkUseHardwareCode;
            private readonly NumericUpDown numIpLimit;
            private readonly NumericUpDown numHardwareLimit;

            public VipDefaultPackageConfig Config { get; private set; }

            public VipDefaultPackageDialog(VipDefaultPackageConfig source)
            {
                Text = Lang.T("VipDefaultPackage");
                Icon = global::START_MU.Properties.Resources.logo;
                ShowIcon = true;
                StartPosition = FormStartPosition.CenterParent;
                FormBorderStyle = FormBorderStyle.FixedDialog;
                MaximizeBox = false;
                MinimizeBox = false;
                ClientSize = new Size(410, 205);
                Font = Lang.UiFont(9f);

                TableLayoutPanel layout = new TableLayoutPanel
                {
                    Dock = DockStyle.Fill,
                    ColumnCount = 2,
                    RowCount = 5,
                    Padding = new Padding(12)
                };
                layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 145F));
                layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
                for (int i = 0; i < 4; i++) layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 32F));
                layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 38F));

                chkUseIp = new CheckBox { Text = Lang.T("VipUseIp"), AutoSize = true, Anchor = AnchorStyles.Left };
                chkUseHardwareCode = new CheckBox { Text = Lang.T("VipUseHardwareCode"), AutoSize = true, Anchor = AnchorStyles.Left };
                numIpLimit = new NumericUpDown
                {
                    Width = DialogInputWidth,
                    Anchor = AnchorStyles.Left,
                    Minimum = 0,
                    Maximum = 999999,
                    TextAlign = HorizontalAlignment.Center
                };
                numHardwareLimit = new NumericUpDown
                {
                    Width = DialogInputWidth,
                    Anchor = AnchorStyles.Left,
                    Minimum = 0,
                    Maximum = 999999,
                    TextAlign = HorizontalAlignment.Center
                };
                // Each limit box is enabled only while its mode box is checked. These handlers are
                // attached before the source values are applied.
                chkUseIp.CheckedChanged += (s, e) => numIpLimit.Enabled = chkUseIp.Checked;
                chkUseHardwareCode.CheckedChanged += (s, e) => numHardwareLimit.Enabled = chkUseHardwareCode.Checked;
                if (source != null)
                {
                    chkUseIp.Checked = source.UseIp;
                    chkUseHardwareCode.Checked = source.UseHardwareCode;
                    // When a per-mode limit is 0, the dialog shows Limit in its place: Limit 5
                    // with IpLimit 0 and HardwareLimit 3 shows 5 for IP and 3 for hardware code.
                    int legacyLimit = source.Limit;
                    numIpLimit.Value = Clamp(source.IpLimit > 0 ? source.IpLimit : legacyLimit, numIpLimit.Minimum, numIpLimit.Maximum);
                    numHardwareLimit.Value = Clamp(source.HardwareLimit > 0 ? source.HardwareLimit : legacyLimit,
                        numHardwareLimit.Minimum, numHardwareLimit.Maximum);
                }

                layout.Controls.Add(chkUseIp, 1, 0);
                layout.Controls.Add(chkUseHardwareCode, 1, 1);
                layout.Controls.Add(MakeDialogLabel("VipIpCount"), 0, 2);
                layout.Controls.Add(numIpLimit, 1, 2);
                layout.Controls.Add(MakeDialogLabel("VipHardwareCount"), 0, 3);
                layout.Controls.Add(numHardwareLimit, 1, 3);

                FlowLayoutPanel buttons = new FlowLayoutPanel
                {
                    Height = 34,
                    FlowDirection = FlowDirection.RightToLeft,
                    Padding = new Padding(0, 4, 0, 0),
                    WrapContents = false
                };
                buttons.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                buttons.Width = 184;
                Button save = new Button { Text = Lang.T("Save"), Width = 86, Height = 28, BackColor = Color.DarkSlateBlue, ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
                save.Click += (s, e) => SaveAndClose();
                Button cancel = new Button { Text = Lang.T("Cancel"), Width = 86, Height = 28 };
                cancel.Click += (s, e) => DialogResult = DialogResult.Cancel;
                buttons.Controls.Add(save);
                buttons.Controls.Add(cancel);
                layout.Controls.Add(buttons, 1, 4);

                Controls.Add(layout);
                // Sets the enabled state again for boxes whose value never changed, such as one
                // that stays unchecked, because no change event fired for them.
                numIpLimit.Enabled = chkUseIp.Checked;
                numHardwareLimit.Enabled = chkUseHardwareCode.Checked;
            }

            private Label MakeDialogLabel(string key)
            {
                return new Label
                {
                    Text = Lang.T(key),
                    Dock = DockStyle.Fill,
                    TextAlign = ContentAlignment.MiddleLeft,
                    Margin = new Padding(0, 0, 4, 0)
                };
            }

            private decimal Clamp(int value, decimal min, decimal max)
            {
                if (value < min) return min;
                if (value > max) return max;
                return value;
            }

            /// <summary>
            /// Stores both per-mode limits as entered and derives Limit from them. It takes the
            /// smaller of the two when both modes are on, the IP value when only IP is on, and the
            /// hardware-code value otherwise, including when neither is on. Example: IP 5 and
            /// hardware 3 with both modes on gives Limit 3.
            /// </summary>
            private void SaveAndClose()
            {
                Config = new VipDefaultPackageConfig
                {
                    UseIp = chkUseIp.Checked,
                    UseHardwareCode = chkUseHardwareCode.Checked,
                    Limit = chkUseIp.Checked && chkUseHardwareCode.Checked
                        ? Math.Min((int)numIpLimit.Value, (int)numHardwareLimit.Value)
                        : chkUseIp.Checked ? (int)numIpLimit.Value : (int)numHardwareLimit.Value,
                    IpLimit = (int)numIpLimit.Value,
                    HardwareLimit = (int)numHardwareLimit.Value
                };
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Modal editor for a single entry. Choosing a group fills mode, limit and days from that
        /// group and hides the manual rows; choosing the manual entry shows them all. Saving builds
        /// a new VipLoginRecord in Record, and the source object is never changed.
        /// </summary>
        private sealed class VipLoginEditDialog : Form
        {
            private const int DialogInputWidth = 255;
            private readonly TableLayoutPanel layout;
            private readonly ComboBox cbGroup;
            private readonly CheckBox chkUseIp;
            private readonly CheckBox chkUseHardwareCode;
            private readonly Label lblIdentity;
            private readonly TextBox txtIdentity;
            private readonly Label lblLimit;
            private readonly Label lblStatus;
            private readonly Label lblRegisteredAt;
            private readonly NumericUpDown numLimit;
            private readonly NumericUpDown numStatus;
            private readonly DateTimePicker dtRegisteredAt;
            private readonly RadioButton rbUseDays;
            private readonly NumericUpDown numUseDays;
            private readonly RadioButton rbExpiresAt;
            private readonly DateTimePicker dtExpiresAt;

            public VipLoginRecord Record { get; private set; }

            /// <summary>
            /// A null source means add. groups is only read, to fill the combo after the manual
            /// entry at index 0.
            /// </summary>
            public VipLoginEditDialog(VipLoginRecord source, List<VipLoginGroup> groups)
            {
                Text = Lang.T(source == null ? "Add" : "Edit");
                Icon = global::START_MU.Properties.Resources.logo;
                ShowIcon = true;
                StartPosition = FormStartPosition.CenterParent;
                FormBorderStyle = FormBorderStyle.FixedDialog;
                MaximizeBox = false;
                MinimizeBox = false;
                ClientSize = new Size(485, 335);
                Font = Lang.UiFont(9f);

                layout = new TableLayoutPanel
                {
                    Dock = DockStyle.Fill,
                    ColumnCount = 2,
                    RowCount = 9,
                    Padding = new Padding(12)
                };
                layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 145F));
                layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
                // Eight 32-pixel rows plus a 38-pixel button row. SetGroupFieldsVisible rewrites
                // these same nine heights, so the counts here and there must match.
                for (int i = 0; i < 8; i++) layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 32F));
                layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 38F));

                cbGroup = new ComboBox
                {
                    Width = DialogInputWidth,
                    Anchor = AnchorStyles.Left,
                    DropDownStyle = ComboBoxStyle.DropDownList
                };
                cbGroup.Items.Add(new GroupComboItem(null, Lang.T("VipManual")));
                foreach (VipLoginGroup group in groups ?? new List<VipLoginGroup>()) cbGroup.Items.Add(new GroupComboItem(group, group.Name));
                // Manual is selected before the handler is attached, so no group is applied during
                // construction.
                cbGroup.SelectedIndex = 0;
                // Picking a group copies its values in and collapses the manual rows. Picking the
                // manual entry only shows the rows again and keeps whatever values the fields
                // hold.
                cbGroup.SelectedIndexChanged += (s, e) =>
                {
                    GroupComboItem item = cbGroup.SelectedItem as GroupComboItem;
                    if (item != null && item.Group != null) ApplyGroup(item.Group);
                    SetGroupFieldsVisible(item == null || item.Group == null);
                };

                FlowLayoutPanel accessModePanel = new FlowLayoutPanel
                {
                    Dock = DockStyle.Fill,
                    WrapContents = false,
                    Padding = new Padding(0, 3, 0, 0)
                };
                chkUseIp = new CheckBox { Text = Lang.T("VipUseIp"), AutoSize = true, Checked = true, Margin = new Padding(0, 0, 18, 0) };
                chkUseIp.CheckedChanged += (s, e) =>
                {
                    if (chkUseIp.Checked) SetAccessMode("IP");
                };
                chkUseHardwareCode = new CheckBox { Text = Lang.T("VipUseHardwareCode"), AutoSize = true, Margin = new Padding(0) };
                chkUseHardwareCode.CheckedChanged += (s, e) =>
                {
                    if (chkUseHardwareCode.Checked) SetAccessMode("HWID");
                };
                accessModePanel.Controls.Add(chkUseIp);
                accessModePanel.Controls.Add(chkUseHardwareCode);

                lblIdentity = MakeDialogLabel("VipIp");
                txtIdentity = new TextBox
                {
                    Width = DialogInputWidth,
                    Anchor = AnchorStyles.Left
                };
                lblLimit = MakeDialogLabel("VipLimit");
                lblStatus = MakeDialogLabel("VipStatus");
                lblRegisteredAt = MakeDialogLabel("VipRegisteredAt");
                numLimit = new NumericUpDown
                {
                    Width = DialogInputWidth,
                    Anchor = AnchorStyles.Left,
                    Minimum = 0,
                    Maximum = 999999,
                    TextAlign = HorizontalAlignment.Center
                };
                numStatus = new NumericUpDown
                {
                    Width = DialogInputWidth,
                    Anchor = AnchorStyles.Left,
                    Minimum = 0,
                    Maximum = 1,
                    TextAlign = HorizontalAlignment.Center
                };
                dtRegisteredAt = new DateTimePicker
                {
                    Width = DialogInputWidth,
                    Anchor = AnchorStyles.Left,
                    Format = DateTimePickerFormat.Custom,
                    CustomFormat = "yyyy-MM-dd",
                    Value = DateTime.Today
                };
                rbUseDays = new RadioButton
                {
                    Text = Lang.T("VipUseDays"),
                    AutoSize = true,
                    Checked = true
                };
                numUseDays = new NumericUpDown
                {
                    Width = DialogInputWidth,
                    Anchor = AnchorStyles.Left,
                    Minimum = 0,
                    Maximum = 36500,
                    TextAlign = HorizontalAlignment.Center
                };
                rbExpiresAt = new RadioButton
                {
                    Text = Lang.T("VipExpiresAt"),
                    AutoSize = true
                };
                // The default expiry is midnight 30 days from today, in line with the default of
                // 30 use days that LoadRecord sets for a new entry.
                dtExpiresAt = new DateTimePicker
                {
                    Width = DialogInputWidth,
                    Anchor = AnchorStyles.Left,
                    Format = DateTimePickerFormat.Custom,
                    CustomFormat = "yyyy-MM-dd HH:mm:ss",
                    Value = DateTime.Today.AddDays(30)
                };

                layout.Controls.Add(MakeDialogLabel("VipGroup"), 0, 0);
                layout.Controls.Add(cbGroup, 1, 0);
                layout.Controls.Add(accessModePanel, 1, 1);
                layout.Controls.Add(lblIdentity, 0, 2);
                layout.Controls.Add(txtIdentity, 1, 2);
                layout.Controls.Add(lblLimit, 0, 3);
                layout.Controls.Add(numLimit, 1, 3);
                layout.Controls.Add(lblStatus, 0, 4);
                layout.Controls.Add(numStatus, 1, 4);
                layout.Controls.Add(lblRegisteredAt, 0, 5);
                layout.Controls.Add(dtRegisteredAt, 1, 5);
                layout.Controls.Add(rbUseDays, 0, 6);
                layout.Controls.Add(numUseDays, 1, 6);
                layout.Controls.Add(rbExpiresAt, 0, 7);
                layout.Controls.Add(dtExpiresAt, 1, 7);

                FlowLayoutPanel buttons = new FlowLayoutPanel
                {
                    Height = 34,
                    FlowDirection = FlowDirection.RightToLeft,
                    Padding = new Padding(0, 4, 0, 0),
                    WrapContents = false
                };
                buttons.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                buttons.Width = 184;
                Button save = new Button { Text = Lang.T("Save"), Width = 86, Height = 28, BackColor = Color.DarkSlateBlue, ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
                save.Click += (s, e) => SaveAndClose();
                Button cancel = new Button { Text = Lang.T("Cancel"), Width = 86, Height = 28 };
                cancel.Click += (s, e) => DialogResult = DialogResult.Cancel;
                buttons.Controls.Add(save);
                buttons.Controls.Add(cancel);
                layout.Controls.Add(buttons, 1, 8);

                Controls.Add(layout);
                // The fields are filled from the entry first, then the layout is set to manual,
                // which is the choice selected in the combo.
                LoadRecord(source);
                SetGroupFieldsVisible(true);
            }

            private Label MakeDialogLabel(string key)
            {
                return new Label
                {
                    Text = Lang.T(key),
                    Dock = DockStyle.Fill,
                    TextAlign = ContentAlignment.MiddleLeft,
                    Margin = new Padding(0, 0, 4, 0)
                };
            }

            /// <summary>
            /// Copies the group's mode, limit and days into the fields, selects the use-days
            /// option, and sets registration to now and expiry to now plus the clamped days. For
            /// example, a group with 400000 days is clamped to 36500, and expiry becomes now plus
            /// 36500 days. The identity text and status are left as they are.
            /// </summary>
            private void ApplyGroup(VipLoginGroup group)
            {
                if (group == null) return;
                DateTime today = DateTime.Now;
                SetAccessMode(group.AccessMode);
                numLimit.Value = Clamp(group.Limit, numLimit.Minimum, numLimit.Maximum);
                numUseDays.Value = Clamp(group.UseDays, numUseDays.Minimum, numUseDays.Maximum);
                rbUseDays.Checked = true;
                dtRegisteredAt.Value = today;
                dtExpiresAt.Value = today.AddDays((double)numUseDays.Value);
            }

            private VipLoginGroup SelectedGroup()
            {
                GroupComboItem item = cbGroup.SelectedItem as GroupComboItem;
                return item == null ? null : item.Group;
            }

            /// <summary>
            /// When manual is true, rows 3 to 7 (limit, status, registration, use days and expiry)
            /// are shown at 32 pixels. When false, their heights drop to 0, their controls are
            /// hidden, and the window shrinks from 335 to 175 pixels high. The array has nine items
            /// to match the nine row styles.
            /// </summary>
            private void SetGroupFieldsVisible(bool manual)
            {
                float[] rowHeights = manual
                    ? new[] { 32F, 32F, 32F, 32F, 32F, 32F, 32F, 32F, 38F }
                    : new[] { 32F, 32F, 32F, 0F, 0F, 0F, 0F, 0F, 38F };
                for (int i = 0; i < rowHeights.Length; i++) layout.RowStyles[i].Height = rowHeights[i];
                lblLimit.Visible = manual;
                numLimit.Visible = manual;
                lblStatus.Visible = manual;
                numStatus.Visible = manual;
                lblRegisteredAt.Visible = manual;
                dtRegisteredAt.Visible = manual;
                rbUseDays.Visible = manual;
                numUseDays.Visible = manual;
                rbExpiresAt.Visible = manual;
                dtExpiresAt.Visible = manual;
                ClientSize = manual ? new Size(485, 335) : new Size(485, 175);
            }

            /// <summary>
            /// A new entry starts with status 1, 30 days and IP mode. An existing entry fills the
            /// identity and limit of its own mode, its status, and its dates where they parse. An
            /// unparsable registration date becomes today. A parsable expiry selects the expiry
            /// option; otherwise use days is selected and the expiry shows the registration date
            /// plus the days.
            /// </summary>
            private void LoadRecord(VipLoginRecord source)
            {
                if (source == null)
                {
                    numStatus.Value = 1;
                    numUseDays.Value = 30;
                    SetAccessMode("IP");
                }
                else
                {
                    SetAccessMode(string.Equals(source.AccessMode, "HWID", StringComparison.OrdinalIgnoreCase) ? "HWID" : "IP");
                    // Any value other than HWID, in any case, is shown as IP, the same rule as
                    // NormalizeAccessMode in the main form.
                    bool isHardwareCode = string.Equals(source.AccessMode, "HWID", StringComparison.OrdinalIgnoreCase);
                    txtIdentity.Text = isHardwareCode ? (source.HardwareCode ?? "") : (source.Ip ?? "");
                    numLimit.Value = Clamp(isHardwareCode ? source.HardwareCount : source.IpCount,
                        numLimit.Minimum, numLimit.Maximum);
                    numStatus.Value = Clamp(source.Status, numStatus.Minimum, numStatus.Maximum);

                    DateTime registeredAt;
                    dtRegisteredAt.Value = DateTime.TryParse(source.RegisteredAt, out registeredAt) ? registeredAt : DateTime.Today;

                    numUseDays.Value = Clamp(source.UseDays, numUseDays.Minimum, numUseDays.Maximum);
                    DateTime expiresAt;
                    if (DateTime.TryParse(source.ExpiresAt, out expiresAt))
                    {
                        rbExpiresAt.Checked = true;
                        dtExpiresAt.Value = expiresAt;
                    }
                    else
                    {
                        rbUseDays.Checked = true;
                        dtExpiresAt.Value = dtRegisteredAt.Value.Date.AddDays((double)numUseDays.Value);
                    }
                }
            }

            private decimal Clamp(int value, decimal min, decimal max)
            {
                if (value < min) return min;
                if (value > max) return max;
                return value;
            }

            /// <summary>
            /// Besides toggling the boxes, relabels the identity row so the single text box reads
            /// as IP or hardware code. The limit label keeps the same text for both modes.
            /// </summary>
            private void SetAccessMode(string mode)
            {
                bool isHardwareCode = string.Equals(mode, "HWID", StringComparison.OrdinalIgnoreCase);
                chkUseIp.Checked = !isHardwareCode;
                chkUseHardwareCode.Checked = isHardwareCode;
                lblIdentity.Text = isHardwareCode ? Lang.T("VipHardwareCode") : Lang.T("VipIp");
                lblLimit.Text = Lang.T("VipLimit");
            }

            /// <summary>
            /// With a group selected, the group is applied again just before saving. Registration
            /// becomes now, expiry becomes now plus the group's days, and status becomes 1,
            /// whatever the hidden manual fields hold.
            /// </summary>
            private void SaveAndClose()
            {
                VipLoginGroup selectedGroup = SelectedGroup();
                bool useManualValues = selectedGroup == null;
                if (!useManualValues) ApplyGroup(selectedGroup);
                // useDays is 0 only when the manual expiry option supplies the date directly.
                int useDays = useManualValues && rbExpiresAt.Checked ? 0 : (int)numUseDays.Value;
                DateTime registeredAt = useManualValues ? dtRegisteredAt.Value : DateTime.Now;
                // With the manual use-days option, expiry is the registration value plus the days:
                // a registration at midnight on a given day with 30 days gives an expiry 30 days
                // later at 00:00:00.
                string expiresAt = useManualValues && rbExpiresAt.Checked
                    ? dtExpiresAt.Value.ToString("yyyy-MM-dd HH:mm:ss")
                    : registeredAt.AddDays(useDays).ToString("yyyy-MM-dd HH:mm:ss");
                // Only the active mode's identity and limit are stored; the other pair becomes ""
                // and 0. RegisteredAt keeps only the date part, while ExpiresAt keeps the time to
                // the second.
                Record = new VipLoginRecord
                {
                    AccessMode = chkUseHardwareCode.Checked ? "HWID" : "IP",
                    Ip = !chkUseHardwareCode.Checked ? (txtIdentity.Text ?? "").Trim() : "",
                    IpCount = !chkUseHardwareCode.Checked ? (int)numLimit.Value : 0,
                    HardwareCode = chkUseHardwareCode.Checked ? (txtIdentity.Text ?? "").Trim() : "",
                    HardwareCount = chkUseHardwareCode.Checked ? (int)numLimit.Value : 0,
                    Status = useManualValues ? (int)numStatus.Value : 1,
                    RegisteredAt = registeredAt.ToString("yyyy-MM-dd"),
                    UseDays = useDays,
                    ExpiresAt = expiresAt
                };
                // The caller checks for duplicates after the dialog closes, so a duplicate
                // identity is reported only once the dialog is gone.
                DialogResult = DialogResult.OK;
            }
        }
    }
}
