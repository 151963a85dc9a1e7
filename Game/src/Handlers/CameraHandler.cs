using System;
using MTV3D65;

namespace Game.Handlers
{
    /// <summary>
    /// The game camera: it hangs cameraHeight above and behind its target on the map, looking
    /// down at it, and scrolls when the cursor touches a screen edge.
    /// </summary>
    [Serializable]
    public class CameraHandler
    {
        // Edge scrolling moves scrollSpeed world units per this many milliseconds.
        private const float ScrollTimeUnit = 20.0f;

        private TVCamera _camera = new TVCameraFactory().GetDefaultCamera();
        private TV_3DVECTOR _target;
        private TV_3DVECTOR _lookAtOffset;
        private int _landscapeWidth;
        private int _landscapeHeight;
        private float _cameraHeight;
        private float _scrollSpeed;
        private float _edgeSize;

        /// <summary>
        /// edgeSize is the share of the screen's width or height, at each edge, that scrolls.
        /// </summary>
        public void InitCamera(TV_3DVECTOR rotation, TV_3DVECTOR position, TV_3DVECTOR lookAtOffset, int landscapeWidth, int landscapeHeight,
            float cameraHeight, float scrollSpeed, float farPlane, float maxFarPlane, float nearPlane, float edgeSize)
        {
            _target = position;
            _lookAtOffset = lookAtOffset;
            _landscapeWidth = landscapeWidth;
            _landscapeHeight = landscapeHeight;
            _cameraHeight = cameraHeight;
            _scrollSpeed = scrollSpeed;
            _edgeSize = edgeSize;

            _camera.SetRotation(rotation.x, rotation.y, rotation.z);
            _camera.SetViewFrustum(60, Math.Min(farPlane, maxFarPlane), nearPlane);
            PlaceCamera();
        }

        /// <summary>
        /// Scrolls at the screen edges, scaled by the frame's time; keeps the target on the map
        /// when keepOnMap, and at the ground's height when followGround.
        /// </summary>
        public void UpdateCamera(InputHandler inputHandler, TVEngine tv, TVLandscape landscape, bool followGround, bool edgeScroll, bool keepOnMap)
        {
            if (edgeScroll)
            {
                float width = tv.GetViewport().GetWidth();
                float height = tv.GetViewport().GetHeight();
                float step = _scrollSpeed * tv.TimeElapsed() / ScrollTimeUnit;
                if (inputHandler.MX <= width * _edgeSize) _target.x -= step;
                if (inputHandler.MX >= width * (1 - _edgeSize)) _target.x += step;
                if (inputHandler.MY <= height * _edgeSize) _target.z += step;
                if (inputHandler.MY >= height * (1 - _edgeSize)) _target.z -= step;
            }
            if (keepOnMap)
            {
                _target.x = Math.Max(0, Math.Min(_landscapeWidth, _target.x));
                _target.z = Math.Max(0, Math.Min(_landscapeHeight, _target.z));
            }
            if (followGround)
                _target.y = landscape.GetHeight(_target.x, _target.z);
            PlaceCamera();
        }

        private void PlaceCamera()
        {
            _camera.SetPosition(_target.x, _target.y + _cameraHeight, _target.z - _cameraHeight * 0.75f);
            _camera.SetLookAt(_target.x + _lookAtOffset.x, _target.y + _lookAtOffset.y, _target.z + _lookAtOffset.z);
        }

        public TVCamera Camera { get { return _camera; } }
    }
}
