using System;

namespace Game.Handlers
{
    /// <summary>
    /// The game plays no sound yet; this only keeps where its sounds would be loaded from.
    /// </summary>
    [Serializable]
    public class SoundHandler
    {
        private string _gamePath;

        public SoundHandler(string gamePath)
        {
            _gamePath = gamePath;
        }
    }
}
