// Stand-in for Windows' Direct2D and Direct3D, which these machines lack. It draws nothing: the
// device context keeps a list of what it was asked to draw, for the example and the tests to read.
using System;
using System.Collections.Generic;

namespace D2DEngine
{
    /// <summary>
    /// Stand-in for the entry points of d2d1.dll, d3d11.dll and dwrite.dll
    /// </summary>
    public static class NativeMethods
    {
        public static int D2D1CreateFactory(ref ID2D1Factory factory)
        {
            factory = new StandInD2DFactory();
            return 0;
        }

        public static int D3D11CreateDevice(D3D_DRIVER_TYPE driverType, ref IDXGIDevice device)
        {
            device = new StandInDevice(driverType == D3D_DRIVER_TYPE.D3D_DRIVER_TYPE_WARP);
            return 0;
        }

        public static int DWriteCreateFactory(ref IDWriteFactory factory)
        {
            factory = new StandInDWriteFactory();
            return 0;
        }
    }

    /// <summary>
    /// One thing the stand-in's device context was asked to draw
    /// </summary>
    public record StandInDrawing(string Kind, D2D1_RECT_F Place, D2D1_COLOR_F Color, float Width);

    /// <summary>
    /// The stand-in's Direct3D and Direct2D device in one
    /// </summary>
    internal class StandInDevice : IDXGIDevice, ID2D1Device
    {
        private bool m_Software;

        public StandInDevice(bool software)
        {
            m_Software = software;
        }

        public int CreateDeviceContext(ref ID2D1DeviceContext context)
        {
            context = new StandInDeviceContext(m_Software);
            return 0;
        }
    }

    internal class StandInD2DFactory : ID2D1Factory
    {
        public int CreateDevice(IDXGIDevice dxgiDevice, ref ID2D1Device device)
        {
            device = (ID2D1Device)dxgiDevice;
            return 0;
        }

        public int CreateStrokeStyle(ref D2D1_STROKE_STYLE_PROPERTIES props, IntPtr dashes, uint dashesCount, ref ID2D1StrokeStyle strokeStyle)
        {
            strokeStyle = new StandInStrokeStyle(props.dashStyle);
            return 0;
        }

        public int CreatePathGeometry(ref ID2D1PathGeometry geometry)
        {
            geometry = new StandInGeometry();
            return 0;
        }

        public int CreateRectangleGeometry(ref D2D1_RECT_F rect, ref ID2D1Geometry geometry)
        {
            var g = new StandInGeometry();
            g.Boxes.Add(rect);
            geometry = g;
            return 0;
        }

        /// <summary>
        /// Scales and moves each box of the source; the stand-in does no rotation or shear
        /// </summary>
        public int CreateTransformedGeometry(ID2D1Geometry source, ref D2D1_MATRIX_3X2_F transform, ref ID2D1Geometry geometry)
        {
            var g = new StandInGeometry();
            foreach (var b in ((StandInGeometry)source).Boxes)
                g.Boxes.Add(StandInGeometry.Rect(b.left * transform._11 + transform._31, b.top * transform._22 + transform._32, b.right * transform._11 + transform._31, b.bottom * transform._22 + transform._32));
            geometry = g;
            return 0;
        }
    }

    /// <summary>
    /// A geometry as a list of boxes; as a sink, what it is given joins the boxes when it closes
    /// </summary>
    internal class StandInGeometry : ID2D1PathGeometry, ID2D1GeometrySink
    {
        private List<D2D1_RECT_F> m_Open = new List<D2D1_RECT_F>();
        public List<D2D1_RECT_F> Boxes = new List<D2D1_RECT_F>();

        public static D2D1_RECT_F Rect(float left, float top, float right, float bottom)
        {
            var r = new D2D1_RECT_F();
            r.left = left;
            r.top = top;
            r.right = right;
            r.bottom = bottom;
            return r;
        }

        public int Open(ref ID2D1GeometrySink sink)
        {
            sink = this;
            return 0;
        }

        public void AddBox(D2D1_RECT_F box)
        {
            m_Open.Add(box);
        }

        public int Close()
        {
            Boxes.AddRange(m_Open);
            m_Open.Clear();
            return 0;
        }
    }

    public class StandInBrush : ID2D1Brush
    {
        public D2D1_COLOR_F Color;

        public StandInBrush(D2D1_COLOR_F color)
        {
            Color = color;
        }
    }

    public class StandInStrokeStyle : ID2D1StrokeStyle
    {
        public D2D1_DASH_STYLE DashStyle;

        public StandInStrokeStyle(D2D1_DASH_STYLE dashStyle)
        {
            DashStyle = dashStyle;
        }
    }

    /// <summary>
    /// Stand-in device context: records each drawing call, a box at a time for geometries
    /// </summary>
    public class StandInDeviceContext : ID2D1DeviceContext
    {
        public readonly bool Software;
        public readonly List<StandInDrawing> Drawn = new List<StandInDrawing>();

        public StandInDeviceContext(bool software)
        {
            Software = software;
        }

        public int CreateSolidColorBrush(ref D2D1_COLOR_F color, IntPtr brushProperties, ref ID2D1Brush brush)
        {
            brush = new StandInBrush(color);
            return 0;
        }

        public void FillRectangle(ref D2D1_RECT_F rect, ID2D1Brush brush)
        {
            Record("FillRectangle", rect, brush, 0);
        }

        public void DrawLine(D2D1_POINT_2F point0, D2D1_POINT_2F point1, ID2D1Brush brush, float strokeWidth, ID2D1StrokeStyle strokeStyle)
        {
            Record("DrawLine", StandInGeometry.Rect(point0.x, point0.y, point1.x, point1.y), brush, strokeWidth);
        }

        public void FillGeometry(ID2D1Geometry geometry, ID2D1Brush brush, ID2D1Brush opacityBrush)
        {
            foreach (var b in ((StandInGeometry)geometry).Boxes)
                Record("FillGeometry", b, brush, 0);
        }

        public void DrawGeometry(ID2D1Geometry geometry, ID2D1Brush brush, float strokeWidth, ID2D1StrokeStyle strokeStyle)
        {
            foreach (var b in ((StandInGeometry)geometry).Boxes)
                Record("DrawGeometry", b, brush, strokeWidth);
        }

        private void Record(string kind, D2D1_RECT_F place, ID2D1Brush brush, float width)
        {
            Drawn.Add(new StandInDrawing(kind, place, ((StandInBrush)brush).Color, width));
        }
    }
}
