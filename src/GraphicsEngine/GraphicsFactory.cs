using System;

namespace GraphicsEngine
{
    /// <summary>
    /// Represents a frame rate as a fraction
    /// </summary>
    public struct GraphicsRational
    {
        public int Numerator;
        public int Denominator;

        public GraphicsRational(int numerator, int denominator)
        {
            Numerator = numerator;
            Denominator = denominator;
        }
    }

    /// <summary>
    /// Base class of a back end's factory
    /// </summary>
    public abstract class GraphicsFactory
    {
        protected GraphicsRational m_FPS;

        protected GraphicsFactory(GraphicsRational fps)
        {
            m_FPS = fps;
        }

        /// <summary>
        /// Create a device of this back end
        /// </summary>
        public abstract GraphicsDevice CreateDevice();
    }

    /// <summary>
    /// Base class of a back end's device
    /// </summary>
    public abstract class GraphicsDevice
    {
        protected GraphicsRational m_FPS;

        protected GraphicsDevice(GraphicsRational fps)
        {
            m_FPS = fps;
        }

        /// <summary>
        /// The frame rate the device draws at
        /// </summary>
        public GraphicsRational FPS
        {
            get { return m_FPS; }
        }

        /// <summary>
        /// Create a brush; the properties keep it as their resource
        /// </summary>
        public abstract IDisposable CreateBrush(GraphicsBrushProperties props);

        /// <summary>
        /// Create a stroke style; properties of the same dash style return it as their resource
        /// </summary>
        public abstract IDisposable CreateStrokeStyle(GraphicsStrokeStyleProperties props);
    }
}
