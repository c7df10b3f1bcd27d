/*
 * Runs the launcher's button clicks and the desktop-shortcut prompt. ExecuteButtonAction checks a
 * clicked ElementData's ButtonAction and ButtonRole, case-insensitively, through a fixed order of
 * gates (server selection, selected-server and update prerequisites) before running exactly one
 * action. The start-game path is guarded by a running flag and a UTC cooldown deadline. It checks
 * plugin.dat and the running-client limit, and may run PerformGameUpdate on a worker thread before
 * launching the target. Server choice lives in _selectedUpdateServerIndex, and the flow mode
 * string from UpdateConfig decides whether a selection and a manual update step are required. The
 * shortcut prompt is gated by config and by a suppression value persisted in the launcher options.
 */
using System;
using LauncherEditor;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Web.Script.Serialization;
using Forms = System.Windows.Forms;

namespace LauncherRuntime472
{
    public partial class LauncherWindow : Window
    {
        /// <summary>
        /// Keeps an existing TransformGroup only if it already holds both a ScaleTransform and a
        /// TranslateTransform, so repeated calls do not rebuild it. Any other RenderTransform,
        /// including a group with just one of the two or a lone rotation, is replaced. The origin
        /// is set to the element's centre (0.5, 0.5) before the replacement, so scaling grows or
        /// shrinks around the middle rather than the top-left corner.
        /// </summary>
        private static void EnsureButtonEffectTransform(FrameworkElement element)
        {
            TransformGroup existingGroup = element.RenderTransform as TransformGroup;
            bool hasScale = existingGroup != null &&
                            existingGroup.Children.OfType<ScaleTransform>().Any();
            bool hasTranslate = existingGroup != null &&
                                existingGroup.Children.OfType<TranslateTransform>().Any();

            if (hasScale && hasTranslate)
            {
                return;
            }

            element.RenderTransformOrigin = new Point(0.5, 0.5);
            element.RenderTransform = CreateButtonTransform(0.0);
        }

