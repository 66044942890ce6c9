/*
 * Declares the Direct2D COM interfaces in the form the back end calls them. Out-objects are passed
 * by ref, and most methods return an HRESULT. A factory makes devices, stroke styles and
 * geometries, a device makes its context, and the context makes brushes and draws. A path geometry
 * is filled through the sink that Open returns, and that sink must be closed before the geometry
 * is used.
 */
using System;

namespace D2DEngine
{
    // Direct2D's interfaces, with the members this back end calls

    public interface IDXGIDevice { }

    public interface ID2D1Brush { }

    public interface ID2D1StrokeStyle { }

    public interface ID2D1Geometry { }

    public interface ID2D1GeometrySink
    {
        int Close();
    }

    public interface ID2D1PathGeometry : ID2D1Geometry
    {
        int Open(ref ID2D1GeometrySink sink);
    }

    public interface ID2D1Factory
    {
        int CreateDevice(IDXGIDevice dxgiDevice, ref ID2D1Device device);
        /// <summary>
        /// Custom dash lengths are passed by pointer and count; zero for both means none.
        /// </summary>
        int CreateStrokeStyle(ref D2D1_STROKE_STYLE_PROPERTIES props, IntPtr dashes, uint dashesCount, ref ID2D1StrokeStyle strokeStyle);
        int CreatePathGeometry(ref ID2D1PathGeometry geometry);
        int CreateRectangleGeometry(ref D2D1_RECT_F rect, ref ID2D1Geometry geometry);
        int CreateTransformedGeometry(ID2D1Geometry source, ref D2D1_MATRIX_3X2_F transform, ref ID2D1Geometry geometry);
    }

    public interface ID2D1Device
    {
        int CreateDeviceContext(ref ID2D1DeviceContext context);
    }

    public interface ID2D1DeviceContext
    {
        int CreateSolidColorBrush(ref D2D1_COLOR_F color, IntPtr brushProperties, ref ID2D1Brush brush);
        void FillRectangle(ref D2D1_RECT_F rect, ID2D1Brush brush);
        void DrawLine(D2D1_POINT_2F point0, D2D1_POINT_2F point1, ID2D1Brush brush, float strokeWidth, ID2D1StrokeStyle strokeStyle);
        /// <summary>
        /// A null opacityBrush applies no opacity mask.
        /// </summary>
        void FillGeometry(ID2D1Geometry geometry, ID2D1Brush brush, ID2D1Brush opacityBrush);
        void DrawGeometry(ID2D1Geometry geometry, ID2D1Brush brush, float strokeWidth, ID2D1StrokeStyle strokeStyle);
    }
}
