/*
 * Drives the launcher window's update flow: choosing among the configured update servers, deciding
 * which canvas buttons are shown, enabled, stacked and placed, and launching files or web links.
 * Most decisions come from three inputs: the configured flow mode string, the debug overlay flag
 * and the export settings state. They also read shared window state: selectedIndex,
 * serverReachability, isDownloading, hasPendingEdits, and the LauncherElementData stored in each
 * StageCanvas child's Tag. SelectServer stores the new index, then refreshes images, progress
 * items and button states, and only then starts the automatic update, so each refresh sees the new
 * selection. ReloadServerStatuses prunes stale reachability entries and refreshes before starting
 * one background check per server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LauncherSupport;
using Localization;

namespace LauncherEditor
{
    public partial class LauncherRuntimeWindow : Window
    {
        /// <summary>
        /// 沿视觉/逻辑树向上查找父级，避免遇到非 Visual / Visual3D 节点时 ArgumentException。
        /// </summary>
        private static DependencyObject? GetVisualOrLogicalParent(DependencyObject d)
        {
            // VisualTreeHelper.GetParent throws for objects that are neither Visual nor Visual3D,
            // such as content elements inside text, so those go straight to the logical tree. For
            // visuals, the logical parent is the fallback when there is no visual parent.
            if (d is System.Windows.Media.Visual || d is System.Windows.Media.Media3D.Visual3D)
            {
                return System.Windows.Media.VisualTreeHelper.GetParent(d) ?? System.Windows.LogicalTreeHelper.GetParent(d);
            }
            return System.Windows.LogicalTreeHelper.GetParent(d);
        }

        private void SelectServer(LauncherElementData element)
        {
            List<UpdateServerConfig> servers = updateConfig.GetEffectiveUpdateServers();
            // Negative button indexes are clamped to 0, so an index of -1 selects the first
            // server. An index at or past the count is rejected without changing any state; with 3
            // servers, index 3 only logs.
            int newIndex = Math.Max(0, element.ButtonServerIndex);
            if (newIndex >= servers.Count)
            {
                FileLogger.LogInfo($"选择服务器按钮失败：服务器下标 {newIndex} 超出范围");
                return;
            }

            // Download and pending-edit flags are cleared before the refresh calls below, so the
            // progress items drop back to 0 for the new server.
            selectedIndex = newIndex;
            isDownloading = false;
            hasPendingEdits = false;
            FileLogger.LogInfo($"{StringTable.aHn()}{newIndex}{StringTable.aA()}");
            ApplyButtonImages();
            UpdateProgressItems();
            RefreshButtonStates();
            StartAutoUpdate(null);
        }

        private bool HasUpdateElements()
        {
            return elements.Any(element => IsServerButton(element));
        }

        private void ResetServerIndexIfNeeded()
        {
            // When selection is skipped, the index is forced to 0. With zero servers this still
            // leaves HasSelectedServer false, because 0 < 0 fails.
            if (ShouldSkipServerSelection())
            {
                selectedIndex = 0;
                FileLogger.LogInfo("自动选择服务器模式：固定使用第 1 个长连接服务器");
            }
        }

        /// <summary>
        /// Selection is skipped either for the two mode values checked in IsServerSelectionMode or
        /// whenever there is at most one effective server.
        /// </summary>
        private bool ShouldSkipServerSelection() => IsServerSelectionMode() || updateConfig.GetEffectiveUpdateServers().Count <= 1;

        private bool IsServerSelectionMode()
        {
            string mode = GetUpdateFlowMode();
            return string.Equals(mode, StringTable.aHo(), StringComparison.OrdinalIgnoreCase)
                || string.Equals(mode, StringTable.aHP(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True only in auto flow, when server buttons exist, selection is not skipped and no valid
        /// server index is stored yet.
        /// </summary>
        private bool CanStartUpdate()
        {
            return IsAutoFlow()
                && HasUpdateElements()
                && !ShouldSkipServerSelection()
                && !HasSelectedServer();
        }

        /// <summary>
        /// Same test as CanStartUpdate without the skip check, so a single-server configuration can
        /// still satisfy it.
        /// </summary>
        private bool IsReadyToUpdate()
        {
            return IsAutoFlow()
                && HasUpdateElements()
                && !HasSelectedServer();
        }

        private bool IsFlowRefreshMode()
        {
            return IsUpdateModeActive();
        }

        private bool HasVisibleUpdatableElements()
        {
            // Gives false unless export settings are active and the flow matches IsFlowModeB; only
            // then are the elements tested.
            if (!exportSettings.Active() || !IsLauncherFlow())
            {
                return false;
            }

            return elements.Any(M);
        }

        private bool IsLauncherFlow()
        {
            return IsFlowModeB();
        }

        private bool IsFlowModeB()
        {
            // Mode comparisons here and in the neighbouring mode checks ignore case. This mode set
            // shares one value with IsServerSelectionMode and another with IsAutoFlow.
            string mode = GetUpdateFlowMode();
            return string.Equals(mode, StringTable.aHP(), StringComparison.OrdinalIgnoreCase)
                || string.Equals(mode, StringTable.aHp(), StringComparison.OrdinalIgnoreCase);
        }

        private bool IsAutoFlow()
        {
            string mode = GetUpdateFlowMode();
            return string.Equals(mode, StringTable.aHQ(), StringComparison.OrdinalIgnoreCase)
                || string.Equals(mode, StringTable.aHp(), StringComparison.OrdinalIgnoreCase);
        }

        private string GetUpdateFlowMode()
        {
            // A blank or whitespace mode falls back to the default constant. IsAutoFlow and
            // IsUpdateModeActive both accept that constant, so an unset mode counts for both.
            if (!string.IsNullOrWhiteSpace(updateConfig.UpdateFlowMode))
            {
                return updateConfig.UpdateFlowMode;
            }

            return StringTable.aHQ();
        }

        private bool HasSelectedServer()
        {
            // Valid only inside [0, count). For example, with 2 servers, indexes -1 and 2 both
            // count as no selection.
            return selectedIndex >= 0 && selectedIndex < updateConfig.GetEffectiveUpdateServers().Count;
        }

        private static bool IsPrimaryAction(LauncherElementData element)
        {
            // Tolerates null. A match on either the action or the role field is enough.
            return element != null
                && (string.Equals(element.ButtonAction, StringTable.eo(), StringComparison.OrdinalIgnoreCase)
                    || string.Equals(element.ButtonRole, StringTable.BQ(), StringComparison.OrdinalIgnoreCase));
        }

        private static bool IsSecondaryAction(LauncherElementData element)
        {
            // The same constant is checked against both the action field and the role field.
            return element != null
                && (string.Equals(element.ButtonAction, StringTable.BR(), StringComparison.OrdinalIgnoreCase)
                    || string.Equals(element.ButtonRole, StringTable.BR(), StringComparison.OrdinalIgnoreCase));
        }

        private string GetSelectServerMessage()
        {
            // A non-blank message in the config overrides the localized default.
            if (!string.IsNullOrWhiteSpace(updateConfig.SelectServerRequiredMessage))
            {
                return updateConfig.SelectServerRequiredMessage;
            }

            return Localize("请先选择服务器！", "Please select a server first!");
        }

        private string GetMainExeLimitMessage()
        {
            if (!string.IsNullOrWhiteSpace(updateConfig.MainExeLimitMessage))
            {
                return updateConfig.MainExeLimitMessage;
            }

            return Localize("游戏启动器已超过奇迹启动上限器，禁止非指定的启动器再次启动！", "Launcher limit reached. Additional launchers are not allowed.");
        }

        private void ShowInfoWindow(LauncherElementData element, bool showContent)
        {
            // Title precedence: explicit window title, then (when showContent is set) one
            // localized title, then the element text, then another localized title.
            string title = !string.IsNullOrWhiteSpace(element.ButtonWindowTitle)
                ? element.ButtonWindowTitle
                : showContent
                    ? Localize(StringTable.abQ(), StringTable.wY())
                    : !string.IsNullOrWhiteSpace(element.Text)
                        ? element.Text
                        : Localize(StringTable.abO(), StringTable.abo());
            // Without explicit content, the body repeats the title text.
            string content = !string.IsNullOrWhiteSpace(element.ButtonWindowContent) ? element.ButtonWindowContent : title;

            // Owned by this window and centered on it. ShowDialog below blocks until the user
            // closes it.
            var infoWindow = new Window
            {
                Owner = this,
                Title = title,
                Width = 520,
                Height = 360,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Background = new SolidColorBrush(Color.FromRgb(18, 18, 20))
            };
            var border = new Border
            {
                Padding = new Thickness(18),
                Background = new SolidColorBrush(Color.FromRgb(18, 18, 20))
            };
            var scrollViewer = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto
            };
            scrollViewer.Content = new TextBlock
            {
                Text = content,
                Foreground = Brushes.White,
                TextWrapping = TextWrapping.Wrap,
                FontSize = 15
            };
            border.Child = scrollViewer;
            infoWindow.Content = border;

            FileLogger.LogInfo($"{StringTable.aHq()}{title}{StringTable.aHR()}{showContent}{StringTable.aA()}");
            infoWindow.ShowDialog();
        }

        private void SetGroupVisibility(string groupName, string groupState)
        {
            // A blank group name cannot match any element, so the request is only logged.
            if (string.IsNullOrWhiteSpace(groupName))
            {
                FileLogger.LogInfo(StringTable.aHr());
                return;
            }

            FileLogger.LogInfo($"群组切换开始：group={groupName}, state={groupState}");

            // Only canvas children tagged with LauncherElementData in the named group (ignoring
            // case) are collected. ToList materializes them before their Visibility is changed.
            var groupedChildren = StageCanvas.Children
                .OfType<FrameworkElement>()
                .Select(element =>
                {
                    LauncherElementData? item = element.Tag as LauncherElementData;
                    return (element, data: item);
                })
                .Where(pair => pair.data != null
                               && string.Equals(pair.data.GroupName, groupName, StringComparison.OrdinalIgnoreCase))
                .ToList();

            foreach (var pair in groupedChildren)
            {
                // An element is shown when its state equals the requested one. When the requested
                // state is blank, elements flagged as the group default are shown instead; for
                // example, with state null, a default element in state "A" stays visible.
                bool visible = string.Equals(pair.data!.GroupState, groupState, StringComparison.OrdinalIgnoreCase);
                if (!visible && string.IsNullOrWhiteSpace(groupState))
                {
                    visible = pair.data!.IsDefaultGroupState;
                }

                // Group membership alone is not enough: the element must also pass
                // IsElementVisible, otherwise it collapses.
                pair.element.Visibility = visible && IsElementVisible(pair.data!) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void UpdateGroupVisibility()
        {
            // Groups are keyed by name, ignoring case. Each group takes the state of its first
            // member flagged as default; groups without such a member are left as they are.
            var groups = StageCanvas.Children
                .OfType<FrameworkElement>()
                .Select(element => (element, data: element.Tag as LauncherElementData))
                .Where(pair => pair.data != null && !string.IsNullOrWhiteSpace(pair.data.GroupName))
                .GroupBy(pair => pair.data!.GroupName, StringComparer.OrdinalIgnoreCase);

            foreach (var group in groups)
            {
                var defaultPair = group.FirstOrDefault(pair => pair.data!.IsDefaultGroupState);
                // FirstOrDefault on a value tuple yields a tuple with a null element when nothing
                // matches, so the element field is what gets tested.
                if (defaultPair.element != null)
                {
                    SetGroupVisibility(group.Key, defaultPair.data!.GroupState);
                }
            }
        }

        private void RefreshButtonStates()
        {
            // The geometry of the first primary-action child in canvas order is captured up front
            // so deferred update buttons can be moved onto it.
            Rect? primaryRect = FindFirstPrimaryRect();
            // showAll holds whenever the debug overlay is on or export settings are ready or
            // active.
            bool showAll = isDebugOverlay || exportSettings.Ready() || exportSettings.Active();
            bool hasMatch = StageCanvas.Children
                .OfType<FrameworkElement>()
                .Select(element => element.Tag as LauncherElementData)
                .Any(m);

            foreach (FrameworkElement child in StageCanvas.Children.OfType<FrameworkElement>())
            {
                if (child.Tag is not LauncherElementData data)
                {
                    continue;
                }

                // Only Button and ButtonGroup elements are handled. Other element types keep their
                // current visibility and z-order.
                if (data.Type != LauncherElementType.Button && data.Type != LauncherElementType.ButtonGroup)
                {
                    continue;
                }

                bool visible = IsElementVisible(data);
                child.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                // A visible deferred update button takes the primary button's position and size,
                // so it sits exactly where that button is.
                if (visible && IsDeferredUpdateButton(data) && primaryRect.HasValue)
                {
                    PlaceElement(child, data, primaryRect.Value);
                }

                // In this case the primary action button is hidden, and visible is cleared so its
                // z-index below drops to 0.
                if (hasMatch && showAll && IsPrimaryAction(data))
                {
                    child.Visibility = Visibility.Collapsed;
                    visible = false;
                }

                // Server state is applied after the visibility above, so an unreachable server
                // button collapses even if it passed IsElementVisible. The z-index still uses the
                // local visible value.
                ApplyServerState(child, data);
                ApplyRoleEnabledState(child, data);
                Panel.SetZIndex(child, GetZIndex(data, visible));
            }
        }

        private void ApplyRoleEnabledState(FrameworkElement element, LauncherElementData data)
        {
            // Only elements with this role are affected. Under the debug overlay they are disabled
            // and dimmed to 65% opacity.
            if (!string.Equals(data.ButtonRole, StringTable.Bq(), StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            element.IsEnabled = !isDebugOverlay;
            element.Opacity = isDebugOverlay ? 0.65 : 1.0;
        }

        private void ApplyServerState(FrameworkElement element, LauncherElementData data)
        {
            // Non-server buttons, and all buttons when online checking is off, are reset to fully
            // opaque and enabled.
            if (!IsServerButton(data) || !updateConfig.ShowOnlineServers)
            {
                element.Opacity = 1.0;
                element.IsEnabled = true;
                return;
            }

            int serverIndex = Math.Max(0, data.ButtonServerIndex);
            // No entry means the check has not reported or the index was pruned. Such a button is
            // disabled and collapsed until a result arrives.
            if (!serverReachability.TryGetValue(serverIndex, out bool online))
            {
                element.Opacity = 1.0;
                element.IsEnabled = false;
                element.Visibility = Visibility.Collapsed;
                return;
            }

            element.Opacity = 1.0;
            element.IsEnabled = online;
            // An online button keeps whatever visibility was set earlier; this method never makes
            // a button visible itself.
            element.Visibility = online ? element.Visibility : Visibility.Collapsed;
        }

        private static bool IsServerButton(LauncherElementData element)
        {
            return element != null
                && (string.Equals(element.ButtonAction, StringTable.BT(), StringComparison.OrdinalIgnoreCase)
                    || string.Equals(element.ButtonRole, StringTable.BT(), StringComparison.OrdinalIgnoreCase));
        }

        private bool IsServerUnavailable(LauncherElementData element)
        {
            if (!updateConfig.ShowOnlineServers || !IsServerButton(element))
            {
                return false;
            }

            int serverIndex = Math.Max(0, element.ButtonServerIndex);
            // A missing entry counts as unavailable, the same as a known offline result.
            return !serverReachability.TryGetValue(serverIndex, out bool online) || !online;
        }

        private bool IsSelectedServerButton(LauncherElementData element)
        {
            // Button indexes are clamped as in SelectServer, so a button with index -1 matches
            // selectedIndex 0.
            return IsServerButton(element) && selectedIndex >= 0 && Math.Max(0, element.ButtonServerIndex) == selectedIndex;
        }

        private string GetServerStatusText(LauncherElementData element)
        {
            if (!IsSelectedServerButton(element))
            {
                // The status text only distinguishes the selected server button from all others.
                return StringTable.Ck();
            }

            return StringTable.Cj();
        }

        /// <summary>
        /// Only Border children that are server buttons are restyled. The loader lambda captures
        /// each button's own data for its image lookups.
        /// </summary>
        private void ApplyButtonImages()
        {
            foreach (FrameworkElement child in StageCanvas.Children.OfType<FrameworkElement>())
            {
                if (child is not Border border)
                {
                    continue;
                }

                LauncherElementData? data = child.Tag as LauncherElementData;
                if (data != null && IsServerButton(data))
                {
                    ButtonElementFactory.A(border, data, GetServerStatusText(data), (imagePath, state) => LoadButtonBrush(null, data, imagePath, state));
                }
            }
        }

        private void ReloadServerStatuses()
        {
            // With online checking off, the timer stops and all results are dropped.
            // ApplyServerState then treats every button as enabled.
            if (!updateConfig.ShowOnlineServers)
            {
                carouselTimer.Stop();
                serverReachability.Clear();
                RefreshButtonStates();
                return;
            }

            carouselTimer.Stop();
            List<UpdateServerConfig> servers = updateConfig.GetEffectiveUpdateServers();
            // Each reload takes a new number from the shared counter and hands it to every check
            // it starts.
            int generation = ++originX;
            // Entries for indexes that no longer exist are removed. For example, if the list
            // shrinks from 4 servers to 2, keys 2 and 3 go.
            HashSet<int> validIndexes = Enumerable.Range(0, servers.Count).ToHashSet();
            foreach (int staleIndex in serverReachability.Keys.Where(key => !validIndexes.Contains(key)).ToList())
            {
                serverReachability.Remove(staleIndex);
            }

            // The refresh runs before the checks start, so servers that have no entry yet are
            // collapsed while their checks are pending.
            RefreshButtonStates();
            for (int index = 0; index < servers.Count; index++)
            {
                // The checks are started without being awaited; their results arrive later.
                _ = CheckServerAsync(generation, index, servers[index]);
            }
        }

        private bool IsElementVisible(LauncherElementData element)
        {
            // A null mode is replaced with a default constant. Unlike other mode checks, these
            // comparisons are ordinal and case-sensitive, and a mode matching none of them leaves
            // the element visible.
            string mode = element.UpdateVisibilityMode ?? StringTable.eM();
            if (mode == StringTable.eO())
            {
                return false;
            }

            if (mode == StringTable.em())
            {
                // In this mode, only elements with the special role depend on IsElementActionable;
                // everything else stays visible.
                return string.Equals(element.ButtonRole, StringTable.Bq(), StringComparison.OrdinalIgnoreCase) ? IsElementActionable(element) : true;
            }

            if (mode == StringTable.eN())
            {
                return IsElementActionable(element);
            }

            if (mode == StringTable.en())
            {
                // Shown only in normal use, and hidden under the debug overlay or while export
                // settings are active.
                return !isDebugOverlay && !exportSettings.Active();
            }

            return true;
        }

        private bool ShouldDisableElement(LauncherElementData element)
        {
            if (!IsPrimaryAction(element))
            {
                return false;
            }

            if (!IsLauncherFlow())
            {
                return false;
            }

            // In launcher flow, a primary action is always disabled under the debug overlay or
            // while export is ready or active.
            if (isDebugOverlay || exportSettings.Ready() || exportSettings.Active())
            {
                return true;
            }

            // Otherwise it is disabled when deferred update buttons exist and there are no pending
            // edits.
            return HasOnlineElements() && !hasPendingEdits;
        }

        private bool IsElementActionable(LauncherElementData element)
        {
            // Elements without the special role are actionable only in debug or export states.
            if (!string.Equals(element.ButtonRole, StringTable.Bq(), StringComparison.OrdinalIgnoreCase))
            {
                return isDebugOverlay || exportSettings.Ready() || exportSettings.Active();
            }

            // Elements with the role are never actionable while IsReadyToUpdate holds, or when
            // update mode is active and they use the deferred visibility mode.
            if (IsReadyToUpdate())
            {
                return false;
            }

            if (IsUpdateModeActive() && string.Equals(element.UpdateVisibilityMode, StringTable.em(), StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (isDebugOverlay)
            {
                return true;
            }

            if (exportSettings.Ready())
            {
                return true;
            }

            return exportSettings.Active();
        }

        private bool HasOnlineElements()
        {
            if (!IsFlowModeB())
            {
                return false;
            }

            // Only counts in the IsFlowModeB modes; elsewhere deferred buttons are ignored.
            return elements.Any(element => IsDeferredUpdateButton(element));
        }

        private bool IsUpdateModeActive()
        {
            // Because the fallback value matches here, a blank configured mode always counts as
            // update mode.
            return string.Equals(GetUpdateFlowMode(), StringTable.aHo(), StringComparison.OrdinalIgnoreCase)
                || string.Equals(GetUpdateFlowMode(), StringTable.aHQ(), StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsDeferredUpdateButton(LauncherElementData element)
        {
            // Requires both the role constant and the visibility-mode constant; ignoring case,
            // both must match.
            return element != null
                && string.Equals(element.ButtonRole, StringTable.Bq(), StringComparison.OrdinalIgnoreCase)
                && string.Equals(element.UpdateVisibilityMode, StringTable.em(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Takes the first match in canvas child order. Unset Canvas coordinates and Width/Height
        /// are NaN in WPF, and such values carry into the rectangle.
        /// </summary>
        private Rect? FindFirstPrimaryRect()
        {
            foreach (FrameworkElement child in StageCanvas.Children.OfType<FrameworkElement>())
            {
                LauncherElementData? data = child.Tag as LauncherElementData;
                if (data != null && IsPrimaryAction(data))
                {
                    return new Rect(Canvas.GetLeft(child), Canvas.GetTop(child), child.Width, child.Height);
                }
            }

            return null;
        }

        /// <summary>
        /// Both the on-screen element and its data model are updated, so the new geometry persists
        /// in the element data.
        /// </summary>
        private static void PlaceElement(FrameworkElement element, LauncherElementData data, Rect rect)
        {
            Canvas.SetLeft(element, rect.X);
            Canvas.SetTop(element, rect.Y);
            element.Width = rect.Width;
            element.Height = rect.Height;
            data.X = rect.X;
            data.Y = rect.Y;
            data.Width = rect.Width;
            data.Height = rect.Height;
        }

        private static int GetZIndex(LauncherElementData element, bool visible)
        {
            if (!visible)
            {
                return 0;
            }

            // Visible elements with the special role are raised to 1000 so they draw above
            // ordinary elements at 0.
            if (string.Equals(element.ButtonRole, StringTable.Bq(), StringComparison.OrdinalIgnoreCase))
            {
                return 1000;
            }

            return 0;
        }

        private string Localize(string key, string fallback)
        {
            // The key text itself is passed to the translator. A blank translation falls back to
            // the supplied text, as with the Chinese-key/English-fallback pairs above.
            string translated = Translator.Shared().Translate(key, language);
            if (!string.IsNullOrWhiteSpace(translated))
            {
                return translated;
            }

            return fallback;
        }

        private string FormatLocalized(string key, string value)
        {
            // The localized text is used as a composite format string with the value as {0}, so
            // braces in a translation must follow string.Format rules.
            return string.Format(Localize(key, StringTable.aHT()), value);
        }

        private bool TryLaunchFile(string path, string messageKey)
        {
            return LaunchTarget(path, messageKey, out _, true);
        }

        private bool LaunchTarget(string path, string messageKey, out Process? process, bool track)
        {
            FileLogger.LogInfo(StringTable.aHt() + path + StringTable.ac());
            process = null;
            // An unresolvable path logs, shows a warning with the localized message and returns
            // false, leaving process null.
            string? resolvedPath = ResolveLaunchPath(path);
            if (resolvedPath == null)
            {
                FileLogger.LogMessage(StringTable.aHU() + path + StringTable.ac());
                MessageBox.Show(FormatLocalized(messageKey, path), Localize(StringTable.aAp(), StringTable.aAQ()), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // Web links get no working directory and fall back to the application base directory.
            // Files run from their own folder.
            string? workingDirectory = Uri.TryCreate(resolvedPath, UriKind.Absolute, out Uri? launchUri) && (launchUri.Scheme == Uri.UriSchemeHttp || launchUri.Scheme == Uri.UriSchemeHttps)
                ? null
                : Path.GetDirectoryName(resolvedPath);
            FileLogger.LogInfo($"{StringTable.aHu()}{resolvedPath}{StringTable.aHV()}{workingDirectory}{StringTable.ac()}");
            // UseShellExecute lets the shell open URLs and associated documents as well as
            // executables. Start can return null when no new process is created, and TrackProcess
            // accepts that. Exceptions from Start are not caught here.
            process = Process.Start(new ProcessStartInfo(resolvedPath)
            {
                UseShellExecute = true,
                WorkingDirectory = string.IsNullOrWhiteSpace(workingDirectory) ? AppContext.BaseDirectory : workingDirectory
            });
            if (track)
            {
                TrackProcess(process, resolvedPath);
            }

            return true;
        }

        private static void TrackProcess(Process? process, string path)
        {
            if (process == null)
            {
                FileLogger.LogInfo(StringTable.aHv() + path + StringTable.ac());
                return;
            }

            _ = WaitForExitAsync(process, path);
        }

        private bool HasInstanceSlot(string path)
        {
            if (!updateConfig.LimitMainExeInstances)
            {
                return true;
            }

            // The limit is at least 1, so a configured 0 or a negative value allows one instance.
            int maxInstances = Math.Max(1, updateConfig.MaxLauncherInstances);
            string? resolvedPath = ResolveLaunchPath(path);
            // Unresolvable paths and web links are not limited.
            if (string.IsNullOrWhiteSpace(resolvedPath)
                || Uri.TryCreate(resolvedPath, UriKind.Absolute, out Uri? uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                return true;
            }

            try
            {
                // Candidates are found by file name without extension, then confirmed by full
                // module path ignoring case. For example, with a limit of 2 and two copies running
                // from the same path, 2 < 2 fails and no slot is free.
                return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(resolvedPath))
                    .Count(running =>
                    {
                        try
                        {
                            return string.Equals(running.MainModule?.FileName, resolvedPath, StringComparison.OrdinalIgnoreCase);
                        }
                        catch
                        {
                            // Processes whose module path cannot be read are not counted.
                            return false;
                        }
                    }) < maxInstances;
            }
            catch (Exception ex)
            {
                // Any failure while listing processes is logged and treated as a free slot.
                FileLogger.LogMessage(StringTable.aHW() + ex.Message);
                return true;
            }
        }

        private static string? ResolveLaunchPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            // Only trimmed http and https links are returned as they are. Any other input,
            // including other URI schemes, is resolved as a file against the application base
            // directory.
            if (Uri.TryCreate(path.Trim(), UriKind.Absolute, out Uri? uri))
            {
                if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                {
                    return path.Trim();
                }
            }

            return FilePaths.ResolveFile(path, AppContext.BaseDirectory);
        }

        private static void SetEnvValue(List<string> lines, string key, string value)
        {
            for (int index = 0; index < lines.Count; index++)
            {
                // Only the first line whose text before its first colon equals the key (trimmed,
                // ignoring case) is rewritten. The whole line is replaced and uses the key's
                // casing from the argument; for example, "Port : 80" with key "port" becomes
                // "port" plus the separator and the value.
                int separator = lines[index].IndexOf(':');
                if (separator >= 0 && string.Equals(lines[index].Substring(0, separator).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    lines[index] = key + StringTable.GD() + value;
                    return;
                }
            }

            // When no line matches, the entry is appended at the end.
            lines.Add(key + StringTable.GD() + value);
        }

        private void StartAutoUpdate(LauncherProjectFile? project = null)
        {
            // The update task is started and not awaited, so this method returns before any update
            // work finishes.
            _ = StartAutoUpdateAsync(project);
        }

        private UpdateConfigData BuildSingleServerConfig()
        {
            // Without a valid selection, the shared config object itself is returned rather than a
            // copy, so callers must not modify it.
            if (!HasSelectedServer())
            {
                return updateConfig;
            }

            UpdateServerConfig server = updateConfig.GetEffectiveUpdateServers()[selectedIndex];
            // The clone keeps only a copy of the selected server and lifts its file-list URL and
            // files path to the top level before normalizing.
            UpdateConfigData config = updateConfig.Clone();
            config.UpdateServers = new List<UpdateServerConfig> { server.Clone() };
            config.Md5FileListUrl = server.Md5FileListUrl;
            config.UpdateFilesPath = server.UpdateFilesPath;
            config.NormalizeUpdateServers();
            return config;
        }

        private void UpdateProgressItems()
        {
            // Progress is all-or-nothing: every slot shows 100 while downloading outside an active
            // export, and 0 otherwise.
            bool completed = isDownloading && !exportSettings.Active();
            foreach (ElementSlot slot in elementSlots)
            {
                double progress = completed ? 100.0 : 0.0;
                ProgressElementFactory.ApplyProgressElement(slot.a(), slot.B(), progress, completed, (imagePath, state) => LoadButtonBrush(null, slot.B(), imagePath, state));
            }
        }

        private void ShowOverlayWindows()
        {
            foreach (WebsiteOverlayWindow overlay in overlayWindows)
            {
                // Each overlay is attached to this window before it is positioned and shown, and
                // overlays already visible are not shown again.
                if (overlay.Owner != this)
                {
                    overlay.Owner = this;
                }

                overlay.A(this);
                if (!overlay.IsVisible)
                {
                    overlay.Show();
                }
            }
        }

        private void ShowOverlayWindowsAt(Rect bounds)
        {
            foreach (WebsiteOverlayWindow overlay in overlayWindows)
            {
                if (overlay.Owner != this)
                {
                    overlay.Owner = this;
                }

                // Same as ShowOverlayWindows, but passes explicit bounds.
                overlay.A(this, bounds);
                if (!overlay.IsVisible)
                {
                    overlay.Show();
                }
            }
        }

        private void CloseOverlayWindows()
        {
            // Iterates over a snapshot, so changes to the list during the loop do not break it. A
            // failure on one overlay is swallowed so the rest are still processed, and the list is
            // cleared afterwards.
            foreach (WebsiteOverlayWindow overlay in overlayWindows.ToArray())
            {
                try
                {
                    overlay.a();
                }
                catch
                {
                }
            }

            overlayWindows.Clear();
        }
    }
}
