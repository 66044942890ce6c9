using System.Collections.Generic;

namespace GraphicsEngine
{
    public enum GraphicsAutoSize { None, Autosize, CustomSize, AutoFit }
    public enum GraphicsVerticalAlign { Top, Middle, Bottom }
    public enum GraphicsTextAlign { Left, Right, Center, Justify }
    public enum GraphicsWordWrapping { Wrap, NoWrap }
    public enum GraphicsReadingDirection { LeftToRight, RightToLeft }
    public enum GraphicsTextDecorationLocation { Underline, StrikeThrough, Overline }
    public enum GraphicsBrushType { Solid }
    public enum GraphicsDashStyle { Solid, Dash }

    /// <summary>
    /// Font weight, in DirectWrite's values
    /// </summary>
    public enum GraphicsFontWeight { Normal = 400, Bold = 700 }

    /// <summary>
    /// Font style, in DirectWrite's values
    /// </summary>
    public enum GraphicsFontStyle { Normal = 0, Italic = 2 }

    public struct GraphicsVector2
    {
        public float X;
        public float Y;

        public GraphicsVector2(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// Describes a brush; a device's CreateBrush makes its resource
    /// </summary>
    public class GraphicsBrushProperties
    {
        private object m_Resource;

        public GraphicsBrushType Type { get; set; }
        public ColorF Color { get; set; }

        /// <summary>
        /// The brush a device made from these properties, or null
        /// </summary>
        public object GetResource()
        {
            return m_Resource;
        }

        internal void SetResource(object resource)
        {
            m_Resource = resource;
        }
    }

    /// <summary>
    /// Describes a stroke style; a device's CreateStrokeStyle makes its resource
    /// </summary>
    public struct GraphicsStrokeStyleProperties
    {
        private static readonly Dictionary<GraphicsDashStyle, object> s_Resources = new Dictionary<GraphicsDashStyle, object>();

        public GraphicsDashStyle DashStyle;

        /// <summary>
        /// The last stroke style a device made with this dash style, or null
        /// </summary>
        public object GetResource()
        {
            lock (s_Resources)
            {
                object r;
                s_Resources.TryGetValue(DashStyle, out r);
                return r;
            }
        }

        internal void SetResource(object resource)
        {
            lock (s_Resources)
            {
                s_Resources[DashStyle] = resource;
            }
        }
    }

    public class GraphicsTextDecorationProperties
    {
        public GraphicsTextDecorationLocation Location { get; set; }
        public GraphicsBrushProperties FillBrush { get; set; }
        public GraphicsBrushProperties StrokeBrush { get; set; }
        public GraphicsStrokeStyleProperties StrokeStyle { get; set; }
        public float StrokeThickness { get; set; }
    }

    /// <summary>
    /// Font and paragraph properties of a text
    /// </summary>
    public class GraphicsTextPropertiesBase
    {
        public string FontFamily { get; set; }
        public float FontSize { get; set; }
        public GraphicsFontWeight FontWeight { get; set; } = GraphicsFontWeight.Normal;
        public GraphicsFontStyle FontStyle { get; set; }
        public GraphicsAutoSize AutoSize { get; set; }
        public GraphicsVerticalAlign VerticalAlign { get; set; }
        public GraphicsTextAlign TextAlign { get; set; }
        public GraphicsReadingDirection ReadingDirection { get; set; }
        public GraphicsWordWrapping WordWrapping { get; set; }
        public float LineSpacing { get; set; }
        public List<GraphicsTextDecorationProperties> Decorations { get; set; }
    }

    /// <summary>
    /// Properties of a text object: its box, brushes and stroke
    /// </summary>
    public class GraphicsTextProperties : GraphicsTextPropertiesBase
    {
        public float Width { get; set; }
        public float Height { get; set; }
        public GraphicsBrushProperties FillBrush { get; set; } = new GraphicsBrushProperties();
        public GraphicsBrushProperties StrokeBrush { get; set; } = new GraphicsBrushProperties();
        public GraphicsStrokeStyleProperties StrokeStyle { get; set; }
        public float StrokeThickness { get; set; }
        public bool IgnoreOverhang { get; set; }
    }
}
