/*
 * Exercises the AI path finding, the wait between moving units of different road priority and
 * camera edge scrolling, all on one flat landscape built from an empty 50 by 50 map. Grid blocks
 * cells and builds the AIHandler graph that GetPath and the unit updates use, and Unit and Frames
 * drive a UnitHandler frame by frame. xUnit builds a new instance for each test, so no graph or
 * unit carries over.
 */
using System.Threading;
using Game.BO;
using Game.General;
using Game.Handlers;
using MTV3D65;
using Xunit;

namespace Outpost3D.Tests
{
    /// <summary>The rules the game's jobs rest on, on a flat 5 by 5 cell map.</summary>
    public class GameRulesTests
    {
        private readonly TVEngine _tv = new TVEngine();
        private readonly TVScene _scene = new TVScene();
        private readonly MapBO _map = new MapBO { LandscapeWidth = 50, LandscapeHeight = 50 };
        private readonly LandscapeHandler _landscape;
        private readonly AIHandler _ai = new AIHandler();

        public GameRulesTests()
        {
            _landscape = new LandscapeHandler(_scene, "");
            _landscape.Load(_map, null, new TextureCollection_Landscape(), new MaterialCollection_Landscape());
        }

        /// <summary>
        /// Takes flat (x, y) pairs of cell coordinates, so the argument count must be even or
        /// blocked[i + 1] runs off the end. With no arguments the graph covers the whole open grid.
        /// </summary>
        private void Grid(params int[] blocked)
        {
            for (int i = 0; i < blocked.Length; i += 2)
                _map.LstBlockedCells.Add(new TV_2DVECTOR(blocked[i], blocked[i + 1]));
            _ai.PlaceNodes(_map, _landscape);
            _ai.CreateGraph(_map, "");
        }

        private static TV_3DVECTOR Cell(float x, float y)
        {
            return Helper.ConvertGridPositionToPosition(new TV_2DVECTOR(x, y), true);
        }

        [Fact]
        public void NoPathLeadsToAnEnclosedOrBlockedCellOrCutsACorner()
        {
            // The first eight cells ring (3, 3), so that cell is open but enclosed, and (1, 0)
            // blocks the straight step right from (0, 0).
            Grid(2, 2, 3, 2, 4, 2, 2, 3, 4, 3, 2, 4, 3, 4, 4, 4, 1, 0);
            Assert.Null(_ai.GetPath(Cell(0, 4), Cell(3, 3), true));
            Assert.Null(_ai.GetPath(Cell(0, 4), Cell(2, 2), true));
            Assert.False(_ai.CheckIsAccessible(new TV_3DVECTOR(-5, 0, 5)));
            // (1, 1) is open, but the step to it from (0, 0) would cut the corner of (1, 0).
            TVPath path = _ai.GetPath(Cell(0, 0), Cell(1, 1), true);
            Assert.Equal(new[] { Cell(0, 0), Cell(0, 1), Cell(1, 1) }, new[] { path.GetNode(0), path.GetNode(1), path.GetNode(2) });
            Assert.Equal(3, path.GetNodeCount());

            // With (1, 0) open again the row is straight: five nodes, one per cell from x 0 to x
            // 4.
            _ai.MakeAccessible(new TV_3DVECTOR(1, 0, 0));
            path = _ai.GetPath(Cell(0, 0), Cell(4, 0), true);
            Assert.Equal(5, path.GetNodeCount());
            Assert.Equal(Cell(4, 0).x, path.GetNode(4).x);
        }

        [Fact]
        public void AMovingUnitWaitsForAMovingUnitOfHigherRoadPriority()
        {
            Grid();
            UnitHandler units = new UnitHandler();
            // Slow runs along x at z 5 and fast along z at x 13, so fast crosses slow's path 8
            // units ahead, with priority 2 against 1.
            UnitBO slow = Unit(units, 5, 5, 45, 5, 1);
            UnitBO fast = Unit(units, 13, 5, 13, 45, 2);

            Frames(units, 3);
            Assert.Equal(5, slow.Model.GetPosition().x);
            // One waited frame per pass: three after three.
            Assert.Equal(3, slow.Wait);
            Assert.True(fast.Model.GetPosition().z > 5);

            // Raised above fast's 2, slow stops yielding: its wait resets to 0 and it moves within
            // the one frame.
            slow.RoadPriority = 3;
            Frames(units, 1);
            Assert.Equal(0, slow.Wait);
            Assert.True(slow.Model.GetPosition().x > 5);
        }

        private UnitBO Unit(UnitHandler units, float x, float z, float toX, float toZ, int roadPriority)
        {
            UnitBO unit = new UnitBO { MaxSpeed = 40, RoadPriority = roadPriority, Model = _scene.CreateMeshBuilder("Unit:Test") };
            unit.Model.SetPosition(x, 0, z);
            TVPath path = new TVPath();
            path.AddNode(new TV_3DVECTOR(toX, 0, toZ));
            units.AssignPath(unit, path);
            units.UnitList.Add(unit);
            return unit;
        }

        private void Frames(UnitHandler units, int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Two renders about 20 ms apart, then the update, so each pass spans real elapsed
                // time on the engine handed to Update.
                _tv.RenderToScreen();
                Thread.Sleep(20);
                _tv.RenderToScreen();
                units.Update(_tv, _landscape.Landscape, _scene, new TVGlobals(), _ai);
            }
        }

        [Fact]
        public void EdgeScrollingMovesTheCameraButKeepsItOverTheMap()
        {
            CameraHandler camera = new CameraHandler();
            camera.InitCamera(new TV_3DVECTOR(), Cell(4, 2), new TV_3DVECTOR(0, 1.6f, 0), 50, 50, 150f, 2f, 800, 1500, 0.5f, 0.01f);
            // The cursor is on the viewport's last pixel column, half way down, so the scroll
            // pushes to the right.
            InputHandler input = new InputHandler { MX = _tv.GetViewport().GetWidth() - 1, MY = 300 };

            for (int i = 0; i < 5; i++)
            {
                _tv.RenderToScreen();
                Thread.Sleep(30);
                _tv.RenderToScreen();
                camera.UpdateCamera(input, _tv, _landscape.Landscape, false, true, true);
            }
            // After five pushes the look-at point rests at x 50, the landscape's width, to three
            // decimals.
            Assert.Equal(50, camera.Camera.GetLookAt().x, 3);

            // The same push with the last argument false goes past x 50, so that argument is what
            // keeps the camera over the map.
            camera.UpdateCamera(input, _tv, _landscape.Landscape, false, true, false);
            Assert.True(camera.Camera.GetLookAt().x > 50);
        }
    }
}
