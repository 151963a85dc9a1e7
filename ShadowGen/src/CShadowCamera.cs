using MTV3D65;

namespace ShadowGen
{
    /// <summary>
    /// The shadow system's view of the game camera: position, look-at and field of view (degrees)
    /// are read from the engine camera each time; the planes are its own, starting from the
    /// camera's.
    /// </summary>
    class CShadowCamera
    {
        private readonly TVCamera _camera;

        public CShadowCamera(TVCamera camera)
        {
            _camera = camera;
            NearPlane = camera.GetNearPlane();
            FarPlane = camera.GetFarPlane();
        }

        public float AspectRatio { get; set; }
        public float NearPlane { get; set; }
        public float FarPlane { get; set; }
        public float MinFarPlane { get; set; }
        public float MaxFarPlane { get; set; }
        public float FarPlaneLastFrame { get; set; }

        public float FieldOfView
        {
            get { return _camera.GetFieldOfView(); }
        }

        public TV_3DVECTOR Position
        {
            get { return _camera.GetPosition(); }
        }

        public TV_3DVECTOR LookAt
        {
            get { return _camera.GetLookAt(); }
        }
    }
}
