/*
 * Wraps one engine atmosphere object that draws the sky sphere and the fog, with the fog's colour
 * and its start and end distances taken from a map's fog parameters. The object itself is exposed
 * through Atmosphere.
 */
using System;
using Game.BO;
using MTV3D65;

namespace Game.Handlers
{
    [Serializable]
    public class AtmosphereHandler
    {
        private TVAtmosphere _atmosphere = new TVAtmosphere();

        public void CreateSkySphere(int texture)
        {
            _atmosphere.SkySphere_SetTexture(texture);
            _atmosphere.SkySphere_Enable(true);
        }

        public void LoadFog(MapBO map)
        {
            _atmosphere.Fog_SetColor(map.FogParameters.Color.r, map.FogParameters.Color.g, map.FogParameters.Color.b);
            _atmosphere.Fog_SetParameters(map.FogParameters.Start, map.FogParameters.End);
            _atmosphere.Fog_Enable(true);
        }

        public void DisableFog()
        {
            _atmosphere.Fog_Enable(false);
        }

        public TVAtmosphere Atmosphere { get { return _atmosphere; } }
    }
}
