/*
 * Holds the small state objects that MainWindow hands to its event handlers and callbacks. Each
 * class keeps the fields one handler needs, such as the owning window, an element, its data or a
 * control, and reads them when the event fires. The text-edit, sidebar-row and drag contexts
 * change shared drag and edit fields on the owner, so their handlers depend on a press, move and
 * release order. Lookup, filter and matcher classes supply predicates over elements, and the
 * detail-panel classes forward toolbar actions to the owner or its tools. Three enums and a static
 * delegate cache complete the set.
 */
using Launcher;
using Localization;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

namespace LauncherEditor
{
    public partial class MainWindow : Window
    {
        private sealed partial class TextEditContext
        {
            /// <summary>
            /// Pushes one undo state on the first change of an edit session, so a whole typing run
            /// undoes as one step; Committed stays set so later keystrokes add no more undo entries.
            /// </summary>
            internal void OnTextChanged(object sender, TextChangedEventArgs e)
            {
                if (!Committed)
                {
                    Owner.PushUndoState();
                    Committed = true;
                }
                // Every change copies the editor text into Data, marks Data as the element being
                // edited and refits the editor, whether or not an undo state was just pushed.
                Data.Text = Editor.Text;
                Owner.EditingElement = Data;
                FitToText();
            }

            internal void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
            {
                // Losing keyboard focus is the path that commits the edit; Escape in OnKeyDown is
                // the way to leave without committing.
                Owner.CommitActiveEdit();
            }

            internal void OnKeyDown(object sender, KeyEventArgs e)
            {
                // Escape puts back the text saved in OriginalText and clears the active edit without
                // committing, then hands focus back to TargetBorder.
                if (e.Key == Key.Escape)
                {
                    Data.Text = OriginalText;
                    // The edit is cleared and the blur effect reapplied before TargetBorder takes
                    // focus. Setting e.Handled keeps the Escape key from reaching other handlers.
                    Owner.ClearActiveEdit();
                    BlurEffectApplier.Apply(TargetBorder, Data);
                    TargetBorder.Focus();
                    e.Handled = true;
                }
            }
        }

        private sealed class LoadContext
        {
            /// <summary>
            /// Find uses the indexer, so an id missing from ElementsById throws
            /// KeyNotFoundException and a null id throws ArgumentNullException, instead of
            /// returning null.
            /// </summary>
            public Dictionary<string, FrameworkElement> ElementsById;

            internal FrameworkElement Find(string id)
            {
                return ElementsById[id];
            }
        }

        private sealed class PositionLookupContext
        {
            /// <summary>
            /// Same lookup as LoadContext over its own dictionary, and it throws the same way on a
            /// missing id.
            /// </summary>
            public Dictionary<string, FrameworkElement> ElementsById;

            internal FrameworkElement Find(string id)
            {
                return ElementsById[id];
            }
        }

        private sealed class VisibilityLookupContext
        {
            /// <summary>
            /// Same lookup rule again: an unknown id throws.
            /// </summary>
            public Dictionary<string, FrameworkElement> ElementsById;

            internal FrameworkElement Find(string id)
            {
                return ElementsById[id];
            }
        }

        /// <summary>
        /// Holds the state for one layer row in the sidebar: the canvas element, its data, the row
        /// border and the row's name and lock controls. Its mouse handlers write the owner's shared
        /// drag fields, so a drag runs through OnRowMouseDown, OnRowMouseMove and OnRowMouseUp on
        /// the row that started it.
        /// </summary>
        private sealed class SidebarRowBuilder
        {
            public FrameworkElement Element;
            public MainWindow Owner;
            public TextBox NameBox;
            public Button LockButton;
            public LauncherElementData Data;
            public StackPanel LayerPanel;
            public Border Row;