        /// <summary>
        /// Being async void, this method must catch everything itself; the outer catch only logs.
        /// The order of checks matters: selecting a server is handled before any gate, and the
        /// start and update gates run before the Update, OpenUrl, RunProgram, window and StartGame
        /// branches. A button that matches none of the branches does nothing.
        /// </summary>
        private async void ExecuteButtonAction(ElementData item)
        {
            try
            {
                LauncherLogService.Info(
                    "Nhan nut. Role='" + item.ButtonRole +
                    "', Action='" + item.ButtonAction +
                    "', Text='" + item.Text +
                    "', Link='" + item.ButtonLink + "'."
                );
                // A button counts as a server selector if either its action or its role is
                // SelectServer. An offline server is ignored silently, with no message box.
                if (string.Equals(item.ButtonAction, "SelectServer", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(item.ButtonRole, "SelectServer", StringComparison.OrdinalIgnoreCase))
                {
                    if (IsOfflineServerButton(item))
                    {
                        LauncherLogService.Info("Bo qua chon may chu vi server dang offline.");
                        return;
                    }

                    SelectUpdateServer(item);
                    return;
                }

                // IsStartGameButton also matches role Start, so a Start-role button is blocked
                // here whatever its action is, even one that would open a URL.
                if (IsStartGameButton(item) && ShouldRequireSelectedServerBeforeStart())
                {
                    LauncherLogService.Info("Bo qua StartGame vi chua chon may chu.");
                    MessageBox.Show(
                        GetSelectServerRequiredMessage(),
                        "Launcher",
                        MessageBoxButton.OK,
                        MessageBoxImage.Information
                    );
                    return;
                }

                // This gate omits the single-server exemption used for StartGame, so an Update
                // button in a multi-server flow needs a valid selection even when at most one
                // server is configured.
                if (string.Equals(item.ButtonRole, "Update", StringComparison.OrdinalIgnoreCase) &&
                    ShouldRequireSelectedServerBeforeUpdate())
                {
                    LauncherLogService.Info("Bo qua Update vi chua chon may chu.");
                    MessageBox.Show(
                        GetSelectServerRequiredMessage(),
                        "Launcher",
                        MessageBoxButton.OK,
                        MessageBoxImage.Information
                    );
                    return;
                }

                if (ShouldBlockForUpdate(item))
                {
                    LauncherLogService.Info("Bo qua StartGame vi cau hinh yeu cau cap nhat thu cong truoc khi chay.");
                    MessageBox.Show(
                        "Please update the game before starting.",
                        "Update Required",
                        MessageBoxButton.OK,
                        MessageBoxImage.Information
                    );
                    return;
                }

                // Update-role buttons return here after their own action, so they never reach the
                // URL, program or window branches below.
                if (string.Equals(item.ButtonRole, "Update", StringComparison.OrdinalIgnoreCase))
                {
                    await ExecuteUpdateButtonAction(item);
                    return;
                }

                Uri websiteUri;
                // An OpenUrl button whose link cannot be turned into an absolute URI does not
                // return here and falls through to the remaining action checks.
                if (IsOpenUrlButton(item) && TryCreateWebsiteUri(item.ButtonLink, out websiteUri))
                {
                    // Shell execution hands the URL to the system's default handler instead of
                    // trying to run it as an executable.
                    Process.Start(new ProcessStartInfo(websiteUri.AbsoluteUri)
                    {
                        UseShellExecute = true
                    });
                    return;
                }

                // An empty link skips this branch entirely; the message text is what
                // TryLaunchLocalProgram is given for a file that cannot be found.
                if (string.Equals(item.ButtonAction, "RunProgram", StringComparison.OrdinalIgnoreCase) &&
                    !string.IsNullOrEmpty(item.ButtonLink))
                {
                    TryLaunchLocalProgram(
                        item.ButtonLink,
                        "Program file was not found: " + item.ButtonLink
                    );
                    return;
                }

                if (string.Equals(
                    item.ButtonAction,
                    "OpenWindow",
                    StringComparison.OrdinalIgnoreCase))
                {
                    ShowButtonDialog(item, false);
                    return;
                }

                if (string.Equals(
                    item.ButtonAction,
                    "OpenSettings",
                    StringComparison.OrdinalIgnoreCase))
                {
                    ShowLauncherOptionsDialog();
                    return;
                }

                if (string.Equals(
                    item.ButtonAction,
                    "CloseLauncher",
                    StringComparison.OrdinalIgnoreCase))
                {
                    Close();
                    return;
                }

                if (string.Equals(
                    item.ButtonAction,
                    "MinimizeLauncher",
                    StringComparison.OrdinalIgnoreCase))
                {
                    // ShowInTaskbar is forced on so the minimized window still has a taskbar entry
                    // to restore it from.
                    WindowState = WindowState.Minimized;
                    ShowInTaskbar = true;
                    return;
                }

                // A blank target group writes nothing, yet ApplyGroupStates still runs. The key is
                // trimmed and a null state is stored as an empty string; for example, group " Tabs
                // " with a null state sets _groupStates["Tabs"] to "".
                if (string.Equals(item.ButtonAction, "SwitchGroupState", StringComparison.OrdinalIgnoreCase))
                {
                    if (!string.IsNullOrWhiteSpace(item.ButtonTargetGroup))
                        _groupStates[item.ButtonTargetGroup.Trim()] = (item.ButtonTargetState ?? string.Empty).Trim();
                    ApplyGroupStates();
                    return;
                }

                if (string.Equals(
                    item.ButtonAction,
                    "StartGame",
                    StringComparison.OrdinalIgnoreCase))
                {
                    // Only the StartGame action reaches the workflow; a Start-role button with a
                    // different action passes the gate above but is not launched here.
                    await RunStartGameWorkflowAsync(item);
                }
            }
            catch (Exception ex)
            {
                // The full exception, stack included, is logged; the user sees no message for
                // failures here.
                LauncherLogService.Error("Loi ExecuteButtonAction: " + ex);
            }
        }

        /// <summary>
        /// Guards against repeat clicks twice: _isStartGameWorkflowRunning blocks clicks while this
        /// method is awaiting, and the cooldown deadline blocks them for a while after a launch.
        /// The flag is set before the first await and cleared in finally, so early returns and
        /// exceptions both release it. Button states are re-applied after each change of the flag.
        /// </summary>
        private async Task RunStartGameWorkflowAsync(ElementData item)
        {
            if (_isStartGameWorkflowRunning)
            {
                LauncherLogService.Info("Bo qua StartGame vi workflow dang chay. Khong cho click tao them main.exe.");
                return;
            }

            if (IsStartGameCooldownActive())
            {
                LauncherLogService.Info("Bo qua StartGame vi dang trong thoi gian khoa chong spam. CooldownRemainingMs=" + GetStartGameCooldownRemainingMs() + ".");
                return;
            }

            _isStartGameWorkflowRunning = true;
            ApplyUpdateAwareButtonStates();
            try
            {
                // An empty ButtonLink falls back to main.exe, which is resolved by
                // TryLaunchLocalProgram.
                string target = string.IsNullOrEmpty(item.ButtonLink) ? "main.exe" : item.ButtonLink;
                LauncherLogService.Info(
                    "Bat dau StartGame workflow. Target='" + target +
                    "', LauncherUpdateRequired=" + _launcherUpdateRequired +
                    ", GameUpdateRequired=" + _gameUpdateRequired +
                    ", UpdateFlowMode='" + GetUpdateFlowMode() +
                    "', HasSelectedServer=" + HasSelectedUpdateServer() +
                    ", ProjectBaseDirectory='" + _projectBaseDirectory + "'.");

                string pluginDatValidationMessage;
                // The plugin.dat check uses the project's ToolVersion, or an empty string when
                // there is no project. A mismatch stops the workflow before any update or launch
                // and shows a Stop-icon box built from the validation message.
                if (!SylaRia.PluginDatSeasonGuard.ValidatePluginDatBesideExecutable(_project != null ? _project.ToolVersion : string.Empty, out pluginDatValidationMessage))
                {
                    LauncherLogService.Error("StartGame bi chan vi plugin.dat khong khop launcher: " + pluginDatValidationMessage);
                    MessageBox.Show(
                        SylaRia.PluginDatSeasonGuard.BuildLauncherVersionMismatchMessage(_project != null ? _project.ToolVersion : string.Empty, pluginDatValidationMessage),
                        "Launcher",
                        MessageBoxButton.OK,
                        MessageBoxImage.Stop
                    );
                    return;
                }

                LauncherLogService.Info("StartGame plugin.dat version check passed.");

                // The running-client limit is checked before any update, so a full limit ends the
                // workflow without downloading anything.
                if (!CanStartMoreGameProcesses(target))
                {
                    LauncherLogService.Info("Chan StartGame vi so luong main.exe dang chay da dat gioi han cau hinh.");
                    MessageBox.Show(
                        GetMainExeLimitMessage(),
                        "Launcher",
                        MessageBoxButton.OK,
                        MessageBoxImage.Information
                    );
                    return;
                }

                // In the auto-update flow a failed or refused update stops here; in the other
                // flows the progress bar is simply filled to 100% before launching.
                if (ShouldAutoUpdateBeforeStart())
                {
                    bool gameUpdateReady = await RunStartGameUpdateCheckAsync();
                    if (!gameUpdateReady)
                    {
                        LauncherLogService.Info("Dung StartGame workflow vi kiem tra/cap nhat game that bai.");
                        return;
                    }
                }
                else
                {
                    await CompleteStartGameProgressBeforeLaunchAsync();
                }

                LauncherLogService.Info("StartGame workflow: chuan bi khoi dong main.exe voi target='" + target + "'.");
                Process startedProcess;
                // A failed launch returns without starting the cooldown, so the user can retry
                // straight away once finally clears the running flag.
                if (!TryLaunchLocalProgram(target, "Start file was not found: " + target, LauncherStartToken, out startedProcess, false))
                {
                    LauncherLogService.Info("StartGame workflow: khoi dong main.exe that bai.");
                    return;
                }

                // The 8-second cooldown starts only after a successful launch. It outlives the
                // running flag: finally clears the flag, but IsStartGameCooldownActive keeps
                // rejecting clicks until the deadline passes.
                StartStartGameCooldown(TimeSpan.FromSeconds(8));
                ApplyUpdateAwareButtonStates();
                LauncherLogService.Info("StartGame workflow: da khoi dong main.exe thanh cong, khoa nut StartGame tam thoi de chong spam tao nhieu main.exe.");

                // With RunGameOnlyOnce the launcher awaits the bring-to-front step before closing
                // itself; otherwise that step is started without awaiting and the launcher stays
                // open.
                if (_project.UpdateConfig != null && _project.UpdateConfig.RunGameOnlyOnce)
                {
                    if (startedProcess != null)
                    {
                        await BringStartedProcessToFrontAsync(startedProcess, target);
                    }

                    LauncherLogService.Info("Dong launcher sau khi khoi dong game theo cau hinh.");
                    Close();
                    return;
                }

                if (startedProcess != null)
                {
                    BeginBringStartedProcessToFront(startedProcess, target);
                }
            }
            finally
            {
                // Runs on every exit path, including the close after RunGameOnlyOnce, and logs the
                // cooldown still remaining, which is 0 if no launch happened.
                _isStartGameWorkflowRunning = false;
                ApplyUpdateAwareButtonStates();
                LauncherLogService.Info("Ket thuc StartGame workflow. CooldownRemainingMs=" + GetStartGameCooldownRemainingMs() + ".");
            }
        }

        /// <summary>
        /// Resets the bar to 0 and then sets it to 100, marks the game update as completed for this
        /// session and refreshes the buttons. The 180 ms delay gives the UI time to show the full
        /// bar before the caller launches the process.
        /// </summary>
        private async Task CompleteStartGameProgressBeforeLaunchAsync()
        {
            LauncherLogService.Info("StartGame workflow: day thanh load len 100% truoc khi chay game.");
            UpdateProgressVisuals(0, 0, false, null);
            _hasCompletedGameUpdateInSession = true;
            UpdateProgressVisuals(100, 100, true, null);
            ApplyUpdateAwareButtonStates();
            await Task.Delay(180);
        }

        /// <summary>
        /// Returns false without touching any flags if another game update is already running; that
        /// early return is outside the try, so its finally cannot clear the other update's flag. On
        /// failure both session-completion flags are cleared and the error is shown. On success
        /// both are set and _gameUpdateRequired is cleared.
        /// </summary>
        private async Task<bool> RunStartGameUpdateCheckAsync()
        {
            if (_isGameUpdateRunning)
            {
                LauncherLogService.Info("Bo qua StartGame vi dang co cap nhat game khac dang chay.");
                return false;
            }

            _isGameUpdateRunning = true;
            ApplyUpdateAwareButtonStates();
            LauncherLogService.Info("StartGame workflow: bat dau kiem tra/cap nhat theo server dang chon.");
            UpdateProgressVisuals(0, 0, false, null);

            try
            {
                LauncherLogService.Info("StartGame workflow: bo qua refresh mang truoc khi cap nhat; PerformGameUpdate se doc manifest va tai file can thiet.");
                string error = null;
                // PerformGameUpdate runs on a thread-pool thread so the window stays responsive.
                // Its out parameter is written into the captured local error, which is read only
                // after the await has finished.
                bool updated = await Task.Run(() => PerformGameUpdate(out error));
                if (!updated)
                {
                    _hasCompletedGameUpdateInSession = false;
                    _hasCompletedManualUpdateStepInSession = false;
                    RefreshProgressVisuals();
                    LauncherLogService.Error("StartGame workflow: kiem tra/cap nhat game that bai. Error='" + error + "'.");
                    MessageBox.Show(
                        "Game update failed.\n" + error,
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                    );
                    return false;
                }

                _hasCompletedGameUpdateInSession = true;
                _hasCompletedManualUpdateStepInSession = true;
                _gameUpdateRequired = false;
                UpdateProgressVisuals(100, 100, true, null);
                ApplyUpdateAwareButtonStates();
                LauncherLogService.Info("StartGame workflow: kiem tra/cap nhat game hoan tat 100%. Chuan bi goi main.exe.");
                return true;
            }
            finally
            {
                _isGameUpdateRunning = false;
                ApplyUpdateAwareButtonStates();
                LauncherLogService.Info("StartGame workflow: ket thuc buoc kiem tra/cap nhat truoc khi chay game.");
            }
        }

        /// <summary>
        /// The index from the button is clamped to at least 0, then must be below the effective
        /// server count. For example, with 3 servers an index of 5 is ignored and -2 selects server
        /// 0. Both session-completion flags are cleared so the next StartGame re-checks updates
        /// against the newly chosen server.
        /// </summary>
        private void SelectUpdateServer(ElementData item)
        {
            List<UpdateServerConfig> servers = _project != null && _project.UpdateConfig != null
                ? _project.UpdateConfig.GetEffectiveUpdateServers()
                : new List<UpdateServerConfig>();

            int index = Math.Max(0, item.ButtonServerIndex);
            if (index >= servers.Count)
            {
                LauncherLogService.Info("Bo qua chon may chu vi index khong hop le: " + index + ".");
                return;
            }

            _selectedUpdateServerIndex = index;
            _hasCompletedGameUpdateInSession = false;
            _hasCompletedManualUpdateStepInSession = false;
            LauncherLogService.Info("Da chon may chu update index=" + index + ". Lan StartGame tiep theo se refresh va kiem tra update lai tu dau theo server dang chon.");
            RefreshSelectedServerButtonVisuals();
            RefreshProgressVisuals();
            ApplyUpdateAwareButtonStates();
            QueueRefreshUpdateState();
        }

        /// <summary>
        /// Only applies when ShowOnlineServers is on and the item is a server selector; every other
        /// case reports not offline. A server index with no entry in _serverOnlineStates counts as
        /// offline, so with states {0: true} a button for index 1 is skipped.
        /// </summary>
        private bool IsOfflineServerButton(ElementData item)
        {
            if (_project == null ||
                _project.UpdateConfig == null ||
                !_project.UpdateConfig.ShowOnlineServers ||
                item == null ||
                (!string.Equals(item.ButtonAction, "SelectServer", StringComparison.OrdinalIgnoreCase) &&
                 !string.Equals(item.ButtonRole, "SelectServer", StringComparison.OrdinalIgnoreCase)))
            {
                return false;
            }

            int buttonIndex = Math.Max(0, item.ButtonServerIndex);
            bool online;
            return !_serverOnlineStates.TryGetValue(buttonIndex, out online) || !online;
        }

        /// <summary>
        /// A selection index below zero means nothing is selected. The button's index is clamped
        /// the same way as in SelectUpdateServer, so a button with index -1 matches a selection of
        /// 0.
        /// </summary>
        private bool IsSelectedServerButton(ElementData item)
        {
            return IsServerSelectionButton(item) && _selectedUpdateServerIndex >= 0 &&
                   Math.Max(0, item.ButtonServerIndex) == _selectedUpdateServerIndex;
        }

        private string GetServerButtonVisualState(ElementData item)
        {
            return IsSelectedServerButton(item) ? "Pressed" : "Normal";
        }

        /// <summary>
        /// Walks the canvas for Border elements whose Tag is a server-selection ElementData and
        /// leaves every other child untouched. Each one is first reset using the NormalButtonBrush
        /// from its own resources, then given either the Pressed image or the idle effect, so only
        /// the selected server stays visually pressed.
        /// </summary>
        private void RefreshSelectedServerButtonVisuals()
        {
            foreach (UIElement element in _canvas.Children)
            {
                Border border = element as Border;
                if (border == null)
                {
                    continue;
                }

                ElementData item = border.Tag as ElementData;
                if (!IsServerSelectionButton(item))
                {
                    continue;
                }

                Brush normalButtonBrush = border.Resources["NormalButtonBrush"] as Brush;
                ResetButtonInteractiveVisual(border, normalButtonBrush, true);

                if (string.Equals(GetServerButtonVisualState(item), "Pressed", StringComparison.OrdinalIgnoreCase))
                {
                    ApplyButtonImageState(border, item, "Pressed");
                }
                else
                {
                    ApplyButtonIdleEffect(border, item);
                }
            }
        }

        /// <summary>
        /// The deadline is stored in UTC, and the cooldown check reads only this timestamp. The
        /// background dispatcher callback waits the same duration and then re-applies button
        /// states, so the StartGame button re-enables without needing another UI event.
        /// </summary>
        private void StartStartGameCooldown(TimeSpan duration)
        {
            _startGameCooldownUntilUtc = DateTime.UtcNow.Add(duration);
            LauncherLogService.Info("Bat dau khoa StartGame trong " + (int)duration.TotalSeconds + " giay.");
            Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    await Task.Delay(duration);
                    ApplyUpdateAwareButtonStates();
                    LauncherLogService.Info("Het thoi gian khoa StartGame. Co the bam lai, workflow se kiem tra server/update lai tu dau.");
                }
                catch (Exception ex)
                {
                    LauncherLogService.Error("Loi khi ket thuc khoa StartGame: " + ex.Message);
                }
            }), DispatcherPriority.Background);
        }

        private bool IsStartGameCooldownActive()
        {
            return DateTime.UtcNow < _startGameCooldownUntilUtc;
        }

        /// <summary>
        /// Rounds up so a partly elapsed millisecond still counts, for example 1500.2 ms remaining
        /// gives 1501; any past or current deadline gives 0.
        /// </summary>
        private int GetStartGameCooldownRemainingMs()
        {
            TimeSpan remain = _startGameCooldownUntilUtc - DateTime.UtcNow;
            if (remain <= TimeSpan.Zero)
            {
                return 0;
            }

            return (int)Math.Ceiling(remain.TotalMilliseconds);
        }

        /// <summary>
        /// True when any project element has SelectServer as either its action or its role.
        /// </summary>
        private bool ProjectUsesServerSelection()
        {
            return _project != null &&
                _project.Elements != null &&
                _project.Elements.Any(element =>
                    string.Equals(element.ButtonAction, "SelectServer", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(element.ButtonRole, "SelectServer", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Selects server 0 in the single-server flow modes, or when at most one effective server
        /// exists.
        /// </summary>
        private void SelectDefaultServerForSingleServerFlow()
        {
            if (ShouldUseDefaultFirstServer())
            {
                _selectedUpdateServerIndex = 0;
                LauncherLogService.Info("Mac dinh chon may chu dau tien cho luong mot may chu.");
            }
        }

        private bool ShouldUseDefaultFirstServer()
        {
            // GetEffectiveServerCount never returns less than 1, so a project with no servers
            // configured also takes the first-server default.
            return IsSingleServerFlow() || GetEffectiveServerCount() <= 1;
        }

        private bool IsSingleServerFlow()
        {
            string flow = GetUpdateFlowMode();
            return string.Equals(flow, "SinglePlayNow", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(flow, "SingleUpdateThenPlay", StringComparison.OrdinalIgnoreCase);
        }

        private bool IsMultiServerFlow()
        {
            string flow = GetUpdateFlowMode();
            return string.Equals(flow, "MultiSelectServerPlay", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(flow, "MultiSelectUpdatePlay", StringComparison.OrdinalIgnoreCase);
        }

        private int GetEffectiveServerCount()
        {
            return _project != null && _project.UpdateConfig != null
                ? Math.Max(1, _project.UpdateConfig.GetEffectiveUpdateServers().Count)
                : 1;
        }

        /// <summary>
        /// For example, in MultiSelectServerPlay with selector buttons, 3 servers and an index of
        /// -1 this returns true and StartGame is refused. With a single server it returns false
        /// even though nothing was selected.
        /// </summary>
        private bool ShouldRequireSelectedServerBeforeStart()
        {
            return IsMultiServerFlow() &&
                ProjectUsesServerSelection() &&
                !ShouldUseDefaultFirstServer() &&
                !HasSelectedUpdateServer();
        }

        private bool ShouldRequireSelectedServerBeforeUpdate()
        {
            return IsMultiServerFlow() &&
                ProjectUsesServerSelection() &&
                !HasSelectedUpdateServer();
        }

        private bool ShouldAutoUpdateBeforeStart()
        {
            return IsAutoUpdateStartFlow();
        }

        /// <summary>
        /// An overlay is shown only when an update is pending, the flow is manual, and at least one
        /// non-hidden update-overlay button is currently visible.
        /// </summary>
        private bool ShouldShowManualUpdateOverlayBeforeStart()
        {
            if (!_gameUpdateRequired)
            {
                return false;
            }

            if (!ShouldRequireManualUpdateBeforeStart())
            {
                return false;
            }

            return _project != null &&
                _project.Elements != null &&
                _project.Elements.Any(item => item != null &&
                                              !item.IsHidden &&
                                              IsUpdateOverlayButton(item) &&
                                              IsUpdateButtonVisible(item));
        }

        private bool ShouldRequireManualUpdateBeforeStart()
        {
            return IsManualUpdateFlow();
        }

        /// <summary>
        /// The manual modes are the two that include an explicit update step: SingleUpdateThenPlay
        /// and MultiSelectUpdatePlay.
        /// </summary>
        private bool IsManualUpdateFlow()
        {
            string flow = GetUpdateFlowMode();
            return string.Equals(flow, "SingleUpdateThenPlay", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(flow, "MultiSelectUpdatePlay", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A missing or blank mode falls back to MultiSelectServerPlay, which counts as
        /// multi-server but not manual-update.
        /// </summary>
        private string GetUpdateFlowMode()
        {
            return _project != null &&
                _project.UpdateConfig != null &&
                !string.IsNullOrWhiteSpace(_project.UpdateConfig.UpdateFlowMode)
                ? _project.UpdateConfig.UpdateFlowMode
                : "MultiSelectServerPlay";
        }

        /// <summary>
        /// A selection is valid only while its index stays inside the current effective server
        /// list, so a shorter list makes an older selection invalid.
        /// </summary>
        private bool HasSelectedUpdateServer()
        {
            if (_project == null || _project.UpdateConfig == null || _selectedUpdateServerIndex < 0)
            {
                return false;
            }

            return _selectedUpdateServerIndex < _project.UpdateConfig.GetEffectiveUpdateServers().Count;
        }

        private bool IsStartGameButton(ElementData item)
        {
            return item != null &&
                   (string.Equals(item.ButtonAction, "StartGame", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(item.ButtonRole, "Start", StringComparison.OrdinalIgnoreCase));
        }

        private bool IsOpenUrlButton(ElementData item)
        {
            return item != null &&
                   (string.Equals(item.ButtonAction, "OpenUrl", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(item.ButtonRole, "OpenUrl", StringComparison.OrdinalIgnoreCase));
        }

        private static bool TryCreateWebsiteUri(string value, out Uri uri)
        {
            uri = null;
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            string trimmed = value.Trim();
            if (Uri.TryCreate(trimmed, UriKind.Absolute, out uri))
            {
                return true;
            }

            return trimmed.IndexOf("://", StringComparison.Ordinal) < 0 &&
                   Uri.TryCreate("https://" + trimmed, UriKind.Absolute, out uri);
        }

        /// <summary>
        /// A non-blank configured message wins; otherwise the built-in text in the project language
        /// is used.
        /// </summary>
        private string GetSelectServerRequiredMessage()
        {
            string configured = _project != null && _project.UpdateConfig != null
                ? _project.UpdateConfig.SelectServerRequiredMessage
                : null;
            if (!string.IsNullOrWhiteSpace(configured))
            {
                return configured;
            }

            return GetLocalizedText("Please select a server.", "Vui lòng chọn máy chủ.", "请选择服务器。");
        }

        private string GetMainExeLimitMessage()
        {
            string configured = _project != null && _project.UpdateConfig != null
                ? _project.UpdateConfig.MainExeLimitMessage
                : null;
            return string.IsNullOrWhiteSpace(configured)
                ? "The maximum number of game clients is already running."
                : configured;
        }

        private string GetDesktopShortcutPromptMessage()
        {
            string configured = _project != null && _project.UpdateConfig != null
                ? _project.UpdateConfig.DesktopShortcutPromptMessage
                : null;
            return string.IsNullOrWhiteSpace(configured)
                ? GetLocalizedText("Do you want to create a Desktop shortcut for this Launcher?", "Bạn có muốn tạo lối tắt Launcher ngoài Desktop không?", "是否为此 Launcher 创建桌面快捷方式？")
                : configured;
        }

        private string GetDesktopShortcutYesButtonText()
        {
            string configured = _project != null && _project.UpdateConfig != null
                ? _project.UpdateConfig.DesktopShortcutYesButtonText
                : null;
            return string.IsNullOrWhiteSpace(configured)
                ? GetLocalizedText("Yes", "Đồng Ý", "同意")
                : configured;
        }

        private string GetDesktopShortcutDontAskAgainText()
        {
            string configured = _project != null && _project.UpdateConfig != null
                ? _project.UpdateConfig.DesktopShortcutDontAskAgainText
                : null;
            return string.IsNullOrWhiteSpace(configured)
                ? GetLocalizedText("Don't ask again", "Không hỏi lại", "不再询问")
                : configured;
        }

        private string GetDesktopShortcutNoButtonText()
        {
            string configured = _project != null && _project.UpdateConfig != null
                ? _project.UpdateConfig.DesktopShortcutNoButtonText
                : null;
            return string.IsNullOrWhiteSpace(configured)
                ? GetLocalizedText("No", "Hủy", "取消")
                : configured;
        }

        /// <summary>
        /// Matches Chinese and English case-insensitively; any other language value, including null
        /// or no project, gets the Vietnamese text.
        /// </summary>
        private string GetLocalizedText(string english, string vietnamese, string chinese)
        {
            string language = _project != null ? _project.Language : null;
            if (string.Equals(language, "Chinese", StringComparison.OrdinalIgnoreCase))
            {
                return chinese;
            }
            if (string.Equals(language, "English", StringComparison.OrdinalIgnoreCase))
            {
                return english;
            }

            return vietnamese;
        }

        /// <summary>
        /// Checks run in order: the config switch, the saved suppression, the current executable
        /// path, and an existing shortcut. Any of them ends the method quietly before a dialog
        /// appears. Exceptions from any step are logged and shown as a warning box instead of
        /// propagating.
        /// </summary>
        private void PromptCreateDesktopShortcutIfNeeded()
        {
            try
            {
                if (_project == null ||
                    _project.UpdateConfig == null ||
                    !_project.UpdateConfig.CreateDesktopShortcut)
                {
                    return;
                }

                if (IsDesktopShortcutPromptSuppressed())
                {
                    LauncherLogService.Info("Bo qua prompt tao shortcut Desktop vi nguoi dung da chon khong hoi lai.");
                    return;
                }

                string currentExe = Process.GetCurrentProcess().MainModule.FileName;
                if (string.IsNullOrEmpty(currentExe) || !File.Exists(currentExe))
                {
                    LauncherLogService.Error("Khong tao shortcut Desktop vi khong xac dinh duoc launcher hien tai.");
                    return;
                }

                // An existing .lnk at the target path counts as done, so users who already have
                // the shortcut are never asked.
                string desktopShortcutPath = GetDesktopShortcutPath(currentExe, _project.UpdateConfig.DesktopShortcutName);
                if (string.IsNullOrEmpty(desktopShortcutPath) ||
                    File.Exists(desktopShortcutPath))
                {
                    return;
                }

                DesktopShortcutPromptDecision decision = ShowDesktopShortcutConfirmDialog(
                    GetDesktopShortcutPromptMessage(),
                    GetDesktopShortcutDontAskAgainText(),
                    GetDesktopShortcutYesButtonText(),
                    GetDesktopShortcutNoButtonText());
                // The don't-ask-again choice is saved before the answer is checked, so it takes
                // effect whether the user accepted or declined.
                if (decision.DontAskAgain)
                {
                    SaveDesktopShortcutPromptSuppressed();
                }

                if (!decision.Accepted)
                {
                    LauncherLogService.Info("Nguoi dung tu choi tao shortcut Desktop.");
                    return;
                }

                CreateDesktopShortcut(desktopShortcutPath, currentExe);
                LauncherLogService.Info("Da tao shortcut Desktop: '" + desktopShortcutPath + "' -> '" + currentExe + "'.");
            }
            catch (Exception ex)
            {
                LauncherLogService.Error("Tao shortcut Desktop that bai: " + ex);
                MessageBox.Show(
                    "Cannot create Desktop shortcut.\n" + ex.Message,
                    "Launcher",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Uses the trimmed configured name, or else the executable's file name without its
        /// extension. Characters invalid in file names become underscores, and an empty result
        /// falls back to "Launcher". For example, "My:Game" gives My_Game.lnk on the Desktop; null
        /// is returned when no Desktop folder path is available.
        /// </summary>
        private static string GetDesktopShortcutPath(string currentExe, string configuredName)
        {
            string desktopDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            if (string.IsNullOrEmpty(desktopDirectory))
            {
                return null;
            }

            string shortcutName = string.IsNullOrWhiteSpace(configuredName)
                ? Path.GetFileNameWithoutExtension(currentExe)
                : configuredName.Trim();
            shortcutName = SanitizeShortcutFileName(shortcutName);
            if (string.IsNullOrWhiteSpace(shortcutName))
            {
                shortcutName = "Launcher";
            }

            return Path.Combine(desktopDirectory, shortcutName + ".lnk");
        }

        private static string SanitizeShortcutFileName(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            string sanitized = value.Trim();
            // Every character the file system rejects in a file name is replaced, rather than
            // removed, so the name keeps its length.
            foreach (char invalid in Path.GetInvalidFileNameChars())
            {
                sanitized = sanitized.Replace(invalid, '_');
            }

            return sanitized;
        }

        /// <summary>
        /// Builds a modal, owned, topmost dialog in code and fills the returned decision from the
        /// button handlers. Closing it by the title bar leaves the decision as it was constructed.
        /// Escape activates the No button because it is marked IsCancel, and Enter activates Yes
        /// because it is marked IsDefault.
        /// </summary>
        private DesktopShortcutPromptDecision ShowDesktopShortcutConfirmDialog(string message, string dontAskAgainText, string yesText, string noText)
        {
            DesktopShortcutPromptDecision decision = new DesktopShortcutPromptDecision();
            Window dialog = new Window
            {
                Title = "Launcher",
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                SizeToContent = SizeToContent.WidthAndHeight,
                MinWidth = 360,
                MaxWidth = 560,
                Background = new SolidColorBrush(Color.FromRgb(245, 247, 250)),
                ShowInTaskbar = false,
                ShowActivated = true,
                Topmost = true,
                WindowStyle = WindowStyle.ToolWindow
            };
            // Activating and re-asserting Topmost once the native window exists brings the dialog
            // in front of other windows when it opens.
            dialog.SourceInitialized += (sender, args) =>
            {
                dialog.Activate();
                dialog.Topmost = true;
            };

            Grid content = new Grid
            {
                Margin = new Thickness(18)
            };
            // Three auto-sized rows hold, in order, the icon with the message, the checkbox, and
            // the button row.
            content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            StackPanel panel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 0, 0, 18)
            };
            TextBlock icon = new TextBlock
            {
                Text = "?",
                Width = 38,
                Height = 38,
                TextAlignment = TextAlignment.Center,
                FontSize = 24,
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.White,
                Background = new SolidColorBrush(Color.FromRgb(43, 124, 210)),
                Margin = new Thickness(0, 0, 14, 0)
            };
            TextBlock text = new TextBlock
            {
                Text = message,
                Foreground = Brushes.Black,
                FontSize = 13,
                TextWrapping = TextWrapping.Wrap,
                Width = 430,
                VerticalAlignment = VerticalAlignment.Center
            };
            panel.Children.Add(icon);
            panel.Children.Add(text);
            content.Children.Add(panel);

            // The left margin of 52 equals the icon's width of 38 plus its right margin of 14,
            // which lines the checkbox up under the message text.
            CheckBox dontAskAgainCheckBox = new CheckBox
            {
                Content = string.IsNullOrWhiteSpace(dontAskAgainText) ? "Don't ask again" : dontAskAgainText,
                Foreground = Brushes.Black,
                FontSize = 12,
                Margin = new Thickness(52, 0, 0, 14),
                VerticalContentAlignment = VerticalAlignment.Center
            };
            Grid.SetRow(dontAskAgainCheckBox, 1);
            content.Children.Add(dontAskAgainCheckBox);

            StackPanel buttons = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            Grid.SetRow(buttons, 2);

            Button yesButton = new Button
            {
                Content = string.IsNullOrWhiteSpace(yesText) ? "Yes" : yesText,
                MinWidth = 96,
                Height = 32,
                Margin = new Thickness(0, 0, 8, 0),
                IsDefault = true
            };
            Button noButton = new Button
            {
                Content = string.IsNullOrWhiteSpace(noText) ? "No" : noText,
                MinWidth = 96,
                Height = 32,
                IsCancel = true
            };

            // Both handlers read the checkbox at click time, so ticking it counts with either
            // answer; setting DialogResult is what closes the modal dialog.
            yesButton.Click += (sender, args) =>
            {
                decision.Accepted = true;
                decision.DontAskAgain = dontAskAgainCheckBox.IsChecked.GetValueOrDefault();
                dialog.DialogResult = true;
            };
            noButton.Click += (sender, args) =>
            {
                decision.Accepted = false;
                decision.DontAskAgain = dontAskAgainCheckBox.IsChecked.GetValueOrDefault();
                dialog.DialogResult = false;
            };

            buttons.Children.Add(yesButton);
            buttons.Children.Add(noButton);
            content.Children.Add(buttons);

            dialog.Content = content;
            // ShowDialog blocks until a handler sets DialogResult or the window is closed, after
            // which the decision reflects the click, if any.
            dialog.ShowDialog();
            return decision;
        }

        /// <summary>
        /// Only the stored value "1" counts as suppressed; any other value keeps the prompt
        /// enabled.
        /// </summary>
        private static bool IsDesktopShortcutPromptSuppressed()
        {
            LauncherOptionState state = ReadLauncherOptions();
            return string.Equals(
                state.DesktopShortcutPromptSuppressed,
                "1",
                StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads the stored options first and changes only this field before saving them back, so
        /// the other stored option values are written back as they were read.
        /// </summary>
        private static void SaveDesktopShortcutPromptSuppressed()
        {
            LauncherOptionState state = ReadLauncherOptions();
            state.DesktopShortcutPromptSuppressed = "1";
            SaveLauncherOptions(state);
            LauncherLogService.Info("Da luu DesktopShortcutPromptSuppressed:1.");
        }
    }
}
