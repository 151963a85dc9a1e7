using System;
using System.Collections.Generic;
using System.Xml;
using Game.BO;
using Game.General;
using MTV3D65;

namespace Game.Handlers
{
    /// <summary>
    /// The units on the map. A unit's mesh is named "Unit:" + its template and tagged with its
    /// 1-based index in UnitList, which SelectionHandler reads back.
    /// </summary>
    [Serializable]
    public class UnitHandler
    {
        // A unit reaches its top speed from standstill in this many milliseconds.
        private const float AccelerationTime = 500.0f;
        // Whiskers turn this many degrees to each side of the way ahead.
        private const double WhiskerAngle = 35.0;

        private Dictionary<string, XmlNode> _templates = new Dictionary<string, XmlNode>();

        public List<UnitBO> UnitList = new List<UnitBO>();

        /// <summary>
        /// Reads the mod file's unit templates: name, model, maxspeed (world units per second) and
        /// roadpriority.
        /// </summary>
        public void LoadTemplates(string gamePath, string modFile, Core core, MaterialHandler materialHandler)
        {
            _templates = Helper.LoadTemplates(gamePath, modFile, "units/unit");
        }

        public void LoadStartUnits(string gamePath, MapBO map, Core core, MaterialHandler materialHandler, AIHandler aiHandler, GameSettingsBO gameSettings)
        {
            for (int i = 0; i < map.LstStartUnits.Count; i++)
            {
                XmlNode template = _templates[map.LstStartUnits[i].Template];
                UnitBO unit = new UnitBO();
                unit.Model = Helper.CreateModel(core.Scene, gamePath, "Unit:" + map.LstStartUnits[i].Template, template,
                    materialHandler.MaterialCollectionLandscape.LandscapeMaterial, UnitList.Count + 1);
                unit.Model.SetScale(Common.GridSize() * 0.6f, Common.GridSize() * 0.6f, Common.GridSize() * 0.6f);
                TV_3DVECTOR position = Helper.ConvertGridPositionToPosition(map.LstStartUnits[i].Position, true);
                unit.Model.SetPosition(position.x, map.Altitude, position.z);
                unit.MaxSpeed = Helper.ReadFloat(template, "maxspeed");
                unit.RoadPriority = int.Parse(template.Attributes["roadpriority"].Value);
                unit.OccupiedCell = Helper.NormalizePosition(position, true, false);
                aiHandler.MakeInaccessible(unit.OccupiedCell);
                UnitList.Add(unit);
            }
        }

        /// <summary>
        /// Gives the unit its path, to be followed from the first waypoint; null leaves it standing.
        /// </summary>
        public void AssignPath(UnitBO unit, TVPath path)
        {
            unit.Path = path;
            unit.NextWaypoint = 0;
            unit.IsMoving = path != null;
            if (path == null)
                unit.Speed = 0;
        }

        /// <summary>
        /// Moves every unit that has a path towards its next waypoint, by the frame's time, and
        /// keeps the cells the units stand on marked in the AI grid.
        /// </summary>
        public void Update(TVEngine tv, TVLandscape landscape, TVScene scene, TVGlobals globals, AIHandler aiHandler)
        {
            float elapsed = tv.TimeElapsed();
            for (int i = 0; i < UnitList.Count; i++)
            {
                UnitBO unit = UnitList[i];
                if (unit.Path != null)
                {
                    if (IsWayBlocked(unit))
                    {
                        unit.Speed = 0;
                        unit.Wait++;
                    }
                    else
                    {
                        unit.Wait = 0;
                        Move(unit, elapsed, landscape);
                    }
                }

                TV_3DVECTOR cell = Helper.NormalizePosition(unit.Model.GetPosition(), true, false);
                if (cell.x != unit.OccupiedCell.x || cell.z != unit.OccupiedCell.z)
                    aiHandler.MakeAccessible(unit.OccupiedCell);
                aiHandler.MakeInaccessible(cell);
                unit.OccupiedCell = cell;
            }
        }

        private static void Move(UnitBO unit, float elapsed, TVLandscape landscape)
        {
            TV_3DVECTOR position = unit.Model.GetPosition();
            TV_3DVECTOR target = unit.Path.GetNode(unit.NextWaypoint);
            float dx = target.x - position.x, dz = target.z - position.z;
            float distance = (float)Math.Sqrt(dx * dx + dz * dz);

            unit.Speed = Math.Min(unit.MaxSpeed, unit.Speed + unit.MaxSpeed * elapsed / AccelerationTime);
            float step = unit.Speed * elapsed / 1000.0f;
            if (step >= distance)
            {
                position = target;
                unit.NextWaypoint++;
                if (unit.NextWaypoint >= unit.Path.GetNodeCount())
                {
                    unit.Path = null;
                    unit.IsMoving = false;
                    unit.Speed = 0;
                }
            }
            else
            {
                position.x += dx / distance * step;
                position.z += dz / distance * step;
                unit.Model.SetRotation(0, (float)(Math.Atan2(dx, dz) * 180 / Math.PI), 0);
            }
            unit.Model.SetPosition(position.x, landscape.GetHeight(position.x, position.z), position.z);
        }

        /// <summary>
        /// A moving unit gives way while one of its whiskers meets a moving unit of higher road
        /// priority.
        /// </summary>
        private bool IsWayBlocked(UnitBO unit)
        {
            List<TV_3DVECTOR> whiskers = GetUnitWhiskers(unit);
            for (int i = 0; i < UnitList.Count; i++)
            {
                if (UnitList[i] == unit || !UnitList[i].IsMoving || UnitList[i].RoadPriority <= unit.RoadPriority)
                    continue;
                TV_3DVECTOR other = UnitList[i].Model.GetPosition();
                for (int j = 0; j < whiskers.Count; j++)
                {
                    float dx = whiskers[j].x - other.x, dz = whiskers[j].z - other.z;
                    if (Math.Sqrt(dx * dx + dz * dz) < Common.GridSize() * 0.5f)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The points a moving unit looks along: one grid size straight ahead towards its next
        /// waypoint, and shorter ones to each side. A unit without a path has none.
        /// </summary>
        public List<TV_3DVECTOR> GetUnitWhiskers(UnitBO unit)
        {
            List<TV_3DVECTOR> whiskers = new List<TV_3DVECTOR>();
            if (unit.Path == null)
                return whiskers;
            TV_3DVECTOR position = unit.Model.GetPosition();
            TV_3DVECTOR target = unit.Path.GetNode(unit.NextWaypoint);
            double heading = Math.Atan2(target.x - position.x, target.z - position.z);
            if (target.x == position.x && target.z == position.z)
                heading = unit.Model.GetRotation().y * Math.PI / 180;
            double[] angles = { 0, WhiskerAngle, -WhiskerAngle };
            for (int i = 0; i < angles.Length; i++)
            {
                double angle = heading + angles[i] * Math.PI / 180;
                float length = Common.GridSize() * (i == 0 ? 1.0f : 0.75f);
                whiskers.Add(new TV_3DVECTOR(position.x + (float)Math.Sin(angle) * length, position.y, position.z + (float)Math.Cos(angle) * length));
            }
            return whiskers;
        }

        public void Render()
        {
            for (int i = 0; i < UnitList.Count; i++)
                UnitList[i].Model.Render();
        }
    }
}