            internal void OnVisibilityClick(object sender, RoutedEventArgs e)
            {
                // Marking the event handled first keeps the routed Click from bubbling any
                // further.
                e.Handled = true;
                LauncherElementData data = Element.Tag as LauncherElementData;
                if (data != null)
                {
                    bool hidden = !data.IsHidden;
                    // The snapshot takes the current hidden and locked flags followed by the new
                    // ones, and it is pushed before SetElementHidden changes the element. The
                    // sidebar is rebuilt even when Tag holds no LauncherElementData.
                    Owner.PushSnapshot(Owner.CaptureElementStyle(Element, data.IsHidden, data.IsLocked, hidden, data.IsLocked));
                    Owner.SetElementHidden(Element, hidden);
                }
                Owner.RebuildSidebar();
            }

            internal void OnNameBoxLostFocus(object sender, RoutedEventArgs e)
            {
                // The name is applied on every focus loss, even when it is unchanged, and the
                // sidebar is rebuilt afterwards.
                Owner.SetLayerName(Element, NameBox.Text);
                Owner.RebuildSidebar();
            }

            internal void OnNameBoxKeyDown(object sender, KeyEventArgs e)
            {
                if (e.Key == Key.Enter)
                {
                    // Enter applies the name and drops keyboard focus, but does not rebuild the
                    // sidebar itself.
                    Owner.SetLayerName(Element, NameBox.Text);
                    Keyboard.ClearFocus();
                    e.Handled = true;
                }
            }

            internal void OnNameDoubleClick(object sender, MouseButtonEventArgs e)
            {
                // Only the second click of a double-click opens the name box. Single clicks are
                // left unhandled, so the event keeps routing.
                if (e.ClickCount != 2)
                {
                    return;
                }
                NameBox.Visibility = Visibility.Visible;
                NameBox.Focus();
                // Selecting all the text lets typing replace the old name outright.
                NameBox.SelectAll();
                e.Handled = true;
            }

            internal void OnLockClick(object sender, RoutedEventArgs e)
            {
                e.Handled = true;
                LauncherElementData data = Element.Tag as LauncherElementData;
                if (data != null)
                {
                    bool locked = !data.IsLocked;
                    // Only the locked flag changes in the snapshot. The lock button's icon and
                    // tooltip are updated in place instead of rebuilding the sidebar.
                    Owner.PushSnapshot(Owner.CaptureElementStyle(Element, data.IsHidden, data.IsLocked, data.IsHidden, locked));
                    Owner.SetElementLocked(Element, locked);
                    LockButton.Content = MainWindow.CreateLockIcon(locked);
                    LockButton.ToolTip = locked ? StringTable.aIx() : StringTable.aIX();
                }
            }

            internal void OnRowMouseDown(object sender, MouseButtonEventArgs e)
            {
                // A press on a button inside the row resets the drag state instead of starting a
                // drag, so pressing the row's own buttons does not begin one.
                if (MainWindow.IsWithinButton(e.OriginalSource as DependencyObject))
                {
                    Owner.ResetDragState();
                    return;
                }
                // Records the drag on the owner: the element, its id, the start point relative to
                // LayerPanel, the panel and this row. isDragMoved stays false until the pointer
                // passes the drag threshold.
                Owner.dragTarget = Element;
                Owner.draggedTag = Data.ElementId;
                Owner.dragStartPoint = e.GetPosition(LayerPanel);
                Owner.dropPanel = LayerPanel;
                Owner.dropTargetBorder = Row;
                Owner.isDragMoved = false;
                // Capturing the mouse makes later moves and the release reach this row even when
                // the pointer leaves it.
                Row.CaptureMouse();
                e.Handled = true;
            }

