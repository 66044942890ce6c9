namespace GraphicsEngine
{
    /// <summary>
    /// Represents a colour with channels from 0 to 1
    /// </summary>
    public readonly record struct ColorF(float R, float G, float B, float A)
    {
        public static readonly ColorF White = new ColorF(1, 1, 1, 1);
        public static readonly ColorF Black = new ColorF(0, 0, 0, 1);

        /// <summary>
        /// Returns the inverse colour, keeping the alpha
        /// </summary>
        public static ColorF Invert(ColorF c)
        {
            return new ColorF(1 - c.R, 1 - c.G, 1 - c.B, c.A);
        }
    }
}
