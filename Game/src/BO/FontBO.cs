using System;

namespace Game.BO
{
    /// <summary>
    /// A style's font; ID is the engine's font id, given by Core.InitFonts.
    /// </summary>
    [Serializable]
    public class FontBO
    {
        private int _id;
        private int _size;
        private bool _bold;
        private float _corr;

        public int ID { get { return _id; } set { _id = value; } }
        public int Size { get { return _size; } set { _size = value; } }
        public bool Bold { get { return _bold; } set { _bold = value; } }
        public float Corr { get { return _corr; } set { _corr = value; } }
    }
}
