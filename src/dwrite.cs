/*
 * Declares the DirectWrite types the back end uses. These are the layout enums; the structs a
 * layout fills with metrics, hit-test results, glyph runs and decoration sizes; and the factory,
 * format, layout, font-face and renderer interfaces. A factory makes a format from font
 * properties, the format takes paragraph settings, and the factory then makes a layout from a
 * string, that format and a maximum box. A layout answers metric and hit-test queries. Its Draw
 * calls back into an IDWriteTextRenderer for each glyph run and decoration.
 */
using System;
using System.Runtime.InteropServices;
using GraphicsEngine;

namespace D2DEngine
{
    // DirectWrite's interfaces, structs and enums, with the members this back end uses

    public enum DWRITE_FONT_STRETCH { DWRITE_FONT_STRETCH_NORMAL = 5 }
    /// <summary>
    /// FAR is 1 and CENTER is 2, while GraphicsVerticalAlign has Middle 1 and Bottom 2, so mapping
    /// one onto the other by number would swap them.
    /// </summary>
    public enum DWRITE_PARAGRAPH_ALIGNMENT { DWRITE_PARAGRAPH_ALIGNMENT_NEAR, DWRITE_PARAGRAPH_ALIGNMENT_FAR, DWRITE_PARAGRAPH_ALIGNMENT_CENTER }
    /// <summary>
    /// The order matches GraphicsTextAlign's Left, Right, Center and Justify, value for value.
    /// </summary>
    public enum DWRITE_TEXT_ALIGNMENT { DWRITE_TEXT_ALIGNMENT_LEADING, DWRITE_TEXT_ALIGNMENT_TRAILING, DWRITE_TEXT_ALIGNMENT_CENTER, DWRITE_TEXT_ALIGNMENT_JUSTIFIED }
    public enum DWRITE_WORD_WRAPPING { DWRITE_WORD_WRAPPING_WRAP, DWRITE_WORD_WRAPPING_NO_WRAP }
    public enum DWRITE_READING_DIRECTION { DWRITE_READING_DIRECTION_LEFT_TO_RIGHT, DWRITE_READING_DIRECTION_RIGHT_TO_LEFT }
    /// <summary>
    /// Uniform gives every line the same height, with the baseline distance passed on its own.
    /// </summary>
    public enum DWRITE_LINE_SPACING_METHOD { Uniform = 1 }

    public struct DWRITE_TEXT_RANGE
    {
        public uint startPosition;
        /// <summary>
        /// The length is counted in UTF-16 code units; the largest value reaches to the end of any
        /// text.
        /// </summary>
        public uint length;
    }

    public struct DWRITE_TEXT_METRICS
    {
        public float left;
        public float top;
        public float width;
        /// <summary>
        /// width leaves out trailing spaces and this field counts them, so "ab " is wider here than
        /// in width.
        /// </summary>
        public float widthIncludingTrailingWhitespace;
        public float height;
    }

    /// <summary>
    /// How far ink reaches past each edge of the layout box; a positive value means it goes past
    /// that edge.
    /// </summary>
    public struct DWRITE_OVERHANG_METRICS
    {
        public float left;
        public float top;
        public float right;
        public float bottom;
    }

    /// <summary>
    /// Sequential layout fixes the field order, which matters because HitTestTextRange writes an
    /// array of these through a raw pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DWRITE_HIT_TEST_METRICS
    {
        public uint textPosition;
        public float left;
        public float top;
        public float width;
        public float height;
    }

    public struct DWRITE_GLYPH_RUN
    {
        public IDWriteFontFace fontFace;
        public float fontEmSize;
        public uint glyphCount;
        public ushort[] glyphIndices;
        public float[] glyphAdvances;
        public IntPtr glyphOffsets;
        public bool isSideways;
        /// <summary>
        /// An odd level marks a right-to-left run.
        /// </summary>
        public uint bidiLevel;
    }

    public struct DWRITE_UNDERLINE
    {
        public float width;
        public float thickness;
        /// <summary>
        /// The offset is measured from the baseline; width is the decoration's length along the
        /// line.
        /// </summary>
        public float offset;
    }

    public struct DWRITE_STRIKETHROUGH
    {
        public float width;
        public float thickness;
        public float offset;
    }

