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
        /// Only the diagonal scale terms are set to 1; translation and shear stay zero from the
        /// default struct.
        /// </summary>
        public static D2D1_MATRIX_3X2_F Identity()
        {
            var m = new D2D1_MATRIX_3X2_F();
            m._11 = 1;
            m._22 = 1;
            return m;
        }
    }

    public struct D2D1_POINT_2F
    {
        public float x;
        public float y;

        public D2D1_POINT_2F(float xx, float yy)
        {
            // A struct constructor must assign every field before use; clearing the whole value
            // first satisfies that rule.
            this = new D2D1_POINT_2F();
            x = xx;
            y = yy;
        }
    }
}
