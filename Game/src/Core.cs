using System;
using System.Collections.Generic;
using Game.BO;
using MTV3D65;

namespace Game
{
    /// <summary>
    /// Makes and holds the engine objects, bound to the render window whose handle it is given.
    /// </summary>
    public class Core
    {
        private TVEngine _tv;
        private TVScene _scene;
        private TVGlobals _globals;
        private TVScreen2DImmediate _screenTv;
        private TVScreen2DText _screenText;
        private TVMathLibrary _mathLibrary;
        private GameSettingsBO _gameSettings;

        public Core(IntPtr handle, GameSettingsBO gameSettings)
        {
            _gameSettings = gameSettings;
            _tv = new TVEngine();
            _tv.Init3DWindowed(handle);
            _scene = new TVScene();
            _globals = new TVGlobals();
            _screenTv = new TVScreen2DImmediate();
            _screenText = new TVScreen2DText();
            _mathLibrary = new TVMathLibrary();
        }

        /// <summary>
        /// Creates one text font for each style that has a font, and stores its id in the style.
        /// </summary>
        public void InitFonts(List<StyleBO> styles)
        {
            for (int i = 0; i < styles.Count; i++)
            {
                if (styles[i].Font != null)
                {
                    styles[i].Font.ID = _screenText.TextureFont_Create(styles[i].Name, "Arial", styles[i].Font.Size, styles[i].Font.Bold);
                }
            }
        }

        public TVEngine TV { get { return _tv; } set { _tv = value; } }
        public TVScene Scene { get { return _scene; } }
        public TVGlobals Globals { get { return _globals; } }
        public TVScreen2DImmediate ScreenTv { get { return _screenTv; } }
        public TVScreen2DText ScreenText { get { return _screenText; } }
        public TVMathLibrary MathLibrary { get { return _mathLibrary; } }
    }
}
