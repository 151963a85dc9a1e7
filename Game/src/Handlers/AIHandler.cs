using System;
using System.Collections.Generic;
using Game.BO;
using Game.General;
using MTV3D65;

namespace Game.Handlers
{
    /// <summary>
    /// The path-finding grid: one node per map cell at its centre on the ground. A cell is
    /// inaccessible when the map blocks it or a unit or structure stands on it; a path links
    /// accessible cells to their accessible neighbours.
    /// </summary>
    [Serializable]
    public class AIHandler
    {
        private static readonly int[,] Neighbours = { { 1, 0 }, { -1, 0 }, { 0, 1 }, { 0, -1 }, { 1, 1 }, { 1, -1 }, { -1, 1 }, { -1, -1 } };

        private TV_3DVECTOR[,] _nodes;
        private bool[,] _accessible;

        public void PlaceNodes(MapBO map, LandscapeHandler landscapeHandler)
        {
            int columns = (int)(map.LandscapeWidth / Common.GridSize());
            int rows = (int)(map.LandscapeHeight / Common.GridSize());
            _nodes = new TV_3DVECTOR[columns, rows];
            for (int x = 0; x < columns; x++)
                for (int y = 0; y < rows; y++)
                {
                    TV_3DVECTOR centre = Helper.ConvertGridPositionToPosition(new TV_2DVECTOR(x, y), true);
                    centre.y = landscapeHandler.GetHeight(centre);
                    _nodes[x, y] = centre;
                }
        }

        /// <summary>
        /// Every cell starts accessible but those the map blocks; the links between neighbours are
        /// followed as the cells stand when a path is asked for.
        /// </summary>
        public void CreateGraph(MapBO map, string gamePath)
        {
            _accessible = new bool[_nodes.GetLength(0), _nodes.GetLength(1)];
            for (int x = 0; x < _nodes.GetLength(0); x++)
                for (int y = 0; y < _nodes.GetLength(1); y++)
                    _accessible[x, y] = true;
            for (int i = 0; i < map.LstBlockedCells.Count; i++)
                SetAccessible((int)map.LstBlockedCells[i].x, (int)map.LstBlockedCells[i].y, false);
        }

        /// <summary>
        /// Whether the cell of a world position is on the map and accessible.
        /// </summary>
        public bool CheckIsAccessible(TV_3DVECTOR position)
        {
            TV_3DVECTOR cell = Helper.NormalizePosition(position, true, false);
            return IsAccessible((int)cell.x, (int)cell.z);
        }

        /// <summary>
        /// Frees a cell, given in cell units.
        /// </summary>
        public void MakeAccessible(TV_3DVECTOR cell)
        {
            SetAccessible((int)cell.x, (int)cell.z, true);
        }

        /// <summary>
        /// Marks a cell, given in cell units, as taken.
        /// </summary>
        public void MakeInaccessible(TV_3DVECTOR cell)
        {
            SetAccessible((int)cell.x, (int)cell.z, false);
        }

        private void SetAccessible(int x, int y, bool accessible)
        {
            if (x >= 0 && y >= 0 && x < _accessible.GetLength(0) && y < _accessible.GetLength(1))
                _accessible[x, y] = accessible;
        }

        private bool IsAccessible(int x, int y)
        {
            return x >= 0 && y >= 0 && x < _accessible.GetLength(0) && y < _accessible.GetLength(1) && _accessible[x, y];
        }

        /// <summary>
        /// The shortest path (A*) from the cell of from to the cell of to over accessible cells,
        /// as the cell centres from start to target, or null when the target cannot be reached.
        /// With allowDiagonal a step may also go diagonally, but never past a blocked corner.
        /// </summary>
        public TVPath GetPath(TV_3DVECTOR from, TV_3DVECTOR to, bool allowDiagonal)
        {
            TV_3DVECTOR startCell = Helper.NormalizePosition(from, true, false);
            TV_3DVECTOR targetCell = Helper.NormalizePosition(to, true, false);
            int sx = (int)startCell.x, sy = (int)startCell.z, tx = (int)targetCell.x, ty = (int)targetCell.z;
            int columns = _accessible.GetLength(0), rows = _accessible.GetLength(1);
            if (sx < 0 || sy < 0 || sx >= columns || sy >= rows || !IsAccessible(tx, ty))
                return null;

            float[,] cost = new float[columns, rows];
            int[,] previous = new int[columns, rows];
            bool[,] closed = new bool[columns, rows];
            for (int x = 0; x < columns; x++)
                for (int y = 0; y < rows; y++)
                    cost[x, y] = float.MaxValue;
            cost[sx, sy] = 0;
            previous[sx, sy] = -1;
            List<int> open = new List<int> { sx * rows + sy };

            while (open.Count > 0)
            {
                int best = 0;
                for (int i = 1; i < open.Count; i++)
                    if (Estimate(open[i], rows, cost, tx, ty) < Estimate(open[best], rows, cost, tx, ty))
                        best = i;
                int current = open[best];
                open.RemoveAt(best);
                int cx = current / rows, cy = current % rows;
                if (closed[cx, cy])
                    continue;
                closed[cx, cy] = true;
                if (cx == tx && cy == ty)
                    return BuildPath(previous, rows, tx, ty);

                for (int n = 0; n < (allowDiagonal ? 8 : 4); n++)
                {
                    int nx = cx + Neighbours[n, 0], ny = cy + Neighbours[n, 1];
                    if (!IsAccessible(nx, ny) || closed[nx, ny])
                        continue;
                    if (n >= 4 && (!IsAccessible(nx, cy) || !IsAccessible(cx, ny)))
                        continue;
                    float newCost = cost[cx, cy] + (n >= 4 ? 1.41421356f : 1.0f);
                    if (newCost < cost[nx, ny])
                    {
                        cost[nx, ny] = newCost;
                        previous[nx, ny] = current;
                        open.Add(nx * rows + ny);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Cost so far plus the straight-line distance to the target, in cells.
        /// </summary>
        private static float Estimate(int cell, int rows, float[,] cost, int tx, int ty)
        {
            int x = cell / rows, y = cell % rows;
            return cost[x, y] + (float)Math.Sqrt((x - tx) * (x - tx) + (y - ty) * (y - ty));
        }

        private TVPath BuildPath(int[,] previous, int rows, int tx, int ty)
        {
            List<TV_3DVECTOR> cells = new List<TV_3DVECTOR>();
            for (int cell = tx * rows + ty; cell != -1; cell = previous[cell / rows, cell % rows])
                cells.Insert(0, _nodes[cell / rows, cell % rows]);
            TVPath path = new TVPath();
            for (int i = 0; i < cells.Count; i++)
                path.AddNode(cells[i]);
            return path;
        }
    }
}
