using System;

namespace Game.BO
{
    /// <summary>
    /// material ids for the menu scenery
    /// </summary>
    [Serializable]
    public class MaterialCollection_Scenery
    {
        private int _planetMaterial;

        public int PlanetMaterial { get { return _planetMaterial; } set { _planetMaterial = value; } }
    }
}
