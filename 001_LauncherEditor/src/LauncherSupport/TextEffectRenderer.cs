/*
 * Renders a launcher element's text into a transparent PNG with SkiaSharp and can wrap it as a WPF
 * BitmapImage. RenderTextPng sizes a canvas from the element and builds the text paint and font.
 * It then lays the text out on straight lines or along a circular arc. Each run it draws goes
 * through DrawStyledText, which picks an effect routine by the uppercased style key and may add an
 * accent pass. The finished bitmap is blurred, faded and given a cleared border, in that order,
 * before PNG encoding. The effect routines clone any paint they change, so the caller's paint
 * keeps its settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using Launcher;
using LauncherEditor;
using SkiaSharp;
using System.Windows;
using Localization;
namespace LauncherSupport;

public static class TextEffectRenderer
{
	/// <summary>
	/// The style names offered as presets, in this order. Its first entry is also the default style
	/// that NeedsTextEffects and RenderTextPng fall back to.
	/// </summary>
	private static readonly IReadOnlyList<string> PresetNames = new string[28]
	{
		StringTable.BP(),
		StringTable.HJ(),
		StringTable.Hh(),
		StringTable.Hf(),
		StringTable.afv(),
		StringTable.HM(),
		StringTable.HO(),
		StringTable.ajg(),
		StringTable.aee(),
		StringTable.cE(),
		StringTable.ajH(),
		StringTable.aeK(),
		StringTable.ael(),
		StringTable.aen(),
		StringTable.aep(),
		StringTable.aer(),
		StringTable.aet(),
		StringTable.aeV(),
		StringTable.aeX(),
		StringTable.aeZ(),
		StringTable.aFB(),
		StringTable.aFD(),
		StringTable.aFe(),
		StringTable.ajh(),
		StringTable.ajI(),
		StringTable.aFK(),
		StringTable.aFM(),
		StringTable.aFO()
	};

	/// <summary>
	/// Hands out the shared array typed as a read-only list; no copy is made.
	/// </summary>
	public static IReadOnlyList<string> GetPresetNames() => PresetNames;

	/// <summary>
	/// Decides whether the element needs this renderer rather than plain text.
	/// </summary>
	public static bool NeedsTextEffects(LauncherElementData element)
	{
		// A curve or letter spacing above 0.1 in magnitude always needs effects. Otherwise only a
		// non-blank style that differs, ignoring case, from the StringTable.BP() value does.
		// Example: curve 0.05, spacing 0 and a blank style give false.
		if (Math.Abs(element.TextEffectCurve) <= 0.1 && Math.Abs(element.TextLetterSpacing) <= 0.1)
		{
			if (!string.IsNullOrWhiteSpace(element.TextEffectStyle))
			{
				return !string.Equals(element.TextEffectStyle, StringTable.BP(), StringComparison.OrdinalIgnoreCase);
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Wraps the PNG from RenderTextPng in a BitmapImage.
	/// </summary>
	public static BitmapImage RenderTextBitmap(LauncherElementData element)
	{
		using MemoryStream memoryStream = RenderTextPng(element);
		BitmapImage image = new BitmapImage();
		image.BeginInit();
		// OnLoad makes EndInit read the whole stream at once, so the using block can dispose the
		// stream when the method returns.
		image.CacheOption = BitmapCacheOption.OnLoad;
		image.StreamSource = memoryStream;
		image.EndInit();
		// Freezing makes the image read-only, so it can be used from threads other than the one
		// that created it.
		image.Freeze();
		return image;
	}

	public static MemoryStream RenderTextPng(LauncherElementData element)
	{
		// A non-positive width falls back to 320 and a non-positive height to 80. Each is rounded
		// up and kept at least 16 pixels. Example: a width of 10.2 becomes 11 and then 16.
		int width = Math.Max(16, (int)Math.Ceiling((element.Width <= 0.0) ? 320.0 : element.Width));
		int height = Math.Max(16, (int)Math.Ceiling((element.Height <= 0.0) ? 80.0 : element.Height));
		using SKBitmap bitmap = new SKBitmap(new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Premul));
		using SKCanvas canvas = new SKCanvas(bitmap);
		// The bitmap starts fully transparent, so only drawn pixels have alpha.
		canvas.Clear(SKColors.Transparent);
		// Blank text is replaced by the StringTable.vE() value before the element's case mode is
		// applied. The font size that follows falls back to 32 when non-positive and is kept at
		// least 8.
		string text = TextStyles.ChangeCase(string.IsNullOrWhiteSpace(element.Text) ? StringTable.vE() : element.Text, element.TextCaseMode);
		using SKTypeface typeface = SKTypeface.FromFamilyName(string.IsNullOrWhiteSpace(element.FontFamily) ? StringTable.Cl() : element.FontFamily, ToFontStyle(element.FontStyleKey));
		using SKPaint paint = CreateTextPaint(element, width, height);
		using SKFont font = new SKFont(typeface, (float)Math.Max(8.0, (element.FontSize <= 0.0) ? 32.0 : element.FontSize));
		// A null style means the first preset.
		string textEffectStyle = element.TextEffectStyle ?? StringTable.BP();
		SKColor textEffectColor = ParseColor(element.TextEffectColor, SKColors.DeepSkyBlue);
		// The effect size scales with the font size through the spread percent, which defaults to
		// 50. Example: font 32 with spread 50 gives 32 × 1.0 = 32, and spread 100 gives 48.
		float effectSize = font.Size * (float)(0.5 + PercentOrDefault(element.TextEffectSpread, 50.0) / 100.0);
		// A curve above 0.1 in magnitude switches to arc layout. Otherwise each line is drawn
		// straight.
		if (Math.Abs(element.TextEffectCurve) > 0.1)
		{
			DrawCurvedLines(canvas, text, width, height, font, paint, textEffectStyle, textEffectColor, effectSize, element);
		}
		else
		{
			DrawStraightLines(canvas, text, width, height, font, paint, textEffectStyle, textEffectColor, effectSize, element);
		}
		// Blur runs before opacity and edge clearing, so the later steps act on the blurred
		// pixels.
		ApplyBlur(bitmap, element.TextBlurRadius);
		// The two percentages multiply. Example: effect opacity 80 and text opacity 50 give 40
		// percent.
		ApplyOpacity(bitmap, PercentOrDefault(element.TextEffectOpacity, 100.0) * TextStyles.ClampPercent(element.TextOpacity) / 100.0);
		// Clearing the border last keeps the blur from spreading ink back into it.
		ClearEdges(bitmap);
		using SKImage image = SKImage.FromBitmap(bitmap);
		using SKData data = image.Encode(SKEncodedImageFormat.Png, 100);
		// The stream is rewound for reading and belongs to the caller, who must dispose it.
		MemoryStream memoryStream = new MemoryStream();
		data.SaveTo(memoryStream);
		memoryStream.Position = 0L;
		return memoryStream;
	}

	/// <summary>
	/// Draws the stroke first and the fill on top. The fill hides the inner half of the stroke, so
	/// the visible outline is about half the stroke width outside the glyph.
	/// </summary>
	private static void DrawOutlined(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint paint, SKColor strokeColor, float strokeWidth)
	{
		using SKPaint strokePaint = paint.Clone();
		strokePaint.Style = SKPaintStyle.Stroke;
		strokePaint.StrokeWidth = strokeWidth;
		strokePaint.Color = strokeColor;
		// The join comes from the base paint, whose join CreateTextPaint sets from the roundness
		// percent.
		strokePaint.StrokeJoin = paint.StrokeJoin;
		canvas.DrawText(text, x, y, SKTextAlign.Left, font, strokePaint);
		canvas.DrawText(text, x, y, SKTextAlign.Left, font, paint);
	}

	/// <summary>
	/// Picks an effect by comparing the uppercased style with the StringTable keys. Any style that
	/// matches no key is drawn as plain text. Branches that tint the text clone the paint and
	/// override only its colour.
	/// </summary>
	private static void DrawStyledText(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint paint, string style, SKColor effectColor, float effectSize)
	{
		// Matching is exact string equality on this invariant-culture uppercase form.
		string key = style.ToUpperInvariant();
		if (key == StringTable.aJR())
		{
			DrawOutlined(canvas, text, x, y, font, paint, effectColor, Math.Max(2f, effectSize * 0.08f));
		}
		else if (key == StringTable.aJU())
		{
			DrawGlow(canvas, text, x, y, font, paint, effectColor, effectSize);
		}
		else if (key == StringTable.aJw())
		{
			DrawDropShadow(canvas, text, x, y, font, paint, effectSize);
		}
		else if (key == StringTable.aJx())
		{
			DrawExtruded(canvas, text, x, y, font, paint, effectColor, effectSize);
		}
		else if (key == StringTable.aJY())
		{
			DrawChromaticSplit(canvas, text, x, y, font, paint);
		}
		else if (key == StringTable.aJy())
		{
			DrawBoldOutline(canvas, text, x, y, font, paint, effectSize);
		}
		else if (key == StringTable.aJu())
		{
			DrawGold(canvas, text, x, y, font, effectSize);
		}
		else if (key == StringTable.aJV())
		{
			DrawFire(canvas, text, x, y, font, paint, effectSize);
		}
		else if (key == StringTable.aja())
		{
			using SKPaint tinted = paint.Clone();
			// This preset and the other tinted branches replace the user's foreground colour with
			// fixed colours.
			tinted.Color = new SKColor(120, byte.MaxValue, 150);
			DrawGlow(canvas, text, x, y, font, tinted, new SKColor(36, byte.MaxValue, 105), effectSize);
		}
		else if (key == StringTable.ajC())
		{
			using SKPaint tinted = paint.Clone();
			tinted.Color = new SKColor(byte.MaxValue, 178, 24);
			DrawExtruded(canvas, text, x, y, font, tinted, new SKColor(132, 58, 0), effectSize);
		}
		else if (key == StringTable.aJZ())
		{
			using SKPaint tinted = paint.Clone();
			tinted.Color = new SKColor(byte.MaxValue, 128, 232);
			DrawOutlined(canvas, text, x, y, font, tinted, new SKColor(87, byte.MaxValue, 245), Math.Max(2f, effectSize * 0.06f));
		}
		else if (key == StringTable.ajc())
		{
			DrawBeveled(canvas, text, x, y, font, effectSize, new SKColor(232, 236, 244), new SKColor(70, 76, 88));
		}
		else if (key == StringTable.aJr())
		{
			DrawGlossy(canvas, text, x, y, font, effectSize, new SKColor(218, byte.MaxValue, byte.MaxValue), new SKColor(74, 218, byte.MaxValue), SKColors.White);
		}
		else if (key == StringTable.aJS() || key == StringTable.ajD())
		{
			// Two keys share the stone routine. The warm palette is chosen by comparing the
			// original style, ignoring case, with the StringTable.aFK() value.
			DrawStone(canvas, text, x, y, font, effectSize, style.Equals(StringTable.aFK(), StringComparison.OrdinalIgnoreCase));
		}
		else if (key == StringTable.aJz())
		{
			DrawChrome(canvas, text, x, y, font, effectSize);
		}
		else if (key == StringTable.ajf())
		{
			DrawIce(canvas, text, x, y, font, effectSize);
		}
		else if (key == StringTable.aJv())
		{
			DrawLava(canvas, text, x, y, font, effectSize);
		}
		else if (key == StringTable.aJs())
		{
			DrawGlossy(canvas, text, x, y, font, effectSize, new SKColor(142, byte.MaxValue, 176), new SKColor(0, 133, 86), new SKColor(213, byte.MaxValue, 228));
		}
		else if (key == StringTable.aJW())
		{
			DrawGlossy(canvas, text, x, y, font, effectSize, new SKColor(byte.MaxValue, 123, 147), new SKColor(148, 0, 39), new SKColor(byte.MaxValue, 220, 225));
		}
		else if (key == StringTable.ajd())
		{
			DrawGlitchOutline(canvas, text, x, y, font, paint, effectSize);
		}
		else if (key == StringTable.ajE())
		{
			DrawCandy(canvas, text, x, y, font, effectSize);
		}
		else if (key == StringTable.ajA())
		{
			DrawEmbossed(canvas, text, x, y, font, paint, effectSize);
		}
		else if (key == StringTable.aJT())
		{
			DrawEngraved(canvas, text, x, y, font, paint, effectSize);
		}
		else if (key == StringTable.aje())
		{
			DrawRoyal(canvas, text, x, y, font, effectSize);
		}
		else if (key == StringTable.ajB())
		{
			DrawHolographic(canvas, text, x, y, font, effectSize);
		}
		else if (key == StringTable.ajF())
		{
			DrawComic(canvas, text, x, y, font, effectSize);
		}
		else if (key == StringTable.ajb())
		{
			using SKPaint tinted = paint.Clone();
			tinted.Color = new SKColor(byte.MaxValue, 236, byte.MaxValue);
			DrawGlow(canvas, text, x, y, font, tinted, new SKColor(byte.MaxValue, 32, 210), effectSize);
		}
		else if (key == StringTable.ajG())
		{
			DrawBeveled(canvas, text, x, y, font, effectSize, new SKColor(184, 220, byte.MaxValue), new SKColor(27, 66, 107));
		}
		else if (key == StringTable.aJt())
		{
			DrawGlossy(canvas, text, x, y, font, effectSize, new SKColor(248, byte.MaxValue, byte.MaxValue), new SKColor(120, 170, byte.MaxValue), new SKColor(byte.MaxValue, byte.MaxValue, byte.MaxValue));
			// A thin outline drawn with the caller's paint goes over the glossy face; DrawOutlined
			// draws that paint's fill on top of the stroke.
			DrawOutlined(canvas, text, x, y, font, paint, new SKColor(166, 234, byte.MaxValue), Math.Max(1.5f, effectSize * 0.035f));
		}
		else if (key == StringTable.aJX())
		{
			DrawBeveled(canvas, text, x, y, font, effectSize, new SKColor(byte.MaxValue, byte.MaxValue, byte.MaxValue), new SKColor(112, 118, 132));
		}
		else
		{
			// Unmatched styles draw the text once with the base paint and no effect.
			canvas.DrawText(text, x, y, SKTextAlign.Left, font, paint);
		}
		// The accent is drawn over whatever the branch drew, using the element's effect colour
		// rather than the preset's colours.
		if (UsesEffectAccent(key))
		{
			DrawEffectAccent(canvas, text, x, y, font, effectColor, effectSize);
		}
	}

	/// <summary>
	/// Lists 25 keys that get the accent. The dispatched keys aJR, aJU, aJw, aJx, aJY and aJy are
	/// not in the list and get no accent.
	/// </summary>
	private static bool UsesEffectAccent(string key)
	{
		return key == StringTable.aJu() || key == StringTable.aJV() || key == StringTable.aJv() || key == StringTable.aJW() || key == StringTable.aja() || key == StringTable.ajB() || key == StringTable.ajb() || key == StringTable.ajC() || key == StringTable.ajc() || key == StringTable.ajD() || key == StringTable.ajd() || key == StringTable.ajE() || key == StringTable.aje() || key == StringTable.ajF() || key == StringTable.aJZ() || key == StringTable.aJz() || key == StringTable.ajA() || key == StringTable.aJX() || key == StringTable.aJr() || key == StringTable.aJS() || key == StringTable.aJs() || key == StringTable.aJT() || key == StringTable.aJt() || key == StringTable.ajf() || key == StringTable.ajG();
	}

	/// <summary>
	/// Adds a soft blurred fill at alpha 90, then a thin stroke at alpha 180. Example: size 32
	/// gives a blur sigma of max(2, 1.92) = 2 and a stroke width of max(1, 0.8) = 1.
	/// </summary>
	private static void DrawEffectAccent(SKCanvas canvas, string text, float x, float y, SKFont font, SKColor color, float size)
	{
		using SKPaint blurPaint = new SKPaint
		{
			IsAntialias = true,
			Color = color.WithAlpha(90),
			ImageFilter = SKImageFilter.CreateBlur(Math.Max(2f, size * 0.06f), Math.Max(2f, size * 0.06f)),
			Style = SKPaintStyle.Fill
		};
		canvas.DrawText(text, x, y, SKTextAlign.Left, font, blurPaint);
		using SKPaint strokePaint = new SKPaint
		{
			IsAntialias = true,
			Color = color.WithAlpha(180),
			Style = SKPaintStyle.Stroke,
			StrokeWidth = Math.Max(1f, size * 0.025f)
		};
		canvas.DrawText(text, x, y, SKTextAlign.Left, font, strokePaint);
	}

	/// <summary>
	/// Lays out each line horizontally on its own baseline, one line height apart.
	/// </summary>
	private static void DrawStraightLines(SKCanvas canvas, string text, int width, int height, SKFont font, SKPaint paint, string style, SKColor effectColor, float effectSize, LauncherElementData element)
	{
		// Line breaks are normalised by replacing the StringTable.aIB() value with the
		// StringTable.M() value, then the text is split on '\n'.
		string[] lines = text.Replace(StringTable.aIB(), StringTable.M()).Split('\n');
		SKFontMetrics metrics = font.Metrics;
		float lineHeight = font.Size * (float)TextStyles.ToMinimumLineHeight(element.TextLineSpacing);
		// An empty split still reserves at least one line height.
		float blockHeight = Math.Max(lineHeight, lineHeight * (float)lines.Length);
		// Skia's Ascent is negative, so subtracting it moves the baseline down by the ascent. When
		// Type, as an integer, is 4 or 5, the block is centred vertically. Otherwise it starts at
		// the top with max(2, 0.16 × font size) of padding, which is 5.12 for font 32.
		float baseline = (((int)element.Type is 4 or 5) ? (((float)height - blockHeight) / 2f - metrics.Ascent) : ((0f - metrics.Ascent) + Math.Max(2f, font.Size * 0.16f)));
		TextAlignment alignment = TextStyles.ToTextAlignment(element.TextAlignment);
		foreach (string line in lines)
		{
			float lineWidth = TextLayout.MeasureTextWidth(line, font, paint, element.TextLetterSpacing);
			// Right alignment uses width minus line width, and anything other than Left or Right
			// centres. A line wider than the canvas gets a negative start and is clipped.
			float left = alignment switch
			{
				TextAlignment.Left => 0f,
				TextAlignment.Right => (float)width - lineWidth,
				_ => ((float)width - lineWidth) / 2f,
			};
			// Letter spacing forces drawing element by element; otherwise the line is drawn as one
			// run.
			if (Math.Abs(element.TextLetterSpacing) > 0.1)
			{
				DrawSpacedLine(canvas, line, left, baseline, font, paint, style, effectColor, effectSize, element);
			}
			else
			{
				// Subtracting bounds.Left moves the run so its ink, not its origin, starts at the
				// aligned position.
				font.MeasureText(line, out var bounds, paint);
				DrawStyledText(canvas, line, left - bounds.Left, baseline, font, paint, style, effectColor, effectSize);
				DrawDecorations(canvas, element, left - bounds.Left, baseline, bounds, paint, font.Size);
			}
			baseline += lineHeight;
		}
	}

	/// <summary>
	/// Draws a line one text element at a time, moving a cursor by each element's advance.
	/// </summary>
	private static void DrawSpacedLine(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint paint, string style, SKColor effectColor, float effectSize, LauncherElementData element)
	{
		string[] parts = TextLayout.SplitTextElements(text);
		float cursor = x;
		for (int i = 0; i < parts.Length; i++)
		{
			float advance = font.MeasureText(parts[i], out var bounds, paint);
			DrawStyledText(canvas, parts[i], cursor - bounds.Left, y, font, paint, style, effectColor, effectSize);
			DrawDecorations(canvas, element, cursor - bounds.Left, y, bounds, paint, font.Size);
			// Each advance is at least 28 percent of the font size, so spaces and narrow marks
			// still move the cursor; for font 32 that is 8.96. Letter spacing is added between
			// elements but not after the last.
			cursor += (float)Math.Max(advance, font.Size * 28f / 100f) + ((i < parts.Length - 1) ? ((float)element.TextLetterSpacing) : 0f);
		}
	}

	/// <summary>
	/// Always centres the line block vertically, whatever the element type, unlike the straight
	/// layout.
	/// </summary>
	private static void DrawCurvedLines(SKCanvas canvas, string text, int width, int height, SKFont font, SKPaint paint, string style, SKColor effectColor, float effectSize, LauncherElementData element)
	{
		string[] lines = text.Replace(StringTable.aIB(), StringTable.M()).Split('\n');
		SKFontMetrics metrics = font.Metrics;
		float lineHeight = font.Size * (float)TextStyles.ToMinimumLineHeight(element.TextLineSpacing);
		float blockHeight = Math.Max(lineHeight, lineHeight * (float)lines.Length);
		float top = ((float)height - blockHeight) / 2f - metrics.Ascent;
		for (int i = 0; i < lines.Length; i++)
		{
			DrawCurvedLine(canvas, lines[i], width, height, top + (float)i * lineHeight, font, paint, style, effectColor, effectSize, element);
		}
	}

	/// <summary>
	/// Places each text element of one line along a circle whose radius comes from
	/// TextLayout.ComputeCurveRadius, rotating each element to follow the arc.
	/// </summary>
	private static void DrawCurvedLine(SKCanvas canvas, string text, int width, int height, float baseline, SKFont font, SKPaint paint, string style, SKColor effectColor, float effectSize, LauncherElementData element)
	{
		string[] parts = TextLayout.SplitTextElements(text);
		float[] advances = new float[parts.Length];
		SKRect[] bounds = new SKRect[parts.Length];
		float totalWidth = 0f;
		for (int i = 0; i < parts.Length; i++)
		{
			float measured = font.MeasureText(parts[i], out bounds[i], paint);
			// Advances use the same 28 percent minimum and between-element spacing as
			// DrawSpacedLine, so both layouts space letters alike.
			advances[i] = (float)Math.Max(measured, font.Size * 28f / 100f) + ((i < parts.Length - 1) ? ((float)element.TextLetterSpacing) : 0f);
			totalWidth += advances[i];
		}
		// A total width of zero or less, such as an empty line, draws nothing.
		if (!(totalWidth <= 0f))
		{
			double curve = Math.Clamp(element.TextEffectCurve, -100.0, 100.0);
			double direction = ((curve >= 0.0) ? 1 : (-1));
			// The curve is clamped to ±100 before the radius is computed; its sign picks which
			// side of the baseline the centre lies on.
			double radius = TextLayout.ComputeCurveRadius(totalWidth, curve, font.Size);
			// Half the arc's angle in radians. Example: a total width of 30 on radius 100 gives a
			// half-angle of 0.15.
			double halfAngle = (double)totalWidth / radius / 2.0;
			double centerX = (double)width / 2.0;
			// For a positive curve the centre lies one radius below the baseline, so the text
			// arches upward. For a negative curve it lies above, and the text sags.
			double centerY = ((direction > 0.0) ? ((double)baseline + radius) : ((double)baseline - radius));
			// Arc positions run from minus half the total width, so the line is centred on the
			// canvas midpoint.
			double offset = (double)(0f - totalWidth) / 2.0;
			for (int j = 0; j < parts.Length; j++)
			{
				float advance = advances[j];
				// Each element sits at the angle of its midpoint along the arc. Example: three
				// advances of 10 on radius 100 give angles -0.1, 0 and 0.1.
				double angle = (offset + (double)advance / 2.0) / radius;
				offset += (double)advance;
				// An element whose angle lies more than 0.05 radians beyond the half-angle is
				// skipped.
				if (!(Math.Abs(angle) > halfAngle + 0.05))
				{
					double px = centerX + radius * Math.Sin(angle);
					// At angle 0 this gives the baseline itself, since baseline + r − r·cos(0)
					// equals the baseline.
					double py = ((direction > 0.0) ? (centerY - radius * Math.Cos(angle)) : (centerY + radius * Math.Cos(angle)));
					// The sign flips for a negative curve so glyphs stay perpendicular to the
					// lower arc.
					float degrees = (float)(angle * 180.0 / Math.PI * direction);
					// Centres the element's ink horizontally on the arc point.
					float left = (0f - bounds[j].Width) / 2f - bounds[j].Left;
					// Save and Restore confine the translate and rotate to this element.
					canvas.Save();
					canvas.Translate((float)px, (float)py);
					canvas.RotateDegrees(degrees);
					DrawStyledText(canvas, parts[j], left, 0f, font, paint, style, effectColor, effectSize);
					DrawDecorations(canvas, element, left, 0f, bounds[j], paint, font.Size);
					canvas.Restore();
				}
			}
		}
	}

	/// <summary>
	/// Draws underline and strikethrough across the ink bounds of the run just drawn. In
	/// per-element layouts the gaps between elements stay undecorated.
	/// </summary>
	private static void DrawDecorations(SKCanvas canvas, LauncherElementData element, float x, float y, SKRect bounds, SKPaint paint, float fontSize)
	{
		if (!TextStyles.HasUnderline(element.TextDecorationStyle) && !TextStyles.HasStrikethrough(element.TextDecorationStyle))
		{
			return;
		}
		using SKPaint linePaint = paint.Clone();
		linePaint.Style = SKPaintStyle.Stroke;
		linePaint.StrokeCap = SKStrokeCap.Round;
		// Example: font 32 gives a line width of 1.76, an underline 3.84 below the baseline and a
		// strikethrough 10.24 above it.
		linePaint.StrokeWidth = Math.Max(1.25f, fontSize * 0.055f);
		float left = x + bounds.Left;
		float right = x + bounds.Right;
		if (TextStyles.HasUnderline(element.TextDecorationStyle))
		{
			float underlineY = y + fontSize * 0.12f;
			canvas.DrawLine(left, underlineY, right, underlineY, linePaint);
		}
		if (TextStyles.HasStrikethrough(element.TextDecorationStyle))
		{
			float strikeY = y - fontSize * 0.32f;
			canvas.DrawLine(left, strikeY, right, strikeY, linePaint);
		}
	}

	/// <summary>
	/// Stacks three blurred copies at alpha 150, widest first, then draws the sharp text on top.
	/// Example: size 32 gives blur radii of 8.96, 5.12 and 2.56.
	/// </summary>
	private static void DrawGlow(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint paint, SKColor glowColor, float size)
	{
		float[] radii = new float[3]
		{
			size * 0.28f,
			size * 0.16f,
			size * 0.08f
		};
		foreach (float radius in radii)
		{
			using SKPaint glowPaint = paint.Clone();
			glowPaint.Color = glowColor.WithAlpha(150);
			glowPaint.ImageFilter = SKImageFilter.CreateBlur(radius, radius);
			canvas.DrawText(text, x, y, SKTextAlign.Left, font, glowPaint);
		}
		canvas.DrawText(text, x, y, SKTextAlign.Left, font, paint);
	}

	/// <summary>
	/// Draws a black shadow at alpha 170, offset down and right by 0.12 × size and blurred by 0.08
	/// × size, under the text.
	/// </summary>
	private static void DrawDropShadow(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint paint, float size)
	{
		using SKPaint shadowPaint = paint.Clone();
		shadowPaint.Color = new SKColor(0, 0, 0, 170);
		shadowPaint.ImageFilter = SKImageFilter.CreateBlur(size * 0.08f, size * 0.08f);
		canvas.DrawText(text, x + size * 0.12f, y + size * 0.12f, SKTextAlign.Left, font, shadowPaint);
		canvas.DrawText(text, x, y, SKTextAlign.Left, font, paint);
	}

	/// <summary>
	/// Draws depth layers from the farthest offset inward so nearer layers cover farther ones, then
	/// draws the face with a white outline. Example: size 32 gives max(4, 5) = 5 layers.
	/// </summary>
	private static void DrawExtruded(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint paint, SKColor depthColor, float size)
	{
		int depth = Math.Max(4, (int)(size * 0.18f));
		using SKPaint depthPaint = paint.Clone();
		depthPaint.Color = depthColor;
		for (int offset = depth; offset >= 1; offset--)
		{
			canvas.DrawText(text, (float)offset + x, (float)offset + y, SKTextAlign.Left, font, depthPaint);
		}
		DrawOutlined(canvas, text, x, y, font, paint, SKColors.White.WithAlpha(210), Math.Max(1.5f, size * 0.04f));
	}

	/// <summary>
	/// The cyan and magenta copies use fixed offsets of 3 and 2 pixels that do not scale with size.
	/// </summary>
	private static void DrawChromaticSplit(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint paint)
	{
		using SKPaint cyanPaint = paint.Clone();
		cyanPaint.Color = SKColors.Cyan;
		canvas.DrawText(text, x - 3f, y + 2f, SKTextAlign.Left, font, cyanPaint);
		using SKPaint magentaPaint = paint.Clone();
		magentaPaint.Color = SKColors.Magenta;
		canvas.DrawText(text, x + 3f, y - 2f, SKTextAlign.Left, font, magentaPaint);
		canvas.DrawText(text, x, y, SKTextAlign.Left, font, paint);
	}

	/// <summary>
	/// The stroke is at least 8 wide. A pure white fill is swapped for the fixed colour (216, 255,
	/// 45), and any other fill colour is kept.
	/// </summary>
	private static void DrawBoldOutline(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint paint, float size)
	{
		using SKPaint strokePaint = paint.Clone();
		strokePaint.Style = SKPaintStyle.Stroke;
		strokePaint.StrokeWidth = Math.Max(8f, size * 0.16f);
		strokePaint.Color = SKColors.DodgerBlue;
		strokePaint.StrokeJoin = paint.StrokeJoin;
		canvas.DrawText(text, x, y, SKTextAlign.Left, font, strokePaint);
		using SKPaint fillPaint = paint.Clone();
		fillPaint.Color = ((paint.Color == SKColors.White) ? new SKColor(216, byte.MaxValue, 45) : paint.Color);
		canvas.DrawText(text, x, y, SKTextAlign.Left, font, fillPaint);
	}

	/// <summary>
	/// Extrudes a gold gradient face, then adds a highlight stroke raised by 0.12 × size.
	/// </summary>
	private static void DrawGold(SKCanvas canvas, string text, float x, float y, SKFont font, float size)
	{
		using SKPaint facePaint = CreateGradientPaint(new SKColor[3]
		{
			new SKColor(byte.MaxValue, 252, 191),
			new SKColor(byte.MaxValue, 187, 36),
			new SKColor(135, 73, 4)
		});
		DrawExtruded(canvas, text, x, y, font, facePaint, new SKColor(118, 61, 0), size);
		DrawHighlightStroke(canvas, text, x, y - size * 0.12f, font, size);
	}

	/// <summary>
	/// Unlike CreateGradientPaint, this gradient runs from size above the baseline to 0.2 × size
	/// below it, so it follows the text position.
	/// </summary>
	private static void DrawFire(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint paint, float size)
	{
		using SKPaint firePaint = paint.Clone();
		firePaint.Shader = SKShader.CreateLinearGradient(new SKPoint(0f, y - size), new SKPoint(0f, y + size * 0.2f), new SKColor[3]
		{
			new SKColor(byte.MaxValue, byte.MaxValue, 170),
			new SKColor(byte.MaxValue, 120, 0),
			new SKColor(145, 0, 0)
		}, null, SKShaderTileMode.Clamp);
		DrawGlow(canvas, text, x, y, font, firePaint, new SKColor(byte.MaxValue, 72, 0), size);
		DrawOutlined(canvas, text, x, y, font, firePaint, new SKColor(180, 32, 0), Math.Max(2f, size * 0.07f));
	}

	/// <summary>
	/// Draws dark depth layers, at least 2 and about 0.1 × size, then the gradient face.
	/// DrawOutlined then draws that face again over its stroke.
	/// </summary>
	private static void DrawBeveled(SKCanvas canvas, string text, float x, float y, SKFont font, float size, SKColor light, SKColor dark)
	{
		using SKPaint depthPaint = new SKPaint
		{
			IsAntialias = true,
			Color = dark.WithAlpha(220),
			Style = SKPaintStyle.Fill
		};
		for (int offset = Math.Max(2, (int)(size * 0.1f)); offset >= 1; offset--)
		{
			canvas.DrawText(text, (float)offset + x, (float)offset + y, SKTextAlign.Left, font, depthPaint);
		}
		using SKPaint facePaint = CreateGradientPaint(new SKColor[5] { light, dark, SKColors.White, dark, light });
		canvas.DrawText(text, x, y, SKTextAlign.Left, font, facePaint);
		DrawOutlined(canvas, text, x, y, font, facePaint, dark, Math.Max(1.5f, size * 0.04f));
	}

	/// <summary>
	/// Draws a blurred halo first, then the gradient face with an edge-coloured outline.
	/// </summary>
	private static void DrawGlossy(SKCanvas canvas, string text, float x, float y, SKFont font, float size, SKColor glow, SKColor edge, SKColor highlight)
	{
		using SKPaint haloPaint = new SKPaint
		{
			IsAntialias = true,
			Color = glow.WithAlpha(120),
			ImageFilter = SKImageFilter.CreateBlur(size * 0.08f, size * 0.08f)
		};
		canvas.DrawText(text, x, y, SKTextAlign.Left, font, haloPaint);
		using SKPaint facePaint = CreateGradientPaint(new SKColor[4] { highlight, glow, edge, glow });
		DrawOutlined(canvas, text, x, y, font, facePaint, edge, Math.Max(2f, size * 0.06f));
	}

	/// <summary>
	/// The face gradient runs from the base colour lightened by 30 through the base to the base
	/// darkened by 45.
	/// </summary>
	private static void DrawStone(SKCanvas canvas, string text, float x, float y, SKFont font, float size, bool warmTone)
	{
		SKColor baseColor = (warmTone ? new SKColor(168, 139, 94) : new SKColor(142, 145, 145));
		SKColor edgeColor = (warmTone ? new SKColor(75, 51, 31) : new SKColor(45, 47, 50));
		using SKPaint facePaint = CreateGradientPaint(new SKColor[3]
		{
			Shade(baseColor, 30),
			baseColor,
			Shade(baseColor, -45)
		});
		DrawOutlined(canvas, text, x, y, font, facePaint, edgeColor, Math.Max(2.5f, size * 0.07f));
	}

	/// <summary>
	/// A striped gradient face is extruded over a dark depth colour.
	/// </summary>
	private static void DrawChrome(SKCanvas canvas, string text, float x, float y, SKFont font, float size)
	{
		using SKPaint facePaint = CreateGradientPaint(new SKColor[5]
		{
			SKColors.White,
			new SKColor(57, 66, 83),
			SKColors.White,
			new SKColor(92, 106, 125),
			SKColors.White
		});
		DrawExtruded(canvas, text, x, y, font, facePaint, new SKColor(31, 39, 51), size);
	}

	/// <summary>
	/// The gradient face gets a blue glow, then a pale thin outline over it.
	/// </summary>
	private static void DrawIce(SKCanvas canvas, string text, float x, float y, SKFont font, float size)
	{
		using SKPaint facePaint = CreateGradientPaint(new SKColor[3]
		{
			SKColors.White,
			new SKColor(164, 238, byte.MaxValue),
			new SKColor(55, 151, 230)
		});
		DrawGlow(canvas, text, x, y, font, facePaint, new SKColor(116, 226, byte.MaxValue), size);
		DrawOutlined(canvas, text, x, y, font, facePaint, new SKColor(232, byte.MaxValue, byte.MaxValue), Math.Max(1.5f, size * 0.035f));
	}

	/// <summary>
	/// Extrudes the face, then draws a glow at 0.8 × size on top.
	/// </summary>
	private static void DrawLava(SKCanvas canvas, string text, float x, float y, SKFont font, float size)
	{
		using SKPaint facePaint = CreateGradientPaint(new SKColor[3]
		{
			new SKColor(byte.MaxValue, 245, 76),
			new SKColor(byte.MaxValue, 72, 0),
			new SKColor(79, 0, 0)
		});
		DrawExtruded(canvas, text, x, y, font, facePaint, new SKColor(79, 0, 0), size);
		DrawGlow(canvas, text, x, y, font, facePaint, new SKColor(byte.MaxValue, 68, 0), size * 0.8f);
	}

	/// <summary>
	/// Adds a thin cyan stroke over the chromatic split.
	/// </summary>
	private static void DrawGlitchOutline(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint paint, float size)
	{
		DrawChromaticSplit(canvas, text, x, y, font, paint);
		using SKPaint strokePaint = paint.Clone();
		strokePaint.Color = SKColors.Cyan;
		strokePaint.Style = SKPaintStyle.Stroke;
		strokePaint.StrokeWidth = Math.Max(1.5f, size * 0.035f);
		canvas.DrawText(text, x, y, SKTextAlign.Left, font, strokePaint);
	}

	/// <summary>
	/// The candy gradient face gets a dark pink outline.
	/// </summary>
	private static void DrawCandy(SKCanvas canvas, string text, float x, float y, SKFont font, float size)
	{
		using SKPaint facePaint = CreateGradientPaint(new SKColor[4]
		{
			new SKColor(byte.MaxValue, 72, 126),
			SKColors.White,
			new SKColor(byte.MaxValue, 72, 126),
			new SKColor(byte.MaxValue, 210, 58)
		});
		DrawOutlined(canvas, text, x, y, font, facePaint, new SKColor(170, 0, 65), Math.Max(2f, size * 0.06f));
	}

	/// <summary>
	/// A shadow down-right and a highlight up-left are drawn before the face, which covers their
	/// middles and leaves only the offset rims.
	/// </summary>
	private static void DrawEmbossed(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint paint, float size)
	{
		using (SKPaint shadowPaint = paint.Clone())
		{
			shadowPaint.Color = SKColors.Black.WithAlpha(160);
			canvas.DrawText(text, x + size * 0.045f, y + size * 0.045f, SKTextAlign.Left, font, shadowPaint);
		}
		using SKPaint highlightPaint = paint.Clone();
		highlightPaint.Color = SKColors.White.WithAlpha(210);
		canvas.DrawText(text, x - size * 0.035f, y - size * 0.035f, SKTextAlign.Left, font, highlightPaint);
		canvas.DrawText(text, x, y, SKTextAlign.Left, font, paint);
	}

	/// <summary>
	/// Draws a dark copy, then a translucent stroke in the text colour offset up-left, leaving the
	/// face dark.
	/// </summary>
	private static void DrawEngraved(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint paint, float size)
	{
		using (SKPaint darkPaint = paint.Clone())
		{
			darkPaint.Color = SKColors.Black.WithAlpha(210);
			canvas.DrawText(text, x, y, SKTextAlign.Left, font, darkPaint);
		}
		using SKPaint strokePaint = paint.Clone();
		strokePaint.Color = paint.Color.WithAlpha(155);
		strokePaint.Style = SKPaintStyle.Stroke;
		strokePaint.StrokeWidth = Math.Max(1.5f, size * 0.04f);
		canvas.DrawText(text, x - size * 0.035f, y - size * 0.035f, SKTextAlign.Left, font, strokePaint);
	}

	/// <summary>
	/// Extrudes a purple gradient, then outlines it in gold.
	/// </summary>
	private static void DrawRoyal(SKCanvas canvas, string text, float x, float y, SKFont font, float size)
	{
		using SKPaint facePaint = CreateGradientPaint(new SKColor[3]
		{
			new SKColor(byte.MaxValue, 241, 158),
			new SKColor(115, 49, 184),
			new SKColor(43, 12, 89)
		});
		DrawExtruded(canvas, text, x, y, font, facePaint, new SKColor(36, 11, 74), size);
		DrawOutlined(canvas, text, x, y, font, facePaint, new SKColor(byte.MaxValue, 222, 76), Math.Max(1.5f, size * 0.035f));
	}

	/// <summary>
	/// A glow at 0.7 × size sits under a faint white outline.
	/// </summary>
	private static void DrawHolographic(SKCanvas canvas, string text, float x, float y, SKFont font, float size)
	{
		using SKPaint facePaint = CreateGradientPaint(new SKColor[4]
		{
			new SKColor(byte.MaxValue, 106, 232),
			new SKColor(82, byte.MaxValue, 226),
			new SKColor(byte.MaxValue, byte.MaxValue, 120),
			new SKColor(113, 161, byte.MaxValue)
		});
		DrawGlow(canvas, text, x, y, font, facePaint, new SKColor(92, byte.MaxValue, 235), size * 0.7f);
		DrawOutlined(canvas, text, x, y, font, facePaint, SKColors.White.WithAlpha(170), Math.Max(1.2f, size * 0.03f));
	}

	/// <summary>
	/// A yellow face with a thick black outline gets a thin red stroke on top.
	/// </summary>
	private static void DrawComic(SKCanvas canvas, string text, float x, float y, SKFont font, float size)
	{
		using SKPaint fillPaint = new SKPaint
		{
			IsAntialias = true,
			Color = new SKColor(byte.MaxValue, 230, 30),
			Style = SKPaintStyle.Fill
		};
		DrawOutlined(canvas, text, x, y, font, fillPaint, SKColors.Black, Math.Max(4f, size * 0.11f));
		using SKPaint strokePaint = fillPaint.Clone();
		strokePaint.Color = new SKColor(byte.MaxValue, 64, 64);
		strokePaint.Style = SKPaintStyle.Stroke;
		strokePaint.StrokeWidth = Math.Max(1.5f, size * 0.035f);
		canvas.DrawText(text, x, y, SKTextAlign.Left, font, strokePaint);
	}

	/// <summary>
	/// A translucent white stroke that gold uses as a highlight.
	/// </summary>
	private static void DrawHighlightStroke(SKCanvas canvas, string text, float x, float y, SKFont font, float size)
	{
		using SKPaint strokePaint = new SKPaint
		{
			IsAntialias = true,
			Color = SKColors.White.WithAlpha(155),
			Style = SKPaintStyle.Stroke,
			StrokeWidth = Math.Max(1f, size * 0.025f)
		};
		canvas.DrawText(text, x, y, SKTextAlign.Left, font, strokePaint);
	}

	/// <summary>
	/// Makes a vertical gradient from y 0 to 160 in the canvas's current coordinates. For curved
	/// text the canvas is translated to each element, so the gradient starts at that element's
	/// baseline; for straight text it starts at the canvas top. The caller disposes the paint.
	/// </summary>
	private static SKPaint CreateGradientPaint(SKColor[] colors) => new SKPaint
	{
		IsAntialias = true,
		Style = SKPaintStyle.Fill,
		Shader = SKShader.CreateLinearGradient(new SKPoint(0f, 0f), new SKPoint(0f, 160f), colors, null, SKShaderTileMode.Clamp)
	};

	/// <summary>
	/// Roundness at or above 50, or unset, gives round stroke joins; otherwise joins are mitred.
	/// With gradient text, the shader runs diagonally across the whole canvas from the foreground
	/// colour to the gradient colour.
	/// </summary>
	private static SKPaint CreateTextPaint(LauncherElementData element, int width, int height)
	{
		SKPaint paint = new SKPaint
		{
			IsAntialias = true,
			Color = ParseColor(element.Foreground, SKColors.White),
			Style = SKPaintStyle.Fill,
			StrokeJoin = ((PercentOrDefault(element.TextEffectRoundness, 50.0) >= 50.0) ? SKStrokeJoin.Round : SKStrokeJoin.Miter)
		};
		if (TextStyles.HasGradientText(element))
		{
			paint.Shader = SKShader.CreateLinearGradient(new SKPoint(0f, 0f), new SKPoint(Math.Max(1, width), Math.Max(1, height)), new SKColor[2]
			{
				ParseColor(element.Foreground, SKColors.White),
				ParseColor(element.TextGradientColor, SKColors.DeepSkyBlue)
			}, null, SKShaderTileMode.Clamp);
		}
		return paint;
	}

	/// <summary>
	/// Adds the amount to each colour channel, clamped to 0–255, and keeps alpha. Example: (142,
	/// 145, 145) shaded by 30 becomes (172, 175, 175).
	/// </summary>
	private static SKColor Shade(SKColor color, int amount) => new SKColor((byte)Math.Clamp(color.Red + amount, 0, 255), (byte)Math.Clamp(color.Green + amount, 0, 255), (byte)Math.Clamp(color.Blue + amount, 0, 255), color.Alpha);

	/// <summary>
	/// Makes a border of up to 3 pixels transparent; canvases from RenderTextPng are at least 16
	/// pixels, so the border is 3 there. Every pixel is visited.
	/// </summary>
	private static void ClearEdges(SKBitmap bitmap)
	{
		int border = Math.Min(3, Math.Min(bitmap.Width, bitmap.Height));
		for (int row = 0; row < bitmap.Height; row++)
		{
			for (int column = 0; column < bitmap.Width; column++)
			{
				if (column < border || row < border || column >= bitmap.Width - border || row >= bitmap.Height - border)
				{
					bitmap.SetPixel(column, row, SKColors.Transparent);
				}
			}
		}
	}

	/// <summary>
	/// Scales the alpha of every non-transparent pixel. Factors of 0.999 or more leave the bitmap
	/// untouched. Example: alpha 200 at 40 percent becomes 80.
	/// </summary>
	private static void ApplyOpacity(SKBitmap bitmap, double percent)
	{
		double factor = Math.Clamp(percent, 0.0, 100.0) / 100.0;
		if (!(factor >= 0.999))
		{
			for (int row = 0; row < bitmap.Height; row++)
			{
				for (int column = 0; column < bitmap.Width; column++)
				{
					SKColor pixel = bitmap.GetPixel(column, row);
					if (pixel.Alpha != 0)
					{
						bitmap.SetPixel(column, row, pixel.WithAlpha((byte)Math.Clamp((int)Math.Round((double)pixel.Alpha * factor), 0, 255)));
					}
				}
			}
		}
	}

	/// <summary>
	/// Uses the radius as the blur sigma, clamped to 0–40, and skips values of 0.1 or less. The
	/// bitmap is copied, erased and redrawn from the copy through the blur filter, so it is blurred
	/// in place.
	/// </summary>
	private static void ApplyBlur(SKBitmap bitmap, double radius)
	{
		float sigma = (float)Math.Clamp(radius, 0.0, 40.0);
		if (!(sigma <= 0.1f))
		{
			using SKBitmap source = bitmap.Copy();
			bitmap.Erase(SKColors.Transparent);
			using SKCanvas canvas = new SKCanvas(bitmap);
			using SKPaint paint = new SKPaint
			{
				IsAntialias = true,
				ImageFilter = SKImageFilter.CreateBlur(sigma, sigma, SKShaderTileMode.Clamp)
			};
			canvas.DrawBitmap(source, 0f, 0f, paint);
		}
	}

	/// <summary>
	/// Zero or negative values take the fallback, so an explicit 0 also means the default. Other
	/// values are clamped to 100. Example: 0 with fallback 50 gives 50, and 150 gives 100.
	/// </summary>
	private static double PercentOrDefault(double value, double fallback)
	{
		if (!(value <= 0.0))
		{
			return Math.Clamp(value, 0.0, 100.0);
		}
		return fallback;
	}

	/// <summary>
	/// Matches the key exactly and case-sensitively against three StringTable values, giving Bold,
	/// Italic or BoldItalic. A null or any other key gives Normal.
	/// </summary>
	private static SKFontStyle ToFontStyle(string? key)
	{
		if (!(key == StringTable.Cm()))
		{
			if (key == StringTable.Cn())
			{
				return SKFontStyle.Italic;
			}
			if (key == StringTable.CN())
			{
				return SKFontStyle.BoldItalic;
			}
			return SKFontStyle.Normal;
		}
		return SKFontStyle.Bold;
	}

	/// <summary>
	/// Accepts hex colours after trimming whitespace and any leading '#'. Eight digits read as
	/// alpha, red, green, blue; six digits give an opaque colour. Other lengths or invalid hex
	/// return the fallback. Example: "#80FF0000" is red at alpha 128, and "#F00" gives the
	/// fallback.
	/// </summary>
	private static SKColor ParseColor(string? value, SKColor fallback)
	{
		if (string.IsNullOrWhiteSpace(value))
		{
			return fallback;
		}
		string text = value.Trim().TrimStart('#');
		try
		{
			if (text.Length == 8)
			{
				byte alpha = Convert.ToByte(text.Substring(0, 2), 16);
				byte red = Convert.ToByte(text.Substring(2, 2), 16);
				byte green = Convert.ToByte(text.Substring(4, 2), 16);
				byte blue = Convert.ToByte(text.Substring(6, 2), 16);
				return new SKColor(red, green, blue, alpha);
			}
			if (text.Length == 6)
			{
				byte red2 = Convert.ToByte(text.Substring(0, 2), 16);
				byte green2 = Convert.ToByte(text.Substring(2, 2), 16);
				byte blue2 = Convert.ToByte(text.Substring(4, 2), 16);
				return new SKColor(red2, green2, blue2);
			}
		}
		catch
		{
			return fallback;
		}
		return fallback;
	}
}
