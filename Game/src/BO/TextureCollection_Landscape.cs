using System;

namespace Game.BO
{
    /// <summary>
    /// texture ids for the landscape of the current map
    /// </summary>
    [Serializable]
    public class TextureCollection_Landscape
    {
        private int _ground;

        public int Ground { get { return _ground; } set { _ground = value; } }
    }
}
