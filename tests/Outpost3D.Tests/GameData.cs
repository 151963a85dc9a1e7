using System;
using System.IO;
using Game;
using Game.BO;
using Game.Handlers;
using MTV3D65;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Outpost3D.Tests
{
    /// <summary>
    /// The shipped game data in a folder of its own, loaded as Form1.InitializeHandlers does,
    /// with the mouse driven through InputHandler on an 800 by 600 screen.
    /// </summary>
    public class GameData : IDisposable
    {
        public readonly string Path;
        public readonly GameSettingsBO Settings;
        public readonly GameStateBO State = new GameStateBO { GameIsRunning = true, ShowMainMenu = true };
        public readonly GameInfoBO Info = new GameInfoBO();
        public readonly Core Core;
        public readonly TextureHandler Textures;
        public readonly ModHandler Mods = new ModHandler();
        public readonly InputHandler Input = new InputHandler();
        public readonly TV_2DVECTOR Screen = new TV_2DVECTOR(800, 600);

        public GameData()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "outpost3d-" + Guid.NewGuid().ToString("N"));
            Copy(AppDomain.CurrentDomain.BaseDirectory, Path);
            Settings = new GameSettingsBO(Path);
            Settings.Load();
            Core = new Core(IntPtr.Zero, Settings);
            Textures = new TextureHandler(Path);
            InterfaceHandler.LstStyles.Clear();
            InterfaceHandler.LstInterfaces.Clear();
            InterfaceHandler.LoadAllStyles(Path);
            InterfaceHandler.LoadAllInterfaces(Path);
            ColorCollection.Initialize(Core.Globals);
            Mods.TutorialHandler.Load(Path, Settings.StartUpModFile);
            Mods.TutorialHandler.AddTutorialsToInterface();
            Mods.CampaignHandler.Load(Path, Settings.StartUpModFile);
            Mods.ColonyGamesHandler.Load(Path, Settings.StartUpModFile);
            Mods.ColonyGamesHandler.AddColonyGamesToInterface();
            Core.InitFonts(InterfaceHandler.LstStyles);
            Frame(0, 0, false);
        }

        private static void Copy(string from, string to)
        {
            foreach (string folder in new[] { "GIS", "Mods", "Maps", "Textures" })
                foreach (string file in Directory.GetFiles(System.IO.Path.Combine(from, folder), "*", SearchOption.AllDirectories))
                {
                    string target = System.IO.Path.Combine(to, file.Substring(from.Length).TrimStart('/'));
                    Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
                    File.Copy(file, target);
                }
            File.Copy(System.IO.Path.Combine(from, "Settings.xml"), System.IO.Path.Combine(to, "Settings.xml"));
        }

        /// <summary>A left click at (x, y): a frame with the button down, then one with it up.</summary>
        public void Click(int x, int y)
        {
            Frame(x, y, true);
            Frame(x, y, false);
        }

        /// <summary>One pass of Form1's loop over the menus: events, then the 2D and text drawing.</summary>
        public void Frame(int x, int y, bool b1)
        {
            Mouse(x, y, b1);
            GISS.CheckEvents(Core, Screen, Input, State, Info, Settings, Mods);
            GISS.Draw2D(Core, Input, Textures, Screen);
            GISS.DrawText(Core, Screen);
        }

        /// <summary>The mouse as InputHandler.UpdateUserInput reads it: a release ends the press.</summary>
        public void Mouse(int x, int y, bool b1)
        {
            Input.MX = x;
            Input.MY = y;
            Input.B1 = b1;
            if (!b1)
                Input.B1Pressed = false;
        }

        /// <summary>A list row is as high as "abc" in the list's font.</summary>
        public float RowHeight()
        {
            float width = 0, height = 0;
            Core.ScreenText.TextureFont_GetTextSize("abc", InterfaceHandler.GetStyleByName("list").Font.ID, ref width, ref height);
            return height;
        }

        public bool Visible(string interfaceId)
        {
            return InterfaceHandler.GetInterfaceById(interfaceId).Visible;
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }
}
