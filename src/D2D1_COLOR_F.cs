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
            var result = new D2D1_COLOR_F();
            result.r = c.R;
            result.g = c.G;
            result.b = c.B;
            result.a = c.A;
            return result;
        }
    }
}