    /// <summary>
    /// How the renderer paints an underline or strikethrough
    /// </summary>
    public struct DWRITE_TEXT_DECORATION_FORMAT
    {
        /// <summary>
        /// enabled decides whether SetLayout turns the decoration on. A null fill or stroke skips
        /// that pass when the decoration is painted.
        /// </summary>
        public bool enabled;
        public GraphicsTextDecorationLocation location;
        public D2D1Brush fill;
        public D2D1Brush stroke;
        public D2D1StrokeStyle style;
        public float thickness;
    }

    public interface IDWriteFactory
    {
        int CreateTextFormat(string fontFamilyName, IntPtr fontCollection, GraphicsFontWeight fontWeight, GraphicsFontStyle fontStyle, DWRITE_FONT_STRETCH fontStretch, float fontSize, string localeName, ref IDWriteTextFormat textFormat);
        /// <summary>
        /// length is the number of UTF-16 code units in text; maxWidth and maxHeight bound the
        /// layout box.
        /// </summary>
        int CreateTextLayout(string text, uint length, IDWriteTextFormat textFormat, float maxWidth, float maxHeight, ref IDWriteTextLayout textLayout);
    }

    public interface IDWriteTextFormat
    {
        int SetTextAlignment(DWRITE_TEXT_ALIGNMENT textAlignment);
        int SetParagraphAlignment(DWRITE_PARAGRAPH_ALIGNMENT paragraphAlignment);
        int SetWordWrapping(DWRITE_WORD_WRAPPING wordWrapping);
        int SetReadingDirection(DWRITE_READING_DIRECTION readingDirection);
        int SetLineSpacing(DWRITE_LINE_SPACING_METHOD method, float lineSpacing, float baseline);
    }

    public interface IDWriteTextLayout
    {
        int SetFontSize(float fontSize, DWRITE_TEXT_RANGE textRange);
        int SetUnderline(bool hasUnderline, DWRITE_TEXT_RANGE textRange);
        int SetStrikethrough(bool hasStrikethrough, DWRITE_TEXT_RANGE textRange);
        /// <summary>
        /// The origin is the layout box's top-left corner. Each callback gets baseline origins
        /// already offset by it.
        /// </summary>
        int Draw(IntPtr clientDrawingContext, IDWriteTextRenderer renderer, float originX, float originY);
        int GetMetrics(ref DWRITE_TEXT_METRICS textMetrics);
        int GetOverhangMetrics(ref DWRITE_OVERHANG_METRICS overhangs);
        /// <summary>
        /// The point is relative to the layout origin. isTrailingHit is true in the back half of a
        /// character, putting the caret after it; isInside is false past the text.
        /// </summary>
        int HitTestPoint(float pointX, float pointY, ref bool isTrailingHit, ref bool isInside, ref DWRITE_HIT_TEST_METRICS hitTestMetrics);
        int HitTestTextPosition(uint textPosition, bool isTrailingHit, ref float pointX, ref float pointY, ref DWRITE_HIT_TEST_METRICS hitTestMetrics);
        /// <summary>
        /// If maxHitTestMetricsCount is too small, the call fails and reports the needed count, so
        /// the array can be sized and the call repeated.
        /// </summary>
        int HitTestTextRange(uint textPosition, uint textLength, float originX, float originY, IntPtr hitTestMetrics, uint maxHitTestMetricsCount, ref uint actualHitTestMetricsCount);
    }

    public interface IDWriteFontFace
    {
        /// <summary>
        /// Writes the outline into the sink, which the caller then closes.
        /// </summary>
        int GetGlyphRunOutline(float emSize, ushort[] glyphIndices, float[] glyphAdvances, IntPtr glyphOffsets, uint glyphCount, bool isSideways, bool isRightToLeft, ID2D1GeometrySink geometrySink);
    }

    /// <summary>
    /// The callbacks a text layout's Draw makes
    /// </summary>
    public interface IDWriteTextRenderer
    {
        int DrawGlyphRun(IntPtr clientDrawingContext, float baselineOriginX, float baselineOriginY, ref DWRITE_GLYPH_RUN glyphRun);
        int DrawUnderline(IntPtr clientDrawingContext, float baselineOriginX, float baselineOriginY, ref DWRITE_UNDERLINE underline);
        int DrawStrikethrough(IntPtr clientDrawingContext, float baselineOriginX, float baselineOriginY, ref DWRITE_STRIKETHROUGH strikethrough);
    }
}
