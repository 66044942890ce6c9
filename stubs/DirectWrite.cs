// Stand-in for Windows' DirectWrite, which these machines lack: a plain layout with a fixed advance
// of half the font size per character and lines of 1.2 times the font size, or the uniform spacing.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using GraphicsEngine;

namespace D2DEngine
{
    /// <summary>
    /// Imitates DirectWrite's factory, text format, font face and text layout: a format only
    /// records its settings, a layout copies its format and works out its lines again in every
    /// drawing, metric and hit-test call, and glyph outlines are plain boxes.
    /// </summary>
    internal class StandInDWriteFactory : IDWriteFactory
    {
        /// <summary>
        /// fontCollection, fontStretch and localeName are ignored and the call always returns 0,
        /// whereas DirectWrite uses them when matching the font and shaping the text.
        /// </summary>
        public int CreateTextFormat(string fontFamilyName, IntPtr fontCollection, GraphicsFontWeight fontWeight, GraphicsFontStyle fontStyle, DWRITE_FONT_STRETCH fontStretch, float fontSize, string localeName, ref IDWriteTextFormat textFormat)
        {
            var f = new StandInTextFormat();
            f.FontFamily = fontFamilyName;
            f.FontWeight = fontWeight;
            f.FontStyle = fontStyle;
            f.FontSize = fontSize;
            textFormat = f;
            return 0;
        }

        public int CreateTextLayout(string text, uint length, IDWriteTextFormat textFormat, float maxWidth, float maxHeight, ref IDWriteTextLayout textLayout)
        {
            textLayout = new StandInTextLayout((text ?? "").Substring(0, (int)length), (StandInTextFormat)textFormat, maxWidth, maxHeight);
            return 0;
        }
    }

    public class StandInTextFormat : IDWriteTextFormat
    {
        public string FontFamily;
        public GraphicsFontWeight FontWeight;
        public GraphicsFontStyle FontStyle;
        public float FontSize;
        public DWRITE_TEXT_ALIGNMENT TextAlignment;
        public DWRITE_PARAGRAPH_ALIGNMENT ParagraphAlignment;
        public DWRITE_WORD_WRAPPING WordWrapping;
        public DWRITE_READING_DIRECTION ReadingDirection;
        public float LineSpacing;
        public float Baseline;

        public int SetTextAlignment(DWRITE_TEXT_ALIGNMENT textAlignment)
        {
            TextAlignment = textAlignment;
            return 0;
        }

        public int SetParagraphAlignment(DWRITE_PARAGRAPH_ALIGNMENT paragraphAlignment)
        {
            ParagraphAlignment = paragraphAlignment;
            return 0;
        }

        public int SetWordWrapping(DWRITE_WORD_WRAPPING wordWrapping)
        {
            WordWrapping = wordWrapping;
            return 0;
        }

        public int SetReadingDirection(DWRITE_READING_DIRECTION readingDirection)
        {
            ReadingDirection = readingDirection;
            return 0;
        }

        /// <summary>
        /// The method argument is ignored, and layouts here use lineSpacing and baseline whenever
        /// lineSpacing is above zero; DirectWrite's default method ignores both values and takes
        /// the line height from the fonts.
        /// </summary>
        public int SetLineSpacing(DWRITE_LINE_SPACING_METHOD method, float lineSpacing, float baseline)
        {
            LineSpacing = lineSpacing;
            Baseline = baseline;
            return 0;
        }

        internal StandInTextFormat Copy()
        {
            return (StandInTextFormat)MemberwiseClone();
        }
    }

    /// <summary>
    /// The stand-in's font: each glyph's ink is one box a little inside its cell
    /// </summary>
    internal class StandInFontFace : IDWriteFontFace
    {
        internal const float Ascent = 0.7f;
        internal const float Descent = 0.1f;
        internal const float Inset = 0.05f;

