/*
 * Backing objects for the update-configuration dialog: editable version rows, scroll helpers and
 * the asynchronous upload flow. VersionDialogContext owns the shared Versions list and redraws
 * every row from it, while each row's VersionRowContext and VersionRowControls edit or remove one
 * entry and then call back into RebuildRows. PanelItemContext and ScrollAnimationContext scroll
 * optionsScroller to an element through an eased timer animation. UpdateAsyncStateMachine disables
 * the connect button, copies the form into a clone of the configuration and uploads it on a worker
 * thread. It reports the outcome in a message box, then restores the button.
 */
using LauncherSupport;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Localization;

namespace LauncherEditor
{
    public partial class UpdateConfigDialog : Window
    {
        private sealed partial class RowIndexShifter
        {
            /// <summary>
            /// Indexes at or before RemovedIndex are kept and later ones drop by one; with
            /// RemovedIndex 2, index 1 stays 1, 2 stays 2 and 5 becomes 4.
            /// </summary>
            internal int AdjustIndex(int index)
            {
                if (index <= RemovedIndex)
                {
                    return index;
                }

                return index - 1;
            }
        }

        /// <summary>
        /// Shared state for the version list: Versions is the data, RowsPanel its visual copy, and
        /// every add, edit or delete goes through the Versions list before RebuildRows redraws.
        /// </summary>
        private sealed class VersionDialogContext
        {
            public StackPanel RowsPanel;
            public List<UpdateVersionConfig> Versions;
            public UpdateConfigDialog Dialog;
            public Window OwnerWindow;

