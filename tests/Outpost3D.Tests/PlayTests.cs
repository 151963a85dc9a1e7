/*
 * Drives the game through a real Form1 by reflection. The constructor builds the texture,
 * material, atmosphere, light, scenery and marker handlers, then writes them into Form1's private
 * fields together with GameData's settings, input, state, info and mods. Tests call Form1's
 * private LoadMap, UpdateGame and UpdateMainMenu directly. Before each frame the cursor is fed
 * through GameData and picking is refreshed, and a press and a release each get their own frame.
 * One test instead shows the form and lets a WinForms timer click through the menus inside Form1's
 * own loop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Game;
using Game.BO;
using Game.General;
using Game.Handlers;
using MTV3D65;
using Xunit;

namespace Outpost3D.Tests
{
    /// <summary>
    /// The game through Form1 itself: LoadMap, UpdateGame and UpdateMainMenu run on a Form1
    /// whose handlers are made as InitializeHandlers makes them, from a copy of the game data
    /// (InitializeHandlers itself reads the folder of the running exe, here the test host's),
    /// with the mouse put into its InputHandler and the game state, info and input shared
    /// with GameData, so that GameData's clicks work the menus.
    /// </summary>
    public class PlayTests : IDisposable
    {
        /// <summary>
        /// Only private instance members are looked up with these flags, so a static field or a
        /// public method of Form1 would come back null.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly GameData _data = new GameData();
        private readonly Form1 _form;

        public PlayTests()
        {
            _form = new Form1();
            _form.Size = new Size(808, 634);
            string path = _data.Path;
            // Read from the new Form1 rather than created here, so the handlers below share the
            // same Scene and Globals that the form itself renders with.
            Core core = Core;
            TextureHandler textures = new TextureHandler(path);
            MaterialHandler materials = new MaterialHandler(path);
            AtmosphereHandler atmosphere = new AtmosphereHandler();
            // The sky sphere comes from the texture collection, so the TextureHandler must be
            // built before this line.
            atmosphere.CreateSkySphere(textures.LstTextureCollectionSkysphere[0].Skysphere);
            LightHandler lights = new LightHandler();
            lights.LoadSceneryLights(core.Globals.TVColor(0, 0, 0, 1), core.Globals.TVColor(1, 1, 1, 1), core.Globals.TVColor(1, 1, 1, 1));
            SceneryHandler scenery = new SceneryHandler();
            scenery.LoadScenery(path, core.Scene, textures.TextureCollectionScenery, materials.MaterialCollectionScenery);
            ObjectHandler objects = new ObjectHandler();
            objects.LoadMarkers(core.Scene, core.Globals);
            core.InitFonts(InterfaceHandler.LstStyles);
            // A flat array of pairs: each even slot holds a Form1 field name and the following odd
            // slot holds the value to store in it.
            object[] fields = {
                "_gamePath", path, "_gameSettings", _data.Settings, "_textureHandler", textures, "_materialHandler", materials,
                "_inputHandler", _data.Input, "_gameState", _data.State, "_gameInfo", _data.Info, "_aiHandler", new AIHandler(), "_atmosphereHandler", atmosphere,
                "_modHandler", _data.Mods, "_lightHandler", lights, "_unitHandler", new UnitHandler(), "_structureHandler", new StructureHandler(),
                "_sceneryHandler", scenery, "_mapHandler", new MapHandler(), "_landscapeHandler", new LandscapeHandler(core.Scene, path),
                "_cameraHandler", new CameraHandler(), "_objectHandler", objects, "_selectionHandler", new SelectionHandler() };
            // A misspelt name makes GetField return null and SetValue throw, so the constructor
            // fails at once. A value of the wrong type makes SetValue throw an ArgumentException.
            for (int i = 0; i < fields.Length; i += 2)
                typeof(Form1).GetField((string)fields[i], Private).SetValue(_form, fields[i + 1]);
        }

        public void Dispose()
        {
            _form.Dispose();
            _data.Dispose();
        }

        /// <summary>
        /// Reads a private field on every call, with no caching. A missing name gives a
        /// NullReferenceException and a wrong T gives an InvalidCastException.
        /// </summary>
        private T Field<T>(string name)
        {
            return (T)typeof(Form1).GetField(name, Private).GetValue(_form);
        }

        private void Call(string method)
        {
            // Passes no arguments, so only parameterless methods can be called. Any exception
            // inside reaches the test wrapped in a TargetInvocationException.
            typeof(Form1).GetMethod(method, Private).Invoke(_form, null);
        }

        private void LoadMap(string map)
        {
            // Both values are written into the form's own info and state objects, which GameData
            // shares, before Form1's LoadMap runs.
            Field<GameInfoBO>("_gameInfo").SelectedMap = map;
            Field<GameStateBO>("_gameState").ShowMainMenu = false;
            Call("LoadMap");
        }

        /// <summary>
        /// These properties go through reflection on each read, so they always reflect what the
        /// form currently holds.
        /// </summary>
        private InputHandler Input { get { return Field<InputHandler>("_inputHandler"); } }
        private Core Core { get { return Field<Core>("_core"); } }
        private List<UnitBO> Units { get { return Field<UnitHandler>("_unitHandler").UnitList; } }

        /// <summary>Puts the cursor over a world position, with the button down or up, and picks.</summary>
        private void Mouse(TV_3DVECTOR position, bool b1)
        {
            float x = 0, y = 0;
            // Projects with the form's current camera. The cast below truncates toward zero, so a
            // point at x 120.9 is fed to the game as 120.
            Core.ScreenTv.Math_3DPointTo2D(position, ref x, ref y);
            Mouse((int)x, (int)y, b1);
        }

        private void Mouse(int x, int y, bool b1)
        {
            _data.Mouse(x, y, b1);
            // Picking is recomputed against the scene right after the cursor moves, so the next
            // UpdateGame sees what is now under it.
            Input.UpdatePicking(Core.Scene);
        }

        private void Frame()
        {
            Call("UpdateGame");
            Core.TV.RenderToScreen();
        }

        [Fact]
        public void LoadMapBuildsTheTutorialMapWithItsUnitsStructuresGridAndShadows()
        {
            LoadMap("Tutorial1.xml");

            Assert.True(Field<MapHandler>("_mapHandler").IsMapLoaded);
            // The units come back in map order. Their tags 1 to 3 are the ids that
            // SelectionHandler reports, so clicking Units[0] later yields the id 1.
            Assert.Equal(new[] { "Unit:Scout", "Unit:Scout", "Unit:Truck" }, Units.Select(u => u.Model.GetMeshName()));
            Assert.Equal(new[] { "1", "2", "3" }, Units.Select(u => u.Model.GetTag()));
            Assert.Single(Field<StructureHandler>("_structureHandler").StructureList);
            AIHandler ai = Field<AIHandler>("_aiHandler");
            Assert.False(ai.CheckIsAccessible(Helper.ConvertGridPositionToPosition(new TV_2DVECTOR(12, 5), true)));
            Assert.False(ai.CheckIsAccessible(Helper.ConvertGridPositionToPosition(new TV_2DVECTOR(18, 13), true)));
            // A cell that a unit stands on is reported as not accessible, just as the wall cells
            // above are.
            Assert.False(ai.CheckIsAccessible(Units[0].Model.GetPosition()));
            Assert.True(ai.CheckIsAccessible(Helper.ConvertGridPositionToPosition(new TV_2DVECTOR(20, 20), true)));
            TVCamera camera = Field<CameraHandler>("_cameraHandler").Camera;
            Assert.Equal(80, camera.GetLookAt().x, 3);
            Assert.Equal(60, camera.GetLookAt().z, 3);
            Assert.True(camera.GetPosition().y > 100);
            Assert.True(Field<AtmosphereHandler>("_atmosphereHandler").Atmosphere.Fog_IsEnabled());
            Assert.NotNull(Field<ShadowGen.ShadowGenEngine>("_shadowGen"));
        }

        [Fact]
        public void ClickedUnitIsSentAroundTheWallAndArrives()
        {
            LoadMap("Tutorial1.xml");
            UnitBO scout = Units[0];
            // Press and release go in separate frames over the same spot, so the game sees a plain
            // click on the scout.
            Mouse(scout.Model.GetPosition(), true);
            Frame();
            Mouse(scout.Model.GetPosition(), false);
            Frame();
            Assert.Equal(new[] { 1 }, Field<SelectionHandler>("_selectionHandler").SelectedUnitList);
            Assert.True(scout.Model.IsBoundingBoxVisible());

            // Cell (14, 6) lies behind the wall of blocked cells at x 12, y 2 to 10.
            TV_3DVECTOR target = Helper.ConvertGridPositionToPosition(new TV_2DVECTOR(14, 6), true);
            Mouse(target, true);
            Frame();
            // The path exists right after the press frame, before the button is released.
            Assert.NotNull(scout.Path);
            for (int i = 0; i < scout.Path.GetNodeCount(); i++)
            {
                TV_3DVECTOR cell = Helper.NormalizePosition(scout.Path.GetNode(i), true, false);
                // Each node is snapped to its grid cell. A node in column 12 with z from 2 to 10
                // would mean the path cuts through the wall.
                Assert.False(cell.x == 12 && cell.z >= 2 && cell.z <= 10);
            }

            Mouse(target, false);
            // At most 3000 frames of at least 2 ms each, which allows about six seconds or more.
            // The loop ends early once arrival clears Path.
            for (int i = 0; i < 3000 && scout.Path != null; i++)
            {
                Frame();
                Thread.Sleep(2);
            }
            Assert.Null(scout.Path);
            Assert.False(scout.IsMoving);
            // The scout's position is compared only in x and z, to two decimal places, because its
            // height comes from the terrain.
            Assert.Equal(target.x, scout.Model.GetPosition().x, 2);
            Assert.Equal(target.z, scout.Model.GetPosition().z, 2);
        }

        [Fact]
        public void DraggedBoxSelectsTheUnitsInside()
        {
            LoadMap("Tutorial1.xml");
            float x1 = 0, y1 = 0, x2 = 0, y2 = 0;
            Core.ScreenTv.Math_3DPointTo2D(Units[0].Model.GetPosition(), ref x1, ref y1);
            Core.ScreenTv.Math_3DPointTo2D(Units[1].Model.GetPosition(), ref x2, ref y2);

            // The box starts 30 px left of and 8 px below the first scout, and it ends 30 px right
            // of and 8 px above the second. This makes it enclose both units when the second one
            // appears up and to the right on screen.
            Mouse((int)x1 - 30, (int)y1 + 8, true);
            Frame();
            // This drag frame keeps the button held down, so the release in the next step ends the
            // box instead of clicking.
            Mouse((int)x2 + 30, (int)y2 - 8, true);
            Frame();
            Mouse((int)x2 + 30, (int)y2 - 8, false);
            Frame();

            Assert.Equal(new[] { 1, 2 }, Field<SelectionHandler>("_selectionHandler").SelectedUnitList);
        }

        [Fact]
        public void ARunWithNothingSelectedLoadsNoMapUntilAColonyGameIsChosen()
        {
            typeof(Form1).GetField("_handlersLoaded", Private).SetValue(_form, true);
            MapHandler maps = Field<MapHandler>("_mapHandler");
            bool inGameWithoutMap = false;
            // One step a tick, between the frames of Form1's own loop; the clicks are on an 800
            // by 600 screen (see InterfaceTests).
            Action[] steps = {
                () => _data.Click(400, 305),
                // The colony game list's empty strip, below "Canyon": nothing is selected.
                () => _data.Click(400, 195),
                () => { },
                () => { inGameWithoutMap = !_data.State.ShowMainMenu && !maps.IsMapLoaded && _data.Visible("10"); _data.Click(730, 20); },
                () => _data.Click(400, 320),
                () => _data.Click(400, 305),
                () => _data.Click(400, (int)(161 + _data.RowHeight() * 1.5f)),
                () => { },
                () => _data.State.GameIsRunning = false };
            // Each timer tick runs one step. Math.Min keeps the index on the last step, so later
            // ticks go on clearing GameIsRunning until the loop stops.
            int step = 0;
            using (System.Windows.Forms.Timer script = new System.Windows.Forms.Timer { Interval = 100 })
            {
                script.Tick += (sender, e) => steps[Math.Min(step++, steps.Length - 1)]();
                script.Start();
                // Form1_Load runs the game loop until the last step ends it.
                _form.Show();
            }

            // Recorded in the fourth step, while the game was still running, because by now the
            // map has already been loaded.
            Assert.True(inGameWithoutMap);
            Assert.True(maps.IsMapLoaded);
            Assert.Equal("Canyon.xml", _data.Info.SelectedMap);
        }

        [Fact]
        public void MenuThenMainMenuReturnsToTheMenuWithCameraResetAndNoFog()
        {
            // Tutorials, then the first tutorial in its list (see InterfaceTests).
            _data.Click(400, 215);
            _data.Click(300, (int)(201 + _data.RowHeight() * 0.5f));
            // SelectedMap is not set by hand: LoadMap uses whatever the two clicks above chose.
            Call("LoadMap");
            Assert.True(Field<MapHandler>("_mapHandler").IsMapLoaded);
            _data.Click(730, 20);
            _data.Click(400, 320);
            // The two clicks only queue input; UpdateMainMenu is what acts on them and restores
            // the menu, the camera and the fog.
            Call("UpdateMainMenu");

            Assert.True(_data.State.ShowMainMenu);
            Assert.DoesNotContain(InterfaceHandler.GetGroupById("ingame"), i => i.Visible);
            Assert.True(_data.Visible("1"));
            Assert.Equal(new TV_3DVECTOR(0, 0, 0), Field<CameraHandler>("_cameraHandler").Camera.GetPosition());
            Assert.False(Field<AtmosphereHandler>("_atmosphereHandler").Atmosphere.Fog_IsEnabled());
        }
    }
}
