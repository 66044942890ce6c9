using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using D2DEngine;
using GraphicsEngine;
using Xunit;

public class D2D1TextTests
{
    private static readonly ColorF Red = new ColorF(1, 0, 0, 1);

    /// <summary>
    /// Overriding UseWarp gives a software device context, which the first test compares with one
    /// made by a plain D2DFactory.
    /// </summary>
    private class WarpFactory : D2DFactory
    {
        public WarpFactory(GraphicsRational fps) : base(fps) { }

        protected override bool UseWarp()
        {
            return true;
        }
    }

    private static D2D1Device Device()
    {
        return (D2D1Device)new D2DFactory(new GraphicsRational(30, 1)).CreateDevice();
    }

    private static List<StandInDrawing> Drawn(D2D1Device dev)
    {
        return ((StandInDeviceContext)dev.D2Context).Drawn;
    }

    private static GraphicsBrushProperties Brush(D2D1Device dev, ColorF color)
    {
        var b = new GraphicsBrushProperties { Type = GraphicsBrushType.Solid, Color = color };
        dev.CreateBrush(b);
        return b;
    }

    private static D2D1Text Text(D2D1Device dev, ColorF fill, string value)
    {
        // At 20 points the advance is 10 and a line is 24 high, inside a 200 by 100 box.
        var props = new GraphicsTextProperties { FontSize = 20, Width = 200, Height = 100 };
        props.FillBrush = Brush(dev, fill);
        var text = new D2D1Text(props, dev);
        text.Text = value;
        return text;
    }

    private static void AssertPlace(StandInDrawing d, float left, float top, float right, float bottom)
    {
        Assert.Equal(new[] { left, top, right, bottom }, new[] { d.Place.left, d.Place.top, d.Place.right, d.Place.bottom });
    }

    [Fact]
    public void FactoryMakesDevicesWithItsFrameRateInSoftwareWhenWarp()
    {
        var fps = new GraphicsRational(60, 1);
        var warp = (D2D1Device)new WarpFactory(fps).CreateDevice();
        var hardware = (D2D1Device)new D2DFactory(fps).CreateDevice();
        Assert.Equal(60, warp.FPS.Numerator);
        Assert.True(((StandInDeviceContext)warp.D2Context).Software);
        Assert.False(((StandInDeviceContext)hardware.D2Context).Software);
        Assert.NotNull(warp.Factory);
        Assert.NotNull(warp.DWFactory);
    }

    [Fact]
    public void TextFormatTakesThePropertiesAndForcesAlignmentForAutoAndCustomSize()
    {
        var dev = Device();
        var props = new GraphicsTextProperties { FontFamily = "Arial", FontSize = 14, AutoSize = GraphicsAutoSize.Autosize, VerticalAlign = GraphicsVerticalAlign.Bottom, TextAlign = GraphicsTextAlign.Center, WordWrapping = GraphicsWordWrapping.NoWrap, LineSpacing = 20 };
        var f = (StandInTextFormat)D2D1Text.CreateTextFormat(dev, props);
        // CreateTextFormat rewrites the properties it is given: with Autosize the vertical
        // alignment becomes Top, so the format is near-aligned, and a line spacing of 20 also sets
        // the baseline to 20.
        Assert.Equal(GraphicsVerticalAlign.Top, props.VerticalAlign);
        Assert.Equal(DWRITE_PARAGRAPH_ALIGNMENT.DWRITE_PARAGRAPH_ALIGNMENT_NEAR, f.ParagraphAlignment);
        Assert.Equal(DWRITE_TEXT_ALIGNMENT.DWRITE_TEXT_ALIGNMENT_CENTER, f.TextAlignment);
        Assert.Equal(DWRITE_WORD_WRAPPING.DWRITE_WORD_WRAPPING_NO_WRAP, f.WordWrapping);
        Assert.Equal(("Arial", 14f, 20f, 20f), (f.FontFamily, f.FontSize, f.LineSpacing, f.Baseline));

        props.AutoSize = GraphicsAutoSize.CustomSize;
        props.ReadingDirection = GraphicsReadingDirection.RightToLeft;
        // With CustomSize and right-to-left reading, Center is turned into Right (trailing), and
        // the third argument replaces the 14-point size.
        f = (StandInTextFormat)D2D1Text.CreateTextFormat(dev, props, 30);
        Assert.Equal(GraphicsTextAlign.Right, props.TextAlign);
        Assert.Equal(DWRITE_TEXT_ALIGNMENT.DWRITE_TEXT_ALIGNMENT_TRAILING, f.TextAlignment);
        Assert.Equal(DWRITE_READING_DIRECTION.DWRITE_READING_DIRECTION_RIGHT_TO_LEFT, f.ReadingDirection);
        Assert.Equal(30f, f.FontSize);
    }

