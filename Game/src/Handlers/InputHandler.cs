using System;
using MTV3D65;

namespace Game.Handlers
{
    /// <summary>
    /// The mouse as this frame sees it, and what lies under the cursor. B1Pressed is set by GISS
    /// and SelectionHandler once they have used a press, and cleared when the button is let go.
    /// </summary>
    [Serializable]
    public class InputHandler
    {
        private TVInputEngine _input = new TVInputEngine();
        private int _mx;
        private int _my;
        private bool _b1;
        private bool _b1Pressed;
        private TVCollisionResult _collResMesh;
        private TVCollisionResult _collResLand;

        public void UpdateUserInput(TVScene scene, TVEngine tv)
        {
            _input.GetAbsMouseState(ref _mx, ref _my, ref _b1);
            if (!_b1)
                _b1Pressed = false;
            UpdatePicking(scene);
        }

        /// <summary>
        /// Picks the nearest mesh and the landscape under the cursor.
        /// </summary>
        public void UpdatePicking(TVScene scene)
        {
            _collResMesh = scene.MousePick(_mx, _my, false);
            _collResLand = scene.MousePick(_mx, _my, true);
        }

        public int MX { get { return _mx; } set { _mx = value; } }
        public int MY { get { return _my; } set { _my = value; } }
        public bool B1 { get { return _b1; } set { _b1 = value; } }
        public bool B1Pressed { get { return _b1Pressed; } set { _b1Pressed = value; } }
        public TVCollisionResult CollResMesh { get { return _collResMesh; } }
        public TVCollisionResult CollResLand { get { return _collResLand; } }
    }
}
