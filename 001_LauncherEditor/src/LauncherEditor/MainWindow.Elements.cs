/*
 * Fills the details toolbar (DetailPanel inside DetailBorder) with controls for the selected
 * element. BuildDetails clears the panel and then picks one builder by element type, media kind,
 * compact mode and button kind. Each builder creates a handlers object, gives it this window and
 * the element, and wires button clicks to its methods. The builders then append buttons, value
 * boxes and separators in order, usually ending with the info button. The remaining members are
 * shared factories for buttons, small drawn icons and separators.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Launcher;
using LauncherSupport;
using Localization;

namespace LauncherEditor;

public partial class MainWindow
{
    internal void BuildDetails(FrameworkElement? el)
    {
        // The refresh context is only used by the fallback branch below, where its Refresh method
        // becomes the click action of the single generic button.
        var refresh = new DetailsRefreshContext();
        refresh.Owner = this;
        // Returns before anything is cleared if the toolbar parts do not exist, so every builder
        // below can use DetailPanel without a null check.
        if (DetailBorder == null || DetailPanel == null) return;
        DetailPanel.Children.Clear();
        refresh.Data = el?.Tag as LauncherElementData;
        var d = refresh.Data;
        // A null selection, a tag that is not LauncherElementData, or a background element hides
        // the whole toolbar and leaves resize mode.
        if (d == null || IsBackgroundElement(el!)) { DetailBorder.Visibility = Visibility.Collapsed; ExitResizeMode(); return; }
        DetailBorder.Visibility = Visibility.Visible;
        // Text elements are the only branch that does not call ExitResizeMode, so resize mode
        // stays as it was while a text element is selected.
        if (d.Type == LauncherElementType.Text)
        {
            BuildTextDetails(el!, d);
        }
        else if (ImageTool.NormalizeMediaKind(d) == StringTable.GL())
        {
            ExitResizeMode();
            BuildMediaDetails(el!, d);
        }
        else if (d.Type is LauncherElementType.TextBox or LauncherElementType.ComboBox or LauncherElementType.ListView)
        {
            ExitResizeMode();
            BuildCardDetails(el!, d);
        }
        else if (d.Type is LauncherElementType.Button or LauncherElementType.Image or LauncherElementType.Panel)
        {
            ExitResizeMode();
            // Compact mode takes priority for buttons, images and panels. Outside it, a button
            // kind matching BV gets the short toolbar and everything else gets the summary
            // toolbar.
            if (compactMode)
                BuildCompactTextDetails(el!, d);
            else if (IsSpecialButton(d))
                BuildShortDetails(el!, d);
            else
                BuildSummaryDetails(el!);
        }
        else
        {
            ExitResizeMode();
            // Any other element type gets one generic button wired to the refresh context, then a
            // separator and the info button.
            DetailPanel.Children.Add(CreateTextButton(GetAppSettings().A(StringTable.hi(), GetCurrentLanguage()), refresh.Refresh, 76));
            AddSeparator();
            AddInfoButton();
        }
    }
    private void BuildTextDetails(FrameworkElement el, LauncherElementData d)
    {
        var handlers = new TextDetailsHandlers();
        handlers.Owner = this;
        handlers.Element = el;
        // An empty or whitespace font family is shown as the Cl label, shortened to fit the
        // 118-wide button.
        DetailPanel.Children.Add(CreateTextButton(ShortenFontFamily(string.IsNullOrWhiteSpace(d.FontFamily) ? StringTable.Cl() : d.FontFamily), handlers.ShowFont, 118));
        DetailPanel.Children.Add(CreateTextButton(StringTable.afX(), handlers.DecreaseFontSize, 26));
        // A font size of zero or less is shown as 24 here, while the compact toolbar uses 16 as
        // its fallback.
        DetailPanel.Children.Add(CreateValueBox(el, d.FontSize <= 0 ? 24 : d.FontSize));
        DetailPanel.Children.Add(CreateTextButton(StringTable.aIq(), handlers.IncreaseFontSize, 26));
        AddSeparator();
        DetailPanel.Children.Add(CreateColorSwatchButton(d, handlers.ShowColor));
        DetailPanel.Children.Add(CreateTextButton(StringTable.aIR(), handlers.ApplyPrimaryStyle, 28, FontWeights.Bold, active: IsBoldStyle(d.FontStyleKey)));
        DetailPanel.Children.Add(CreateTextButton(StringTable.aIr(), handlers.ApplySecondaryStyle, 28, FontWeights.SemiBold, FontStyles.Italic, IsItalicStyle(d.FontStyleKey)));
        DetailPanel.Children.Add(CreateIconButton(CreateLabelGrid(StringTable.aIS(), true, false), handlers.ToggleUnderline, 28, TextStyles.HasUnderline(d.TextDecorationStyle)));
        DetailPanel.Children.Add(CreateIconButton(CreateLabelGrid(StringTable.aIs(), false, true), handlers.ToggleStrikethrough, 28, TextStyles.HasStrikethrough(d.TextDecorationStyle)));
        DetailPanel.Children.Add(CreateTextButton(StringTable.aIT(), handlers.ToggleCase, 34, FontWeights.SemiBold, active: !string.IsNullOrWhiteSpace(d.TextCaseMode) && d.TextCaseMode != StringTable.BP()));
        DetailPanel.Children.Add(CreateIconButton(CreateAlignmentIcon(d.TextAlignment), handlers.Align, 28, false));
        // The spacing button is marked active when the letter spacing differs from 0 by more than
        // 0.1 or the line spacing differs from 1.2 by more than 0.01. For example, a line spacing
        // of 1.25 marks it active. The button is also stored on the handlers object.
        handlers.SpacingButton = CreateIconButton(CreateCrossIcon(), handlers.ShowSpacing, 28, Math.Abs(d.TextLetterSpacing) > .1 || Math.Abs(d.TextLineSpacing - 1.2) > .01);
        DetailPanel.Children.Add(handlers.SpacingButton);
        // The opacity button is marked active below 99.9 percent after clamping, so 100 and
        // anything clamped to 100 show it as inactive.
        handlers.OpacityButton = CreateIconButton(CreateCheckerIcon(), handlers.ShowOpacity, 28, TextStyles.ClampPercent(d.TextOpacity) < 99.9);
        DetailPanel.Children.Add(handlers.OpacityButton);
        DetailPanel.Children.Add(CreateTextButton(GetAppSettings().A(StringTable.HA(), GetCurrentLanguage()), handlers.ShowEffects, 66));
        DetailPanel.Children.Add(CreateTextButton(GetAppSettings().A(StringTable.aCN(), GetCurrentLanguage()), handlers.ShowMotion, 76));
        AddSeparator();
        AddInfoButton();
    }
    /// <summary>
    /// Names up to 13 characters pass unchanged; a 20-character name becomes its first 12
    /// characters followed by the aIt suffix.
    /// </summary>
    private static string ShortenFontFamily(string value) => value.Length <= 13 ? value : value.Substring(0, 12) + StringTable.aIt();
    private void BuildCardDetails(FrameworkElement el, LauncherElementData d)
    {
        var handlers = new CardDetailsHandlers();
        handlers.Owner = this;
        handlers.Element = el;
        handlers.Data = d;
        // Card elements (text box, combo box, list view) get edit and refresh buttons, an arrange
        // button that also reacts to mouse hover, and a motion button.
        DetailPanel.Children.Add(CreateTextButton(GetAppSettings().A(StringTable.adF(), GetCurrentLanguage()), handlers.EditElement, 82));
        DetailPanel.Children.Add(CreateTextButton(GetAppSettings().A(StringTable.adG(), GetCurrentLanguage()), handlers.Refresh, 72));
        AddSeparator();
        handlers.ArrangeButton = CreateTextButton(GetAppSettings().A(StringTable.adI(), GetCurrentLanguage()), handlers.ShowArrange, 44);
        // Besides its click action, the arrange button forwards MouseEnter to the handlers object,
        // which also keeps a reference to the button.
        handlers.ArrangeButton.MouseEnter += new MouseEventHandler(handlers.OnArrangeMouseEnter);
        DetailPanel.Children.Add(handlers.ArrangeButton);
        DetailPanel.Children.Add(CreateTextButton(GetAppSettings().A(StringTable.aCN(), GetCurrentLanguage()), handlers.ShowMotion, 92));
        AddSeparator();
        AddInfoButton();
    }
    private void BuildMediaDetails(FrameworkElement el, LauncherElementData d)
    {
        var handlers = new MediaDetailsHandlers();
        handlers.Owner = this;
        handlers.Element = el;
        handlers.Data = d;
        // Media elements get six edit actions on the handlers object plus a refresh, split by a
        // separator after the fifth button.
        DetailPanel.Children.Add(CreateTextButton(GetAppSettings().A(StringTable.adF(), GetCurrentLanguage()), handlers.EditMedia1, 82));
        DetailPanel.Children.Add(CreateTextButton(GetAppSettings().A(StringTable.adn(), GetCurrentLanguage()), handlers.EditMedia2, 44));
        DetailPanel.Children.Add(CreateTextButton(GetAppSettings().A(StringTable.adP(), GetCurrentLanguage()), handlers.EditMedia3, 70));
        DetailPanel.Children.Add(CreateTextButton(GetAppSettings().A(StringTable.adG(), GetCurrentLanguage()), handlers.EditMedia4, 72));
        DetailPanel.Children.Add(CreateTextButton(GetAppSettings().A(StringTable.bW(), GetCurrentLanguage()), handlers.EditMedia5, 68));
        AddSeparator();
        DetailPanel.Children.Add(CreateTextButton(GetAppSettings().A(StringTable.aCN(), GetCurrentLanguage()), handlers.EditMedia6, 92));
        DetailPanel.Children.Add(CreateTextButton(GetAppSettings().A(StringTable.XH(), GetCurrentLanguage()), handlers.Refresh, 64));
        AddSeparator();
        AddInfoButton();
    }
    private void BuildSummaryDetails(FrameworkElement el)
    {
        var handlers = new SummaryDetailsHandlers();
        handlers.Owner = this;
        handlers.Element = el;
        DetailPanel.Children.Add(CreateTextButton(GetAppSettings().A(StringTable.bD(), GetCurrentLanguage()), handlers.RunPrimary, 42));
        DetailPanel.Children.Add(CreateTextButton(GetAppSettings().A(StringTable.dF(), GetCurrentLanguage()), handlers.EnterCompactMode, 42));
        DetailPanel.Children.Add(CreateTextButton(GetAppSettings().A(StringTable.cb(), GetCurrentLanguage()), handlers.RunSecondary, 76));
        DetailPanel.Children.Add(CreateTextButton(GetAppSettings().A(StringTable.bS(), GetCurrentLanguage()), handlers.RunTertiary, 68));
        DetailPanel.Children.Add(CreateTextButton(GetAppSettings().A(StringTable.Xg(), GetCurrentLanguage()), handlers.RunQuaternary, 52));
        AddSeparator();
        AddInfoButton();
    }
    private void BuildShortDetails(FrameworkElement el, LauncherElementData d)
    {
        var handlers = new ShortDetailsHandlers();
        handlers.Owner = this;
        handlers.Element = el;
        // Same layout as the summary toolbar but without the secondary and quaternary actions.
        DetailPanel.Children.Add(CreateTextButton(GetAppSettings().A(StringTable.bD(), GetCurrentLanguage()), handlers.RunPrimary, 42));
        DetailPanel.Children.Add(CreateTextButton(GetAppSettings().A(StringTable.dF(), GetCurrentLanguage()), handlers.EnterCompactMode, 42));
        DetailPanel.Children.Add(CreateTextButton(GetAppSettings().A(StringTable.bS(), GetCurrentLanguage()), handlers.RunTertiary, 68));
        AddSeparator();
        AddInfoButton();
    }
    private void BuildCompactTextDetails(FrameworkElement el, LauncherElementData d)
    {
        // Mirrors BuildTextDetails without the spacing and opacity buttons. It adds a final button
        // wired to ExitCompactMode, which reuses the bD label key.
        var handlers = new CompactTextDetailsHandlers();
        handlers.Owner = this;
        handlers.Element = el;
        DetailPanel.Children.Add(CreateTextButton(ShortenFontFamily(string.IsNullOrWhiteSpace(d.FontFamily) ? StringTable.Cl() : d.FontFamily), handlers.ShowFont, 118));
        DetailPanel.Children.Add(CreateTextButton(StringTable.afX(), handlers.DecreaseFontSize, 26));
        DetailPanel.Children.Add(CreateValueBox(el, d.FontSize <= 0 ? 16 : d.FontSize));
        DetailPanel.Children.Add(CreateTextButton(StringTable.aIq(), handlers.IncreaseFontSize, 26));
        AddSeparator();
        DetailPanel.Children.Add(CreateColorSwatchButton(d, handlers.ShowColor));
        DetailPanel.Children.Add(CreateTextButton(StringTable.aIR(), handlers.ApplyPrimaryStyle, 28, FontWeights.Bold, active: IsBoldStyle(d.FontStyleKey)));
        DetailPanel.Children.Add(CreateTextButton(StringTable.aIr(), handlers.ApplySecondaryStyle, 28, FontWeights.SemiBold, FontStyles.Italic, IsItalicStyle(d.FontStyleKey)));
        DetailPanel.Children.Add(CreateIconButton(CreateLabelGrid(StringTable.aIS(), true, false), handlers.ToggleUnderline, 28, TextStyles.HasUnderline(d.TextDecorationStyle)));
        DetailPanel.Children.Add(CreateIconButton(CreateLabelGrid(StringTable.aIs(), false, true), handlers.ToggleStrikethrough, 28, TextStyles.HasStrikethrough(d.TextDecorationStyle)));
        DetailPanel.Children.Add(CreateTextButton(StringTable.aIT(), handlers.ToggleCase, 34, FontWeights.SemiBold, active: !string.IsNullOrWhiteSpace(d.TextCaseMode) && d.TextCaseMode != StringTable.BP()));
        DetailPanel.Children.Add(CreateIconButton(CreateAlignmentIcon(d.TextAlignment), handlers.Align, 28, false));
        DetailPanel.Children.Add(CreateTextButton(GetAppSettings().A(StringTable.HA(), GetCurrentLanguage()), handlers.ShowEffects, 66));
        DetailPanel.Children.Add(CreateTextButton(GetAppSettings().A(StringTable.aCN(), GetCurrentLanguage()), handlers.ShowMotion, 76));
        AddSeparator();
        // Gives the user a way back out of compact mode, which BuildDetails checks before any
        // other button layout.
        DetailPanel.Children.Add(CreateTextButton(GetAppSettings().A(StringTable.bD(), GetCurrentLanguage()), handlers.ExitCompactMode, 42));
        AddInfoButton();
    }
    /// <summary>
    /// Ordinal comparison with case ignored, so case differences in ButtonKind do not change the
    /// match.
    /// </summary>
    private static bool IsSpecialButton(LauncherElementData d) => string.Equals(d.ButtonKind, StringTable.BV(), StringComparison.OrdinalIgnoreCase);

    private void AddInfoButton() { DetailPanel.Children.Add(CreateInfoButton()); }

    /// <summary>
    /// All toolbar buttons share a fixed height of 24 and font size 11. Active buttons get a light
    /// tinted background instead of white. A null action produces a button whose click does
    /// nothing.
    /// </summary>
    private Button CreateTextButton(string text, Action? action, double width = 76, FontWeight? weight = null, FontStyle? style = null, bool active = false)
    {
        var b = new Button { Content=text, Width=width, Height=24, Margin=new Thickness(1,0,1,0), Padding=new Thickness(5,0,5,0), Background=active ? new SolidColorBrush(Color.FromRgb(232,236,244)) : Brushes.White, Foreground=Brushes.Black, BorderBrush=new SolidColorBrush(Color.FromRgb(220,224,232)), FontWeight=weight ?? FontWeights.SemiBold, FontStyle=style ?? FontStyles.Normal, FontSize=11 };
        b.Click += (_, _) => action?.Invoke();
        return b;
    }
    private Button CreateIconButton(UIElement content, Action? action, double width = 28, bool active = false)
    {
        // Built through CreateTextButton so icon buttons share its styling and click wiring. The
        // empty text is then replaced by the icon, and padding is zeroed so a 16-wide icon fits a
        // 28-wide button.
        var b = CreateTextButton(string.Empty, action, width, null, null, active);
        b.Padding = new Thickness(0);
        b.Content = content;
        return b;
    }

    /// <summary>
    /// Overlays a 12-wide bar on a 16x16 label: at top 13 it sits below the text as an underline,
    /// and at top 8 it crosses the middle as a strikethrough.
    /// </summary>
    private static Grid CreateLabelGrid(string value, bool underline, bool strike)
    {
        var grid = new Grid { Width=16,Height=16 };
        grid.Children.Add(new TextBlock { Text=value, Foreground=Brushes.Black, FontSize=12, FontWeight=FontWeights.SemiBold, TextAlignment=TextAlignment.Center, HorizontalAlignment=HorizontalAlignment.Center, VerticalAlignment=VerticalAlignment.Center });
        if (underline)
            grid.Children.Add(CreateDivider(13));
        if (strike)
            grid.Children.Add(CreateDivider(8));
        return grid;
    }
    private static Rectangle CreateDivider(double top)
    {
        return new Rectangle { Width=12,Height=1.4,Fill=Brushes.Black,RadiusX=.7,RadiusY=.7,HorizontalAlignment=HorizontalAlignment.Center,VerticalAlignment=VerticalAlignment.Top,Margin=new Thickness(0,top,0,0) };
    }
    private static Canvas CreateAlignmentIcon(string alignment)
    {
        var c = new Canvas { Width = 15, Height = 13 };
        // Three bars of widths 13, 9 and 13 at tops 1, 5.5 and 10 picture text lines. Each bar is
        // offset inside the 15-wide canvas according to the alignment.
        foreach (var (top,line) in new[] { (1.0,13.0), (5.5,9.0), (10.0,13.0) })
        {
            var r = new Rectangle { Width = line, Height = 1.6, Fill = Brushes.Black, RadiusX = 0.8, RadiusY = 0.8 };
            Canvas.SetTop(r, top);
            Canvas.SetLeft(r, ComputeAlignOffset(alignment, line, c.Width));
            c.Children.Add(r);
        }
        return c;
    }
    private static double ComputeAlignOffset(string alignment, double width, double parent) =>
        alignment == StringTable.Cx() ? parent - width : alignment == StringTable.el() ? (parent - width) / 2 : 0;

    /// <summary>
    /// Draws the aIU text with a horizontal line at y 13 from x 2 to 14 beneath it. Short strokes
    /// at both ends form arrowheads, so the line reads as a two-way arrow.
    /// </summary>
    private static Canvas CreateCrossIcon()
    {
        var c = new Canvas { Width = 16, Height = 16 };
        c.Children.Add(new TextBlock { Text = StringTable.aIU(), FontSize = 12, FontWeight = FontWeights.SemiBold, Foreground = Brushes.Black });
        AddLine(c, 2, 13, 14, 13);
        AddLine(c, 2, 13, 4, 11);
        AddLine(c, 2, 13, 4, 15);
        AddLine(c, 14, 13, 12, 11);
        AddLine(c, 14, 13, 12, 15);
        return c;
    }
    private static Canvas CreateCheckerIcon()
    {
        var c = new Canvas { Width = 15, Height = 15 };
        // Nine 4x4 squares on a 5-pixel step leave 1-pixel gaps and span 14 of the 15 pixels.
        // Squares where x+y is even are black (five) and the other four are grey.
        for (int y = 0; y < 3; y++) for (int x = 0; x < 3; x++)
        {
            var s = new Rectangle { Width = 4, Height = 4, Fill = (x + y) % 2 == 0 ? Brushes.Black : new SolidColorBrush(Color.FromRgb(210,214,222)) };
            Canvas.SetLeft(s, x*5); Canvas.SetTop(s, y*5); c.Children.Add(s);
        }
        return c;
    }
    private static void AddLine(Canvas c, double x1, double y1, double x2, double y2)
    { c.Children.Add(new Line { X1=x1,Y1=y1,X2=x2,Y2=y2,Stroke=Brushes.Black,StrokeThickness=1.2,StrokeEndLineCap=PenLineCap.Round,StrokeStartLineCap=PenLineCap.Round }); }

    /// <summary>
    /// The swatch fill comes from TextStyles.GetTextBrush, so it follows the element's current text
    /// color. The button is built with CreateIconButton's default width and is never marked active.
    /// </summary>
    private Button CreateColorSwatchButton(LauncherElementData d, Action a)
    { return CreateIconButton(new Border { Width=16,Height=16,CornerRadius=new CornerRadius(3),BorderThickness=new Thickness(1),BorderBrush=new SolidColorBrush(Color.FromRgb(80,88,100)),Background=TextStyles.GetTextBrush(d) }, a); }

    private Button CreateInfoButton()
    {
        // The icon geometry is parsed from the aIu path string and scaled uniformly into 13x13 by
        // the Viewbox. Clicking it runs ShowElementInfo, and the tooltip is set after creation.
        var button = CreateIconButton(new Viewbox { Width = 13, Height = 13, Child = new Path { Data = Geometry.Parse(StringTable.aIu()), Fill = Brushes.Black, Stretch = Stretch.Uniform } }, ShowElementInfo);
        button.ToolTip = GetAppSettings().A(StringTable.adT(), GetCurrentLanguage());
        return button;
    }

    /// <summary>
    /// Draws a 1-pixel vertical rule, 18 high with 4-pixel side margins, to group buttons in the
    /// panel.
    /// </summary>
    private void AddSeparator() { DetailPanel.Children.Add(new Border { Width=1, Height=18, Background=new SolidColorBrush(Color.FromRgb(218,222,230)), Margin=new Thickness(4,3,4,3) }); }
}
