/*
 * Hosts the game in a borderless splash window that shows a loading image and progress bar, then
 * turns into a maximized, sizable game window. The constructor builds settings, state and the
 * engine core around the picture box's window handle, while the heavier handler objects are
 * created on the first pass of the frame loop in Form1_Load. That loop runs inside the Load event
 * and pumps messages with Application.DoEvents each frame. It renders the shadow pass, updates
 * input and game logic, draws 3D, 2D and text, and presents, until FormClosed clears
 * GameIsRunning. Map data, units, structures and the shadow engine are loaded on demand once the
 * main menu is left.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Game.BO;
using Game.Handlers;

using MTV3D65;

namespace Outpost3D
{
    public partial class Form1 : Form
    {
        #region Fields

        /// <summary>
        /// Set to Application.StartupPath in InitializeHandlers and used as the root for every data
        /// path, including the Maps folder in LoadMap.
        /// </summary>
        private string _gamePath;

        private GameSettingsBO _gameSettings;
        private GameStateBO _gameState;
        private GameInfoBO _gameInfo;

        /// <summary>
        /// _core, _shadowGen and _colorBuffer are shared by every draw step; _shadowGen and
        /// _colorBuffer stay null until LoadMap calls InitializeShadowGen.
        /// </summary>
        private Game.Core _core;
        private ShadowGen.ShadowGenEngine _shadowGen;
        private TVRenderSurface _colorBuffer;

        private InputHandler _inputHandler;
        private AIHandler _aiHandler;
        private SoundHandler _soundHandler;
        private TextureHandler _textureHandler;
        private MaterialHandler _materialHandler;
        private AtmosphereHandler _atmosphereHandler;
        private SceneryHandler _sceneryHandler;
        private LightHandler _lightHandler;
        private ModHandler _modHandler;
        private MapHandler _mapHandler;
        private LandscapeHandler _landscapeHandler;
        private CameraHandler _cameraHandler;
        private ObjectHandler _objectHandler;
        private UnitHandler _unitHandler;
        private StructureHandler _structureHandler;
        private SelectionHandler _selectionHandler;

        /// <summary>
        /// False until the first frame loop pass has run InitializeHandlers; while false the loop
        /// draws nothing and loads handlers instead.
        /// </summary>
        private bool _handlersLoaded;
        /// <summary>
        /// Set by LoadMap so that the next main-menu update disables fog and returns the camera to
        /// the origin once, then cleared.
        /// </summary>
        private bool _resetMainMenu;

        #endregion

        #region Constructor

        /// <summary>
        /// InitializeComponent must run first, because InitializeGame passes the picture box's
        /// window handle to the engine core.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            InitializeGame();

            this.Focus();
        }
        /// <summary>
        /// Loads settings from the startup folder and starts in the running, unpaused, main-menu
        /// state, so the first frames show the menu.
        /// </summary>
        private void InitializeGame()
        {
            _gameSettings = new GameSettingsBO(Application.StartupPath);
            _gameSettings.Load();

            _gameState = new GameStateBO();
            _gameState.GamePaused = false;
            _gameState.GameIsRunning = true;
            _gameState.ShowMainMenu = true;

            _core = new Game.Core(pic3DRenderingBox.Handle, _gameSettings);
            _gameInfo = new GameInfoBO();
        }
        /// <summary>
        /// Requires _cameraHandler from InitializeHandlers and is called only from LoadMap, after
        /// the terrain, structures and units exist, since LoadMap adds them to the shadow engine
        /// right after.
        /// </summary>
        private void InitializeShadowGen()
        {
            // The off-screen render surface is handed to the shadow engine as its input texture
            // and follows the game camera; Form1_Load draws the scene into it before each shadow
            // update.
            _colorBuffer = _core.Scene.CreateRenderSurfaceEx(-1, -1, CONST_TV_RENDERSURFACEFORMAT.TV_TEXTUREFORMAT_DEFAULT, true, true, 1);
            _colorBuffer.SetNewCamera(_cameraHandler.Camera);

            // The shadow engine reads the engine objects through static members, so these must be
            // assigned before the ShadowGenEngine is constructed.
            ShadowGen.ShadowGenTV.TV = _core.TV;
            ShadowGen.ShadowGenTV.Scene = _core.Scene;
            ShadowGen.ShadowGenTV.Globals = _core.Globals;
            ShadowGen.ShadowGenTV.ScreenFor2D = _core.ScreenTv;
            ShadowGen.ShadowGenTV.Maths = _core.MathLibrary;

            _shadowGen = new ShadowGen.ShadowGenEngine(_colorBuffer.GetTexture());
            _shadowGen.InitDirShadowMapping(1024,
                                            new TV_3DVECTOR(0.8f, -1.0f, 0.5f),
                                            ShadowGen.ShadowGenEngine.GaussianBlurMode.Tap9,
                                            4);
            _shadowGen.SetUpdateTime = 7.0f;
            _shadowGen.ShadowExtraDistance = 200.0f;
            _shadowGen.ShadowFarPlane = 2000.0f;
            _shadowGen.ShadowAlpha = 1.50f;
            _shadowGen.ShadowBias = 0.0020f;
        }
        /// <summary>
        /// Builds every handler in dependency order while stepping the progress bar from its
        /// minimum through 10, 20, 25, 35, 40, 50, 75, 85 and 90 to its maximum; the designer
        /// leaves Maximum at the ProgressBar default of 100, and a value above Maximum would throw.
        /// </summary>
        private void InitializeHandlers()
        {
            LoadingBar.Value = LoadingBar.Minimum;

            _gamePath = Application.StartupPath;
            _textureHandler = new TextureHandler(_gamePath);
            _materialHandler = new MaterialHandler(_gamePath);
            LoadingBar.Value = 10;

            _soundHandler = new SoundHandler(_gamePath);
            LoadingBar.Value = 20;

            _inputHandler = new InputHandler();
            LoadingBar.Value = 25;

            _aiHandler = new AIHandler();
            LoadingBar.Value = 35;

            _atmosphereHandler = new AtmosphereHandler();
            // Textures must already be loaded, and at least one sky-sphere texture collection must
            // exist, or the [0] index fails.
            _atmosphereHandler.CreateSkySphere(_textureHandler.LstTextureCollectionSkysphere[0].Skysphere);
            LoadingBar.Value = 40;

            // Styles and interfaces load before the mod handler adds tutorials and colony games to
            // the interface, and before InitFonts reads LstStyles.
            InterfaceHandler.LoadAllStyles(_gamePath);
            InterfaceHandler.LoadAllInterfaces(_gamePath);

            // ColorCollection is filled from the engine globals here; DrawText later uses
            // ColorCollection.White.
            Game.BO.ColorCollection.Initialize(_core.Globals);
            LoadingBar.Value = 50;

            _modHandler = new ModHandler();
            _modHandler.TutorialHandler.Load(_gamePath, _gameSettings.StartUpModFile);
            _modHandler.TutorialHandler.AddTutorialsToInterface();
            _modHandler.CampaignHandler.Load(_gamePath, _gameSettings.StartUpModFile);
            _modHandler.ColonyGamesHandler.Load(_gamePath, _gameSettings.StartUpModFile);
            _modHandler.ColonyGamesHandler.AddColonyGamesToInterface();

            _core.InitFonts(InterfaceHandler.LstStyles);
            LoadingBar.Value = 75;

            _lightHandler = new LightHandler();
            _lightHandler.LoadSceneryLights(_core.Globals.TVColor(0, 0, 0, 1),
                                            _core.Globals.TVColor(1, 1, 1, 1),
                                            _core.Globals.TVColor(1, 1, 1, 1));
            LoadingBar.Value = 85;

            _unitHandler = new UnitHandler();
            _structureHandler = new StructureHandler();
            LoadingBar.Value = 90;

            _sceneryHandler = new SceneryHandler();
            // Scenery takes the scenery texture and material collections created by the first
            // handlers, so it has to come after them.
            _sceneryHandler.LoadScenery(_gamePath,
                                        _core.Scene,
                                        _textureHandler.TextureCollectionScenery,
                                        _materialHandler.MaterialCollectionScenery);

            _mapHandler = new MapHandler();
            _landscapeHandler = new LandscapeHandler(_core.Scene, _gamePath);
            _cameraHandler = new CameraHandler();
            _objectHandler = new ObjectHandler();

            _objectHandler.LoadMarkers(_core.Scene, _core.Globals);
            _selectionHandler = new SelectionHandler();

            // _cameraHandler, _landscapeHandler and the other in-game handlers are created here
            // but stay empty until LoadMap fills them.
            LoadingBar.Value = LoadingBar.Maximum;
        }
        #endregion

        #region Control events

        /// <summary>
        /// Never returns while the game runs: the whole frame loop lives inside this Load handler,
        /// and Application.DoEvents keeps window messages, including close and resize, flowing.
        /// </summary>
        private void Form1_Load(object sender, System.EventArgs e)
        {
            // Under Mono the window is only mapped once Load returns, which this loop never does:
            // hiding it first makes Show map it now.
            Hide();
            Show();

            // Each pass is one frame; the first pass loads the handlers instead of drawing.
            while (_gameState.GameIsRunning)
            {
                if (_handlersLoaded)
                {
                    // The shadow pass renders terrain, structures, units and objects into the
                    // color buffer before the shadow map is updated, and runs only in game with a
                    // loaded map, the only time _colorBuffer and _shadowGen exist.
                    if (!_gameState.ShowMainMenu && _mapHandler.IsMapLoaded)
                    {
                        _colorBuffer.StartRender(false);
                        _landscapeHandler.Landscape.Render();
                        _structureHandler.Render();
                        _unitHandler.Render();
                        _objectHandler.Render();
                        _colorBuffer.EndRender();
                        _shadowGen.Update();
                    }

                    _core.TV.Clear(false);
                    // The screen size is refreshed every frame before UpdateAll, because GISS
                    // event checks and drawing read it.
                    _gameSettings.ScreenSize = new TV_2DVECTOR(_core.TV.GetViewport().GetWidth(),
                                                               _core.TV.GetViewport().GetHeight());
                    UpdateAll();

                    Draw3D();
                    Draw2D();
                    DrawText();

                    _core.TV.RenderToScreen();
                }
                else
                    ShowMainLoadingScreen();

                // Without this call the loop would starve the message queue, and FormClosed could
                // never stop the game.
                Application.DoEvents();
            }

            // Reached only after FormClosed has set GameIsRunning to false.
            EndTheGame();
        }
        /// <summary>
        /// The first DoEvents lets the splash image and progress bar paint before the blocking
        /// handler load begins.
        /// </summary>
        private void ShowMainLoadingScreen()
        {
            Application.DoEvents();
            InitializeHandlers();
            _handlersLoaded = true;

            picLoading.Visible = false;
            LoadingBar.Visible = false;

            // After loading, the splash layout is dropped and the window becomes a maximized,
            // sizable window with a 640 by 480 minimum.
            MinimumSize = new Size(640, 480);
            WindowState = FormWindowState.Maximized;
            FormBorderStyle = FormBorderStyle.Sizable;
        }
        /// <summary>
        /// Input is read before GISS checks events, so menu or game state changes made by those
        /// checks apply to this same frame's update branch.
        /// </summary>
        private void UpdateAll()
        {
            _inputHandler.UpdateUserInput(_core.Scene, _core.TV);
            Game.GISS.CheckEvents(_core,
                                  _gameSettings.ScreenSize,
                                  _inputHandler,
                                  _gameState,
                                  _gameInfo,
                                  _gameSettings,
                                  _modHandler);

            // Leaving the menu with no map loaded triggers LoadMap; once IsMapLoaded is true,
            // later frames run UpdateGame.
            if (_gameState.ShowMainMenu)
            {
                UpdateMainMenu();
            }
            else
            {
                if (!_mapHandler.IsMapLoaded)
                    LoadMap();
                else
                    UpdateGame();
            }
        }
        private void UpdateMainMenu()
        {
            // Runs once after a map was loaded, so returning to the menu clears the in-game fog
            // and camera placement.
            if (_resetMainMenu)
            {
                _atmosphereHandler.DisableFog();
                _cameraHandler.Camera.SetPosition(0, 0, 0);
                _cameraHandler.Camera.SetRotation(0, 0, 0);
                _resetMainMenu = false;
            }
            _sceneryHandler.UpdateScenery(_core.TV);
        }
        /// <summary>
        /// Loads everything for the selected map in dependency order: map data, landscape textures
        /// and materials, lights, terrain, fog, camera, AI nodes and graph, structure and unit
        /// templates and start objects, and finally the shadow engine.
        /// </summary>
        private void LoadMap()
        {
            // With no map selected the method does nothing, and UpdateAll calls it again on later
            // frames as long as IsMapLoaded stays false.
            if (_gameInfo.SelectedMap != "")
            {
                _mapHandler.LoadMap(_gamePath + "\\Maps\\" + _gameInfo.SelectedMap);
                _textureHandler.LoadLandscapeTextures(_gamePath, _mapHandler.GetCurrentMap());
                _materialHandler.LoadLandscapeMaterials(_gamePath, _mapHandler.GetCurrentMap());

                _lightHandler.LoadIngameLights(_mapHandler.GetCurrentMap());
                _lightHandler.SwitchToIngameLights();

                _landscapeHandler.Load(_mapHandler.GetCurrentMap(),
                                       _gameSettings,
                                       _textureHandler.TextureCollectionLandscape,
                                       _materialHandler.MaterialCollectionLandscape);

                _atmosphereHandler.LoadFog(_mapHandler.GetCurrentMap());
                // The background color is taken from the map's fog color.
                _core.Scene.SetBackgroundColor(_mapHandler.GetCurrentMap().FogParameters.Color.r,
                                               _mapHandler.GetCurrentMap().FogParameters.Color.g,
                                               _mapHandler.GetCurrentMap().FogParameters.Color.b);


                _cameraHandler.InitCamera(new TV_3DVECTOR(0, 0, 0),
                                          Game.General.Helper.ConvertGridPositionToPosition(_mapHandler.GetCurrentMap().StartUpPosition,
                                                                                            false),
                                          new TV_3DVECTOR(0, 1.6f, 0),
                                          _mapHandler.GetCurrentMap().LandscapeWidth,
                                          _mapHandler.GetCurrentMap().LandscapeHeight,
                                          150f, 2f, 800, 1500, 0.5f, 0.01f);

                _aiHandler.PlaceNodes(_mapHandler.GetCurrentMap(), _landscapeHandler);
                _aiHandler.CreateGraph(_mapHandler.GetCurrentMap(), _gamePath);

                // Marks the menu for a reset the next time it is shown.
                _resetMainMenu = true;

                // Templates are loaded before start objects, and the AI handler must already hold
                // its nodes and graph because it is passed to both start loaders.
                _structureHandler.LoadTemplates(_gamePath, _gameSettings.StartUpModFile, _core, _materialHandler);
                _structureHandler.LoadStartStructures(_gamePath,
                                                      _mapHandler.GetCurrentMap(),
                                                      _core,
                                                      _materialHandler,
                                                      _aiHandler,
                                                      _gameSettings);

                _unitHandler.LoadTemplates(_gamePath, _gameSettings.StartUpModFile, _core, _materialHandler);
                _unitHandler.LoadStartUnits(_gamePath,
                                            _mapHandler.GetCurrentMap(),
                                            _core,
                                            _materialHandler,
                                            _aiHandler,
                                            _gameSettings);


                // Terrain, then every structure and unit model, is registered as a shadow caster.
                InitializeShadowGen();
                _shadowGen.AddTerrain(_landscapeHandler.Landscape, false);

                for (int i = 0; i < _structureHandler.StructureList.Count; i++)
                    _shadowGen.AddMesh(_structureHandler.StructureList[i].Model, false);

                for (int i = 0; i < _unitHandler.UnitList.Count; i++)
                    _shadowGen.AddMesh(_unitHandler.UnitList[i].Model, false);
            }
        }
        /// <summary>
        /// Per-frame game logic: camera, objects, structures, units and selection update first,
        /// then a landscape click sends the selected units toward it.
        /// </summary>
        private void UpdateGame()
        {
            _cameraHandler.UpdateCamera(_inputHandler,
                                        _core.TV,
                                        _landscapeHandler.Landscape,
                                        false,
                                        true,
                                        true);

            _objectHandler.Update(_inputHandler.CollResLand,
                                  _cameraHandler,
                                  _landscapeHandler);

            _structureHandler.Update();
            _unitHandler.Update(_core.TV,
                                _landscapeHandler.Landscape,
                                _core.Scene,
                                _core.Globals,
                                _aiHandler);

            _selectionHandler.Update(_inputHandler,
                                     _unitHandler,
                                     _structureHandler,
                                     _core.ScreenTv);

            // A move order needs B1 set, B1Pressed false and the cursor ray hitting the landscape.
            if (_inputHandler.B1 && _inputHandler.B1Pressed == false && _inputHandler.CollResLand.IsCollision())
            {
                List<TV_3DVECTOR> lstVecSelected = new List<TV_3DVECTOR>();
                TV_3DVECTOR centerVec = new TV_3DVECTOR();

                // Point on the terrain where the cursor ray hit.
                TV_3DVECTOR colVec = _inputHandler.CollResLand.GetCollisionImpact();

                // SelectedUnitList values are one greater than the UnitList index, hence the - 1;
                // the center is recomputed as each position is added, so only the value after the
                // last unit is used.
                for (int i = 0; i < _selectionHandler.SelectedUnitList.Count; i++)
                {
                    UnitBO selectedUnit = _unitHandler.UnitList[_selectionHandler.SelectedUnitList[i] - 1];
                    lstVecSelected.Add(selectedUnit.Model.GetPosition());
                    centerVec = Game.General.Helper.GetCenterPosition(lstVecSelected);
                }

                // Each unit keeps its offset from the group center, so the group keeps its shape
                // around the click point; if the center is (15, 0, 0) and the click lands at (100,
                // 0, 50), a unit at (10, 0, 0) gets offset (-5, 0) and target (95, 0, 50).
                for (int i = 0; i < _selectionHandler.SelectedUnitList.Count; i++)
                {
                    UnitBO selectedUnit = _unitHandler.UnitList[_selectionHandler.SelectedUnitList[i] - 1];
                    // Only x and z are set; y stays 0 from the default initializer.
                    TV_3DVECTOR offsetVec = new TV_3DVECTOR { x = selectedUnit.Model.GetPosition().x - centerVec.x,
                                                              z = selectedUnit.Model.GetPosition().z - centerVec.z };
                    TV_3DVECTOR newPositionPath = new TV_3DVECTOR { x = colVec.x + offsetVec.x,
                                                                    z= colVec.z + offsetVec.z };

                    TV_3DVECTOR target = Game.General.Helper.NormalizePosition(newPositionPath, false, true);
                    // Units whose target fails the accessibility check receive no new path and
                    // keep their current one.
                    if (_aiHandler.CheckIsAccessible(target))
                    {
                        if (_selectionHandler.SelectedUnitList.Count > 0)
                        {
                            // The unit's own current cell is made accessible before the path
                            // request, so the search can start from where the unit stands.
                            _aiHandler.MakeAccessible(Game.General.Helper.NormalizePosition(selectedUnit.Model.GetPosition(), true, false));
                            _unitHandler.AssignPath(selectedUnit, _aiHandler.GetPath(selectedUnit.Model.GetPosition(), target, true));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// In the menu, draws the sky sphere and scenery; in game, draws the shadowed scene and
        /// then line overlays for unit whiskers and for the remaining paths of selected units.
        /// </summary>
        private void Draw3D()
        {
            if (_gameState.ShowMainMenu)
            {
                if (_atmosphereHandler.Atmosphere.SkySphere_IsEnabled())
                    _atmosphereHandler.Atmosphere.SkySphere_Render();
                _sceneryHandler.RenderScenery();
            }
            else
            {
                // _shadowGen exists only after LoadMap, so it renders only once a map is loaded.
                if (_mapHandler.IsMapLoaded)
                    _shadowGen.Render();

                // Each whisker is drawn as a magenta line from the unit at terrain height + 5 to
                // the whisker point at its own y + 5.
                for (int i = 0; i < _unitHandler.UnitList.Count; i++)
                {
                    UnitBO unit = _unitHandler.UnitList[i];
                    List<TV_3DVECTOR> lstWhiskerVectors = _unitHandler.GetUnitWhiskers(unit);
                    for (int j = 0; j < lstWhiskerVectors.Count; j++)
                    {
                        _core.ScreenTv.Draw_Line3D(unit.Model.GetPosition().x,
                                                   _landscapeHandler.GetHeight(unit.Model.GetPosition()) + 5,
                                                   unit.Model.GetPosition().z,
                                                   lstWhiskerVectors[j].x,
                                                   lstWhiskerVectors[j].y + 5,
                                                   lstWhiskerVectors[j].z,
                                                   _core.Globals.RGBA(1, 0, 1, 0.8f));
                    }
                }

                // Path overlays are drawn only for selected units with a path; lines are lifted 1
                // unit above the terrain.
                for (int i = 0; i < _selectionHandler.SelectedUnitList.Count; i++)
                {
                    UnitBO unit = _unitHandler.UnitList[_selectionHandler.SelectedUnitList[i] - 1];
                    if (unit.Path != null)
                    {
                        // The first line joins the unit to its next waypoint.
                        _core.ScreenTv.Draw_Line3D(unit.Model.GetPosition().x,
                                                   _landscapeHandler.GetHeight(unit.Model.GetPosition()) + 1,
                                                   unit.Model.GetPosition().z,
                                                   unit.Path.GetNode(unit.NextWaypoint).x,
                                                   _landscapeHandler.GetHeight(unit.Path.GetNode(unit.NextWaypoint)) + 1,
                                                   unit.Path.GetNode(unit.NextWaypoint).z,
                                                   _core.Globals.RGBA(1, 1, 1, 0.1f));
                        // Runs to GetNodeCount() - 1 because each step links node j to node j + 1;
                        // with 5 nodes and NextWaypoint 2, it draws segments 2-3 and 3-4.
                        for (int j = unit.NextWaypoint; j < unit.Path.GetNodeCount() - 1; j++)
                        {
                            _core.ScreenTv.Draw_Line3D(unit.Path.GetNode(j).x,
                                                       _landscapeHandler.GetHeight(unit.Path.GetNode(j)) + 1,
                                                       unit.Path.GetNode(j).z,
                                                       unit.Path.GetNode((j + 1)).x,
                                                       _landscapeHandler.GetHeight(unit.Path.GetNode((j + 1))) + 1,
                                                       unit.Path.GetNode((j + 1)).z,
                                                       _core.Globals.RGBA(1, 1, 1, 0.1f));
                        }
                        // Each remaining node gets a green vertical marker from terrain height + 2
                        // up to terrain height + GridSize().
                        for (int j = unit.NextWaypoint; j < unit.Path.GetNodeCount(); j++)
                        {
                            _core.ScreenTv.Draw_Line3D(unit.Path.GetNode(j).x,
                                                       _landscapeHandler.GetHeight(unit.Path.GetNode(j)) + 2,
                                                       unit.Path.GetNode(j).z,
                                                       unit.Path.GetNode(j).x,
                                                       _landscapeHandler.GetHeight(unit.Path.GetNode(j)) + Game.General.Common.GridSize(),
                                                       unit.Path.GetNode(j).z,
                                                       _core.Globals.RGBA(0, 1, 0, 0.2f));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// GISS 2D drawing and the selection overlay must stay between Action_Begin2D and
        /// Action_End2D.
        /// </summary>
        private void Draw2D()
        {
            _core.ScreenTv.Action_Begin2D();
            Game.GISS.Draw2D(_core, _inputHandler, _textureHandler, _gameSettings.ScreenSize);
            _selectionHandler.Render(_core.ScreenTv);
            _core.ScreenTv.Action_End2D();
        }
        /// <summary>
        /// Text calls must stay between Action_BeginText and Action_EndText; each selected unit
        /// gets one row.
        /// </summary>
        private void DrawText()
        {
            _core.ScreenText.Action_BeginText();
            Game.GISS.DrawText(_core, _gameSettings.ScreenSize);

            for (int i = 0; i < _selectionHandler.SelectedUnitList.Count; i++)
            {
                UnitBO unit = _unitHandler.UnitList[_selectionHandler.SelectedUnitList[i] - 1];

                // Rows start at y = 50 and are 10 pixels apart, so the third selected unit is
                // drawn at y = 70; columns sit at x = 50, 125, 225 and 325.
                _core.ScreenText.NormalFont_DrawText("W: " + unit.Wait, 50, 50 + 10 * i, ColorCollection.White);
                _core.ScreenText.NormalFont_DrawText("M: " + unit.IsMoving, 125, 50 + 10 * i, ColorCollection.White);
                _core.ScreenText.NormalFont_DrawText("S: " + unit.Speed + "/" + unit.MaxSpeed, 225, 50 + 10 * i, ColorCollection.White);
                _core.ScreenText.NormalFont_DrawText("RP: " + unit.RoadPriority, 325, 50 + 10 * i, ColorCollection.White);
            }
            _core.ScreenText.Action_EndText();
        }
        /// <summary>
        /// Called after the loop ends; TV is cleared on the core before the form closes.
        /// </summary>
        private void EndTheGame()
        {
            _core.TV = null;
            Close();
        }

        #endregion

        #region Window events

        /// <summary>
        /// Stopping the loop flag is how closing the window ends Form1_Load's frame loop.
        /// </summary>
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            _gameState.GameIsRunning = false;
        }
        /// <summary>
        /// The picture box that receives engine output is resized from the window's outer size.
        /// </summary>
        private void Form1_Resize(object sender, System.EventArgs e)
        {
            pic3DRenderingBox.Width = this.Width - 8;
            pic3DRenderingBox.Height = this.Height - 34;

            // _core is null until InitializeGame runs and TV is null after EndTheGame, so the
            // screen size is updated only while the engine is live.
            if (_core?.TV != null)
            _gameSettings.ScreenSize = new TV_2DVECTOR(_core.TV.GetViewport().GetWidth(),
                                                       _core.TV.GetViewport().GetHeight());
        }

        #endregion
    }
}
