/*
 * Keeps website overlay windows lined up over the launcher window, and declares the small data
 * holders and user32 calls the launcher uses. Each website element gets its own borderless,
 * transparent window that hosts a WebBrowser and is left out of the taskbar. It stays at 1×1
 * pixels with zero opacity until its page has loaded, then takes the element's rectangle scaled
 * into device pixels. The window procedure drives placement: WM_MOVING moves the overlays to the
 * proposed rectangle while the launcher is being moved, and WM_MOVE and WM_WINDOWPOSCHANGED place
 * them from the owner's client area. BeginWindowDrag and EndWindowDrag bracket a drag by
 * suspending redraw in the overlays and video hosts, then placing the overlays again.
 */
using Microsoft.Win32;
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Resources;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shell;
using System.Windows.Threading;
using System.Xml.Linq;
using AppBrushes = System.Windows.Media.Brushes;
using AppButton = System.Windows.Controls.Button;
using AppColor = System.Windows.Media.Color;
using AppGeometry = System.Windows.Media.Geometry;
using AppMessageBox = System.Windows.MessageBox;
using AppMouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using AppPath = System.Windows.Shapes.Path;
using AppUserControl = System.Windows.Controls.UserControl;
using AppMouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace LauncherRuntime472
{
    public partial class LauncherWindow : Window
    {
        /// <summary>
        /// Two flags, one for the game and one for the launcher; both start false.
        /// </summary>
        private sealed class UpdateStateResult
        {
            public bool GameUpdateRequired;
            public bool LauncherUpdateRequired;
        }

        private sealed class DesktopShortcutPromptDecision
        {
            public bool Accepted;
            public bool DontAskAgain;
        }

        private sealed class LanguageEntry
        {
            public string Code { get; set; }
            public string Text { get; set; }
            public string Id { get; set; }
        }

        private sealed class LanguagePart
        {
            public string Code { get; set; }
            public string Text { get; set; }
        }

        /// <summary>
        /// Each option is held as a string, and the defaults set here apply until they are
        /// overwritten.
        /// </summary>
        private sealed class LauncherOptionState
        {
            public string DevModeIndex = "0";
            public string WindowMode = "1";
            public string Id = string.Empty;
            public string Lang = "1";
            public string Fps60 = "0";
            public string Version = "1.0.0.0";
            public string HideGameToTray = "0";
            public string Camera3D = "0";
            public string DesktopShortcutPromptSuppressed = "0";
        }

        /// <summary>
        /// Bundles the options being edited with the settings dialog and its input controls, so the
        /// dialog's code can reach them through one object.
        /// </summary>
        private sealed class SettingsDialogContext
        {
            public LauncherOptionState Options;
            public Window Dialog;
            public System.Windows.Controls.TextBox AccountBox;
            public System.Windows.Controls.ComboBox ResolutionBox;
            public System.Windows.Controls.ComboBox LanguageBox;
            public System.Windows.Controls.WrapPanel LanguageChecks;
            public bool UseSingleLanguageMode;
            public System.Windows.Controls.CheckBox WindowModeBox;
            public System.Windows.Controls.CheckBox Fps60Box;
            public System.Windows.Controls.CheckBox HideGameBox;
            public System.Windows.Controls.CheckBox Camera3DBox;
        }

        /// <summary>
        /// Holds the WPF elements built for one progress bar, together with the percent, status
        /// text and completion flag it last showed.
        /// </summary>
        private sealed class ProgressVisual
        {
            public ElementData Item;
            public Border Host;
            public Border Track;
            public Border ClipBorder;
            public Grid FillHost;
            public Border Fill;
            public Canvas EffectCanvas;
            public System.Windows.Controls.TextBlock InsideCombinedText;
            public System.Windows.Controls.TextBlock InsideStatusText;
            public System.Windows.Controls.TextBlock InsidePercentText;
            public Border ExternalTextHost;
            public System.Windows.Controls.TextBlock ExternalStatusText;
            public double CurrentPercent;
            public bool IsCompleted;
            public string CurrentStatusText;
        }

        /// <summary>
        /// A top-level window is used rather than an element inside the launcher, and it is placed
        /// with SetWindowPos in device pixels. The last requested bounds are kept so a page that
        /// finishes loading can be shown at the right place.
        /// </summary>
        private sealed class WebsiteOverlayWindow : Window
        {
            private readonly ElementData _item;
            private readonly System.Windows.Controls.WebBrowser _browser;
            /// <summary>
            /// Native handle, created on demand by EnsureHandle and zero until then.
            /// </summary>
            private IntPtr _handle;
            /// <summary>
            /// Records whether redraw is currently suspended, so WM_SETREDRAW is sent only when the
            /// state actually changes.
            /// </summary>
            private bool _isInteractivePerformanceMode;
            /// <summary>
            /// False from the start of each navigation until its LoadCompleted. While it is false,
            /// ApplyDeviceBounds only parks the window.
            /// </summary>
            private bool _isContentReady;
            /// <summary>
            /// _hasLastDeviceBounds tells a stored empty Rect apart from no bounds at all. The
            /// stored owner and bounds are replayed when a navigation starts or finishes.
            /// </summary>
            private bool _hasLastDeviceBounds;
            private Rect _lastDeviceBounds;
            private Window _lastOwner;

            public WebsiteOverlayWindow(ElementData item)
            {
                _item = item;
                ShowInTaskbar = false;
                WindowStyle = WindowStyle.None;
                ResizeMode = ResizeMode.NoResize;
                // Fully transparent at first; only ApplyDeviceBounds with ready content raises it
                // to 1.
                Opacity = 0.0;
                Background = System.Windows.Media.Brushes.Transparent;

                _browser = BuildBrowser(item, this);
                Content = new System.Windows.Controls.Border
                {
                    Background = System.Windows.Media.Brushes.Transparent,
                    Child = _browser
                };
            }

            /// <summary>
            /// The browser starts hidden. Its Navigating and LoadCompleted events toggle both the
            /// browser and the window's ready state.
            /// </summary>
            private static System.Windows.Controls.WebBrowser BuildBrowser(ElementData item, WebsiteOverlayWindow window)
            {
                var browser = new System.Windows.Controls.WebBrowser
                {
                    Visibility = Visibility.Hidden
                };

                // Every navigation, not only the first one, hides the page again until the new
                // content loads.
                browser.Navigating += delegate
                {
                    browser.Visibility = Visibility.Hidden;
                    window.MarkNavigationStarted();
                };
                browser.LoadCompleted += delegate
                {
                    browser.Visibility = Visibility.Visible;
                    window.MarkContentReady();
                };

                // A null or malformed WebsiteUrl makes the Uri constructor throw. The browser is
                // then returned with no source, and without a navigation no LoadCompleted arrives,
                // so it stays hidden.
                try
                {
                    browser.Source = new Uri(item.WebsiteUrl);
                }
                catch
                {
                }

                return browser;
            }

            /// <summary>
            /// First tries the owner's real client area from user32 to find the item's device-pixel
            /// rectangle. If that query fails, it falls back to WPF's PointToScreen.
            /// </summary>
            public void UpdateBounds(Window owner)
            {
                EnsureHandle();
                var ownerHandle = new System.Windows.Interop.WindowInteropHelper(owner).Handle;
                if (ownerHandle == IntPtr.Zero)
                {
                    // Forces the owner's HWND to exist so the client-area query can work even
                    // before the owner is shown.
                    ownerHandle = new System.Windows.Interop.WindowInteropHelper(owner).EnsureHandle();
                }

                Rect itemBounds;
                if (TryGetOwnerClientItemBounds(ownerHandle, GetLogicalWidth(owner), GetLogicalHeight(owner), out itemBounds))
                {
                    ApplyDeviceBounds(owner, itemBounds);
                    return;
                }

                ApplyDeviceBounds(owner, GetFallbackItemBounds(owner));
            }

            /// <summary>
            /// Offsets the element's unscaled X, Y and size from the given origin. It passes this
            /// overlay, not the launcher, as the reference window for the device-to-logical
            /// conversion.
            /// </summary>
            public void UpdateBounds(Rect ownerScreenBounds)
            {
                ApplyDeviceBounds(this, new Rect(
                    ownerScreenBounds.Left + _item.X,
                    ownerScreenBounds.Top + _item.Y,
                    Math.Max(1, _item.Width),
                    Math.Max(1, _item.Height)));
            }

            /// <summary>
            /// Uses the owner's rectangle as it is mid-move; the scale is its device size divided
            /// by the owner's logical size.
            /// </summary>
            public void UpdateDragPosition(Window owner, Rect ownerScreenBounds)
            {
                EnsureHandle();
                var ownerLogicalWidth = GetLogicalWidth(owner);
                var ownerLogicalHeight = GetLogicalHeight(owner);
                // Example: a logical width of 800 with bounds 1200 wide gives scaleX 1.5, so an
                // item at X=100 lands 150 pixels right of bounds.Left.
                var scaleX = ownerLogicalWidth > 0 ? ownerScreenBounds.Width / ownerLogicalWidth : 1.0;
                var scaleY = ownerLogicalHeight > 0 ? ownerScreenBounds.Height / ownerLogicalHeight : 1.0;

                ApplyDeviceBounds(owner, new Rect(
                    ownerScreenBounds.Left + (_item.X * scaleX),
                    ownerScreenBounds.Top + (_item.Y * scaleY),
                    Math.Max(1, _item.Width * scaleX),
                    Math.Max(1, _item.Height * scaleY)));
            }

            /// <summary>
            /// Stores the request before anything else, so a later MarkContentReady or
            /// MarkNavigationStarted can replay it even if the window is still hidden now.
            /// </summary>
            private void ApplyDeviceBounds(Window owner, Rect deviceBounds)
            {
                _lastOwner = owner;
                _lastDeviceBounds = deviceBounds;
                _hasLastDeviceBounds = true;

                if (!_isContentReady)
                {
                    HideAtPendingBounds(owner, deviceBounds);
                    return;
                }

                // Sets WPF's Left, Top, Width and Height in logical units so WPF's own record of
                // the window matches, then SetWindowPos places it in exact device pixels.
                var logicalBounds = TransformDeviceBoundsToLogical(owner, deviceBounds);
                Opacity = 1.0;
                Left = logicalBounds.Left;
                Top = logicalBounds.Top;
                Width = Math.Max(1, logicalBounds.Width);
                Height = Math.Max(1, logicalBounds.Height);

                // Math.Round rounds half to even. For example, bounds of (150.5, 80.6, 0.3, 200)
                // give x=150, y=81, width 1 after the clamp, and height 200.
                var x = (int)Math.Round(deviceBounds.Left);
                var y = (int)Math.Round(deviceBounds.Top);
                var width = Math.Max(1, (int)Math.Round(deviceBounds.Width));
                var height = Math.Max(1, (int)Math.Round(deviceBounds.Height));
                // The flags leave the z-order and activation unchanged, so the launcher keeps
                // focus. SWP_ASYNCWINDOWPOS lets the request be posted to the window's thread
                // rather than waited on.
                NativeMethods.SetWindowPos(
                    _handle,
                    IntPtr.Zero,
                    x,
                    y,
                    width,
                    height,
                    NativeMethods.SWP_NOZORDER | NativeMethods.SWP_NOACTIVATE | NativeMethods.SWP_ASYNCWINDOWPOS);
            }

            /// <summary>
            /// Moves the window to the target's top-left corner but shrinks it to 1×1 at zero
            /// opacity, so nothing shows while the page loads.
            /// </summary>
            private void HideAtPendingBounds(Window owner, Rect deviceBounds)
            {
                var logicalBounds = TransformDeviceBoundsToLogical(owner, deviceBounds);
                Opacity = 0.0;
                Left = logicalBounds.Left;
                Top = logicalBounds.Top;
                Width = 1;
                Height = 1;
                NativeMethods.SetWindowPos(
                    _handle,
                    IntPtr.Zero,
                    (int)Math.Round(deviceBounds.Left),
                    (int)Math.Round(deviceBounds.Top),
                    1,
                    1,
                    NativeMethods.SWP_NOZORDER | NativeMethods.SWP_NOACTIVATE | NativeMethods.SWP_ASYNCWINDOWPOS);
            }

            /// <summary>
            /// Called from the browser's Navigating handler. It re-hides the window at the last
            /// known position, if there is one.
            /// </summary>
            private void MarkNavigationStarted()
            {
                _isContentReady = false;
                if (_lastOwner != null && _hasLastDeviceBounds)
                {
                    HideAtPendingBounds(_lastOwner, _lastDeviceBounds);
                }
            }

            /// <summary>
            /// The reveal is deferred at Loaded priority, so it runs after pending work at higher
            /// dispatcher priorities, including rendering, that follows the browser becoming
            /// visible.
            /// </summary>
            private void MarkContentReady()
            {
                _isContentReady = true;
                if (_lastOwner != null && _hasLastDeviceBounds)
                {
                    Dispatcher.BeginInvoke(new Action(delegate
                    {
                        ApplyDeviceBounds(_lastOwner, _lastDeviceBounds);
                    }), DispatcherPriority.Loaded);
                }
            }

            /// <summary>
            /// PointToScreen returns device pixels directly, so the rectangle it builds needs no
            /// further scaling.
            /// </summary>
            private Rect GetFallbackItemBounds(Window owner)
            {
                var topLeft = owner.PointToScreen(new System.Windows.Point(_item.X, _item.Y));
                var bottomRight = owner.PointToScreen(new System.Windows.Point(_item.X + _item.Width, _item.Y + _item.Height));
                return new Rect(topLeft, bottomRight);
            }

            /// <summary>
            /// When the owner has no PresentationSource yet, the device values are returned as they
            /// are, which means a 1:1 scale. At 150% DPI, TransformFromDevice maps a device point
            /// (300,150) to the logical point (200,100).
            /// </summary>
            private Rect TransformDeviceBoundsToLogical(Window owner, Rect deviceBounds)
            {
                var source = System.Windows.PresentationSource.FromVisual(owner);
                if (source == null || source.CompositionTarget == null)
                {
                    return deviceBounds;
                }

                var topLeft = source.CompositionTarget.TransformFromDevice.Transform(new System.Windows.Point(deviceBounds.Left, deviceBounds.Top));
                var bottomRight = source.CompositionTarget.TransformFromDevice.Transform(new System.Windows.Point(deviceBounds.Right, deviceBounds.Bottom));
                return new Rect(topLeft, bottomRight);
            }

            /// <summary>
            /// Fails when there is no handle, when a user32 call fails, or when the client area has
            /// zero size. The client origin comes from ClientToScreen on the point (0,0).
            /// </summary>
            private bool TryGetOwnerClientItemBounds(IntPtr ownerHandle, double ownerWidth, double ownerHeight, out Rect itemBounds)
            {
                itemBounds = new Rect();
                NativeMethods.RECT clientRect;
                if (ownerHandle == IntPtr.Zero || !NativeMethods.GetClientRect(ownerHandle, out clientRect))
                {
                    return false;
                }

                var deviceWidth = clientRect.Right - clientRect.Left;
                var deviceHeight = clientRect.Bottom - clientRect.Top;
                if (deviceWidth <= 0 || deviceHeight <= 0)
                {
                    return false;
                }

                var clientOrigin = new NativeMethods.POINT();
                if (!NativeMethods.ClientToScreen(ownerHandle, ref clientOrigin))
                {
                    return false;
                }

                // deviceWidth is an int, but dividing by a double gives a fractional scale.
                // Example: a client area 1200 pixels wide over a logical width of 800 gives 1.5.
                var scaleX = ownerWidth > 0 ? deviceWidth / ownerWidth : 1.0;
                var scaleY = ownerHeight > 0 ? deviceHeight / ownerHeight : 1.0;
                itemBounds = new Rect(
                    clientOrigin.X + (_item.X * scaleX),
                    clientOrigin.Y + (_item.Y * scaleY),
                    Math.Max(1, _item.Width * scaleX),
                    Math.Max(1, _item.Height * scaleY));
                return true;
            }

            /// <summary>
            /// When the launcher's DPI bypass is active, the design width is used as the logical
            /// width instead of the measured one.
            /// </summary>
            private static double GetLogicalWidth(Window owner)
            {
                var launcher = owner as LauncherWindow;
                if (launcher != null && launcher.IsWindowsDpiBypassActive())
                {
                    return launcher._designWindowWidth;
                }

                return GetPositiveFinite(owner.ActualWidth, owner.Width, 1);
            }

            private static double GetLogicalHeight(Window owner)
            {
                var launcher = owner as LauncherWindow;
                if (launcher != null && launcher.IsWindowsDpiBypassActive())
                {
                    return launcher._designWindowHeight;
                }

                return GetPositiveFinite(owner.ActualHeight, owner.Height, 1);
            }

            /// <summary>
            /// Returns the first value that is a positive finite number. ActualWidth is 0 before
            /// layout and Width is NaN when unset, so in that case both fall through to 1.
            /// </summary>
            private static double GetPositiveFinite(params double[] values)
            {
                for (var i = 0; i < values.Length; i++)
                {
                    var value = values[i];
                    if (!double.IsNaN(value) && !double.IsInfinity(value) && value > 0)
                    {
                        return value;
                    }
                }

                return 1;
            }

            /// <summary>
            /// Any call with no HWND, or one that asks for the current state, does nothing.
            /// </summary>
            public void SetInteractivePerformanceMode(bool enabled)
            {
                EnsureHandle();
                if (_handle == IntPtr.Zero || _isInteractivePerformanceMode == enabled)
                {
                    return;
                }

                _isInteractivePerformanceMode = enabled;
                // WM_SETREDRAW takes 0 to stop redrawing and 1 to resume, so enabling this mode
                // freezes the overlay's painting.
                NativeMethods.SendMessage(_handle, NativeMethods.WM_SETREDRAW, enabled ? IntPtr.Zero : new IntPtr(1), IntPtr.Zero);

                if (!enabled)
                {
                    // After redraw resumes, the whole window, its child windows and its frame are
                    // invalidated and erased so stale content gets repainted.
                    NativeMethods.RedrawWindow(
                        _handle,
                        IntPtr.Zero,
                        IntPtr.Zero,
                        NativeMethods.RDW_INVALIDATE | NativeMethods.RDW_ERASE | NativeMethods.RDW_ALLCHILDREN | NativeMethods.RDW_FRAME);
                }
            }

            /// <summary>
            /// Creates the HWND without showing the window, so SetWindowPos has a handle to act on
            /// before Show is called.
            /// </summary>
            private void EnsureHandle()
            {
                if (_handle != IntPtr.Zero)
                {
                    return;
                }

                _handle = new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle();
            }

            /// <summary>
            /// Each step has its own try, so a failure in one does not stop the rest. The page is
            /// navigated to about:blank before the window closes.
            /// </summary>
            public void CloseImmediately()
            {
                try
                {
                    Hide();
                }
                catch
                {
                }

                try
                {
                    _browser.Source = new Uri("about:blank");
                }
                catch
                {
                }

                try
                {
                    Close();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// POINT and RECT repeat the Win32 structs as sequential int fields, matching what
        /// GetClientRect, ClientToScreen and the WM_MOVING lParam use.
        /// </summary>
        private static class NativeMethods
        {
            public static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
            public static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);

            public const uint SWP_NOSIZE = 0x0001;
            public const uint SWP_NOMOVE = 0x0002;
            public const uint SWP_NOZORDER = 0x0004;
            public const uint SWP_NOACTIVATE = 0x0010;
            public const uint SWP_SHOWWINDOW = 0x0040;
            public const uint SWP_ASYNCWINDOWPOS = 0x4000;
            public const uint RDW_INVALIDATE = 0x0001;
            public const uint RDW_ERASE = 0x0004;
            public const uint RDW_ALLCHILDREN = 0x0080;
            public const uint RDW_FRAME = 0x0400;
            public const int SW_RESTORE = 9;
            public const int WM_MOVE = 0x0003;
            public const int WM_WINDOWPOSCHANGED = 0x0047;
            public const int WM_MOVING = 0x0216;
            public const int WM_DPICHANGED = 0x02E0;
            public const int WM_SETREDRAW = 0x000B;

            [DllImport("user32.dll", SetLastError = true)]
            public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

            [DllImport("user32.dll", SetLastError = true)]
            public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

            [DllImport("user32.dll", SetLastError = true)]
            public static extern bool SetForegroundWindow(IntPtr hWnd);

            [DllImport("user32.dll", SetLastError = true)]
            public static extern bool AllowSetForegroundWindow(int dwProcessId);

            [DllImport("user32.dll", SetLastError = true)]
            public static extern bool GetClientRect(IntPtr hWnd, out RECT lpRect);

            [DllImport("user32.dll", SetLastError = true)]
            public static extern bool ClientToScreen(IntPtr hWnd, ref POINT lpPoint);

            [DllImport("user32.dll", SetLastError = true)]
            public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

            [DllImport("user32.dll", SetLastError = true)]
            public static extern bool RedrawWindow(IntPtr hWnd, IntPtr lprcUpdate, IntPtr hrgnUpdate, uint flags);

            public struct POINT
            {
                public int X;
                public int Y;
            }

            public struct RECT
            {
                public int Left;
                public int Top;
                public int Right;
                public int Bottom;
            }
        }

        /// <summary>
        /// Copies the whole element with X/Y made relative to the bounds origin; width and height
        /// keep their values. Example: X=250 with bounds.X=200 gives X=50.
        /// </summary>
        private static ElementData CloneForRuntimeBounds(ElementData item, Rect bounds)
        {
            var clone = new ElementData();
            // Only public properties that have a setter are copied. Reference-type values are
            // assigned as they are, so the clone shares those objects with the source.
            foreach (System.Reflection.PropertyInfo property in typeof(ElementData).GetProperties().Where(p => p.CanWrite))
                property.SetValue(clone, property.GetValue(item));
            clone.X = item.X - bounds.X;
            clone.Y = item.Y - bounds.Y;
            return clone;
        }

        /// <summary>
        /// A second call during the same drag is ignored. Redraw is frozen in every video host and
        /// overlay, and the pending debounced update is stopped so it cannot fire mid-drag.
        /// </summary>
        private void BeginWindowDrag()
        {
            if (_isDraggingWindow)
            {
                return;
            }

            _isDraggingWindow = true;
            SetVideoInteractivePerformanceMode(true);
            SetWebsiteInteractivePerformanceMode(true);
            // The interval is shortened while dragging; Stop leaves the timer idle until something
            // starts it again.
            _websiteWindowUpdateTimer.Interval = TimeSpan.FromMilliseconds(33);
            _websiteWindowUpdateTimer.Stop();
        }

        /// <summary>
        /// Resumes redraw, restores the 60 ms interval and places the overlays right away at the
        /// window's final position.
        /// </summary>
        private void EndWindowDrag()
        {
            if (!_isDraggingWindow)
            {
                return;
            }

            _isDraggingWindow = false;
            SetVideoInteractivePerformanceMode(false);
            SetWebsiteInteractivePerformanceMode(false);
            _websiteWindowUpdateTimer.Interval = TimeSpan.FromMilliseconds(60);
            UpdateWebsiteWindows();
        }

        /// <summary>
        /// Ignored during a drag. Stopping and then starting restarts the timer's countdown, so a
        /// burst of calls yields a single tick one interval after the last call.
        /// </summary>
        private void ScheduleWebsiteWindowUpdate()
        {
            if (_isDraggingWindow)
            {
                return;
            }

            _websiteWindowUpdateTimer.Stop();
            _websiteWindowUpdateTimer.Start();
        }

        private void SetVideoInteractivePerformanceMode(bool enabled)
        {
            for (var i = 0; i < _videoHosts.Count; i++)
            {
                _videoHosts[i].SetInteractivePerformanceMode(enabled);
            }
        }

        private void SetWebsiteInteractivePerformanceMode(bool enabled)
        {
            for (var i = 0; i < _websiteWindows.Count; i++)
            {
                _websiteWindows[i].SetInteractivePerformanceMode(enabled);
            }
        }

        /// <summary>
        /// Overlays for all website items are created together, and only while the list is empty,
        /// so it is rebuilt only after CloseWebsiteWindows clears it.
        /// </summary>
        private void UpdateWebsiteWindows()
        {
            if (_websiteWindows.Count == 0 && _websiteItems.Count > 0)
            {
                for (var i = 0; i < _websiteItems.Count; i++)
                {
                    _websiteWindows.Add(new WebsiteOverlayWindow(_websiteItems[i]));
                }
            }

            for (var i = 0; i < _websiteWindows.Count; i++)
            {
                var website = _websiteWindows[i];
                // Making the launcher the owner keeps each overlay above it and minimizes the
                // overlays along with it. Bounds are set before Show, so the first appearance is
                // already at the computed place.
                website.Owner = this;
                website.UpdateBounds(this);
                if (!website.IsVisible)
                {
                    website.Show();
                }
            }
        }

        /// <summary>
        /// Same flow as the parameterless overload, but it places the overlays from the owner
        /// rectangle reported mid-move instead of from the owner's client area.
        /// </summary>
        private void UpdateWebsiteWindows(Rect ownerScreenBounds)
        {
            if (_websiteWindows.Count == 0 && _websiteItems.Count > 0)
            {
                for (var i = 0; i < _websiteItems.Count; i++)
                {
                    _websiteWindows.Add(new WebsiteOverlayWindow(_websiteItems[i]));
                }
            }

            for (var i = 0; i < _websiteWindows.Count; i++)
            {
                var website = _websiteWindows[i];
                website.Owner = this;
                website.UpdateDragPosition(this, ownerScreenBounds);
                if (!website.IsVisible)
                {
                    website.Show();
                }
            }
        }

        /// <summary>
        /// Closing failures are swallowed so every overlay gets its turn; the list is cleared
        /// afterwards, which lets UpdateWebsiteWindows recreate the overlays later.
        /// </summary>
        private void CloseWebsiteWindows()
        {
            for (var i = 0; i < _websiteWindows.Count; i++)
            {
                try
                {
                    _websiteWindows[i].CloseImmediately();
                }
                catch
                {
                }
            }

            _websiteWindows.Clear();
        }

        /// <summary>
        /// Never sets handled and always returns zero, so default processing still runs for every
        /// message.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // For WM_MOVING, lParam points to the proposed window RECT in screen coordinates,
                // so the overlays can follow before the move is applied.
                case NativeMethods.WM_MOVING:
                {
                    if (lParam != IntPtr.Zero)
                    {
                        Rect rect;
                        if (TryGetOwnerScreenBounds(lParam, out rect))
                        {
                            UpdateWebsiteWindows(rect);
                        }
                    }
                    break;
                }
                case NativeMethods.WM_MOVE:
                case NativeMethods.WM_WINDOWPOSCHANGED:
                {
                    // During a drag, WM_MOVING already moves the overlays and redraw is frozen, so
                    // these messages are skipped.
                    if (!_isDraggingWindow)
                    {
                        UpdateWebsiteWindows();
                    }
                    break;
                }
                case NativeMethods.WM_DPICHANGED:
                {
                    ApplyWindowsDpiBypassFromSource();
                    break;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Always returns true. Width and height are clamped to at least 1; for example, RECT
        /// (100,50,900,650) gives Rect(100,50,800,600).
        /// </summary>
        private bool TryGetOwnerScreenBounds(IntPtr rectPointer, out Rect bounds)
        {
            bounds = new Rect();
            var rect = (NativeMethods.RECT)Marshal.PtrToStructure(rectPointer, typeof(NativeMethods.RECT));
            bounds = new Rect(
                rect.Left,
                rect.Top,
                Math.Max(1, rect.Right - rect.Left),
                Math.Max(1, rect.Bottom - rect.Top));
            return true;
        }
    }
}
