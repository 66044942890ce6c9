using GraphicsEngine;

namespace D2DEngine
{
    /// <summary>
    /// Direct2D1 factory class
    /// </summary>
    public class D2DFactory : GraphicsFactory
    {

        /// <summary>
        /// Create a new factory
        /// </summary>
        /// <param name="fps"></param>
        public D2DFactory(GraphicsRational fps) : base(fps) { }

        /// <summary>
        /// Override to return Warp status (software rendering).
        /// Can be used for testing to explore non hardware rendering.
        /// </summary>
        /// <returns></returns>
        protected virtual bool UseWarp()
        {
            // Returning true makes every device created by this factory render in software instead
            // of on the GPU.
            return false;
        }

        /// <summary>
        /// Return a new Direct2D1 device context
        /// </summary>
        /// <returns></returns>
        public override GraphicsDevice CreateDevice()
        {
            // The factory's frame rate is handed to each device it creates.
            return new D2D1Device(m_FPS, UseWarp());
        }
    }
}
