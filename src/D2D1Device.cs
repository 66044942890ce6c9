/*
 * Wraps a Direct2D device together with its device context and a DirectWrite factory. The
 * constructor builds the chain factory, Direct3D device, Direct2D device, then context, and throws
 * on the first failing HRESULT. Brushes are made by the context and stroke styles by the factory.
 * Each one is wrapped in a disposable holder and stored back on its properties object. D2D1Brush
 * and D2D1StrokeStyle each release their COM object on Dispose.
 */
using System;
using System.Runtime.InteropServices;
using GraphicsEngine;

namespace D2DEngine
{
    /// <summary>
    /// Represents a Direct2D1 device: its factories and device context
    /// </summary>
    public class D2D1Device : GraphicsDevice
    {
        private ID2D1Factory m_Factory;
        private ID2D1DeviceContext m_Context;
        private IDWriteFactory m_DWFactory;

        /// <summary>
        /// Create a device, rendering in software when useWarp is set
        /// </summary>
        public D2D1Device(GraphicsRational fps, bool useWarp) : base(fps)
        {
            IDXGIDevice dxgi = null;
            ID2D1Device device = null;
            // The order matters: the factory must exist to create the Direct2D device from the
            // Direct3D device's DXGI interface, and the context comes from that device.
            // ThrowExceptionForHR throws for a negative HRESULT and returns for zero or positive.
            Marshal.ThrowExceptionForHR(NativeMethods.D2D1CreateFactory(ref m_Factory));
            Marshal.ThrowExceptionForHR(NativeMethods.D3D11CreateDevice(useWarp ? D3D_DRIVER_TYPE.D3D_DRIVER_TYPE_WARP : D3D_DRIVER_TYPE.D3D_DRIVER_TYPE_HARDWARE, ref dxgi));
            Marshal.ThrowExceptionForHR(m_Factory.CreateDevice(dxgi, ref device));
            Marshal.ThrowExceptionForHR(device.CreateDeviceContext(ref m_Context));
            Marshal.ThrowExceptionForHR(NativeMethods.DWriteCreateFactory(ref m_DWFactory));
        }

        public ID2D1Factory Factory
        {
            get { return m_Factory; }
        }

        public ID2D1DeviceContext D2Context
        {
            get { return m_Context; }
        }

        public IDWriteFactory DWFactory
        {
            get { return m_DWFactory; }
        }

        /// <summary>
        /// Create a solid colour brush
        /// </summary>
        public override IDisposable CreateBrush(GraphicsBrushProperties props)
        {
            ID2D1Brush b = null;
            // Converts the channels into Direct2D's colour struct, which CreateSolidColorBrush
            // takes by reference.
            var c = D2D1_COLOR_F.FromColorF(props.Color);
            // IntPtr.Zero passes no brush properties, so the brush keeps the default opacity and
            // transform.
            Marshal.ThrowExceptionForHR(m_Context.CreateSolidColorBrush(ref c, IntPtr.Zero, ref b));
            var result = new D2D1Brush(b);
            // GetResource on these properties now returns this brush. Calling CreateBrush again on
            // the same props replaces it there, and the earlier brush remains only with whoever
            // kept the return value.
            props.SetResource(result);
            return result;
        }

        /// <summary>
        /// Create a stroke style
        /// </summary>
        public override IDisposable CreateStrokeStyle(GraphicsStrokeStyleProperties props)
        {
            ID2D1StrokeStyle s = null;
            var p = default(D2D1_STROKE_STYLE_PROPERTIES);
            // The cast maps by number, so Solid (0) and Dash (1) become the dash style with the
            // same value. Every other field stays at its zero default.
            p.dashStyle = (D2D1_DASH_STYLE)props.DashStyle;
            // No custom dash array is given: the pointer is zero and the count is 0.
            Marshal.ThrowExceptionForHR(m_Factory.CreateStrokeStyle(ref p, IntPtr.Zero, 0, ref s));
            var result = new D2D1StrokeStyle(s);
            // Resources of stroke styles are kept in a static map keyed by dash style. Any other
            // props with the same dash style therefore return this style, which replaces the one
            // made before.
            props.SetResource(result);
            return result;
        }
    }

    /// <summary>
    /// Represents a Direct2D1 brush
    /// </summary>
    public class D2D1Brush : IDisposable
    {
        public D2D1Brush(ID2D1Brush brush)
        {
            Brush = brush;
        }

        public ID2D1Brush Brush { get; private set; }

        public void Dispose()
        {
            // The object cast compares the reference directly. IsComObject keeps ReleaseComObject
            // from being called on a managed object, where it would throw. Clearing the property
            // afterwards makes a second Dispose do nothing.
            if ((object)Brush != null && Marshal.IsComObject(Brush))
                Marshal.ReleaseComObject(Brush);
            Brush = null;
        }
    }

    /// <summary>
    /// Represents a Direct2D1 stroke style
    /// </summary>
    public class D2D1StrokeStyle : IDisposable
    {
        public D2D1StrokeStyle(ID2D1StrokeStyle style)
        {
            StrokeStyle = style;
        }

        public ID2D1StrokeStyle StrokeStyle { get; private set; }

        public void Dispose()
        {
            if ((object)StrokeStyle != null && Marshal.IsComObject(StrokeStyle))
                Marshal.ReleaseComObject(StrokeStyle);
            StrokeStyle = null;
        }
    }
}
