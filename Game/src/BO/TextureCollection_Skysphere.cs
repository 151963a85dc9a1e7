/*
 * Holds the sky sphere's texture id as one integer.
 */
using System;

namespace Game.BO
{
    [Serializable]
    public class TextureCollection_Skysphere
    {
        private int _skysphere;

        public int Skysphere { get { return _skysphere; } set { _skysphere = value; } }
    }
}
