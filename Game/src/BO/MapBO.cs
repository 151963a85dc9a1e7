/*
 * Holds everything one map defines: size and altitude, ground texture, fog and material settings,
 * light direction and colour, the start cell, and the cells and objects the map begins with.
 * AIHandler.PlaceNodes turns LandscapeWidth and LandscapeHeight into grid columns and rows, and
 * AIHandler.CreateGraph marks LstBlockedCells inaccessible.
 */
using System;
using System.Collections.Generic;
using MTV3D65;

namespace Game.BO
{
    /// <summary>
    /// A map as MapHandler reads it. Sizes are world units; StartUpPosition, blocked cells and the
    /// start objects are cells.
    /// </summary>
    [Serializable]
    public class MapBO
    {
        private string _name;
        /// <summary>
        /// In world units; AIHandler truncates width / GridSize to a column count, so a width of
        /// 105 with the 10-unit grid gives 10 columns and the last 5 units get no node.
        /// </summary>
        private int _landscapeWidth;
        private int _landscapeHeight;
        private float _altitude;
        private string _groundTexture;
        private TV_2DVECTOR _startUpPosition;
        /// <summary>
        /// Both start as new objects, so reading them never meets null unless a setter assigns
        /// null.
        /// </summary>
        private FogParametersBO _fogParameters = new FogParametersBO();
        private MaterialParametersBO _materialParameters = new MaterialParametersBO();
        private TV_3DVECTOR _lightDirection;
        private TV_COLOR _lightColor;

        /// <summary>
        /// AIHandler.CreateGraph truncates each cell's x and y to ints, and it skips cells that
        /// fall outside the grid.
        /// </summary>
        public List<TV_2DVECTOR> LstBlockedCells = new List<TV_2DVECTOR>();
        public List<MapObjectBO> LstStartStructures = new List<MapObjectBO>();
        public List<MapObjectBO> LstStartUnits = new List<MapObjectBO>();

        public string Name { get { return _name; } set { _name = value; } }
        public int LandscapeWidth { get { return _landscapeWidth; } set { _landscapeWidth = value; } }
        public int LandscapeHeight { get { return _landscapeHeight; } set { _landscapeHeight = value; } }
        public float Altitude { get { return _altitude; } set { _altitude = value; } }
        public string GroundTexture { get { return _groundTexture; } set { _groundTexture = value; } }
        public TV_2DVECTOR StartUpPosition { get { return _startUpPosition; } set { _startUpPosition = value; } }
        public FogParametersBO FogParameters { get { return _fogParameters; } set { _fogParameters = value; } }
        public MaterialParametersBO MaterialParameters { get { return _materialParameters; } set { _materialParameters = value; } }
        public TV_3DVECTOR LightDirection { get { return _lightDirection; } set { _lightDirection = value; } }
        public TV_COLOR LightColor { get { return _lightColor; } set { _lightColor = value; } }
    }
}