            internal void OnRowMouseMove(object sender, MouseEventArgs e)
            {
                if (Owner.dragTarget != null && Owner.dropPanel != null && e.LeftButton == MouseButtonState.Pressed)
                {
                    Point position = e.GetPosition(Owner.dropPanel);
                    // No drag starts while the pointer stays within the system minimum distance on
                    // both axes; moving past either one starts it. With both minimums at 4, a move
                    // of (3, 2) returns and a move of (5, 0) starts the drag. Once isDragMoved is
                    // set, the check is skipped.
                    if (!Owner.isDragMoved && Math.Abs(position.X - Owner.dragStartPoint.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(position.Y - Owner.dragStartPoint.Y) < SystemParameters.MinimumVerticalDragDistance)
                    {
                        return;
                    }
                    Owner.isDragMoved = true;
                    // The dragged row is dimmed to 0.45 opacity while the owner updates the drop
                    // position.
                    Row.Opacity = 0.45;
                    Owner.UpdateDropPosition(Owner.dropPanel, position);
                    e.Handled = true;
                }
            }

            internal void OnRowMouseUp(object sender, MouseButtonEventArgs e)
            {
                // A release is ignored when it lands over a button, when no drag target is set, or
                // when the drag began on a different row, because dropTargetBorder holds the row
                // that started it.
                if (MainWindow.IsWithinButton(e.OriginalSource as DependencyObject) || Owner.dropTargetBorder != Row || Owner.dragTarget == null)
                {
                    return;
                }
                Row.ReleaseMouseCapture();
                // Capture is released before EndDrag runs. The position is measured against the
                // recorded drop panel, or against this row's LayerPanel when none was recorded.
                Owner.EndDrag(Row, e.GetPosition(Owner.dropPanel ?? LayerPanel));
                e.Handled = true;
            }

            internal void OnRowMouseLeave(object sender, MouseEventArgs e)
            {
                // Leaving the row restores full opacity only on the row that started the drag.
                if (Owner.dropTargetBorder != null && Owner.dropTargetBorder == Row)
                {
                    Row.Opacity = 1d;
                }
            }
        }

        /// <summary>
        /// Holds predicates over the sidebar's borders during a drag. Each one reads the owner's
        /// dropIndicator or dragTarget at the time it is called, not when the context was created.
        /// </summary>
        private sealed class DragContext
        {
            public MainWindow Owner;
            public Border ExcludedBorder;

            internal bool IsLayerRow(Border border)
            {
                // A layer row is any border other than the drop indicator whose Tag is a
                // FrameworkElement.
                return border != Owner.dropIndicator && border.Tag is FrameworkElement;
            }

            internal bool IsOtherThanDragTarget(Border border)
            {
                FrameworkElement element = border.Tag as FrameworkElement;
                // A border whose Tag is not a FrameworkElement fails both this test and
                // IsDragTarget.
                return element != null && element != Owner.dragTarget;
            }

            internal bool IsDragTarget(Border border)
            {
                FrameworkElement element = border.Tag as FrameworkElement;
                return element != null && element == Owner.dragTarget;
            }

            internal bool IsNotExcluded(Border border)
            {
                return border != ExcludedBorder;
            }
        }

        private sealed class ZOrderState
        {
            public List<FrameworkElement> Order;

            internal bool IsOutOfPlace(FrameworkElement element, int index)
            {
                // Compares by reference against the element expected at index in Order. An index
                // outside Order throws ArgumentOutOfRangeException.
                return element != Order[index];
            }
        }

        private sealed class NameMatcher
        {
            public string ElementId;

            internal bool Matches(FrameworkElement element)
            {
                LauncherElementData data = element.Tag as LauncherElementData;
                // Matching is ordinal and case-sensitive, and an element whose Tag is not
                // LauncherElementData never matches.
                return data != null && string.Equals(data.ElementId, ElementId, StringComparison.Ordinal);
            }
        }

        private sealed class FreeSlotFinder
        {
            public int ServerCount;

            internal int GetServerIndex(LauncherElementData data)
            {
                // Clamps the stored index into the range 0 to ServerCount - 1: with ServerCount 3,
                // index 5 gives 2 and index -1 gives 0. ServerCount must be at least 1, because
                // Math.Clamp throws when the minimum exceeds the maximum.
                return Math.Clamp(data.ButtonServerIndex, 0, ServerCount - 1);
            }
        }