    [Fact]
    public void AutoFitShrinksTheFontUntilTheTextFitsAndCustomSizeIsCapped()
    {
        var dev = Device();
        var text = new D2D1Text(new GraphicsTextProperties { FontSize = 24, Width = 100, Height = 20, AutoSize = GraphicsAutoSize.AutoFit }, dev);
        // At 24 points "Hello world" wraps to two lines; at 16 it is one line 88 wide and 19.2 high
        text.Text = "Hello world";
        // The layout is 88 by 19.2, and the expected size is the whole part of each plus one.
        Assert.Equal(new GraphicsVector2(89, 20), text.GetDimensions());

        var wide = new D2D1Text(new GraphicsTextProperties { FontSize = 20, Width = 100, Height = 20, AutoSize = GraphicsAutoSize.CustomSize }, dev);
        wide.Text = new string('x', 1000);
        // With no space to wrap at, the 1000 characters would be 10000 wide; the expected width is
        // capped at 8192, and the 24-high line gives 25.
        Assert.Equal(new GraphicsVector2(8192, 25), wide.GetDimensions());
    }

    [Fact]
    public void DrawFillsAndOutlinesEachGlyphAndPaintsTheUnderlineSkippingAMissingBrush()
    {
        var dev = Device();
        var green = new ColorF(0, 1, 0, 1);
        var props = new GraphicsTextProperties { FontSize = 20, Width = 200, Height = 100, StrokeThickness = 3 };
        props.FillBrush = Brush(dev, Red);
        props.StrokeBrush = Brush(dev, new ColorF(0, 0, 1, 1));
        props.Decorations = new List<GraphicsTextDecorationProperties> { new GraphicsTextDecorationProperties { Location = GraphicsTextDecorationLocation.Underline, FillBrush = Brush(dev, green) } };
        var text = new D2D1Text(props, dev);
        text.Text = "ab";
        text.Draw(10, 5);

        var drawn = Drawn(dev);
        // The two glyphs are filled, then outlined with the stroke brush, and the underline is
        // filled last.
        Assert.Equal(new[] { "FillGeometry", "FillGeometry", "DrawGeometry", "DrawGeometry", "FillGeometry" }, drawn.Select(d => d.Kind));
        // From origin (10, 5), glyph a's ink runs from 10 + 1 of inset to 10 + 9 across; the
        // baseline is 18 below the top, at 23, and the box reaches 14 above it and 2 below, giving
        // 9 to 25.
        AssertPlace(drawn[0], 11, 9, 19, 25);
        AssertPlace(drawn[1], 21, 9, 29, 25);
        Assert.Equal(D2D1_COLOR_F.FromColorF(Red), drawn[1].Color);
        Assert.Equal(3f, drawn[3].Width);
        Assert.Equal(1f, drawn[3].Color.b);
        // The underline spans the two advances (20), starts 3 below the baseline at 23 and is 1
        // thick.
        AssertPlace(drawn[4], 10, 26, 30, 27);
        Assert.Equal(1f, drawn[4].Color.g);
    }

    [Fact]
    public void IgnoreOverhangPutsTheInkOnTheEdgeOfTheBoxFlippedForRightToLeft()
    {
        var dev = Device();
        var props = new GraphicsTextProperties { FontSize = 20, Width = 200, Height = 100, IgnoreOverhang = true, VerticalAlign = GraphicsVerticalAlign.Bottom, ReadingDirection = GraphicsReadingDirection.RightToLeft };
        props.FillBrush = Brush(dev, Red);
        var text = new D2D1Text(props, dev);
        text.Text = "ab";
        text.Draw(0, 0);
        // Laid out normally, the line is right-aligned at x 180 and bottom-aligned at y 76, so its
        // ink ends 1 inside the right edge and 4 inside the bottom; the glyph cell 191 to 199 by
        // 80 to 96, moved out by those amounts, gives the expected box.
        AssertPlace(Drawn(dev)[1], 192, 84, 200, 100);
    }

    [Fact]
    public void DispatcherInvokeWaitsOnItsOwnThreadAndBeginInvokeQueues()
    {
        int thread = Environment.CurrentManagedThreadId;
        GraphicsDispatcher.Current.Invoke(state => thread = Environment.CurrentManagedThreadId);
        // The delegate ran on the dispatcher's thread, and Invoke returned only after it had set
        // the variable.
        Assert.NotEqual(Environment.CurrentManagedThreadId, thread);
        var done = new ManualResetEventSlim();
        GraphicsDispatcher.Current.BeginInvoke(state => done.Set());
        Assert.True(done.Wait(5000));
    }

