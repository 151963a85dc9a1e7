/*
 * Pairs a texture's name with its integer id. Both are set by the constructor and can be changed
 * later through the properties.
 */
using System;

namespace Game.BO
{
    [Serializable]
    public class TextureBO
    {
        private string _name;
        private int _textureID;

        public TextureBO(string name, int textureID)
        {
            _name = name;
            _textureID = textureID;
        }

        public string Name { get { return _name; } set { _name = value; } }
        public int TextureID { get { return _textureID; } set { _textureID = value; } }
    }
}
