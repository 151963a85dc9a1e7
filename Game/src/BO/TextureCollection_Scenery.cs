using System;

namespace Game.BO
{
    /// <summary>
    /// texture ids for the menu scenery
    /// </summary>
    [Serializable]
    public class TextureCollection_Scenery
    {
        private int _planet;
        private int _moon;

        public int Planet { get { return _planet; } set { _planet = value; } }
        public int Moon { get { return _moon; } set { _moon = value; } }
    }
}
