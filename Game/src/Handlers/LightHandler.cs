/*
 * Creates two directional lights through one light engine. One is a scenery light with a fixed
 * direction and the colours passed in; the other is an in-game light with the map's direction and
 * colour, and it starts disabled.
 */
using System;
using Game.BO;
using MTV3D65;

namespace Game.Handlers
{
    /// <summary>
    /// The menu's light and the map's light; SwitchToIngameLights turns the first off and the
    /// second on.
    /// </summary>
    [Serializable]
    public class LightHandler
    {
        private TVLightEngine _lightEngine = new TVLightEngine();
        private int _sceneryLight;
        private int _ingameLight;

        public void LoadSceneryLights(TV_COLOR ambient, TV_COLOR diffuse, TV_COLOR specular)
        {
            _sceneryLight = _lightEngine.CreateDirectionalLight(new TV_3DVECTOR(-1, -1, 1), ambient, diffuse, specular);
        }

        public void LoadIngameLights(MapBO map)
        {
            _ingameLight = _lightEngine.CreateDirectionalLight(map.LightDirection, new TV_COLOR(0, 0, 0, 1), map.LightColor, map.LightColor);
            // Creating this light disabled keeps the two lights from shining together until
            // SwitchToIngameLights runs. That switch needs both handles set by the two Load
            // methods first.
            _lightEngine.EnableLight(_ingameLight, false);
        }

        public void SwitchToIngameLights()
        {
            _lightEngine.EnableLight(_sceneryLight, false);
            _lightEngine.EnableLight(_ingameLight, true);
        }
    }
}