        private sealed class ElementFilter
        {
            public FrameworkElement Excluded;

            internal bool IsOther(FrameworkElement element)
            {
                return element != Excluded;
            }
        }

        private sealed class PresetMenuHandler
        {
            public PendingOperation Operation;
            public MainWindow Owner;

            internal void OnClick(object sender, RoutedEventArgs e)
            {
                // When the menu item is clicked, the width and height carried by Operation are
                // applied as the canvas size.
                Owner.SetCanvasSize(Operation.Width, Operation.Height);
            }
        }

        private sealed class AssetTileHandlers
        {
            public MainWindow Owner;
            public string AssetPath;
            public Border Tile;

            internal void OnMouseDown(object sender, MouseButtonEventArgs e)
            {
                // A double-click inserts the asset through InsertFiles at the fixed point (100,
                // 100).
                if (e.ClickCount == 2)
                {
                    Owner.InsertFiles(new[] { AssetPath }, new Point(100d, 100d));
                }
            }

            internal void OnMouseMove(object sender, MouseEventArgs e)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // While the left button is held, any move starts a copy drag that carries the
                    // path as a one-item FileDrop array. DoDragDrop does not return until the drop
                    // ends.
                    DragDrop.DoDragDrop(Tile, new DataObject(DataFormats.FileDrop, new string[] { AssetPath }), DragDropEffects.Copy);
                }
            }
        }

        private sealed class AssetInsertActions
        {
            public MainWindow Owner;
            public string AssetPath;

            internal void InsertImage()
            {
                // Inserts the asset at 100 by 100 as an Image through AddImage.
                // InsertAtDefaultSize uses the same size and type but goes through AddMedia.
                Owner.imageTool.AddImage(AssetPath, 100d, 100d, LauncherElementType.Image);
            }

            internal void SendToClipboard()
            {
                // Nothing here uses the clipboard; the path goes to the background tool as a new
                // background.
                Owner.backgroundTool.AddBackground(AssetPath);
            }

            internal void InsertAtDefaultSize()
            {
                Owner.imageTool.AddMedia(AssetPath, 100d, 100d, LauncherElementType.Image);
            }

            internal void InsertSmall()
            {
                // The only insert here that uses the Logo type, at 60 by 40.
                Owner.imageTool.AddImage(AssetPath, 60d, 40d, LauncherElementType.Logo);
            }

            internal void InsertFullSize()
            {
                // Inserts the asset as an Image at 980 by 620.
                Owner.imageTool.AddImage(AssetPath, 980d, 620d, LauncherElementType.Image);
            }

            internal void InsertProgress()
            {
                Owner.progressController.AddFileProgressElement(AssetPath, StringTable.IF());
            }

            internal void InsertWithMarquee()
            {
                // Adds the path as a video at 120 by 120.
                Owner.videoTool.AddVideo(AssetPath, 120d, 120d);
            }

            internal void InsertAligned()
            {
                Owner.soundTool.AddSound(AssetPath, StringTable.Wz(), true, true, false, null, 1d, 40d, 40d);
            }
        }

        private sealed class ActionClickHandler
        {
            public Action Callback;

            internal void OnClick(object sender, RoutedEventArgs e)
            {
                // Adapts an Action to a routed click handler. A null Callback throws
                // NullReferenceException when the click fires.
                Callback.Invoke();
            }
        }

        private sealed class ExcludedListFilter
        {
            public List<FrameworkElement> Elements;

            internal bool IsNotListed(FrameworkElement element)
            {
                // IndexOf scans the list, so filtering n elements against m listed ones costs up
                // to n times m comparisons.
                return Elements.IndexOf(element) < 0;
            }
        }

        private sealed class RemainingListFilter
        {
            public List<FrameworkElement> Elements;