        /// <summary>
        /// Each glyph index is read as a character, and each non-space glyph becomes one box built
        /// from the advances alone; glyphOffsets and isSideways are ignored and the sink is cast to
        /// StandInGeometry, whereas DirectWrite traces each glyph's real outline into any sink.
        /// </summary>
        public int GetGlyphRunOutline(float emSize, ushort[] glyphIndices, float[] glyphAdvances, IntPtr glyphOffsets, uint glyphCount, bool isSideways, bool isRightToLeft, ID2D1GeometrySink geometrySink)
        {
            float pen = 0;
            for (int i = 0; i < glyphCount; i++)
            {
                float next = isRightToLeft ? pen - glyphAdvances[i] : pen + glyphAdvances[i];
                if (!char.IsWhiteSpace((char)glyphIndices[i]))
                    ((StandInGeometry)geometrySink).AddBox(StandInGeometry.Rect(Math.Min(pen, next) + emSize * Inset, -emSize * Ascent, Math.Max(pen, next) - emSize * Inset, emSize * Descent));
                pen = next;
            }
            return 0;
        }
    }

    /// <summary>
    /// Stand-in text layout: breaks at line feeds and, when wrapping, at spaces within the width
    /// </summary>
    public class StandInTextLayout : IDWriteTextLayout
    {
        private const int E_NOT_SUFFICIENT_BUFFER = unchecked((int)0x8007007A);
        private readonly string m_Text;
        private readonly StandInTextFormat m_Format;
        private readonly float m_MaxWidth;
        private readonly float m_MaxHeight;
        public bool Underline;
        public bool Strikethrough;

        private struct Line
        {
            public int Start;
            public int Length;
            public int Visible;
            public bool Break;
            public float X;
            public float Top;
        }

        public StandInTextLayout(string text, StandInTextFormat f, float maxWidth, float maxHeight)
        {
            m_Text = text;
            m_Format = f.Copy();
            m_MaxWidth = maxWidth;
            m_MaxHeight = maxHeight;
        }

        private float Advance
        {
            get { return m_Format.FontSize / 2; }
        }

        private float LineHeight
        {
            get { return m_Format.LineSpacing > 0 ? m_Format.LineSpacing : m_Format.FontSize * 1.2f; }
        }

        private float BaselineOffset
        {
            get { return m_Format.LineSpacing > 0 ? m_Format.Baseline : m_Format.FontSize * 0.9f; }
        }

        private Line NewLine(int start, int end, bool lineBreak)
        {
            var l = new Line();
            l.Start = start;
            l.Length = end - start;
            l.Visible = l.Length;
            while (l.Visible > 0 && m_Text[start + l.Visible - 1] == ' ')
                l.Visible--;
            l.Break = lineBreak;
            return l;
        }

        private List<Line> Lines()
        {
            var lines = new List<Line>();
            float adv = Advance;
            int i = 0;
            while (true)
            {
                int end = m_Text.IndexOf('\n', i);
                bool lineBreak = end >= 0;
                if (!lineBreak)
                    end = m_Text.Length;
                var l = NewLine(i, end, lineBreak);
                while (m_Format.WordWrapping == DWRITE_WORD_WRAPPING.DWRITE_WORD_WRAPPING_WRAP && l.Visible * adv > m_MaxWidth)
                {
                    // Break after the last space that keeps the line within the width, else after the first word
                    int upto = Math.Min(l.Start + (int)(m_MaxWidth / adv), end - 1);
                    int k = upto > l.Start ? m_Text.LastIndexOf(' ', upto, upto - l.Start) : -1;
                    if (k < 0)
                        k = m_Text.IndexOf(' ', l.Start + 1, end - l.Start - 1);
                    if (k < 0)
                        break;
                    lines.Add(NewLine(l.Start, k + 1, false));
                    l = NewLine(k + 1, end, lineBreak);
                }
                lines.Add(l);
                if (!lineBreak)
                    break;
                i = end + 1;
            }
            float height = lines.Count * LineHeight;
            float top = 0;
            if (m_Format.ParagraphAlignment == DWRITE_PARAGRAPH_ALIGNMENT.DWRITE_PARAGRAPH_ALIGNMENT_CENTER)
                top = (m_MaxHeight - height) / 2;
            else if (m_Format.ParagraphAlignment == DWRITE_PARAGRAPH_ALIGNMENT.DWRITE_PARAGRAPH_ALIGNMENT_FAR)
                top = m_MaxHeight - height;
            for (int j = 0; j < lines.Count; j++)
            {
                var l = lines[j];
                float free = m_MaxWidth - l.Visible * adv;
                if (m_Format.TextAlignment == DWRITE_TEXT_ALIGNMENT.DWRITE_TEXT_ALIGNMENT_CENTER)
                    l.X = free / 2;
                else if ((m_Format.TextAlignment == DWRITE_TEXT_ALIGNMENT.DWRITE_TEXT_ALIGNMENT_TRAILING) != (m_Format.ReadingDirection == DWRITE_READING_DIRECTION.DWRITE_READING_DIRECTION_RIGHT_TO_LEFT))
                    l.X = free;
                l.Top = top + j * LineHeight;
                lines[j] = l;
            }
            return lines;
        }

