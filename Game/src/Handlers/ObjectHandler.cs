/*
 * Draws a green marker box on the grid cell under the cursor. LoadMarkers builds the box once.
 * Update moves it each frame from the landscape pick result and hides it when the cursor misses
 * the ground. Render draws it only while it is visible.
 */
using System;
using Game.General;
using MTV3D65;

namespace Game.Handlers
{
    /// <summary>
    /// The cursor marker: a flat box on the cell under the cursor while the cursor is over the
    /// landscape.
    /// </summary>
    [Serializable]
    public class ObjectHandler
    {
        private TVMesh _marker;
        private bool _markerVisible;

        public void LoadMarkers(TVScene scene, TVGlobals globals)
        {
            _marker = scene.CreateMeshBuilder("Marker");
            _marker.CreateBox(Common.GridSize(), 0.5f, Common.GridSize());
            _marker.SetColor(globals.RGBA(0.5f, 1, 0.5f, 1), false);
            _marker.SetCollisionEnable(false);
        }

        public void Update(TVCollisionResult collResLand, CameraHandler cameraHandler, LandscapeHandler landscapeHandler)
        {
            _markerVisible = collResLand.IsCollision();
            if (_markerVisible)
            {
                // The impact point is snapped to its cell before the box is placed. The height is
                // then read again at that cell, so the box sits on the ground there rather than at
                // the raw hit point.
                TV_3DVECTOR cell = Helper.NormalizePosition(collResLand.GetCollisionImpact(), false, true);
                _marker.SetPosition(cell.x, landscapeHandler.GetHeight(cell), cell.z);
            }
        }

        public void Render()
        {
            if (_markerVisible)
                _marker.Render();
        }
    }
}
