/*
 * Fog settings of one map, kept in MapBO.FogParameters: a colour plus start and end values.
 */
using System;
using MTV3D65;

namespace Game.BO
{
    [Serializable]
    public class FogParametersBO
    {
        private TV_COLOR _color;
        private float _start;
        private float _end;

        public TV_COLOR Color { get { return _color; } set { _color = value; } }
        public float Start { get { return _start; } set { _start = value; } }
        public float End { get { return _end; } set { _end = value; } }
    }
}
