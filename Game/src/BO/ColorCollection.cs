using MTV3D65;

namespace Game.BO
{
    /// <summary>
    /// Engine colours used by the handlers; Initialize must run before they are read.
    /// </summary>
    public static class ColorCollection
    {
        public static int White;
        public static int LightGreen;

        public static void Initialize(TVGlobals globals)
        {
            White = globals.RGBA(1, 1, 1, 1);
            LightGreen = globals.RGBA(0.5f, 1, 0.5f, 1);
        }
    }
}
