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
        public static bool TryGetTextBounds( LauncherElementData l, double m, double n, out TextCurveCircle o )
        {
            // A curve whose magnitude is under 0.1 counts as straight text, so no curved layout is
            // produced and the caller gets false with a default rectangle.
            if ( Math.Abs( l.TextEffectCurve ) < 0.1 )
            {
                o = default( TextCurveCircle );
                return false;
            }

            // Zero or negative sizes fall back to 320 by 80 and font size to 32, and each is
            // floored (16, 16, 8) so the radius and baseline math never works on empty dimensions.
            double p = Math.Max( 16, l.Width <= 0 ? 320 : l.Width );
            double q = Math.Max( 16, l.Height <= 0 ? 80 : l.Height );
            float r = ( float )Math.Max( 8, l.FontSize <= 0 ? 32 : l.FontSize );

            using SkiaSharp.SKTypeface s = SkiaSharp.SKTypeface.FromFamilyName( string.IsNullOrWhiteSpace( l.FontFamily ) ? StringTable.Cl() : l.FontFamily, ToFontStyle( l.FontStyleKey ) );
            using SkiaSharp.SKFont t = new SkiaSharp.SKFont( s, r, 1f, 0f );
            
            using SkiaSharp.SKPaint u = new SkiaSharp.SKPaint
            {
                IsAntialias = true
            };

            string[] v = TextStyles.ChangeCase( string.IsNullOrWhiteSpace( l.Text ) ? StringTable.vE() : l.Text, l.TextCaseMode ).Replace( StringTable.aIB(), StringTable.M() ).Split( '\n' );
            // The widest line sets the arc length; an input with no lines falls back to the font
            // size.
            float w = v.Select( line => MeasureTextWidth( line, t, u, l.TextLetterSpacing ) ).DefaultIfEmpty( r ).Max();
            if ( w <= 0 ) w = r;

            // Example: a 200 px line at curve 50 gives a sweep of 12 + 0.5 * 348 = 186 degrees,
            // about 3.246 rad, so the radius is about 61.6; the 1.35 * font size floor (43.2 at
            // size 32) does not apply here.
            double x = ComputeCurveRadius( w, l.TextEffectCurve, r );
            SkiaSharp.SKFontMetrics y = t.Metrics;
            float z = t.Size * ( float )TextStyles.ToMinimumLineHeight( l.TextLineSpacing );
            float aa = Math.Max( z, z * Math.Max( 1, v.Length ) );
            // The baseline of the first line is placed so the whole block of lines is vertically
            // centered in the box, then shifted down by half the extra lines' height.
            double ab = ( q - aa ) / 2.0 - y.Ascent + ( Math.Max( 1, v.Length ) - 1 ) * z / 2.0f;
            double ac = l.TextEffectCurve >= 0 ? 1 : -1;
            
            double ad = m + p / 2.0;
            // A positive curve puts the circle center below the baseline by the radius, and a
            // negative curve puts it above.
            double ae = n + ( ac > 0 ? ab + x : ab - x );

            o = new TextCurveCircle( ad, ae, x, n + ab );
            return true;
        }

        /// <summary>
        /// 根据弧长和曲率计算弯曲半径
        /// </summary>
        public static double ComputeCurveRadius( double l, double m, double n )
        {
            // The curve magnitude is mapped to 0.001 through 1, so curves beyond ±100 sweep no
            // further than 360 degrees.
            double o = Math.Clamp( Math.Abs( m ) / 100.0, 0.001, 1.0 );
            double p = ( Math.PI / 180.0 ) * ( 12.0 + o * 348.0 );
            // The font-size floor keeps the radius from becoming so small on short text that
            // glyphs overlap at the center.
            return Math.Max( l / p, n * 1.35 );
        }

        /// <summary>
        /// 测量带间距的文本宽度
        /// </summary>
        public static float MeasureTextWidth( string l, SkiaSharp.SKFont m, SkiaSharp.SKPaint n, double o )
        {
            // Empty lines and narrow elements are given at least 0.28 em, so a blank or zero-width
            // glyph still takes up space along the arc.
            if ( string.IsNullOrEmpty( l ) ) return m.Size * 0.28f;

            string[] p = SplitTextElements( l );
            float q = 0;

            for ( int r = 0; r < p.Length; r++ )
            {
                q += Math.Max( m.MeasureText( p[ r ], n ), m.Size * 0.28f );
                // Letter spacing is added only between elements, not after the last one.
                if ( r < p.Length - 1 ) q += ( float )o;
            }

            return q;
        }

        /// <summary>
        /// 将文本分割为带有排字含义的文本单元
        /// </summary>
        public static string[] SplitTextElements( string l )
        {
            List<string> m = new List<string>();
            System.Globalization.TextElementEnumerator n = System.Globalization.StringInfo.GetTextElementEnumerator( l );
            
            while ( n.MoveNext() )
            {
                m.Add( n.GetTextElement() );
            }

            // An empty string still yields one empty element, so callers always get at least one
            // entry.
            return m.Count == 0 ? new string[] { string.Empty } : m.ToArray();
        }

        /// <summary>
        /// 解析引擎样式 Key 到 SKFontStyle
        /// </summary>
        private static SkiaSharp.SKFontStyle ToFontStyle(string key)
        {
            SkiaSharp.SKFontStyle result;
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