            internal bool IsNotListed(FrameworkElement element)
            {
                // Same test as ExcludedListFilter, run over its own list.
                return Elements.IndexOf(element) < 0;
            }
        }

        private sealed class DetailsRefreshContext
        {
            public MainWindow Owner;
            public LauncherElementData Data;

            internal void Refresh()
            {
                // Refreshes the shared property panel, passing the text A gives for hi() with the
                // current language and the data's type.
                Owner.ApplyCommonPropertyPanel(Owner.GetAppSettings().A(StringTable.hi(), Owner.GetCurrentLanguage()), Data.Type);
            }
        }

        /// <summary>
        /// Holds the full text toolbar's actions for one element. The panel-opening actions leave
        /// resize mode first, except ShowEffects, while the font size, style, decoration, case and
        /// alignment actions change the element directly.
        /// </summary>
        private sealed class TextDetailsHandlers
        {
            public MainWindow Owner;
            public FrameworkElement Element;
            public Button SpacingButton;
            public Button OpacityButton;

            internal void ShowFont()
            {
                Owner.ExitResizeMode();
                new TextFontPanel(Owner).Show(Element);
            }

            internal void DecreaseFontSize()
            {
                // Font size moves by 1 per call: down here and up in IncreaseFontSize.
                Owner.AdjustFontSize(Element, -1d);
            }

            internal void IncreaseFontSize()
            {
                Owner.AdjustFontSize(Element, 1d);
            }

            internal void ShowColor()
            {
                Owner.ExitResizeMode();
                new TextColorPanel(Owner).BuildColorPicker(Element);
            }

            internal void ApplyPrimaryStyle()
            {
                Owner.ApplyFontStyle(Element, StringTable.Cm());
            }

            internal void ApplySecondaryStyle()
            {
                Owner.ApplyFontStyle(Element, StringTable.Cn());
            }

            internal void ToggleUnderline()
            {
                // The bool picks the decoration: true here and false in ToggleStrikethrough.
                Owner.ApplyTextDecoration(Element, true);
            }

            internal void ToggleStrikethrough()
            {
                Owner.ApplyTextDecoration(Element, false);
            }

            internal void ToggleCase()
            {
                Owner.ToggleTextCase(Element);
            }

            internal void Align()
            {
                Owner.ApplyTextAlignment(Element);
            }

            internal void ShowSpacing()
            {
                Owner.ExitResizeMode();
                Owner.ShowSpacingPopup(Element, SpacingButton);
            }

            internal void ShowOpacity()
            {
                Owner.ExitResizeMode();
                Owner.ShowOpacityPopup(Element, OpacityButton);
            }

            internal void ShowEffects()
            {
                new TextEffectPanel(Owner).BuildPanel(Element);
            }

            internal void ShowMotion()
            {
                Owner.ExitResizeMode();
                new TextMotionPanel(Owner).Populate(Element);
            }
        }

        private sealed class CardDetailsHandlers
        {
            public MainWindow Owner;
            public FrameworkElement Element;
            public LauncherElementData Data;
            public Button ArrangeButton;

            internal void EditElement()
            {
                Owner.imageTool.ShowMediaPropertyPanel(Element, Data);
            }

            internal void Refresh()
            {
                Owner.ApplyCommonPropertyPanel(Owner.GetAppSettings().A(StringTable.GK(), Owner.GetCurrentLanguage()), Data.Type);
            }

            internal void ShowArrange()
            {
                // Clicking the arrange button and hovering over it both open the same popup
                // against ArrangeButton.
                Owner.ShowArrangePopup(Element, ArrangeButton);
            }

            internal void OnArrangeMouseEnter(object sender, MouseEventArgs e)
            {
                Owner.ShowArrangePopup(Element, ArrangeButton);
            }

            internal void ShowMotion()
            {
                new TextMotionPanel(Owner).Populate(Element);
            }
        }

