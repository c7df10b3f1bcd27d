/*
 * Provides stateless helpers that turn an element's stored text settings into WPF values.
 * Decoration, case and alignment settings are strings compared against StringTable values. The
 * toggle and cycle methods return the next such string. The apply and convert methods map a string
 * onto TextDecorations, re-cased text or a TextAlignment, and unrecognised strings fall back to no
 * decoration, unchanged text or left alignment. The class also builds a two-colour gradient text
 * brush and clamps opacity and line-height numbers into fixed ranges.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LauncherEditor;
using Localization;

namespace Launcher
{
    public static class TextStyles
    {
        public const string DecorationNone = "None";
        public const string DecorationUnderline = "Underline";
        public const string DecorationStrikethrough = "Strikethrough";
        public const string DecorationUnderlineStrikethrough = "UnderlineStrikethrough";
        public const string CaseNone = "None";
        public const string CaseUpper = "Upper";
        public const string CaseLower = "Lower";
        public const string CaseTitle = "Title";

        #region Formatting

        /// <summary>
        /// Null text becomes empty, so the result is never null. The title-case branch lowercases
        /// first because TextInfo.ToTitleCase leaves words written entirely in capitals unchanged,
        /// so text typed in capitals would otherwise stay in capitals.
        /// </summary>
        public static string ChangeCase(string text, string caseMode)
        {
            var value = text ?? string.Empty;

            return caseMode switch
            {
                var _ when caseMode == StringTable.ajw() => value.ToUpper(CultureInfo.CurrentCulture),
                var _ when caseMode == StringTable.ajX() => value.ToLower(CultureInfo.CurrentCulture),
                var _ when caseMode == StringTable.ajx() => CultureInfo.CurrentCulture.TextInfo.ToTitleCase(value.ToLower(CultureInfo.CurrentCulture)),
                _ => value
            };
        }

        /// <summary>
        /// Any style that matches none of the three StringTable values, null included, clears the
        /// decorations by assigning null. The combined case needs a new collection built by
        /// Combine.
        /// </summary>
        public static void ApplyTextDecoration(TextBlock textBlock, string decorationStyle)
        {
            textBlock.TextDecorations = decorationStyle switch
            {
                var _ when decorationStyle == StringTable.ajY() => TextDecorations.Underline,
                var _ when decorationStyle == StringTable.ajy() => TextDecorations.Strikethrough,
                var _ when decorationStyle == StringTable.ajZ() => Combine(TextDecorations.Underline, TextDecorations.Strikethrough),
                _ => null
            };
        }

        /// <summary>
        /// Uses the same mapping as the TextBlock overload, applied to a TextBox. Change both
        /// overloads together so the two control kinds stay in step.
        /// </summary>
        public static void ApplyTextDecoration(TextBox textBox, string decorationStyle)
        {
            textBox.TextDecorations = decorationStyle switch
            {
                var _ when decorationStyle == StringTable.ajY() => TextDecorations.Underline,
                var _ when decorationStyle == StringTable.ajy() => TextDecorations.Strikethrough,
                var _ when decorationStyle == StringTable.ajZ() => Combine(TextDecorations.Underline, TextDecorations.Strikethrough),
                _ => null
            };
        }

        /// <summary>
        /// The combined style counts as having an underline, so HasUnderline and HasStrikethrough
        /// are both true for it.
        /// </summary>
        public static bool HasUnderline(string decorationStyle) => decorationStyle == StringTable.ajY() || decorationStyle == StringTable.ajZ();

        public static bool HasStrikethrough(string decorationStyle) => decorationStyle == StringTable.ajy() || decorationStyle == StringTable.ajZ();

        /// <summary>
        /// Flips only the underline and keeps any strikethrough, as TextFormattingHelper does.
        /// </summary>
        public static string ToggleUnderline(string decorationStyle)
        {
            // Each toggle reads the two flags and rebuilds the style from them. For example, a
            // strikethrough-only style gains the underline and becomes the combined value, the
            // combined value loses it and becomes strikethrough only, and with neither flag the
            // result is underline only.
            if (!HasUnderline(decorationStyle))
            {
                return HasStrikethrough(decorationStyle) ? StringTable.ajZ() : StringTable.ajY();
            }

            // Removing the last remaining flag yields the BP() value, which NextCaseMode also
            // treats, like null, as the start of its cycle.
            return HasStrikethrough(decorationStyle) ? StringTable.ajy() : StringTable.BP();
        }

        /// <summary>
        /// Mirrors ToggleUnderline: the underline flag is kept and only the strikethrough flag
        /// flips. Toggling twice returns the starting style for any of the four recognised values.
        /// </summary>
        public static string ToggleStrikethrough(string decorationStyle)
        {
            if (!HasStrikethrough(decorationStyle))
            {
                return HasUnderline(decorationStyle) ? StringTable.ajZ() : StringTable.ajy();
            }

            return HasUnderline(decorationStyle) ? StringTable.ajY() : StringTable.BP();
        }

        /// <summary>
        /// Cycles through four values in a fixed order: null, empty or BP() goes to ajw(), then to
        /// ajX(), then to ajx(). Any other value, ajx() included, returns to BP(). The first three
        /// match the three re-casing branches of ChangeCase.
        /// </summary>
        public static string NextCaseMode(string caseMode)
        {
            return caseMode switch
            {
                var _ when string.IsNullOrEmpty(caseMode) || caseMode == StringTable.BP() => StringTable.ajw(),
                _ when caseMode == StringTable.ajw() => StringTable.ajX(),
                _ when caseMode == StringTable.ajX() => StringTable.ajx(),
                _ => StringTable.BP()
            };
        }

        /// <summary>
        /// Runs a three-step cycle from CX() to el() to Cx() and back. An unrecognised or null
        /// alignment restarts at CX(), the value ToTextAlignment maps to Left.
        /// </summary>
        public static string NextAlignment(string alignment)
        {
            return alignment switch
            {
                var _ when alignment == StringTable.CX() => StringTable.el(),
                var _ when alignment == StringTable.el() => StringTable.Cx(),
                var _ when alignment == StringTable.Cx() => StringTable.CX(),
                _ => StringTable.CX()
            };
        }

        /// <summary>
        /// Unmatched strings, null included, map to Left, so the result is always a defined
        /// TextAlignment.
        /// </summary>
        public static System.Windows.TextAlignment ToTextAlignment(string alignment)
        {
            return alignment switch
            {
                var _ when alignment == StringTable.CX() => System.Windows.TextAlignment.Left,
                var _ when alignment == StringTable.Cx() => System.Windows.TextAlignment.Right,
                var _ when alignment == StringTable.el() => System.Windows.TextAlignment.Center,
                _ => System.Windows.TextAlignment.Left
            };
        }

        #endregion

        #region Text Color

        /// <summary>
        /// Both conditions are required: the mode must equal bI() ignoring case, and a second
        /// colour must be present to serve as the gradient's end.
        /// </summary>
        public static bool HasGradientText(LauncherElementData data)
        {
            return string.Equals(data.TextColorMode, StringTable.bI(), StringComparison.OrdinalIgnoreCase)
                && !string.IsNullOrWhiteSpace(data.TextGradientColor);
        }

        /// <summary>
        /// Returns a gradient only when gradient mode is on and both colours parse as solid
        /// colours. In every other case the parsed foreground brush is returned unchanged.
        /// </summary>
        public static Brush GetTextBrush(LauncherElementData data)
        {
            // A null Foreground is replaced by CL() before parsing, and White is passed as the
            // fallback brush.
            var foreground = ControlFactory.TryParseBrush(data.Foreground ?? StringTable.CL(), Brushes.White);
            if (!HasGradientText(data) || foreground is not SolidColorBrush startColor)
            {
                return foreground;
            }

            if (ControlFactory.TryParseBrush(data.TextGradientColor ?? StringTable.ajQ(), Brushes.DeepSkyBlue) is not SolidColorBrush endColor)
            {
                return foreground;
            }

            // The relative points (0,0) and (1,1) run the gradient diagonally from the text's
            // top-left corner to its bottom-right, whatever the element's size. Pad keeps the end
            // colours beyond that line.
            var gradient = new LinearGradientBrush(startColor.Color, endColor.Color, new Point(0, 0), new Point(1, 1))
            {
                MappingMode = BrushMappingMode.RelativeToBoundingBox,
                SpreadMethod = GradientSpreadMethod.Pad
            };

            return gradient;
        }

        #endregion

        #region Opacity

        /// <summary>
        /// Keeps an opacity percentage within 0 to 100: 150 gives 100, -5 gives 0, and NaN is
        /// caught first and gives 100.
        /// </summary>
        public static double ClampPercent(double opacity)
        {
            if (double.IsNaN(opacity))
            {
                return 100;
            }

            return Math.Clamp(opacity, 0, 100);
        }

        #endregion

        #region Line Height

        /// <summary>
        /// Zero, negative values and NaN fall back to 1.2. Other values are clamped, so 0.5 gives
        /// 0.8 and 5 gives 3.0.
        /// </summary>
        public static double ClampLineHeight(double lineHeight)
        {
            if (lineHeight <= 0 || double.IsNaN(lineHeight))
            {
                return 1.2;
            }

            return Math.Clamp(lineHeight, 0.8, 3.0);
        }

        /// <summary>
        /// Raises the clamped value to at least 1.25: 0.9 gives 1.25, 2 stays 2, and 0 becomes 1.2
        /// and then 1.25.
        /// </summary>
        public static double ToMinimumLineHeight(double lineHeight) => Math.Max(1.25, ClampLineHeight(lineHeight));

        #endregion

        /// <summary>
        /// Builds a fresh collection holding the entries of both inputs instead of adding to either
        /// of the shared static TextDecorations collections.
        /// </summary>
        private static TextDecorationCollection Combine(TextDecorationCollection left, TextDecorationCollection right)
        {
            var value = new TextDecorationCollection();

            foreach (var item in left)
            {
                value.Add(item);
            }

            foreach (var item in right)
            {
                value.Add(item);
            }

            return value;
        }
    }
}
