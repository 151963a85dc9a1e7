/*
 * Static engine objects shared by ShadowGen classes; assign them before creating any shadow
 * object.
 */
using MTV3D65;

namespace ShadowGen
{
    public class ShadowGenTV
    {
        public static TVEngine TV;
        public static TVScene Scene;
        public static TVScreen2DImmediate ScreenFor2D;
        public static TVMathLibrary Maths;
        public static TVGlobals Globals;
        public ShadowGenTV()
        {

        }
    }
}
