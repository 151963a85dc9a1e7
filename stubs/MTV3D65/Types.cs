// Stand-in for the 3D engine (namespace MTV3D65), which cannot be had: the value types and
// constants the project uses, with real vector and matrix maths.
namespace MTV3D65
{
    public struct TV_2DVECTOR
    {
        public float x, y;
        public TV_2DVECTOR(float x, float y) { this.x = x; this.y = y; }
    }

    public struct TV_3DVECTOR
    {
        public float x, y, z;
        public TV_3DVECTOR(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static TV_3DVECTOR operator +(TV_3DVECTOR a, TV_3DVECTOR b) { return new TV_3DVECTOR(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static TV_3DVECTOR operator -(TV_3DVECTOR a, TV_3DVECTOR b) { return new TV_3DVECTOR(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static TV_3DVECTOR operator *(TV_3DVECTOR v, float s) { return new TV_3DVECTOR(v.x * s, v.y * s, v.z * s); }
        public static TV_3DVECTOR operator *(float s, TV_3DVECTOR v) { return v * s; }
        public static TV_3DVECTOR operator /(TV_3DVECTOR v, float s) { return new TV_3DVECTOR(v.x / s, v.y / s, v.z / s); }
        internal float Dot(TV_3DVECTOR b) { return x * b.x + y * b.y + z * b.z; }
        internal TV_3DVECTOR Cross(TV_3DVECTOR b) { return new TV_3DVECTOR(y * b.z - z * b.y, z * b.x - x * b.z, x * b.y - y * b.x); }
        internal TV_3DVECTOR Normal()
        {
            float length = (float)System.Math.Sqrt(Dot(this));
            return length > 0 ? this / length : this;
        }
    }

    public struct TV_4DVECTOR
    {
        public float x, y, z, w;
        public TV_4DVECTOR(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }

    public struct TV_COLOR
    {
        public float r, g, b, a;
        public TV_COLOR(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct TV_TEXTURE
    {
        public int Width, Height;
    }

    /// <summary>Row-vector convention: a point is a row, multiplied on the left; translation sits in m41..m43.</summary>
    public struct TV_3DMATRIX
    {
        public float m11, m12, m13, m14, m21, m22, m23, m24, m31, m32, m33, m34, m41, m42, m43, m44;

        public TV_3DMATRIX(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
                           float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            this.m11 = m11; this.m12 = m12; this.m13 = m13; this.m14 = m14;
            this.m21 = m21; this.m22 = m22; this.m23 = m23; this.m24 = m24;
            this.m31 = m31; this.m32 = m32; this.m33 = m33; this.m34 = m34;
            this.m41 = m41; this.m42 = m42; this.m43 = m43; this.m44 = m44;
        }

        internal float[] ToArray()
        {
            return new[] { m11, m12, m13, m14, m21, m22, m23, m24, m31, m32, m33, m34, m41, m42, m43, m44 };
        }

        internal static TV_3DMATRIX FromArray(float[] m)
        {
            return new TV_3DMATRIX(m[0], m[1], m[2], m[3], m[4], m[5], m[6], m[7], m[8], m[9], m[10], m[11], m[12], m[13], m[14], m[15]);
        }

        public static TV_3DMATRIX operator *(TV_3DMATRIX a, TV_3DMATRIX b)
        {
            float[] x = a.ToArray(), y = b.ToArray(), r = new float[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
            return FromArray(r);
        }
    }

    public enum CONST_TV_RENDERSURFACEFORMAT { TV_TEXTUREFORMAT_DEFAULT, TV_RSF_AUTO, TV_RSF_A16B16G16R16F, TV_A16B16G16R16F }
    public enum CONST_TV_LIGHTINGMODE { TV_LIGHTING_NONE, TV_LIGHTING_MANAGED }
    public enum CONST_TV_CULLING { TV_BACK_CULL, TV_DOUBLESIDED }
    public enum CONST_TV_TEXTUREFILTER { TV_TEXF_POINT, TV_TEXF_LINEAR }
}