        /// <summary>
        /// textRange is ignored and the size applies to the whole layout, whereas DirectWrite sets
        /// it only on the characters in the range.
        /// </summary>
        public int SetFontSize(float fontSize, DWRITE_TEXT_RANGE textRange)
        {
            m_Format.FontSize = fontSize;
            return 0;
        }

        /// <summary>
        /// As in SetFontSize, textRange is ignored, so every line is underlined rather than only
        /// the range.
        /// </summary>
        public int SetUnderline(bool hasUnderline, DWRITE_TEXT_RANGE textRange)
        {
            Underline = hasUnderline;
            return 0;
        }

        /// <summary>
        /// textRange is ignored here as well, so every line is struck through.
        /// </summary>
        public int SetStrikethrough(bool hasStrikethrough, DWRITE_TEXT_RANGE textRange)
        {
            Strikethrough = hasStrikethrough;
            return 0;
        }

        /// <summary>
        /// Hands the renderer a glyph run a line, with the line's decorations
        /// </summary>
        public int Draw(IntPtr clientDrawingContext, IDWriteTextRenderer renderer, float originX, float originY)
        {
            var face = new StandInFontFace();
            foreach (var l in Lines())
            {
                if (l.Visible == 0)
                    continue;
                var run = new DWRITE_GLYPH_RUN();
                run.fontFace = face;
                run.fontEmSize = m_Format.FontSize;
                run.glyphCount = (uint)l.Visible;
                run.glyphIndices = new ushort[l.Visible];
                run.glyphAdvances = new float[l.Visible];
                for (int k = 0; k < l.Visible; k++)
                {
                    run.glyphIndices[k] = m_Text[l.Start + k];
                    run.glyphAdvances[k] = Advance;
                }
                float x = originX + l.X;
                float y = originY + l.Top + BaselineOffset;
                renderer.DrawGlyphRun(clientDrawingContext, x, y, ref run);
                var u = new DWRITE_UNDERLINE { width = l.Visible * Advance, thickness = m_Format.FontSize / 20, offset = m_Format.FontSize * 0.15f };
                var s = new DWRITE_STRIKETHROUGH { width = u.width, thickness = u.thickness, offset = -m_Format.FontSize * 0.3f };
                if (Underline)
                    renderer.DrawUnderline(clientDrawingContext, x, y, ref u);
                if (Strikethrough)
                    renderer.DrawStrikethrough(clientDrawingContext, x, y, ref s);
            }
            return 0;
        }

        public int GetMetrics(ref DWRITE_TEXT_METRICS textMetrics)
        {
            var lines = Lines();
            textMetrics.left = float.MaxValue;
            foreach (var l in lines)
            {
                textMetrics.left = Math.Min(textMetrics.left, l.X);
                textMetrics.width = Math.Max(textMetrics.width, l.Visible * Advance);
                textMetrics.widthIncludingTrailingWhitespace = Math.Max(textMetrics.widthIncludingTrailingWhitespace, l.Length * Advance);
            }
            textMetrics.top = lines[0].Top;
            textMetrics.height = lines.Count * LineHeight;
            return 0;
        }