        private sealed class MediaDetailsHandlers
        {
            public MainWindow Owner;
            public FrameworkElement Element;
            public LauncherElementData Data;

            /// <summary>
            /// EditMedia1 through EditMedia6 all call PickAndReplaceImage with the same element and
            /// data, so each of them behaves the same.
            /// </summary>
            internal void EditMedia1()
            {
                Owner.imageTool.PickAndReplaceImage(Element, Data);
            }

            internal void EditMedia2()
            {
                Owner.imageTool.PickAndReplaceImage(Element, Data);
            }

            internal void EditMedia3()
            {
                Owner.imageTool.PickAndReplaceImage(Element, Data);
            }

            internal void EditMedia4()
            {
                Owner.imageTool.PickAndReplaceImage(Element, Data);
            }

            internal void EditMedia5()
            {
                Owner.imageTool.PickAndReplaceImage(Element, Data);
            }

            internal void EditMedia6()
            {
                Owner.imageTool.PickAndReplaceImage(Element, Data);
            }

            internal void Refresh()
            {
                // Uses the same hi() key as DetailsRefreshContext; CardDetailsHandlers uses GK()
                // instead.
                Owner.ApplyCommonPropertyPanel(Owner.GetAppSettings().A(StringTable.hi(), Owner.GetCurrentLanguage()), Data.Type);
            }
        }

        /// <summary>
        /// Holds the summary details panel's actions, which forward to buttonManager panels.
        /// ShortDetailsHandlers offers the same primary, compact and tertiary actions but not the
        /// secondary and quaternary ones.
        /// </summary>
        private sealed class SummaryDetailsHandlers
        {
            public MainWindow Owner;
            public FrameworkElement Element;

            internal void RunPrimary()
            {
                Owner.buttonManager.ShowEditVisualPanel(Element);
            }

            internal void EnterCompactMode()
            {
                // compactMode is set before the text panel is shown and the details are rebuilt
                // for the element. ExitCompactMode in CompactTextDetailsHandlers reverses this in
                // the same order, showing the edit-visual panel instead.
                Owner.compactMode = true;
                Owner.buttonManager.ShowTextPanel(Element);
                Owner.BuildDetails(Element);
            }

            internal void RunSecondary()
            {
                Owner.buttonManager.ShowSettingsPanel(Element);
            }

            internal void RunTertiary()
            {
                Owner.buttonManager.ShowEffectPanel(Element);
            }

            internal void RunQuaternary()
            {
                Owner.buttonManager.ShowLayoutPanel(Element);
            }
        }

        private sealed class ShortDetailsHandlers
        {
            public MainWindow Owner;
            public FrameworkElement Element;

            internal void RunPrimary()
            {
                Owner.buttonManager.ShowEditVisualPanel(Element);
            }

            internal void EnterCompactMode()
            {
                Owner.compactMode = true;
                Owner.buttonManager.ShowTextPanel(Element);
                Owner.BuildDetails(Element);
            }

            internal void RunTertiary()
            {
                Owner.buttonManager.ShowEffectPanel(Element);
            }
        }

        /// <summary>
        /// Holds the text toolbar used in compact mode. It has the same actions as
        /// TextDetailsHandlers except spacing and opacity, none of them leaves resize mode first,
        /// and ExitCompactMode is added.
        /// </summary>
        private sealed class CompactTextDetailsHandlers
        {
            public MainWindow Owner;
            public FrameworkElement Element;

            internal void ShowFont()
            {
                new TextFontPanel(Owner).Show(Element);
            }

            internal void DecreaseFontSize()
            {
                Owner.AdjustFontSize(Element, -1d);
            }

            internal void IncreaseFontSize()
            {
                Owner.AdjustFontSize(Element, 1d);
            }

            internal void ShowColor()
            {
                new TextColorPanel(Owner).BuildColorPicker(Element);
            }

