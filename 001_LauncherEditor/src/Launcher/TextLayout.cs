/*
 * Computes the circle that curved text is laid along for a launcher element. TryGetCircle reads
 * frame size, font and lines from the element data and measures the widest line with
 * MeasureTextWidth, which splits text into grapheme clusters through SplitTextElements.
 * ComputeCurveRadius turns that width into a radius. The circle centre is then placed below or
 * above the text block depending on the curve's sign. Font objects are created and disposed within
 * each call, and no state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LauncherEditor;
using Localization;

namespace Launcher
{
    /// <summary>
    /// 文字特效弯曲几何计算工具类
    /// </summary>
    public static class TextLayout
    {
        /// <summary>
        /// 尝试生成完整的文字特效布局
        /// </summary>
        public static bool TryGetCircle( LauncherElementData data, double elementLeft, double elementTop, out TextCurveCircle circle )
        {
            // Curve values with magnitude under 0.1 count as flat text, so the caller gets false
            // and a default circle.
            if ( Math.Abs( data.TextEffectCurve ) < 0.1 )
            {
                circle = default( TextCurveCircle );
                return false;
            }

            // Zero or negative sizes fall back to a 320×80 frame and a font size of 32, and each
            // value is then raised to a floor; for example, Width 10 gives a 16-wide frame and
            // FontSize 5 gives 8.
            double frameWidth = Math.Max( 16, data.Width <= 0 ? 320 : data.Width );
            double frameHeight = Math.Max( 16, data.Height <= 0 ? 80 : data.Height );
            float fontSize = ( float )Math.Max( 8, data.FontSize <= 0 ? 32 : data.FontSize );

            using SkiaSharp.SKTypeface typeface = SkiaSharp.SKTypeface.FromFamilyName( string.IsNullOrWhiteSpace( data.FontFamily ) ? StringTable.Cl() : data.FontFamily, ToFontStyle( data.FontStyleKey ) );
            using SkiaSharp.SKFont font = new SkiaSharp.SKFont( typeface, fontSize, 1f, 0f );
            
            using SkiaSharp.SKPaint paint = new SkiaSharp.SKPaint
            {
                IsAntialias = true
            };

            // Blank text is replaced by a table default before case conversion, and after one
            // table string is replaced by another the result is split on '\n', so each entry is
            // one line.
            string[] lines = TextStyles.ChangeCase( string.IsNullOrWhiteSpace( data.Text ) ? StringTable.vE() : data.Text, data.TextCaseMode ).Replace( StringTable.aIB(), StringTable.M() ).Split( '\n' );
            // Only the widest line sets the radius, and a zero width falls back to the font size.
            float textWidth = lines.Select( line => MeasureTextWidth( line, font, paint, data.TextLetterSpacing ) ).DefaultIfEmpty( fontSize ).Max();
            if ( textWidth <= 0 ) textWidth = fontSize;

            double radius = ComputeCurveRadius( textWidth, data.TextEffectCurve, fontSize );
            SkiaSharp.SKFontMetrics metrics = font.Metrics;
            float lineHeight = font.Size * ( float )TextStyles.ToMinimumLineHeight( data.TextLineSpacing );
            float blockHeight = Math.Max( lineHeight, lineHeight * Math.Max( 1, lines.Length ) );
            // SkiaSharp reports Ascent as a negative value, so subtracting it moves the first
            // baseline down from the centred block top; the last term adds half the extra lines'
            // height, so three lines add one full lineHeight.
            double blockTop = ( frameHeight - blockHeight ) / 2.0 - metrics.Ascent + ( Math.Max( 1, lines.Length ) - 1 ) * lineHeight / 2.0f;
            double direction = data.TextEffectCurve >= 0 ? 1 : -1;
            
            double centerX = elementLeft + frameWidth / 2.0;
            // Screen Y grows downward, so a positive curve puts the centre one radius below
            // blockTop and a negative curve puts it one radius above.
            double centerY = elementTop + ( direction > 0 ? blockTop + radius : blockTop - radius );

            // The fourth value is the absolute Y of blockTop, the same point the centre was offset
            // from.
            circle = new TextCurveCircle( centerX, centerY, radius, elementTop + blockTop );
            return true;
        }

        /// <summary>
        /// 根据弧长和曲率计算弯曲半径
        /// </summary>
        public static double ComputeCurveRadius( double arcLength, double curve, double fontSize )
        {
            // The curve's magnitude, out of 100, maps linearly to a sweep of 12° to 360°, and the
            // radius is arc length divided by the sweep in radians, floored at 1.35 font sizes;
            // for example, curve 50 gives 186° ≈ 3.246 rad, so a 300-wide line yields a radius of
            // about 92.4.
            double strength = Math.Clamp( Math.Abs( curve ) / 100.0, 0.001, 1.0 );
            double sweep = ( Math.PI / 180.0 ) * ( 12.0 + strength * 348.0 );
            return Math.Max( arcLength / sweep, fontSize * 1.35 );
        }

        /// <summary>
        /// 测量带间距的文本宽度
        /// </summary>
        public static float MeasureTextWidth( string text, SkiaSharp.SKFont font, SkiaSharp.SKPaint paint, double letterSpacing )
        {
            // Empty input still gets a minimal width of 0.28 font sizes rather than zero.
            if ( string.IsNullOrEmpty( text ) ) return font.Size * 0.28f;

            string[] elements = SplitTextElements( text );
            float width = 0;

            for ( int index = 0; index < elements.Length; index++ )
            {
                // Each grapheme counts as at least 0.28 font sizes wide, so glyphs that measure
                // zero still take space. Spacing is added only between elements, so "ab" with
                // spacing 2 measures width(a) + 2 + width(b).
                width += Math.Max( font.MeasureText( elements[ index ], paint ), font.Size * 0.28f );
                if ( index < elements.Length - 1 ) width += ( float )letterSpacing;
            }

            return width;
        }

        /// <summary>
        /// 将文本分割为带有排字含义的文本单元
        /// </summary>
        public static string[] SplitTextElements( string text )
        {
            List<string> elements = new List<string>();
            // Text elements are grapheme clusters, so a base letter with combining marks, or a
            // surrogate pair, stays one unit.
            System.Globalization.TextElementEnumerator enumerator = System.Globalization.StringInfo.GetTextElementEnumerator( text );
            
            while ( enumerator.MoveNext() )
            {
                elements.Add( enumerator.GetTextElement() );
            }

            // An empty string yields one empty element rather than an empty array.
            return elements.Count == 0 ? new string[] { string.Empty } : elements.ToArray();
        }

        /// <summary>
        /// 解析引擎样式 Key 到 SKFontStyle
        /// </summary>
        private static SkiaSharp.SKFontStyle ToFontStyle(string key)
        {
            SkiaSharp.SKFontStyle result;
            // Keys are compared with string ==, which is ordinal and case-sensitive, and a key
            // matching none of the three, including null, maps to Normal.
            if ( key == StringTable.Cm() )
            {
                result = SkiaSharp.SKFontStyle.Bold;
            }
            else if ( key == StringTable.Cn() )
            {
                result = SkiaSharp.SKFontStyle.Italic;
            }
            else if ( key == StringTable.CN() )
            {
                result = SkiaSharp.SKFontStyle.BoldItalic;
            }
            else
            {
                result = SkiaSharp.SKFontStyle.Normal;
            }

            return result;
        }
    }
}
