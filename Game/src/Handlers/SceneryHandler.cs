/*
 * Builds three background meshes, a planet, a moon and a Conestoga model, from model files under a
 * given path, turns them a little each frame and draws them. LoadScenery must run before
 * UpdateScenery or RenderScenery, since those use the mesh fields and would throw on null
 * otherwise.
 */
using MTV3D65;
using System;

namespace Game.Handlers
{
    [Serializable]
    public class SceneryHandler
    {
        /// <summary>
        /// Created by LoadScenery and null until then.
        /// </summary>
        TVMesh _planet;
        TVMesh _moon;
        TVMesh _conestoga;

        /// <summary>
        /// Gives each mesh a fixed position, rotation, scale and managed lighting and enables
        /// collision; texture and material come from the passed collections, and calling it again
        /// replaces the fields with new meshes.
        /// </summary>
        public void LoadScenery(string path, TVScene scene, Game.BO.TextureCollection_Scenery tcScenery, Game.BO.MaterialCollection_Scenery mcScenery)
        {
            //planet
            _planet = scene.CreateMeshBuilder();
            _planet.LoadTVM(path + "\\Models\\Planet\\Planet.tvm", false);
            _planet.SetPosition(700, -900, 1200);
            _planet.SetRotation(-5, -25, 00);
            _planet.SetScale(.76f, .76f, .76f);
            _planet.SetTexture(tcScenery.Planet);
            _planet.SetMaterial(mcScenery.PlanetMaterial);
            _planet.SetLightingMode(CONST_TV_LIGHTINGMODE.TV_LIGHTING_MANAGED);
            _planet.SetCollisionEnable(true);

            _moon = scene.CreateMeshBuilder();
            _moon.LoadTVM(path + "\\Models\\Moon\\Moon.tvm", false);
            _moon.SetPosition(300, 300, 3000);
            _moon.SetRotation(00, 00, 00);
            _moon.SetScale(1.2f, 1.2f, 1.2f);
            _moon.SetTexture(tcScenery.Moon);
            _moon.SetMaterial(mcScenery.PlanetMaterial);
            _moon.SetLightingMode(CONST_TV_LIGHTINGMODE.TV_LIGHTING_MANAGED);
            _moon.SetCollisionEnable(true);

            _conestoga = scene.CreateMeshBuilder();
            // No texture is set on this model afterwards, unlike the planet and moon.
            _conestoga.LoadTVM(path + "\\Models\\Conestoga\\Conestoga.tvm", true);
            _conestoga.SetPosition(-150, -10, 300);
            _conestoga.SetRotation(0, 180, 0);
            _conestoga.SetScale(1.1f, 1.2f, 1.1f);
            // Shares the planet's material, as the moon does.
            _conestoga.SetMaterial(mcScenery.PlanetMaterial);
            _conestoga.SetLightingMode(CONST_TV_LIGHTINGMODE.TV_LIGHTING_MANAGED);
            _conestoga.SetCollisionEnable(true);

        }

        /// <summary>
        /// Scales each step by TimeElapsed so the spin rate does not depend on frame rate; with 20
        /// elapsed, the moon's Y rotation drops by 0.01, the planet's rises by 0.002 and the
        /// Conestoga's drops by 0.04.
        /// </summary>
        public void UpdateScenery(TVEngine TV)
        {
            // The moon and Conestoga turn about Y the opposite way to the planet; X and Z are kept
            // as read.
            _moon.SetRotation(_moon.GetRotation().x, _moon.GetRotation().y - 0.0005f * TV.TimeElapsed(), _moon.GetRotation().z);
            _planet.SetRotation(_planet.GetRotation().x, _planet.GetRotation().y + 0.0001f * TV.TimeElapsed(), _planet.GetRotation().z);
            _conestoga.SetRotation(_conestoga.GetRotation().x, _conestoga.GetRotation().y - 0.002f * TV.TimeElapsed(), _conestoga.GetRotation().z);
        }

        /// <summary>
        /// Draws in a fixed order, planet, moon, Conestoga, using the rotations from the last
        /// UpdateScenery.
        /// </summary>
        public void RenderScenery()
        {
            _planet.Render();
            _moon.Render();
            _conestoga.Render();
            

        }
    }
}
