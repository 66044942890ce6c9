/*
 * Implements DirectWrite's renderer callbacks so that a layout's Draw paints through Direct2D.
 * Each glyph run becomes a path outline moved to its baseline origin, and each underline or
 * strikethrough becomes a rectangle. Both go through Paint, which fills and then strokes with
 * whichever brushes are set. Glyphs use the brushes, thickness and style given to the constructor,
 * while decorations use those in their own format struct. SetLayout must run on a layout before
 * its Draw so that DirectWrite reports the enabled decorations to DrawUnderline and
 * DrawStrikethrough.
 */
using System;
using System.Runtime.InteropServices;

namespace D2DEngine
{
    /// <summary>
    /// Paints a text layout's glyph runs and decorations with Direct2D
    /// </summary>
    public class DWriteTextRenderer : IDWriteTextRenderer
    {
        private ID2D1Factory m_Factory;
        private ID2D1DeviceContext m_Context;
        private D2D1Brush m_Stroke;
        private D2D1Brush m_Fill;
        private float m_Thickness;
        private D2D1StrokeStyle m_Style;
        /// <summary>
        /// Copies of the decoration formats taken at construction; their enabled flag decides what
        /// SetLayout turns on.
        /// </summary>
        private DWRITE_TEXT_DECORATION_FORMAT m_Underline;
        private DWRITE_TEXT_DECORATION_FORMAT m_Strikethrough;

        public DWriteTextRenderer(ID2D1Factory factory, ID2D1DeviceContext context, D2D1Brush stroke, D2D1Brush fill, float thickness, D2D1StrokeStyle style, DWRITE_TEXT_DECORATION_FORMAT underline, DWRITE_TEXT_DECORATION_FORMAT strikethrough)
        {
            m_Factory = factory;
            m_Context = context;
            m_Stroke = stroke;
            m_Fill = fill;
            m_Thickness = thickness;
            m_Style = style;
            m_Underline = underline;
            m_Strikethrough = strikethrough;
        }

        /// <summary>
        /// Marks the whole layout with the decorations this renderer paints
        /// </summary>
        public void SetLayout(IDWriteTextLayout layout)
        {
            var all = new DWRITE_TEXT_RANGE();
            // startPosition stays 0 and the length is the largest value, so the range covers the
            // whole text whatever its length.
            all.length = UInt32.MaxValue;
            // A disabled decoration is set to false explicitly, which also clears any earlier
            // underline on the layout.
            layout.SetUnderline(m_Underline.enabled, all);
            layout.SetStrikethrough(m_Strikethrough.enabled, all);
        }

        public int DrawGlyphRun(IntPtr clientDrawingContext, float baselineOriginX, float baselineOriginY, ref DWRITE_GLYPH_RUN glyphRun)
        {
            ID2D1PathGeometry path = null;
            ID2D1GeometrySink sink = null;
            ID2D1Geometry placed = null;
            Marshal.ThrowExceptionForHR(m_Factory.CreatePathGeometry(ref path));
            Marshal.ThrowExceptionForHR(path.Open(ref sink));
            // An odd bidi level means a right-to-left run: level 1 gives true and level 2 gives
            // false. The outline is built relative to a baseline origin at (0, 0).
            Marshal.ThrowExceptionForHR(glyphRun.fontFace.GetGlyphRunOutline(glyphRun.fontEmSize, glyphRun.glyphIndices, glyphRun.glyphAdvances, glyphRun.glyphOffsets, glyphRun.glyphCount, glyphRun.isSideways, glyphRun.bidiLevel % 2 == 1, sink));
            // The sink must be closed before the path can be transformed or drawn.
            Marshal.ThrowExceptionForHR(sink.Close());
            var m = D2D1_MATRIX_3X2_F.Identity();
            // Only the translation is set, so the outline moves without scaling. With origin (10,
            // 42), a point at (3, -20) lands at (13, 22).
            m._31 = baselineOriginX;
            m._32 = baselineOriginY;
            Marshal.ThrowExceptionForHR(m_Factory.CreateTransformedGeometry(path, ref m, ref placed));
            // Returns 0 (S_OK) to DirectWrite, which expects an HRESULT from each callback.
            Paint(placed, m_Fill, m_Stroke, m_Thickness, m_Style);
            return 0;
        }

        public int DrawUnderline(IntPtr clientDrawingContext, float baselineOriginX, float baselineOriginY, ref DWRITE_UNDERLINE underline)
        {
            // The offset is measured from the baseline, with positive values going down. Baseline
            // 42, offset 3 and thickness 1.5 give a band from 45 to 46.5.
            return DrawDecoration(baselineOriginX, baselineOriginY + underline.offset, underline.width, underline.thickness, m_Underline);
        }

        public int DrawStrikethrough(IntPtr clientDrawingContext, float baselineOriginX, float baselineOriginY, ref DWRITE_STRIKETHROUGH strikethrough)
        {
            // A strikethrough's offset is normally negative, which puts the band above the
            // baseline.
            return DrawDecoration(baselineOriginX, baselineOriginY + strikethrough.offset, strikethrough.width, strikethrough.thickness, m_Strikethrough);
        }

        private int DrawDecoration(float x, float y, float width, float height, DWRITE_TEXT_DECORATION_FORMAT f)
        {
            ID2D1Geometry g = null;
            var rect = new D2D1_RECT_F();
            rect.left = x;
            rect.top = y;
            // With x of 10 and width 100, the rectangle runs from 10 to 110.
            rect.right = x + width;
            rect.bottom = y + height;
            Marshal.ThrowExceptionForHR(m_Factory.CreateRectangleGeometry(ref rect, ref g));
            // Decorations are painted with their own format's brushes, thickness and style, not
            // the glyph ones.
            Paint(g, f.fill, f.stroke, f.thickness, f.style);
            return 0;
        }

        private void Paint(ID2D1Geometry g, D2D1Brush fill, D2D1Brush stroke, float thickness, D2D1StrokeStyle style)
        {
            // Filling first lets the outline sit on top of the fill. A null brush skips that pass,
            // and a null style strokes a solid line.
            if ((object)fill != null)
                m_Context.FillGeometry(g, fill.Brush, null);
            if ((object)stroke != null)
                m_Context.DrawGeometry(g, stroke.Brush, thickness, (object)style != null ? style.StrokeStyle : null);
        }
    }
}