            /// <summary>
            /// Discards all existing row visuals and creates one bordered row per entry, so no row
            /// keeps state between rebuilds; the loop walks a ToList snapshot, so a change to
            /// Versions during the loop cannot break the enumeration.
            /// </summary>
            internal void RebuildRows()
            {
                RowsPanel.Children.Clear();
                foreach (UpdateVersionConfig config in Versions.ToList<UpdateVersionConfig>())
                {
                    // Each row gets its own context objects, so its button handlers are bound to
                    // this exact config instance.
                    VersionRowContext row = new VersionRowContext();
                    row.Owner = this;
                    row.Config = config;
                    VersionRowControls controls = new VersionRowControls();
                    controls.Context = row;
                    Grid child = new Grid
                    {
                        Margin = new Thickness(0.0)
                    };
                    // The three text columns share width in the ratio 2 : 1.35 : 3; with 635
                    // pixels free they get about 200, 135 and 300, and the two button columns take
                    // only what they need.
                    child.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(2.0, GridUnitType.Star)
                    });
                    child.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(1.35, GridUnitType.Star)
                    });
                    child.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(3.0, GridUnitType.Star)
                    });
                    child.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = GridLength.Auto
                    });
                    child.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = GridLength.Auto
                    });
                    controls.NameBox = UpdateConfigDialog.CreateInputBox(row.Config.Name, new Thickness(0.0, 0.0, 8.0, 0.0));
                    controls.DateBox = UpdateConfigDialog.CreateInputBox(row.Config.CreatedDate, new Thickness(8.0, 0.0, 8.0, 0.0));
                    controls.NoteBox = UpdateConfigDialog.CreateInputBox(row.Config.Note, new Thickness(8.0, 0.0, 8.0, 0.0));
                    // Rows start read-only; the edit button's handler uses NameBox.IsReadOnly to
                    // decide between entering edit mode and saving.
                    UpdateConfigDialog.SetInputBoxesEditable(controls.NameBox, controls.DateBox, controls.NoteBox, false);
                    child.Children.Add(controls.NameBox);
                    Grid.SetColumn(controls.DateBox, 1);
                    child.Children.Add(controls.DateBox);
                    Grid.SetColumn(controls.NoteBox, 2);
                    child.Children.Add(controls.NoteBox);
                    controls.EditButton = new Button
                    {
                        Content = Dialog.PickByLanguage(StringTable.Iq(), StringTable.wx(), StringTable.Ir()),
                        Width = 76.0,
                        Height = 30.0,
                        MinWidth = 76.0,
                        Padding = new Thickness(0.0),
                        Margin = new Thickness(10.0, 0.0, 0.0, 0.0)
                    };
                    UpdateConfigDialog.StyleActionButton(controls.EditButton, false);
                    // The edit handler lives on the controls object because it needs the text
                    // boxes and the button, not just the config.
                    controls.EditButton.Click += controls.OnEditToggleClick;
                    Grid.SetColumn(controls.EditButton, 3);
                    child.Children.Add(controls.EditButton);
                    Button button2 = new Button
                    {
                        Content = Dialog.PickByLanguage(StringTable.Sw(), StringTable.SX(), StringTable.Sx()),
                        Width = 76.0,
                        Height = 30.0,
                        MinWidth = 76.0,
                        Padding = new Thickness(0.0),
                        Margin = new Thickness(8.0, 0.0, 0.0, 0.0),
                        ToolTip = Dialog.PickByLanguage(StringTable.GetString4111(), StringTable.GetString4112(), StringTable.GetString4113())
                    };
                    UpdateConfigDialog.StyleActionButton(button2, false);
                    // Delete is wired to the row context, which removes this row's config by
                    // reference.
                    button2.Click += row.OnDeleteClick;
                    Grid.SetColumn(button2, 4);
                    child.Children.Add(button2);
                    RowsPanel.Children.Add(new Border
                    {
                        Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(32, 36, 43)),
                        BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(52, 59, 70)),
                        BorderThickness = new Thickness(1.0),
                        CornerRadius = new CornerRadius(4.0),
                        Padding = new Thickness(10.0),
                        Margin = new Thickness(0.0, 0.0, 0.0, 8.0),
                        Child = child
                    });
                }
            }

            /// <summary>
            /// Setting DialogResult on the owner window closes it with a true result.
            /// </summary>
            internal void OnConfirmClick(object sender, RoutedEventArgs e)
            {
                OwnerWindow.DialogResult = true;
            }

            /// <summary>
            /// Derives the next version from the highest existing name; names that Version.TryParse
            /// rejects sort as 0.0, so with "1.2", "abc" and "1.10" the base is "1.10". An empty
            /// list falls back to the dialog's latest version.
            /// </summary>
            internal void OnAddClick(object sender, RoutedEventArgs e)
            {
                VersionNameMatcher matcher = new VersionNameMatcher();
                matcher.VersionName = UpdateConfigDialog.GetNextVersion((Versions.Count == 0) ? Dialog.GetLatestVersion() : Versions.Select(version => version.Name).OrderBy(name => Version.TryParse(name, out var v) ? v : new Version()).Last());
                // A case-insensitive duplicate of the proposed name is not added, yet the rows are
                // still rebuilt.
                if (!Versions.Any(new Func<UpdateVersionConfig, bool>(matcher.HasName)))
                {
                    Versions.Add(new UpdateVersionConfig
                    {
                        Name = matcher.VersionName,
                        CreatedDate = DateTime.Now.ToString(StringTable.aKN()),
                        Note = string.Empty
                    });
                }

                RebuildRows();
            }
        }

        /// <summary>
        /// Links one displayed row to its config entry and to the list owner.
        /// </summary>
        private sealed class VersionRowContext
        {
            public UpdateVersionConfig Config;
            public VersionDialogContext Owner;
            public Predicate<UpdateVersionConfig> RemovePredicate;

            /// <summary>
            /// The predicate is created once and reused, and it matches by reference, so another
            /// entry with the same name stays in the list.
            /// </summary>
            internal void OnDeleteClick(object sender, RoutedEventArgs e)
            {
                RemovePredicate ??= new Predicate<UpdateVersionConfig>(MatchesEntry);
                Owner.Versions.RemoveAll(RemovePredicate);
                // After the last entry is deleted a placeholder entry is inserted, so the list is
                // never left empty.
                if (Owner.Versions.Count == 0)
                {
                    Owner.Versions.Add(new UpdateVersionConfig
                    {
                        Name = StringTable.eK()
                    });
                }

                Owner.RebuildRows();
            }

            /// <summary>
            /// Reference comparison ties deletion to this row's exact object, not to equal field
            /// values.
            /// </summary>
            internal bool MatchesEntry(UpdateVersionConfig entry)
            {
                return ReferenceEquals(entry, Config);
            }
        }

        private sealed class VersionRowControls
        {
            public TextBox NameBox;
            public TextBox DateBox;
            public TextBox NoteBox;
            public Button EditButton;
            public VersionRowContext Context;

            /// <summary>
            /// Toggles one row between viewing and editing; the second click writes the text back
            /// into the shared config object, which the Versions list also holds.
            /// </summary>
            internal void OnEditToggleClick(object sender, RoutedEventArgs e)
            {
                if (NameBox.IsReadOnly)
                {
                    UpdateConfigDialog.SetInputBoxesEditable(NameBox, DateBox, NoteBox, true);
                    EditButton.Content = Context.Owner.Dialog.PickByLanguage(StringTable.Ij(), StringTable.IK(), StringTable.Ik());
                    return;
                }

                UpdateVersionConfig item = Context.Config;
                // A blank name keeps the old name, and a blank date becomes the current time in
                // the table's date format, so saving never stores an empty name or date.
                item.Name = (string.IsNullOrWhiteSpace(NameBox.Text) ? item.Name : NameBox.Text.Trim());
                item.CreatedDate = (string.IsNullOrWhiteSpace(DateBox.Text) ? DateTime.Now.ToString(StringTable.aKN()) : DateBox.Text.Trim());
                item.Note = NoteBox.Text.Trim();
                UpdateConfigDialog.SetInputBoxesEditable(NameBox, DateBox, NoteBox, false);
                EditButton.Content = Context.Owner.Dialog.PickByLanguage(StringTable.Iq(), StringTable.wx(), StringTable.Ir());
            }
        }

        private sealed class VersionNameMatcher
        {
            public string VersionName;

            internal bool HasName(UpdateVersionConfig item)
            {
                // Ordinal, case-insensitive comparison, so "V1.0" and "v1.0" count as the same
                // version.
                return string.Equals(item.Name, VersionName, StringComparison.OrdinalIgnoreCase);
            }
        }

        private sealed class TargetNameMatcher
        {
            public string TargetName;

            internal bool HasTargetName(UpdateVersionConfig item)
            {
                return string.Equals(item.Name, TargetName, StringComparison.OrdinalIgnoreCase);
            }
        }

        private sealed class PanelItemContext
        {
            public FrameworkElement Element;
            public UpdateConfigDialog Dialog;

            /// <summary>
            /// The element's top is measured relative to the scroller and added to the current
            /// offset, leaving 12 pixels above it; with offset 300 and the element at Y 150 the
            /// target is 438. Clamping keeps the target at 0 or above.
            /// </summary>
            internal void ScrollToElement()
            {
                Point position = Element.TransformToAncestor(Dialog.optionsScroller).Transform(new Point(0.0, 0.0));
                double offset = Math.Max(0.0, Dialog.optionsScroller.VerticalOffset + position.Y - 12.0);
                Dialog.SmoothScrollTo(offset);
            }
        }

        private sealed class ScrollAnimationContext
        {
            public DateTime StartTime;
            public UpdateConfigDialog Dialog;
            public double StartOffset;
            public double OffsetDelta;
            public DispatcherTimer AnimationTimer;
            public double TargetOffset;

            /// <summary>
            /// Each tick eases with a cubic ease-out over 240 milliseconds: at 120 ms progress is
            /// 0.5 and the eased fraction 0.875, so most of the distance is covered early.
            /// </summary>
            internal void OnAnimationTick(object sender, EventArgs e)
            {
                double progress = Math.Min(1.0, (DateTime.UtcNow - StartTime).TotalMilliseconds / 240.0);
                double eased = 1.0 - Math.Pow(1.0 - progress, 3.0);
                Dialog.optionsScroller.ScrollToVerticalOffset(StartOffset + OffsetDelta * eased);
                // Once time runs out the timer stops and the exact target is applied, so rounding
                // in the eased value cannot leave the view short.
                if (progress >= 1.0)
                {
                    AnimationTimer.Stop();
                    Dialog.optionsScroller.ScrollToVerticalOffset(TargetOffset);
                }
            }
        }

        /// <summary>
        /// Carries the upload inputs into Task.Run, so UploadConfig runs on a worker thread with
        /// the configuration captured on the UI thread.
        /// </summary>
        private sealed class UpdateRunner
        {
            public UpdateConfigData Data;
            public Progress<LauncherHostingUploadProgress> Progress;
            public UpdateConfigDialog Dialog;

            internal LauncherHostingUploadResult RunUpdate()
            {
                return Dialog.UploadConfig(Data, Progress);
            }
        }

        /// <summary>
        /// Hand-written state machine for an async void upload handler: State is 0 while waiting
        /// for the upload task, -1 once it has resumed and -2 after completion; any other value
        /// counts as a fresh start.
        /// </summary>
        private struct UpdateAsyncStateMachine : IAsyncStateMachine
        {
            public int State;
            public AsyncVoidMethodBuilder Builder;
            public UpdateConfigDialog Dialog;
            private object SavedContent;
            private TaskAwaiter<LauncherHostingUploadResult> Awaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int state = State;
                UpdateConfigDialog dialog = Dialog;
                try
                {
                    // On first entry the button is disabled and its content saved, so the finally
                    // block can restore it.
                    if (state != 0)
                    {
                        FileLogger.LogInfo(StringTable.GetString4114());
                        dialog.connectButton.IsEnabled = false;
                        SavedContent = dialog.connectButton.Content;
                        dialog.connectButton.Content = Translator.Shared().Translate(StringTable.iA(), dialog.language);
                    }

                    try
                    {
                        try
                        {
                            TaskAwaiter<LauncherHostingUploadResult> awaiter;
                            if (state != 0)
                            {
                                UpdateRunner runner = new UpdateRunner();
                                runner.Dialog = dialog;
                                // The form must be applied before Clone, otherwise edits not yet
                                // copied into Config would be missing from the uploaded data.
                                dialog.ApplyFormToConfig();
                                runner.Data = dialog.Config.Clone();
                                FileLogger.LogInfo(StringTable.GetString4115() + runner.Data.LauncherHostingFtpName + StringTable.aGc() + runner.Data.LauncherExeUploadPath + StringTable.aGD() + runner.Data.MuExePath + StringTable.aGB() + runner.Data.LauncherExeLocalPath + StringTable.aGb() + runner.Data.MuExeLocalPath + StringTable.ac());
                                dialog.advancedSection.Visibility = Visibility.Visible;
                                dialog.uploadProgressBar.Value = 0.0;
                                dialog.progressLabel.Text = StringTable.GetString4116();
                                dialog.iconLabel.Text = Translator.Shared().Translate(StringTable.iA(), dialog.language);
                                // Progress is created here on the UI thread, so its callbacks are
                                // posted back to that thread and ReportUploadProgress can touch
                                // controls.
                                runner.Progress = new Progress<LauncherHostingUploadProgress>(new Action<LauncherHostingUploadProgress>(dialog.ReportUploadProgress));
                                awaiter = Task.Run(new Func<LauncherHostingUploadResult>(runner.RunUpdate)).GetAwaiter();
                                // If the task is still running, state 0 and the awaiter are stored
                                // and the method returns; the finally block skips restoring the
                                // button because state is not negative.
                                if (!awaiter.IsCompleted)
                                {
                                    state = 0;
                                    State = 0;
                                    Awaiter = awaiter;
                                    Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                    return;
                                }
                            }
                            else
                            {
                                // Resumption path: the stored awaiter is taken back and cleared,
                                // and state becomes -1 so the finally block will restore the
                                // button.
                                awaiter = Awaiter;
                                Awaiter = default(TaskAwaiter<LauncherHostingUploadResult>);
                                state = -1;
                                State = -1;
                            }

                            // GetResult rethrows any upload exception, which the catch below logs
                            // and shows instead of the success message.
                            LauncherHostingUploadResult oVar = awaiter.GetResult();
                            dialog.uploadProgressBar.Value = 100.0;
                            dialog.progressLabel.Text = StringTable.aLa();
                            FileLogger.LogInfo(StringTable.GetString4117() + oVar.UploadedRemotePaths.Count + StringTable.aA());
                            MessageBox.Show(Translator.Shared().Translate(StringTable.oE(), dialog.language) + StringTable.M() + string.Format(Translator.Shared().Translate(StringTable.oI(), dialog.language), oVar.UploadedRemotePaths.Count), Translator.Shared().Translate(StringTable.ud(), dialog.language), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                        catch (Exception ex)
                        {
                            FileLogger.LogException(StringTable.GetString4118(), ex);
                            MessageBox.Show(dialog.GetErrorMessage(ex), Translator.Shared().Translate(StringTable.Ey(), dialog.language), MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                    }
                    finally
                    {
                        // The button is restored only once the upload has finished or failed, not
                        // while execution is suspended.
                        if (state < 0)
                        {
                            dialog.connectButton.Content = SavedContent;
                            dialog.UpdateHostingFtpProfileSaveState();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception escaping the handler is passed to the builder, and with an
                    // async void builder it is rethrown on the captured context.
                    State = -2;
                    SavedContent = null;
                    Builder.SetException(ex);
                    return;
                }

                State = -2;
                SavedContent = null;
                Builder.SetResult();
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                Builder.SetStateMachine(stateMachine);
            }
        }
    }
}
