using System;
using MTV3D65;

namespace Game.Base
{
    /// <summary>
    /// Anything that stands in the world as a mesh.
    /// </summary>
    [Serializable]
    public abstract class ModelBase
    {
        private TVMesh _model;

        public TVMesh Model { get { return _model; } set { _model = value; } }
    }
}
