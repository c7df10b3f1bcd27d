/*
 * Computes the circle that curved text is laid along for an element, using SkiaSharp font metrics
 * to measure the widest line and to place the text baseline inside the element frame. TryGetCircle
 * fills in defaults for a missing size, font or text, and measures each line with
 * MeasureLineWidth, which splits the line into grapheme elements through SplitTextElements. It
 * then turns that width and the curve strength into a radius with ResolveRadius and puts the
 * center above or below the baseline depending on the sign of the curve. Line height comes from
 * TextFormattingHelper.ResolveSafeLineSpacing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Runtime.ExceptionServices;
using SkiaSharp;
using WpfBrushes = System.Windows.Media.Brushes;
using WpfFontStyles = System.Windows.FontStyles;
using WpfTextAlignment = System.Windows.TextAlignment;

namespace LauncherEditor
{
    public static class TextCurveGeometryHelper
    {
        public static bool TryGetCircle(LauncherElementData data, double elementLeft, double elementTop, out TextCurveCircle circle)
        {
            circle = default;

            // Curve values within ±0.1 count as straight text, so no circle is produced and the
            // out value stays default.
            if (Math.Abs(data.TextEffectCurve) < 0.1)
            {
                return false;
            }

            // Non-positive sizes fall back to 320 by 80 and a font size of 32, and then minimums
            // of 16, 16 and 8 apply. For example, a Width of -5 becomes 320 and a Width of 10
            // becomes 16.
            var frameWidth = Math.Max(16, data.Width <= 0 ? 320 : data.Width);
            var frameHeight = Math.Max(16, data.Height <= 0 ? 80 : data.Height);
            var fontSize = (float)Math.Max(8, data.FontSize <= 0 ? 32 : data.FontSize);

            using var typeface = SKTypeface.FromFamilyName(string.IsNullOrWhiteSpace(data.FontFamily) ? "Segoe UI" : data.FontFamily, ResolveSkiaFontStyle(data.FontStyleKey));
            using var font = new SKFont(typeface, fontSize);
            using var paint = new SKPaint { IsAntialias = true };

            // Blank text is measured as the placeholder "Text". CRLF is folded to LF before
            // splitting so that a trailing '\r' is not measured as a glyph.
            var renderText = TextFormattingHelper.ApplyCase(string.IsNullOrWhiteSpace(data.Text) ? "Text" : data.Text, data.TextCaseMode).Replace("\r\n", "\n");
            var lines = renderText.Split('\n');
            var textWidth = (float)lines.Select(line => MeasureLineWidth(line, font, paint, data.TextLetterSpacing)).DefaultIfEmpty(fontSize).Max();

            // Negative letter spacing can pull the summed width to zero or below, and falling back
            // to the font size keeps the radius positive.
            if (textWidth <= 0)
            {
                textWidth = fontSize;
            }

            var radius = ResolveRadius(textWidth, data.TextEffectCurve, fontSize);
            var metrics = font.Metrics;
            // ResolveSafeLineSpacing never returns less than 1.25, so at size 32 the line height
            // is at least 40.
            var lineHeight = font.Size * (float)TextFormattingHelper.ResolveSafeLineSpacing(data.TextLineSpacing);
            var blockHeight = Math.Max(lineHeight, lineHeight * Math.Max(1, lines.Length));
            // Skia reports Ascent as a negative value, so subtracting it moves down to a baseline.
            // The extra-line term cancels the taller block, so the result equals (frameHeight -
            // lineHeight) / 2 - Ascent for any line count. That is the baseline of one line
            // centered in the frame, for example (80 - 40) / 2 = 20 plus the ascent distance.
            var blockTop = (frameHeight - blockHeight) / 2.0 - metrics.Ascent + ((Math.Max(1, lines.Length) - 1) * lineHeight / 2f);
            var direction = data.TextEffectCurve >= 0 ? 1.0 : -1.0;
            var centerX = elementLeft + frameWidth / 2.0;
            // A positive curve puts the center one radius below that baseline, and a negative
            // curve puts it one radius above.
            var centerY = elementTop + (direction > 0 ? blockTop + radius : blockTop - radius);

            // The last argument is the same baseline in the caller's coordinates, shifted by
            // elementTop.
            circle = new TextCurveCircle(centerX, centerY, radius, elementTop + blockTop);
            return true;
        }

        public static double ResolveRadius(double textWidth, double curve, double fontSize)
        {
            // Curve strength maps linearly to an arc of 12 to 360 degrees, and the radius is the
            // one whose arc of that angle equals the text width. For example, curve 50 gives 186
            // degrees (about 3.246 radians), so a width of 300 yields a radius of about 92.4.
            // Curves above 100 clamp to a full circle, and the result is never below 1.35 times
            // the font size (43.2 at size 32).
            var normalized = Math.Clamp(Math.Abs(curve) / 100.0, 0.001, 1.0);
            var arcDegrees = 12 + (normalized * 348);
            var arcLength = (Math.PI / 180.0) * arcDegrees;
            return Math.Max(textWidth / arcLength, fontSize * 1.35);
        }

        public static float MeasureLineWidth(string text, SKFont font, SKPaint paint, double letterSpacing)
        {
            // An empty line still gets a width of 0.28 times the font size, so blank lines take
            // part in the widest-line measurement.
            if (string.IsNullOrEmpty(text))
            {
                return font.Size * 0.28f;
            }

            var glyphs = SplitTextElements(text);
            var width = 0f;

            for (var index = 0; index < glyphs.Length; index++)
            {
                // Each grapheme is measured on its own and given at least 0.28 times the font
                // size, so zero-width or narrow marks still take space. Letter spacing is added
                // only between elements: "AB" with spacing 2 measures width(A) + 2 + width(B).
                width += Math.Max(font.MeasureText(glyphs[index], paint), font.Size * 0.28f);

                if (index < glyphs.Length - 1)
                {
                    width += (float)letterSpacing;
                }
            }

            return width;
        }

        public static string[] SplitTextElements(string text)
        {
            var glyphs = new List<string>();
            // Text elements are grapheme clusters, so a base letter with combining marks, or a
            // surrogate pair, stays one entry and is measured and spaced as one glyph.
            var enumerator = StringInfo.GetTextElementEnumerator(text);

            while (enumerator.MoveNext())
            {
                glyphs.Add(enumerator.GetTextElement());
            }

            // Empty input yields a single empty string rather than an empty array, so callers
            // always get at least one element.
            return glyphs.Count == 0 ? [string.Empty] : glyphs.ToArray();
        }

        private static SKFontStyle ResolveSkiaFontStyle(string key)
        {
            // Keys match case-sensitively, and any other value, including null, gives the normal
            // upright style.
            return key switch
            {
                "Bold" => SKFontStyle.Bold,
                "Italic" => SKFontStyle.Italic,
                "BoldItalic" => SKFontStyle.BoldItalic,
                _ => SKFontStyle.Normal
            };
        }
    }
}
