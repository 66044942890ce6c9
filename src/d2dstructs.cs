/*
 * Plain value structs and enums holding Direct2D and Direct3D values: a 3x2 transform matrix, a
 * rectangle, a point, stroke style properties, dash styles and driver types.
 */
namespace D2DEngine
{
    /// <summary>
    /// Represents a transformation matrix
    /// </summary>
    public struct D2D1_MATRIX_3X2_F
    {
        public float _11;
        public float _12;
        public float _21;
        public float _22;
        public float _31;
        public float _32;

        /// <summary>
        /// Only _11 and _22 are set to 1. The other fields, including the _31 and _32 translation,
        /// stay 0.
        /// </summary>
        public static D2D1_MATRIX_3X2_F Identity()
        {
            var m = new D2D1_MATRIX_3X2_F();
            m._11 = 1;
            m._22 = 1;
            return m;
        }
    }

    /// <summary>
    /// Stored as edges, not as a size, so callers work out right and bottom themselves, as in left
    /// + width.
    /// </summary>
    public struct D2D1_RECT_F
    {
        public float left;
        public float top;
        public float right;
        public float bottom;
    }

    public struct D2D1_STROKE_STYLE_PROPERTIES
    {
        public D2D1_DASH_STYLE dashStyle;
    }

    public enum D2D1_DASH_STYLE { D2D1_DASH_STYLE_SOLID = 0, D2D1_DASH_STYLE_DASH = 1 }

    public enum D3D_DRIVER_TYPE { D3D_DRIVER_TYPE_HARDWARE = 1, D3D_DRIVER_TYPE_WARP = 5 }

    public struct D2D1_POINT_2F
    {
        public float x;
        public float y;

        public D2D1_POINT_2F(float xx, float yy)
        {
            x = xx;
            y = yy;
        }
    }
}
