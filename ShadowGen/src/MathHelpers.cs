/*
 * Supplies the shadow code's vector and matrix arithmetic: normalising, cross and dot products,
 * degree-to-radian conversion, clamping, and builders for a look-at view, an orthographic
 * projection and a 4x4 inverse. MatrixLookAtLH is built from the three vector helpers. Clamp is
 * the only method that changes its argument, writing the result back through ref.
 */
using System;
using MTV3D65;

namespace ShadowGen
{
    /// <summary>
    /// Vector and matrix maths for the split shadows, in the row-vector convention the engine's
    /// matrices use: a point is multiplied on the left and the translation sits in m41..m43.
    /// </summary>
    static class MathHelpers
    {
        public static TV_3DVECTOR Vec3Normalize(TV_3DVECTOR v)
        {
            float length = (float)Math.Sqrt(Vec3DotProduct(v, v));
            // A zero vector comes back unchanged instead of being divided by zero, which would
            // fill it with NaN.
            return length > 0 ? v / length : v;
        }

        public static TV_3DVECTOR Vec3CrossProduct(TV_3DVECTOR a, TV_3DVECTOR b)
        {
            return new TV_3DVECTOR(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        public static float Vec3DotProduct(TV_3DVECTOR a, TV_3DVECTOR b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        public static float DegreeToRadian(float degrees)
        {
            return degrees * (float)Math.PI / 180.0f;
        }

        public static void Clamp(ref float value, float min, float max)
        {
            // When min exceeds max the result is min. For min 4, max 2 and value 3, Min(2, 3)
            // gives 2, then Max(4, 2) gives 4.
            value = Math.Max(min, Math.Min(max, value));
        }

        /// <summary>Left-handed view matrix of an eye at eye looking at at.</summary>
        public static TV_3DMATRIX MatrixLookAtLH(TV_3DVECTOR eye, TV_3DVECTOR at, TV_3DVECTOR up)
        {
            TV_3DVECTOR zAxis = Vec3Normalize(at - eye);
            // An up vector parallel to the view direction gives a zero cross product, and
            // Vec3Normalize leaves it zero, so both the x and y axes come out zero.
            TV_3DVECTOR xAxis = Vec3Normalize(Vec3CrossProduct(up, zAxis));
            TV_3DVECTOR yAxis = Vec3CrossProduct(zAxis, xAxis);
            // The axes stand as columns, and the bottom row moves the eye to the origin. An eye at
            // (0,0,-5) looking at the origin with up (0,1,0) gives identity axes and a bottom row
            // of (0,0,5,1), so the origin lands at depth 5.
            return new TV_3DMATRIX(xAxis.x, yAxis.x, zAxis.x, 0,
                                   xAxis.y, yAxis.y, zAxis.y, 0,
                                   xAxis.z, yAxis.z, zAxis.z, 0,
                                   -Vec3DotProduct(xAxis, eye), -Vec3DotProduct(yAxis, eye), -Vec3DotProduct(zAxis, eye), 1);
        }

        /// <summary>Left-handed orthographic projection of a width by height view between zNear and zFar.</summary>
        public static TV_3DMATRIX MatrixOrthoLH(float width, float height, float zNear, float zFar)
        {
            // Depth maps linearly, zNear to 0 and zFar to 1. With near 1 and far 11, z = 11 gives
            // 1.1 - 0.1 = 1. Equal planes divide by zero.
            return new TV_3DMATRIX(2 / width, 0, 0, 0,
                                   0, 2 / height, 0, 0,
                                   0, 0, 1 / (zFar - zNear), 0,
                                   0, 0, zNear / (zNear - zFar), 1);
        }

        /// <summary>The inverse by Gauss-Jordan elimination with partial pivoting; a singular matrix gives itself back.</summary>
        public static TV_3DMATRIX MatrixInverse(TV_3DMATRIX m)
        {
            // The matrix sits beside the identity. Reducing the left half to the identity turns
            // the right half into the inverse, and doubles limit rounding along the way.
            double[,] a = {
                { m.m11, m.m12, m.m13, m.m14, 1, 0, 0, 0 },
                { m.m21, m.m22, m.m23, m.m24, 0, 1, 0, 0 },
                { m.m31, m.m32, m.m33, m.m34, 0, 0, 1, 0 },
                { m.m41, m.m42, m.m43, m.m44, 0, 0, 0, 1 } };
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int row = col + 1; row < 4; row++)
                    if (Math.Abs(a[row, col]) > Math.Abs(a[pivot, col])) pivot = row;
                // A column whose largest remaining entry is below 1e-12 is treated as singular.
                if (Math.Abs(a[pivot, col]) < 1e-12)
                    return m;
                for (int k = 0; k < 8; k++)
                {
                    double swap = a[col, k]; a[col, k] = a[pivot, k]; a[pivot, k] = swap;
                }
                double scale = a[col, col];
                for (int k = 0; k < 8; k++) a[col, k] /= scale;
                for (int row = 0; row < 4; row++)
                {
                    if (row == col) continue;
                    double factor = a[row, col];
                    for (int k = 0; k < 8; k++) a[row, k] -= factor * a[col, k];
                }
            }
            return new TV_3DMATRIX((float)a[0, 4], (float)a[0, 5], (float)a[0, 6], (float)a[0, 7],
                                   (float)a[1, 4], (float)a[1, 5], (float)a[1, 6], (float)a[1, 7],
                                   (float)a[2, 4], (float)a[2, 5], (float)a[2, 6], (float)a[2, 7],
                                   (float)a[3, 4], (float)a[3, 5], (float)a[3, 6], (float)a[3, 7]);
        }
    }
}
