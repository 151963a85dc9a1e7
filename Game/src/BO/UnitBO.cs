using System;
using Game.Base;
using MTV3D65;

namespace Game.BO
{
    /// <summary>
    /// A unit on the map. Speed and MaxSpeed are in world units per second; Path is null while
    /// the unit has nowhere to go.
    /// </summary>
    [Serializable]
    public class UnitBO : ModelBase
    {
        private TVPath _path;
        private int _nextWaypoint;
        private int _wait;
        private bool _isMoving;
        private float _speed;
        private float _maxSpeed;
        private int _roadPriority;
        private TV_3DVECTOR _occupiedCell;

        public TVPath Path { get { return _path; } set { _path = value; } }
        public int NextWaypoint { get { return _nextWaypoint; } set { _nextWaypoint = value; } }
        public int Wait { get { return _wait; } set { _wait = value; } }
        public bool IsMoving { get { return _isMoving; } set { _isMoving = value; } }
        public float Speed { get { return _speed; } set { _speed = value; } }
        public float MaxSpeed { get { return _maxSpeed; } set { _maxSpeed = value; } }
        public int RoadPriority { get { return _roadPriority; } set { _roadPriority = value; } }
        /// <summary>The cell (in cell units) the unit has marked inaccessible in the AI grid.</summary>
        public TV_3DVECTOR OccupiedCell { get { return _occupiedCell; } set { _occupiedCell = value; } }
    }
}
