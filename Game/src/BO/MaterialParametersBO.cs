/*
 * Material settings kept in MapBO.MaterialParameters: ambient, diffuse, specular and emissive
 * colours and a power value. They are held here as plain data.
 */
using System;
using MTV3D65;

namespace Game.BO
{
    [Serializable]
    public class MaterialParametersBO
    {
        private TV_COLOR _ambientColor;
        private TV_COLOR _diffuseColor;
        private TV_COLOR _specularColor;
        private TV_COLOR _emissiveColor;
        private float _power;

        public TV_COLOR AmbientColor { get { return _ambientColor; } set { _ambientColor = value; } }
        public TV_COLOR DiffuseColor { get { return _diffuseColor; } set { _diffuseColor = value; } }
        public TV_COLOR SpecularColor { get { return _specularColor; } set { _specularColor = value; } }
        public TV_COLOR EmissiveColor { get { return _emissiveColor; } set { _emissiveColor = value; } }
        public float Power { get { return _power; } set { _power = value; } }
    }
}