    [Fact]
    public void EditingPaintsTheSelectionInTheInverseColourOrTheCaret()
    {
        var dev = Device();
        var text = Text(dev, Red, "abc\ndef");
        text.Editing = true;
        text.SetSelection(1, 4);
        text.Draw(0, 0);
        var highlights = Drawn(dev).Where(d => d.Kind == "FillRectangle").ToList();
        Assert.Equal(2, highlights.Count);
        // Positions 1 to 5 cover b, c and the line feed on the first line and d on the second; the
        // range hit-test gives a 20-wide rectangle at x 10 (the line feed has no width) and a
        // 10-wide one at x 0 on the next 24-high line.
        AssertPlace(highlights[0], 10, 0, 30, 24);
        AssertPlace(highlights[1], 0, 24, 10, 48);
        // The highlight uses the inverse of red, (0, 1, 1).
        Assert.Equal(new D2D1_COLOR_F { r = 0, g = 1, b = 1, a = 1 }, highlights[0].Color);

        Drawn(dev).Clear();
        text.SetSelection(2, 0);
        text.Draw(0, 0);
        var caret = Drawn(dev)[0];
        Assert.Equal(("DrawLine", 2f), (caret.Kind, caret.Width));
        // An empty selection draws a 2-wide caret on the left edge of position 2's cell, x 20,
        // down the first line.
        AssertPlace(caret, 20, 0, 20, 24);
        Assert.Equal(D2D1_COLOR_F.FromColorF(Red), caret.Color);
    }

    [Fact]
    public void SelectionOfWhiteTextIsGrey()
    {
        var dev = Device();
        var text = Text(dev, ColorF.White, "abc");
        text.Editing = true;
        text.SetSelection(0, 2);
        text.Draw(0, 0);
        // The inverse of white would be black; here the expected highlight is mid grey.
        Assert.Equal(D2D1_COLOR_F.FromColorF(new ColorF(0.5f, 0.5f, 0.5f, 1)), Drawn(dev)[0].Color);
    }

    [Fact]
    public void SecondTextChangeLaysOutAgainAndDisposeReleases()
    {
        var dev = Device();
        var text = Text(dev, Red, "one");
        text.Text = "two lines\nof text";
        // The new text lays out as 90 by 48 (nine visible characters on the longer line, two
        // lines), and the expected size is one more in each.
        Assert.Equal(new GraphicsVector2(91, 49), text.GetDimensions());
        text.Editing = true;
        text.Draw(0, 0);
        text.Dispose();
        Drawn(dev).Clear();
        text.Draw(0, 0);
        Assert.Empty(Drawn(dev));
    }

    private static D2D1Text Caret(string value, int position)
    {
        var text = Text(Device(), Red, value);
        text.SetSelection(position, 0);
        return text;
    }

    [Fact]
    public void MoveUpDownKeepsTheColumn()
    {
        var text = Caret("abcdef\nghijkl", 2);
        text.MoveUpDown(false);
        // Column 2 of the first line moves down to column 2 of the second line, which starts at 7.
        Assert.Equal(9, text.SelectionStart);
        text.MoveUpDown(true);
        Assert.Equal(2, text.SelectionStart);
    }

    [Fact]
    public void MoveUpFromALongerLineStopsAtTheEndOfTheLineAbove()
    {
        var text = Caret("ab\nabcdefgh", 11);
        text.MoveUpDown(true);
        // Position 11 is column 8 of the second line; the line above holds only 2 characters, so
        // the caret stops at its end.
        Assert.Equal(2, text.SelectionStart);
    }

    [Fact]
    public void ColourAndGeometryValues()
    {
        var c = D2D1_COLOR_F.FromColorF(new ColorF(0.1f, 0.2f, 0.3f, 0.4f));
        Assert.Equal((0.1f, 0.2f, 0.3f, 0.4f), (c.r, c.g, c.b, c.a));
        var m = D2D1_MATRIX_3X2_F.Identity();
        Assert.Equal(new[] { 1f, 0, 0, 1, 0, 0 }, new[] { m._11, m._12, m._21, m._22, m._31, m._32 });
        var p = new D2D1_POINT_2F(3, 4);
        Assert.Equal((3f, 4f), (p.x, p.y));
    }
}
