using GraphicsEngine;

namespace D2DEngine
{
    /// <summary>
    /// Represents a Direct2D1 color
    /// </summary>
    public struct D2D1_COLOR_F
    {
        /// <summary>
        /// Red
        /// </summary>
        public float r;
        /// <summary>
        /// Green
        /// </summary>
        public float g;
        /// <summary>
        /// Blue
        /// </summary>
        public float b;
        /// <summary>
        /// Alpha
        /// </summary>
        public float a;

        /// <summary>
        /// Copies the channels one to one with no conversion, so the component range is whatever
        /// ColorF holds.
        /// </summary>
        public static D2D1_COLOR_F FromColorF(ColorF c)
        {
            var r = new D2D1_COLOR_F();
            r.r = c.R;
            r.g = c.G;
            r.b = c.B;
            r.a = c.A;
            return r;
        }
    }
}
