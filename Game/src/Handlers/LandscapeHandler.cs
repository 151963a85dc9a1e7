/*
 * Builds and holds the map's flat ground in the given scene and answers height queries on it. Load
 * must run before GetHeight or Landscape are used, since _landscape stays null until then.
 */
using System;
using Game.BO;
using MTV3D65;

namespace Game.Handlers
{
    [Serializable]
    public class LandscapeHandler
    {
        private TVScene _scene;
        private string _gamePath;
        private TVLandscape _landscape;

        public LandscapeHandler(TVScene scene, string gamePath)
        {
            _scene = scene;
            _gamePath = gamePath;
        }

        /// <summary>
        /// Creates the map's ground: its size and altitude, with its texture and material.
        /// </summary>
        public void Load(MapBO map, GameSettingsBO gameSettings, TextureCollection_Landscape textures, MaterialCollection_Landscape materials)
        {
            _landscape = _scene.CreateLandscape("Landscape");
            _landscape.CreateFlat(map.LandscapeWidth, map.LandscapeHeight, map.Altitude);
            _landscape.SetTexture(textures.Ground);
            _landscape.SetMaterial(materials.LandscapeMaterial);
        }

        /// <summary>
        /// Only x and z of the position are read, so a point above or below the ground gets the
        /// ground's height at that spot.
        /// </summary>
        public float GetHeight(TV_3DVECTOR position)
        {
            return _landscape.GetHeight(position.x, position.z);
        }

        public TVLandscape Landscape { get { return _landscape; } }
    }
}
