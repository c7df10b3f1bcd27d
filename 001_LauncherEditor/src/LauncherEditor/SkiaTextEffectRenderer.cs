/*
 * Turns one launcher element's text settings into a transparent PNG with a styled text effect
 * drawn on it using SkiaSharp. RenderPng sizes a premultiplied BGRA bitmap from the element and
 * builds a base paint, font and accent colour. It lays the text out straight or along an arc, and
 * sends every drawn run or single element through DrawStyledText. That method picks a preset
 * painter by effect key and may add an accent overlay. The finished bitmap is then blurred, faded
 * and given a cleared border before encoding, and CreateImageSource wraps the PNG stream as a
 * frozen WPF image.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Win32;
using SkiaSharp;

namespace LauncherEditor;

public static class SkiaTextEffectRenderer
{
    /// <summary>
    /// Keys meant to be offered as effect choices. DrawStyledText matches keys case-insensitively
    /// and also handles FIRE, GREENLIT, RETRO and PASTEL, which this list does not contain; "None"
    /// and any unmatched key fall through to a plain text draw.
    /// </summary>
    public static IReadOnlyList<string> SupportedEffectKeys { get; } = new[]
    {
        "None", "Shadow", "Neon", "Outline", "ThreeD", "Glitch", "Bubble", "Gold", "Metal", "Diamond",
        "Stone", "Chrome", "Ice", "Lava", "Emerald", "Ruby", "Cyber", "Candy", "Emboss", "Engrave",
        "Royal", "Hologram", "Comic", "NeonPink", "BlueSteel", "Ancient", "Crystal", "Silver"
    };

    /// <summary>
    /// Reports whether the element needs this renderer: a curve or letter spacing beyond ±0.1, or a
    /// non-blank effect name other than "None" in any letter case. For example, curve 0, spacing
    /// 0.05 and style "none" give false, while spacing -2 alone gives true.
    /// </summary>
    public static bool IsEnabled(LauncherElementData data)
    {
        return Math.Abs(data.TextEffectCurve) > 0.1 ||
               Math.Abs(data.TextLetterSpacing) > 0.1 ||
               (!string.IsNullOrWhiteSpace(data.TextEffectStyle) &&
                !string.Equals(data.TextEffectStyle, "None", StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Decodes the PNG from RenderPng into a BitmapImage. The OnLoad cache option makes EndInit
    /// read the whole stream, which is why the stream can be disposed when the method returns.
    /// Freeze makes the image read-only so it can be used from other threads.
    /// </summary>
    public static BitmapImage CreateImageSource(LauncherElementData data)
    {
        using var stream = RenderPng(data);
        var image = new BitmapImage();
        image.BeginInit();
        image.CacheOption = BitmapCacheOption.OnLoad;
        image.StreamSource = stream;
        image.EndInit();
        image.Freeze();
        return image;
    }

    /// <summary>
    /// Builds the PNG in fixed stages: size the canvas, draw the styled text, blur it, apply
    /// opacity, clear the border, then encode. The caller owns the returned stream, which is
    /// rewound to position 0.
    /// </summary>
    public static MemoryStream RenderPng(LauncherElementData data)
    {
        // A size of zero or less falls back to 320 x 80. Fractional sizes round up, and each side
        // is at least 16 pixels, so a width of 10.2 becomes 11 and then 16.
        var width = Math.Max(16, (int)Math.Ceiling(data.Width <= 0 ? 320 : data.Width));
        var height = Math.Max(16, (int)Math.Ceiling(data.Height <= 0 ? 80 : data.Height));

        using var bitmap = new SKBitmap(new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Premul));
        using var canvas = new SKCanvas(bitmap);
        canvas.Clear(SKColors.Transparent);

        var text = TextFormattingHelper.ApplyCase(string.IsNullOrWhiteSpace(data.Text) ? "Text" : data.Text, data.TextCaseMode);
        // Font sizes of zero or less use 32, and the result is never below 8.
        var fontSize = (float)Math.Max(8, data.FontSize <= 0 ? 32 : data.FontSize);
        using var typeface = SKTypeface.FromFamilyName(string.IsNullOrWhiteSpace(data.FontFamily) ? "Segoe UI" : data.FontFamily, ResolveSkiaFontStyle(data.FontStyleKey));
        using var basePaint = CreateBaseTextPaint(data, width, height);
        using var font = new SKFont(typeface, fontSize);
        var effect = data.TextEffectStyle ?? "None";
        var accent = ParseColor(data.TextEffectColor, SKColors.DeepSkyBlue);
        // Effect size scales the font size by 0.5 plus the spread fraction. A spread of zero or
        // less counts as 50, so the default gives exactly the font size. With a 32 px font, a
        // spread of 100 gives 48 and a spread of 10 gives 19.2.
        var effectSize = fontSize * (float)(0.5 + ResolvePercent(data.TextEffectSpread, 50) / 100);

        if (Math.Abs(data.TextEffectCurve) > 0.1)
        {
            DrawCurvedStyledText(canvas, text, width, height, font, basePaint, effect, accent, effectSize, data);
        }
        else
        {
            DrawStraightStyledText(canvas, text, width, height, font, basePaint, effect, accent, effectSize, data);
        }

        // Blur runs before opacity and border clearing. The fade therefore also thins the blurred
        // halo, and any halo that reaches the edge is removed afterwards.
        ApplyBitmapBlur(bitmap, data.TextBlurRadius);
        // Multiplies the effect opacity percentage (100 when unset or zero or less) by
        // TextFormattingHelper.ResolveOpacity of the element opacity. ApplyEffectOpacity then
        // treats the product as a percentage.
        ApplyEffectOpacity(bitmap, ResolvePercent(data.TextEffectOpacity, 100) * TextFormattingHelper.ResolveOpacity(data.TextOpacity) / 100);
        ClearTransparentEdge(bitmap);
        using var image = SKImage.FromBitmap(bitmap);
        using var data2 = image.Encode(SKEncodedImageFormat.Png, 100);
        var output = new MemoryStream();
        data2.SaveTo(output);
        output.Position = 0;
        return output;
    }

    /// <summary>
    /// Draws a stroke copy of the fill in strokeColor first, then the fill itself on top. The fill
    /// covers the inner half of the stroke, so only the outer half shows as an outline. The stroke
    /// reuses the fill's join, which CreateBaseTextPaint sets from the roundness setting.
    /// </summary>
    private static void DrawOutline(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint fill, SKColor strokeColor, float strokeWidth)
    {
        using var stroke = fill.Clone();
        stroke.Style = SKPaintStyle.Stroke;
        stroke.StrokeWidth = strokeWidth;
        stroke.Color = strokeColor;
        stroke.StrokeJoin = fill.StrokeJoin;
        canvas.DrawText(text, x, y, SKTextAlign.Left, font, stroke);
        canvas.DrawText(text, x, y, SKTextAlign.Left, font, fill);
    }

    /// <summary>
    /// Draws one string at baseline (x, y) in the chosen effect. It is called once per line for
    /// straight text and once per element for spaced or curved text, so every layer of the effect
    /// stays aligned with that string's origin.
    /// </summary>
    private static void DrawStyledText(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint basePaint, string effect, SKColor accent, float effectSize)
    {
        // Upper-casing with the invariant culture makes key matching independent of letter case
        // and of the current culture.
        var key = effect.ToUpperInvariant();
        switch (key)
        {
            case "OUTLINE":
                // The outline width is 8% of the effect size, but never below 2. An effect size of
                // 32 gives 2.56.
                DrawOutline(canvas, text, x, y, font, basePaint, accent, Math.Max(2, effectSize * 0.08f));
                break;
            case "NEON":
                DrawNeon(canvas, text, x, y, font, basePaint, accent, effectSize);
                break;
            case "SHADOW":
                DrawShadow(canvas, text, x, y, font, basePaint, effectSize);
                break;
            case "THREED":
                DrawThreeD(canvas, text, x, y, font, basePaint, accent, effectSize);
                break;
            case "GLITCH":
                DrawGlitch(canvas, text, x, y, font, basePaint);
                break;
            case "BUBBLE":
                DrawBubble(canvas, text, x, y, font, basePaint, effectSize);
                break;
            case "GOLD":
                DrawGold(canvas, text, x, y, font, effectSize);
                break;
            case "FIRE":
                DrawFire(canvas, text, x, y, font, basePaint, effectSize);
                break;
            case "GREENLIT":
                // Several presets, including GREENLIT, RETRO and PASTEL, reuse a simpler painter
                // on a clone of the base paint with a fixed text colour. The clone is disposed at
                // the end of the using block. If the base paint carries a gradient shader, the
                // clone keeps it.
                using (var green = basePaint.Clone()) { green.Color = new SKColor(120, 255, 150); DrawNeon(canvas, text, x, y, font, green, new SKColor(36, 255, 105), effectSize); }
                break;
            case "RETRO":
                using (var retro = basePaint.Clone()) { retro.Color = new SKColor(255, 178, 24); DrawThreeD(canvas, text, x, y, font, retro, new SKColor(132, 58, 0), effectSize); }
                break;
            case "PASTEL":
                using (var pastel = basePaint.Clone()) { pastel.Color = new SKColor(255, 128, 232); DrawOutline(canvas, text, x, y, font, pastel, new SKColor(87, 255, 245), Math.Max(2, effectSize * 0.06f)); }
                break;
            case "METAL":
                DrawMetal(canvas, text, x, y, font, effectSize, new SKColor(232, 236, 244), new SKColor(70, 76, 88));
                break;
            case "DIAMOND":
                DrawGem(canvas, text, x, y, font, effectSize, new SKColor(218, 255, 255), new SKColor(74, 218, 255), SKColors.White);
                break;
            case "ANCIENT":
            case "STONE":
                // ANCIENT and STONE share one painter, and the original effect string decides
                // which palette it uses.
                DrawStone(canvas, text, x, y, font, effectSize, effect.Equals("Ancient", StringComparison.OrdinalIgnoreCase));
                break;
            case "CHROME":
                DrawChrome(canvas, text, x, y, font, effectSize);
                break;
            case "ICE":
                DrawIce(canvas, text, x, y, font, effectSize);
                break;
            case "LAVA":
                DrawLava(canvas, text, x, y, font, effectSize);
                break;
            case "EMERALD":
                DrawGem(canvas, text, x, y, font, effectSize, new SKColor(142, 255, 176), new SKColor(0, 133, 86), new SKColor(213, 255, 228));
                break;
            case "RUBY":
                DrawGem(canvas, text, x, y, font, effectSize, new SKColor(255, 123, 147), new SKColor(148, 0, 39), new SKColor(255, 220, 225));
                break;
            case "CYBER":
                DrawCyber(canvas, text, x, y, font, basePaint, effectSize);
                break;
            case "CANDY":
                DrawCandy(canvas, text, x, y, font, effectSize);
                break;
            case "EMBOSS":
                DrawEmboss(canvas, text, x, y, font, basePaint, effectSize);
                break;
            case "ENGRAVE":
                DrawEngrave(canvas, text, x, y, font, basePaint, effectSize);
                break;
            case "ROYAL":
                DrawRoyal(canvas, text, x, y, font, effectSize);
                break;
            case "HOLOGRAM":
                DrawHologram(canvas, text, x, y, font, effectSize);
                break;
            case "COMIC":
                DrawComic(canvas, text, x, y, font, effectSize);
                break;
            case "NEONPINK":
                using (var pink = basePaint.Clone()) { pink.Color = new SKColor(255, 236, 255); DrawNeon(canvas, text, x, y, font, pink, new SKColor(255, 32, 210), effectSize); }
                break;
            case "BLUESTEEL":
                DrawMetal(canvas, text, x, y, font, effectSize, new SKColor(184, 220, 255), new SKColor(27, 66, 107));
                break;
            case "CRYSTAL":
                DrawGem(canvas, text, x, y, font, effectSize, new SKColor(248, 255, 255), new SKColor(120, 170, 255), SKColors.White);
                DrawOutline(canvas, text, x, y, font, basePaint, new SKColor(166, 234, 255), Math.Max(1.5f, effectSize * 0.035f));
                break;
            case "SILVER":
                DrawMetal(canvas, text, x, y, font, effectSize, SKColors.White, new SKColor(112, 118, 132));
                break;
            // "NONE", "GLITCH"-free unknown names and any other unmatched key draw the text once
            // with the base paint and no effect.
            default:
                canvas.DrawText(text, x, y, SKTextAlign.Left, font, basePaint);
                break;
        }

        // After the preset is drawn, the listed presets also get the user's accent colour layered
        // on top. This is the only way the accent colour affects presets such as Gold or Metal,
        // which otherwise use fixed colours.
        if (UsesAdvancedPreset(key))
        {
            DrawAccentOverlay(canvas, text, x, y, font, accent, effectSize);
        }
    }

    /// <summary>
    /// Covers the effect keys that receive DrawAccentOverlay. NONE, SHADOW, NEON, OUTLINE, THREED,
    /// GLITCH and BUBBLE are left out; those that need an accent colour take it directly.
    /// </summary>
    private static bool UsesAdvancedPreset(string effectKey)
    {
        return effectKey is "GOLD" or "FIRE" or "LAVA" or "RUBY" or "GREENLIT" or "HOLOGRAM" or "NEONPINK" or "RETRO"
            or "METAL" or "STONE" or "CYBER" or "CANDY" or "ROYAL" or "COMIC" or "PASTEL" or "CHROME" or "EMBOSS" or "SILVER"
            or "DIAMOND" or "ANCIENT" or "EMERALD" or "ENGRAVE" or "CRYSTAL" or "ICE" or "BLUESTEEL";
    }

    /// <summary>
    /// Adds two accent layers: a soft blurred fill at alpha 90, then a thin stroke at alpha 180.
    /// The blur sigma and stroke width scale with effect size, with floors of 2 and 1. An effect
    /// size of 32 gives a blur of about 1.92, raised to 2, and a stroke width of 0.8, raised to 1.
    /// </summary>
    private static void DrawAccentOverlay(SKCanvas canvas, string text, float x, float y, SKFont font, SKColor accent, float effectSize)
    {
        using (var glow = new SKPaint
        {
            IsAntialias = true,
            Color = accent.WithAlpha(90),
            ImageFilter = SKImageFilter.CreateBlur(Math.Max(2, effectSize * 0.06f), Math.Max(2, effectSize * 0.06f)),
            Style = SKPaintStyle.Fill
        })
        {
            canvas.DrawText(text, x, y, SKTextAlign.Left, font, glow);
        }

        using var pulse = new SKPaint
        {
            IsAntialias = true,
            Color = accent.WithAlpha(180),
            Style = SKPaintStyle.Stroke,
            StrokeWidth = Math.Max(1, effectSize * 0.025f)
        };
        canvas.DrawText(text, x, y, SKTextAlign.Left, font, pulse);
    }

    private static void DrawStraightStyledText(SKCanvas canvas, string text, int width, int height, SKFont font, SKPaint basePaint, string effect, SKColor accent, float effectSize, LauncherElementData data)
    {
        // Only CRLF and LF are treated as line breaks. A lone CR stays inside the line text.
        var lines = text.Replace("\r\n", "\n").Split('\n');
        var metrics = font.Metrics;
        var lineStep = font.Size * (float)TextFormattingHelper.ResolveSafeLineSpacing(data.TextLineSpacing);
        // The block height is at least one line step, even though Split always returns at least
        // one line.
        var blockHeight = Math.Max(lineStep, lineStep * lines.Length);
        // Menu and mod buttons centre the whole text block vertically. Other element types start
        // at the top with a padding of 16% of the font size, at least 2 px. Skia reports Ascent as
        // a negative number, so subtracting it moves the first baseline down by the ascent. For a
        // height of 80, one 32 px line at spacing 1, and an ascent of about -30, the first
        // baseline is 24 + 30 = 54.
        var y = data.Type is LauncherElementType.MenuButton or LauncherElementType.ModButton
            ? (height - blockHeight) / 2 - metrics.Ascent
            : -metrics.Ascent + Math.Max(2, font.Size * 0.16f);

        var alignment = TextFormattingHelper.ParseTextAlignment(data.TextAlignment);
        foreach (var line in lines)
        {
            var lineWidth = TextCurveGeometryHelper.MeasureLineWidth(line, font, basePaint, data.TextLetterSpacing);
            // Left alignment starts at 0 and right alignment ends at the canvas width. Any other
            // value centres the measured line width, which already includes the letter spacing.
            var x = alignment == TextAlignment.Left
                ? 0f
                : alignment == TextAlignment.Right
                    ? width - lineWidth
                    : (width - lineWidth) / 2f;

            if (Math.Abs(data.TextLetterSpacing) > 0.1)
            {
                DrawSpacedTextLine(canvas, line, x, y, font, basePaint, effect, accent, effectSize, data);
            }
            else
            {
                // The measured ink bounds drive two things. Subtracting bounds.Left moves the
                // glyphs so their visible ink starts exactly at x. The same bounds limit how far
                // underline and strike lines extend.
                var bounds = new SKRect();
                font.MeasureText(line, out bounds, basePaint);
                DrawStyledText(canvas, line, x - bounds.Left, y, font, basePaint, effect, accent, effectSize);
                DrawTextDecorations(canvas, data, x - bounds.Left, y, bounds, basePaint, font.Size);
            }

            y += lineStep;
        }
    }

    /// <summary>
    /// Places text elements one at a time. Each step advances by the measured width, raised to at
    /// least 28% of the font size, so near-empty elements such as spaces still take room. Letter
    /// spacing is added between elements but not after the last, and a negative spacing pulls
    /// elements closer. Effects and decorations are drawn per element, so decoration lines break at
    /// the gaps between elements.
    /// </summary>
    private static void DrawSpacedTextLine(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint basePaint, string effect, SKColor accent, float effectSize, LauncherElementData data)
    {
        var elements = TextCurveGeometryHelper.SplitTextElements(text);
        var cursorX = x;
        for (var index = 0; index < elements.Length; index++)
        {
            var bounds = new SKRect();
            var advance = Math.Max(font.MeasureText(elements[index], out bounds, basePaint), font.Size * 0.28f);
            DrawStyledText(canvas, elements[index], cursorX - bounds.Left, y, font, basePaint, effect, accent, effectSize);
            DrawTextDecorations(canvas, data, cursorX - bounds.Left, y, bounds, basePaint, font.Size);
            cursorX += advance + (index < elements.Length - 1 ? (float)data.TextLetterSpacing : 0);
        }
    }

    /// <summary>
    /// Curved text is always centred vertically, whatever the element type, and each following
    /// line's baseline sits one line step lower.
    /// </summary>
    private static void DrawCurvedStyledText(SKCanvas canvas, string text, int width, int height, SKFont font, SKPaint basePaint, string effect, SKColor accent, float effectSize, LauncherElementData data)
    {
        var lines = text.Replace("\r\n", "\n").Split('\n');
        var metrics = font.Metrics;
        var lineStep = font.Size * (float)TextFormattingHelper.ResolveSafeLineSpacing(data.TextLineSpacing);
        var blockHeight = Math.Max(lineStep, lineStep * lines.Length);
        var firstBaseline = (height - blockHeight) / 2 - metrics.Ascent;
        for (var index = 0; index < lines.Length; index++)
        {
            DrawCurvedLine(canvas, lines[index], width, height, firstBaseline + index * lineStep, font, basePaint, effect, accent, effectSize, data);
        }
    }

    /// <summary>
    /// Bends one line along a circular arc whose length equals the total advance. The middle of the
    /// line stays on the baseline, and a positive curve arches upward with the circle's centre
    /// below the baseline. A negative curve puts the centre above the baseline and bends the line
    /// the other way. Each element is drawn in a translated and rotated canvas, centred on its own
    /// point of the arc.
    /// </summary>
    private static void DrawCurvedLine(SKCanvas canvas, string text, int width, int height, float baselineY, SKFont font, SKPaint basePaint, string effect, SKColor accent, float effectSize, LauncherElementData data)
    {
        var elements = TextCurveGeometryHelper.SplitTextElements(text);
        var advances = new float[elements.Length];
        var bounds = new SKRect[elements.Length];
        float totalWidth = 0;
        for (var index = 0; index < elements.Length; index++)
        {
            var measured = font.MeasureText(elements[index], out bounds[index], basePaint);
            // Advances use the same rules as the straight spaced layout: a minimum width of 28% of
            // the font size, plus letter spacing on every element except the last.
            advances[index] = Math.Max(measured, font.Size * 0.28f) + (index < elements.Length - 1 ? (float)data.TextLetterSpacing : 0);
            totalWidth += advances[index];
        }

        // An empty line, or one whose advances add up to zero or less, draws nothing.
        if (totalWidth <= 0)
        {
            return;
        }

        var curveAmount = Math.Clamp(data.TextEffectCurve, -100, 100);
        var direction = curveAmount >= 0 ? 1d : -1d;
        var radius = TextCurveGeometryHelper.ResolveRadius(totalWidth, curveAmount, font.Size);
        // maxAngle is half the angle the whole arc covers. With a total width of 300 and a radius
        // of 300 (as ResolveRadius might return), the arc spans ±0.5 radians.
        var maxAngle = totalWidth / radius / 2;
        var centerX = width / 2d;
        var centerY = direction > 0 ? baselineY + radius : baselineY - radius;
        // Advances are measured from the centre of the line, so the angles run symmetrically from
        // negative on the left to positive on the right.
        var currentAdvance = -totalWidth / 2d;

        for (var index = 0; index < elements.Length; index++)
        {
            var advance = advances[index];
            // The angle is the arc length to the element's midpoint divided by the radius. In the
            // 300/300 example, a first element with advance 30 sits at (-150 + 15) / 300 = -0.45
            // rad, about -25.8 degrees.
            var angle = (currentAdvance + advance / 2d) / radius;
            currentAdvance += advance;

            if (Math.Abs(angle) > maxAngle + 0.05)
            {
                continue;
            }

            // At angle 0 both formulas give py equal to baselineY. Larger angles move the point
            // right and down for an upward arch, or right and up for a downward arch. Multiplying
            // the rotation by direction tilts each glyph so it follows the tangent.
            var px = centerX + radius * Math.Sin(angle);
            var py = direction > 0
                ? centerY - radius * Math.Cos(angle)
                : centerY + radius * Math.Cos(angle);
            var rotation = (float)(angle * 180 / Math.PI * direction);
            // Offsets the element so the centre of its ink, rather than its origin, sits on the
            // arc point. The element's baseline runs through the rotated y = 0.
            var drawOffsetX = -bounds[index].Width / 2 - bounds[index].Left;

            // Save and Restore keep each element's transform from adding onto the next one.
            canvas.Save();
            canvas.Translate((float)px, (float)py);
            canvas.RotateDegrees(rotation);
            DrawStyledText(canvas, elements[index], drawOffsetX, 0, font, basePaint, effect, accent, effectSize);
            DrawTextDecorations(canvas, data, drawOffsetX, 0, bounds[index], basePaint, font.Size);
            canvas.Restore();
        }
    }

    /// <summary>
    /// Draws underline and strikethrough as round-capped strokes that copy the fill, so they keep
    /// its colour or gradient. The lines cover only the measured ink from x + left to x + right.
    /// For a 32 px font, the stroke is 1.76 wide, the underline sits 3.84 below the baseline and
    /// the strike sits 10.24 above it.
    /// </summary>
    private static void DrawTextDecorations(SKCanvas canvas, LauncherElementData data, float x, float y, SKRect bounds, SKPaint fill, float fontSize)
    {
        var underline = TextFormattingHelper.HasUnderline(data.TextDecorationStyle);
        var strike = TextFormattingHelper.HasStrikethrough(data.TextDecorationStyle);
        if (!underline && !strike)
        {
            return;
        }

        using var decoration = fill.Clone();
        decoration.Style = SKPaintStyle.Stroke;
        decoration.StrokeCap = SKStrokeCap.Round;
        decoration.StrokeWidth = Math.Max(1.25f, fontSize * 0.055f);
        var left = x + bounds.Left;
        var right = x + bounds.Right;
        if (underline)
        {
            var lineY = y + fontSize * 0.12f;
            canvas.DrawLine(left, lineY, right, lineY, decoration);
        }

        if (strike)
        {
            var lineY = y - fontSize * 0.32f;
            canvas.DrawLine(left, lineY, right, lineY, decoration);
        }
    }

    /// <summary>
    /// Draws three blurred copies of the text, from wide to narrow (28%, 16% and 8% of the size),
    /// at alpha 150, then the sharp fill on top. When the fill carries a shader, as in the gradient
    /// presets, the shader still supplies the colour and only the alpha of glowColor takes effect.
    /// The size parameter receives the effect size, not the font size.
    /// </summary>
    private static void DrawNeon(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint fill, SKColor glowColor, float fontSize)
    {
        foreach (var blur in new[] { fontSize * 0.28f, fontSize * 0.16f, fontSize * 0.08f })
        {
            using var glow = fill.Clone();
            glow.Color = glowColor.WithAlpha(150);
            glow.ImageFilter = SKImageFilter.CreateBlur(blur, blur);
            canvas.DrawText(text, x, y, SKTextAlign.Left, font, glow);
        }
        canvas.DrawText(text, x, y, SKTextAlign.Left, font, fill);
    }

    /// <summary>
    /// The shadow is a black copy at alpha 170, blurred and offset down and right by 12% of the
    /// effect size, with the fill drawn over it.
    /// </summary>
    private static void DrawShadow(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint fill, float fontSize)
    {
        using var shadow = fill.Clone();
        shadow.Color = new SKColor(0, 0, 0, 170);
        shadow.ImageFilter = SKImageFilter.CreateBlur(fontSize * 0.08f, fontSize * 0.08f);
        canvas.DrawText(text, x + fontSize * 0.12f, y + fontSize * 0.12f, SKTextAlign.Left, font, shadow);
        canvas.DrawText(text, x, y, SKTextAlign.Left, font, fill);
    }

    /// <summary>
    /// Builds depth by stacking copies of the text, each shifted 1 px further down and right,
    /// starting with the farthest layer. The number of layers is 18% of the size, truncated, and at
    /// least 4, so an effect size of 32 gives 5 layers. The face is drawn last with a translucent
    /// white outline.
    /// </summary>
    private static void DrawThreeD(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint fill, SKColor depthColor, float fontSize)
    {
        var depth = Math.Max(4, (int)(fontSize * 0.18f));
        using var depthPaint = fill.Clone();
        depthPaint.Color = depthColor;
        for (var i = depth; i >= 1; i--)
        {
            canvas.DrawText(text, x + i, y + i, SKTextAlign.Left, font, depthPaint);
        }
        DrawOutline(canvas, text, x, y, font, fill, SKColors.White.WithAlpha(210), Math.Max(1.5f, fontSize * 0.04f));
    }

    /// <summary>
    /// The cyan and magenta copies use fixed 3 px and 2 px offsets, so the split does not grow with
    /// the font or effect size.
    /// </summary>
    private static void DrawGlitch(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint fill)
    {
        using var cyan = fill.Clone();
        cyan.Color = SKColors.Cyan;
        canvas.DrawText(text, x - 3, y + 2, SKTextAlign.Left, font, cyan);
        using var magenta = fill.Clone();
        magenta.Color = SKColors.Magenta;
        canvas.DrawText(text, x + 3, y - 2, SKTextAlign.Left, font, magenta);
        canvas.DrawText(text, x, y, SKTextAlign.Left, font, fill);
    }

    /// <summary>
    /// A thick DodgerBlue stroke (16% of the size, at least 8 px) forms the bubble. The core uses
    /// the fill colour, except that an exact opaque white fill is swapped for yellow-green.
    /// </summary>
    private static void DrawBubble(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint fill, float fontSize)
    {
        using var bubble = fill.Clone();
        bubble.Style = SKPaintStyle.Stroke;
        bubble.StrokeWidth = Math.Max(8, fontSize * 0.16f);
        bubble.Color = SKColors.DodgerBlue;
        bubble.StrokeJoin = fill.StrokeJoin;
        canvas.DrawText(text, x, y, SKTextAlign.Left, font, bubble);
        using var core = fill.Clone();
        core.Color = fill.Color == SKColors.White ? new SKColor(216, 255, 45) : fill.Color;
        canvas.DrawText(text, x, y, SKTextAlign.Left, font, core);
    }

    /// <summary>
    /// Gold puts a vertical gradient face on the 3D stack, then adds a white gloss stroke shifted
    /// up by 12% of the size.
    /// </summary>
    private static void DrawGold(SKCanvas canvas, string text, float x, float y, SKFont font, float fontSize)
    {
        using var fill = GradientPaint(new[] { new SKColor(255, 252, 191), new SKColor(255, 187, 36), new SKColor(135, 73, 4) });
        DrawThreeD(canvas, text, x, y, font, fill, new SKColor(118, 61, 0), fontSize);
        DrawGloss(canvas, text, x, y - fontSize * 0.12f, font, fontSize);
    }

    /// <summary>
    /// Unlike GradientPaint, this vertical gradient is anchored to the baseline, running from one
    /// effect size above it to 20% below. It therefore follows each line and each curved element.
    /// </summary>
    private static void DrawFire(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint fill, float fontSize)
    {
        using var fire = fill.Clone();
        fire.Shader = SKShader.CreateLinearGradient(
            new SKPoint(0, y - fontSize),
            new SKPoint(0, y + fontSize * 0.2f),
            new[] { new SKColor(255, 255, 170), new SKColor(255, 120, 0), new SKColor(145, 0, 0) },
            null,
            SKShaderTileMode.Clamp);
        DrawNeon(canvas, text, x, y, font, fire, new SKColor(255, 72, 0), fontSize);
        DrawOutline(canvas, text, x, y, font, fire, new SKColor(180, 32, 0), Math.Max(2, fontSize * 0.07f));
    }

    /// <summary>
    /// Metal first draws a diagonal stack of dark copies (10% of the size, at least 2 layers). It
    /// then draws a five-stop light/dark/white gradient face, and draws the face again under a dark
    /// outline through DrawOutline.
    /// </summary>
    private static void DrawMetal(SKCanvas canvas, string text, float x, float y, SKFont font, float fontSize, SKColor light, SKColor dark)
    {
        using var shadow = new SKPaint
        {
            IsAntialias = true,
            Color = dark.WithAlpha(220),
            Style = SKPaintStyle.Fill
        };
        for (var i = Math.Max(2, (int)(fontSize * 0.1f)); i >= 1; i--)
        {
            canvas.DrawText(text, x + i, y + i, SKTextAlign.Left, font, shadow);
        }
        using var fill = GradientPaint(new[] { light, dark, SKColors.White, dark, light });
        canvas.DrawText(text, x, y, SKTextAlign.Left, font, fill);
        DrawOutline(canvas, text, x, y, font, fill, dark, Math.Max(1.5f, fontSize * 0.04f));
    }

    /// <summary>
    /// A gem is a soft glow in the light colour, then a gradient face that runs from sparkle
    /// through light and dark, with a dark outline.
    /// </summary>
    private static void DrawGem(SKCanvas canvas, string text, float x, float y, SKFont font, float fontSize, SKColor light, SKColor dark, SKColor sparkle)
    {
        using var glow = new SKPaint
        {
            IsAntialias = true,
            Color = light.WithAlpha(120),
            ImageFilter = SKImageFilter.CreateBlur(fontSize * 0.08f, fontSize * 0.08f)
        };
        canvas.DrawText(text, x, y, SKTextAlign.Left, font, glow);
        using var fill = GradientPaint(new[] { sparkle, light, dark, light });
        DrawOutline(canvas, text, x, y, font, fill, dark, Math.Max(2, fontSize * 0.06f));
    }

    private static void DrawStone(SKCanvas canvas, string text, float x, float y, SKFont font, float fontSize, bool ancient)
    {
        var top = ancient ? new SKColor(168, 139, 94) : new SKColor(142, 145, 145);
        var bottom = ancient ? new SKColor(75, 51, 31) : new SKColor(45, 47, 50);
        // The stone face runs from a lighter version of the top colour through the top colour to a
        // darker version. The bottom colour becomes the outline.
        using var fill = GradientPaint(new[] { ShiftColor(top, 30), top, ShiftColor(top, -45) });
        DrawOutline(canvas, text, x, y, font, fill, bottom, Math.Max(2.5f, fontSize * 0.07f));
    }

    private static void DrawChrome(SKCanvas canvas, string text, float x, float y, SKFont font, float fontSize)
    {
        using var fill = GradientPaint(new[] { SKColors.White, new SKColor(57, 66, 83), SKColors.White, new SKColor(92, 106, 125), SKColors.White });
        DrawThreeD(canvas, text, x, y, font, fill, new SKColor(31, 39, 51), fontSize);
    }

    private static void DrawIce(SKCanvas canvas, string text, float x, float y, SKFont font, float fontSize)
    {
        using var fill = GradientPaint(new[] { SKColors.White, new SKColor(164, 238, 255), new SKColor(55, 151, 230) });
        DrawNeon(canvas, text, x, y, font, fill, new SKColor(116, 226, 255), fontSize);
        DrawOutline(canvas, text, x, y, font, fill, new SKColor(232, 255, 255), Math.Max(1.5f, fontSize * 0.035f));
    }

    private static void DrawLava(SKCanvas canvas, string text, float x, float y, SKFont font, float fontSize)
    {
        using var fill = GradientPaint(new[] { new SKColor(255, 245, 76), new SKColor(255, 72, 0), new SKColor(79, 0, 0) });
        DrawThreeD(canvas, text, x, y, font, fill, new SKColor(79, 0, 0), fontSize);
        DrawNeon(canvas, text, x, y, font, fill, new SKColor(255, 68, 0), fontSize * 0.8f);
    }

    private static void DrawCyber(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint fill, float fontSize)
    {
        DrawGlitch(canvas, text, x, y, font, fill);
        using var outline = fill.Clone();
        outline.Color = SKColors.Cyan;
        outline.Style = SKPaintStyle.Stroke;
        outline.StrokeWidth = Math.Max(1.5f, fontSize * 0.035f);
        canvas.DrawText(text, x, y, SKTextAlign.Left, font, outline);
    }

    private static void DrawCandy(SKCanvas canvas, string text, float x, float y, SKFont font, float fontSize)
    {
        using var fill = GradientPaint(new[] { new SKColor(255, 72, 126), SKColors.White, new SKColor(255, 72, 126), new SKColor(255, 210, 58) });
        DrawOutline(canvas, text, x, y, font, fill, new SKColor(170, 0, 65), Math.Max(2, fontSize * 0.06f));
    }

    /// <summary>
    /// Emboss offsets a dark copy down and right and a light copy up and left, then draws the face
    /// over both, so each appears only at opposite edges.
    /// </summary>
    private static void DrawEmboss(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint fill, float fontSize)
    {
        using var dark = fill.Clone();
        dark.Color = SKColors.Black.WithAlpha(160);
        canvas.DrawText(text, x + fontSize * 0.045f, y + fontSize * 0.045f, SKTextAlign.Left, font, dark);
        using var light = fill.Clone();
        light.Color = SKColors.White.WithAlpha(210);
        canvas.DrawText(text, x - fontSize * 0.035f, y - fontSize * 0.035f, SKTextAlign.Left, font, light);
        canvas.DrawText(text, x, y, SKTextAlign.Left, font, fill);
    }

    /// <summary>
    /// Engrave draws the text as a dark fill and adds a translucent stroke in the fill colour
    /// shifted up and left. It draws no separate face.
    /// </summary>
    private static void DrawEngrave(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint fill, float fontSize)
    {
        using var dark = fill.Clone();
        dark.Color = SKColors.Black.WithAlpha(210);
        canvas.DrawText(text, x, y, SKTextAlign.Left, font, dark);
        using var light = fill.Clone();
        light.Color = fill.Color.WithAlpha(155);
        light.Style = SKPaintStyle.Stroke;
        light.StrokeWidth = Math.Max(1.5f, fontSize * 0.04f);
        canvas.DrawText(text, x - fontSize * 0.035f, y - fontSize * 0.035f, SKTextAlign.Left, font, light);
    }

    private static void DrawRoyal(SKCanvas canvas, string text, float x, float y, SKFont font, float fontSize)
    {
        using var fill = GradientPaint(new[] { new SKColor(255, 241, 158), new SKColor(115, 49, 184), new SKColor(43, 12, 89) });
        DrawThreeD(canvas, text, x, y, font, fill, new SKColor(36, 11, 74), fontSize);
        DrawOutline(canvas, text, x, y, font, fill, new SKColor(255, 222, 76), Math.Max(1.5f, fontSize * 0.035f));
    }

    private static void DrawHologram(SKCanvas canvas, string text, float x, float y, SKFont font, float fontSize)
    {
        using var fill = GradientPaint(new[] { new SKColor(255, 106, 232), new SKColor(82, 255, 226), new SKColor(255, 255, 120), new SKColor(113, 161, 255) });
        DrawNeon(canvas, text, x, y, font, fill, new SKColor(92, 255, 235), fontSize * 0.7f);
        DrawOutline(canvas, text, x, y, font, fill, SKColors.White.WithAlpha(170), Math.Max(1.2f, fontSize * 0.03f));
    }

    /// <summary>
    /// The comic face is yellow inside a heavy black outline (11% of the size, at least 4 px), with
    /// a thin red stroke drawn over the glyph edges.
    /// </summary>
    private static void DrawComic(SKCanvas canvas, string text, float x, float y, SKFont font, float fontSize)
    {
        using var fill = new SKPaint
        {
            IsAntialias = true,
            Color = new SKColor(255, 230, 30),
            Style = SKPaintStyle.Fill
        };
        DrawOutline(canvas, text, x, y, font, fill, SKColors.Black, Math.Max(4, fontSize * 0.11f));
        using var inner = fill.Clone();
        inner.Color = new SKColor(255, 64, 64);
        inner.Style = SKPaintStyle.Stroke;
        inner.StrokeWidth = Math.Max(1.5f, fontSize * 0.035f);
        canvas.DrawText(text, x, y, SKTextAlign.Left, font, inner);
    }

    private static void DrawGloss(SKCanvas canvas, string text, float x, float y, SKFont font, float fontSize)
    {
        using var gloss = new SKPaint
        {
            IsAntialias = true,
            Color = SKColors.White.WithAlpha(155),
            Style = SKPaintStyle.Stroke,
            StrokeWidth = Math.Max(1, fontSize * 0.025f)
        };
        canvas.DrawText(text, x, y, SKTextAlign.Left, font, gloss);
    }

    /// <summary>
    /// Returns a new paint that the caller must dispose. The vertical gradient runs from y = 0 to y
    /// = 160 in the current canvas coordinates and is clamped outside that range. For straight text
    /// this matches the bitmap's top area. For curved text, y = 0 is the element's baseline, so
    /// glyph parts above it get the first colour.
    /// </summary>
    private static SKPaint GradientPaint(SKColor[] colors)
    {
        return new SKPaint
        {
            IsAntialias = true,
            Style = SKPaintStyle.Fill,
            Shader = SKShader.CreateLinearGradient(new SKPoint(0, 0), new SKPoint(0, 160), colors, null, SKShaderTileMode.Clamp)
        };
    }

    /// <summary>
    /// Creates the paint that RenderPng disposes. Roundness of zero or less counts as 50, so joins
    /// are rounded unless roundness is set between 0 and 50. When gradient text is on, the shader
    /// runs diagonally across the whole bitmap from the foreground colour to the gradient colour,
    /// so colour depends on where a glyph falls on the canvas.
    /// </summary>
    private static SKPaint CreateBaseTextPaint(LauncherElementData data, int width, int height)
    {
        var paint = new SKPaint
        {
            IsAntialias = true,
            Color = ParseColor(data.Foreground, SKColors.White),
            Style = SKPaintStyle.Fill,
            StrokeJoin = ResolvePercent(data.TextEffectRoundness, 50) >= 50 ? SKStrokeJoin.Round : SKStrokeJoin.Miter
        };

        if (TextFormattingHelper.UsesGradientText(data))
        {
            paint.Shader = SKShader.CreateLinearGradient(
                new SKPoint(0, 0),
                new SKPoint(Math.Max(1, width), Math.Max(1, height)),
                new[] { ParseColor(data.Foreground, SKColors.White), ParseColor(data.TextGradientColor, SKColors.DeepSkyBlue) },
                null,
                SKShaderTileMode.Clamp);
        }

        return paint;
    }

    /// <summary>
    /// Adds the same delta to each colour channel, clamps each to 0 to 255, and keeps alpha.
    /// Shifting (142, 145, 145) by 30 gives (172, 175, 175), and by -45 gives (97, 100, 100).
    /// </summary>
    private static SKColor ShiftColor(SKColor color, int delta)
    {
        return new SKColor(
            (byte)Math.Clamp(color.Red + delta, 0, 255),
            (byte)Math.Clamp(color.Green + delta, 0, 255),
            (byte)Math.Clamp(color.Blue + delta, 0, 255),
            color.Alpha);
    }

    /// <summary>
    /// Makes a frame up to 3 px wide on every side fully transparent, removing any ink or blur that
    /// reached the border. RenderPng's 16 px minimum means the frame is always 3 px there. The loop
    /// visits every pixel but skips the interior.
    /// </summary>
    private static void ClearTransparentEdge(SKBitmap bitmap)
    {
        var edge = Math.Min(3, Math.Min(bitmap.Width, bitmap.Height));
        for (var y = 0; y < bitmap.Height; y++)
        {
            for (var x = 0; x < bitmap.Width; x++)
            {
                if (x >= edge && y >= edge && x < bitmap.Width - edge && y < bitmap.Height - edge)
                {
                    continue;
                }

                bitmap.SetPixel(x, y, SKColors.Transparent);
            }
        }
    }

    /// <summary>
    /// Scales the alpha of every visible pixel by the clamped percentage. At 99.9% or more the
    /// bitmap is left unchanged. For example, a ratio of 0.4 turns alpha 200 into 80, and fully
    /// transparent pixels are skipped.
    /// </summary>
    private static void ApplyEffectOpacity(SKBitmap bitmap, double percent)
    {
        var ratio = Math.Clamp(percent, 0, 100) / 100;
        if (ratio >= 0.999)
        {
            return;
        }

        for (var y = 0; y < bitmap.Height; y++)
        {
            for (var x = 0; x < bitmap.Width; x++)
            {
                var color = bitmap.GetPixel(x, y);
                if (color.Alpha == 0)
                {
                    continue;
                }

                bitmap.SetPixel(x, y, color.WithAlpha((byte)Math.Clamp((int)Math.Round(color.Alpha * ratio), 0, 255)));
            }
        }
    }

    private static void ApplyBitmapBlur(SKBitmap bitmap, double blurRadius)
    {
        // The radius is clamped to 0 to 40 and passed to the blur filter as its sigma for both
        // axes. Values of 0.1 or less leave the bitmap sharp.
        var radius = (float)Math.Clamp(blurRadius, 0, 40);
        if (radius <= 0.1f)
        {
            return;
        }

        // The blur must read from a copy, because the same bitmap is erased and then used as the
        // drawing target. Clamp tiling repeats edge pixels rather than fading the blur to
        // transparent at the borders.
        using var source = bitmap.Copy();
        bitmap.Erase(SKColors.Transparent);
        using var canvas = new SKCanvas(bitmap);
        using var paint = new SKPaint
        {
            IsAntialias = true,
            ImageFilter = SKImageFilter.CreateBlur(radius, radius, SKShaderTileMode.Clamp)
        };
        canvas.DrawBitmap(source, 0, 0, paint);
    }

    /// <summary>
    /// Returns the fallback for zero or negative input, and otherwise caps the value at 100. For
    /// example, 150 becomes 100, 42 stays 42, and -5 or 0 become the fallback.
    /// </summary>
    private static double ResolvePercent(double value, double fallback)
    {
        return value <= 0 ? fallback : Math.Clamp(value, 0, 100);
    }

    /// <summary>
    /// Matching is exact and case-sensitive. Null or any other key, such as "bold", gives Normal.
    /// </summary>
    private static SKFontStyle ResolveSkiaFontStyle(string key)
    {
        return key switch
        {
            "Bold" => SKFontStyle.Bold,
            "Italic" => SKFontStyle.Italic,
            "BoldItalic" => SKFontStyle.BoldItalic,
            _ => SKFontStyle.Normal
        };
    }

    /// <summary>
    /// Accepts "RRGGBB" as an opaque colour, or "AARRGGBB" with alpha first. Surrounding whitespace
    /// and any leading '#' characters are ignored. For example, "#80FF0000" is red at alpha 128,
    /// while "#FFF", other lengths and non-hex digits return the fallback.
    /// </summary>
    private static SKColor ParseColor(string? hex, SKColor fallback)
    {
        if (string.IsNullOrWhiteSpace(hex))
        {
            return fallback;
        }

        var value = hex.Trim().TrimStart('#');
        try
        {
            if (value.Length == 8)
            {
                var alpha = Convert.ToByte(value[..2], 16);
                var red = Convert.ToByte(value.Substring(2, 2), 16);
                var green = Convert.ToByte(value.Substring(4, 2), 16);
                var blue = Convert.ToByte(value.Substring(6, 2), 16);
                return new SKColor(red, green, blue, alpha);
            }

            if (value.Length == 6)
            {
                var red = Convert.ToByte(value[..2], 16);
                var green = Convert.ToByte(value.Substring(2, 2), 16);
                var blue = Convert.ToByte(value.Substring(4, 2), 16);
                return new SKColor(red, green, blue, 255);
            }
        }
        catch
        {
            return fallback;
        }

        return fallback;
    }
}