        /// <summary>
        /// How far the glyphs' ink reaches past each edge of the layout box; negative when inside
        /// </summary>
        public int GetOverhangMetrics(ref DWRITE_OVERHANG_METRICS overhangs)
        {
            float left = float.MaxValue, top = float.MaxValue, right = float.MinValue, bottom = float.MinValue;
            float size = m_Format.FontSize;
            foreach (var l in Lines())
            {
                if (l.Visible == 0)
                    continue;
                left = Math.Min(left, l.X + size * StandInFontFace.Inset);
                right = Math.Max(right, l.X + l.Visible * Advance - size * StandInFontFace.Inset);
                top = Math.Min(top, l.Top + BaselineOffset - size * StandInFontFace.Ascent);
                bottom = Math.Max(bottom, l.Top + BaselineOffset + size * StandInFontFace.Descent);
            }
            if (right < left)
                return 0;
            overhangs.left = -left;
            overhangs.top = -top;
            overhangs.right = right - m_MaxWidth;
            overhangs.bottom = bottom - m_MaxHeight;
            return 0;
        }

        private static int LineOf(List<Line> lines, int position)
        {
            int j = 0;
            while (j + 1 < lines.Count && lines[j + 1].Start <= position)
                j++;
            return j;
        }

        /// <summary>
        /// The cell of the character at position; a line break has no width
        /// </summary>
        private DWRITE_HIT_TEST_METRICS Cell(Line l, int position)
        {
            var m = new DWRITE_HIT_TEST_METRICS();
            m.textPosition = (uint)position;
            m.left = l.X + Math.Min(position - l.Start, l.Length) * Advance;
            m.top = l.Top;
            m.width = position - l.Start < l.Length ? Advance : 0;
            m.height = LineHeight;
            return m;
        }

        public int HitTestPoint(float pointX, float pointY, ref bool isTrailingHit, ref bool isInside, ref DWRITE_HIT_TEST_METRICS hitTestMetrics)
        {
            var lines = Lines();
            int j = (int)Math.Floor((pointY - lines[0].Top) / LineHeight);
            var l = lines[Math.Max(0, Math.Min(j, lines.Count - 1))];
            int last = l.Start + l.Length + (l.Break ? 1 : 0) - 1;
            int col = (int)Math.Floor((pointX - l.X) / Advance);
            int p = l.Start + Math.Max(col, 0);
            bool after = p > last;
            if (after)
                p = Math.Max(last, l.Start);
            hitTestMetrics = Cell(l, p);
            isTrailingHit = after ? last >= l.Start : pointX > hitTestMetrics.left + hitTestMetrics.width / 2;
            isInside = j >= 0 && j < lines.Count && col >= 0 && !after;
            return 0;
        }

        public int HitTestTextPosition(uint textPosition, bool isTrailingHit, ref float pointX, ref float pointY, ref DWRITE_HIT_TEST_METRICS hitTestMetrics)
        {
            var lines = Lines();
            hitTestMetrics = Cell(lines[LineOf(lines, (int)textPosition)], (int)textPosition);
            pointX = hitTestMetrics.left + (isTrailingHit ? hitTestMetrics.width : 0);
            pointY = hitTestMetrics.top;
            return 0;
        }

        /// <summary>
        /// Writes one rectangle a line of the range; fails when the buffer holds too few
        /// </summary>
        public int HitTestTextRange(uint textPosition, uint textLength, float originX, float originY, IntPtr hitTestMetrics, uint maxHitTestMetricsCount, ref uint actualHitTestMetricsCount)
        {
            var found = new List<DWRITE_HIT_TEST_METRICS>();
            int from = (int)textPosition;
            int to = (int)(textPosition + textLength);
            foreach (var l in Lines())
            {
                int a = Math.Max(from, l.Start);
                int b = Math.Min(to, l.Start + l.Length + (l.Break ? 1 : 0));
                if (a >= b)
                    continue;
                var m = Cell(l, a);
                m.left += originX;
                m.top += originY;
                m.width = (Math.Min(b, l.Start + l.Length) - a) * Advance;
                found.Add(m);
            }
            actualHitTestMetricsCount = (uint)found.Count;
            if (found.Count > maxHitTestMetricsCount)
                return E_NOT_SUFFICIENT_BUFFER;
            int size = Marshal.SizeOf(typeof(DWRITE_HIT_TEST_METRICS));
            for (int i = 0; i < found.Count; i++)
                Marshal.StructureToPtr(found[i], hitTestMetrics + size * i, false);
            return 0;
        }
    }
}
