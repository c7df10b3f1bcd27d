/*
 * Maps the editor's string-valued text settings onto WPF text properties and keeps numeric
 * settings within usable ranges. Decoration and case values are toggled or cycled as plain strings
 * and only become TextDecorations or transformed text when applied. Gradient text becomes a
 * diagonal LinearGradientBrush built from two parsed colors, while opacity and line spacing are
 * clamped, with fallbacks for NaN and non-positive input. Unrecognized strings fall back to a
 * neutral result throughout, such as no decoration, unchanged case or left alignment.
 */
using System;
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
    public static class TextFormattingHelper
    {
        public const string DecorationNone = "None";
        public const string DecorationUnderline = "Underline";
        public const string DecorationStrikethrough = "Strikethrough";
        public const string DecorationUnderlineStrikethrough = "UnderlineStrikethrough";
        public const string CaseNone = "None";
        public const string CaseUpper = "Upper";
        public const string CaseLower = "Lower";
        public const string CaseTitle = "Title";

        public static string ApplyCase(string? text, string? caseMode)
        {
            // Null text becomes an empty string, so the result is never null.
            var source = text ?? string.Empty;

            // Unknown modes return the text unchanged, and casing follows the current culture, so
            // results can differ between locales. Title case lowers the text first because
            // ToTitleCase leaves all-uppercase words as they are, so "HELLO world" becomes "Hello
            // World".
            return caseMode switch
            {
                CaseUpper => source.ToUpper(CultureInfo.CurrentCulture),
                CaseLower => source.ToLower(CultureInfo.CurrentCulture),
                CaseTitle => CultureInfo.CurrentCulture.TextInfo.ToTitleCase(source.ToLower(CultureInfo.CurrentCulture)),
                _ => source
            };
        }

        public static void ApplyDecorations(TextBlock textBlock, string? decorationStyle)
        {
            // Null or unknown styles clear decorations by assigning null. The combined style is
            // built with Combine rather than by reusing either static collection.
            textBlock.TextDecorations = decorationStyle switch
            {
                DecorationUnderline => TextDecorations.Underline,
                DecorationStrikethrough => TextDecorations.Strikethrough,
                DecorationUnderlineStrikethrough => Combine(TextDecorations.Underline, TextDecorations.Strikethrough),
                _ => null
            };
        }

        public static void ApplyDecorations(TextBox textBox, string? decorationStyle)
        {
            // Same mapping as the TextBlock overload, applied to a TextBox.
            textBox.TextDecorations = decorationStyle switch
            {
                DecorationUnderline => TextDecorations.Underline,
                DecorationStrikethrough => TextDecorations.Strikethrough,
                DecorationUnderlineStrikethrough => Combine(TextDecorations.Underline, TextDecorations.Strikethrough),
                _ => null
            };
        }

        public static bool HasUnderline(string? decorationStyle)
        {
            // The combined value counts as both underline and strikethrough, so the two flags can
            // be read independently of each other.
            return decorationStyle is DecorationUnderline or DecorationUnderlineStrikethrough;
        }

        public static bool HasStrikethrough(string? decorationStyle)
        {
            return decorationStyle is DecorationStrikethrough or DecorationUnderlineStrikethrough;
        }

        public static string ToggleUnderline(string? decorationStyle)
        {
            // Toggling flips underline and keeps strikethrough as it was. "Strikethrough" becomes
            // "UnderlineStrikethrough", "UnderlineStrikethrough" becomes "Strikethrough", and any
            // unrecognized value counts as no decoration and becomes "Underline".
            if (!HasUnderline(decorationStyle))
            {
                return HasStrikethrough(decorationStyle) ? DecorationUnderlineStrikethrough : DecorationUnderline;
            }

            return HasStrikethrough(decorationStyle) ? DecorationStrikethrough : DecorationNone;
        }

        public static string ToggleStrikethrough(string? decorationStyle)
        {
            // Mirrors ToggleUnderline for strikethrough: "Underline" becomes
            // "UnderlineStrikethrough" and "Strikethrough" becomes "None".
            if (!HasStrikethrough(decorationStyle))
            {
                return HasUnderline(decorationStyle) ? DecorationUnderlineStrikethrough : DecorationStrikethrough;
            }

            return HasUnderline(decorationStyle) ? DecorationUnderline : DecorationNone;
        }

        public static string NextCaseMode(string? caseMode)
        {
            // Cycles None, Upper, Lower, Title and back to None. Null or empty counts as None,
            // while any other unknown value resets to None.
            return caseMode switch
            {
                CaseNone or "" or null => CaseUpper,
                CaseUpper => CaseLower,
                CaseLower => CaseTitle,
                _ => CaseNone
            };
        }

        public static string NextAlignment(string? alignment)
        {
            // Cycles Left, Center, Right, and null or unknown values restart at Left. Matching
            // here and in ParseTextAlignment is case-sensitive, so "center" is treated as unknown.
            return alignment switch
            {
                "Left" => "Center",
                "Center" => "Right",
                "Right" => "Left",
                _ => "Left"
            };
        }

        public static WpfTextAlignment ParseTextAlignment(string? alignment)
        {
            return alignment switch
            {
                "Center" => WpfTextAlignment.Center,
                "Right" => WpfTextAlignment.Right,
                _ => WpfTextAlignment.Left
            };
        }

        public static bool UsesGradientText(LauncherElementData data)
        {
            // The mode is matched ignoring case, and gradient also needs a non-blank second color;
            // otherwise only the foreground is used.
            return string.Equals(data.TextColorMode, "Gradient", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(data.TextGradientColor);
        }

        public static Brush CreateTextBrush(LauncherElementData data)
        {
            // A null foreground is passed as "#FFFFFF", with White as the other argument to
            // TryParseBrush.
            var baseBrush = UiFactory.TryParseBrush(data.Foreground ?? "#FFFFFF", WpfBrushes.White);

            // The plain brush is returned unless gradient mode is on and both parsed brushes are
            // solid colors, because the gradient is built from their two Color values.
            if (!UsesGradientText(data) || baseBrush is not SolidColorBrush start || UiFactory.TryParseBrush(data.TextGradientColor ?? "#00D9FF", WpfBrushes.DeepSkyBlue) is not SolidColorBrush end)
            {
                return baseBrush;
            }

            // The gradient runs from top-left to bottom-right in coordinates relative to the
            // bounding box, so it stretches with the text's size. Pad holds the end colors outside
            // that range.
            var gradient = new LinearGradientBrush(start.Color, end.Color, new Point(0, 0), new Point(1, 1))
            {
                MappingMode = BrushMappingMode.RelativeToBoundingBox,
                SpreadMethod = GradientSpreadMethod.Pad
            };

            return gradient;
        }

        public static double ResolveOpacity(double opacity)
        {
            // Opacity uses a 0 to 100 scale. NaN means fully opaque and other values are clamped,
            // so 140 becomes 100 and -5 becomes 0.
            return double.IsNaN(opacity) ? 100 : Math.Clamp(opacity, 0, 100);
        }

        public static double ResolveLineSpacing(double lineSpacing)
        {
            // Zero, negative or NaN spacing defaults to 1.2, and other values clamp to 0.8 to 3.0,
            // so 0.5 becomes 0.8 and 5 becomes 3.0.
            return lineSpacing <= 0 || double.IsNaN(lineSpacing) ? 1.2 : Math.Clamp(lineSpacing, 0.8, 3.0);
        }

        public static double ResolveSafeLineSpacing(double lineSpacing)
        {
            // Raises the floor to 1.25, so the default 1.2 and any tighter spacing become 1.25,
            // while 2.0 stays 2.0.
            return Math.Max(1.25, ResolveLineSpacing(lineSpacing));
        }

        private static TextDecorationCollection Combine(TextDecorationCollection first, TextDecorationCollection second)
        {
            // Both inputs are copied into a new collection, so the static TextDecorations
            // collections are left unmodified.
            var merged = new TextDecorationCollection();

            foreach (var decoration in first)
            {
                merged.Add(decoration);
            }

            foreach (var decoration in second)
            {
                merged.Add(decoration);
            }

            return merged;
        }
    }
}
