/*
 * Builds the settings page for the server tool in code, loads its values from a Setting.ini file
 * next to the executable, and writes them back. SetupUI creates the controls. LoadConfig fills
 * them and a set of private fields from the file. SaveConfig merges the current values into the
 * file's existing sections and keeps any keys it does not manage. Several checkboxes open modal
 * popups, built by CreateSettingPopup, AddPopupButtons and AddPopupContentGroup, that edit hidden
 * text boxes and fields. Two flags, suppressSettingDialog and suppressLanguageChange, stop event
 * handlers from saving or switching language while the code itself is setting control values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace START_MU
{
    /// <summary>
    /// All settings state lives in this control, either in its controls or in private fields. Code
    /// outside it only sees the ini file and the calls made on the parent Form1.
    /// </summary>
    public class UC_Setting : UserControl
    {
        /// <summary>
        /// Visible inputs for the account and database group boxes. SaveConfig writes their Text
        /// unchanged, except Email and HWID, which go through SecureConfig.Encrypt.
        /// </summary>
        private TextBox txtServerTitle, txtIP, txtUser, txtPass, txtPort;
        private TextBox txtAccountEmail, txtHardwareCode;
        /// <summary>
        /// These text boxes sit in hidden panels and act as the in-memory store for "HH:mm" times.
        /// The popups read them with ParseHour/ParseMinute and write them with FormatTime before
        /// SaveConfig persists them.
        /// </summary>
        private TextBox txtMaintTime, txtRestartTime, txtBackupTime;
        /// <summary>
        /// The handlers wired in SetupUI keep chkIsMaster and chkSubTool so that exactly one of the
        /// two is checked.
        /// </summary>
        private CheckBox chkMaintenance, chkBackup, chkAutoConnect, chkStartGS, chkIsMaster, chkSubTool;
        private CheckBox chkStartWithWindows, chkFraudDetect, chkAutoRecordViolationVideo, chkViolationWarning, chkIgnoreWindowsDpi;
        private RadioButton rbCycle, rbFixed;
        private ComboBox cbCycle, cbMaintDay, cbRestartDay, cbBackupDay;
        /// <summary>
        /// pnlScroll holds every group box and provides vertical scrolling. The Sub panels are
        /// created with Visible set to false and only parent hidden editors.
        /// </summary>
        private Panel pnlMaintSub, pnlBackupSub, pnlScroll, pnlScreenSaveSub;
        private TextBox txtViolationVideoPath;
        private TextBox txtViolationLogPath;
        /// <summary>
        /// Hidden text boxes that hold numbers and a "1"/"0" flag as strings. The popups clamp them
        /// into NumericUpDown ranges and write them back as integers.
        /// </summary>
        private TextBox txtViolationWarningCount, txtViolationWarningIntervalSeconds, txtViolationWarningBlockAccount;
        private TextBox txtViolationVideoSeconds, txtViolationVideoCooldownMinutes;
        private GroupBox gbSystem, gbAccount, gbDatabase;
        private Panel pnlTopSettings;
        private Label lblLangTitle;
        private Button btnSaveSettings, btnLangVi, btnLangEn, btnLangZh;
        /// <summary>
        /// Set while SetupUI builds the flag buttons, so ChangeLanguage ignores any click that
        /// arrives during construction.
        /// </summary>
        private bool suppressLanguageChange = false;
        /// <summary>
        /// While true, CheckedChanged handlers return at once. This lets LoadConfig and the popup
        /// OK handlers set checkboxes without each change triggering a save or another popup.
        /// </summary>
        private bool suppressSettingDialog = false;
        /// <summary>
        /// The language code that SaveConfig stores. LoadConfig normalizes it to vi, en or zh, and
        /// ChangeLanguage overwrites it after a switch.
        /// </summary>
        private string selectedLanguage;
        /// <summary>
        /// Comma-separated rule keys, parsed case-insensitively by ParseRuleSet. Each key matches a
        /// checkbox key created in ShowFraudDetectPopup, so a ticked box round-trips to the same
        /// key.
        /// </summary>
        private const string DefaultAntihackOpenAppRules = "VirtualMachine,CheatEngine,ProcessHacker,ProcessExplorer,Dbg,OllyDbg,IDA,WinDbg,VMware,VirtualBox,HyperV,Sandboxie";
        private const string DefaultAntihackDeepScanRules = "Cpu,Bios,Disk,Registry,Process";
        private const string DefaultAntihackVirtualMachineScanRules = "Hardware,Software";
        /// <summary>
        /// Keyword lists are written to the ini as they are. The fraud-detection popup's OK handler
        /// resets both lists to these defaults.
        /// </summary>
        private const string DefaultAntihackVirtualMachineHardwareKeywords = "vmware,virtualbox,vbox,qemu,kvm,xen,hvm domu,bochs,parallels,bhyve,virtual machine,hyper-v";
        private const string DefaultAntihackVirtualMachineSoftwareKeywords = "vmtools,vmware tools,vmhgfs,vmmouse,vmxnet3,vboxguest,vboxservice,vboxtray,qemu-ga,guest additions,prl_tools,prl_hyperv";
        /// <summary>
        /// Used when the key is missing or not an integer. Values that are present are clamped to
        /// 3–300 seconds and 1–60 minutes in LoadConfig.
        /// </summary>
        private const int DefaultAntihackQuickScanSeconds = 10;
        private const int DefaultAntihackDeepScanMinutes = 5;
        /// <summary>
        /// Stays null because InitializeComponent never assigns it, so Dispose only calls the base
        /// implementation.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// This is the Load handler wired in InitializeComponent. The task is not awaited, so the
        /// handler returns immediately and the email box updates once the registration check
        /// completes.
        /// </summary>
        private void UC_Setting_Load_1(object sender, EventArgs e)
        {
            RefreshAccountInfoAsync();
        }

        /// <summary>
        /// These fields mirror ini values that have no visible control. They start at the defaults,
        /// are replaced by LoadConfig, and are rewritten by the fraud-detection popup's OK handler.
        /// </summary>
        private string antihackOpenAppRules = DefaultAntihackOpenAppRules;
        private string antihackCustomApps = "";
        private string antihackDeepKeywords = "";
        private string antihackVirtualMachineScanRules = DefaultAntihackVirtualMachineScanRules;
        private string antihackVirtualMachineHardwareKeywords = DefaultAntihackVirtualMachineHardwareKeywords;
        private string antihackVirtualMachineSoftwareKeywords = DefaultAntihackVirtualMachineSoftwareKeywords;
        private string antihackDeepScanRules = DefaultAntihackDeepScanRules;
        /// <summary>
        /// One of "All", "Software" or "VirtualMachine" as produced by
        /// GetViolationWarningModeFromChecks. LoadConfig copies any stored string into it
        /// unchanged.
        /// </summary>
        private string violationWarningMode = "All";
        private int antihackQuickScanSeconds = DefaultAntihackQuickScanSeconds;
        private int antihackDeepScanMinutes = DefaultAntihackDeepScanMinutes;
        /// <summary>
        /// The file lives in the application base directory, not the working directory, so it is
        /// found no matter where the process was started.
        /// </summary>
        private string iniPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Setting.ini");
        /// <summary>
        /// Field initializers run before the constructor body, so SetupUI can already fill the day
        /// combos from this array. ApplyLanguage refreshes it before rebuilding the UI.
        /// </summary>
        private string[] days = Lang.DayNames();

        /// <summary>
        /// The order matters: controls must exist before LoadConfig writes into them, and the
        /// Resize hook is attached before the first load so later resizes re-run the responsive
        /// layout.
        /// </summary>
        public UC_Setting()
        {
            InitializeComponent();
            SetupUI();
            this.Resize += (s, e) => LayoutResponsive();
            // If Setting.ini is absent, LoadConfig returns at once and the control keeps the
            // defaults set in SetupUI and the field initializers.
            LoadConfig();
        }

        /// <summary>
        /// Reloads the file first so the controls hold stored values, then awaits the account
        /// lookup that overwrites the hardware code and email boxes.
        /// </summary>
        private async void UC_Setting_Load(object sender, EventArgs e) { LoadConfig(); await RefreshAccountInfoAsync(); }

        /// <summary>
        /// Builds every control in code and is also re-run by ApplyLanguage after Controls.Clear,
        /// so it must not depend on controls surviving from an earlier build.
        /// </summary>
        private void SetupUI()
        {
            // Raised for the whole build and lowered at the end, so flag buttons created here
            // cannot trigger ChangeLanguage.
            suppressLanguageChange = true;
            this.Dock = DockStyle.Fill; this.BackColor = Color.White; this.Font = Lang.UiFont();
            selectedLanguage = Lang.Current;
            pnlScroll = new Panel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = Color.White };
            // pnlScroll is added before pnlTopSettings. Docked controls are laid out in reverse
            // z-order, so the Top panel claims its 55-pixel strip first and the Fill panel takes
            // the rest.
            this.Controls.Add(pnlScroll);

            pnlTopSettings = new Panel { Dock = DockStyle.Top, Height = 55, BackColor = Color.FromArgb(245, 245, 245) };
            btnSaveSettings = new Button { Text = Lang.T("SettingSave"), Size = new Size(160, 35), Location = new Point(20, 10), BackColor = Color.SteelBlue, ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = Lang.UiFont(10f, FontStyle.Bold), Cursor = Cursors.Hand };
            // SaveConfigAsync checks server registration before writing, unlike the silent saves
            // that the checkbox handlers trigger.
            btnSaveSettings.Click += async (s, e) => await SaveConfigAsync();
            pnlTopSettings.Controls.Add(btnSaveSettings);

            lblLangTitle = new Label { Text = Lang.T("Language") + ":", AutoSize = true, Location = new Point(450, 19), Font = Lang.UiFont(9F, FontStyle.Bold), ForeColor = Color.FromArgb(55, 55, 55) };
            pnlTopSettings.Controls.Add(lblLangTitle);
            // The x positions are only starting values. LayoutResponsive right-aligns the three
            // buttons 47 pixels apart (38 wide plus a 9-pixel gap).
            btnLangVi = CreateFlagButton("vi", 525, 11);
            btnLangEn = CreateFlagButton("en", 572, 11);
            btnLangZh = CreateFlagButton("zh", 619, 11);
            pnlTopSettings.Controls.Add(btnLangVi);
            pnlTopSettings.Controls.Add(btnLangEn);
            pnlTopSettings.Controls.Add(btnLangZh);
            this.Controls.Add(pnlTopSettings);

            // [1] THÔNG TIN TÀI KHOẢN
            int w = 13 * 50 + 6;
            // w is 13 * 50 + 6 = 656, the same upper bound LayoutResponsive uses. For example, the
            // hardware-code box starts at 656 - 465 = 191 pixels wide before the first responsive
            // pass.
            gbAccount = new GroupBox { Text = Lang.T("AccountInfo"), Location = new Point(10, 0), Size = new Size(w, 62), Font = Lang.UiFont(9f, FontStyle.Bold) };
            AddLabel(gbAccount, "Email:", 15, 24);
            txtAccountEmail = AddTextBox(gbAccount, 95, 21, 220);
            // Shows the cached email if one exists. Otherwise it shows a loading text until
            // RefreshAccountInfoAsync replaces it.
            txtAccountEmail.Text = string.IsNullOrWhiteSpace(ServerAuthState.Email) ? Lang.T("Loading") : ServerAuthState.Email;
            txtAccountEmail.ReadOnly = true;
            txtAccountEmail.BackColor = Color.WhiteSmoke;
            AddLabel(gbAccount, Lang.T("HardwareCode"), 350, 24);
            txtHardwareCode = AddTextBox(gbAccount, 445, 21, w - 465);
            // The hardware code is computed locally here. SaveConfigAsync and
            // RefreshAccountInfoAsync recompute it before contacting the server.
            txtHardwareCode.Text = GetLocalHardwareCode();
            txtHardwareCode.ReadOnly = true;
            txtHardwareCode.BackColor = Color.WhiteSmoke;
            pnlScroll.Controls.Add(gbAccount);

            // [2] THÔNG TIN KẾT NỐI DATABASE
            gbDatabase = new GroupBox { Text = Lang.T("SettingDatabase"), Location = new Point(10, 70), Size = new Size(w, 117), Font = Lang.UiFont(9f, FontStyle.Bold) };
            AddLabel(gbDatabase, Lang.T("TitleMu"), 15, 33);
            txtServerTitle = AddTextBox(gbDatabase, 95, 30, w - 115);
            AddLabel(gbDatabase, Lang.T("ServerIp"), 15, 59);
            txtIP = AddTextBox(gbDatabase, 95, 56, 220);
            AddLabel(gbDatabase, Lang.T("User"), 350, 59);
            txtUser = AddTextBox(gbDatabase, 430, 56, w - 450);
            AddLabel(gbDatabase, Lang.T("Password"), 15, 85);
            // The final true makes AddTextBox set UseSystemPasswordChar, so the password is masked
            // on screen but still saved as plain text under Database/Pass.
            txtPass = AddTextBox(gbDatabase, 95, 82, 220, true);
            AddLabel(gbDatabase, Lang.T("Port"), 350, 85);
            txtPort = AddTextBox(gbDatabase, 430, 82, w - 450);
            pnlScroll.Controls.Add(gbDatabase);

            // [3] THIẾT LẬP HỆ THỐNG
            gbSystem = new GroupBox { Text = Lang.T("SettingSystem"), Location = new Point(10, 197), Size = new Size(w, 112), Font = Lang.UiFont(9f, FontStyle.Bold) };
            chkStartWithWindows = new CheckBox { Text = Lang.T("StartupWithWindows"), AutoSize = true, ForeColor = Color.Blue };
            chkIsMaster = new CheckBox { Text = Lang.T("MasterTool"), AutoSize = true, ForeColor = Color.DarkViolet };
            chkSubTool = new CheckBox { Text = Lang.T("SubTool"), AutoSize = true, ForeColor = Color.DimGray };
            // Maintenance Checkbox and Panel
            chkMaintenance = new CheckBox { Text = Lang.T("MaintenanceSchedule"), AutoSize = true };
            // A hidden holder for the maintenance time boxes and day combos. Users edit these
            // values only through ShowMaintenancePopup.
            pnlMaintSub = new Panel { Size = new Size(w - 24, 38), BackColor = Color.AliceBlue, Visible = false, BorderStyle = BorderStyle.FixedSingle };
            AddLabel(pnlMaintSub, Lang.T("OffAt"), 10, 12);
            txtMaintTime = AddTextBox(pnlMaintSub, 65, 9, 60);
            // Both day combos get the same days array, so the popup can copy the selected index
            // straight across. AddComboBox selects index 0 when the array is not empty.
            cbMaintDay = AddComboBox(pnlMaintSub, 130, 9, days);
            AddLabel(pnlMaintSub, Lang.T("OnAt"), 325, 12);
            txtRestartTime = AddTextBox(pnlMaintSub, 395, 9, 60);
            cbRestartDay = AddComboBox(pnlMaintSub, 460, 9, days);

            // Backup Checkbox and Panel
            chkBackup = new CheckBox { Text = Lang.T("AutoBackup"), AutoSize = true };
            pnlBackupSub = new Panel { Size = new Size(w - 24, 38), BackColor = Color.Honeydew, Visible = false, BorderStyle = BorderStyle.FixedSingle };
            // The cycle combo gets 24 entries, "1 …" to "24 …". Index 0 means one hour, so
            // SaveConfig's Cycle index is one less than the hour count, for example index 5 for
            // six hours.
            rbCycle = new RadioButton { Text = Lang.T("Cycle"), Location = new Point(10, 12), Checked = true, AutoSize = true }; cbCycle = AddComboBox(pnlBackupSub, 110, 9, null); for (int i = 1; i <= 24; i++) cbCycle.Items.Add(i + " " + Lang.T("HourEach"));
            // The backup day list is the weekday names plus a trailing "Monthly" entry. The last
            // index, one past the weekday names, therefore stands for monthly.
            rbFixed = new RadioButton { Text = Lang.T("Fixed"), Location = new Point(340, 12), AutoSize = true }; txtBackupTime = AddTextBox(pnlBackupSub, 410, 9, 60); cbBackupDay = AddComboBox(pnlBackupSub, 475, 9, ScheduleDayNames());
            pnlBackupSub.Controls.AddRange(new Control[] { rbCycle, rbFixed });

            chkStartGS = new CheckBox { Text = Lang.T("AutoStartGs"), AutoSize = true, ForeColor = Color.DarkRed };
            chkAutoConnect = new CheckBox { Text = Lang.T("AutoConnect"), AutoSize = true, ForeColor = Color.DarkBlue };
            chkFraudDetect = new CheckBox { Text = Lang.T("FraudDetect"), AutoSize = true, ForeColor = Color.DarkGreen };
            chkIgnoreWindowsDpi = new CheckBox { Text = Lang.T("IgnoreWindowsDpiConfiguration"), AutoSize = true, ForeColor = Color.DarkSlateBlue };
            chkAutoRecordViolationVideo = new CheckBox { Text = Lang.T("AutoRecordViolationVideo"), AutoSize = true, ForeColor = Color.DarkCyan };
            chkViolationWarning = new CheckBox { Text = Lang.T("ViolationWarning"), AutoSize = true, ForeColor = Color.DarkRed };
            // Never shown. LoadConfig forces it hidden again, so the text boxes it parents serve
            // only as value storage for the violation settings.
            pnlScreenSaveSub = new Panel { Size = new Size(w - 24, 38), BackColor = Color.WhiteSmoke, Visible = false, BorderStyle = BorderStyle.FixedSingle };
            // These defaults apply when the file is missing. LoadConfig sets the same defaults for
            // keys that are absent.
            txtViolationVideoPath = new TextBox { Visible = false, Text = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ViolationVideo") };
            txtViolationVideoSeconds = new TextBox { Visible = false, Text = "30" };
            txtViolationVideoCooldownMinutes = new TextBox { Visible = false, Text = "5" };
            txtViolationLogPath = new TextBox { Visible = false, Text = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ViolationLog") };
            txtViolationWarningCount = new TextBox { Visible = false, Text = "5" };
            txtViolationWarningIntervalSeconds = new TextBox { Visible = false, Text = "60" };
            txtViolationWarningBlockAccount = new TextBox { Visible = false, Text = "0" };
            pnlScreenSaveSub.Controls.AddRange(new Control[] { txtViolationVideoPath, txtViolationVideoSeconds, txtViolationVideoCooldownMinutes, txtViolationLogPath, txtViolationWarningCount, txtViolationWarningIntervalSeconds, txtViolationWarningBlockAccount });

            // LOGIC ĐAN XEN CHẶN 2 CÔNG CỤ CÙNG CHẠY NGẦM
            chkIsMaster.CheckedChanged += (s, e) =>
            {
                // Trace of the exclusivity: unchecking master while sub is unchecked checks sub,
                // and sub's handler then finds master already unchecked and changes nothing. The
                // suppress check lets LoadConfig set both boxes directly.
                if (suppressSettingDialog) return;
                if (chkIsMaster.Checked) chkSubTool.Checked = false;
                else if (!chkSubTool.Checked) chkSubTool.Checked = true;
            };
            chkSubTool.CheckedChanged += (s, e) =>
            {
                if (suppressSettingDialog) return;
                if (chkSubTool.Checked) chkIsMaster.Checked = false;
                else if (!chkIsMaster.Checked) chkIsMaster.Checked = true;
            };

            // Every one of these handlers returns early under suppressSettingDialog. Otherwise
            // each saves immediately through SaveConfig(false).
            chkMaintenance.CheckedChanged += (s, e) => HandleMaintenanceChanged();
            chkBackup.CheckedChanged += (s, e) => HandleBackupChanged();
            chkFraudDetect.CheckedChanged += (s, e) => HandleFraudDetectChanged();
            chkAutoRecordViolationVideo.CheckedChanged += (s, e) => HandleViolationVideoChanged();
            chkViolationWarning.CheckedChanged += (s, e) => HandleViolationWarningChanged();
            // These three checkboxes lose automatic toggling. A click on the glyph toggles them by
            // hand, and a click on the text opens the matching settings popup.
            ConfigurePopupCheckBox(chkMaintenance, OpenMaintenanceSettings);
            ConfigurePopupCheckBox(chkFraudDetect, OpenFraudDetectSettings);
            ConfigurePopupCheckBox(chkBackup, OpenBackupSettings);

            // The video and warning checkboxes are not added here. They are only changed through
            // the fraud-detection popup and LoadConfig.
            gbSystem.Controls.AddRange(new Control[] { chkStartWithWindows, chkIsMaster, chkSubTool, chkMaintenance, chkBackup, chkStartGS, chkAutoConnect, chkFraudDetect, chkIgnoreWindowsDpi });
            pnlScroll.Controls.Add(gbSystem);

            // RefreshLayout assigns the fixed grid positions first. LayoutResponsive then widens
            // or narrows the group boxes to fit the current client width.
            RefreshLayout();
            LayoutResponsive();
            suppressLanguageChange = false;
        }

        /// <summary>
        /// The language code is stored in Tag, and the click handler reads it back from the sender,
        /// so one handler serves all three buttons.
        /// </summary>
        private Button CreateFlagButton(string lang, int x, int y)
        {
            // The current language gets a white background and a 2-pixel SteelBlue border. The
            // others get a grey background with a 1-pixel border.
            bool selected = Lang.Current == lang;
            Button btn = new Button
            {
                Tag = lang,
                Location = new Point(x, y),
                Size = new Size(38, 30),
                FlatStyle = FlatStyle.Flat,
                Image = CreateFlagImage(lang),
                ImageAlign = ContentAlignment.MiddleCenter,
                BackColor = selected ? Color.White : Color.FromArgb(232, 232, 232),
                Cursor = Cursors.Hand
            };
            btn.FlatAppearance.BorderColor = selected ? Color.SteelBlue : Color.Gainsboro;
            btn.FlatAppearance.BorderSize = selected ? 2 : 1;
            btn.Click += (s, e) => ChangeLanguage((string)((Button)s).Tag);
            return btn;
        }

        /// <summary>
        /// Draws a 26×18 flag icon in memory. "vi" and "zh" get dedicated drawings, and every other
        /// code falls through to the striped drawing.
        /// </summary>
        private Image CreateFlagImage(string lang)
        {
            Bitmap bmp = new Bitmap(26, 18);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.Clear(Color.White);
                if (lang == "vi")
                {
                    g.FillRectangle(Brushes.Red, 0, 0, 26, 18);
                    // The star is centred at (13, 9), the middle of the bitmap, with an outer
                    // radius of 6.2 and an inner radius of 2.6.
                    PointF[] star = BuildStarPoints(13, 9, 6.2f, 2.6f);
                    g.FillPolygon(Brushes.Yellow, star);
                }
                else if (lang == "zh")
                {
                    g.FillRectangle(Brushes.Red, 0, 0, 26, 18);
                    g.FillPolygon(Brushes.Yellow, BuildStarPoints(7, 6, 4.2f, 1.8f));
                    g.FillEllipse(Brushes.Yellow, 14, 3, 2, 2);
                    g.FillEllipse(Brushes.Yellow, 17, 5, 2, 2);
                    g.FillEllipse(Brushes.Yellow, 17, 9, 2, 2);
                    g.FillEllipse(Brushes.Yellow, 14, 12, 2, 2);
                }
                else
                {
                    // Thirteen alternating stripes, each 18/13 ≈ 1.38 pixels tall. The extra pixel
                    // of height overlaps the next stripe so that rounding never leaves a white
                    // gap.
                    for (int i = 0; i < 13; i++)
                    {
                        Brush brush = i % 2 == 0 ? Brushes.Firebrick : Brushes.White;
                        g.FillRectangle(brush, 0, i * 18f / 13f, 26, 18f / 13f + 1f);
                    }
                    g.FillRectangle(Brushes.Navy, 0, 0, 11, 10);
                    // A 3×4 grid of small dots in the 11×10 canton, spaced 2.5 pixels across and 3
                    // pixels down.
                    for (int y = 0; y < 3; y++)
                        for (int x = 0; x < 4; x++)
                            g.FillEllipse(Brushes.White, 1 + x * 2.5f, 1 + y * 3, 1.2f, 1.2f);
                }
                // The rectangle is 25×17 so the one-pixel pen stays inside the 26×18 bitmap. The
                // alpha of 150 keeps the frame soft.
                using (Pen border = new Pen(Color.FromArgb(150, 80, 80, 80))) g.DrawRectangle(border, 0, 0, 25, 17);
            }
            return bmp;
        }

        /// <summary>
        /// Returns ten vertices that alternate between the outer and inner radius, 36 degrees
        /// apart. The first starts at -90 degrees, so with y pointing down the first point sits
        /// straight above the centre, for example (13, 2.8) for the "vi" star.
        /// </summary>
        private PointF[] BuildStarPoints(float cx, float cy, float outer, float inner)
        {
            PointF[] points = new PointF[10];
            double angle = -Math.PI / 2;
            for (int i = 0; i < 10; i++)
            {
                float radius = i % 2 == 0 ? outer : inner;
                points[i] = new PointF(cx + (float)Math.Cos(angle) * radius, cy + (float)Math.Sin(angle) * radius);
                angle += Math.PI / 5;
            }
            return points;
        }

        /// <summary>
        /// Rebuilds the whole control in the current language. days must be refreshed before
        /// SetupUI fills the combos, and LoadConfig must follow because the new controls start at
        /// their defaults.
        /// </summary>
        public void ApplyLanguage()
        {
            this.Controls.Clear();
            days = Lang.DayNames();
            SetupUI();
            LoadConfig();
        }

        /// <summary>
        /// Switches the global language and asks the parent form to redraw. Only Form1 parents are
        /// handled; any other parent gets the language change without a redraw.
        /// </summary>
        private void ChangeLanguage(string lang)
        {
            // Ignores clicks raised while SetupUI is still building the buttons.
            if (suppressLanguageChange) return;
            Lang.SetLanguage(lang);
            if (this.ParentForm is Form1 f)
                f.ApplyLanguage();
            // After the redraw, whose LoadConfig reads the stored language back.
            selectedLanguage = lang;
        }

        /// <summary>
        /// Places the nine system checkboxes on a 3×3 grid of fixed columns (20, 235, 450) and rows
        /// (24, 50, 76). The null check makes it a no-op if it runs before SetupUI.
        /// </summary>
        private void RefreshLayout()
        {
            if (gbSystem == null) return;
            const int leftX = 20;
            const int midX = 235;
            const int rightX = 450;
            const int leftWidth = 200;
            const int midWidth = 200;
            const int rightWidth = 175;
            const int row1Y = 24;
            const int row2Y = 50;
            const int row3Y = 76;
            // LayoutCheckBox turns off AutoSize and fixes the height at 22, which
            // IsCheckGlyphClick relies on to find the glyph.
            LayoutCheckBox(chkStartWithWindows, leftX, row1Y, leftWidth);
            LayoutCheckBox(chkIsMaster, midX, row1Y, midWidth);
            LayoutCheckBox(chkSubTool, rightX, row1Y, rightWidth);
            LayoutCheckBox(chkMaintenance, leftX, row2Y, leftWidth);
            LayoutCheckBox(chkBackup, midX, row2Y, midWidth);
            LayoutCheckBox(chkFraudDetect, rightX, row2Y, rightWidth);
            LayoutCheckBox(chkStartGS, leftX, row3Y, leftWidth);
            LayoutCheckBox(chkAutoConnect, midX, row3Y, midWidth);
            LayoutCheckBox(chkIgnoreWindowsDpi, rightX, row3Y, rightWidth);
            gbSystem.Height = 112;
            if (pnlScroll != null) pnlScroll.AutoScroll = true;
        }

        /// <summary>
        /// Runs on every Resize of the control. It sizes the group boxes, stretches the wide text
        /// boxes, right-aligns the language strip and sets the scroll extent.
        /// </summary>
        private void LayoutResponsive()
        {
            if (pnlScroll == null) return;
            // Reserves the width of a vertical scrollbar plus 24 pixels of margin, so the group
            // boxes never slide under the scrollbar when it appears.
            int available = pnlScroll.ClientSize.Width - SystemInformation.VerticalScrollBarWidth - 24;
            // The result is clamped to 320–656. For example, an 800-pixel client with a 17-pixel
            // scrollbar gives 759, capped to 656, while a 300-pixel client gives 259, raised to
            // 320.
            int groupWidth = Math.Min(656, Math.Max(320, available));
            if (gbAccount != null) gbAccount.Width = groupWidth;
            if (gbDatabase != null) gbDatabase.Width = groupWidth;
            if (gbSystem != null) gbSystem.Width = groupWidth;
            // This runs after the group widths change because ResizeTextBox measures the parent's
            // new ClientSize.
            ResizeTextBox(txtServerTitle, gbDatabase, 95, 20);
            ResizeTextBox(txtUser, gbDatabase, 430, 20);
            ResizeTextBox(txtPort, gbDatabase, 430, 20);
            ResizeTextBox(txtHardwareCode, gbAccount, 445, 20);
            if (pnlTopSettings != null && lblLangTitle != null && btnLangVi != null && btnLangEn != null && btnLangZh != null)
            {
                // Lays the controls out leftwards from a 20-pixel right margin: zh first, then en
                // and vi 47 pixels apart, then the label 10 pixels left of vi.
                int right = pnlTopSettings.ClientSize.Width - 20;
                btnLangZh.Left = right - btnLangZh.Width;
                btnLangEn.Left = btnLangZh.Left - 47;
                btnLangVi.Left = btnLangEn.Left - 47;
                lblLangTitle.Left = btnLangVi.Left - lblLangTitle.Width - 10;
            }
            if (pnlScroll != null)
            {
                pnlScroll.AutoScroll = true;
                // The minimum scroll height is the system group's bottom plus 20, so the vertical
                // scrollbar appears only when the panel is shorter than the content.
                pnlScroll.AutoScrollMinSize = new Size(0, gbSystem != null ? gbSystem.Bottom + 20 : 0);
                // Horizontal scrolling is turned off because the widths are already clamped to
                // fit.
                pnlScroll.HorizontalScroll.Enabled = false;
                pnlScroll.HorizontalScroll.Visible = false;
            }
        }

        private void ResizeTextBox(TextBox textBox, Control parent, int left, int rightPadding)
        {
            if (textBox == null || parent == null) return;
            // Fills the parent from the given left edge to the right padding, with a floor of 120
            // pixels. For example, a 656-wide group with left 430 and padding 20 gives 206.
            textBox.Width = Math.Max(120, parent.ClientSize.Width - left - rightPadding);
        }

        private void LayoutCheckBox(CheckBox checkBox, int x, int y, int width)
        {
            // AutoSize must be off for the fixed Size to take effect.
            checkBox.AutoSize = false;
            checkBox.Location = new Point(x, y);
            checkBox.Size = new Size(width, 22);
            checkBox.TextAlign = ContentAlignment.MiddleLeft;
        }

        /// <summary>
        /// Makes a checkbox act as two controls: its glyph toggles the value, and the rest of its
        /// area opens a settings popup. Only left-button releases are handled.
        /// </summary>
        private void ConfigurePopupCheckBox(CheckBox checkBox, Action openSettings)
        {
            checkBox.AutoCheck = false;
            checkBox.MouseUp += (s, e) =>
            {
                if (e.Button != MouseButtons.Left) return;
                if (IsCheckGlyphClick(checkBox, e.Location))
                {
                    // A manual toggle raises CheckedChanged, which saves the file through the
                    // matching Handle…Changed method.
                    checkBox.Checked = !checkBox.Checked;
                    return;
                }
                openSettings();
            };
        }

        /// <summary>
        /// Hit-tests a 20×18 rectangle at the left edge, centred vertically. With the 22-pixel
        /// height from LayoutCheckBox, y = (22 - 18) / 2 = 2, so the rectangle spans (0,2) to
        /// (20,20).
        /// </summary>
        private bool IsCheckGlyphClick(CheckBox checkBox, Point location)
        {
            int glyphSize = 18;
            int padding = 0;
            // Math.Max keeps the rectangle from starting above the control when the checkbox is
            // shorter than 18 pixels.
            int y = Math.Max(0, (checkBox.Height - glyphSize) / 2);
            Rectangle glyphRect = new Rectangle(padding, y, glyphSize + 2, glyphSize);
            return glyphRect.Contains(location);
        }

        /// <summary>
        /// Saves without a message so that every toggle persists at once. The maintenance times are
        /// edited only in the popup.
        /// </summary>
        private void HandleMaintenanceChanged()
        {
            if (suppressSettingDialog) return;
            SaveConfig(false);
        }

        /// <summary>
        /// On OK the popup has already written the hidden time fields. The checkbox is then
        /// switched on under suppressSettingDialog so its handler does not save as well, and a
        /// single save follows.
        /// </summary>
        private void OpenMaintenanceSettings()
        {
            // A cancelled popup leaves both the checkbox and the file untouched.
            if (!ShowMaintenancePopup()) return;
            if (!chkMaintenance.Checked)
            {
                suppressSettingDialog = true;
                chkMaintenance.Checked = true;
                suppressSettingDialog = false;
            }
            // Saves even when the checkbox was already on, so edited times reach the file.
            SaveConfig(false);
        }

        /// <summary>
        /// Same pattern as maintenance: a glyph toggle saves at once, and the schedule itself is
        /// edited through OpenBackupSettings.
        /// </summary>
        private void HandleBackupChanged()
        {
            if (suppressSettingDialog) return;
            SaveConfig(false);
        }

        /// <summary>
        /// Same sequence as OpenMaintenanceSettings: run the popup, switch the checkbox on if
        /// needed with the handler suppressed, then save once.
        /// </summary>
        private void OpenBackupSettings()
        {
            if (!ShowBackupPopup()) return;
            if (!chkBackup.Checked)
            {
                suppressSettingDialog = true;
                chkBackup.Checked = true;
                suppressSettingDialog = false;
            }
            SaveConfig(false);
        }

        /// <summary>
        /// Toggling the fraud-detection glyph only flips the master switch. The detailed rules come
        /// from ShowFraudDetectPopup.
        /// </summary>
        private void HandleFraudDetectChanged()
        {
            if (suppressSettingDialog) return;
            SaveConfig(false);
        }

        /// <summary>
        /// Same sequence as the other popup openers. The fraud-detection popup may also change
        /// chkAutoRecordViolationVideo and chkViolationWarning, which its own OK handler does under
        /// suppression.
        /// </summary>
        private void OpenFraudDetectSettings()
        {
            if (!ShowFraudDetectPopup()) return;
            if (!chkFraudDetect.Checked)
            {
                suppressSettingDialog = true;
                chkFraudDetect.Checked = true;
                suppressSettingDialog = false;
            }
            SaveConfig(false);
        }

        /// <summary>
        /// Only the transition to checked opens the popup. Unchecking returns before any save, so
        /// the file keeps the old value until some other save happens.
        /// </summary>
        private void HandleViolationVideoChanged()
        {
            if (suppressSettingDialog) return;
            if (!chkAutoRecordViolationVideo.Checked) return;
            if (!ShowViolationVideoPopup())
            {
                // Cancelling reverts the checkbox with the handler suppressed, which stops this
                // method from running again for the uncheck.
                suppressSettingDialog = true;
                chkAutoRecordViolationVideo.Checked = false;
                suppressSettingDialog = false;
                return;
            }
            SaveConfig(false);
        }

        /// <summary>
        /// Same rules as the video handler: a popup only on checking, and a cancel unticks the box
        /// again.
        /// </summary>
        private void HandleViolationWarningChanged()
        {
            if (suppressSettingDialog) return;
            if (!chkViolationWarning.Checked) return;
            if (!ShowViolationWarningPopup())
            {
                suppressSettingDialog = true;
                chkViolationWarning.Checked = false;
                suppressSettingDialog = false;
                return;
            }
            SaveConfig(false);
        }

        /// <summary>
        /// Edits the maintenance off/on times and days in a modal dialog. It returns true only when
        /// OK closed it, and only then have the hidden fields been written.
        /// </summary>
        private bool ShowMaintenancePopup()
        {
            using (Form form = CreateSettingPopup(Lang.T("MaintenanceSchedule"), 420, 150))
            {
                Label lblOff = new Label { Text = Lang.T("OffAt"), Location = new Point(18, 22), AutoSize = true };
                // An unparsable or empty time gives hour 0 and minute 0. A bare number such as "7"
                // parses as seven days, so its Hours part is also 0.
                NumericUpDown offHour = AddTimeNumber(105, 18, ParseHour(txtMaintTime.Text), 23);
                Label lblOffHour = new Label { Text = Lang.T("HourShort"), Location = new Point(160, 22), AutoSize = true };
                NumericUpDown offMinute = AddTimeNumber(190, 18, ParseMinute(txtMaintTime.Text), 59);
                Label lblOffMinute = new Label { Text = Lang.T("MinuteShort"), Location = new Point(245, 22), AutoSize = true };
                ComboBox offDay = new ComboBox { Location = new Point(285, 18), Width = 105, DropDownStyle = ComboBoxStyle.DropDownList };
                // The popup lists the same days array as cbMaintDay, so the indices match. A combo
                // with nothing selected (-1) falls back to the first day.
                offDay.Items.AddRange(days); offDay.SelectedIndex = cbMaintDay.SelectedIndex >= 0 ? cbMaintDay.SelectedIndex : 0;
                Label lblOn = new Label { Text = Lang.T("OnAt"), Location = new Point(18, 58), AutoSize = true };
                NumericUpDown onHour = AddTimeNumber(105, 54, ParseHour(txtRestartTime.Text), 23);
                Label lblOnHour = new Label { Text = Lang.T("HourShort"), Location = new Point(160, 58), AutoSize = true };
                NumericUpDown onMinute = AddTimeNumber(190, 54, ParseMinute(txtRestartTime.Text), 59);
                Label lblOnMinute = new Label { Text = Lang.T("MinuteShort"), Location = new Point(245, 58), AutoSize = true };
                ComboBox onDay = new ComboBox { Location = new Point(285, 54), Width = 105, DropDownStyle = ComboBoxStyle.DropDownList };
                onDay.Items.AddRange(days); onDay.SelectedIndex = cbRestartDay.SelectedIndex >= 0 ? cbRestartDay.SelectedIndex : 0;

                // The OK callback always returns true, so OK always closes the dialog after
                // copying the values back, for example 7 and 5 becoming "07:05".
                AddPopupButtons(form, () =>
                {
                    txtMaintTime.Text = FormatTime(offHour, offMinute);
                    cbMaintDay.SelectedIndex = offDay.SelectedIndex;
                    txtRestartTime.Text = FormatTime(onHour, onMinute);
                    cbRestartDay.SelectedIndex = onDay.SelectedIndex;
                    return true;
                });
                // Buttons are added before the content group, and AddPopupContentGroup then
                // resizes the form and places the buttons again below the group.
                AddPopupContentGroup(form, Lang.T("MaintenanceSchedule"), new Control[]
                {
                    lblOff, offHour, lblOffHour, offMinute, lblOffMinute, offDay
                    , lblOn, onHour, lblOnHour, onMinute, lblOnMinute, onDay
                });

                // Disposal through the using block happens after ShowDialog returns, and the
                // captured controls are read only inside the OK callback, so they are still alive
                // when it runs.
                return form.ShowDialog(this) == DialogResult.OK;
            }
        }

        /// <summary>
        /// Edits the backup schedule: either a repeat every N hours or a fixed time plus a weekday
        /// or monthly entry.
        /// </summary>
        private bool ShowBackupPopup()
        {
            using (Form form = CreateSettingPopup(Lang.T("AutoBackup"), 450, 180))
            {
                // Both radio buttons share the popup's group box, so WinForms keeps them mutually
                // exclusive there.
                RadioButton cycle = new RadioButton { Text = Lang.T("Cycle"), Location = new Point(18, 22), AutoSize = true, Checked = rbCycle.Checked };
                ComboBox cycleBox = new ComboBox { Location = new Point(145, 18), Width = 120, DropDownStyle = ComboBoxStyle.DropDownList };
                // Copies the 1–24 hour entries so the popup index maps one-to-one onto cbCycle.
                foreach (var item in cbCycle.Items) cycleBox.Items.Add(item);
                cycleBox.SelectedIndex = cbCycle.SelectedIndex >= 0 ? cbCycle.SelectedIndex : 0;

                RadioButton fixedMode = new RadioButton { Text = Lang.T("Fixed"), Location = new Point(18, 58), AutoSize = true, Checked = rbFixed.Checked };
                NumericUpDown hour = AddTimeNumber(145, 54, ParseHour(txtBackupTime.Text), 23);
                Label lblHour = new Label { Text = Lang.T("HourShort"), Location = new Point(200, 58), AutoSize = true };
                NumericUpDown minute = AddTimeNumber(230, 54, ParseMinute(txtBackupTime.Text), 59);
                Label lblMinute = new Label { Text = Lang.T("MinuteShort"), Location = new Point(285, 58), AutoSize = true };
                ComboBox day = new ComboBox { Location = new Point(325, 54), Width = 95, DropDownStyle = ComboBoxStyle.DropDownList };
                // Uses ScheduleDayNames again so the trailing monthly entry has the same index as
                // in cbBackupDay.
                day.Items.AddRange(ScheduleDayNames()); day.SelectedIndex = cbBackupDay.SelectedIndex >= 0 ? cbBackupDay.SelectedIndex : 0;

                AddPopupButtons(form, () =>
                {
                    // Both radios are written explicitly so the hidden pair always mirrors the
                    // popup choice that SaveConfig turns into Mode=Cycle or Mode=Fixed.
                    rbCycle.Checked = cycle.Checked;
                    rbFixed.Checked = fixedMode.Checked;
                    cbCycle.SelectedIndex = cycleBox.SelectedIndex;
                    txtBackupTime.Text = FormatTime(hour, minute);
                    cbBackupDay.SelectedIndex = day.SelectedIndex;
                    return true;
                });
                AddPopupContentGroup(form, Lang.T("AutoBackup"), new Control[]
                {
                    cycle, cycleBox,
                    fixedMode, hour, lblHour, minute, lblMinute, day
                });

                return form.ShowDialog(this) == DialogResult.OK;
            }
        }

        /// <summary>
        /// Edits the violation-video folder, clip length and cooldown. It is opened only when
        /// chkAutoRecordViolationVideo is being checked.
        /// </summary>
        private bool ShowViolationVideoPopup()
        {
            using (Form form = CreateSettingPopup(Lang.T("AutoRecordViolationVideo"), 540, 205))
            {
                Label lblPath = new Label { Text = Lang.T("SaveFolder"), Location = new Point(18, 24), AutoSize = true };
                TextBox path = new TextBox { Text = txtViolationVideoPath.Text, Location = new Point(105, 20), Width = 315 };
                Button browse = new Button { Text = "...", Location = new Point(430, 18), Size = new Size(38, 24), FlatStyle = FlatStyle.Flat };
                browse.Click += (s, e) =>
                {
                    // A cancelled folder dialog returns null, which keeps the typed path.
                    string current = SelectScreenSaveFolder(path.Text);
                    if (!string.IsNullOrWhiteSpace(current)) path.Text = current;
                };
                Label lblDuration = new Label { Text = Lang.T("ViolationVideoDuration"), Location = new Point(18, 64), AutoSize = true };
                // Text that cannot be parsed gives 30, and the result is clamped to 5–300 seconds.
                // For example, "600" becomes 300 and "abc" becomes 30.
                NumericUpDown duration = new NumericUpDown
                {
                    Location = new Point(210, 60),
                    Width = 80,
                    Minimum = 5,
                    Maximum = 300,
                    Value = ClampDecimal(ParseDecimal(txtViolationVideoSeconds.Text, 30), 5, 300)
                };
                Label lblSecond = new Label { Text = Lang.T("SecondShort"), Location = new Point(300, 64), AutoSize = true };
                Label lblCooldown = new Label { Text = Lang.T("ViolationVideoCooldown"), Location = new Point(18, 104), AutoSize = true };
                // The cooldown accepts 0–1440 minutes, and the stored text defaults to 5 when it
                // cannot be parsed.
                NumericUpDown cooldown = new NumericUpDown
                {
                    Location = new Point(210, 100),
                    Width = 80,
                    Minimum = 0,
                    Maximum = 1440,
                    Value = ClampDecimal(ParseDecimal(txtViolationVideoCooldownMinutes.Text, 5), 0, 1440)
                };
                Label lblMinute = new Label { Text = Lang.T("MinuteShort"), Location = new Point(300, 104), AutoSize = true };
                // The hidden fields are written before the check, and a blank path makes the
                // callback return false, which keeps the dialog open because the OK button carries
                // DialogResult.None.
                AddPopupButtons(form, () =>
                {
                    txtViolationVideoPath.Text = path.Text;
                    txtViolationVideoSeconds.Text = ((int)duration.Value).ToString();
                    txtViolationVideoCooldownMinutes.Text = ((int)cooldown.Value).ToString();
                    return !string.IsNullOrWhiteSpace(txtViolationVideoPath.Text);
                });
                AddPopupContentGroup(form, Lang.T("AutoRecordViolationVideo"), new Control[]
                {
                    lblPath, path, browse,
                    lblDuration, duration, lblSecond, lblCooldown, cooldown, lblMinute
                });
                return form.ShowDialog(this) == DialogResult.OK;
            }
        }

        /// <summary>
        /// Edits the warning count, interval and account-block flag. The flag is stored as the text
        /// "1" or "0".
        /// </summary>
        private bool ShowViolationWarningPopup()
        {
            using (Form form = CreateSettingPopup(Lang.T("ViolationWarning"), 460, 185))
            {
                Label lblCount = new Label { Text = Lang.T("ViolationWarningCount"), Location = new Point(18, 24), AutoSize = true };
                NumericUpDown count = new NumericUpDown
                {
                    Location = new Point(210, 20),
                    Width = 80,
                    Minimum = 1,
                    Maximum = 20,
                    Value = ClampDecimal(ParseDecimal(txtViolationWarningCount.Text, 5), 1, 20)
                };
                Label lblInterval = new Label { Text = Lang.T("ViolationWarningInterval"), Location = new Point(18, 64), AutoSize = true };
                NumericUpDown interval = new NumericUpDown
                {
                    Location = new Point(210, 60),
                    Width = 80,
                    Minimum = 5,
                    Maximum = 300,
                    Value = ClampDecimal(ParseDecimal(txtViolationWarningIntervalSeconds.Text, 60), 5, 300)
                };
                Label lblSecond = new Label { Text = Lang.T("SecondShort"), Location = new Point(300, 64), AutoSize = true };
                // Only the exact text "1" counts as checked. Any other stored value shows as
                // unchecked and is written back as "0".
                CheckBox blockAccount = new CheckBox
                {
                    Text = Lang.T("ViolationBlockAccount"),
                    Location = new Point(18, 100),
                    AutoSize = true,
                    Checked = txtViolationWarningBlockAccount.Text == "1"
                };
                // Counts and intervals are cast to int when stored. The NumericUpDowns use no
                // decimal places, so this keeps whole values.
                AddPopupButtons(form, () =>
                {
                    txtViolationWarningCount.Text = ((int)count.Value).ToString();
                    txtViolationWarningIntervalSeconds.Text = ((int)interval.Value).ToString();
                    txtViolationWarningBlockAccount.Text = blockAccount.Checked ? "1" : "0";
                    return true;
                });
                AddPopupContentGroup(form, Lang.T("ViolationWarning"), new Control[]
                {
                    lblCount, count,
                    lblInterval, interval, lblSecond,
                    blockAccount
                });
                return form.ShowDialog(this) == DialogResult.OK;
            }
        }

        /// <summary>
        /// The main anti-cheat popup. It edits video and warning options, deep scan, open-app
        /// rules, virtual-machine scan rules, and exception entries. Except for the exception
        /// button, nothing is applied until OK, when every related field is rewritten at once.
        /// </summary>
        private bool ShowFraudDetectPopup()
        {
            // The 670-pixel height is temporary. AddPopupContentGroup later sizes the form to the
            // content plus room for the buttons.
            using (Form form = CreateSettingPopup(Lang.T("FraudDetect"), 720, 670))
            {
                GroupBox gbVideo = new GroupBox { Text = Lang.T("ViolationVideoConfig"), Location = new Point(18, 38), Size = new Size(660, 110), Font = Lang.UiFont(9f, FontStyle.Bold) };
                CheckBox autoRecord = new CheckBox { Text = Lang.T("AutoRecordViolationVideo"), Location = new Point(16, 22), AutoSize = true, Checked = chkAutoRecordViolationVideo.Checked, Font = Lang.UiFont() };
                Label lblPath = new Label { Text = Lang.T("SaveFolder"), Location = new Point(40, 51), AutoSize = true, Font = Lang.UiFont() };
                TextBox path = new TextBox { Text = txtViolationVideoPath.Text, Location = new Point(132, 47), Width = 400, Font = Lang.UiFont() };
                Button browse = new Button { Text = "...", Location = new Point(542, 45), Size = new Size(38, 24), FlatStyle = FlatStyle.Flat, Font = Lang.UiFont() };
                browse.Click += (s, e) =>
                {
                    string current = SelectScreenSaveFolder(path.Text);
                    if (!string.IsNullOrWhiteSpace(current)) path.Text = current;
                };
                Label lblVideoDuration = new Label { Text = Lang.T("ViolationVideoDuration"), Location = new Point(40, 75), AutoSize = true, Font = Lang.UiFont() };
                NumericUpDown videoDuration = new NumericUpDown
                {
                    Location = new Point(132, 71),
                    Width = 70,
                    Minimum = 5,
                    Maximum = 300,
                    Value = ClampDecimal(ParseDecimal(txtViolationVideoSeconds.Text, 30), 5, 300),
                    Font = Lang.UiFont()
                };
                Label lblVideoSecond = new Label { Text = Lang.T("SecondShort"), Location = new Point(210, 75), AutoSize = true, Font = Lang.UiFont() };
                Label lblVideoCooldown = new Label { Text = Lang.T("ViolationVideoCooldown"), Location = new Point(315, 75), AutoSize = true, Font = Lang.UiFont() };
                NumericUpDown videoCooldown = new NumericUpDown
                {
                    Location = new Point(425, 71),
                    Width = 70,
                    Minimum = 0,
                    Maximum = 1440,
                    Value = ClampDecimal(ParseDecimal(txtViolationVideoCooldownMinutes.Text, 5), 0, 1440),
                    Font = Lang.UiFont()
                };
                Label lblVideoMinute = new Label { Text = Lang.T("MinuteShort"), Location = new Point(503, 75), AutoSize = true, Font = Lang.UiFont() };
                gbVideo.Controls.AddRange(new Control[] { autoRecord, lblPath, path, browse, lblVideoDuration, videoDuration, lblVideoSecond, lblVideoCooldown, videoCooldown, lblVideoMinute });

                GroupBox gbWarning = new GroupBox { Text = Lang.T("ViolationWarningBlockConfig"), Location = new Point(18, 156), Size = new Size(660, 92), Font = Lang.UiFont(9f, FontStyle.Bold) };
                CheckBox violationWarning = new CheckBox { Text = Lang.T("ViolationWarning"), Location = new Point(16, 23), AutoSize = true, Checked = chkViolationWarning.Checked, Font = Lang.UiFont() };
                CheckBox warningAll = new CheckBox { Text = Lang.T("ViolationWarningAll"), Location = new Point(160, 23), AutoSize = true, Font = Lang.UiFont() };
                CheckBox warningSoftware = new CheckBox { Text = Lang.T("ViolationWarningSoftware"), Location = new Point(292, 23), AutoSize = true, Font = Lang.UiFont() };
                CheckBox warningVirtualMachine = new CheckBox { Text = Lang.T("ViolationWarningVirtualMachine"), Location = new Point(450, 23), AutoSize = true, Font = Lang.UiFont() };
                // Mode strings that are unknown or blank tick "All". "Hardware" is also accepted
                // as the virtual-machine mode.
                SetViolationWarningModeChecks(violationWarningMode, warningAll, warningSoftware, warningVirtualMachine);
                // A local flag shared by the three handlers below, so that unticking the other
                // boxes does not re-enter them.
                bool suppressWarningMode = false;
                // Ticking one mode unticks the other two. Unticking leaves all three clear, which
                // GetViolationWarningModeFromChecks reads as "All".
                warningAll.CheckedChanged += (s, e) => { if (suppressWarningMode || !warningAll.Checked) return; suppressWarningMode = true; warningSoftware.Checked = false; warningVirtualMachine.Checked = false; suppressWarningMode = false; };
                warningSoftware.CheckedChanged += (s, e) => { if (suppressWarningMode || !warningSoftware.Checked) return; suppressWarningMode = true; warningAll.Checked = false; warningVirtualMachine.Checked = false; suppressWarningMode = false; };
                warningVirtualMachine.CheckedChanged += (s, e) => { if (suppressWarningMode || !warningVirtualMachine.Checked) return; suppressWarningMode = true; warningAll.Checked = false; warningSoftware.Checked = false; suppressWarningMode = false; };
                Label lblWarningCount = new Label { Text = Lang.T("ViolationWarningCount"), Location = new Point(40, 58), AutoSize = true, Font = Lang.UiFont() };
                NumericUpDown warningCount = new NumericUpDown
                {
                    Location = new Point(137, 54),
                    Width = 70,
                    Minimum = 1,
                    Maximum = 20,
                    Value = ClampDecimal(ParseDecimal(txtViolationWarningCount.Text, 5), 1, 20),
                    Font = Lang.UiFont()
                };
                Label lblWarningInterval = new Label { Text = Lang.T("ViolationWarningInterval"), Location = new Point(315, 58), AutoSize = true, Font = Lang.UiFont() };
                NumericUpDown warningInterval = new NumericUpDown
                {
                    Location = new Point(425, 54),
                    Width = 70,
                    Minimum = 5,
                    Maximum = 300,
                    Value = ClampDecimal(ParseDecimal(txtViolationWarningIntervalSeconds.Text, 60), 5, 300),
                    Font = Lang.UiFont()
                };
                Label lblWarningSecond = new Label { Text = Lang.T("SecondShort"), Location = new Point(503, 58), AutoSize = true, Font = Lang.UiFont() };
                CheckBox blockAccount = new CheckBox
                {
                    Text = Lang.T("ViolationBlockAccount"),
                    Location = new Point(552, 56),
                    AutoSize = true,
                    Checked = txtViolationWarningBlockAccount.Text == "1",
                    Font = Lang.UiFont()
                };
                gbWarning.Controls.AddRange(new Control[] { violationWarning, warningAll, warningSoftware, warningVirtualMachine, lblWarningCount, warningCount, lblWarningInterval, warningInterval, lblWarningSecond, blockAccount });

                // Deep scan shows as on whenever the stored rule string is not blank. On OK it is
                // rewritten as either the full default rule list or an empty string.
                CheckBox deepScan = new CheckBox
                {
                    Text = Lang.T("AntihackDeepScan"),
                    Location = new Point(18, 258),
                    AutoSize = true,
                    Checked = !string.IsNullOrWhiteSpace(antihackDeepScanRules)
                };

                // Case-insensitive membership, so "cheatengine" in the file still ticks the
                // CheatEngine box. On OK the keys are written back in the box-key spelling.
                HashSet<string> checkedRules = ParseRuleSet(antihackOpenAppRules);
                GroupBox gbRules = new GroupBox { Text = Lang.T("AntihackOpenAppScan"), Location = new Point(18, 288), Size = new Size(660, 105), Font = Lang.UiFont(9f, FontStyle.Bold) };
                // Maps each rule key to its checkbox. On OK, JoinCheckedRules turns only the
                // ticked boxes back into the comma list.
                Dictionary<string, CheckBox> openRuleBoxes = new Dictionary<string, CheckBox>(StringComparer.OrdinalIgnoreCase);
                AddRuleCheckBox(gbRules, openRuleBoxes, "CheatEngine", "Cheat Engine", 16, 24, checkedRules);
                AddRuleCheckBox(gbRules, openRuleBoxes, "ProcessHacker", "Process Hacker", 170, 24, checkedRules);
                AddRuleCheckBox(gbRules, openRuleBoxes, "ProcessExplorer", "Process Explorer", 330, 24, checkedRules);
                AddRuleCheckBox(gbRules, openRuleBoxes, "Dbg", "Dbg", 500, 24, checkedRules);
                AddRuleCheckBox(gbRules, openRuleBoxes, "OllyDbg", "OllyDbg", 16, 50, checkedRules);
                AddRuleCheckBox(gbRules, openRuleBoxes, "IDA", "IDA", 170, 50, checkedRules);
                AddRuleCheckBox(gbRules, openRuleBoxes, "WinDbg", "WinDbg", 330, 50, checkedRules);
                AddRuleCheckBox(gbRules, openRuleBoxes, "VMware", "VMware", 500, 50, checkedRules);
                AddRuleCheckBox(gbRules, openRuleBoxes, "VirtualBox", "VirtualBox", 16, 76, checkedRules);
                AddRuleCheckBox(gbRules, openRuleBoxes, "HyperV", "HyperV", 170, 76, checkedRules);
                AddRuleCheckBox(gbRules, openRuleBoxes, "Sandboxie", "Sandboxie", 330, 76, checkedRules);

                GroupBox gbVmScan = new GroupBox { Text = Lang.T("AntihackVirtualMachineScan"), Location = new Point(18, 404), Size = new Size(660, 66), Font = Lang.UiFont(9f, FontStyle.Bold) };
                Dictionary<string, CheckBox> vmRuleBoxes = new Dictionary<string, CheckBox>(StringComparer.OrdinalIgnoreCase);
                // The VirtualMachine box is shown in the VM group but registered in openRuleBoxes,
                // so its key is saved inside AntihackOpenAppRules rather than in the VM scan
                // rules.
                AddRuleCheckBox(gbVmScan, openRuleBoxes, "VirtualMachine", Lang.T("AntihackVirtualMachine"), 16, 29, checkedRules);
                // Hardware and Software are parsed from their own field and written back only to
                // antihackVirtualMachineScanRules.
                HashSet<string> checkedVmScanRules = ParseRuleSet(antihackVirtualMachineScanRules);
                AddRuleCheckBox(gbVmScan, vmRuleBoxes, "Hardware", Lang.T("AntihackVirtualMachineHardware"), 170, 29, checkedVmScanRules);
                AddRuleCheckBox(gbVmScan, vmRuleBoxes, "Software", Lang.T("AntihackVirtualMachineSoftware"), 300, 29, checkedVmScanRules);

                GroupBox gbException = new GroupBox { Text = Lang.T("AntihackException"), Location = new Point(18, 480), Size = new Size(660, 56), Font = Lang.UiFont(9f, FontStyle.Bold) };
                TextBox exceptionValue = new TextBox { Location = new Point(16, 23), Width = 300 };
                ComboBox exceptionType = new ComboBox
                {
                    Location = new Point(324, 22),
                    Width = 170,
                    DropDownStyle = ComboBoxStyle.DropDownList
                };
                exceptionType.Items.AddRange(new object[]
                {
                    Lang.T("AntihackExceptionCharacter"),
                    Lang.T("AntihackExceptionAccount"),
                    Lang.T("AntihackExceptionHwid"),
                    Lang.T("AntihackExceptionIp")
                });
                exceptionType.SelectedIndex = 0;
                Button updateException = new Button { Text = Lang.T("Update"), Location = new Point(506, 20), Size = new Size(90, 26), FlatStyle = FlatStyle.Flat };
                // Writes to AntihackExceptionStore right away, independent of the dialog's OK or
                // Cancel. A blank or whitespace value shows a warning and stores nothing.
                updateException.Click += (s, e) =>
                {
                    string type = GetAntihackExceptionTypeFromUi(exceptionType.SelectedIndex);
                    string value = exceptionValue.Text.Trim();
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        MessageBox.Show(Lang.T("AntihackExceptionEmpty"), Lang.T("ErrorNotice"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    // The type code comes from the combo index through
                    // GetAntihackExceptionTypeFromUi, and the value is trimmed first.
                    AntihackExceptionStore.AddOrUpdate(type, value, null);
                    exceptionValue.Clear();
                    MessageBox.Show(Lang.T("AntihackExceptionUpdated"), Lang.T("Success"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                };
                gbException.Controls.AddRange(new Control[] { exceptionValue, exceptionType, updateException });

                // Applies every edit to fields and hidden controls. The caller then saves them
                // with SaveConfig(false).
                AddPopupButtons(form, () =>
                {
                    // The two checkboxes are set with their handlers suppressed, so their own
                    // popups do not open on top of this one.
                    suppressSettingDialog = true;
                    chkAutoRecordViolationVideo.Checked = autoRecord.Checked;
                    chkViolationWarning.Checked = violationWarning.Checked;
                    suppressSettingDialog = false;
                    txtViolationVideoPath.Text = path.Text;
                    txtViolationVideoSeconds.Text = ((int)videoDuration.Value).ToString();
                    txtViolationVideoCooldownMinutes.Text = ((int)videoCooldown.Value).ToString();
                    txtViolationWarningCount.Text = ((int)warningCount.Value).ToString();
                    txtViolationWarningIntervalSeconds.Text = ((int)warningInterval.Value).ToString();
                    txtViolationWarningBlockAccount.Text = blockAccount.Checked ? "1" : "0";
                    // Software takes precedence over VirtualMachine, and no tick gives "All".
                    violationWarningMode = GetViolationWarningModeFromChecks(warningAll, warningSoftware, warningVirtualMachine);
                    // Rule keys stored in the file that have no checkbox are dropped here because
                    // only the boxes are joined.
                    antihackOpenAppRules = JoinCheckedRules(openRuleBoxes);
                    // Custom apps and deep keywords are cleared, and the VM keyword lists are
                    // reset to the defaults, on every OK of this popup.
                    antihackCustomApps = "";
                    antihackVirtualMachineScanRules = JoinCheckedRules(vmRuleBoxes);
                    antihackVirtualMachineHardwareKeywords = DefaultAntihackVirtualMachineHardwareKeywords;
                    antihackVirtualMachineSoftwareKeywords = DefaultAntihackVirtualMachineSoftwareKeywords;
                    antihackDeepKeywords = "";
                    // Example: a ticked box writes "Cpu,Bios,Disk,Registry,Process", and an
                    // unticked box writes an empty value.
                    antihackDeepScanRules = deepScan.Checked ? DefaultAntihackDeepScanRules : "";
                    return true;
                });
                // AddPopupContentGroup sets every listed control, including the inner group boxes,
                // to the regular UI font, so their bold titles end up regular.
                AddPopupContentGroup(form, Lang.T("FraudDetect"), new Control[] { gbVideo, gbWarning, deepScan, gbRules, gbVmScan, gbException });
                return form.ShowDialog(this) == DialogResult.OK;
            }
        }

        /// <summary>
        /// Ticks the boxes to match a stored mode and compares without regard to case. The last
        /// line guarantees that at least one box is ticked.
        /// </summary>
        private void SetViolationWarningModeChecks(string mode, CheckBox all, CheckBox software, CheckBox virtualMachine)
        {
            string normalized = string.IsNullOrWhiteSpace(mode) ? "All" : mode.Trim();
            all.Checked = normalized.Equals("All", StringComparison.OrdinalIgnoreCase);
            software.Checked = normalized.Equals("Software", StringComparison.OrdinalIgnoreCase);
            // "Hardware" and "VirtualMachine" both map to the virtual-machine box.
            virtualMachine.Checked = normalized.Equals("VirtualMachine", StringComparison.OrdinalIgnoreCase)
                || normalized.Equals("Hardware", StringComparison.OrdinalIgnoreCase);
            // Reached for values such as "Other". It falls back to "All" rather than showing no
            // mode.
            if (!all.Checked && !software.Checked && !virtualMachine.Checked) all.Checked = true;
        }

        /// <summary>
        /// The all parameter is not read. "All" is the result whenever neither of the other two
        /// boxes is ticked.
        /// </summary>
        private string GetViolationWarningModeFromChecks(CheckBox all, CheckBox software, CheckBox virtualMachine)
        {
            if (software.Checked) return "Software";
            if (virtualMachine.Checked) return "VirtualMachine";
            return "All";
        }

        /// <summary>
        /// Maps the exception-type combo index to a store type code in combo order: 0 character, 1
        /// account, 2 hardware id, 3 IP. Any other index, including -1, yields "CHAR".
        /// </summary>
        private string GetAntihackExceptionTypeFromUi(int selectedIndex)
        {
            switch (selectedIndex)
            {
                case 0: return "CHAR";
                case 1: return "ACCOUNT";
                case 2: return "HWID";
                case 3: return "IP";
                default: return "CHAR";
            }
        }

        /// <summary>
        /// Creates one rule checkbox and registers it under its key. A second call with the same
        /// key replaces the dictionary entry, but both checkboxes stay on the parent.
        /// </summary>
        private void AddRuleCheckBox(Control parent, Dictionary<string, CheckBox> boxes, string key, string text, int x, int y, HashSet<string> checkedRules)
        {
            CheckBox checkBox = new CheckBox
            {
                Text = text,
                Location = new Point(x, y),
                AutoSize = true,
                Checked = checkedRules.Contains(key),
                Font = Lang.UiFont()
            };
            // The dictionary's comparer is case-insensitive, so keys that differ only by case
            // share one entry.
            boxes[key] = checkBox;
            parent.Controls.Add(checkBox);
        }

        /// <summary>
        /// Splits a comma list into a case-insensitive set, trimming each entry and skipping
        /// blanks. For example, "IDA, ,ida,Dbg" gives {IDA, Dbg}, and null gives an empty set.
        /// </summary>
        private HashSet<string> ParseRuleSet(string value)
        {
            HashSet<string> result = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string item in (value ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string normalized = item.Trim();
                if (!string.IsNullOrWhiteSpace(normalized)) result.Add(normalized);
            }
            return result;
        }

        /// <summary>
        /// Joins the keys of ticked boxes with commas in the order the dictionary enumerates them.
        /// No ticked boxes gives an empty string.
        /// </summary>
        private string JoinCheckedRules(Dictionary<string, CheckBox> boxes)
        {
            return string.Join(",", boxes.Where(pair => pair.Value.Checked).Select(pair => pair.Key));
        }

        /// <summary>
        /// Keeps a parsed value within a NumericUpDown's range, because assigning an out-of-range
        /// Value to that control throws.
        /// </summary>
        private decimal ClampDecimal(decimal value, decimal min, decimal max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        /// <summary>
        /// Opens the folder picker seeded with the box's current text and replaces it only when a
        /// folder was chosen.
        /// </summary>
        private void BrowseInto(TextBox target)
        {
            string selected = SelectScreenSaveFolder(target.Text);
            if (!string.IsNullOrWhiteSpace(selected)) target.Text = selected;
        }

        /// <summary>
        /// Builds the empty popup shell: a fixed-size dialog centred on the parent, with no taskbar
        /// entry. Auto-scaling is off so the hard-coded pixel positions apply as written.
        /// </summary>
        private Form CreateSettingPopup(string title, int width, int height)
        {
            Form form = new Form
            {
                Text = title,
                Icon = Properties.Resources.logo,
                ShowIcon = true,
                ShowInTaskbar = false,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterParent,
                MaximizeBox = false,
                MinimizeBox = false,
                Font = Lang.UiFont(),
                BackColor = Color.White,
                AutoScaleMode = AutoScaleMode.None,
                ClientSize = new Size(width, height)
            };
            return form;
        }

        /// <summary>
        /// Adds OK and Cancel. The caller's callback decides whether OK closes the dialog, because
        /// OK itself carries DialogResult.None.
        /// </summary>
        private void AddPopupButtons(Form form, Func<bool> onOk)
        {
            Button ok = new Button { Text = Lang.T("DialogOk"), DialogResult = DialogResult.None, Size = new Size(76, 28) };
            Button cancel = new Button { Text = Lang.T("Cancel"), DialogResult = DialogResult.Cancel, Size = new Size(76, 28) };
            // Setting form.DialogResult to OK ends ShowDialog. A false return leaves the dialog
            // open for correction.
            ok.Click += (s, e) => { if (onOk()) form.DialogResult = DialogResult.OK; };
            // Enter triggers OK and Escape triggers Cancel. LayoutPopupButtons also finds the two
            // buttons through these properties.
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            form.Controls.AddRange(new Control[] { ok, cancel });
            LayoutPopupButtons(form);
        }

        /// <summary>
        /// Wraps the given controls in a titled group at (12,10), sizes the group to the lowest
        /// control, then sizes the form so the group sits above the button row.
        /// </summary>
        private void AddPopupContentGroup(Form form, string title, params Control[] controls)
        {
            int bottom = 0;
            GroupBox group = new GroupBox
            {
                Text = title,
                Location = new Point(12, 10),
                Font = Lang.UiFont(9f, FontStyle.Bold),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
            };
            foreach (Control control in controls)
            {
                control.Font = Lang.UiFont();
                group.Controls.Add(control);
                // Control positions are relative to the group, so the group height follows from
                // the deepest Bottom.
                bottom = Math.Max(bottom, control.Bottom);
            }
            // 22 pixels are added below the deepest control for the group's bottom edge. For
            // example, the fraud popup's lowest block ends at 536, giving a 558-pixel group.
            group.Size = new Size(form.ClientSize.Width - 24, bottom + 22);
            form.Controls.Add(group);
            // 44 pixels are left under the group for the 28-pixel buttons and their padding.
            // Continuing the example, a group bottom of 568 gives a 612-pixel client, with the
            // buttons at y = 574.
            form.ClientSize = new Size(form.ClientSize.Width, group.Bottom + 44);
            LayoutPopupButtons(form);
        }

        /// <summary>
        /// Pins Cancel 20 pixels from the right and 10 from the bottom, with OK 10 pixels to its
        /// left. It is a no-op until AddPopupButtons has set AcceptButton and CancelButton.
        /// </summary>
        private void LayoutPopupButtons(Form form)
        {
            Button ok = form.AcceptButton as Button;
            Button cancel = form.CancelButton as Button;
            if (ok == null || cancel == null) return;
            int gap = 10;
            int bottomPadding = 10;
            cancel.Location = new Point(form.ClientSize.Width - cancel.Width - 20, form.ClientSize.Height - cancel.Height - bottomPadding);
            ok.Location = new Point(cancel.Left - ok.Width - gap, cancel.Top);
        }

        /// <summary>
        /// Creates a hour or minute spinner from 0 to max. The starting value is clamped first,
        /// because an out-of-range Value would throw.
        /// </summary>
        private NumericUpDown AddTimeNumber(int x, int y, int value, int max)
        {
            return new NumericUpDown
            {
                Location = new Point(x, y),
                Size = new Size(50, 22),
                Minimum = 0,
                Maximum = max,
                Value = Math.Max(0, Math.Min(max, value)),
                TextAlign = HorizontalAlignment.Center
            };
        }

        /// <summary>
        /// Reads the hour part through TimeSpan.TryParse, so "10:30" gives 10. Anything that cannot
        /// be parsed gives 0.
        /// </summary>
        private int ParseHour(string time) { TimeSpan ts; return TimeSpan.TryParse(time, out ts) ? ts.Hours : 0; }
        private int ParseMinute(string time) { TimeSpan ts; return TimeSpan.TryParse(time, out ts) ? ts.Minutes : 0; }
        /// <summary>
        /// Pads both parts to two digits, so 9 and 5 become "09:05", the same form that
        /// LoadConfig's defaults use.
        /// </summary>
        private string FormatTime(NumericUpDown hour, NumericUpDown minute) { return string.Format("{0:00}:{1:00}", (int)hour.Value, (int)minute.Value); }
        /// <summary>
        /// Uses the current culture's number format. Text that cannot be parsed gives the supplied
        /// default.
        /// </summary>
        private decimal ParseDecimal(string value, decimal defaultValue)
        {
            decimal result;
            return decimal.TryParse(value, out result) ? result : defaultValue;
        }
        private int ParseInt(string value, int defaultValue)
        {
            int result;
            return int.TryParse(value, out result) ? result : defaultValue;
        }
        /// <summary>
        /// Returns the weekday names with a monthly entry appended, so index days.Length stands for
        /// monthly in the backup schedule.
        /// </summary>
        private string[] ScheduleDayNames()
        {
            List<string> names = new List<string>(days);
            names.Add(Lang.T("Monthly"));
            return names.ToArray();
        }
        /// <summary>
        /// Applies a stored index only when it is an integer inside the item range. "-1", "99" or
        /// "abc" leave the current selection unchanged.
        /// </summary>
        private void SetComboIndex(ComboBox comboBox, string value)
        {
            int index;
            if (int.TryParse(value, out index) && index >= 0 && index < comboBox.Items.Count) comboBox.SelectedIndex = index;
        }

        private string GetLocalHardwareCode()
        {
            return ServerRegistration.GetLocalHardwareCode();
        }

        /// <summary>
        /// Shows a folder picker and returns the chosen path, or null on cancel. A saved path that
        /// no longer exists is not passed as the start folder.
        /// </summary>
        private string SelectScreenSaveFolder(string currentPath)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = Lang.T("ChooseSaveFolder");
                if (!string.IsNullOrWhiteSpace(currentPath) && Directory.Exists(currentPath))
                {
                    dialog.SelectedPath = currentPath;
                }
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    return dialog.SelectedPath;
                }
            }
            return null;
        }

        /// <summary>
        /// The label is shifted 3 pixels down so its text lines up with a text box placed at the
        /// same y.
        /// </summary>
        private void AddLabel(Control p, string t, int x, int y) { p.Controls.Add(new Label { Text = t, Location = new Point(x, y + 3), AutoSize = true, Font = Lang.UiFont() }); }
        private TextBox AddTextBox(Control p, int x, int y, int w, bool isPw = false) { TextBox t = new TextBox { Location = new Point(x, y), Width = w, UseSystemPasswordChar = isPw }; p.Controls.Add(t); return t; }
        /// <summary>
        /// Selects the first item only when items are supplied. The cycle combo is created empty,
        /// so it has no selection until filled or loaded.
        /// </summary>
        private ComboBox AddComboBox(Control p, int x, int y, string[] i = null) { ComboBox c = new ComboBox { Location = new Point(x, y), Width = 115, DropDownStyle = ComboBoxStyle.DropDownList }; if (i != null && i.Length > 0) { c.Items.AddRange(i); c.SelectedIndex = 0; } p.Controls.Add(c); return c; }

        /// <summary>
        /// Handler for the save button. It recomputes the hardware code and checks registration
        /// with the server, and writes the file only when the check succeeds.
        /// </summary>
        private async System.Threading.Tasks.Task SaveConfigAsync()
        {
            string hwid = GetLocalHardwareCode();
            txtHardwareCode.Text = hwid;
            var result = await CheckRegisteredServerAsync(hwid);
            if (!result.IsValid)
            {
                // On failure nothing is written, and the registration code shows its own failure
                // dialog.
                ServerRegistration.ShowFailureDialog(this, result);
                return;
            }
            // A blank email from the server is shown, and therefore saved, as "-".
            txtAccountEmail.Text = string.IsNullOrWhiteSpace(result.Email) ? "-" : result.Email;
            // Saves without the built-in message because the success message is shown on the next
            // line.
            SaveConfig(false);
            MessageBox.Show(chkStartWithWindows.Checked ? Lang.T("UpdateMasterOk") : Lang.T("UpdateOk"), Lang.T("Success"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Convenience overload that saves and shows the success message.
        /// </summary>
        private void SaveConfig()
        {
            SaveConfig(true);
        }

        /// <summary>
        /// Fills the hardware code and email boxes from a server check. It returns at once if
        /// SetupUI has not created the boxes yet.
        /// </summary>
        private async System.Threading.Tasks.Task RefreshAccountInfoAsync()
        {
            if (txtHardwareCode == null || txtAccountEmail == null) return;
            string hwid = GetLocalHardwareCode();
            txtHardwareCode.Text = hwid;
            var result = await CheckRegisteredServerAsync(hwid);
            // The email falls back in order to the server result, the cached
            // ServerAuthState.Email, and finally "-".
            txtAccountEmail.Text = result.IsValid && !string.IsNullOrWhiteSpace(result.Email)
                ? result.Email
                : (string.IsNullOrWhiteSpace(ServerAuthState.Email) ? "-" : ServerAuthState.Email);
        }

        /// <summary>
        /// Thin async wrapper that passes the hardware code to ServerRegistration.CheckAsync.
        /// </summary>
        private async System.Threading.Tasks.Task<ServerRegistrationResult> CheckRegisteredServerAsync(string hwid)
        {
            return await ServerRegistration.CheckAsync(hwid);
        }

        /// <summary>
        /// Rewrites Setting.ini by reading it into per-section line lists, replacing or appending
        /// only the managed keys, and writing everything back. Keys and sections it does not manage
        /// survive a save.
        /// </summary>
        private void SaveConfig(bool showMessage)
        {
            try
            {
                var sections = new Dictionary<string, List<string>>();
                // Lines that appear before the first header are collected under "Default". Because
                // that list exists even for a new file, an empty file never produces a stray
                // header.
                string currentSec = "Default"; sections[currentSec] = new List<string>();
                if (File.Exists(iniPath))
                {
                    string[] lines = File.ReadAllLines(iniPath, System.Text.Encoding.UTF8);
                    foreach (string line in lines)
                    {
                        string l = line.Trim();
                        if (l.StartsWith("[") && l.EndsWith("]"))
                        {
                            // A repeated section header starts a new list under the same name, so
                            // only the lines after the last copy of that header are kept.
                            currentSec = l.Substring(1, l.Length - 2);
                            sections[currentSec] = new List<string>();
                        }
                        else sections[currentSec].Add(line);
                    }
                }

                // Replaces the first line in a section that starts with key + "=", or appends a
                // new one. A line written as "Key = value" does not match, so a second line is
                // appended, and LoadConfig then takes the later value.
                Action<string, string, string> UpdateKey = (sec, key, val) =>
                {
                    if (!sections.ContainsKey(sec)) sections[sec] = new List<string>();
                    int idx = sections[sec].FindIndex(l => l.Trim().StartsWith(key + "="));
                    if (idx >= 0) sections[sec][idx] = key + "=" + val;
                    else sections[sec].Add(key + "=" + val);
                };

                UpdateKey("Database", "Title", txtServerTitle.Text);
                UpdateKey("Database", "IP", txtIP.Text);
                UpdateKey("Database", "User", txtUser.Text);
                UpdateKey("Database", "Pass", txtPass.Text);
                UpdateKey("Database", "Port", txtPort.Text);

                // The account values are encrypted before being stored. The database password
                // above is written as typed.
                UpdateKey("Account", "Email", SecureConfig.Encrypt(txtAccountEmail.Text));
                UpdateKey("Account", "HWID", SecureConfig.Encrypt(txtHardwareCode.Text));
                UpdateKey("Account", "ToolToken", SecureConfig.Encrypt(ServerAuthState.ToolToken));

                UpdateKey("System", "StartupWithWindows", chkStartWithWindows.Checked ? "1" : "0");
                UpdateKey("System", "IsMaster", chkIsMaster.Checked ? "1" : "0");
                UpdateKey("System", "Maintenance", chkMaintenance.Checked ? "1" : "0");
                // The index is stored rather than the day name, so a stored day stays valid after
                // a language change. -1 is written when nothing is selected.
                UpdateKey("System", "MaintDay", cbMaintDay.SelectedIndex.ToString());
                UpdateKey("System", "RestartDay", cbRestartDay.SelectedIndex.ToString());
                UpdateKey("System", "AutoConnect", chkAutoConnect.Checked ? "1" : "0");
                UpdateKey("System", "StartGS", chkStartGS.Checked ? "1" : "0");
                UpdateKey("System", "FraudDetect", chkFraudDetect.Checked ? "1" : "0");
                UpdateKey("System", "IgnoreWindowsDpiConfiguration", chkIgnoreWindowsDpi.Checked ? "1" : "0");
                UpdateKey("System", "AutoRecordViolationVideo", chkAutoRecordViolationVideo.Checked ? "1" : "0");
                UpdateKey("System", "ViolationVideoPath", txtViolationVideoPath.Text);
                UpdateKey("System", "ViolationVideoSeconds", txtViolationVideoSeconds.Text);
                UpdateKey("System", "ViolationVideoCooldownMinutes", txtViolationVideoCooldownMinutes.Text);
                // The legacy keys mirror the video settings, so readers of either the old or new
                // key names see the same values.
                UpdateKey("System", "AutoSaveScreen", chkAutoRecordViolationVideo.Checked ? "1" : "0");
                UpdateKey("System", "ScreenSavePath", txtViolationVideoPath.Text);
                UpdateKey("System", "ViolationLogPath", txtViolationLogPath.Text);
                UpdateKey("System", "ViolationWarning", chkViolationWarning.Checked ? "1" : "0");
                UpdateKey("System", "ViolationWarningCount", txtViolationWarningCount.Text);
                UpdateKey("System", "ViolationWarningIntervalSeconds", txtViolationWarningIntervalSeconds.Text);
                // Anything other than the exact text "1" is normalised to "0".
                UpdateKey("System", "ViolationWarningBlockAccount", txtViolationWarningBlockAccount.Text == "1" ? "1" : "0");
                UpdateKey("System", "ViolationWarningMode", violationWarningMode);
                UpdateKey("System", "AntihackQuickScanSeconds", antihackQuickScanSeconds.ToString());
                UpdateKey("System", "AntihackDeepScanMinutes", antihackDeepScanMinutes.ToString());
                UpdateKey("System", "AntihackOpenAppRules", antihackOpenAppRules);
                UpdateKey("System", "AntihackCustomApps", antihackCustomApps);
                UpdateKey("System", "AntihackVirtualMachineScanRules", antihackVirtualMachineScanRules);
                UpdateKey("System", "AntihackVirtualMachineHardwareKeywords", antihackVirtualMachineHardwareKeywords);
                UpdateKey("System", "AntihackVirtualMachineSoftwareKeywords", antihackVirtualMachineSoftwareKeywords);
                UpdateKey("System", "AntihackDeepKeywords", antihackDeepKeywords);
                UpdateKey("System", "AntihackDeepScanRules", antihackDeepScanRules);
                UpdateKey("System", "Baotri", txtMaintTime.Text);
                UpdateKey("System", "Khoidong", txtRestartTime.Text);
                // The language passes through Lang.ToStoredCode, and LoadConfig maps the stored
                // form back to vi, en or zh.
                UpdateKey("System", "Language", Lang.ToStoredCode(selectedLanguage));

                UpdateKey("Backup", "Enabled", chkBackup.Checked ? "1" : "0");
                UpdateKey("Backup", "Mode", rbCycle.Checked ? "Cycle" : "Fixed");
                // Both the index and the display text are stored. For example, index 5 is saved
                // together with its "6 …" label.
                UpdateKey("Backup", "Cycle", cbCycle.SelectedIndex.ToString());
                UpdateKey("Backup", "CycleText", cbCycle.Text);
                UpdateKey("Backup", "FixedTime", txtBackupTime.Text);
                UpdateKey("Backup", "FixedDay", cbBackupDay.SelectedIndex.ToString());
                StringBuilder sb = new StringBuilder();
                foreach (var sec in sections)
                {
                    // The "Default" block gets a header only when it holds at least one line. A
                    // blank line alone is enough to produce an empty "[Default]" section.
                    if (sec.Key == "Default" && sec.Value.Count == 0) continue;
                    sb.AppendLine("[" + sec.Key + "]");
                    // Blank lines inside sections are not written, and a single empty line
                    // separates sections.
                    foreach (var l in sec.Value) if (!string.IsNullOrWhiteSpace(l)) sb.AppendLine(l);
                    sb.AppendLine();
                }
                // The whole file is written in one call using UTF-8, the encoding LoadConfig reads
                // it with.
                File.WriteAllText(iniPath, sb.ToString(), System.Text.Encoding.UTF8);
                // After a save the parent form updates the Windows startup entry, its title and
                // its language, so every caller of SaveConfig triggers these refreshes.
                if (this.ParentForm is Form1 f)
                {
                    f.HandleRegistryStartup(chkStartWithWindows.Checked);
                    f.UpdateTitle();
                    f.ApplyLanguage();
                }
                if (showMessage)
                    MessageBox.Show(chkStartWithWindows.Checked ? Lang.T("UpdateMasterOk") : Lang.T("UpdateOk"), Lang.T("Success"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex) { MessageBox.Show(Lang.T("Error") + ": " + ex.Message, Lang.T("ErrorNotice")); }
        }

        /// <summary>
        /// Reads the ini into a flat dictionary keyed "Section_Key" and pushes each value into
        /// controls and fields. Each value falls back to a default when its key is missing.
        /// </summary>
        private void LoadConfig()
        {
            // Nothing changes when the file is missing. The check sits outside the try block, so
            // suppressSettingDialog is never touched in that case.
            if (!File.Exists(iniPath)) return;
            try
            {
                // Without this flag, every checkbox assignment below would call SaveConfig and
                // rewrite the file from half-loaded values.
                suppressSettingDialog = true;
                string[] lines = File.ReadAllLines(iniPath, System.Text.Encoding.UTF8);
                string curr = ""; Dictionary<string, string> d = new Dictionary<string, string>();
                foreach (string line in lines)
                {
                    // Only the first "=" splits a line, so values may contain "=". Keys before any
                    // header get a leading "_", and a duplicated key keeps its last value.
                    string l = line.Trim(); if (l.StartsWith("[") && l.EndsWith("]")) curr = l.Substring(1, l.Length - 2);
                    else if (l.Contains("=")) { var kv = l.Split(new[] { '=' }, 2); d[curr + "_" + kv[0].Trim()] = kv[1].Trim(); }
                }
                txtServerTitle.Text = d.ContainsKey("Database_Title") ? d["Database_Title"] : "HỦY DIỆT";
                // The stored code is lower-cased first. For example, "ZH-CN" becomes "zh-cn" and
                // then maps to "zh", while "fr" falls through to "vi".
                selectedLanguage = d.ContainsKey("System_Language") ? d["System_Language"].ToLowerInvariant() : Lang.Current;
                if (selectedLanguage == "cn" || selectedLanguage == "zh-cn" || selectedLanguage == "chinese") selectedLanguage = "zh";
                if (selectedLanguage != "en" && selectedLanguage != "zh") selectedLanguage = "vi";
                txtIP.Text = d.ContainsKey("Database_IP") ? d["Database_IP"] : "127.0.0.1";
                txtUser.Text = d.ContainsKey("Database_User") ? d["Database_User"] : "root";
                txtPass.Text = d.ContainsKey("Database_Pass") ? d["Database_Pass"] : "";
                txtPort.Text = d.ContainsKey("Database_Port") ? d["Database_Port"] : "3306";

                bool master = d.ContainsKey("System_IsMaster") && d["System_IsMaster"] == "1";
                // When StartupWithWindows is absent it follows IsMaster, so a master tool starts
                // with Windows by default.
                bool masterWin = d.ContainsKey("System_StartupWithWindows") ? d["System_StartupWithWindows"] == "1" : master;
                chkStartWithWindows.Checked = masterWin;
                // Both boxes are set directly because their exclusivity handlers are suppressed
                // during the load.
                chkIsMaster.Checked = master; chkSubTool.Checked = !master;

                chkMaintenance.Checked = d.ContainsKey("System_Maintenance") && d["System_Maintenance"] == "1";
                txtMaintTime.Text = d.ContainsKey("System_Baotri") ? d["System_Baotri"] : "10:00";
                // A stored "-1" or an out-of-range index is ignored and keeps the current
                // selection.
                if (d.ContainsKey("System_MaintDay")) SetComboIndex(cbMaintDay, d["System_MaintDay"]);
                txtRestartTime.Text = d.ContainsKey("System_Khoidong") ? d["System_Khoidong"] : "10:05";
                if (d.ContainsKey("System_RestartDay")) SetComboIndex(cbRestartDay, d["System_RestartDay"]);
                chkAutoConnect.Checked = d.ContainsKey("System_AutoConnect") && d["System_AutoConnect"] == "1";
                chkStartGS.Checked = d.ContainsKey("System_StartGS") && d["System_StartGS"] == "1";
                chkFraudDetect.Checked = d.ContainsKey("System_FraudDetect") && d["System_FraudDetect"] == "1";
                chkIgnoreWindowsDpi.Checked = d.ContainsKey("System_IgnoreWindowsDpiConfiguration") && d["System_IgnoreWindowsDpiConfiguration"] == "1";
                // The new ViolationVideoPath key wins. The older ScreenSavePath is used only when
                // the new key is missing, then the default folder under the base directory.
                txtViolationVideoPath.Text = d.ContainsKey("System_ViolationVideoPath") ? d["System_ViolationVideoPath"]
                    : d.ContainsKey("System_ScreenSavePath") ? d["System_ScreenSavePath"]
                    : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ViolationVideo");
                txtViolationVideoSeconds.Text = d.ContainsKey("System_ViolationVideoSeconds") ? d["System_ViolationVideoSeconds"] : "30";
                txtViolationVideoCooldownMinutes.Text = d.ContainsKey("System_ViolationVideoCooldownMinutes") ? d["System_ViolationVideoCooldownMinutes"] : "5";
                txtViolationLogPath.Text = d.ContainsKey("System_ViolationLogPath") ? d["System_ViolationLogPath"]
                    : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ViolationLog");
                txtViolationWarningCount.Text = d.ContainsKey("System_ViolationWarningCount") ? d["System_ViolationWarningCount"] : "5";
                txtViolationWarningIntervalSeconds.Text = d.ContainsKey("System_ViolationWarningIntervalSeconds") ? d["System_ViolationWarningIntervalSeconds"] : "60";
                txtViolationWarningBlockAccount.Text = d.ContainsKey("System_ViolationWarningBlockAccount") ? d["System_ViolationWarningBlockAccount"] : "0";
                violationWarningMode = d.ContainsKey("System_ViolationWarningMode") ? d["System_ViolationWarningMode"] : "All";
                // Stored values are clamped to 3–300. For example, "1" becomes 3, "500" becomes
                // 300, and "abc" becomes the default of 10.
                antihackQuickScanSeconds = d.ContainsKey("System_AntihackQuickScanSeconds")
                    ? Math.Max(3, Math.Min(300, ParseInt(d["System_AntihackQuickScanSeconds"], DefaultAntihackQuickScanSeconds)))
                    : DefaultAntihackQuickScanSeconds;
                antihackDeepScanMinutes = d.ContainsKey("System_AntihackDeepScanMinutes")
                    ? Math.Max(1, Math.Min(60, ParseInt(d["System_AntihackDeepScanMinutes"], DefaultAntihackDeepScanMinutes)))
                    : DefaultAntihackDeepScanMinutes;
                antihackOpenAppRules = d.ContainsKey("System_AntihackOpenAppRules") ? d["System_AntihackOpenAppRules"] : DefaultAntihackOpenAppRules;
                antihackCustomApps = d.ContainsKey("System_AntihackCustomApps") ? d["System_AntihackCustomApps"] : "";
                antihackVirtualMachineScanRules = d.ContainsKey("System_AntihackVirtualMachineScanRules") ? d["System_AntihackVirtualMachineScanRules"] : DefaultAntihackVirtualMachineScanRules;
                // The hardware keywords fall back to the older single
                // AntihackVirtualMachineKeywords key before the built-in list.
                antihackVirtualMachineHardwareKeywords = d.ContainsKey("System_AntihackVirtualMachineHardwareKeywords") ? d["System_AntihackVirtualMachineHardwareKeywords"] : (d.ContainsKey("System_AntihackVirtualMachineKeywords") ? d["System_AntihackVirtualMachineKeywords"] : DefaultAntihackVirtualMachineHardwareKeywords);
                antihackVirtualMachineSoftwareKeywords = d.ContainsKey("System_AntihackVirtualMachineSoftwareKeywords") ? d["System_AntihackVirtualMachineSoftwareKeywords"] : DefaultAntihackVirtualMachineSoftwareKeywords;
                antihackDeepKeywords = d.ContainsKey("System_AntihackDeepKeywords") ? d["System_AntihackDeepKeywords"] : "";
                antihackDeepScanRules = d.ContainsKey("System_AntihackDeepScanRules") ? d["System_AntihackDeepScanRules"] : DefaultAntihackDeepScanRules;
                // Recording is on if either the new key or the legacy AutoSaveScreen key is "1".
                chkAutoRecordViolationVideo.Checked = d.ContainsKey("System_AutoRecordViolationVideo") && d["System_AutoRecordViolationVideo"] == "1"
                    || d.ContainsKey("System_AutoSaveScreen") && d["System_AutoSaveScreen"] == "1";
                chkViolationWarning.Checked = d.ContainsKey("System_ViolationWarning") && d["System_ViolationWarning"] == "1";
                pnlScreenSaveSub.Visible = false;

                chkBackup.Checked = d.ContainsKey("Backup_Enabled") && d["Backup_Enabled"] == "1";
                // Any stored mode other than the exact text "Cycle" selects Fixed. A missing key
                // leaves the default Cycle selection.
                if (d.ContainsKey("Backup_Mode")) { rbCycle.Checked = d["Backup_Mode"] == "Cycle"; rbFixed.Checked = !rbCycle.Checked; }
                if (d.ContainsKey("Backup_Cycle")) SetComboIndex(cbCycle, d["Backup_Cycle"]);
                txtBackupTime.Text = d.ContainsKey("Backup_FixedTime") ? d["Backup_FixedTime"] : "";
                if (d.ContainsKey("Backup_FixedDay")) SetComboIndex(cbBackupDay, d["Backup_FixedDay"]);
                RefreshLayout();
            }
            catch { } // Bắt lỗi nghẽn ngầm
            finally
            {
                // Reset in finally, so an exception swallowed by the empty catch cannot leave
                // every handler suppressed.
                suppressSettingDialog = false;
            }
        }

        /// <summary>
        /// The standard disposal pattern: the container is disposed only on explicit disposal, then
        /// the base class is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the base size and wires the Load event. SetupUI builds all the actual controls
        /// afterwards in code.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.None;
            this.Name = "UC_Setting";
            this.Size = new Size(690, 439);
            this.Load += new EventHandler(this.UC_Setting_Load_1);
            this.ResumeLayout(false);
        }
    }
}