            internal void ApplyPrimaryStyle()
            {
                Owner.ApplyFontStyle(Element, StringTable.Cm());
            }

            internal void ApplySecondaryStyle()
            {
                Owner.ApplyFontStyle(Element, StringTable.Cn());
            }

            internal void ToggleUnderline()
            {
                Owner.ApplyTextDecoration(Element, true);
            }

            internal void ToggleStrikethrough()
            {
                Owner.ApplyTextDecoration(Element, false);
            }

            internal void ToggleCase()
            {
                Owner.ToggleTextCase(Element);
            }

            internal void Align()
            {
                Owner.ApplyTextAlignment(Element);
            }

            internal void ShowEffects()
            {
                new TextEffectPanel(Owner).BuildPanel(Element);
            }

            internal void ShowMotion()
            {
                new TextMotionPanel(Owner).Populate(Element);
            }

            internal void ExitCompactMode()
            {
                Owner.compactMode = false;
                Owner.buttonManager.ShowEditVisualPanel(Element);
                Owner.BuildDetails(Element);
            }
        }

        private sealed class ButtonClickHandler
        {
            public Action Callback;

            /// <summary>
            /// Same adapter as ActionClickHandler: a null Callback throws when the click fires.
            /// </summary>
            internal void OnClick(object sender, RoutedEventArgs e)
            {
                Callback.Invoke();
            }
        }

        private sealed class ValueBoxContext
        {
            public MainWindow Owner;
            public FrameworkElement Element;
            public TextBox ValueBox;

            /// <summary>
            /// The font size is read from the box text both on focus loss and on Enter. Enter keeps
            /// focus in the box, so a later focus loss applies the same text again.
            /// </summary>
            internal void OnLostFocus(object sender, RoutedEventArgs e)
            {
                Owner.ApplyFontSizeText(Element, ValueBox.Text);
            }

            internal void OnKeyDown(object sender, KeyEventArgs e)
            {
                if (e.Key == Key.Enter)
                {
                    Owner.ApplyFontSizeText(Element, ValueBox.Text);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Values after Pan are implicit and count on from 1: Artboard is 2, LauncherSurface is 3,
        /// and so on up to Background at 8.
        /// </summary>
        private enum EditorMode
        {
            Select = 0,
            Pan = 1,
            Artboard,
            LauncherSurface,
            SettingsSurface,
            Selection,
            Layout,
            Canvas,
            Background,
        }

        /// <summary>
        /// Static delegate slots shared by every MainWindow instance. As static fields they start
        /// out null until something assigns them.
        /// </summary>
        private static class PredicateCache
        {
            public static Func<FrameworkElement, bool> ElementFilter1;
            public static Func<FrameworkElement, bool> ElementFilter2;
            public static Predicate<FrameworkElement> ElementMatch;
            public static Func<FrameworkElement, double> ElementValue1;
            public static Func<FrameworkElement, double> ElementValue2;
            public static Func<string, bool> TextFilter1;
            public static Func<string, bool> TextFilter2;
            public static Func<string, bool> TextFilter3;
            public static Func<string, bool> TextFilter4;
            public static Func<string, bool> TextFilter5;
            public static Func<string, bool> TextFilter6;
        }

        /// <summary>
        /// StyleA, StyleB and StyleC continue the numbering as 3, 4 and 5.
        /// </summary>
        private enum ActiveDragState
        {
            None = 0,
            Move = 1,
            Resize = 2,
            StyleA,
            StyleB,
            StyleC,
        }

        /// <summary>
        /// Handle positions run clockwise from TopLeft at 1 to Left at 8, with None at 0 meaning no
        /// handle.
        /// </summary>
        private enum HandlePosition
        {
            None = 0,
            TopLeft = 1,
            Top = 2,
            TopRight = 3,
            Right = 4,
            BottomRight = 5,
            Bottom = 6,
            BottomLeft = 7,
            Left = 8,
        }
    }
}
