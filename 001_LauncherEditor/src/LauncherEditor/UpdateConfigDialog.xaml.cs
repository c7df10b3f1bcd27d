/*
 * Backs a WPF window that edits a cloned UpdateConfigData: launcher upload and local paths, the
 * hosting FTP profile choice, launch behaviour flags, instance limits, shortcut prompt texts, the
 * update-flow mode and the update server list. The constructor sizes the window, copies the
 * version lists from the clone, applies translated texts, builds profile and server rows, and only
 * then pushes Config values into the controls. After that, checkbox handlers keep paired or
 * mutually exclusive boxes consistent as the user edits. The isSyncing flag is the shared state
 * that stops the two run-mode handlers from re-triggering each other.
 */
using LauncherSupport;
using Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LauncherEditor
{
    public partial class UpdateConfigDialog : Window
    {
        private readonly EditorLanguage language;
        /// <summary>
        /// Row field holders for the update servers, rebuilt together with serverElements by
        /// RebuildUpdateServers so that list positions stay aligned with the server index.
        /// </summary>
        private readonly List<ServerRowFields> serverItems = new List<ServerRowFields>();
        private readonly List<ProfileRowFields> profileRows = new List<ProfileRowFields>();
        private readonly HashSet<int> collapsedServers = new HashSet<int>();
        /// <summary>
        /// The visual row for each server, in the same order as the server list, so element i
        /// belongs to server i.
        /// </summary>
        private readonly List<FrameworkElement> serverElements = new List<FrameworkElement>();
        /// <summary>
        /// Working copies of the version names and version infos taken from Config at construction,
        /// so version edits start from the loaded state.
        /// </summary>
        private List<string> updateVersionNames = new List<string>();
        private List<UpdateVersionConfig> updateVersionConfigs = new List<UpdateVersionConfig>();
        /// <summary>
        /// Set while one run-mode checkbox handler writes the other box, so the second box's change
        /// event does not write back into the first.
        /// </summary>
        private bool isSyncing;
        private UpdateConfigData config;

        public UpdateConfigDialog(UpdateConfigData data, EditorLanguage language)
        {
            InitializeComponent();
            // The dialog opens at 80% of the work area height but never below MinHeight, and is
            // capped at 92%; for a 1000-pixel work area that gives Height 800 and MaxHeight 920.
            Height = Math.Max(MinHeight, SystemParameters.WorkArea.Height * 0.8);
            MaxHeight = SystemParameters.WorkArea.Height * 0.92;
            this.language = language;
            // Config is assigned before anything reads it; every rebuild and load method below
            // works from this clone, not from the data argument.
            Config = data.Clone();
            updateVersionNames = Config.UpdateVersions.ToList();
            updateVersionConfigs = Config.UpdateVersionInfos.Select(item => item.Clone()).ToList();
            // Texts are applied before LoadConfigValues because that method fills some boxes with
            // translations and relies on labels and placeholders already set.
            ApplyLocalizedTexts();
            RebuildProfiles();
            RebuildUpdateServers();
            LoadConfigValues();
            // The logger is initialized in the application base directory before the first log
            // line, which records the loaded MuExePath between two fixed strings.
            FileLogger.Initialize(AppContext.BaseDirectory);
            FileLogger.LogInfo(string.Concat(StringTable.aKo(), Config.MuExePath, StringTable.ac()));
        }

        /// <summary>
        /// Exposed for reading after the dialog closes; only this class can replace the instance.
        /// </summary>
        public UpdateConfigData Config
        {
            get { return config; }
            private set { config = value; }
        }

        private void ApplyLocalizedTexts()
        {
            var t = Translator.Shared();
            Title = t.Translate("textWindowA", language);
            titleText.Text = t.Translate("textWindowA", language);
            versionHelpButton.Content = t.Translate("titleUpdateVersionManagement", language);
            // The English, fallback and Chinese variants come from StringTable and go through
            // PickByLanguage, which also runs encoding repair on the chosen text.
            versionedUpdateCheck.Content = PickByLanguage(StringTable.aKP(), StringTable.aKp(), StringTable.aKQ());
            browseButton.Content = StringTable.aKq() + t.Translate("AddProject", language);
            descriptionText.Text = t.Translate("AddExe", language);
            helpButton.ToolTip = t.Translate("AddProjectTooltip", language);
            exportHintText.Text = t.Translate("textOnlineuploadset", language);
            uploadLabel.Text = t.Translate("textftpweblauncherpck", language);
            exeLabel.Text = t.Translate("textWebLauncherPatchExe", language);
            statusLabel.Text = t.Translate("uptexturelauncher", language);
            behaviorLabel.Text = t.Translate("uptextlauncher", language);
            limitInstancesLabel.Text = t.Translate("Uptextlauncher1", language);
            ftpProfileLabel.Text = t.Translate("Uptextpath", language);
            uploadPathLabel.Text = t.Translate("textWeblauncherPCK", language);
            muExePathLabel.Text = t.Translate("textWeblauncherMuEXE", language);
            launcherLocalLabel.Text = t.Translate("textexpath", language);
            launcherLocalPathHint.Text = t.Translate("textexpath2", language);
            muLocalLabel.Text = t.Translate("textexpath3", language);
            autoUploadCheck.Content = t.Translate("textontoggle", language);
            cleanHostingCheck.Content = t.Translate("textontoggle2", language);
            connectButton.Content = t.Translate("testconnection", language);
            // The style is applied again whenever the enabled state is refreshed, so the connect
            // button keeps its colours whatever its state.
            ApplyPrimaryButtonStyle(connectButton);
            localPathLabel.Text = t.Translate("textexpath4", language);
            showOnlineServersCheck.Content = t.Translate("chkShowOnlineServers", language);
            runOnceCheck.Content = t.Translate("chkRunGameOnlyOnce", language);
            hideToTaskbarCheck.Content = t.Translate("chkHideToTaskbarWithF12", language);
            batLogCheck.Content = t.Translate("chkBATLOG", language);
            runMultipleCheckBox.Content = t.Translate("RunGameAllowOtherCheckBox", language);
            desktopShortcutCheck.Content = t.Translate("CreateDesktopShortcutCheckBox", language);
            ignoreDpiCheck.Content = t.Translate("IgnoreWindowsDpiConfigurationCheckBox", language);
            limitInstancesCheck.Content = t.Translate("LimitMainExeInstancesCheckBox", language);
            maxInstancesLabel.Text = t.Translate("MaxOpenLimitInstances", language);
            limitMessageLabel.Text = t.Translate("MaxOpenLimitMessage", language);
            selectServerLabel.Text = t.Translate("SelectServerRequiredMessage", language);
            shortcutNameLabel.Text = t.Translate("DesktopShortcutPromptMessage", language);
            dontAskLabel.Text = t.Translate("DesktopShortcutDontAskAgainText", language);
            yesButtonLabel.Text = t.Translate("DesktopShortcutRunName", language);
            noButtonLabel.Text = t.Translate("DesktopShortcutYesButtonText", language);
            noButtonTextLabel.Text = t.Translate("DesktopShortcutNoButtonText", language);
            // Placeholder strings go into Tag rather than Text, which leaves the box content for
            // LoadConfigValues to fill from Config.
            maxInstancesBox.Tag = t.Translate("MaxLauncherInstancesPlaceholder", language);
            limitMessageBox.Tag = t.Translate("MaxOpenLimitMessagePlaceholder", language);
            selectServerMessageBox.Tag = t.Translate("SelectServerRequiredMessagePlaceholder", language);
            shortcutNameBox.Tag = t.Translate("DesktopShortcutNamePlaceholder", language);
            shortcutPromptBox.Tag = t.Translate("DesktopShortcutPromptMessagePlaceholder", language);
            dontAskAgainBox.Tag = t.Translate("DesktopShortcutDontAskAgainTextPlaceholder", language);
            yesButtonTextBox.Tag = t.Translate("DesktopShortcutYesButtonTextPlaceholder", language);
            noButtonTextBox.Tag = t.Translate("DesktopShortcutNoButtonTextPlaceholder", language);
            updateFlowLabel.Text = t.Translate("IgnoreWindowsDpiConfigurationDescription", language);
            flowNoteLabel.Text = t.Translate("UpdateFlowModeDescription", language);
            // These four options get a wrapping TextBlock as content, so their long descriptions
            // wrap instead of being cut off on a single line.
            SetCheckBoxLabel(AutoUpdateCheck, t.Translate("UpdateFlowModeDirectLauncher", language));
            SetCheckBoxLabel(SilentInstallCheck, t.Translate("UpdateFlowModeDownloadFromServer", language));
            SetCheckBoxLabel(RollbackCheck, t.Translate("UpdateFlowModeRunExternalProgram", language));
            SetCheckBoxLabel(NotifyCheck, t.Translate("UpdateFlowModeClientlog", language));
            skipDesktopPromptCheckBox.Content = t.Translate("ProxyUpdateItem", language);
            saveButton.Content = t.Translate("save", language);
            cancelButton.Content = t.Translate("close", language);
            
            browseLauncherButton.Content = t.Translate("buttonb", language);
            browseMuButton.Content = t.Translate("buttonb", language);
            
            browseIconButton.Content = t.Translate("export_client_button", language);
            
            // Each section panel shows only the first sentence or a shortened form of its
            // description, with the full text kept in the tooltip.
            ShowTruncatedHint(primarySection, t.Translate("textonlinelauncher", language));
            ShowTruncatedHint(mirrorSection, t.Translate("textftpmulaucherpck", language));
            ShowTruncatedHint(uploadTargetSection, t.Translate("textFtumulauncherPatchExe", language));
            ShowTruncatedHint(versionListSection, t.Translate("textweblanuchereditexe", language));
            ShowTruncatedHint(localPathSection, t.Translate("textchossetoavater", language));
            ShowTruncatedHint(behaviorSection, t.Translate("uptextlauncher2", language));
        }

        /// <summary>
        /// Plain string content would stay on a single line; the TextBlock turns on wrapping and
        /// turns off trimming.
        /// </summary>
        private static void SetCheckBoxLabel(CheckBox checkBox, string text)
        {
            checkBox.Content = new TextBlock
            {
                Text = text,
                TextWrapping = TextWrapping.Wrap,
                TextTrimming = TextTrimming.None
            };
        }

        /// <summary>
        /// Any earlier children are cleared first, so calling this again replaces the hint instead
        /// of stacking a second one.
        /// </summary>
        private void ShowTruncatedHint(StackPanel panel, string text)
        {
            panel.Children.Clear();
            string summary = TruncateSummary(text);
            var summaryBlock = new TextBlock
            {
                Text = summary,
                ToolTip = text,
                Foreground = new SolidColorBrush(Color.FromRgb(170, 179, 194)),
                FontSize = 11,
                TextWrapping = TextWrapping.Wrap,
                MaxHeight = 28
            };
            panel.Children.Add(summaryBlock);
        }

        /// <summary>
        /// Returns the text up to its earliest sentence marker, or a 147-character cut with a
        /// suffix for long texts, or the trimmed text unchanged.
        /// </summary>
        private static string TruncateSummary(string text)
        {
            // Null, empty or whitespace-only input gives an empty string, so the hint panel shows
            // a blank block.
            if (string.IsNullOrWhiteSpace(text))
                return string.Empty;

            var trimmedInput = text.Trim();

            // Each marker is searched separately and the smallest non-negative index wins; when no
            // marker occurs, DefaultIfEmpty supplies -1 so Min does not throw on an empty
            // sequence.
            int sentenceEndIndex = new[]
            {
                StringTable.ahI(),
                StringTable.aKR(),
                StringTable.aKr(),
                StringTable.aKS(),
                StringTable.aKs(),
                StringTable.aKT()
            }.Select(marker => trimmedInput.IndexOf(marker)).Where(index => index >= 0).DefaultIfEmpty(-1).Min();

            // A marker at index 0 is not used as a sentence end, because cutting there would leave
            // nothing; such text falls through to the length check.
            if (sentenceEndIndex > 0)
            {
                bool includeEndMark = trimmedInput[sentenceEndIndex] == '。' || trimmedInput[sentenceEndIndex] == '！' || trimmedInput[sentenceEndIndex] == '？' ? true : true;
                return trimmedInput.Substring(0, sentenceEndIndex + (includeEndMark ? 1 : 0)).Trim();
            }

            // With no usable marker, a 200-character text becomes its first 147 characters,
            // trailing spaces trimmed, followed by the StringTable suffix; a text of 150
            // characters or fewer is returned whole.
            if (trimmedInput.Length > 150)
                return trimmedInput.Substring(0, 147).TrimEnd() + StringTable.aIt();

            return trimmedInput;
        }

        /// <summary>
        /// Copies each Config value into its control; the refresh calls between assignments
        /// recompute enabled states as soon as the boxes they depend on are set.
        /// </summary>
        private void LoadConfigValues()
        {
            launcherExeUploadPathBox.Text = Config.LauncherExeUploadPath;
            muExePathBox.Text = Config.MuExePath;
            launcherExeLocalPathBox.Text = Config.LauncherExeLocalPath;
            muExeLocalPathBox.Text = Config.MuExeLocalPath;
            // The FTP combo is filled before the auto-upload and clean boxes are set; the call
            // after them then clears both boxes again if no hosting profile is selected.
            LoadHostingFtpProfiles();
            autoUploadCheck.IsChecked = Config.AutoUploadLauncherAfterExport;
            cleanHostingCheck.IsChecked = Config.CleanLauncherHostingBeforeUpload;
            UpdateHostingFtpProfileSaveState();
            launcherIconPathBox.Text = Config.LauncherExeIconPath;
            showOnlineServersCheck.IsChecked = Config.ShowOnlineServers;
            bool runGameOnlyOnce = Config.RunGameOnlyOnce;
            // The two run-mode boxes always load as opposites, derived from the single
            // RunGameOnlyOnce flag.
            bool runGameAllowOtherMu = !runGameOnlyOnce;
            runOnceCheck.IsChecked = runGameOnlyOnce;
            hideToTaskbarCheck.IsChecked = Config.HideToTaskbarWithF12;
            // BATLOG is stored as a number and only the value 1 counts as checked.
            batLogCheck.IsChecked = Config.BATLOG == 1;
            desktopShortcutCheck.IsChecked = Config.CreateDesktopShortcut;
            ignoreDpiCheck.IsChecked = Config.IgnoreWindowsDpiConfiguration;
            RefreshHideToTaskbarState();
            runMultipleCheckBox.IsChecked = runGameAllowOtherMu;
            limitInstancesCheck.IsChecked = Config.LimitMainExeInstances;
            RefreshInstanceLimitInput();
            versionedUpdateCheck.IsChecked = Config.EnableVersionedUpdate;
            SyncUpdateFlowChecks(Config.UpdateFlowMode);
            // The skip-prompt box always starts unchecked, whatever the stored configuration
            // holds.
            skipDesktopPromptCheckBox.IsChecked = false;
            RefreshUploadHelpVisibility();
            EnableOptionCheckBoxes();
            // A stored limit of 0 or less shows as 1, matching the minimum that
            // RefreshInstanceLimitInput enforces.
            maxInstancesBox.Text = Math.Max(1, Config.MaxLauncherInstances).ToString();
            shortcutNameBox.Text = Config.DesktopShortcutName;
            // Blank stored messages are replaced with the translated default in the current editor
            // language.
            limitMessageBox.Text = string.IsNullOrWhiteSpace(Config.MainExeLimitMessage) ? Translator.Shared().Translate("MainExeLimitMessage", language) : Config.MainExeLimitMessage;
            // A blank value, or one of several known default texts, is swapped for the current
            // language's placeholder, so a default saved under another language is shown in this
            // one.
            selectServerMessageBox.Text = IsDefaultSelectServerText(Config.SelectServerRequiredMessage)
                ? GetDefaultSelectServerMessage()
                : Config.SelectServerRequiredMessage;
            shortcutPromptBox.Text = string.IsNullOrWhiteSpace(Config.DesktopShortcutPromptMessage) ? Translator.Shared().Translate("DesktopShortcutPromptMessage", language) : Config.DesktopShortcutPromptMessage;
            dontAskAgainBox.Text = string.IsNullOrWhiteSpace(Config.DesktopShortcutDontAskAgainText) ? Translator.Shared().Translate("DesktopShortcutDontAskAgainText", language) : Config.DesktopShortcutDontAskAgainText;
            yesButtonTextBox.Text = Config.DesktopShortcutYesButtonText;
            noButtonTextBox.Text = Config.DesktopShortcutNoButtonText;
        }

        /// <summary>
        /// The combo lists the default label first, then each visible profile name once, with
        /// duplicates dropped case-insensitively.
        /// </summary>
        private void LoadHostingFtpProfiles()
        {
            // Runs before the profile names are read, so the list is built from the state this
            // call leaves in Config.
            ApplyLoadedHostingFtpProfile();
            string defaultLabel = GetDefaultHostingFtpProfileName();
            List<string> profileNames = Config.HostingFtpProfiles
                .Where(profile => IsVisibleHostingFtpProfile(profile))
                .Select(profile => GetHostingFtpDisplayName(profile))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
            var comboItems = new List<string> { defaultLabel };
            comboItems.AddRange(profileNames);

            ftpProfileCombo.ItemsSource = comboItems;
            // The first configured profile is preselected only when hosting FTP is in use;
            // otherwise, or when none matches, the default label is chosen.
            ftpProfileCombo.SelectedItem = Config.UseLauncherHostingFtp
                ? profileNames.FirstOrDefault(IsConfiguredHostingProfile) ?? defaultLabel
                : defaultLabel;

            // If nothing ended up selected, the first item (the default label) is chosen.
            if (ftpProfileCombo.SelectedItem == null)
                ftpProfileCombo.SelectedIndex = 0;

            UpdateHostingFtpProfileSaveState();
        }

        /// <summary>
        /// The upload options depend on a hosting profile being selected, and the tooltips depend
        /// on whether any real profile exists beyond the default entry.
        /// </summary>
        private void UpdateHostingFtpProfileSaveState()
        {
            bool hasProfiles = ftpProfileCombo.Items.Count > 1;
            bool useHostingUpload = HasHostingFtpSelected();

            // Without a hosting selection both upload options are cleared as well as disabled, so
            // a stale checked state cannot remain.
            if (!useHostingUpload)
            {
                autoUploadCheck.IsChecked = false;
                cleanHostingCheck.IsChecked = false;
            }

            ftpProfileCombo.IsEnabled = true;
            connectButton.IsEnabled = true;
            // The connect button stays enabled and is only dimmed to 65% opacity when no hosting
            // profile is selected.
            connectButton.Opacity = useHostingUpload ? 1.0 : 0.65;
            autoUploadCheck.IsEnabled = useHostingUpload;
            cleanHostingCheck.IsEnabled = useHostingUpload;
            ApplyPrimaryButtonStyle(connectButton);

            // A count of 1 means the combo holds only the default label, so both controls show the
            // message for an empty profile list.
            if (!hasProfiles)
            {
                ftpProfileCombo.ToolTip = Translator.Shared().Translate("DefaultHostingFtpProfileEmptyMessage", language);
                connectButton.ToolTip = Translator.Shared().Translate("DefaultHostingFtpProfileEmptyMessage", language);
                return;
            }

            ftpProfileCombo.ToolTip = Translator.Shared().Translate("CalleLinServerFtpSelectedMessage", language);
            connectButton.ClearValue(ToolTipProperty);
        }

        private static void ApplyPrimaryButtonStyle(Button button)
        {
            button.Foreground = Brushes.White;
            button.Background = new SolidColorBrush(Color.FromRgb(22, 136, 217));
            button.BorderBrush = new SolidColorBrush(Color.FromRgb(22, 136, 217));
            button.FontWeight = FontWeights.SemiBold;
        }

        /// <summary>
        /// English and Chinese get their own variants; every other language gets the fallback text.
        /// </summary>
        private string PickByLanguage(string english, string fallback, string chinese)
        {
            string text;
            switch (language)
            {
                case EditorLanguage.English:
                    text = english;
                    break;
                case EditorLanguage.Chinese:
                    text = chinese;
                    break;
                default:
                    text = fallback;
                    break;
            }
            return RepairEncoding(text);
        }

        /// <summary>
        /// Reinterprets each character as a single byte and decodes the bytes as UTF-8, repeating
        /// while the text still looks misdecoded. For example, "Ã©" becomes the bytes C3 A9, which
        /// decode to "é". It stops after four passes, when a pass changes nothing, or when decoding
        /// throws.
        /// </summary>
        private static string RepairEncoding(string text)
        {
            // Null and empty strings are returned as they are, without any decoding pass.
            if (string.IsNullOrEmpty(text))
                return text;

            string current = text;
            for (int attempt = 0; attempt < 4 && LooksLikeMojibake(current); attempt++)
            {
                try
                {
                    string candidate = Encoding.UTF8.GetString(ToLatin1Bytes(current));
                    if (string.Equals(candidate, current, StringComparison.Ordinal))
                        break;

                    current = candidate;
                }
                catch
                {
                    break;
                }
            }

            return current;
        }

        /// <summary>
        /// Returns true when the text contains any of a fixed set of Latin-1 letters, which is the
        /// only test that decides whether another repair pass runs.
        /// </summary>
        private static bool LooksLikeMojibake(string text)
        {
            for (int i = 0; i < text.Length; i++)
            {
                int c = text[i];
                if (c == 'Â' || c == 'Ã' || c == 'Ä' || c == 'Æ' || c == 'Å' || c == 'å' || c == 'æ' || c == 'ç' || c == 'è')
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Produces exactly one byte per UTF-16 character, so the byte array has the same length as
        /// the input text.
        /// </summary>
        private static byte[] ToLatin1Bytes(string text)
        {
            var bytes = new byte[text.Length];
            for (int i = 0; i < text.Length; i++)
                bytes[i] = ToCp1252Byte(text[i]);

            return bytes;
        }

        /// <summary>
        /// Characters up to 0xFF become their own byte value; the switch maps a fixed set of higher
        /// code points to single bytes, and every other character becomes '?'.
        /// </summary>
        private static byte ToCp1252Byte(char input)
        {
            if (input <= 0xFF)
                return (byte)input;

            switch ((int)input)
            {
                case 0x20AC: return 0x80;
                case 0x201A: return 0x82;
                case 0x0192: return 0x83;
                case 0x201E: return 0x84;
                case 0x2026: return 0x85;
                case 0x2020: return 0x86;
                case 0x2021: return 0x87;
                case 0x02C6: return 0x88;
                case 0x2030: return 0x89;
                case 0x0160: return 0x8A;
                case 0x2039: return 0x8B;
                case 0x0152: return 0x8C;
                case 0x017D: return 0x8E;
                case 0x2018: return 0x91;
                case 0x2019: return 0x92;
                case 0x201C: return 0x93;
                case 0x201D: return 0x94;
                case 0x2022: return 0x95;
                case 0x2013: return 0x96;
                case 0x2014: return 0x97;
                case 0x02DC: return 0x98;
                case 0x2122: return 0x99;
                case 0x0161: return 0x9A;
                case 0x203A: return 0x9B;
                case 0x0153: return 0x9C;
                case 0x017E: return 0x9E;
                case 0x0178: return 0x9F;
                default: return (byte)'?';
            }
        }

        private string GetDefaultSelectServerMessage()
        {
            return Translator.Shared().Translate("SelectServerRequiredMessagePlaceholder", language);
        }

        /// <summary>
        /// Each of the three named modes is matched case-insensitively; any other value, including
        /// null, leaves all three unchecked, and RollbackCheck is then checked as the catch-all.
        /// </summary>
        private void SyncUpdateFlowChecks(string mode)
        {
            AutoUpdateCheck.IsChecked = string.Equals(mode, StringTable.aHo(), StringComparison.OrdinalIgnoreCase);
            SilentInstallCheck.IsChecked = string.Equals(mode, StringTable.aHP(), StringComparison.OrdinalIgnoreCase);
            NotifyCheck.IsChecked = string.Equals(mode, StringTable.aHp(), StringComparison.OrdinalIgnoreCase);
            RollbackCheck.IsChecked = AutoUpdateCheck.IsChecked != true &&
                SilentInstallCheck.IsChecked != true &&
                NotifyCheck.IsChecked != true;
        }

        /// <summary>
        /// Reads the boxes in priority order and returns the first checked mode. When none of the
        /// three is checked the fourth value is returned, so an unknown stored mode loads as
        /// Rollback and is read back as StringTable.aHQ().
        /// </summary>
        private string GetUpdateFlowMode()
        {
            if (AutoUpdateCheck.IsChecked == true)
                return StringTable.aHo();
            if (SilentInstallCheck.IsChecked == true)
                return StringTable.aHP();
            if (NotifyCheck.IsChecked == true)
                return StringTable.aHp();
            return StringTable.aHQ();
        }

        /// <summary>
        /// True only for the two modes behind SilentInstallCheck and NotifyCheck; the direct and
        /// catch-all modes count as default.
        /// </summary>
        private bool IsNonDefaultFlow()
        {
            string mode = GetUpdateFlowMode();
            return mode == StringTable.aHP() || mode == StringTable.aHp();
        }

        /// <summary>
        /// Makes the four flow boxes behave like radio buttons by unchecking every box other than
        /// the sender; any flow change also clears and disables the skip-prompt box.
        /// </summary>
        private void OnUpdateFlowChecked(object sender, RoutedEventArgs e)
        {
            if (sender is not CheckBox changedCheckBox)
                return;

            foreach (CheckBox checkBox in new[] { AutoUpdateCheck, SilentInstallCheck, RollbackCheck, NotifyCheck })
                if (!ReferenceEquals(checkBox, changedCheckBox))
                    checkBox.IsChecked = false;

            ResetDesktopShortcutCheck();
        }

        /// <summary>
        /// Keeps runMultipleCheckBox the opposite of runOnceCheck; the isSyncing guard stops
        /// OnMuExeCheckedChanged, which fires on that write, from writing back.
        /// </summary>
        private void OnLauncherCheckedChanged(object sender, RoutedEventArgs e)
        {
            if (!isSyncing)
            {
                isSyncing = true;
                runMultipleCheckBox.IsChecked = runOnceCheck.IsChecked != true;
                isSyncing = false;
            }

            RefreshHideToTaskbarState();
            RefreshInstanceLimitInput();
        }

        /// <summary>
        /// Mirror of OnLauncherCheckedChanged, keeping runOnceCheck the opposite of
        /// runMultipleCheckBox under the same guard.
        /// </summary>
        private void OnMuExeCheckedChanged(object sender, RoutedEventArgs e)
        {
            if (!isSyncing)
            {
                isSyncing = true;
                runOnceCheck.IsChecked = runMultipleCheckBox.IsChecked != true;
                isSyncing = false;
            }

            RefreshInstanceLimitInput();
        }

        private void OnInstancesChanged(object sender, RoutedEventArgs e)
        {
            RefreshInstanceLimitInput();
        }

        private void RefreshInstanceLimitInput()
        {
            // Checked events can fire while InitializeComponent is still creating controls, so
            // fields that are not yet assigned end the call early.
            if (runMultipleCheckBox == null ||
                limitInstancesCheck == null ||
                maxInstancesBox == null)
            {
                return;
            }

            limitInstancesCheck.IsEnabled = true;
            maxInstancesLabel.IsEnabled = true;
            maxInstancesBox.IsEnabled = true;

            int limit;
            // Text that is not an integer, or a value below 1, is reset to "1"; for example "0"
            // and "abc" both become "1", while " 3 " is left as it is.
            if (!int.TryParse(maxInstancesBox.Text.Trim(), out limit) || limit < 1)
                maxInstancesBox.Text = "1";
        }

        private void RefreshHideToTaskbarState()
        {
            // The same null guard applies here because this runs from a checkbox handler that can
            // fire during control creation.
            if (hideToTaskbarCheck == null || runOnceCheck == null)
                return;

            hideToTaskbarCheck.IsEnabled = true;
        }

        private void ResetDesktopShortcutCheck()
        {
            if (skipDesktopPromptCheckBox == null)
                return;

            skipDesktopPromptCheckBox.IsChecked = false;
            skipDesktopPromptCheckBox.IsEnabled = false;
        }

        private bool IsVersionedUpdateEnabled()
        {
            CheckBox checkBox = versionedUpdateCheck;
            return checkBox != null && checkBox.IsChecked == true;
        }

        /// <summary>
        /// The help button visibility follows the checkbox, and all server rows are recreated from
        /// Config.UpdateServers.
        /// </summary>
        private void OnVersionedUpdateChanged(object sender, RoutedEventArgs e)
        {
            RefreshUploadHelpVisibility();
            RebuildUpdateServers();
        }

        private void RefreshUploadHelpVisibility()
        {
            if (versionHelpButton == null)
                return;

            versionHelpButton.Visibility = IsVersionedUpdateEnabled() ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Values are trimmed and compared case-insensitively against a fixed set of known default
        /// texts; blank values also count as default.
        /// </summary>
        private static bool IsDefaultSelectServerText(string value)
        {
            return string.IsNullOrWhiteSpace(value) ||
                string.Equals(value.Trim(), StringTable.Gz(), StringComparison.OrdinalIgnoreCase) ||
                string.Equals(value.Trim(), StringTable.gA(), StringComparison.OrdinalIgnoreCase) ||
                string.Equals(value.Trim(), StringTable.aKt(), StringComparison.OrdinalIgnoreCase) ||
                string.Equals(value.Trim(), StringTable.aKU(), StringComparison.OrdinalIgnoreCase) ||
                string.Equals(value.Trim(), StringTable.GZ(), StringComparison.OrdinalIgnoreCase) ||
                string.Equals(value.Trim(), StringTable.aKu(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// All four collections are cleared before rebuilding, so row indexes restart at 0 and
        /// match positions in serverElements.
        /// </summary>
        private void RebuildUpdateServers()
        {
            serverItems.Clear();
            serverElements.Clear();
            updateServerList.Children.Clear();
            ServerButtons.Children.Clear();

            // A non-empty stored list is cloned item by item; an empty or null list falls back to
            // GetEffectiveUpdateServers.
            List<UpdateServerConfig> servers = Config.UpdateServers != null && Config.UpdateServers.Count > 0
                ? Config.UpdateServers.Select(item => item.Clone()).ToList()
                : Config.GetEffectiveUpdateServers();

            for (int i = 0; i < servers.Count; i++)
            {
                FrameworkElement serverRow = BuildServerRow(i, servers[i]);
                serverElements.Add(serverRow);
                updateServerList.Children.Add(serverRow);
            }

            // Buttons are built after every row exists, from the same server list, and the option
            // checkboxes are re-enabled last.
            BuildServerButtons(servers);
            EnableOptionCheckBoxes();
        }

        /// <summary>
        /// Returns the trimmed profile name, or an empty string when the name is null or
        /// whitespace.
        /// </summary>
        private static string GetHostingFtpDisplayName(HostingFtpProfileConfig profile)
        {
            string server = (profile.Name ?? string.Empty).Trim();
            return string.IsNullOrWhiteSpace(server)
                ? string.Empty
                : server;
        }

        /// <summary>
        /// Hides profiles with a blank name and the one whose name equals the default FTP name,
        /// compared case-insensitively, since the combo already has its own default entry.
        /// </summary>
        private static bool IsVisibleHostingFtpProfile(HostingFtpProfileConfig profile)
        {
            string displayName = GetHostingFtpDisplayName(profile);
            return !string.IsNullOrWhiteSpace(displayName) && !string.Equals(displayName.Trim(), StringTable.DefaultFtpName(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
