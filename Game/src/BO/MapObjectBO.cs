using System;
using MTV3D65;

namespace Game.BO
{
    /// <summary>
    /// A structure or unit a map starts with: its template name and its cell.
    /// </summary>
    [Serializable]
    public class MapObjectBO
    {
        private string _template;
        private TV_2DVECTOR _position;

        public string Template { get { return _template; } set { _template = value; } }
        public TV_2DVECTOR Position { get { return _position; } set { _position = value; } }
    }
}
