/*
 * Wraps a DirectWrite text format and layout so text can be drawn through a custom renderer, with
 * a selection highlight or caret while editing, and so points can be mapped back to caret
 * positions. The constructor builds the format and a DWriteTextRenderer from the properties'
 * brushes, stroke style and decorations. Draw does nothing until OnTextChanged has created a
 * layout, handed it to the renderer and computed the overhang offsets and dimensions. m_SyncRoot
 * guards the layout swap, drawing and disposal. Hit testing, line moves and text changes made on
 * an STA thread are sent through GraphicsDispatcher.Current first.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using GraphicsEngine;

namespace D2DEngine
{
    /// <summary>
    /// Represents a Direct2d1 text object
    /// </summary>
    public class D2D1Text : GraphicsText
    {

        private D2D1Device m_Device;
        private IDWriteTextFormat m_Format;
        private IDWriteTextLayout m_Layout;
        private DWriteTextRenderer m_Renderer;
        /// <summary>
        /// Offsets added to the draw origin in Draw. OnTextChanged resets them to 0 for every new
        /// layout and then sets them from the layout's overhang metrics.
        /// </summary>
        private float m_OverhangY = 0;
        private float m_OverhangX = 0;
        /// <summary>
        /// Lock held while OnTextChanged swaps m_Layout, while Draw renders and while
        /// DisposeInternal releases resources, so a released layout is never drawn.
        /// </summary>
        private object m_SyncRoot = new object();
        /// <summary>
        /// Selection highlight brush. CreateSelectionResources creates it lazily, together with
        /// m_ForegroundBrush and m_StrokeStyle, and DisposeInternal releases all three.
        /// </summary>
        private D2D1Brush m_BackgroundBrush;
        private D2D1Brush m_ForegroundBrush;
        private D2D1StrokeStyle m_StrokeStyle;
        /// <summary>
        /// Size returned by GetDimensions. It stays at its default until OnTextChanged gets metrics
        /// from a layout.
        /// </summary>
        private GraphicsVector2 m_Dimensions;

        /// <summary>
        /// Create an IDwriteTextFormat based on the included properties
        /// </summary>
        /// <param name="dev"></param>
        /// <param name="props"></param>
        /// <param name="customSize"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public static IDWriteTextFormat CreateTextFormat(D2D1Device dev, GraphicsTextPropertiesBase props, float customSize = 0)
        {
            // A customSize of 0 means "use props.FontSize"; any other value overrides it.
            if (customSize == 0f)
                customSize = props.FontSize;
            IDWriteTextFormat result = null;
            // ThrowExceptionForHR turns a failing HRESULT into an exception. The font collection
            // is IntPtr.Zero and the locale is fixed to "en-us".
            Marshal.ThrowExceptionForHR(dev.DWFactory.CreateTextFormat(props.FontFamily, IntPtr.Zero, props.FontWeight, props.FontStyle, DWRITE_FONT_STRETCH.DWRITE_FONT_STRETCH_NORMAL, customSize, "en-us", ref result));
            // These branches write back into props, so the caller's settings change permanently.
            // Autosize forces top alignment. CustomSize replaces TextAlign with Left or Right to
            // match the reading direction, so Center with RightToLeft becomes Right. OnTextChanged
            // later reads these adjusted values.
            if (props.AutoSize == GraphicsAutoSize.Autosize)
            {
                props.VerticalAlign = GraphicsVerticalAlign.Top;
            }
            if (props.AutoSize == GraphicsAutoSize.CustomSize)
            {
                if (props.ReadingDirection == GraphicsReadingDirection.RightToLeft)
                    props.TextAlign = GraphicsTextAlign.Right;
                else
                    props.TextAlign = GraphicsTextAlign.Left;
            }
            // In this switch and the ones after it, a value with no case leaves the format's own
            // default in place.
            switch (props.VerticalAlign)
            {
                case GraphicsVerticalAlign.Top:
                    result.SetParagraphAlignment(DWRITE_PARAGRAPH_ALIGNMENT.DWRITE_PARAGRAPH_ALIGNMENT_NEAR);
                    break;
                case GraphicsVerticalAlign.Middle:
                    result.SetParagraphAlignment(DWRITE_PARAGRAPH_ALIGNMENT.DWRITE_PARAGRAPH_ALIGNMENT_CENTER);
                    break;
                case GraphicsVerticalAlign.Bottom:
                    result.SetParagraphAlignment(DWRITE_PARAGRAPH_ALIGNMENT.DWRITE_PARAGRAPH_ALIGNMENT_FAR);
                    break;
            }
            switch (props.TextAlign)
            {
                case GraphicsTextAlign.Left:
                    result.SetTextAlignment(DWRITE_TEXT_ALIGNMENT.DWRITE_TEXT_ALIGNMENT_LEADING);
                    break;
                case GraphicsTextAlign.Right:
                    result.SetTextAlignment(DWRITE_TEXT_ALIGNMENT.DWRITE_TEXT_ALIGNMENT_TRAILING);
                    break;
                case GraphicsTextAlign.Center:
                    result.SetTextAlignment(DWRITE_TEXT_ALIGNMENT.DWRITE_TEXT_ALIGNMENT_CENTER);
                    break;
                case GraphicsTextAlign.Justify:
                    result.SetTextAlignment(DWRITE_TEXT_ALIGNMENT.DWRITE_TEXT_ALIGNMENT_JUSTIFIED);
                    break;
            }
            switch (props.WordWrapping)
            {
                case GraphicsWordWrapping.Wrap:
                    result.SetWordWrapping(DWRITE_WORD_WRAPPING.DWRITE_WORD_WRAPPING_WRAP);
                    break;
                case GraphicsWordWrapping.NoWrap:
                    result.SetWordWrapping(DWRITE_WORD_WRAPPING.DWRITE_WORD_WRAPPING_NO_WRAP);
                    break;
            }
            switch (props.ReadingDirection)
            {
                case GraphicsReadingDirection.LeftToRight:
                    result.SetReadingDirection(DWRITE_READING_DIRECTION.DWRITE_READING_DIRECTION_LEFT_TO_RIGHT);
                    break;
                case GraphicsReadingDirection.RightToLeft:
                    result.SetReadingDirection(DWRITE_READING_DIRECTION.DWRITE_READING_DIRECTION_RIGHT_TO_LEFT);
                    break;
            }
            // A zero or negative LineSpacing keeps the default spacing. A positive value sets
            // uniform spacing and passes the same number as both the line height and the baseline.
            if (props.LineSpacing > 0)
                result.SetLineSpacing(DWRITE_LINE_SPACING_METHOD.Uniform, props.LineSpacing, props.LineSpacing);
            return result;
        }

        /// <summary>
        /// Create a new Direct2D1 text object
        /// </summary>
        /// <param name="props">Text properties to use</param>
        /// <param name="dev">D2D1 Device</param>
        /// <remarks></remarks>
        public D2D1Text(GraphicsTextProperties props, D2D1Device dev) : base(props)
        {
            m_Device = dev;
            m_Format = CreateTextFormat(dev, props);
            // The resources are cast to the D2D1 types, so a brush or stroke style from another
            // backend throws InvalidCastException here.
            D2D1Brush strokeBrush = (D2D1Brush)m_Properties.StrokeBrush.GetResource();
            D2D1Brush fillBrush = (D2D1Brush)m_Properties.FillBrush.GetResource();
            D2D1StrokeStyle strokeStyle = (D2D1StrokeStyle)m_Properties.StrokeStyle.GetResource();

            // Both formats start with enabled false, so no underline or strikethrough is drawn
            // unless CreateDecorations fills them.
            var under = default(DWRITE_TEXT_DECORATION_FORMAT);
            var strike = default(DWRITE_TEXT_DECORATION_FORMAT);
            CreateDecorations(m_Properties, ref under, ref strike);
            // The renderer is built once with these brushes. Each new layout reaches it later
            // through SetLayout in OnTextChanged.
            m_Renderer = new DWriteTextRenderer(m_Device.Factory, m_Device.D2Context, strokeBrush, fillBrush, m_Properties.StrokeThickness, strokeStyle, under, strike);
        }

        /// <summary>
        /// Fills the underline and strikethrough formats from t.Decorations. A null list leaves
        /// both untouched.
        /// </summary>
        internal static void CreateDecorations(GraphicsTextPropertiesBase t, ref DWRITE_TEXT_DECORATION_FORMAT underline, ref DWRITE_TEXT_DECORATION_FORMAT strikethrough)
        {
            if (t.Decorations != null)
            {
                foreach (GraphicsTextDecorationProperties tp in t.Decorations)
                {
                    DWRITE_TEXT_DECORATION_FORMAT n = default(DWRITE_TEXT_DECORATION_FORMAT);
                    n.enabled = true;
                    n.location = tp.Location;
                    // A brush or style is copied only when both the property and its resource are
                    // non-null; otherwise that field keeps its default.
                    if ((object)tp.FillBrush != null)
                    {
                        D2D1Brush brush = (D2D1Brush)tp.FillBrush.GetResource();
                        if ((object)brush != null)
                        {
                            n.fill = brush;
                        }
                    }
                    if ((object)tp.StrokeBrush != null)
                    {
                        D2D1Brush brush = (D2D1Brush)tp.StrokeBrush.GetResource();
                        if ((object)brush != null)
                        {
                            n.stroke = brush;
                        }
                    }
                    if ((object)tp.StrokeStyle != null)
                    {
                        D2D1StrokeStyle style = (D2D1StrokeStyle)tp.StrokeStyle.GetResource();
                        if ((object)style != null)
                        {
                            n.style = style;
                        }
                    }
                    n.thickness = tp.StrokeThickness;
                    // Entries are applied in list order, so a later entry with the same location
                    // overwrites an earlier one. Entries with any other location are ignored.
                    if (n.location == GraphicsTextDecorationLocation.StrikeThrough)
                    {
                        strikethrough = n;
                    }
                    else if (n.location == GraphicsTextDecorationLocation.Underline)
                    {
                        underline = n;
                    }
                }
            }
        }

        /// <summary>
        /// Creates selection resources (brushes, etc.)
        /// </summary>
        /// <remarks></remarks>
        protected void CreateSelectionResources()
        {
            // Each resource is created only while its field is null, then reused until
            // DisposeInternal.
            if ((object)m_BackgroundBrush == null)
            {
                var bprop = new GraphicsBrushProperties();
                bprop.Type = GraphicsBrushType.Solid;
                // The highlight is the inverse of the text fill colour. When that inverse is pure
                // white or pure black, it is replaced by opaque mid grey.
                var color = ColorF.Invert(m_Properties.FillBrush.Color);
                if (color == ColorF.White || color == ColorF.Black)
                    color = new ColorF(0.5f, 0.5f, 0.5f, 1);
                bprop.Color = color;
                m_BackgroundBrush = (D2D1Brush)m_Device.CreateBrush(bprop);
            }
            // Solid stroke style used for the caret line.
            if ((object)m_StrokeStyle == null)
            {
                var prop = default(GraphicsStrokeStyleProperties);
                prop.DashStyle = GraphicsDashStyle.Solid;
                m_StrokeStyle = (D2D1StrokeStyle)m_Device.CreateStrokeStyle(prop);
            }
            // Caret brush. It takes the fill colour at creation time and is not rebuilt while the
            // field is non-null.
            if ((object)m_ForegroundBrush == null)
            {
                var prop = new GraphicsBrushProperties();
                prop.Type = GraphicsBrushType.Solid;
                prop.Color = m_Properties.FillBrush.Color;
                m_ForegroundBrush = (D2D1Brush)m_Device.CreateBrush(prop);
            }
        }

        /// <summary>
        /// Draw the text
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <remarks></remarks>
        public void Draw(float x, float y)
        {
            lock (m_SyncRoot)
            {
                // The renderer and layout are read into locals under the lock, and the null check
                // below uses those copies.
                var render = m_Renderer;
                var l = m_Layout;
                // Nothing is drawn until OnTextChanged has produced a layout.
                if ((object)render != null && (object)l != null)
                {
                    // The selection is drawn first so the highlight sits behind the glyphs. Both
                    // calls get the same overhang-adjusted origin.
                    DrawSelection(x + m_OverhangX, y + m_OverhangY, l);
                    l.Draw(IntPtr.Zero, render, x + m_OverhangX, y + m_OverhangY);
                }
            }
        }

        /// <summary>
        /// Finds the text position from the given coordinates
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        protected override int HitTestPosition(GraphicsVector2 v)
        {
            // On an STA thread the call is re-entered through the dispatcher with Invoke, and the
            // result is passed back through the captured local.
            if (GraphicsDispatcher.IsThreadSTA())
            {
                int result = 0;
                GraphicsDispatcher.Current.Invoke(new WaitCallback(state =>
                {
                    result = HitTestPosition(v);
                }));
                return result;
            }
            // Returns 0 when there is no layout or when HitTestPoint fails.
            if (m_Layout != null)
            {
                bool isTrail = false;
                bool isInside = false;
                var m = default(DWRITE_HIT_TEST_METRICS);
                if (m_Layout.HitTestPoint(v.X, v.Y, ref isTrail, ref isInside, ref m) == 0)
                {
                    // The returned position is the caret index after adjustment: a hit past the
                    // right edge of a leading hit, or past the midpoint of a trailing one, moves to
                    // the next character.
                    var pos = (int)m.textPosition;
                    if (!isTrail)
                    {
                        if (v.X > m.left + m.width)
                        {
                            pos += 1;
                        }
                    }
                    else
                    {
                        // For example, a trailing hit with left 10 and width 8 has its midpoint at
                        // 14. An X of 15 gives textPosition + 1, while an X of 13 keeps
                        // textPosition.
                        if (v.X > (m.left + m.width / 2f))
                        {
                            pos += 1;
                        }
                    }
                    return pos;
                }
            }
            return 0;
        }

        /// <summary>
        /// Runs only while Editing. A non-empty selection gets highlight rectangles; an empty one
        /// gets a caret line whenever m_CursorBlink is false.
        /// </summary>
        private void DrawSelection(float x, float y, IDWriteTextLayout t)
        {
            if (Editing)
            {
                int start = SelectionStart;
                int length = SelectionLength;
                if (length > 0)
                {
                    // Asks for at most 32 metric rectangles. actualCount then tells how many were
                    // written.
                    int maxCount = 32;
                    // Unmanaged buffer big enough for maxCount structs, freed in the finally block
                    // even if the hit test throws.
                    IntPtr met = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(DWRITE_HIT_TEST_METRICS)) * maxCount);
                    try
                    {
                        uint actualCount = 0;
                        // The draw origin is passed in, so the returned rectangles already include
                        // x and y. That is why the loop below uses mp.left and mp.top without
                        // adding the origin.
                        if (t.HitTestTextRange((uint)start, (uint)length, x, y, met, (uint)maxCount, ref actualCount) == 0)
                        {
                            CreateSelectionResources();
                            for (int i = 0; i < actualCount; i++)
                            {
                                // Reads the i-th struct at byte offset i times the struct size
                                // from the start of the buffer.
                                DWRITE_HIT_TEST_METRICS mp = (DWRITE_HIT_TEST_METRICS)Marshal.PtrToStructure(new IntPtr(met.ToInt64() + Marshal.SizeOf(typeof(DWRITE_HIT_TEST_METRICS)) * i), typeof(DWRITE_HIT_TEST_METRICS));

                                var rect = default(D2D1_RECT_F);
                                rect.left = mp.left;
                                rect.top = mp.top;
                                rect.right = mp.left + mp.width;
                                rect.bottom = mp.top + mp.height;
                                // Fills one rectangle for each returned range, and the glyphs are
                                // then drawn on top.
                                m_Device.D2Context.FillRectangle(ref rect, m_BackgroundBrush.Brush);
                            }
                        }
                    }
                    finally
                    {
                        Marshal.FreeCoTaskMem(met);
                    }
                }
                else if (!m_CursorBlink)
                {
                    float x1 = 0;
                    float y1 = 0;
                    var m = default(DWRITE_HIT_TEST_METRICS);
                    // Leading edge of the caret position. The metrics are relative to the layout,
                    // so x and y are added below.
                    if (t.HitTestTextPosition(Convert.ToUInt32(start), false, ref x1, ref y1, ref m) == 0)
                    {
                        CreateSelectionResources();
                        var a = default(D2D1_POINT_2F);
                        a.x = m.left + x;
                        a.y = m.top + y;
                        var b = default(D2D1_POINT_2F);
                        b.x = m.left + x;
                        b.y = m.top + m.height + y;
                        // Draws a 2-unit-wide vertical caret from the top of the character cell to
                        // its bottom.
                        m_Device.D2Context.DrawLine(a, b, m_ForegroundBrush.Brush, 2f, m_StrokeStyle.StrokeStyle);
                    }
                }
            }


        }

        /// <summary>
        /// Moves the cursor up or down by 1 line
        /// </summary>
        /// <param name="up"></param>
        /// <remarks></remarks>
        public override void MoveUpDown(bool up)
        {
            // BeginInvoke does not wait, so on an STA thread this returns before the move has
            // happened.
            if (GraphicsDispatcher.IsThreadSTA())
            {
                GraphicsDispatcher.Current.BeginInvoke(new WaitCallback(state =>
                {
                    MoveUpDown(up);
                }));
                return;
            }
            var l = m_Layout;
            if ((object)l != null)
            {
                int start = SelectionStart;
                float x = 0;
                float y = 0;
                var m = default(DWRITE_HIT_TEST_METRICS);
                // Gets the caret's point and line height. For example, a caret at y 20 on a
                // 16-high line probes y 4 when moving up and y 36 when moving down.
                if (l.HitTestTextPosition(Convert.ToUInt32(start), false, ref x, ref y, ref m) == 0)
                {
                    if (up)
                    {
                        y -= m.height;
                    }
                    else
                    {
                        y += m.height;
                    }
                    // Maps the shifted point back to a text position using the same adjustment
                    // rules as clicks.
                    var p = HitTestPosition(new GraphicsVector2(x, y));
                    //This code is necessary to catch the last line position
                    if (up && p < start && p > 0)
                    {
                        // If the position found starts below the probed y, it lies on a later
                        // line, so it is stepped back by one.
                        float y2 = 0;
                        if (l.HitTestTextPosition(Convert.ToUInt32(p), false, ref x, ref y2, ref m) == 0)
                        {
                            if (y2 > y)
                                p -= 1;
                        }
                    }
                    // Collapses the selection to a caret at p. If the first hit test fails, the
                    // selection is left unchanged.
                    SetSelection(p, 0);
                }
            }
        }

        /// <summary>
        /// Text changed, recreate layout and metrics
        /// </summary>
        /// <remarks></remarks>
        protected override void OnTextChanged()
        {
            // On an STA thread the rebuild runs synchronously through the dispatcher with Invoke,
            // and this call then returns.
            if (GraphicsDispatcher.IsThreadSTA())
            {
                GraphicsDispatcher.Current.Invoke(new WaitCallback(state =>
                {
                    OnTextChanged();
                }));
                return;
            }
            IDWriteTextLayout n = null;
            // CustomSize leaves the width unbounded and Autosize leaves the height unbounded;
            // other modes keep both property values as layout limits.
            var w = m_Properties.Width;
            var h = m_Properties.Height;
            if (m_Properties.AutoSize == GraphicsAutoSize.CustomSize)
                w = float.MaxValue;
            else if (m_Properties.AutoSize == GraphicsAutoSize.Autosize)
                h = float.MaxValue;
            var t = Text;
            // Null or empty text gives length 0.
            int len = 0;
            if (!string.IsNullOrEmpty(t))
                len = t.Length;
            // If CreateTextLayout fails, the old layout, overhangs and dimensions stay as they
            // were, and base.OnTextChanged still runs.
            if (m_Device.DWFactory.CreateTextLayout(t, (uint)len, m_Format, w, h, ref n) == 0)
            {
                //AutoFit
                if (m_Properties.AutoSize == GraphicsAutoSize.AutoFit)
                {
                    // AutoFit lowers the font size one step at a time over the whole text (start
                    // 0, length UInt32.MaxValue) until the measured box fits w by h. For example,
                    // FontSize 12 tries 11, 10 and so on, measuring again after each step, and
                    // stops at 2 at the lowest.
                    float size = m_Properties.FontSize;
                    var r = new DWRITE_TEXT_RANGE();
                    r.length = UInt32.MaxValue;
                    while (true)
                    {
                        var m = new DWRITE_TEXT_METRICS();
                        if (n.GetMetrics(ref m) != 0)
                            break;

                        // Negative left and top values are clamped to 0 so they cannot shrink the
                        // measured extent.
                        if (m.left < 0)
                            m.left = 0;
                        if (m.top < 0)
                            m.top = 0;
                        if ((m.left + m.width > w || m.top + m.height > h) && size > 2)
                        {
                            size -= 1;
                            n.SetFontSize(size, r);
                        }
                        else
                        {
                            break;
                        }
                    }

                }
                // The old layout is released and the new one installed under the lock, so Draw
                // never sees a released layout.
                lock (m_SyncRoot)
                {
                    if ((object)m_Layout != null && Marshal.IsComObject(m_Layout))
                    {
                        Marshal.ReleaseComObject(m_Layout);
                    }
                    m_Layout = n;
                    m_Renderer.SetLayout(n);
                    //Set the overhangs for recentering the layout
                    var o = new DWRITE_OVERHANG_METRICS();
                    // The offsets are reset first, so a failed GetOverhangMetrics call leaves them
                    // at 0.
                    var hr = m_Layout.GetOverhangMetrics(ref o);
                    m_OverhangX = 0;
                    m_OverhangY = 0;
                    if (hr == 0)
                    {
                        var align = m_Properties.TextAlign;
                        // CreateTextFormat maps Left to leading alignment, and leading is the
                        // right edge in right-to-left text. Flipping here turns align into the
                        // physical side.
                        if (m_Properties.ReadingDirection == GraphicsReadingDirection.RightToLeft)
                        {
                            //Flip it for RTL
                            if (align == GraphicsTextAlign.Left)
                            {
                                align = GraphicsTextAlign.Right;
                            }
                            else if (align == GraphicsTextAlign.Right)
                            {
                                align = GraphicsTextAlign.Left;
                            }
                        }
                        // Only Top and Bottom get a vertical offset. With IgnoreOverhang the
                        // overhang is always applied, even when negative; otherwise only a
                        // positive overhang moves the text. For example, o.top 3 gives 3, while
                        // o.top -2 gives 0, or -2 with IgnoreOverhang.
                        switch (m_Properties.VerticalAlign)
                        {
                            case GraphicsVerticalAlign.Top:
                                if (m_Properties.IgnoreOverhang)
                                {
                                    m_OverhangY = o.top;
                                }
                                else if (o.top > 0)
                                {
                                    m_OverhangY = o.top;
                                }
                                break;
                            case GraphicsVerticalAlign.Bottom:
                                if (m_Properties.IgnoreOverhang)
                                {
                                    m_OverhangY = -o.bottom;
                                }
                                else if (o.bottom > 0)
                                {
                                    m_OverhangY = -o.bottom;
                                }
                                break;
                        }
                        // Same rule horizontally: Center and Justify get no offset, Left uses
                        // o.left and Right uses -o.right.
                        switch (align)
                        {
                            case GraphicsTextAlign.Left:
                                if (m_Properties.IgnoreOverhang)
                                {
                                    m_OverhangX = o.left;
                                }
                                else if (o.left > 0)
                                {
                                    m_OverhangX = o.left;
                                }
                                break;
                            case GraphicsTextAlign.Right:
                                if (m_Properties.IgnoreOverhang)
                                {
                                    m_OverhangX = -o.right;
                                }
                                else if (o.right > 0)
                                {
                                    m_OverhangX = -o.right;
                                }
                                break;
                        }

                    }
                    //Set Dimensions
                    var m = new DWRITE_TEXT_METRICS();
                    // Rounds to even and adds 1, then caps at 8192. For example, 99.5 rounds to
                    // 100 and gives 101, 100.5 also gives 101, and 20.4 gives 21. If GetMetrics
                    // fails, the previous dimensions stay.
                    if (m_Layout.GetMetrics(ref m) == 0)
                    {
                        m_Dimensions.X = Convert.ToSingle(Math.Round(m.widthIncludingTrailingWhitespace, System.MidpointRounding.ToEven) + 1);
                        m_Dimensions.Y = Convert.ToSingle(Math.Round(m.height, System.MidpointRounding.ToEven) + 1);
                        if (m_Dimensions.X > 8192)
                            m_Dimensions.X = 8192;
                        if (m_Dimensions.Y > 8192)
                            m_Dimensions.Y = 8192;
                    }
                }
            }
            // Runs after the layout swap, and also when CreateTextLayout failed.
            base.OnTextChanged();
        }

        /// <summary>
        /// Runs under m_SyncRoot so disposal cannot overlap a Draw or a layout swap. Each field is
        /// set to null after release, so the null checks in Draw skip it.
        /// </summary>
        protected override void DisposeInternal()
        {
            //lock our main text resources
            lock (m_SyncRoot)
            {
                if (m_Format != null)
                {
                    if (Marshal.IsComObject(m_Format))
                        Marshal.ReleaseComObject(m_Format);
                    m_Format = null;
                }
                if (m_Layout != null)
                {
                    if (Marshal.IsComObject(m_Layout))
                        Marshal.ReleaseComObject(m_Layout);
                    m_Layout = null;
                }
                // Selection resources exist only if CreateSelectionResources ran, so each one is
                // checked separately.
                if ((object)m_BackgroundBrush != null)
                {
                    m_BackgroundBrush.Dispose();
                    m_BackgroundBrush = null;
                }
                if ((object)m_StrokeStyle != null)
                {
                    m_StrokeStyle.Dispose();
                    m_StrokeStyle = null;
                }
                if ((object)m_ForegroundBrush != null)
                {
                    m_ForegroundBrush.Dispose();
                    m_ForegroundBrush = null;
                }
            }
            base.DisposeInternal();
        }

        public override GraphicsVector2 GetDimensions()
        {
            // Value computed by the last successful OnTextChanged; it stays at its default before
            // then.
            return m_Dimensions;
        }

    }
}
