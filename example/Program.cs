// Plays the library's caller: lays out, draws and edits a text on a device of the stand-in.
using System;
using System.Collections.Generic;
using D2DEngine;
using GraphicsEngine;

// Builds a device, creates a fill and a stroke brush, and lays out a two-line text in a 160 by 60
// auto-fit box with an underline. It then draws the text, draws it again while editing with a
// selection, calls MoveUpDown, and prints the size, the caret and each drawing the device context
// recorded.
var device = (D2D1Device)new D2DFactory(new GraphicsRational(60, 1)).CreateDevice();
var fill = new GraphicsBrushProperties { Type = GraphicsBrushType.Solid, Color = new ColorF(0.2f, 0.4f, 0.8f, 1) };
var stroke = new GraphicsBrushProperties { Type = GraphicsBrushType.Solid, Color = ColorF.Black };
// CreateBrush stores each brush on its properties object through SetResource, so the props handed
// to the text already carry their brushes.
device.CreateBrush(fill);
device.CreateBrush(stroke);
var props = new GraphicsTextProperties { FontSize = 32, Width = 160, Height = 60, AutoSize = GraphicsAutoSize.AutoFit, FillBrush = fill, StrokeBrush = stroke, StrokeThickness = 1 };
props.Decorations = new List<GraphicsTextDecorationProperties> { new GraphicsTextDecorationProperties { Location = GraphicsTextDecorationLocation.Underline, FillBrush = stroke } };
var text = new D2D1Text(props, device);
// In the base class, setting Text runs OnTextChanged, which keeps the selection inside the new
// 23-character string.
text.Text = "Hello world\nsecond line";
text.Draw(10, 10);
text.Editing = true;
// Selects three characters from index 6, which is "wor".
text.SetSelection(6, 9);
text.Draw(10, 10);
text.MoveUpDown(false);

var size = text.GetDimensions();
Console.WriteLine($"dimensions: {size.X} x {size.Y}");
Console.WriteLine($"caret: {text.SelectionStart}");
// Each entry is one box that a fill or draw call was given, with its brush colour and stroke
// width.
foreach (var d in ((StandInDeviceContext)device.D2Context).Drawn)
    Console.WriteLine($"{d.Kind} ({d.Place.left:0.##}, {d.Place.top:0.##})-({d.Place.right:0.##}, {d.Place.bottom:0.##}) colour ({d.Color.r}, {d.Color.g}, {d.Color.b}, {d.Color.a}) width {d.Width}");
text.Dispose();
