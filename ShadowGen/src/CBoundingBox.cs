using System;
using MTV3D65;

namespace ShadowGen
{
    /// <summary>
    /// An axis-aligned box that starts empty and grows by Merge. ConstructEverything fills the
    /// eight corners; until then they all lie at the origin.
    /// </summary>
    class CBoundingBox
    {
        public TV_3DVECTOR Min = new TV_3DVECTOR(float.MaxValue, float.MaxValue, float.MaxValue);
        public TV_3DVECTOR Max = new TV_3DVECTOR(float.MinValue, float.MinValue, float.MinValue);
        public TV_3DVECTOR[] Vertices = new TV_3DVECTOR[8];

        public void Merge(TV_3DVECTOR point)
        {
            Min = new TV_3DVECTOR(Math.Min(Min.x, point.x), Math.Min(Min.y, point.y), Math.Min(Min.z, point.z));
            Max = new TV_3DVECTOR(Math.Max(Max.x, point.x), Math.Max(Max.y, point.y), Math.Max(Max.z, point.z));
        }

        /// <summary>Corner i takes x from Max when bit 0 is set, y when bit 1 is, z when bit 2 is.</summary>
        public void ConstructEverything()
        {
            for (int i = 0; i < 8; i++)
                Vertices[i] = new TV_3DVECTOR((i & 1) == 0 ? Min.x : Max.x, (i & 2) == 0 ? Min.y : Max.y, (i & 4) == 0 ? Min.z : Max.z);
        }
    }
}
