/*
 * A structure in the world, adding nothing to ModelBase's mesh.
 */
using System;
using Game.Base;

namespace Game.BO
{
    [Serializable]
    public class StructureBO : ModelBase
    {
    }
}
